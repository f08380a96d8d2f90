/*
 * Parses one recruit command line into a total density, a tree origin and one
 * SpeciesRecruitArguments per species, validating as it goes so that errors surface as
 * CmdExceptions when the command is read. The constructor runs Initialize, which reads the species
 * and density at the head of the command, the optional keyword arguments and any species-ratio
 * child commands. Initialize then completes, sizes, scales and range-checks every species entry.
 * SubmitRecruits later hands the stand to each entry and reports the command's Density to
 * RecruitGroup.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.Management.Command;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.Management.Actions
{
    // Recruitment origin options (e.g. NATURAL RECRUITS...).
    // This class parses and validates arguments in settings.
    internal sealed partial class RecruitOriginStatement
    {
        /// <summary>
        /// Owning activity; it supplies the user's unit system and, through its manager, the
        /// simulation's variant model.
        /// </summary>
        internal readonly Activity Prescription;
        private readonly CmdLine Cmd;

        public RecruitOriginStatement(CmdLine cmd, Activity parent)
        {
            this.Cmd = cmd;
            this.Prescription = parent;
            this.Statements = new List<SpeciesRecruitArguments>();
            Initialize();
        }

        /// <summary>
        /// Origin code parsed from the command key and passed to every recruit tree.
        /// </summary>
        public TreeOriginCodes Origin { get; private set; }

        /// <summary>
        /// Total trees to recruit, taken from the density argument; it is always &gt; 0 once
        /// Initialize succeeds.
        /// </summary>
        public double Density { get; private set; }

        public TreeSpeciesList SpeciesList
        {
            // Walks Prescription.Manager.Simulation.Model on every read; a null anywhere on that
            // chain surfaces as a CmdException for this command instead of a
            // NullReferenceException.
            get
            {
                try
                {
                    return Prescription.Manager.Simulation.Model.Species;
                }
                catch (NullReferenceException exc)
                {
                    throw new CmdException("Failed to reference the variant model's species list.", this.Cmd, exc);
                }
            }
        }

        public List<SpeciesRecruitArguments> Statements { get; private set; }

        #region Methods

        private void Initialize()
        {
            // Origin is read before anything else so the missing-argument error can name it.
            Origin = Cmd.ParseKey<TreeOriginCodes>();
            if (!Cmd.HasArguments)
            {
                throw new CmdException("Expected a species or density argument after command '{0}'.", Cmd, Origin);
            }

            // The recruit commands, e.g. PLANT, SEED, etc can have different forms, including:
            // (1) PLANT <densityConstant> [arguments]
            // (2) PLANT <Species> <densityConstant> [arguments]
            // (3) PLANT [arguments] { child_cmd }, where child_cmd = <Species> <densityConstant> [child_cmd_arguments]

            // We'll first determine if form No. 1 or NO. 2 is being used, since it doesn't have any child commands.

            SpeciesRecruitArguments result = new SpeciesRecruitArguments(Cmd, this);
            // A first argument that is a variable or a text literal is looked up as a species
            // code, while a number is left for density. An unknown code throws rather than being
            // treated as density.
            if (Cmd.Arguments[0].Type == ArgType.Variable | Cmd.Arguments[0].Type == ArgType.TextLiteral)
            {
                // the first argument may be a species.
                result.Species = SpeciesList.Find(Cmd.Arguments[0].Text, true);

                if (result.Species == null)
                {
                    throw new CmdException("Species code '{0}' in recruit command argument is unknown to the Variant model.", Cmd, Cmd.Arguments[0].Text);
                }
            }

            // each form has different number of arguments at the head
            int densityArgumentIndex = result.Species == null ? 0 : 1;

            // a density argument is required in either form.
            if (Cmd.Arguments.Count <= densityArgumentIndex)
            {
                throw new CmdException("Expected density argument after species argument.", Cmd);
            }

            // With a species the density is argument 1, without one it is argument 0; e.g. PLANT
            // DF 200 DBH 2 reads density from index 1 and optional keywords from index 2.
            Density = Cmd.ValidateArgument(densityArgumentIndex, ArgType.Number).Value;
            #region validate recruit density

            if (Density <= 0)
            {
                throw new CmdException("Number of trees to recruit must be > 0", Cmd);
            }

            #endregion validate recruit density

            // consider the remaining arguments to be optional attributes.
            ParseOptionalAttributeArguments(result, ++densityArgumentIndex);

            // Without a species on the main line, child commands are required, and each one
            // supplies a species and its share; the options parsed into result above then serve
            // only as defaults for those children.
            if (result.Species == null)
            {
                // this is form No.3.

                if (!Cmd.HasChildCmds)
                {
                    throw new CmdException("Species argument OR additional sub-commands are expected.", Cmd);
                }
                // we expect 1 to n sub-commands that define proportions for different recruit species
                foreach (var child in Cmd.ChildCmds)
                {
                    var childResult = ParseSpeciesRatioSubStatement(child, this);
                    Statements.Add(childResult);
                }
            }
            else
            {
                // this is form No.1 or 2

                if (Cmd.HasChildCmds)
                {
                    throw new CmdException("Sub-commands used to define one or more species proportions are not permitted when the recruit species is defined in the PLANT, SEED, or COPPICE statement.", Cmd);
                }
                // add the initial result to the Origins list
                result.DensityRatio = 1;
                // A single named species takes the whole density.
                Statements.Add(result);
            }

            //validate all recruit size arguments
            foreach (var arg in Statements)
            {
                // check for missing attributes, fill any with default/parent values
                arg.FillMissingProperties(result);
                // Defaults are filled first so that sizes inherited from the main command count
                // when UpdateSizeConfiguration picks the layout. Scaling then depends on that
                // layout, and the size limits are checked last because they are metric.
                arg.UpdateSizeConfiguration();

                #region missing DBH or HT

                if (arg.SizeConfiguration == SpeciesRecruitArguments.TreeSizeConfiguration.Undefined)
                {
                    throw new CmdException("Tree DBH or HT arguments must be specified.", arg.CommandOrigin);
                }

                #endregion missing DBH or HT

                #region incompatible size args

                if (arg.SizeConfiguration == SpeciesRecruitArguments.TreeSizeConfiguration.Incompatible)
                {
                    throw new CmdException("Incompatible DBH and HT arguments in recruit command. Only DBH distribution arguments OR Height distribution arguments can be passed.\r\nWhen a size distribution is defined for either DBH or HT, the other measure must not appear in arguments passed.", arg.CommandOrigin);
                }

                #endregion incompatible size args

                // convert imperial to metric
                if (this.Prescription.UserUnits == UnitSystems.Imperial)
                {
                    arg.ScaleToMetric();
                }

                // can't create a tree that is too small
                arg.ThrowIfBeyondSizeLimits(Prescription.Manager.Simulation.Model);
            } // next recruitment size argument

            // Validate that densities sum to 100%.
            var totalDensityRatios = Statements.Sum(x => x.DensityRatio);
            // Shares are fractions, so they must sum to 1 within 1e-6: children at 60% and 40%
            // pass, while 60% and 30% fail with 90% in the message. A single named species has
            // ratio 1.
            if (Math.Abs(1 - totalDensityRatios) > 1e-6)
            {
                throw new CmdException("Recruit command species ratios must add to 100%. Currently they add to '{0}%'.", Cmd, (float)totalDensityRatios * 100d);
            }
        }

        /// <summary>
        /// Builds one species entry from a child command whose key is the species code and whose
        /// first argument is that species' share; further keyword arguments start at index 1.
        /// </summary>
        private static SpeciesRecruitArguments ParseSpeciesRatioSubStatement(CmdLine cmd, RecruitOriginStatement parent)
        {
            var result = new SpeciesRecruitArguments(cmd, parent);

            //
            // The sub-command's KEY is the species code, 
            // and the first and only required argument is the number / percent
            // of total recruits this sub-command represents.

            result.Species = parent.SpeciesList.Find(cmd.Key, checkAllCodes: true);

            if (result.Species == null)
            {
                throw new CmdException("Species code '{0}' in recruitment sub-command is unknown to the Variant model.", cmd, cmd.Key);
            }

            result.DensityRatio = cmd.ValidateArgument(0, ArgType.Percent, false).Value;

            // The share is kept as a fraction in (0, 1], which matches the sum-to-1 check in
            // Initialize.
            if (result.DensityRatio > 1 | result.DensityRatio <= 0)
            {
                throw new CmdException("Species density proportion '" + (result.DensityRatio * 100).ToString() + "%' must be <=100% and >0% in recruit command.",
                    cmd);
            }

            // parse the optional arguments to the sub-command
            if (cmd.Arguments.Count == 1)
            {
                // no arguments to parse
                return result;
            }
            else
            {
                ParseOptionalAttributeArguments(result, 1);
            }

            return result;
        }

        /// <summary>
        /// Reads keyword options from keywordStartIndex to the end of the command; each helper
        /// moves the index past the keyword and its values, which ends the loop. Example: DBH 1.2 2
        /// SD 0.3 starting at index 2 uses indexes 2–4 for DBH, then 5–6 for SD. A repeated keyword
        /// overwrites the earlier value.
        /// </summary>
        private static void ParseOptionalAttributeArguments(SpeciesRecruitArguments result, int keywordStartIndex)
        {
            CmdLine cmd = result.CommandOrigin;

            while (keywordStartIndex < cmd.Arguments.Count)
            {
                double lowerBound, upperBound;
                var key = cmd.ValidateArgumentKey<RecruitOriginArgumentKeys>(keywordStartIndex);
                switch (key)
                {
                    case RecruitOriginArgumentKeys.DBH:
                        ParseArgumentRange(cmd, key, ref keywordStartIndex, out lowerBound, out upperBound);
                        result.MinDBH = lowerBound;
                        result.MaxDBH = upperBound;

                        // The midpoint is used only while Mean is unset, so a MEAN given before is
                        // kept, a MEAN given after overwrites it, and if both DBH and HT appear
                        // the first one decides. DBH 1.2 2 gives Mean 1.6.
                        if (result.HasDBH && double.IsNaN(result.Mean))
                        {
                            // use the mid-point of the range as normal distribution mean
                            result.Mean = ((result.MaxDBH - result.MinDBH) / 2) + result.MinDBH;
                        }
                        break;

                    case RecruitOriginArgumentKeys.HT:
                        ParseArgumentRange(cmd, key, ref keywordStartIndex, out lowerBound, out upperBound);
                        result.MinHeight = lowerBound;
                        result.MaxHeight = upperBound;

                        if (result.HasHeight && double.IsNaN(result.Mean))
                        {
                            // use the mid-point of the range as normal distribution mean
                            result.Mean = ((result.MaxHeight - result.MinHeight) / 2) + result.MinHeight;
                        }
                        break;

                    case RecruitOriginArgumentKeys.Mean:
                        result.Mean = ParseArgumentValue(cmd, key, ref keywordStartIndex);
                        break;

                    case RecruitOriginArgumentKeys.SD:
                        result.StandardDeviation = ParseArgumentValue(cmd, key, ref keywordStartIndex);
                        break;

                    case RecruitOriginArgumentKeys.Age:
                        // The value is truncated to an int, so 4.7 becomes 4.
                        result.Age = (int)ParseArgumentValue(cmd, key, ref keywordStartIndex);
                        break;

                    default:

                        throw new CmdException("Command argument keyword '{0}' is recognized, but not implemented in SOLTAZO. " +
                            "This error should not occur, please contact developers.",
                            cmd, key);
                } // end switch
            } // end while next argument
        }

        /// <summary>
        /// Reads one required bound and an optional second one; a following argument of type
        /// Variable is taken as the next keyword, not as a bound. With one value both bounds are
        /// equal and the index moves by 2; with two values it moves by 3.
        /// </summary>
        private static void ParseArgumentRange(CmdLine cmd, RecruitOriginArgumentKeys key, ref int keyIndex, out double lowerBound, out double upperBound)
        {
            lowerBound = double.NaN;
            upperBound = double.NaN;

            if (cmd.Arguments.Count <= keyIndex + 1 || cmd.Arguments[keyIndex + 1].Type == ArgType.Variable)
            {
                throw new CmdException("Expected a numeric argument after the SOLTAZO command argument '" + key.ToString() + "'.", cmd);
            }

            lowerBound = cmd.ValidateArgument(keyIndex + 1, ArgType.Int | ArgType.Double).Value;

            upperBound = lowerBound; // default to a range of 1 size, if no upper/max given.

            if (cmd.Arguments.Count <= keyIndex + 2 || cmd.Arguments[keyIndex + 2].Type == ArgType.Variable)
            {
                // no upper bound or max given.
                keyIndex += 2;
                return;
            }
            else
            {
                upperBound = cmd.ValidateArgument(keyIndex + 2, ArgType.Int | ArgType.Double).Value;
                keyIndex += 3;
            }

            // Runs only when an upper bound was given, because the single-value path returns
            // above.
            if (lowerBound <= 0 || lowerBound > upperBound)
            {
                throw new CmdException("Min '" + key.ToString() + "' must be > 0 and <= max range in recruitment command arguments.", cmd);
            }
        }

        /// <summary>
        /// Reads the one numeric value after a keyword and moves the index past both.
        /// </summary>
        private static double ParseArgumentValue(CmdLine cmd, RecruitOriginArgumentKeys key, ref int keyIndex)
        {
            if (cmd.Arguments.Count <= keyIndex + 1 || cmd.Arguments[keyIndex + 1].Type == ArgType.Variable)
            {
                throw new CmdException("Expected a numeric value after the SOLTAZO command argument '" + key.ToString() + "'.", cmd);
            }

            var result = cmd.ValidateArgument(keyIndex + 1, ArgType.Int | ArgType.Double).Value;

            keyIndex += 2;
            return result;
        }

        /// <summary>
        /// Adds every species entry's trees to the stand and returns the command's total Density,
        /// which RecruitGroup sums; the return value does not depend on how many trees were added.
        /// </summary>
        internal double SubmitRecruits(IStand s)
        {
            foreach (var arg in this.Statements)
            {
                arg.SubmitRecruits(s);
            }

            return this.Density;
        }

        #endregion Methods

        /// <summary>
        /// Keyword options accepted after the density or species share, read through
        /// ValidateArgumentKey in ParseOptionalAttributeArguments.
        /// </summary>
        public enum RecruitOriginArgumentKeys
        {
            DBH = 0,
            HT = 1,
            Mean = 2,
            SD = 3,
            Age = 4
        }
    }
}
