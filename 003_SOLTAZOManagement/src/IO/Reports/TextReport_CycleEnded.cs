using SOLTAZO.CommonModels;

namespace SOLTAZO.Management.IO.Reports
{
   /// <summary>
   /// Provides the necessary mechanisms to observe an <see cref="ISimulation"/> on-cycle-end event.
   /// </summary>
   public abstract class TextReport_CycleEnded : TextReport
   {
      internal TextReport_CycleEnded(ISimulation simulation)
      {
         // With a null simulation, the report is never subscribed and never writes on cycle end.
         if (simulation != null)
         {
            simulation.CycleEnded += Simulation_CycleEnded;
         }
      }

      protected internal virtual void Simulation_CycleEnded(object sender, SimulationEventArgs e)
      {
         this.Write(sender as ISimulation, e.Stand);
      }
   }
}
