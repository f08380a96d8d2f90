/*
 * Holds one tree record of a stand projection: its measured size, expansion factor in stems per
 * hectare, stems to cut, and the annual growth and mortality rates filled in during a cycle.
 * Setters check values against species limits and the stand's cycle status. Setting DBH or species
 * recomputes basal area and crown competition factor through the stand model, so Initialize must
 * bind the stand, and the species must be set, before DBH or height. Projection methods work out
 * end-of-year and end-of-cycle values without changing state, and CommitChanges writes them back
 * at cycle end. Split and ShallowClone add records built from shallow copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// The three type parameters tie a tree to the concrete model and stand types, so Stand, Split
    /// and ShallowClone return the concrete types without casts by callers.
    /// </summary>
    public abstract class Tree<ModelT, StandT, TreeT> : ITree
        where ModelT : StandModel<ModelT, StandT, TreeT>, new()
        where StandT : Stand<ModelT, StandT, TreeT>, new()
        where TreeT : Tree<ModelT, StandT, TreeT>, new()
    {
        private TreeSpecies species;  // see public Species property for species object instance
        /// <summary>
        /// Stems per hectare scheduled for cutting. StemsToCut keeps it between 0 and stems, Split
        /// scales it, and CommitChanges resets it to 0.
        /// </summary>
        private double cut; 

        /// <summary>
        /// Snag stems that fell; writable only on DeadSnag records.
        /// </summary>
        private double snagFall;
        private short birthYr;
        private short deathYr;
        private byte decay;

        /// <summary>
        /// Stays long.MinValue until Initialize assigns the stand's next automatic ID.
        /// </summary>
        private long id = long.MinValue;
        /// <summary>
        /// Size and rate fields start as NaN, meaning not yet known. The Has properties and the
        /// projection methods test for NaN, not zero.
        /// </summary>
        private double dbh = double.NaN;
        private double ht = double.NaN;
        private double crownRatio = double.NaN;
        /// <summary>
        /// Expansion factor defaults to one stem per record until loaded or set.
        /// </summary>
        private double stems = 1;
        private double dbhIncr = double.NaN;
        private double htIncr = double.NaN;
        private double mortRate = double.NaN;
        private double htToCrownIncr = double.NaN;
        /// <summary>
        /// Height requested by ScheduleTopKill; NaN means none is pending. CommitChanges applies it
        /// and clears it, and HasTopKill counts it as well as topKillHt.
        /// </summary>
        private double scheduledTopKillHt = double.NaN;
        private double topKillHt = double.NaN;
        
        protected Tree()
        {
            // Competition values start as NaN. The DBH setter computes BA and CCF; the larger-tree
            // sums are public and left for other code to assign.
            this.BA = double.NaN;
            this.CCF = double.NaN;
            this.BAL = float.NaN;
            this.CCFL = float.NaN;
            this.BAL_AfterCut = float.NaN;
            this.CCFL_AfterCut = float.NaN;
        }

        /// <summary>
        /// Binds the tree to its stand and gives it an automatic ID: it takes the stand's current
        /// NewTreeID and then decrements the stand's counter, so successive trees get successively
        /// lower IDs. Stand and ID are set before the overridable hook runs, so the hook can use
        /// them. A SOLTAZOException from the hook passes through unchanged; any other exception is
        /// wrapped in a ModelException naming the concrete tree type.
        /// </summary>
        internal void Initialize(StandT stand)
        {
            if (stand == null)
            {
                throw new NullReferenceException("Failed to initialize tree. Stand reference passed is null.");
            }
            if (stand.Model == null)
            {
                throw new NullReferenceException("Failed to initialize tree. Stand.Model reference passed is null.");
            }

            this.Stand = stand;
            this.id = stand.NewTreeID--;

            try
            {
                this.Initialize();
            }
            catch (SOLTAZOException)
            {
                throw; // just re-throw, already logged
            }
            catch (Exception exception)
            {
                throw new ModelException("Failed to initialize '{0}'.", exception, new object[] { this.GetType().Name });
            }
        }

        /// <summary>
        /// Overridable hook for subclasses, called from Initialize(StandT) after Stand and ID are
        /// set; the base version does nothing.
        /// </summary>
        protected virtual void Initialize() { }

        /// <summary>
        /// Gets the id of this tree. Do not set. Set the public <seealso cref="Tree{ModelT, StandT, TreeT}.PublicID"/> (db-binding) instead.
        ///</summary>
        [DataBind(ColumnName = "TreeID", DefaultValue = long.MaxValue)]
        [System.ComponentModel.Description("Tree identification number. Must be unique and >=0. \r\n                       If no TreeID column is provided when loading tree records from a table,\r\n                       then a internal negative identification number assigned by SOLTAZO will be used.")]
        public long ID
        {
            get { return this.id; }
            // Negative IDs are rejected before the long.MaxValue test. long.MaxValue matches the
            // DataBind default, so a record with no TreeID column keeps the automatic ID from
            // Initialize.
            internal set
            {
                if(value < 0) throw new ModelException("Could not set ID. Tree ID must be >= 0.");
                if (value == long.MaxValue) return; // skip assignment
                this.id = value;
            }
        }

        public TreeSpecies Species
        {
            get { return this.species; }
        }

        [DataBind(ColumnName = "Species")]
        [System.ComponentModel.Description("Species alpha-code or numeric ID.")]
        internal string SpeciesKey
        {
            // Returns null when no species is set. Assignment goes through SetSpecies(string),
            // which resolves direct keys, plant codes and surrogate groups.
            get { return this.Species != null ? this.Species.Key : null; }
            set { this.SetSpecies(value); }
        }

        /// <summary>
        /// Get or set tree DBH in cm. Use zero or <see cref="double.NaN"/> to indicate missing diameter.
        /// </summary>
        [DataBind(DefaultValue = double.NaN, MetricMultiplier = UnitConversions.inch_To_cm)]
        [System.ComponentModel.Description("Diameter at breast height in centimeters.")]
        public double DBH
        {
            get { return this.dbh; }
            internal set
            {
                // Zero and NaN both mean missing. DBH is stored as NaN, so HasDBH is false, while
                // BA and CCF become 0 rather than NaN.
                if (value == 0 || double.IsNaN(value))
                {
                    this.dbh = double.NaN;
                    this.BA = 0;
                    this.CCF = 0;
                    return;
                }
                // Values above the species maximum are accepted up to 1.5 times that maximum;
                // negatives and anything beyond 1.5 times throw. With MaxDBH 200 cm, 250 is stored
                // (with a warning only while the stand is loading) and 301 throws. This path reads
                // the species, so the species must already be set.
                if(value < 0 || value > this.species.MaxDBH)
                {
                    if(value < 0 || value > this.species.MaxDBH* 1.5)
                    {
                        throw new TreeException("Failed to set DBH to {0} cm. DBH is constrained to be between 0 and 1.5 times the maximum ({1} cm) defined for this species.", this, value, this.species.MaxDBH);
                    }
                    else if(this.Stand.Cycle.Status == CycleStatus.LoadingStand)
                    {
                        Dispatch.Warning("DBH", WarningLevel.High, 1, "Set unusually high DBH of {0} cm for tree:\r\n\t{1} ", value, this);
                    }

                }
                this.dbh = value;
                // Basal area is the squared DBH times a constant: a 30 cm DBH gives 900 ×
                // 0.00007854 = 0.0706860.
                this.BA = Math.Pow(value, 2)*0.00007854;

                
                try
                {
                    // Recomputed through the stand model each time a valid DBH is stored, so Stand
                    // and its Model must already be bound by Initialize.
                    this.CCF = this.Stand.Model.PredictCCF(this.species, this.dbh, this.Stand); // update crown competition factor
                }
                catch (ModelException)
                {
                    throw; // just re-throw, already logged
                }
                catch (Exception exception)
                {
                    throw new ModelException("Failed to update tree CCF property after setting DBH. Check method 'Stand.Model.PredictCCF' for errors.", exception);
                }
            
            }


        }

        /// <summary>
        /// Gets or sets the tree height in meters. Use zero or <see cref="double.NaN"/> to indicate missing height.
        /// </summary>
        [DataBind(ColumnName = "HT", DefaultValue = double.NaN, MetricMultiplier = UnitConversions.ft_To_m)]
        [System.ComponentModel.Description("Height to tip of tree.")]
        public double Height
        {
            get { return this.ht; }
            internal set
            {
                // A missing height also clears the recorded top-kill height.
                if (value == 0 || double.IsNaN(value))
                {
                    this.ht = double.NaN;
                    this.topKillHt = double.NaN;
                    return;
                }
                // Same rule as DBH: up to 1.5 times the species MaxHeight is stored, with a
                // warning only during stand loading. Unlike DBH, nothing derived is recomputed
                // here.
                if (value < 0 || value > this.species.MaxHeight)
                {
                    if (value < 0 || value > this. species.MaxHeight * 1.5)
                    {
                        throw new TreeException("Failed to set height to {0} m. Height is constrained to be between 0 and 1.5 times the maximum ({1} m) defined for this species.", this, value, this.species.MaxHeight);
                    }
                    else if(this.Stand.Cycle.Status == CycleStatus.LoadingStand)
                    {
                        Dispatch.Warning("Height", WarningLevel.High, 1, "Set unusually high Height of {0} m for tree:\r\n\t{1} ", value, this);
                    }
                }
                this.ht = value;
            }
        }

        [DataBind(ColumnName = "HTK", DefaultValue = double.NaN, MetricMultiplier = UnitConversions.ft_To_m)]
        [System.ComponentModel.Description("Height to top kill in meters. Must be <= Height.")]
        public double HeightTopKill
        {
            get { return this.topKillHt; }
            internal set
            {
                // Zero or NaN clears top kill. The upper bound is enforced only when a height is
                // known, so with a missing height any non-negative value is stored.
                if (value == 0 || double.IsNaN(value))
                {
                    this.topKillHt = double.NaN;
                    return;
                }

                if (value < 0 || (this.HasHeight && value > this.ht))
                {
                    throw new TreeException("Failed to set tree top kill height to {0} m; value must be between zero and current tree height {1} m.", this, value, this.ht);
                }
                this.topKillHt = value;
            }
        }

        /// <summary>
        /// Get or set the crown ratio as a fraction from 0 to 1.0, or use <see cref="double.NaN"/> if crown ratio is unknown.
        /// </summary>
        [DataBind(ColumnName = "CR", DefaultValue = double.NaN)]
        [System.ComponentModel.Description("Crown ratio. Must be between 0 and 1.")]
        public double CrownRatio
        {
            get { return this.crownRatio; }
            internal set
            {
                // Accepts a fraction or a percentage. Values above 1 are divided by 100, so 45
                // becomes 0.45, while exactly 1 stays 1.0 and 0.5 stays 0.5. NaN fails both
                // comparisons and is stored as NaN, which marks crown ratio as unknown.
                if (value < 0 || value > 100)
                {
                    throw new TreeException("Failed to set crown ratio to {0}. Crown ratio must be set to between 0 and 100, or to NaN.", this, value);
                }
                if (value > 1)
                {
                    this.crownRatio = value / 100.0;
                }
                else
                {
                    this.crownRatio = value;
                }
            }
        }

        [DataBind(ColumnName = "DBHI", DefaultValue = double.NaN, MetricMultiplier = UnitConversions.inch_To_cm)]
        [System.ComponentModel.Description("DBH increment in cm/year.")]
        public double DBHIncrement
        {
            get { return this.dbhIncr; }
            // Out-of-range values are tolerated only while the stand is loading. Values below
            // -0.05 or above twice the species maximum draw a warning; values in between are
            // stored silently. In any other cycle status an out-of-range value throws. NaN fails
            // both comparisons and is stored, and the DBH projections then treat it as no growth.
            set
            {
                // check legal min and max
                if (value < 0.0 || value > this.species.MaxDBHIncrement)
                {
                    // check to see that the increment isn't truly crazy
                    if (this.Stand.Cycle.Status == CycleStatus.LoadingStand)
                    {
                        if (value < -0.05)
                        {
                            Dispatch.Warning("DBHI", WarningLevel.High, 1, "Set negative tree DBH increment observation of {0} cm/year" +
                            " while loading tree:\r\n\t{1}", value.ToString("0.####"), this);
                        }
                        else if (value > this.species.MaxDBHIncrement * 2)
                        {
                            Dispatch.Warning("DBHI", WarningLevel.High, 1, "Set unusually high DBH increment observation of {0} cm/year" +
                            " while loading tree:\r\n\t{1}", value.ToString("0.####"), this);
                        }
                    }
                    else
                    {
                        throw new TreeException("Failed to set DBH increment to {0:0.####} cm/year. Increment is constrained to be between 0 and the maximum set ({1} cm/year) for this species.", this, value, this.species.MaxDBHIncrement);
                    }
                }
                this.dbhIncr = value;
            }
        }

        [DataBind(ColumnName = "HTI", DefaultValue = double.NaN, MetricMultiplier = UnitConversions.ft_To_m)]
        [System.ComponentModel.Description("Height increment in m/year.")]
        public double HeightIncrement
        {
            get { return this.htIncr; }
            // Same loading-time tolerance as DBHIncrement, checked against MaxHeightIncrement. A
            // stored NaN is treated by HeightAtCycleEnd as no growth.
            set
            {
                if (value < 0.0 || value > this.species.MaxHeightIncrement)
                {
                    if (this.Stand.Cycle.Status == CycleStatus.LoadingStand)
                    {
                        if (value < -0.05)
                        {
                            Dispatch.Warning("HTI", WarningLevel.High, 1, "Set negative tree height increment observation of {0}  m/year" +
                            " while loading tree:\r\n\t{1}", value.ToString("0.####"), this);
                        }
                        else if (value > this.species.MaxHeightIncrement * 2)
                        {
                            Dispatch.Warning("HTI", WarningLevel.High, 2, "Set unusually high tree height increment observation of {0}  m/year" +
                            " while loading tree:\r\n\t{1}", value.ToString("0.####"), this);
                        }
                    }
                    else
                    {
                        throw new TreeException("Failed to set tree height increment to {0:0.####} m/year. Height increment is constrained to be between 0 and the maximum set ({1} m/year) for this species.", this, value, this.species.MaxHeightIncrement);
                    }
                }
                this.htIncr = value;
            }
        }

        [DataBind(DefaultValue = TreeOriginCodes.Unknown)]
        [System.ComponentModel.Description("Tree mode of origin.")]
        public TreeOriginCodes Origin { get; internal set; }

        [DataBind(DefaultValue = 0)]
        [System.ComponentModel.Description("Year tree was born.")]
        public short Born
        {
            get { return this.birthYr; }
            // Rejects negative years; zero, the DataBind default, is accepted.
            internal set
            {
                if (value < 0)
                {
                    throw new TreeException("Failed to set tree birth year to {0}. Year of birth must be >= 0.", this, value);
                }
                this.birthYr = value;
            }
        }

        [DataBind(DefaultValue = 0)]
        [System.ComponentModel.Description("Year tree died.")]
        public short Died
        {
            get { return this.deathYr; }
            // 9999 is a special input: it becomes seven years before the stand's survey year
            // (survey year Y gives Y − 7) and skips the end-year limit. Any other value must be
            // non-negative and no later than the current cycle's EndYear.
            internal set
            {
                if (value < 0)
                {
                    throw new TreeException("Failed to set tree death year to {0}. Year of death must be >= 0.", this, value);
                }
                else if (value == 9999)
                {
                    this.deathYr = (short)(this.Stand.SurveyYear - 7); // 7 years dead (min) for PSME based on FVS model
                }
                else if (value > this.Stand.Cycle.EndYear)
                {
                    throw new TreeException("Failed to set tree death year to {0}. Year of death must be <= {1}", this, value, this.Stand.Cycle.EndYear);
                }
                else
                {
                    this.deathYr = value;
                }
            }
        }

        [DataBind(DefaultValue = 0)]
        [System.ComponentModel.Description("Decay class of tree. Zero = unknown.")]
        public byte Decay {
            
            get { return this.decay; }
            internal set
            {
                if (value < 0)
                {
                    throw new TreeException("Failed to set tree decay to {0}. Decay class must be >= 0.", this, value);
                }
                this.decay = value;
            }

        }

        [DataBind(DefaultValue = 0)]
        [System.ComponentModel.Description("Grade class of tree. Must be a whole number between 0 and 255.")]
        public byte Grade { get; set; }

        [DataBind(DefaultValue = 0)]
        [System.ComponentModel.Description("Risk class of tree. Must be a whole number between 0 and 255.")]
        public byte Risk { get; set; }

        [DataBind(DefaultValue = 0)]
        [System.ComponentModel.Description("User-defined field value; e.g., social dominance class ID. Must be a whole number between 0 and 255.")]
        public byte UserDefined1 { get; set; }
        
        [DataBind(MetricMultiplier = UnitConversions.acre_To_ha)]
        [System.ComponentModel.Description("Tree Factor. Number of stems per hectare for this tree record.")]
        public double Stems
        {
            get { return this.stems; }
            protected internal set
            {
                // The negated test also rejects NaN, because every comparison with NaN is false.
                if(!(value > 0))
                    throw new TreeException("Failed to set tree stems (expansion factor) to {0}. Tree expansion factor must be > 0", this, value);

                this.stems = value;
            }
        }

        [DataBind(ColumnName = "ToCut", MetricMultiplier = UnitConversions.acre_To_ha,DefaultValue = 0)]
        [System.ComponentModel.Description("Number of stems per hectare to cut for this tree record. Must be <= Stems (tree factor).")]
        public double StemsToCut
        {
            get { return this.cut; }
            // A value within 0.0000001 of stems snaps to exactly stems, so StemsAfterCut returns
            // exactly zero for a full cut. With 10 stems, 10.00000005 is stored as 10 while 10.1
            // throws. NaN and negatives are rejected first.
            set
            {
                if (double.IsNaN(value) || value < 0)
                {
                    throw new TreeException("Failed to set trees cut to {0}. Value must be >= 0.", this, value);
                }
                else if (Math.Abs(value - this.stems) < 0.0000001)
                {
                    this.cut = this.stems;
                }
                else if (value > this.stems)
                {
                    throw new TreeException("Failed to set trees cut to {0}. Trees cut must be greater than zero and less than the # of stems ({1}) this record represents.", this, value, this.stems);
                }
                else
                {
                    this.cut = value;
                }
            }
        }

        [System.ComponentModel.Description("Number of snag stems per hectare that fell from old standing snags during the last cycle or that fell from new standing snags created during the last cycle.")]
        public double StemFall
        {
            get { return this.snagFall; }
            internal set
            {
                // Only DeadSnag records track fallen stems; the list check runs before the value
                // check.
                if (this.List != TreeListTypeCodes.DeadSnag)
                {
                    throw new TreeException("Failed to set snag stem fall to {0}. Tree record is not a snag.", this, value);
                }
                if (double.IsNaN(value) || value < 0)
                {
                    throw new TreeException("Failed to set trees snag fall to {0}. Value must be >= 0.", this, value);
                }
                this.snagFall = value;
            }
        }

        /// <summary>
        /// Gets or sets a weight that can be used, where implemented, to scale the contributions of <see cref="ITree"/> instances by some sampling rate or other unknown. Defaults to <see cref="float.NaN"/>. Negative values are reserved for future use.
        /// </summary>
        /// <remarks>
        /// This optional property may be implemented as an alternative to calculating tree stems (e.g., number of trees per hectare). The property is optional in the sense that in some modeling routines this property will be ignored and other methods of scaling (e.g., stems per hectare) will be used.
        /// </remarks>
        [DataBind(DefaultValue = float.NaN)]
        [System.ComponentModel.Description("Tree sample weight (set by user; default = NaN). If set >= 0, this value may override weights used in some model calibration routines.")]
        public float Weight { get; set; }

        /// <summary>
        /// Assigned by Initialize or ShallowClone(StandT). Most setters and projection methods read
        /// Stand, its Cycle or its Model.
        /// </summary>
        public StandT Stand { get; private set; }

        IStand ITree.Stand { get { return this.Stand; } }

        /// <summary>
        /// Selects the stand list that Split adds copies to; StemFall requires DeadSnag.
        /// </summary>
        public TreeListTypeCodes List { get; internal set; }

        public bool HasDBH
        {
            // NaN compares false, so a missing DBH reports false. Zero never persists, because the
            // DBH setter turns it into NaN.
            get { return this.dbh > 0; }
        }

        public bool HasHeight
        {
            get { return this.ht > 0; }
        }

        public bool HasCrownRatio
        {
            get { return !double.IsNaN(this.crownRatio); }
        }

        public bool HasTopKill
        {
            // True when top kill is already recorded or only scheduled for the next CommitChanges.
            get { return !double.IsNaN(this.topKillHt) || !double.IsNaN(this.scheduledTopKillHt); }
        }

        public double CrownHeightIncrement
        {
            get { return this.htToCrownIncr; }
            // Rejects NaN, then requires the crown base projected over the cycle to stay between 0
            // and the projected total height. Example: height 20 m and crown ratio 0.4 give a 12 m
            // base. With a 5-year cycle and 0.5 m/year height growth, height reaches 22.5 m, so
            // 2.5 m/year (base 24.5 m) throws, 2 m too high. If height or crown ratio is NaN, both
            // comparisons are false and the value is stored unchecked.
            set
            {
                if(double.IsNaN(value))
                {
                    throw new TreeException("Failed to set tree height to crown base growth to {0} m/year. Value must be a number.", this, value);
                }
                if (value * this.Stand.Cycle.Years + this.CrownHeight() < 0)
                {
                    throw new TreeException("Failed to set annual height to crown increment to {0} m/year because this change would cause current crown height ({1} m), over {2} year(s) of growth, to become negative at the end of cycle {3}.", this, value, this.CrownHeight(),this.Stand.Cycle.Years, this. Stand.Cycle);
                }
                if(value * this.Stand.Cycle.Years + this.CrownHeight() > this.HeightAtCycleEnd())
                {
                    throw new TreeException("Failed to set annual height to crown increment to {0} m/year because this change would cause current crown height ({1} m), over {2} year(s) of growth, to become {3} m greater than predicted total tree height ({4} m) at the end of cycle {5}.", this, value, this.CrownHeight(), this.Stand.Cycle.Years, (value * this.Stand.Cycle.Years + this.CrownHeight()) - this.HeightAtCycleEnd(), this.HeightAtCycleEnd(), this.Stand.Cycle);
                }

                this.htToCrownIncr = value;
            }
        }

        public double MortalityRate
        {
            get { return this.mortRate; }
            set
            {
                // The range test also rejects NaN, since both comparisons fail for it. The field
                // itself starts as NaN, which the mortality methods read as no mortality.
                if (value >= 0.0 && value <= 1.0)
                {
                    this.mortRate = value;
                }
                else
                {
                    throw new TreeException("Failed to set tree mortality rate to {0}. Rate must be between 0 and 1.", this, value);
                }
            }
        }

        /// <summary>
        /// Set only by the DBH setter: 0 for a missing DBH, NaN until DBH is first set.
        /// </summary>
        public double BA { get; private set; }

        /// <summary>
        /// Gets the crown competition summation factor for each tree, per 	Krajicek et al. (1961), as implemented by FVS-PN 2005.
        /// </summary>
        public double CCF { get;private set; }

        /// <summary>
        /// Basal area of larger trees.
        /// </summary>
        public float BAL { get; set; }

        /// <summary>
        /// Crown competition factor (CCF) of larger trees.
        /// </summary>
        public float CCFL { get; set; }

        /// <summary>
        /// Basal area of larger trees after cutting.
        /// </summary>
        public float BAL_AfterCut { get; set; }

        /// <summary>
        /// Crown competition factor (CCF) of larger trees after cutting.
        /// </summary>
        public float CCFL_AfterCut { get; set; }
        
        public double DBH_AtYearEnd()
        {
            // A missing DBH with a positive increment returns the increment alone, as if growing
            // from zero. A missing DBH without a positive increment gives NaN. Otherwise the
            // result is DBH plus one year's increment, e.g. 20 cm at 0.4 cm/year gives 20.4, and a
            // NaN increment means no growth.
            if (double.IsNaN(this.dbh) && this.dbhIncr > 0) return this.dbhIncr; // insufficient DBH but increment is positive, trumps tree may be new

            if (double.IsNaN(this.dbhIncr)) return this.dbh;
            else return (this.dbh + this.dbhIncr);
        }

        public double DBH_AtCycleEnd()
        {
            // Same cases as DBH_AtYearEnd, scaled by the cycle's Years. 20 cm at 0.4 cm/year over
            // 5 years gives 22 cm, and a missing DBH with 0.4 cm/year gives 2 cm.
            if (double.IsNaN(this.dbh) && this.dbhIncr > 0) return (this.dbhIncr  * this.Stand.Cycle.Years); // insufficient DBH but increment is positive, trumps tree may be new

            if (double.IsNaN(this.dbhIncr)) return this.dbh;
            else return (this.dbh + (this.dbhIncr * this.Stand.Cycle.Years));
        }

        public double BAIncrement()
        {
            // One year's basal area growth measured against the stored BA. When DBH was set as
            // missing, BA is 0, so the whole year-end basal area counts as growth.
            return (Math.Pow(this.DBH_AtYearEnd(),2)*0.00007854) - this.BA;
        }

        public double BA_AtCycleEnd()
        {
            // Uses the same squared-DBH constant as the DBH setter, so for a numeric result it
            // matches the BA that CommitChanges stores.
            return Math.Pow(this.DBH_AtCycleEnd(), 2) * 0.00007854;
        }

        public double HeightAtCycleEnd()
        {
            // Follows the DBH projection rules: a missing height with a positive increment starts
            // from zero, and a NaN increment means no growth.
            if (double.IsNaN(this.ht) && this.htIncr > 0) return (this.htIncr * this.Stand.Cycle.Years); // insufficient height but increment is positive trumps, tree may be new

            if (double.IsNaN(this.htIncr)) return this.ht;
            else return this.ht + (this.htIncr * this.Stand.Cycle.Years);
        }

        public double CrownLength()
        {
            // Height times crown ratio: 20 m at 0.4 gives 8 m. NaN in either input gives NaN.
            return (this.ht * this.crownRatio); 
        }

        public double CrownHeight()
        {
            // Height to crown base, the stem below the crown: 20 m at 0.4 gives 12 m.
            return this.ht - (this.ht * this.crownRatio);
        }

        public double CrownHeightAtCycleEnd()
        {
            // Only a positive crown-base increment raises the base. A zero, negative or NaN
            // increment leaves the current crown height.
            if (this.htToCrownIncr > 0)
            {
                return  this.CrownHeight() + (this.htToCrownIncr * this.Stand.Cycle.Years);
            }
            return this.CrownHeight();
        }

        public double StemsAfterCut()
        {
            // Stems left after the scheduled cut, the base for all of the mortality methods below.
            return (this.stems - this.cut);
        }

        public double PeriodicMortalityRate()
        {
            // Compounds the annual rate over the cycle: 0.02 a year over 5 years gives 1 − 0.98^5
            // ≈ 0.0961. NaN and zero rates both give 0.
            if (this.mortRate > 0) return 1.0 - Math.Pow(1.0 - this.mortRate, this.Stand.Cycle.Years); 
            return 0.0;
        }

        public double StemsToDieThisYear()
        {
            if (double.IsNaN(this.mortRate)) return 0.0;
            else return (this.stems - this.cut) * this.mortRate; // mortality is based on stems after cutting
        }

        public double StemsToDieThisCycle()
        {
            if (double.IsNaN(this. mortRate)) return 0.0;
            else return (this.stems - this.cut) * this.PeriodicMortalityRate(); // mortality is based on stems after cutting
        }

        /// <summary>
        /// Survivors at cycle end: 100 stems with 20 cut and an annual rate of 0.02 over 5 years
        /// leave 80 × 0.98^5 ≈ 72.3. CommitChanges stores this as the new stems.
        /// </summary>
        public double StemsAtCycleEnd()
        {
            if (double.IsNaN(this.mortRate)) return stems - cut;
            return ((this.stems - this.cut) * (1.0 - this.PeriodicMortalityRate()));
        }

        public void ScheduleTopKill(double newHeight)
        {
            // Rejects only heights above the current height; an equal height is allowed. With a
            // missing height the comparison is false, so any value is stored. The change waits for
            // CommitChanges.
            if (newHeight > this.Height)
            {
                throw new TreeException("Top kill height {0} m must be < current height {1} m.", this,newHeight, this.Height);
            }
            this.scheduledTopKillHt = newHeight;

        }

        /// <summary>
        /// Turns an annual probability into a sampled rate for small records; records above 1000
        /// stems get the probability back unchanged. Otherwise the probability is made periodic
        /// over probableYears (by default the cycle's Years). Each loop pass then takes one draw
        /// from the model's shared Random and counts a death when the draw is below the
        /// probability. Results therefore depend on the generator's seed and call order.
        /// </summary>
        public double GetStochasticMortalityRate(double annualProbability, int? probableYears = null)
        {
            if (this.stems > 1000) return annualProbability;

            if (probableYears == null) probableYears = this.Stand.Cycle.Years;

            if (annualProbability <= 0.0 || probableYears <= 0) return 0.0;

            var probability = annualProbability;
            if (probableYears > 1) probability = Cycle.GetPeriodicRate(annualProbability, probableYears.Value);
            var random = this.Stand.Model.Random;
            double mortalCount = 0;
            // The loop runs while the counter is below Stems + 1, so a record of 3 stems takes
            // four draws.
            for (int i = 0; i < (this.Stems) + 1; i++) if (probability > random.NextDouble()) mortalCount++;
            // A death count at or above Stems gives a rate of 1. For one year the fraction is
            // returned directly (2 deaths among 10 stems gives 0.2). Longer spans are converted
            // back to an annual rate through the stand's current cycle.
            if (mortalCount >= this. Stems) return 1.0;

            if (probableYears == 1) return (mortalCount / this.Stems);

            return this.Stand.Cycle.GetAnnualRate(mortalCount / this.Stems);
        }

        /// <summary>
        /// Divides one record into several that together hold the same stems and cut. Allowed only
        /// while the stand is being prepared. It needs at least two proportions, each above zero,
        /// that sum to 1 within 1e-11. The first result is this tree itself; the others are shallow
        /// copies sharing Stand and species and keeping the same ID. Example: 30 stems with 6 to
        /// cut, split by 0.5, 0.3 and 0.2, give 15, 9 and 6 stems with 3, 1.8 and 1.2 to cut.
        /// </summary>
        public TreeT[] Split(params double[] proportions)
        {
            if (this.Stand.Cycle.Status != CycleStatus.PreparingStand)
                throw new ModelException("A tree is only permitted to be Split() during CycleStatus.PreparingStand.");

            if (proportions == null || proportions.Length <= 1)
                throw new ArgumentException("Proportions not specified for tree Split() method. At least two proportions are required to split the tree.");
            if (proportions.Min() <= 0) throw new ArgumentException("Tree split proportions must be greater than zero.");
            if (Math.Abs(proportions.Sum() - 1.0) >= 0.00000000001) throw new ArgumentException("Tree split proportions must sum to exactly 1 for tree Split() method.");

            TreeT[] trees = new TreeT[proportions.Length];
            trees[0] = (TreeT)this;
            for (int i = 1; i < proportions.Length; i++)
            {
                trees[i] = this.ShallowClone(); // shallow copy, do not clone (costly)
            }
            for (int i = 0; i < proportions.Length; i++)
            {
                trees[i].stems *= proportions[i]; // apportion stems
                trees[i].cut *= proportions[i]; // apportion stems to cut
            }

            List<TreeT> otherTrees = null;
            // The copies go into the stand list that matches this record's List. Index 0 is this
            // tree, so only indices from 1 are added.
            switch (this.List)
            {
                case TreeListTypeCodes.LiveTree:
                    otherTrees = this.Stand.trees;
                    break;
                case TreeListTypeCodes.LiveSeedling:
                    otherTrees = this.Stand.seedlings;
                    break;
                case TreeListTypeCodes.DeadSnag:
                    otherTrees = this.Stand.snags;
                    break;
                default:
                    throw new ModelException("Trees with 'Unknown' status cannot be split.");
            }

            for (int i = 1; i < proportions.Length; i++)
            {
                otherTrees.Add(trees[i]);
            }

            return trees;
        }

        ITree[] ITree.Split(params double[] proportions)
        {
            return this.Split(proportions);
        }

        /// <summary>
        /// Resolves, in order: a key the model's species collection contains directly; then a
        /// parsed plant code that some model species equals; then a surrogate group, which also
        /// raises a warning; otherwise a KeyNotFoundException. Every match goes through
        /// SetSpecies(TreeSpecies, true), so CCF is refreshed when DBH is known. Any
        /// KeyNotFoundException raised along the way is wrapped in a ModelException naming the
        /// stand's SurveyID and cycle.
        /// </summary>
        internal void SetSpecies(string nameOrID)
        {
            try
            {
                if (this.Stand.Model.Species.Contains(nameOrID))
                {
                    this.SetSpecies(this.Stand.Model.Species[nameOrID], true);
                    return;
                }

                // if we are here, then the variant supports FIA species and the species name/id supplied is an FIA plant code

                // get plantcode
                PlantCodes plantCode = TreeSpecies.ParsePlantCode(nameOrID);

                // check to see if variant explicitly support plantcode
                foreach (var species in this.Stand.Model.Species)
                {
                    if (species == plantCode)
                    {
                        // variant explicitly supports plantcode
                        this.SetSpecies(species, true);
                        return;
                    }
                }

                // if we are here, the variant does not explicitly support plantcode, find a surrogate group
                var surrogate = this.Stand.Model.Species.FindSurrogateGroup(plantCode);
                if (surrogate != null)
                {
                    // set surrogate
                    this.SetSpecies(surrogate, true);

                    // dispatch warning about surrogate use
                    Dispatch.Warning("Species", WarningLevel.High, 74875, "Species '{0}' is not supported by this Variant model.\r\nSpecies group '{1}', defined by the Variant model, has been identified as the closest suitable surrogate and was used.", nameOrID, surrogate);
                    return;
                }

                // after all this, if we reach here, then the variant does not support the species and no surrogate was found
                throw new KeyNotFoundException(String.Format("Species '{0}' is not supported by this Variant model.\r\nConsider changing this species to a similar surrogate species that is supported by the Variant model.", plantCode));
            }
            catch (KeyNotFoundException exception)
            {
                throw new ModelException("Failed to set tree species '{0}' for stand SurveyID '{1}' in Cycle '{2}'.", exception, nameOrID, this.Stand.SurveyID, this.Stand.Cycle);
            }
        }

        internal void SetSpecies(TreeSpecies species, bool predictCCF = true)
        {
            // A null species is rejected before any state changes.
            if(species == null)
            {
                throw new ArgumentNullException("Tree species property assignment failed. Species cannot be set to null.");
            }

            this.species = species;

            // CCF is predicted only when requested and DBH is numeric; otherwise it becomes NaN.
            // The DBH setter stores 0 for a missing DBH, so a tree without DBH ends with whichever
            // of the two values the last setter wrote.
            if(predictCCF && !double.IsNaN(this.dbh))
            {
                try
                {
                    this.CCF = this.Stand.Model.PredictCCF(this.species, this.dbh, this.Stand); // update crown competition factor
                }
                catch (ModelException)
                {
                    throw; // just re-throw, already logged
                }
                catch (Exception exception)
                {
                    throw new ModelException("Failed to update tree CCF property, on setting Species. Check method Stand.Model.PredictCCF for errors.", exception);
                }
            }
            else
            {
                this.CCF = double.NaN;
            }
            
        }

        /// <summary>
        /// Allows inheritance-types to commit changes to static state properties at end of each projection cycle. called by <see cref="Stand{PatchT}.CommitProjection()"/>.
        /// </summary>
        internal virtual void CommitChanges()
        {
            // Rolls the cycle's projections into current state. DBH goes through its setter, so it
            // is range-checked against the species and BA and CCF are recomputed.
            this.DBH = this.DBH_AtCycleEnd();

            if (double.IsNaN(this.scheduledTopKillHt))
            {
                // The crown base is taken before height changes, because CrownHeightAtCycleEnd
                // reads the current height and crown ratio; the new ratio keeps that base.
                // Example: height 20 m with ratio 0.4 (base 12 m), plus 0.5 m/year height and 0.2
                // m/year crown-base growth over 5 years, gives height 22.5 m, base 13 m and ratio
                // 9.5 / 22.5 ≈ 0.422.
                double crownHeight = this.CrownHeightAtCycleEnd();

                this.ht = this.HeightAtCycleEnd();
                this.crownRatio = (this.ht - crownHeight) / this.ht;
            }
            else
            {
                // A pending top kill replaces this cycle's height growth: the crown base is fixed
                // at its current value and the height increment is set to zero.
                double crownHeight = this.CrownHeight();
                this.HeightIncrement = 0;
                // actually kill the tree in some way, the tree can be dead, but not a snag yet!
                if (this.scheduledTopKillHt <= crownHeight)
                {
                    // A kill at or below the crown base removes the whole crown; a rate of 1 makes
                    // StemsAtCycleEnd return 0 below.
                    this.MortalityRate = 1.0;
                }
                else
                {
                    // The top-kill height is recorded through its setter while ht still holds the
                    // old height, so the check runs against the pre-kill height. The ratio is then
                    // recomputed to keep the same base: 20 m with a 12 m base topped at 16 m gives
                    // 4 / 16 = 0.25.
                    this.HeightTopKill = this.scheduledTopKillHt;
                    this.ht = this.scheduledTopKillHt;
                    this.crownRatio = (this.ht - crownHeight) / this.ht;
                }
                this.scheduledTopKillHt = Double.NaN;
            }
            // Survivors after cut and mortality become the new stems by direct field assignment,
            // so a zero result is stored even though the Stems setter rejects zero. The cut is
            // then cleared for the next cycle.
            this.stems = this.StemsAtCycleEnd();
            this.cut = 0;
        }

        /// <summary>
        /// Copies every field, including ID and the Stand and species references; Split uses it for
        /// the new records.
        /// </summary>
        internal TreeT ShallowClone()
        {
            return (TreeT)this.MemberwiseClone();
        }

        /// <summary>
        /// Same copy, pointed at another stand; the ID is kept.
        /// </summary>
        internal TreeT ShallowClone(StandT cloneRef)
        {
            TreeT clone = (TreeT)this.MemberwiseClone();
            clone.Stand = cloneRef;
            return clone;
        }

        public override string ToString()
        {
            // Crown ratio is printed as a percentage; missing values print as NaN.
            return String.Format("ID[{0}] {1} DBH(cm)={2:G5} HT(m)={3:G5} #/ha={4:G5} CR={5:G4}%",
                this.ID,
                this.Species == null ? "Species=NULL" : this.Species.ToString(),
                this.DBH,
                this.Height,
                this.Stems,
                this.CrownRatio * 100);
        }

        /// <summary>
        /// Used to sort a list of trees in descending order of DBH and then descending order of HT.
        /// </summary>
        internal sealed class TreeDbhHeightDescOrderComparer : System.Collections.Generic.Comparer<TreeT>
        {
            /// <summary>
            /// Compares two trees with priority on DBH and secondary priority on HT.
            /// </summary>
            /// <param name="x">The first tree instance to compare.</param>
            /// <param name="y">The second tree instance to compare.</param>
            /// <returns>An ordinal value representing the result of the comparison.</returns>
            public override int Compare(TreeT x, TreeT y)
            {
                // Orders by DBH descending: a smaller x returns 1, so it sorts after y. NaN fails
                // all three numeric comparisons and falls to the later branches, which put a NaN
                // DBH after every numeric one and compare two NaN DBHs by height. Example: (30 cm,
                // 20 m) comes before (25 cm, 28 m), and (30 cm, 22 m) before (30 cm, 20 m).
                if (x.dbh < y.dbh)
                {
                    return 1;
                }
                else if (x.dbh > y.dbh)
                {
                    return -1;
                }
                else if (x.dbh == y.dbh)
                {
                    return CompareHeight(x, y);
                }
                else if (double.IsNaN(x.dbh))
                {
                    if (double.IsNaN(y.dbh))
                    {
                        return CompareHeight(x, y);
                    }
                    return 1; // missing DBH sorts last
                }
                else
                {
                    return -1;
                }
            }

            private static int CompareHeight(TreeT x, TreeT y)
            {
                // Height descending with the same NaN handling: a missing height sorts last, and
                // two missing heights compare equal.
                if (x.ht < y.ht)
                {
                    return 1;
                }
                else if (x.ht > y.ht)
                {
                    return -1;
                }
                else if (x.ht == y.ht)
                {
                    return 0; // same in every way
                }
                else if (double.IsNaN(x.ht))
                {
                    if (!double.IsNaN(y.ht))
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return -1;
                }
            }

        }

    }
}
