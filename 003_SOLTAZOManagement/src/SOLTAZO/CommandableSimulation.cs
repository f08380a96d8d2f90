using Dispatch = SOLTAZO.Dispatch;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.IO;
using SOLTAZO.CommonModels;
using System.Reflection;
using static SOLTAZO.CommonModels.DataBindAttribute;
using SOLTAZO.Management.Command;
using System.ComponentModel;
using SOLTAZO.Management.SpeciesControl;
using SOLTAZO.Management.Actions;
using System.Text.RegularExpressions;
using System.Threading;
using System.Globalization;


namespace SOLTAZO
{
    /// <summary>
    /// Base command layer. It binds an ISimulation to species and action managers and to
    /// reflection-driven commands, and it dispatches parsed command lines to these or to registered
    /// plugins.
    /// </summary>
    public class CommandableSimulation
    {
        internal CmdReflector CmdReflector { get; }

        [Commandable("Main simulation object instance. Exposes access to simulation settings and the variant model instance.")]
        public ISimulation Simulation { get; private set; }
        public SpeciesManager SpeciesManager { get; private set; }
        internal ActivityManager ActivityManager { get; private set; }

        public Dictionary<string, ICommandable> PluginCommands { get; private set; }

        public CommandableSimulation(ISimulation simulation)
        {
            // Affects only the constructing thread. Commands run on other threads keep that
            // thread's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture; // Set the culture to invariant, so that both numerical and textual parsing and ToString functions remain consistent across systems.
            // The null check must precede the managers, because they read simulation.Model.
            Simulation = simulation ?? throw new SOLTAZOException("Simulation object passed to CommandableRuntime during initailization is null.");

            // Organize the initial species data by species and species group.
            SpeciesManager = new SpeciesManager(simulation.Model.Species);

            // Create the activity manager, which will organize all of the disturbance "actions" associated with a given simulation.
            ActivityManager = new ActivityManager(simulation, SpeciesManager);
            CmdReflector = new CmdReflector(this);

            // Create a new plugin command dictionary so that plugins with unique base commands can be loaded at runtime.
            PluginCommands = new Dictionary<string, ICommandable>();
        }


        #region Public Interface

        /// <summary>
        /// Parses a command string and runs it. ApplicationException types pass through unchanged;
        /// anything else is wrapped.
        /// </summary>
        public void RunCommands(string commands)
        {
            try
            {
                List<CmdLine> lines = CmdLine.ParseCommands(commands);
                RunCommands(lines);
            }
            catch (ApplicationException) { throw; }
            catch (Exception e) { throw new SOLTAZOException("Failed to process commands.", e); }
        }


        /// <summary>
        /// Lines run in order, so a later line sees settings changed by earlier ones. SPECIES and
        /// ACTIONS may appear any number of times.
        /// </summary>
        internal void RunCommands(List<CmdLine> commands)
        {
            //---------------------------
            foreach (CmdLine cmdLine in commands)
            {
                // ToUpper uses the thread culture, which the constructor set to invariant, so the
                // matching does not vary by system.
                switch (cmdLine.Key.ToUpper())
                {
                    case "SPECIES":
                        // Multiple instances of species commands are allowed in a given command file.
                        SpeciesManager.Update(cmdLine);
                        break;
                    case "ACTIONS":
                        // Multiple instances of disturbance commands are allowed in a given command file.
                        ActivityManager.Update(cmdLine);
                        break;
                    default:
                        // Plugin commands are matched by their root key.
                        if (PluginCommands.ContainsKey(cmdLine.Key))
                        {
                            // A fresh reflector is bound to the plugin for each line. The root
                            // line only selects the plugin; only its child lines are executed.
                            CmdReflector impl = new CmdReflector(PluginCommands[cmdLine.Key]);
                            foreach (CmdLine childCmd in cmdLine.ChildCmds)
                            {
                                impl.Implement(childCmd);
                            }
                            continue; // skip the runtime's own commands
                        }
                        CmdReflector.Implement(cmdLine);
                        break;
                }
            }
        }

        /// <summary>
        /// The plugin's own Name property supplies the root key, so it must be non-blank.
        /// </summary>
        [Commandable(@"Initializes a new an ICommandable object from a third party assembly
                       and then adds this object to the Commandable Simulation so that it can be called directly through SOLTAZO commands.")]
        public void PluginCommand(
            [Description("Fully qualified file path to assembly.")]
            string assemblyPath,
            [Description("Type to initialize, including full namespace path.")]
            string typeFullName)
        {
            PluginCommand(assemblyPath, typeFullName, null);
        }

        /// <summary>
        /// Loads the assembly, creates the type by case-insensitive name, requires ICommandable,
        /// then registers the instance. Every failure surfaces as a SOLTAZOException.
        /// </summary>
        [Commandable(@"Initializes a new an ICommandable object from a third party assembly
                       and then adds this object to the Runtime so that it can be called directly through SOLTAZO commands.")]
        public void PluginCommand(
            [Description("Fully qualified file path to assembly.")]
            string assemblyPath,
            [Description("Type to initialize, including full namespace path.")]
            string typeFullName,
            [Description("Name of root command key to access plugin commands.")]
            string commandName)
        {
            // Load the variant assembly and check that the requested simulation type was found within it.
            if (!File.Exists(assemblyPath)) throw new SOLTAZOException("Failed to load external assembly (dll). File does not exist: '{0}'", assemblyPath);
            Assembly pluginAssembly;
            ICommandable command;

            // Load the assembly DLL file that was specified.
            try
            {
                pluginAssembly = Assembly.LoadFrom(assemblyPath);
            }
            catch (Exception e)
            {
                throw new SOLTAZOException("Failed to load external assembly (dll): '{0}'", e, assemblyPath);
            }

            // Search the specified assembly for the specified simulation type and attempt to create the type.
            try
            {
                if (pluginAssembly.GetType(typeFullName, throwOnError: false, ignoreCase: true) == null)
                    throw new SOLTAZOException("Could not find type '{0}' in assembly '{1}'.", typeFullName, assemblyPath);
                object target = pluginAssembly.CreateInstance(typeFullName, ignoreCase: true);
                if (target == null) throw new SOLTAZOException("Found type '{0}', but failed to create instance of it.", typeFullName);
                command = target as ICommandable;
                if (command == null) throw new SOLTAZOException("Type '{0}' does not implement interface '{1}'.", typeFullName, typeof(ICommandable).FullName);
            }
            catch (SOLTAZOException) { throw; }
            catch (Exception e) { throw new SOLTAZOException("Found type '{0}', but failed to create instance of it.", e, typeFullName); }

            PluginCommand(command, commandName);
        }

        /// <summary>
        /// A non-blank commandName overwrites command.Name; otherwise command.Name must already be
        /// non-blank. Registering under an existing name replaces the earlier plugin.
        /// </summary>
        public void PluginCommand(ICommandable command, string commandName = null)
        {
            // Check arguments.
            if (command == null) {
                throw new ArgumentNullException(nameof(command), "Plugin command object argument was passed as null.");
            }

            // A blank commandName leaves the plugin's own Name untouched.
            if (string.IsNullOrWhiteSpace(commandName)) {
                if (string.IsNullOrWhiteSpace(command.Name)) {
                    throw new SOLTAZOException("Type '{0}' does not define a command name; therefore you must programically pass a command name as a 2nd argument to PluginCommand.", command.GetType().FullName);
                }
            }
            else {
                command.Name = commandName;
            }

            // For better distinction, only allow the user to call one plugin, per root-command key, at a time.
            // If the user needs to run more than one command set, they can create more than one plugin instance of the same type, each with a different name attribute.
            // Otherwise a new instance of that command set would be required each time the user decides to repeat a command set with different arguments a second time.
            // Remove the prior plugin commands object, if it exists.
            if (PluginCommands.ContainsKey(command.Name))
            {
                PluginCommands[command.Name].Simulation   = null; // Make sure that the interface knows this reference is no longer being accessed.
                PluginCommands[command.Name] = null; // Encourage quick destruction by the garbage collector.
                PluginCommands.Remove(command.Name);
            }

            // Bind the new plugin commands object and add it to the existing command dictionary.
            command.Simulation = Simulation;
            // Add cannot throw for a duplicate key here, because any existing key was removed
            // above.
            PluginCommands.Add(command.Name, command);
        }
        #endregion


        #region Helper Functions
        /// <summary>
        /// Builds the full help text: the calling convention, the stand and tree column
        /// specifications, the species tables, then every reflected command.
        /// </summary>
        public string GetCommandHelp()
        {
            string variantName = Simulation.GetType().Namespace;
            // The variant name shown is the simulation type's namespace.
            StringBuilder help = new StringBuilder("#"+ variantName + " HELP\r\n");

            help.AppendLine("EXE CALLING CONVENTION:");
            help.AppendLine(" #Put this next line in a DOS batch file and run:");
            help.AppendLine(" SOLTAZO [Your Variant Name] [Your Command File Path]\\Your_SOLTAZO_CommandFile.txt");
            help.AppendLine();

            // Write the specification for the STANDLIST and TREELIST input tables.
            help.AppendLine("INPUT TABLE SPECIFICATIONS:");
            help.AppendLine(" STANDLIST [Default table name = SOLTAZO_STANDLIST]:");
            Type standType = Simulation.GetStandType();
            AppendHelp_BindableColumns(help, standType);

            help.AppendLine(" TREELIST  [Default table name = SOLTAZO_TREELIST]:");
            AppendHelp_BindableColumns(help, Simulation.GetTreeType());
            help.AppendLine();

            // Write the specification for the variant species.
            help.AppendLine("VARIANT SPECIES SPECIFICATIONS:");
            TreeSpeciesList speciesList = Simulation.Model.Species;
            AppendHelp_Species(help, speciesList);

            // Write a list of all recognizable commands and their appropriate help.
            help.AppendLine("RUNTIME COMMANDS:");
            CmdReflector.AppendCommandHelp(help, " ");
            return help.ToString();
        }

        /// <summary>
        /// Writes one block per data-bound column, name padded to the longest name plus one, e.g.
        /// "DBH" and "SurveyID" give width 9. A type with no bound columns writes nothing.
        /// </summary>
        private static void AppendHelp_BindableColumns(StringBuilder help, Type bindableType)
        {
            DataBindInfo[] columns = GetBindInfo(bindableType);
            if(columns.Length == 0) return;
            int longestColumnName = columns.Max(x => x.ColumnName.Length) + 1;
            foreach (DataBindInfo column in columns)
            {
                help.Append("  Column: " + column.ColumnName.PadRight(longestColumnName));
                help.Append(" #");
                if(column.Description != null)
                    help.AppendLine(Regex.Replace(column.Description, @"\s+", " "));
                else help.AppendLine("Missing description.");

                help.AppendLine("\tData Format: " + column.ColumnType.Name);
                if(column.Optional)
                    help.AppendLine("\tDefault: " + column.DefaultValue?.ToString());
                else 
                    help.AppendLine("\tRequired: " + (!column.Optional).ToString());

                if (column.PropertyType.IsEnum)
                {
                    help.Append("\tValid Options: ");
                    foreach(string enumValue in Enum.GetNames(column.PropertyType))
                        help.Append(enumValue + " | ");
                    help.AppendLine();
                }
                else if (column.MetricConvertible)
                    help.AppendLine("\tMetric Conversion (if USA units): " + column.MetricMultiplier.ToString("0.#####"));
            }
        }


        private static void AppendHelp_Species(StringBuilder help, TreeSpeciesList speciesList)
        {
            help.AppendLine("\t             MAXIMUM (metric; cm, m)");
            help.AppendLine("\tUSDA    SOLTAZO -------------------------");
            help.AppendLine("\tPLANT   KEY   DBH    HT  DBHI   HTI   GENUS          NAME                          SURROGATES ");
            help.AppendLine("\t-------------------------------------------------------------------------------------------------------------------");
            foreach (TreeSpecies species in speciesList)
            {
                // Plant codes are printed through GetPlantCodeName here and for surrogates and
                // groups. Columns that are too long push the rest of the row right.
                help.Append("\t" + TreeSpecies.GetPlantCodeName(species.Code).PadRight(8));
                help.Append(species.Key.PadRight(4));
                help.Append(species.MaxDBH.ToString("0.0").PadLeft(5));
                help.Append(species.MaxHeight.ToString("0.0").PadLeft(6));
                help.Append(species.MaxDBHIncrement.ToString("0.00").PadLeft(6));
                help.Append(species.MaxHeightIncrement.ToString("0.00").PadLeft(6));
                help.Append("   " + TreeSpecies.GetGenus(species.Code).ToString().PadRight(15));
                help.Append(TreeSpecies.GetCommonName(species.Code).ToString().PadRight(30));
                foreach(PlantCodes surType in species.Surrogates)
                    if(surType != species.Surrogates.Last()) help.Append(TreeSpecies.GetPlantCodeName(surType) + ", ");
                    else help.Append(TreeSpecies.GetPlantCodeName(surType));
                help.AppendLine();
            }
            help.AppendLine();

            help.AppendLine("VARIANT SPECIES GROUPS:");
            help.AppendLine("\tGROUP               SPECIES");
            foreach (TreeSpeciesGroup group in speciesList.Groups)
            {
                help.Append("\t" + group.Name.PadRight(20));
                // The line break comes from the last species, so an empty group's name runs into
                // the next group's line.
                foreach (TreeSpecies groupSpp in group.Species)
                    if (groupSpp != group.Species.Last()) help.Append(TreeSpecies.GetPlantCodeName(groupSpp.Code) + ", ");
                    else help.AppendLine(TreeSpecies.GetPlantCodeName(groupSpp.Code));
            }
            help.AppendLine();
        }
        #endregion
    }
}
