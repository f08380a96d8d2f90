/*
 * Defines a named activity that can say whether it is able to run on a given stand.
 */
namespace SOLTAZO.Management.Actions
{
    using CommonModels;
    using Management.Command;
    using IO.Reports;

    internal interface IActivity
    {
        string Name { get; }

        bool IsOperable(IStand s);
    }
} // end SOLTAZO.Management.Actions
