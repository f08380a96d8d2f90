/*
 * Gives a commandable object a settable name and simulation.
 */
namespace SOLTAZO
{
    using CommonModels;
    using Management.Command;

    public interface ICommandable
    {
        string Name { get; set; }
        ISimulation Simulation { get; set; }
    }
} // end namespace SOLTAZO
