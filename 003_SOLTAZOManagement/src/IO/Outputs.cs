using SOLTAZO.CommonModels;
using SOLTAZO.Management.IO.Reports;

namespace SOLTAZO.Management.IO
{
   /// <summary>
   /// Defines management file outputs including reporting structures for tree list and stand summary reports.
   /// </summary>
   public sealed class Outputs
   {
      /// <summary>
      /// Set only through the command interface. The value is the inverse of the shared
      /// Dispatch.SuppressMessages flag, so setting it affects every SOLTAZO message, not just this
      /// instance.
      /// </summary>
      [Commandable("If set to false, SOLTAZO messages will be suppressed. DEFAULT = TRUE. Does not affect warning messages. Suppressing SOLTAZO messaging can increase application performance.")]
      private bool Messages
      {
         get { return !Dispatch.SuppressMessages; }
         set { Dispatch.SuppressMessages = !value; }
      }

      /// <summary>
      /// Stand simulation summary report.
      /// </summary>
      [Commandable("Stand simulation summary report.")]
      public TextReport_StandSummary StandSummary { get; set; }

      /// <summary>
      /// Tree-list text file with customizable columns reported.
      /// </summary>
      [Commandable("Tree-list text file with customizable columns reported.")]
      public TextReport_TreeList TreeList { get; set; }

      internal Outputs(ISimulation simulation)
      {
         TreeList = new TextReport_TreeList(simulation);
         StandSummary = new TextReport_StandSummary(simulation);
      }
   }
}
