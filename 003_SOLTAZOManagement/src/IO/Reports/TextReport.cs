using SOLTAZO.CommonModels;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace SOLTAZO.Management.IO.Reports
{
   /// <summary>
   /// Defines the default behavior for SOLTAZO text reports.
   /// Provides the necessary mechanisms to observe on-cycle-end event and raise a report event (using a text report as the event argument).
   /// </summary>
   public abstract class TextReport
   {
      /// <summary>
      /// writeTask holds the latest file append. Later writes wait on it so cycles land in order,
      /// and WaitForWrite can block until the file is complete.
      /// </summary>
      private string file;
      private Task writeTask;

      internal TextReport()
      {
         // An interval of 1 reports every cycle.
         YearInterval = 1;
      }

      /// <summary>
      /// Absolute or relative report file path to create and write simulation results to.
      /// When set, if the file exists, it will be deleted immediately. Simulation results are continually written to this file immediately following each simulation cycle. Set to 'None' to turn off this report.
      /// </summary>
      [Commandable("Absolute or relative report file path to create and write simulation results to. \r\n" +
                   "                       When set, if the file exists, it will be deleted immediately.\r\n" +
                   "                       Simulation results are continually written to this file immediately following each simulation cycle.\r\n" +
                   "                       Set to 'None' to turn off this report.")]
      [AbsolutePath]
      public string FilePath
      {
         get { return file; }
         set
         {
            // Setting a path deletes any existing file at once. The derived reports write their
            // header only when the file does not yet exist, so each run starts with a header.
            file = value;
            if (File.Exists(FilePath))
            {
               File.Delete(FilePath);
            }
            // A relative path is resolved against the current directory before its folder is
            // checked. A null path skips both checks.
            if (FilePath != null && !Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(FilePath))))
            {
               throw new SOLTAZOException("Report directory does not exist for report file: '{0}'.", file);
            }
         }
      }

      /// <summary>
      /// When set to true (default = false), the report output is printed to the DOS console.
      /// </summary>
      [Commandable("When set to true (default = false), the report is printed to the DOS console.")]
      public bool ConsoleOn { get; set; }

      /// <summary>
      /// The start year at which reporting should occur.  Used in conjunction with YearInterval to limit/filter reported output years.
      /// Normally a simulation maintains a stand table history.  Turning reporting on can slow down simulations.  Users should therefore
      /// consider limiting the year span of the report or outputs of the simulation.
      /// </summary>
      [Commandable("Year to start reporting; default = 0 (all cycle start years reported)")]
      public int StartYear { get; set; }

      /// <summary>
      /// The report levels, in years, at which reporting should occur.  A YearInterval of 1 or less produces results for all cycle start years.
      /// </summary>
      [Commandable("Reporting interval in years; default = 1 (all cycle start years reported)")]
      public int YearInterval { get; set; }

      /// <summary>
      /// Test whether the <see cref="TextReport"/> produces output.  Typically it is sufficient to test whether the 
      /// result of <see cref="ToString"/> is not empty, however if the report is being printed to file or console the
      /// <see cref="ToString"/> method will not be called and <see cref="IsReported"/> in this case should return true 
      /// if the report is active and true for on console/file property.
      /// </summary>
      public virtual bool IsReported { get { return ConsoleOn || !string.IsNullOrWhiteSpace(FilePath); } }

      /// <summary>
      /// Determines if reporting is warranted based on <see cref="YearInterval"/> and <see cref="StartYear"/>.
      /// </summary>
      /// <param name="stand">A simulation stand.</param>
      public bool IsCycleReported(IStand stand)
      {
         // With StartYear set, cycles are counted from StartYear. For example, StartYear 2000 with
         // interval 5 reports 2000, 2005 and 2010. Years before StartYear are never reported.
         if (StartYear > 0)
         {
            if (stand.Cycle.StartYear < StartYear)
            { return false; }

            return YearInterval <= 1 || (stand.Cycle.StartYear - StartYear) % YearInterval == 0;
         }

         // With no StartYear, cycles are counted from the stand's survey year. For example, survey
         // 2012 with interval 10 reports 2012 and 2022.
         return YearInterval <= 1 || (stand.Cycle.StartYear - stand.SurveyYear) % YearInterval == 0;
      }

      /// <summary>
      /// Implmented in derived classes to append stand summary or tree list data to a string builder instance.
      /// </summary>
      public abstract void Append(ISimulation simulation, IStand stand, StringBuilder builder);

      /// <summary>
      /// Output units (METRIC or USA) for values reported (default = METRIC).
      /// </summary>
      [Commandable("Unit system report values should be converted to.")]
      public UnitSystems Units { get; set; }

      public virtual async void Write(ISimulation simulation, IStand stand)
      {
         // Checked before Append, so no report text is built for cycles that are not reported.
         if (!IsReported || !IsCycleReported(stand))
         {
            return; // no reporting
         }

         StringBuilder buf = new StringBuilder();
         this.Append(simulation, stand, buf);
         string s = buf.ToString();
         // Whitespace-only output is not sent to the console.
         if (ConsoleOn && !string.IsNullOrWhiteSpace(s))
         {
            Dispatch.Message(s);
         }
         if (!string.IsNullOrWhiteSpace(FilePath))
         {
            // Because we write to a file and console as cycle's end, this can accumulate a large
            // amount of text.  We therefore create the file immediately and active a background task
            // for writeTasks so not to delay the management engine.
            try
            {
               // Waits for the previous cycle's append, so that text from different cycles does
               // not interleave in the file.
               if (writeTask != null && writeTask.Status != TaskStatus.RanToCompletion)
               {
                  writeTask.Wait();
               }
               // The first append creates the file, which suppresses the header on every later
               // cycle.
               writeTask = File.AppendAllTextAsync(FilePath, s);
               await writeTask;
            }
            catch (Exception ex)
            {
               // A failed write is only logged. The simulation keeps running, and that cycle's
               // text is lost.
               Dispatch.Message("Report file write failed for '" + FilePath + "': " + ex.Message);
            }
         }
      }

      /// <summary>
      /// Waits until the last cycle's report is written to the file.
      /// </summary>
      internal void WaitForWrite()
      {
         // Call this before the report file is read or the run ends, so the last cycle's append
         // has finished.
         writeTask?.Wait();
      }
   }
}
