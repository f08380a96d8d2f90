/*
 * Drives a variant simulation from command files. It also holds the input and output settings,
 * runs stands one by one or in batches, writes help text, builds runtimes from variant assemblies
 * and reports fatal errors. RunCommandFile resolves the file against the working directory, parses
 * it and hands the lines to the base class's RunCommands. Commands such as SIMULATE then read
 * records through Inputs, load each stand through Simulation.Load, run it, and wait for the
 * Outputs writers. Three stopwatches and a failed-load counter are shared by every Simulate call
 * for the life of the instance. The static Load methods and HandleException work without an
 * instance.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Dispatch = SOLTAZO.Dispatch;
using System.IO;
using System.Diagnostics;
using SOLTAZO.CommonModels;
using SOLTAZO.Management.IO;
using SOLTAZO.Management.Command;
using static SOLTAZO.CommonModels.DataBindAttribute;
using System.Reflection;
using System.ComponentModel;
using System.Linq;
using SOLTAZO.Management.SpeciesControl;
using SOLTAZO.Management.Actions;

namespace SOLTAZO
{
    public class CommandableRuntime : CommandableSimulation
    {
        /// <summary>
        /// These stopwatches are started and stopped around each stand but never reset, so their
        /// totals add up across every stand this runtime has simulated.
        /// </summary>
        private readonly Stopwatch readWatch = new Stopwatch();
        private readonly Stopwatch loadWatch = new Stopwatch();
        private readonly Stopwatch runWatch = new Stopwatch();
        /// <summary>
        /// Kept with a trailing separator, so it always names a folder that
        /// Inputs.ExpandRelativePath can resolve against.
        /// </summary>
        private string workDirectory = Environment.CurrentDirectory + Path.DirectorySeparatorChar;
        /// <summary>
        /// Counts stands that failed to load; only a successful load still leaves it unchanged, and
        /// it is reset only when it passes ten.
        /// </summary>
        private int failedLoads = 0;

        [Commandable("Working directory. Default = command file directory. This directory is used for relative file paths, where applicable.")]
        public string WorkingDirectory
        {
            get { return workDirectory; }
            set
            {
                // Default to the current directory.
                if (string.IsNullOrWhiteSpace(value))
                {
                    workDirectory = Environment.CurrentDirectory + Path.DirectorySeparatorChar;
                }
                else
                {
                    // A non-blank value must name an existing folder, otherwise the old value is
                    // kept and the exception propagates; e.g. "C:\runs" is stored as "C:\runs\" on
                    // Windows, while "C:\runs\" is stored unchanged.
                    if (!Directory.Exists(value)) throw new SOLTAZOException("Default directory does not exist: '{0}'", value);
                    else workDirectory = Path.EndsInDirectorySeparator(value) ? value : value + Path.DirectorySeparatorChar;
                }
                // Reported on every assignment, including the blank-value fallback.
                Dispatch.Message("SOLTAZO runtime working directory: '{0}'", workDirectory);
            }
        }

        [Commandable("Simulation data source settings.")]
        public Inputs Inputs { get; private set; }

        [Commandable("Simulation reports and settings.")]
        public Outputs Outputs { get; private set; }

        /// <summary>
        /// The base constructor binds the simulation and builds the species and activity managers;
        /// Outputs also receives the simulation, which is how report writers see it.
        /// </summary>
        public CommandableRuntime(ISimulation simulation)
            : base(simulation)
        {
            Inputs = new Inputs();
            Outputs = new Outputs(simulation);
        }


        #region Public Interface
        //---------------------------------------------------
        public void RunCommandFile(string commandFile)
        {
            // ApplicationException types pass through unchanged and anything else is wrapped; the
            // finally block closes the Inputs connection whether commands succeed or fail.
            try
            {
                // Process the commands from the command file.
                if (string.IsNullOrWhiteSpace(commandFile)) throw new SOLTAZOException("Command file path was blank.");
                // A relative name such as "run.txt" with working directory "D:\w\" becomes
                // "D:\w\run.txt"; a rooted name instead moves the working directory to its folder,
                // so relative paths inside the file resolve beside it.
                if (!Path.IsPathRooted(commandFile))
                    commandFile = Path.Combine(WorkingDirectory, commandFile);
                else // adjust the default directory so that it matches the command-file's directory.
                    WorkingDirectory = Path.GetDirectoryName(commandFile);

                // The whole file is parsed before any command runs, so a parse failure leaves no
                // command half-applied.
                List<CmdLine> lines = CmdLine.ParseCommandFile(commandFile);
                RunCommands(lines);

                // Restore Dispatch settings.
                Dispatch.SuppressMessages = false;
                // These totals cover every stand since the runtime was created, not just this
                // command file.
                Dispatch.Message("Time spent reading trees: {0}", readWatch.Elapsed);
                Dispatch.Message("Time spent loading trees: {0}", loadWatch.Elapsed);
                Dispatch.Message("Time spent simulating:    {0}", runWatch.Elapsed);
                
            }
            catch (ApplicationException) { throw; }
            catch (Exception e) { throw new SOLTAZOException("Failed to process commands.", e); }
            finally { Inputs.DisposeConnection(); }
        }

        [Commandable("Iteratively loads and simulates each stand by SurveyID referenced from INPUTS.")]
        public void Simulate()
        {
            // Materialized first so the stand count can be reported and the ID query is finished
            // before any per-stand record reads begin.
            List<string> surveyIDs = Inputs.GetSurveyIDs().ToList();
            Dispatch.Message("Batch simulating '{0}' stands...", surveyIDs.Count);
            // Each ID goes through the single-stand overload, so a stand that fails to load is
            // only warned about and the batch continues, until the failure limit is passed.
            foreach (string id in surveyIDs)
                Simulate(id);
        }

        [Commandable("Load trees from INPUTS and runs the simulation for 'surveyID'.")]
        public void Simulate(
            [Description("Stand or plot survey ID.")]
            string surveyID)
        {
            // Only the time spent fetching the stand row and its tree table from Inputs is charged
            // to the read timer.
            readWatch.Start();
            Inputs.GetRecords(surveyID, out DataRow standRecord, out DataTable treeRecords);
            readWatch.Stop();
            Simulate(standRecord, treeRecords);
        }

        /// <summary>
        /// Shared by both string-based overloads, which finish on this overload: it loads the
        /// stand, tolerates a limited number of load failures, then simulates and waits for report
        /// output.
        /// </summary>
        public void Simulate(DataRow standRecord, DataTable treeRecords)
        {
            // Validate the data row arguments.
            if(standRecord == null) throw new ArgumentNullException(nameof(standRecord), "Stand record argument passed to Simulate was null.");

            // Load and initialize the stand-tree record.
            loadWatch.Start();
            IStand stand;
            try
            {
                // Inputs.Units is passed so the variant can interpret the record values in the
                // input unit system.
                stand = Simulation.Load(standRecord, treeRecords, Inputs.Units);
            }
            catch (Exception loadException)
            {
                // Stopped here because the return below skips the Stop after the try block.
                loadWatch.Stop();
                Dispatch.Warning("Fatal Load", WarningLevel.Severe, 1, "Survey ID '{0}' failed to load:\r\n'" + loadException.Message, standRecord["SurveyID"].ToString());
                // The counter is checked after incrementing, so the eleventh failure throws; it is
                // zeroed first, so a caller that catches this starts counting afresh.
                failedLoads++;
                if (failedLoads > 10) {
                    failedLoads = 0;
                    throw new SOLTAZOException("Failed to load more than ten stands. Check your input data for consistent errors.", loadException);
                }
                // The stand is skipped without simulating and without touching the run timer or
                // outputs.
                return;
            }
            loadWatch.Stop();

            // Run the simulation and clean-up, dispose of collections.
            try { Dispatch.Message("Simulating SurveyID '{0}'", standRecord["SurveyID"]); }
            catch (Exception e) { throw new SOLTAZOException("Failed to read SurveyID column from stand record in table '{0}'.", e, standRecord.Table.TableName); }

            // The finally block stops the run timer and blocks until both the tree list and stand
            // summary writers finish, even when the simulation throws, so the next stand starts
            // only after this one's output is written.
            try
            {
                runWatch.Start();
                Simulation.Simulate(stand);
            }
            catch { throw; }
            finally { runWatch.Stop(); Outputs.TreeList.WaitForWrite(); Outputs.StandSummary.WaitForWrite(); }
        }

        [Commandable("Writes command line documentation to the file path specified.")]
        public void Help(
            [Description("Help file path. This path can be relative.")]
            string helpFilePath)
        {
            // A relative help path is resolved against the working directory, and any existing
            // file is overwritten.
            string outputfile = Inputs.ExpandRelativePath(helpFilePath, WorkingDirectory);
            File.WriteAllText(outputfile, GetCommandHelp());
            Dispatch.Message("A help file was written to: '{0}'", outputfile);
            Dispatch.Message("This file may not include help on all commands or topics.");
        }
        #endregion


        #region Utilities
        /// <summary>
        /// Lists each bound column with its name padded to the longest name plus one. For example,
        /// names "DBH" and "SurveyID" give a width of 9. The description follows with whitespace
        /// runs collapsed to single spaces, then the data type, and then either the default or a
        /// required flag.
        /// </summary>
        private static void AppendHelp_BindableColumns(StringBuilder help, Type bindableType)
        {
            DataBindInfo[] columns = GetBindInfo(bindableType);
            if (columns.Length == 0) return;
            int longestColumnName = columns.Max(x => x.ColumnName.Length) + 1;
            foreach (DataBindInfo column in columns)
            {
                help.Append("  Column: " + column.ColumnName.PadRight(longestColumnName));
                help.Append(" #");
                if (column.Description != null)
                    help.AppendLine(Regex.Replace(column.Description, @"\s+", " "));
                else help.AppendLine("Missing description.");

                help.AppendLine("\tData Format: " + column.ColumnType.Name);
                if (column.Optional)
                    help.AppendLine("\tDefault: " + column.DefaultValue?.ToString());
                else
                    help.AppendLine("\tRequired: " + (!column.Optional).ToString());

                // Enum columns list their names instead of a metric multiplier, even if they are
                // marked convertible; each name, including the last, is followed by " | ".
                if (column.PropertyType.IsEnum)
                {
                    help.Append("\tValid Options: ");
                    foreach (string enumValue in Enum.GetNames(column.PropertyType))
                        help.Append(enumValue + " | ");
                    help.AppendLine();
                }
                else if (column.MetricConvertible)
                    help.AppendLine("\tMetric Conversion (if USA units): " + column.MetricMultiplier.ToString("0.#####"));
            }
        }


        /// <summary>
        /// Writes fixed-width rows whose paddings line up with the header columns, then one line
        /// per species group; surrogates and group members are comma-separated, with no comma after
        /// the item equal to the list's last element.
        /// </summary>
        private static void AppendHelp_Species(StringBuilder help, TreeSpeciesList speciesList)
        {
            help.AppendLine("\t             MAXIMUM (metric; cm, m)");
            help.AppendLine("\tUSDA    SOLTAZO -------------------------");
            help.AppendLine("\tPLANT   KEY   DBH    HT  DBHI   HTI   GENUS          NAME                          SURROGATES ");
            help.AppendLine("\t-------------------------------------------------------------------------------------------------------------------");
            foreach (TreeSpecies species in speciesList)
            {
                help.Append("\t" + species.Code.ToString().PadRight(8));
                help.Append(species.Key.PadRight(4));
                // Per the header, maximum diameter is in cm and maximum height in m.
                help.Append(species.MaxDBH.ToString("0.0").PadLeft(5));
                help.Append(species.MaxHeight.ToString("0.0").PadLeft(6));
                help.Append(species.MaxDBHIncrement.ToString("0.00").PadLeft(6));
                help.Append(species.MaxHeightIncrement.ToString("0.00").PadLeft(6));
                help.Append("   " + TreeSpecies.GetGenus(species.Code).ToString().PadRight(15));
                help.Append(TreeSpecies.GetCommonName(species.Code).ToString().PadRight(30));
                foreach (PlantCodes surType in species.Surrogates)
                    if (surType != species.Surrogates.Last()) help.Append(surType.ToString() + ", ");
                    else help.Append(surType);
                help.AppendLine();
            }
            help.AppendLine();

            help.AppendLine("VARIANT SPECIES GROUPS:");
            help.AppendLine("\tGROUP               SPECIES");
            foreach (TreeSpeciesGroup group in speciesList.Groups)
            {
                help.Append("\t" + group.Name.PadRight(20));
                foreach (TreeSpecies groupSpp in group.Species)
                    if (groupSpp != group.Species.Last()) help.Append(groupSpp.Code.ToString() + ", ");
                    else help.AppendLine(groupSpp.Code.ToString());
            }
            help.AppendLine();
        }


        /// <summary>
        /// Derives the variant DLL by replacing a trailing "SOLTAZO.Management.DLL" (any case) in
        /// this assembly's path; variant "X" gives "SOLTAZO.CommonModels.XModels.dll" and type
        /// "SOLTAZO.XModels.XSimulation". If the path does not end that way it is left unchanged.
        /// </summary>
        public static CommandableRuntime Load(string variantName)
        {
            // Guess the path to the simulation variant from the assembly folder that defines the CommandableSimulation class.
            string assemblyFilePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            assemblyFilePath = Regex.Replace(assemblyFilePath, @"SOLTAZO.Management.DLL$", @"SOLTAZO.CommonModels." + variantName + "Models.dll", RegexOptions.IgnoreCase);

            // Guess the default simulation type from the simulation variant name provided.
            string simulationType = @"SOLTAZO." + variantName + "Models." + variantName + "Simulation";

            // run the variant CommandableRuntime.Load(path, type) method.
            return Load(assemblyFilePath, simulationType);
        }

        // Loads a CommandableRuntime variant from the given file path and type. 
        public static CommandableRuntime Load(string variantAssemblyPath, string variantSimulationType)
        {
            // Load the variant assembly and check that the requested simulation type was found within it.
            if (!File.Exists(variantAssemblyPath)) throw new SOLTAZOException("Check SOLTAZO Variant DLL file path. File does not exist: '{0}'", variantAssemblyPath);
            // Failures are reported in stages: missing file, assembly load error with its path,
            // type not found, instance not created, then wrong interface.
            Assembly variantAssembly;
            ISimulation simulation;

            // Load the assembly DLL file that was specified.
            try
            {
                variantAssembly = Assembly.LoadFrom(variantAssemblyPath);
            }
            catch (Exception e)
            {
                throw new SOLTAZOException("Check SOLTAZO Variant DLL file path. Failed to load SOLTAZO Variant DLL: '{0}'", e, variantAssemblyPath);
            }

            // Search the specified assembly for the specified simulation type and attempt to create the type.
            try
            {
                if (variantAssembly.GetType(variantSimulationType, throwOnError: false, ignoreCase: true) == null)
                    throw new SOLTAZOException("Could not find SOLTAZO simulation type '{0}' in DLL '{1}'.", variantSimulationType, variantAssemblyPath);
                // CreateInstance uses the type's public parameterless constructor and matches the
                // name case-insensitively, as in the lookup above.
                object target = variantAssembly.CreateInstance(variantSimulationType, ignoreCase: true);
                if (target == null) throw new SOLTAZOException("Found SOLTAZO variant simulation type '{0}', but failed to create instance of it.", variantSimulationType);
                // A type that exists but is not an ISimulation yields null here rather than an
                // exception.
                simulation = target as ISimulation;
                if (simulation == null) throw new SOLTAZOException("SOLTAZO variant simulation type '{0}' does not implement interface ISimulation.", variantSimulationType);
            }
            catch (SOLTAZOException) { throw; }
            catch (Exception e) { throw new SOLTAZOException("Found SOLTAZO variant simulation type '{0}', but failed to create instance of it.", e, variantSimulationType); }

            // return a new runtime class for this variant.
            return new CommandableRuntime(simulation);
        }

        /// <summary>
        /// Reflection wraps exceptions thrown by invoked commands in TargetInvocationException, so
        /// those layers are peeled off before the exit code is chosen: CmdException gives 20,
        /// VariantException 30, ModelException 40 and anything else 1.
        /// </summary>
        public static void HandleException(Exception e)
        {
            // Redefine the environment exit codes, if needed.
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            if (e is CmdException) Environment.ExitCode = 20;
            else if (e is VariantException) Environment.ExitCode = 30;
            else if (e is ModelException) Environment.ExitCode = 40;
            else Environment.ExitCode = 1;

            // Parse and display the exception for the user.
            Exception error = e;
            // Messages are re-enabled so the error is shown even if earlier commands suppressed
            // output.
            Dispatch.SuppressMessages = false;
            Dispatch.Message("____________________________________________________________________________________________________________________________________________");
            Dispatch.Message("SOLTAZO FATAL ERROR:");
            // Walks the inner-exception chain, printing each message between rules and skipping
            // TargetInvocationException wrappers that have an inner exception.
            while (error != null)
            {
                if ((error is System.Reflection.TargetInvocationException) && error.InnerException != null)
                {
                    error = error.InnerException;
                    continue;
                }

                Dispatch.Message("--------------------------------------------------------------------------------------------------------------------------------------------");
                Dispatch.Message(error.Message);
                Dispatch.Message("--------------------------------------------------------------------------------------------------------------------------------------------");
                Dispatch.Message("");
                error = error.InnerException;
            }
        }

        /// <summary>
        /// A blank scenario is named "Test" before running. Seed -1 gives a time-seeded generator,
        /// while any other seed repeats the same sequence of per-run seeds. The simulation must
        /// implement ITestable, otherwise the cast throws InvalidCastException on the first run.
        /// </summary>
        public void Test(int numberOfRandomSimulations, int seed = -1)
        {
            
            if (string.IsNullOrWhiteSpace(Simulation.Scenario))
                Simulation.Scenario = "Test";

            Random random = seed == -1 ? new Random() : new Random(seed);
            Dispatch.Message("Running '{0}' random simulations...", numberOfRandomSimulations);
            // Each run receives its own seed from the shared generator, so one seed reproduces the
            // whole series.
            for (int i = 0; i < numberOfRandomSimulations; i++)
            {
                ((ITestable)Simulation).Test(random.Next());
            }
        }
        #endregion
    } // CommandableRuntime Class
}
