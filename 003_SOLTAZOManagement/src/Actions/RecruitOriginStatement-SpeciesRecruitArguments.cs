/*
 * Holds the parsed size, density-share and age options for one species in a recruit command, and
 * turns them into recruit trees on a stand. RecruitOriginStatement creates one instance per
 * species and then calls FillMissingProperties, UpdateSizeConfiguration, ScaleToMetric (for
 * imperial input) and ThrowIfBeyondSizeLimits, in that order. SubmitRecruits later uses the
 * resulting SizeConfiguration to choose how trees are spread over sizes. Unset values are marked
 * with NaN, or with int.MinValue for Age, so later steps can tell them apart from given values.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.Management.Command;
using System.Collections.Generic;

namespace SOLTAZO.Management.Actions
{
    // container class for parsed tree recruitment arguments, specific to a given Recruit Command (e.g. Plant 4) and specific recruit origin options (e.g. NATURAL RECRUITS 10 DBH 1.2 2)
    // most values are optional and may be blank; they will be filled, if possible, from
    // the parent command's values later.
    partial class RecruitOriginStatement
    {
        // Container class that holds information for a single argument to the NATURAL RECRUITS, SEED, PLANT, etc_cmds. Each of these recruit commands can contain more than 1
        // of these arguments.
        // These arguments are used to configure/parameterize tree recruitment.
        internal sealed class SpeciesRecruitArguments
        {
            /// <summary>
            /// The command line these arguments were parsed from; optional keywords are read from
            /// it and every CmdException for this species is reported against it.
            /// </summary>
            internal readonly CmdLine CommandOrigin;
            /// <summary>
            /// Owning statement, read in SubmitRecruits for the total Density and the tree Origin.
            /// </summary>
            private readonly RecruitOriginStatement parent;

            internal SpeciesRecruitArguments(CmdLine commandOrigin, RecruitOriginStatement parent)
            {
                CommandOrigin = commandOrigin;
                this.parent = parent;

                // init optional arguments
                DensityRatio = double.NaN;

                MinDBH = double.NaN;
                MaxDBH = double.NaN;

                MinHeight = double.NaN;
                MaxHeight = double.NaN;

                Mean = double.NaN;
                StandardDeviation = double.NaN;

                this.Age = int.MinValue; // not NaN, since an int can't be.
            }

            #region attributes

            public TreeSpecies Species { get; internal set; }

            /// <summary>
            /// This species' share of the owning statement's Density, as a fraction; it is 1 when
            /// the species is named on the main command line.
            /// </summary>
            public double DensityRatio { get; internal set; }

            public double MinDBH { get; internal set; }

            public double MaxDBH { get; internal set; }

            public double MinHeight { get; internal set; }

            public double MaxHeight { get; internal set; }

            public double Mean { get; internal set; }

            public double StandardDeviation { get; internal set; }

            public int Age { get; internal set; }

            #endregion attributes

            #region helper properties

            public TreeSizeConfiguration SizeConfiguration { get; private set; }

            /// <summary>
            /// Presence is judged from the minimum only; ParseArgumentRange always sets the maximum
            /// too, equal to the minimum when only one value is given.
            /// </summary>
            public bool HasDBH { get { return !double.IsNaN(MinDBH); } }

            public bool HasHeight { get { return !double.IsNaN(MinHeight); } }

            /// <summary>
            /// A range needs strictly different bounds: HT 10 gives MinHeight = MaxHeight = 10, so
            /// HasHeight is true but HasHeightRange is false.
            /// </summary>
            public bool HasHeightRange { get { return HasHeight && MinHeight < MaxHeight; } }

            public bool HasDBHRange { get { return HasDBH && MinDBH < MaxDBH; } }

            #endregion helper properties

            #region methods

            // this method copies properties from the main species or density argument, if it is missing for any sub-commands.
            internal void FillMissingProperties(SpeciesRecruitArguments defaultArgs)
            {
                // DBH and height are copied as min/max pairs, decided by the minimum alone, and
                // Species and DensityRatio are never copied. When defaultArgs is this same object,
                // as for a species named on the main command, nothing changes.
                if (!this.HasDBH)
                {
                    this.MinDBH = defaultArgs.MinDBH;
                    this.MaxDBH = defaultArgs.MaxDBH;
                }
                if (!this.HasHeight)
                {
                    this.MinHeight = defaultArgs.MinHeight;
                    this.MaxHeight = defaultArgs.MaxHeight;
                }
                if (double.IsNaN(this.Mean))
                {
                    this.Mean = defaultArgs.Mean;
                }
                if (double.IsNaN(this.StandardDeviation))
                {
                    this.StandardDeviation = defaultArgs.StandardDeviation;
                }
                // int.MinValue is the unset marker written by the constructor.
                if (this.Age == int.MinValue)
                {
                    this.Age = defaultArgs.Age;
                }
            }

            /// <summary>
            /// Picks one size layout from the sizes that are present, checked in a fixed order.
            /// Nothing set gives Undefined; a range in one measure plus any value of the other
            /// gives Incompatible; a range gives an even spread without StandardDeviation and a
            /// normal spread with it; otherwise the result is a single size. Example: DBH 1.2 2 SD
            /// 0.3 gives NormalRangeOfDBH, and DBH 2 HT 10 gives DBHandHT.
            /// </summary>
            internal void UpdateSizeConfiguration()
            {
                if (!HasDBH && !HasHeight)
                {
                    this.SizeConfiguration = TreeSizeConfiguration.Undefined;
                    return;
                }

                // validate that conflicting size dimensions are not defined
                if (HasDBHRange)
                {
                    if (HasHeight || HasHeightRange)
                    {
                        this.SizeConfiguration = TreeSizeConfiguration.Incompatible;
                        return;
                    }
                }

                if (HasHeightRange)
                {
                    if (HasDBH || HasDBHRange)
                    {
                        this.SizeConfiguration = TreeSizeConfiguration.Incompatible;
                        return;
                    }
                }

                // Reached only when no conflicting measure is set, so a DBH range here stands
                // alone.
                if (HasDBHRange)
                {
                    if (double.IsNaN(StandardDeviation))
                    {
                        // distribute the trees evenly over the DBH range.
                        this.SizeConfiguration = TreeSizeConfiguration.EqualRangeOfDBH;
                    }
                    else
                    {
                        // distribute the trees normally along the DBH range.
                        this.SizeConfiguration = TreeSizeConfiguration.NormalRangeOfDBH;
                    }
                    return;
                }
                if (HasHeightRange)
                {
                    if (double.IsNaN(StandardDeviation))
                    {
                        // distribute the trees evenly over the HT range.
                        this.SizeConfiguration = TreeSizeConfiguration.EqualRangeOfHT;
                    }
                    else
                    {
                        // distribute the trees normally along the HT range.
                        this.SizeConfiguration = TreeSizeConfiguration.NormalRangeOfHT;
                    }
                    return;
                }

                // recruits with a single size, e.g. PLANT 200 DBH 2 and PLANT 200 HT 32
                if (HasHeight && HasDBH)
                {
                    this.SizeConfiguration = TreeSizeConfiguration.DBHandHT;
                    return;
                }
                if (HasDBH)
                {
                    // PLANT 200 DBH 3
                    this.SizeConfiguration = TreeSizeConfiguration.DBH;
                    return;
                }
                // PLANT 200 HT 10
                this.SizeConfiguration = TreeSizeConfiguration.HT;
            }

            // convert imperial values to metric.
            internal void ScaleToMetric()
            {
                // Runs after UpdateSizeConfiguration, because the unit used for Mean and
                // StandardDeviation depends on the layout; NaN fields stay NaN when multiplied.
                this.MinDBH *= UnitConversions.inch_To_cm;
                this.MaxDBH *= UnitConversions.inch_To_cm;
                this.MinHeight *= UnitConversions.ft_To_m;
                this.MaxHeight *= UnitConversions.ft_To_m;

                // scale normal distribution statistics
                if ((this.SizeConfiguration & (TreeSizeConfiguration.HT | TreeSizeConfiguration.RangeOfHT)) != 0)
                {
                    this.Mean *= UnitConversions.ft_To_m;
                    this.StandardDeviation *= UnitConversions.ft_To_m;
                }
                else
                {
                    this.Mean *= UnitConversions.inch_To_cm;
                    this.StandardDeviation *= UnitConversions.inch_To_cm;
                }
            }

            /// <summary>
            /// Compares against the model's limits in metric units, so for imperial input it must
            /// follow ScaleToMetric. Only the minimums are checked, and each failure throws a
            /// CmdException tied to this argument's command line.
            /// </summary>
            internal void ThrowIfBeyondSizeLimits(IStandModel model)
            {
                if (HasDBH && model.HasMinDBHLimit && MinDBH < model.MinDBH)
                {
                    // can't create a tree that is too small
                    throw new CmdException("DBH argument in recruit command must be >= " + model.MinDBH.ToString() + "cm (min tree size supported by variant model).", CommandOrigin);
                }
                if (HasHeight)
                {
                    // The breast-height check applies only when the model reports a minimum DBH
                    // limit; the seedling-height check below always applies.
                    if (model.HasMinDBHLimit && MinHeight < model.BreastHeight)
                    {
                        //can't create trees below DBH
                        throw new CmdException("HT argument in recruit command must be >= " + model.BreastHeight.ToString() + "m (trees below breast height are not supported in this variant model).", CommandOrigin);
                    }

                    if (MinHeight < model.MinSeedlingHeight)
                    {
                        //Can't create trees below the minimum seedling height.
                        throw new CmdException("HT argument in recruit command must be >= " + model.MinSeedlingHeight.ToString() + "m (trees below this height are not supported in this variant model).", CommandOrigin);
                    }
                }
            }

            //Do the actual recruiting
            internal void SubmitRecruits(IStand s)
            {
                // Tree count for this species: Density 200 and DensityRatio 0.25 give r = 50,
                // which becomes the tree factor or is split across size classes below.
                var r = parent.Density * DensityRatio;

                // age <= 0 is considered undefined; the cycle length is used instead
                int yearsToGrow = this.Age <= 0 ? s.Cycle.Years : this.Age;

                // In the equal-range cases the 10 steps give 11 evenly spaced sizes, from min to
                // max inclusive.
                var smallestSteps = 10d; // number of steps a size range is split into.

                ITree t;
                // Undefined and Incompatible have no case here; Initialize throws for them when
                // the command is parsed.
                switch (this.SizeConfiguration)
                {
                    case TreeSizeConfiguration.DBH:
                        //r = density
                        t = s.NewRecruit(species: this.Species, dbh: this.MinDBH, height: double.NaN, crownRatio: double.NaN, treeFactor: r,
                                         age: yearsToGrow, origin: parent.Origin);
                        s.AddRecruit(t);
                        break;

                    case TreeSizeConfiguration.HT:
                        //r = density
                        t = s.NewRecruit(species: this.Species, dbh: double.NaN, height: this.MinHeight, crownRatio: double.NaN, treeFactor: r,
                                         age: yearsToGrow, origin: parent.Origin);
                        s.AddRecruit(t);
                        break;

                    // Both measures are passed here; the single-size cases pass NaN for the
                    // measure that was not given.
                    case TreeSizeConfiguration.DBHandHT:
                        t = s.NewRecruit(species: this.Species, dbh: this.MinDBH, height: this.MinHeight, crownRatio: double.NaN, treeFactor: r,
                                         age: yearsToGrow, origin: parent.Origin);
                        s.AddRecruit(t);
                        break;

                    case TreeSizeConfiguration.EqualRangeOfDBH:

                        // Example: DBH 1 3 with r = 50 gives step 0.2 and trees at 1.0, 1.2, …,
                        // 3.0, each with tree factor 50 / 11 ≈ 4.55, so the factors sum back to r.
                        double step = (this.MaxDBH - this.MinDBH) / smallestSteps;
                        for (int i = 0; i <= smallestSteps; i++)
                        {
                            double d = this.MinDBH + i * step;
                            t = s.NewRecruit(species: this.Species, dbh: d, height: double.NaN, crownRatio: double.NaN,
                                             treeFactor: r / (smallestSteps + 1), age: yearsToGrow, origin: parent.Origin);
                            s.AddRecruit(t);
                        }
                        break;

                    case TreeSizeConfiguration.EqualRangeOfHT:
                        double stepHT = (this.MaxHeight - this.MinHeight) / smallestSteps;
                        for (int i = 0; i <= smallestSteps; i++)
                        {
                            double ht = this.MinHeight + i * stepHT;
                            t = s.NewRecruit(species: this.Species, dbh: double.NaN, height: ht, crownRatio: double.NaN,
                                              treeFactor: r / (smallestSteps + 1), age: yearsToGrow, origin: parent.Origin);
                            s.AddRecruit(t);
                        }
                        break;

                    case TreeSizeConfiguration.NormalRangeOfDBH:

                        // Each size point gets r times its normalized weight, so the tree factors
                        // sum to r.
                        foreach (var p in GetNormalSizeDistribution(smallestSteps))
                        {
                            t = s.NewRecruit(species: this.Species, dbh: p.Key, height: double.NaN, crownRatio: double.NaN,
                                              treeFactor: r * p.Value, age: yearsToGrow, origin: parent.Origin);
                            s.AddRecruit(t);
                        }
                        break;

                    case TreeSizeConfiguration.NormalRangeOfHT:
                        foreach (var p in GetNormalSizeDistribution(smallestSteps))
                        {
                            t = s.NewRecruit(species: this.Species, dbh: double.NaN, height: p.Key, crownRatio: double.NaN,
                                              treeFactor: r * p.Value, age: yearsToGrow, origin: parent.Origin);
                            s.AddRecruit(t);
                        }
                        break;
                }
            }

            /// <summary>
            /// Samples the normal density from StandardDeviation and Mean at min, min + step, …
            /// while x stays at or below max, with step = (max - min) / items. It then divides each
            /// value by their total so the weights sum to 1. The bounds come from DBH only for
            /// NormalRangeOfDBH; any other layout reads the height bounds. Unless MEAN was given,
            /// Mean is the range midpoint set during parsing.
            /// </summary>
            private List<KeyValuePair<double, double>> GetNormalSizeDistribution(double items)
            {
                var min = this.SizeConfiguration == TreeSizeConfiguration.NormalRangeOfDBH ? this.MinDBH : this.MinHeight;
                var max = this.SizeConfiguration == TreeSizeConfiguration.NormalRangeOfDBH ? this.MaxDBH : this.MaxHeight;
                var result = new List<KeyValuePair<double, double>>();

                double step = (max - min) / items;
                double total = 0;
                for (double x = min; x <= max; x = x + step)
                {
                    // get the density at x
                    var p = new KeyValuePair<double, double>(x, NormalDistribution.GetProbability(this.StandardDeviation, this.Mean, x));
                    result.Add(p);
                    total += p.Value;
                }

                // now, normalize the density, so they sum to 1
                for (int i = 0; i < result.Count; i++)
                {
                    result[i] = new KeyValuePair<double, double>(result[i].Key, result[i].Value / total);
                }

                return result;
            }

            #endregion methods

            /// <summary>
            /// Each base layout is a single bit, so the grouped members below can be tested with a
            /// bitwise AND, as ScaleToMetric does with RangeOfHT.
            /// </summary>
            [System.Flags]
            public enum TreeSizeConfiguration
            {
                None = 0,
                Undefined = 1,
                Incompatible = 1 << 1,
                DBH = 1 << 2,
                HT = 1 << 3,
                DBHandHT = 1 << 5,
                EqualRangeOfDBH = 1 << 6,
                EqualRangeOfHT = 1 << 7,
                NormalRangeOfDBH = 1 << 8,
                NormalRangeOfHT = 1 << 9,

                /// <summary>
                /// Groupings of the four range layouts, by spread type and by measure.
                /// </summary>
                EqualRange = EqualRangeOfDBH | EqualRangeOfHT,
                NormalRange = NormalRangeOfDBH | NormalRangeOfHT,
                RangeOfDBH = EqualRangeOfDBH | NormalRangeOfDBH,
                RangeOfHT = EqualRangeOfHT | NormalRangeOfHT,
                Range = EqualRangeOfDBH | EqualRangeOfHT | NormalRangeOfDBH | NormalRangeOfHT
            }
        }
    }
}
