/*
 * Holds a stand's live trees, seedlings, recruits and snags in separate lists with read-only
 * views, and runs the per-cycle bookkeeping a growth simulation needs around them. Records enter
 * through LoadTree or NewRecruit, which check diameter and height against the model's limits and
 * route each record to its list. Update prepares a cycle in a fixed order: split heavy records,
 * sort by diameter, compute competition from larger trees, fill missing heights, apply genetic
 * gains, fill crown ratios and set up snags. CommitChanges closes a cycle by ageing the stand,
 * turning dying stems into snags, dropping empty records, promoting seedlings and recruits, and
 * resetting the measure cache. Stand-wide settings such as survey year, age, plot count and
 * stockable fraction are checked when set and feed into tree loading.
 */
using SOLTAZO.CommonModels.Calibration;
using SOLTAZO.CommonModels.Genetics;
using SOLTAZO.CommonModels.Stocking;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace SOLTAZO.CommonModels
{

    /// <summary>
    /// Implentation of the STAND API abstract class. An object that represents information about a stand i.e. live trees.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1710")]
    public abstract partial class Stand<ModelT, StandT, TreeT> : IStand
        where ModelT : StandModel<ModelT, StandT, TreeT>, new()
        where StandT : Stand<ModelT, StandT, TreeT>, new()
        where TreeT : Tree<ModelT, StandT, TreeT>, new()
    {

        /// <summary>
        /// The SurveyYear setter replaces this, and many steps below branch on whether it equals
        /// zero and on its stage.
        /// </summary>
        public Cycle Cycle { get; internal set; }
        /// <summary>
        /// Update calls this to build the stocking limit that SelfThin enforces, once at first and
        /// again after genetic gains change sizes.
        /// </summary>
        protected abstract IStockingLimit GetStockingRelationship();
        internal long NewTreeID = -1;

        private string scenario;
        private string surveyID;
        private int surveyAge;
        private int age;
        private int plotCount = 1;
        private int surveyYear = DateTime.Now.Year;
        private double stockable = 1.0;
        /// <summary>
        /// Backing lists owned by the stand. The public ReadOnlyCollection wrappers below view
        /// these same list instances, so changes show through without rebuilding the wrappers.
        /// </summary>
        internal List<TreeT> trees = new List<TreeT>();
        internal List<TreeT> seedlings = new List<TreeT>();
        internal List<TreeT> recruits = new List<TreeT>();
        internal List<TreeT> snags = new List<TreeT>();
        public ReadOnlyCollection<TreeT> Trees { get; private set; }
        public ReadOnlyCollection<TreeT> Seedlings { get; private set; }
        public ReadOnlyCollection<TreeT> Snags { get; private set; }
        public ReadOnlyCollection<TreeT> Recruits { get; private set; }

        #region Constructors

        /// <summary>
        /// Cycle is created first because the SurveyYear setter compares it with zero; that setter
        /// then replaces it with a cycle starting in the survey year and in loading status. The
        /// read-only views are bound to the lists created by the field initialisers.
        /// </summary>
        protected Stand()
        {
            Cycle = new Cycle(0, DateTime.Now.Year, 0, false);
            SurveyYear = DateTime.Now.Year;
            History = new StandHistory(this);
            Plots = 1;
            Stockable = 1.0;
            Trees = new ReadOnlyCollection<TreeT>(trees);
            Seedlings = new ReadOnlyCollection<TreeT>(seedlings);
            Snags = new ReadOnlyCollection<TreeT>(snags);
            Recruits = new ReadOnlyCollection<TreeT>(recruits);
        }

        /// <summary>
        /// Rejects a null model, or a model with no species, before storing it, then runs the
        /// subclass hook. A SOLTAZOException passes through unchanged; any other exception is
        /// wrapped in a ModelException naming the concrete stand type.
        /// </summary>
        internal void Initialize(string scenario, ModelT model)
        {
            this.scenario = scenario;
            if (model == null)
            {
                throw new NullReferenceException("Failed to initialize stand. Model reference passed is null.");
            }
            if (model.Species == null)
            {
                throw new NullReferenceException("Failed to initialize stand. Model.Species is null.");
            }
            this.Model = model;
            try
            {
                Initialize();
            }
            catch (SOLTAZOException) { throw; }
            catch (Exception e)
            {
                throw new ModelException("Failed to initialize '{0}'.", e, GetType().Name);
            }
        }

        protected virtual void Initialize() { }

        #endregion

        #region Collections/Getters

        /// <summary>
        /// These interface getters return the live lists themselves rather than the read-only
        /// views.
        /// </summary>
        IEnumerable<ITree> IStand.GetTrees()
        {
            return trees;
        }
        IEnumerable<ITree> IStand.GetSeedlings()
        {
            return seedlings;
        }
        /// <summary>
        /// Lazy iterator that yields trees and then seedlings. Adding to or removing from either
        /// list while it is being enumerated makes List throw.
        /// </summary>
        public IEnumerable<ITree> GetTreesAndSeedlings()
        {
            foreach (var t in trees) { yield return t; }
            foreach (var t in seedlings) { yield return t; }
        }
        IEnumerable<ITree> IStand.GetRecruits()
        {
            return recruits;
        }
        IEnumerable<ITree> IStand.GetSnags()
        {
            return snags;
        }

        /// <summary>
        /// Yields the records expected to join the tree list: recruits that IsSeedling rejects with
        /// its default arguments, then seedlings it rejects when called with true.
        /// </summary>
        public IEnumerable<ITree> GetAnticipatedIngrowth()
        {
            foreach (var t in recruits)
            {
                if (!Model.IsSeedling(t)) { yield return t; }
            }

            foreach (var t in seedlings)
            {
                if (!Model.IsSeedling(t, true)) { yield return t; }
            }
        }

        /// <summary>
        /// With a positive boundary, yields the records that reach it this cycle: live trees below
        /// it now but at or above it at cycle end, recruits already at or above it, and seedlings
        /// whose end DBH reaches it. For a seedling with no end DBH, a predicted DBH is used
        /// instead. With no positive boundary it matches the parameterless overload, except that
        /// IsSeedling is called with false for recruits.
        /// </summary>
        public IEnumerable<ITree> GetAnticipatedIngrowth(double dbhBoundary)
        {
            if (dbhBoundary > 0) // Check to see if cycle starting  trees surpassed boundary
            {
                foreach (var t in trees)
                {
                    // With boundary 10, a tree at 9.6 that reaches 10.2 is yielded. A tree already
                    // at 10.1 is not, since it does not cross during the cycle.
                    if (t.DBH < dbhBoundary && t.DBH_AtCycleEnd() >= dbhBoundary)
                    {
                        yield return t;
                    }
                }
                foreach (var t in recruits) { if (t.DBH >= dbhBoundary) { yield return t; } }

                foreach (var t in seedlings)
                {
                    if (Model.IsSeedling(t, true)) { continue; }
                    var dbh = t.DBH_AtCycleEnd();
                    // A positive end DBH decides the case directly; only a seedling without one
                    // goes on to a predicted DBH.
                    if (dbh > 0)
                    {
                        if (dbh >= dbhBoundary) { yield return t; }
                        continue;
                    }
                    // Seedling made it to breast height at cycle end and has predicted DBH bigger than boundary - add it
                    var h = t.HeightAtCycleEnd();
                    // Height is raised by the end-of-cycle height value only for the PredictDBH
                    // call. The finally block restores it even if the prediction throws. This
                    // change is made to a live record while the caller is enumerating.
                    t.Height += h;
                    try { dbh = Model.PredictDBH(t); } finally { t.Height -= h; }
                    if (dbh >= dbhBoundary) { yield return t; }
                }
            }
            else // The entire cycle is being run as a boundary
            {
                foreach (var t in recruits)
                {
                    if (Model.IsSeedling(t, false)) { continue; }
                    yield return t;
                }

                foreach (var t in seedlings)
                {
                    if (Model.IsSeedling(t, true)) { continue; }
                    yield return t;
                }
            }

        }

        #endregion

        #region Characteristics
        [DataBind, Description("Stand or plot survey ID.")]
        public string SurveyID
        {
            get { return surveyID; }
            internal set
            {
                // Blank IDs and IDs containing either curly brace are rejected with a
                // SOLTAZOException.
                if (String.IsNullOrWhiteSpace(value)) { throw new SOLTAZOException("Stand SurveyID assigned must not be null or blank."); }
                if (value.Contains('{') || value.Contains('}')) { throw new SOLTAZOException("Stand SurveyID assigned must not contain curley brackets."); }
                surveyID = value;
            }
        }

        [DataBind(DefaultValue = null), Description(
            @"Scenario the stand belongs to.
                       If not assigned or blank, this property equals the simulation scenario name.")]
        public string Scenario
        {
            get { return scenario; }
            set
            {
                // Blank values are ignored, which keeps the scenario stored by Initialize.
                if (String.IsNullOrWhiteSpace(value)) { return; }
                scenario = value;
            }
        }

        [DataBind(DefaultValue = -1), Description("Year survey was conducted. If not assigned, the current year is assumed.")]
        public int SurveyYear
        {
            get { return surveyYear; }
            internal set
            {
                // Allowed only at cycle zero. -1 selects the current calendar year; any other
                // value must lie between 1800 and the current year.
                if (Cycle != 0) { throw new ModelException("Stand survey year can only be set before a simulation begins (Stand.Cycle must equal zero)."); }
                if (value == -1) { surveyYear = DateTime.Now.Year; }
                else
                {
                    if (value < 1800 || value > DateTime.Now.Year)
                    {
                        throw new ModelException(
                            "Failed to set stand survey year property to '{0}'. Survey year must be betweeen 1800 and the current calendar year, or -1 [Default = current calendar year].", value);
                    }
                    surveyYear = value;
                }
                // Age resets to the survey age, and a new cycle starting in the survey year
                // replaces the current one. The stand is therefore back in loading status with its
                // start year equal to the survey year.
                Age = surveyAge;
                Cycle = new Cycle(0, surveyYear, 0, true);
                Cycle.Status = CycleStatus.LoadingStand;
            }
        }

        [DataBind(DefaultValue = 0), Description("Age of stand at time of survey.")]
        public int SurveyAge
        {
            get { return surveyAge; }
            internal set
            {
                if (value < 0)
                {
                    throw new ModelException("Stand 'SurveyAge' cannot be set less than zero. Survey age '{0}' passed is not valid.", value);
                }
                surveyAge = value;
                // Age is offset by the years between the survey and the cycle start. When the two
                // are the same year, a survey age of 30 gives Age 30; a cycle starting 10 years
                // after the survey gives 40.
                Age = surveyAge + Cycle.StartYear - SurveyYear;
            }
        }
        [DataBind(DefaultValue = 1), Description("Number of plots that were sampled for this stand.")]
        public int Plots
        {
            get { return plotCount; }
            internal set
            {
                // LoadTree divides record stems by this count, so values below 1 are rejected.
                if (value <= 0) { throw new ModelException("Number of plots cannot be set < 1."); }
                plotCount = value;
            }
        }

        [DataBind(DefaultValue = 1), Description("Percent of total plot area that should be considered in the sample frame.")]
        public double Stockable
        {
            get { return stockable; }
            internal set
            {
                // A fraction in (0, 1] that LoadTree multiplies into every loaded stem count.
                if (value > 1 || value <= 0)
                {
                    throw new ModelException("Stockable stand area must be >0% and <=100%.");
                }
                stockable = value;
            }
        }

        [Commandable("Reference to main simulation model instance.")]
        public ModelT Model { get; private set; }

        [Commandable("Reference to main simulation model instance.")]
        IStandModel IStand.Model { get { return Model; } }

        [Commandable("History of activities on this stand from the begining of the simulation.")]
        public StandHistory History { get; private set; }

        public IStockingLimit Stocking { get; private set; }

        [Commandable("Age of stand in current cycle.")]
        public int Age
        {
            get { return age; }
            set
            {
                if (value < 0)
                {
                    throw new ModelException("Cannot set stand age less than zero.");
                }
                age = value;
            }
        }

        /// <summary>
        /// Density, basal area and CCF are set by UpdateTreeHorizontalEnvironment. When no harvest
        /// is scheduled, the after-cut values equal these.
        /// </summary>
        public double Density { get; protected set; }
        public double BasalArea { get; protected set; }
        public double QMD
        {
            get
            {
                if (Density > 0)
                {
                    // Same formula as the QMD measure: basal area 20 and density 500 give about
                    // 22.6. Zero density returns 0.
                    return Math.Sqrt(BasalArea / (7.854e-05 * Density));
                }
                return 0;
            }
        }
        public double CCF { get; protected set; }
        public bool HasScheduledHarvest { get; internal set; }
        public double Density_AfterCut { get; protected set; }
        public double BasalArea_AfterCut { get; protected set; }
        public double QMD_AfterCut
        {
            get
            {
                if (Density_AfterCut > 0)
                {
                    return Math.Sqrt(BasalArea_AfterCut / (7.854e-05 * Density_AfterCut));
                }
                return 0;
            }
        }
        public double CCF_AfterCut { get; protected set; }
        #endregion

        #region Tree and Snag Records


        /// <summary>
        /// The new record is attached to this stand before its fields are copied, so the ownership
        /// check in the other LoadTree passes. Stem counts are spread per plot and scaled by the
        /// stockable fraction: 300 stems over 3 plots with Stockable 0.8 gives 80.
        /// </summary>
        internal TreeT LoadTree(IBindableTree tree, int recordNumber)
        {
            var t = new TreeT();
            t.Initialize((StandT)this);
            try
            {
                t.ID = tree.ID;
                t.SpeciesKey = tree.Species;
                t.Origin = tree.Origin;
                t.Born = tree.Born;
                t.Died = tree.Died;
                t.DBH = tree.DBH;
                t.DBHIncrement = tree.DBHIncrement;
                t.Height = tree.Height;
                t.HeightIncrement = tree.HeightIncrement;
                t.CrownRatio = tree.CrownRatio;
                t.HeightTopKill = tree.HeightTopKill;
                t.Stems = (tree.Stems / Plots) * Stockable;
            }
            catch (ModelException) { throw; }
            catch (Exception e)
            {
                // Any failure while copying fields, other than a ModelException, is rethrown as a
                // ModelException that names the tree ID.
                throw new ModelException("Failed to bind tree '{0}' to a new tree object.", e, tree.ID);
            }

            LoadTree(t, recordNumber);

            return t;
        }

        /// <summary>
        /// Checks a record and files it by status. Live records with DBH go into trees; live
        /// records without DBH go into seedlings when the model supports them; dead records go into
        /// snags when a snag model exists and the DBH reaches its minimum. Rule breaches throw with
        /// the survey ID and record number. Dead records that fail the snag tests go into no list,
        /// with a warning only for those below the model's minimum DBH.
        /// </summary>
        internal void LoadTree(TreeT t, int recordNumber)
        {
            if (t.Stand != this)
            {
                throw new ModelException("Tree could not be loaded because it does not belong to the stand.\r\n{0}", t);
            }

            // Check minimum requirements
            if (!t.HasDBH && !t.HasHeight)
            {
                if (Model.SupportsSeedlings)
                {
                    throw new ModelException("DBH and[or] Height must be > 0." +
                        GetTreeLoadErrorMesssage(t, recordNumber));
                }
                else
                {
                    throw new ModelException("DBH must be > 0." +
                        GetTreeLoadErrorMesssage(t, recordNumber));
                }
            }
            // A record with a diameter must stand at least breast height tall.
            if (t.HasDBH && t.Height < Model.BreastHeight)
            {
                throw new ModelException("DBH > 0 and Height < breast height ({0} m) settings for this model. This is not possible." +
                    GetTreeLoadErrorMesssage(t, recordNumber),
                    Model.BreastHeight);
            }

            // Process live trees
            if (t.Died == 0)
            {
                if (t.HasDBH)
                {
                    if (Model.HasMinDBHLimit && t.DBH < Model.MinDBH)
                    {
                        throw new ModelException("Minimum tree DBH supported by '{0}' is {1} (cm)." +
                            GetTreeLoadErrorMesssage(t, recordNumber),
                            Model.GetType().Name,
                            Model.MinDBH);
                    }
                    t.List = TreeListTypeCodes.LiveTree;
                    trees.Add(t);
                    return;
                }
                // A live record without DBH can only be a seedling, so it must be no taller than
                // breast height.
                if (t.Height > Model.BreastHeight)
                {
                    throw new ModelException("Trees > breast height {0} (m) must have DBH > 0." +
                        GetTreeLoadErrorMesssage(t, recordNumber),
                        Model.BreastHeight);
                }
                if (Model.SupportsSeedlings)
                {
                    if (Model.HasMinSeedlingHeightLimit && t.Height < Model.MinSeedlingHeight)
                    {
                        throw new ModelException("Minimum tree height supported by '{0}' is {1} (m)." +
                            GetTreeLoadErrorMesssage(t, recordNumber),
                            Model.GetType().Name,
                            Model.MinSeedlingHeight);
                    }
                    t.List = TreeListTypeCodes.LiveSeedling;
                    seedlings.Add(t); return;
                }
                throw new ModelException(
                    "Seedlings are not supported by '{0}'.\r\n'{0}' tree constraints: DBH >= {1} (cm), Height >= {2} (m)." +
                    GetTreeLoadErrorMesssage(t, recordNumber),
                    Model.GetType().Name,
                    Model.MinDBH,
                    Model.MinSeedlingHeight);
            }

            // Process dead trees (snags)
            if (Model.SnagModel != null && t.DBH >= Model.SnagModel.MinDBH)
            {
                // Snags below the model's own minimum DBH are left out with a medium warning
                // instead of an exception.
                if (Model.HasMinDBHLimit && !(t.DBH >= Model.MinDBH))
                {
                    Dispatch.Warning("Snags",
                        WarningLevel.Medium,
                        1,
                        "Snags with DBH <= {0} (cm; minimim supported by model) was excluded during load." +
                        GetTreeLoadErrorMesssage(t, recordNumber),
                        Model.MinDBH);
                }
                else
                {
                    t.List = TreeListTypeCodes.DeadSnag;
                    snags.Add(t);

                }
            }

        }

        private string GetTreeLoadErrorMesssage(TreeT t, int recordNum)
        {
            // Appends the survey ID, the record number and the tree's text to load errors so the
            // inventory row can be located.
            return string.Format("\r\nCheck inventory ID {0} tree record #{1}:\r\n{2} .", SurveyID, recordNum, t);
        }


        /// <summary>
        /// Builds and checks a recruit but does not add it; callers pass the result to AddRecruit.
        /// A recruit with DBH copies the competition values of the first live record, which after
        /// Update's descending sort is the largest. The birth year counts back from the cycle end
        /// year, so end year E and age 5 give E − 5. A tree factor or age that is not positive
        /// throws.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Truncating age to whole number")]
        public TreeT NewRecruit(TreeSpecies species, double dbh, double height, double crownRatio, double treeFactor, int age, TreeOriginCodes origin = TreeOriginCodes.Seed)
        {
            var t = new TreeT();
            t.Initialize((StandT)this);
            t.SetSpecies(species, false);
            t.DBH = dbh;
            t.Height = height;
            t.CrownRatio = crownRatio;

            if (trees.Count > 0 && t.HasDBH)
            {
                var lt = trees[0];
                t.BAL = lt.BAL;
                t.BAL_AfterCut = lt.BAL_AfterCut;
                t.CCFL = lt.CCFL;
                t.CCFL_AfterCut = lt.CCFL_AfterCut;
            }

            if (treeFactor > 0)
            {
                t.Stems = treeFactor;
            }
            else
            {
                throw new ModelException(this, "New recruit tree factor must be > 0.");
            }
            if (age > 0)
            {
                t.Born = (short)(Cycle.EndYear - age);
            }
            else
            {
                throw new ModelException(this, "New recruit age must be > 0.");
            }
            t.Origin = origin;
            ValidateRecruit(t);
            return t;
        }

        /// <summary>
        /// Interface form that forwards to the generic NewRecruit.
        /// </summary>
        ITree IStand.NewRecruit(TreeSpecies species, double dbh, double height, double crownRatio, double treeFactor, int age, TreeOriginCodes origin)
        {
            return NewRecruit(species, dbh, height, crownRatio, treeFactor, age, origin);
        }


        /// <summary>
        /// A recruit already in the list, as judged by List.Contains, is rejected.
        /// </summary>
        public void AddRecruit(TreeT recruit)
        {
            if (recruits.Contains(recruit))
            {
                throw new ModelException("Recruit already added.");
            }
            recruits.Add(recruit);
        }

        void IStand.AddRecruit(ITree recruit)
        {
            AddRecruit((TreeT)recruit);
        }

        /// <summary>
        /// A null list is ignored. If a duplicate is met, the records before it have already been
        /// added when the exception is thrown.
        /// </summary>
        public void AddRecruit(IList<TreeT> recruits)
        {
            if (recruits == null) { return; }
            foreach (var t in recruits)
            {
                if (this.recruits.Contains(t))
                {
                    throw new ModelException("Recruit already added.");
                }
                this.recruits.Add(t);
            }
        }
        void IStand.AddRecruit(IList<ITree> recruits)
        {
            // The null-conditional keeps a null list null so the overload ignores it. Cast throws
            // if an element is not a TreeT.
            AddRecruit(recruits?.Cast<TreeT>().ToList());
        }

        /// <summary>
        /// Follows the same rules as LoadTree, but records with DBH must be strictly taller than
        /// breast height and dead records are refused. Unlike LoadTree, it files the record
        /// nowhere.
        /// </summary>
        private void ValidateRecruit(TreeT t)
        {
            if (!t.HasDBH && !t.HasHeight)
            {
                throw new ModelException(this, "DBH and[or] Height must be > 0." +
                    GetValidateRecruitErrorMesssage(t));
            }
            if (t.HasDBH && t.Height <= Model.BreastHeight)
            {
                throw new ModelException(this, "DBH > 0 and Height < breast height of {0} m. This is not possible." +
                    GetValidateRecruitErrorMesssage(t),
                    Model.BreastHeight);
            }
            if (t.Died != 0)
            {
                throw new ModelException(this, "Dead trees cannot be recruited." + GetValidateRecruitErrorMesssage(t));
            }

            if (t.HasDBH)
            {
                if (Model.HasMinDBHLimit && t.DBH < Model.MinDBH)
                {
                    throw new ModelException(this, "Minimum tree DBH supported by '{0}' is {1} (cm)." +
                        GetValidateRecruitErrorMesssage(t),
                        Model.GetType().Name,
                        Model.MinDBH);
                }
            }
            else
            {
                if (t.Height > Model.BreastHeight)
                {
                    throw new ModelException(this, "Trees > breast height {0} (m) must have DBH > 0." +
                        GetValidateRecruitErrorMesssage(t),
                        Model.BreastHeight);
                }
                if (Model.SupportsSeedlings)
                {
                    if (Model.HasMinSeedlingHeightLimit && t.Height < Model.MinSeedlingHeight)
                    {
                        throw new ModelException(this, "Minimum tree height supported by '{0}' is {1} (m)." +
                            GetValidateRecruitErrorMesssage(t),
                            Model.GetType().Name,
                            Model.MinSeedlingHeight);
                    }
                }
                else
                {
                    throw new ModelException(this,
                        "Seedlings are not supported by '{0}'.\r\n'{0}' tree constraints: DBH >= {1} (cm), Height >= {2} (m)." +
                        GetValidateRecruitErrorMesssage(t),
                        Model.GetType().Name,
                        Model.MinDBH,
                        Model.MinSeedlingHeight);
                }
            }
        }

        private static string GetValidateRecruitErrorMesssage(TreeT t)
        {
            // Recruit errors carry only the record's text, since a recruit has no survey record
            // number.
            return string.Format("\r\nNew tree recruit is not valid:\r\n{0}", t);
        }



        /// <summary>
        /// Builds a snag record without adding it to snags. A null species is drawn from the live
        /// trees. DBH must be present and at least the model minimum, and height must be NaN or at
        /// least breast height. The death year counts back from the cycle start year, so 3 years
        /// dead in a cycle starting in year S gives S − 3.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "decay", Justification = "decay is the correct word")]
        public TreeT NewSnag(TreeSpecies species, double dbh, double height, double treeFactor, int yearsDead, byte decayClass)
        {
            var t = new TreeT();
            t.Initialize((StandT)this);
            if (species == null) { species = GetRandomStandSpecies(dbh, height); }
            t.SetSpecies(species, false);
            if (Double.IsNaN(dbh) || dbh < Model.MinDBH)
            {
                throw new ModelException("New snag DBH must be >= '{0}'.", Model.MinDBH);
            }
            t.DBH = dbh;

            if (!Double.IsNaN(height) && height < Model.BreastHeight)
            {
                throw new ModelException("New snag height must be NaN (missing) or >= '{0}'.", Model.BreastHeight);
            }
            t.Height = height;

            if (treeFactor > 0)
            {
                t.Stems = treeFactor;
            }
            else
            {
                throw new ModelException(this, "New recruit tree factor must be > 0.");
            }
            if (yearsDead > 0)
            {
                t.Died = (short)(Cycle.StartYear - yearsDead);
            }
            else
            {
                throw new ModelException(this, "New snag record must have 'yearsDead' > 0.");
            }
            t.Decay = decayClass;
            t.Origin = TreeOriginCodes.Seed;
            t.List = TreeListTypeCodes.DeadSnag;
            return t;
        }

        /// <summary>
        /// Draws species from random live records until it finds one whose maximum DBH exceeds dbh
        /// and, when height is given, whose maximum height exceeds it. After 11 failed draws the
        /// counter exceeds 10, and the next pass tries the first tree's species, then the model
        /// species with the largest maximum DBH. If neither fits, it throws.
        /// </summary>
        private TreeSpecies GetRandomStandSpecies(double dbh, double height)
        {
            TreeSpecies spc = null;
            if (trees.Count == 0)
            {
                throw new ModelException("Species could not be randomly selected because there are no live trees in this stand.");
            }
            var attempts = 0;
            while (true)
            {
                spc = trees[Model.Random.Next(trees.Count)].Species;
                if (attempts > 10)
                {
                    spc = trees.First().Species;
                    if (dbh < spc.MaxDBH &&
                        (Double.IsNaN(height) || height < spc.MaxHeight))
                    {
                        break;
                    }
                    spc = Model.Species.OrderByDescending(x => x.MaxDBH).First();
                    if (dbh < spc.MaxDBH &&
                        (Double.IsNaN(height) || height < spc.MaxHeight))
                    {
                        break;
                    }
                    throw new ModelException(
                        "Could not identify a random species assignment new tree or snag record that permits a DBH value of '{0}' cm. The maximum DBH of any tree in this model is currently set to '{1}' cm for species '{2}'.",
                        dbh,
                        spc.MaxDBH,
                        spc);
                }
                if (dbh < spc.MaxDBH && (Double.IsNaN(height) || height < spc.MaxHeight))
                {
                    break;
                }
                attempts++;
            }

            return spc;
        }

        ITree IStand.NewSnag(TreeSpecies species, double dbh, double height, double treeFactor, int yearsDead, byte decayClass)
        {
            return NewSnag(species, dbh, height, treeFactor, yearsDead, decayClass);
        }
        #endregion

        #region Nuts & bolts

        /// <summary>
        /// Prepares the stand for simulation. The descending DBH sort must come before the
        /// horizontal environment pass, which derives competition from list order. The lists are
        /// sorted again after heights are filled. Genetic gains use the non-short-circuit | so both
        /// lists are scaled; when either changes, sorting, competition and stocking are recomputed
        /// from the new sizes. Grade models trigger a re-sort only when they report a positive
        /// count.
        /// </summary>
        internal void Update()
        {
            Cycle.Status = CycleStatus.PreparingStand;
            AgitateTreeRecords();
            trees.Sort(DbhHeightDescending);
            seedlings.Sort(DbhHeightDescending);
            Stocking = GetStockingRelationship();
            UpdateTreeHorizontalEnvironment();
            CalibrateFillMissingHeights();
            trees.Sort(DbhHeightDescending);
            seedlings.Sort(DbhHeightDescending);
            if (GeneticGain_ScaleSize(trees) | GeneticGain_ScaleSize(seedlings))
            {
                trees.Sort(DbhHeightDescending);
                seedlings.Sort(DbhHeightDescending);
                UpdateTreeHorizontalEnvironment(); // Refresh horizontal values if trees have been re-sized by gains
                Stocking = GetStockingRelationship();
            }

            UpdateVerticalEnvironment();
            FillMissingCrownRatios();
            if (Model.GradeModels.Update(this) > 0) { trees.Sort(DbhHeightDescending); }
            UpdateSnags();
            Cycle.Status = CycleStatus.ReadyToSimulate;
        }


        /// <summary>
        /// Splits records carrying more stems than the agitation maximum into several records with
        /// equal stems, spread around the original DBH. It is skipped while calibrating, at
        /// AfterCut, before the start cycle, off the interval, when the start cycle or maximum is
        /// 9999 or more, or when there are no trees.
        /// </summary>
        private void AgitateTreeRecords()
        {
            if (Model.Calibrator.Calibrating) { return; }

            var cycle = 0;
            // The cycle number is the current cycle at Start and the next one at End.
            if (Cycle.Stage == CycleStage.Start) { cycle = (int)Cycle; }
            else if (Cycle.Stage == CycleStage.End) { cycle = (int)Cycle + 1; }
            else if (Cycle.Stage == CycleStage.AfterCut) { return; }
            else { throw new ModelException("Unsupported Cycle.Status type encountered."); }

            var ta = Model.TreeAgitation;
            if (cycle < ta.CycleStart || ta.CycleStart >= 9999 || ta.MaxTrees >= 9999 || trees.Count == 0) { return; }
            // With start cycle 2 and interval 3, agitation runs in cycles 2, 5, 8 and so on.
            if ((cycle - ta.CycleStart) % ta.CycleInterval != 0) { return; }

            var newRecords = new List<TreeT>();
            int totOffset = 0;
            var isRandom = Model.IsRandom;
            var random = Model.Random;
            foreach (var t in trees)
            {
                if (t.HasDBH && t.Stems > ta.MaxTrees)
                {
                    var delta = ta.DeltaDBH;
                    // Without randomness, this clamp keeps the lowest new DBH at MinDBH instead of
                    // below it.
                    if (t.DBH - ta.DeltaDBH < Model.MinDBH) { delta = t.DBH - Model.MinDBH; }
                    // A record with 250 stems and a maximum of 100 gives cnt 3 and 83.3 stems
                    // each. Weight and stems to cut are divided the same way, and the clones are
                    // made from the reduced record.
                    var cnt = (int)Math.Ceiling(t.Stems / ta.MaxTrees);
                    totOffset += (cnt - 1);
                    t.Stems /= cnt;
                    t.Weight /= cnt;
                    t.StemsToCut /= cnt;
                    var baseDBH = t.DBH;
                    // For an even count, the original moves up by delta and one clone goes down by
                    // delta, then pairs at ±delta/2, ±delta/3 and so on fill the rest; cnt 4 gives
                    // base+delta, base−delta and base±delta/2. With random agitation, each offset
                    // is instead delta times a random fraction.
                    if (cnt % 2 == 0)
                    {
                        t.DBH = baseDBH + delta * (isRandom ? random.NextDouble() : 1);
                        var n = t.ShallowClone();
                        n.DBH = baseDBH - delta * (isRandom ? random.NextDouble() : 1);
                        newRecords.Add(n);
                        double divisor = 2;
                        for (int i = 2; i < cnt - 1; i += 2)
                        {
                            n = t.ShallowClone();
                            n.DBH = baseDBH + (isRandom ? delta * random.NextDouble() : delta / divisor);
                            newRecords.Add(n);

                            n = t.ShallowClone();
                            n.DBH = baseDBH - (isRandom ? delta * random.NextDouble() : delta / divisor);
                            newRecords.Add(n);

                            divisor++;
                        }

                    }
                    else
                    {
                        // For an odd count, the original keeps its DBH and pairs are added at
                        // ±delta, ±delta/2 and so on; cnt 3 gives base, base+delta and base−delta.
                        double divisor = 1;
                        for (int i = 1; i < cnt - 1; i += 2)
                        {
                            var n = t.ShallowClone();
                            n.DBH = baseDBH + (isRandom ? delta * random.NextDouble() : delta / divisor);
                            newRecords.Add(n);

                            n = t.ShallowClone();
                            n.DBH = baseDBH - (isRandom ? delta * random.NextDouble() : delta / divisor);
                            newRecords.Add(n);
                            divisor++;
                        }
                    }
                }
            }
            // New records are appended after the loop because adding to trees while enumerating it
            // would throw. They remain unsorted until Update sorts.
            trees.AddRange(newRecords);
        }


        /// <summary>
        /// Walks trees in list order, which Update sorts to descending DBH, and gives each record
        /// the basal area and CCF of records with a larger DBH. Records sharing a DBH share one
        /// value, because baPrev advances only when the DBH drops. For example, two 30 cm records
        /// with 0.7 basal area each both get BAL 0, and a following 20 cm record gets 1.4.
        /// </summary>
        protected internal virtual void UpdateTreeHorizontalEnvironment()
        {
            double ba_acc = 0;
            double d_acc = 0;
            double ccf_acc = 0;
            double stk;

            // Without a scheduled harvest, the current and after-cut values are set alike. With
            // one, only the after-cut values and totals are recomputed from the stems left after
            // the cut.
            if (!HasScheduledHarvest)
            {
                double lastDbh = Double.MaxValue;
                double baPrev = 0;
                double ccfPrev = 0;
                foreach (var t in trees)
                {
                    stk = t.Stems;
                    if (t.DBH < lastDbh)
                    {
                        baPrev = ba_acc;
                        ccfPrev = ccf_acc;
                        lastDbh = t.DBH;
                    }
                    ba_acc += t.BA * stk;
                    ccf_acc += t.CCF * stk;
                    t.BAL = (float)baPrev;
                    t.CCFL = (float)ccfPrev;
                    t.BAL_AfterCut = (float)baPrev;
                    t.CCFL_AfterCut = (float)ccfPrev;
                    d_acc += stk;
                }
                BasalArea = ba_acc;
                Density = d_acc;
                CCF = ccf_acc;
                BasalArea_AfterCut = ba_acc;
                Density_AfterCut = d_acc;
                CCF_AfterCut = ccf_acc;
            }
            else
            {
                double lastDbh = Double.MaxValue;
                double baPrev = 0;
                double ccfPrev = 0;
                foreach (var t in trees)
                {
                    stk = t.StemsAfterCut();
                    if (t.DBH < lastDbh)
                    {
                        baPrev = ba_acc;
                        ccfPrev = ccf_acc;
                        lastDbh = t.DBH;
                    }
                    ba_acc += t.BA * stk;
                    ccf_acc += t.CCF * stk;
                    t.BAL_AfterCut = (float)baPrev;
                    t.CCFL_AfterCut = (float)ccfPrev;
                    d_acc += stk;
                }
                BasalArea_AfterCut = ba_acc;
                Density_AfterCut = d_acc;
                CCF_AfterCut = ccf_acc;

            }
        }


        /// <summary>
        /// Runs only in cycle zero and only when snags exist. It merges live trees and snags in
        /// descending DBH and assigns competition values only to dead records, so each snag's BAL
        /// counts larger live trees and larger snags alike.
        /// </summary>
        protected internal virtual void UpdateSnagHorizontalEnvironment()
        {
            if (Cycle > 0 || snags.Count == 0) { return; }
            double ba_acc = 0;
            double ccf_acc = 0;
            // include all trees
            {
                ba_acc = 0;
                ccf_acc = 0;
                var lastDbh = Double.MaxValue;
                double baPrev = 0;
                double ccfPrev = 0;
                foreach (var t in trees.Union(snags).OrderByDescending(x => x.DBH))
                {
                    var stk = t.Stems;
                    if (t.DBH < lastDbh)
                    {
                        baPrev = ba_acc;
                        ccfPrev = ccf_acc;
                        lastDbh = t.DBH;
                    }
                    ba_acc += t.BA * stk;
                    ccf_acc += t.CCF * stk;
                    if (t.Died > 0)
                    {
                        t.BAL = (float)baPrev;
                        t.CCFL = (float)ccfPrev;
                        t.BAL_AfterCut = (float)baPrev;
                        t.CCFL_AfterCut = (float)ccfPrev;
                    }
                }
            }
        }

        /// <summary>
        /// First makes sure the height model has this stand's context and an amendment from the
        /// calibrator. When every tree already has a height, nothing more happens. During
        /// calibration the amendment is cleared and heights are filled from the plain model.
        /// </summary>
        private void CalibrateFillMissingHeights()
        {
            // Set the height model context if it has changed for this stand
            if (Model.HeightModel.ContextHasChanged(this))
            {
                Model.HeightModel.SetContext(this);
            }
            if (Model.HeightModel.AmendHeightPrediction == null)
            {
                Model.HeightModel.AmendHeightPrediction = Model.Calibrator.GetAmendHeightPrediction(Cycle);
            }
            if (trees.Count(x => !x.HasHeight) == 0) { return; } // Calibrating a model that has no height values to predict is worthless
            if (Model.Calibrator.Calibrating)
            {
                Model.HeightModel.AmendHeightPrediction = null;
                FillMissingHeights();
                return;
            }
            if (Cycle == 0 && Cycle.Stage == CycleStage.Start) // This is a new stand with missing heights, try to calibrate it - if supported to fill missing values
            {
                // For a new stand, an enabled calibratable height model is fitted to this stand,
                // used for the fill, and then has its calibration removed, so the fit is used only
                // for this fill.
                var calib = Model.HeightModel as ICalibratable;
                if (calib != null && calib.Enabled)
                {
                    calib.Calibrate(this);
                    FillMissingHeights();
                    calib.RemoveCalibration();
                }
                else
                {
                    FillMissingHeights();
                }
            }
            else
            {
                FillMissingHeights();
            }
        }

        /// <summary>
        /// Predicts a height for each tree that lacks one. Any failure is rethrown as a
        /// ModelException naming the tree.
        /// </summary>
        private void FillMissingHeights()
        {
            foreach (var t in trees)
            {
                if (!t.HasHeight)
                {
                    try
                    {
                        t.Height = Model.HeightModel.PredictHeight(t);
                    }
                    catch (Exception e)
                    {
                        throw new ModelException("Variant model failed to predict height for tree: {0}.", e, t);
                    }
                }
            }
        }

        /// <summary>
        /// Snag heights are predicted only for a new stand at the start of cycle zero.
        /// </summary>
        private void FillMissingSnagHeights()
        {
            if (Cycle == 0 && Cycle.Stage == CycleStage.Start)
            {
                foreach (var t in snags)
                {
                    if (!t.HasHeight)
                    {
                        try
                        {
                            t.Height = Model.HeightModel.PredictHeight(t);
                        }
                        catch (Exception e)
                        {
                            throw new ModelException("Variant model failed to predict height for tree: {0}.", e, t);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies genetic gain multipliers only at the start of cycle zero and only when
        /// multipliers exist. Each record matched by GeneticGains.Find has any present DBH and
        /// height multiplied; DBH 20 with a multiplier of 1.05 becomes 21. Returns true if any
        /// record matched, so Update knows to recompute.
        /// </summary>
        private bool GeneticGain_ScaleSize(IEnumerable<TreeT> treesToScale)
        {
            if (Cycle > 0 || Cycle.Stage != CycleStage.Start || Model.GeneticGains.Multipliers.Count == 0) { return false; }

            var rValue = false;
            foreach (var t in treesToScale)
            {
                var tm = Model.GeneticGains.Find(t);
                if (tm == null) { continue; }
                rValue = true;
                if (t.HasDBH)
                {
                    t.DBH *= tm.DBH;
                }
                if (t.HasHeight)
                {
                    t.Height *= tm.Height;
                }
            }
            return rValue;
        }

        protected internal virtual void UpdateVerticalEnvironment() { }

        private void FillMissingCrownRatios()
        {
            foreach (var t in trees)
            {
                if (t.HasCrownRatio) { continue; }
                // Only crown ratios that are missing are predicted; recorded ones are kept.
                t.CrownRatio = Model.PredictCrownRatio(t);
            }
        }

        /// <summary>
        /// Acts only at the start of cycle zero. With an imputing snag model and live trees, the
        /// loaded snags are replaced by the model's predicted inventory at or above its minimum
        /// DBH; Cast throws on a prediction that is not a TreeT. Any snags then get competition
        /// values and missing heights.
        /// </summary>
        private void UpdateSnags()
        {
            if (Cycle > 0 || Cycle.Stage != CycleStage.Start) { return; }
            if (Model.SnagModel != null && Model.SnagModel.Impute && trees.Count > 0)
            {
                var minDbh = Model.SnagModel.MinDBH;
                snags.Clear();
                var ss = Model.SnagModel.PredictInventory(this).Where(s => s.DBH >= minDbh).Cast<TreeT>();
                snags.AddRange(ss);
            }
            if (snags.Count > 0)
            {
                UpdateSnagHorizontalEnvironment();
                FillMissingSnagHeights();
            }
        }

        protected internal virtual void SelfThin()
        {
            // Stocking is assigned in Update, so self-thinning requires Update to have run first.
            if (Stocking == null)
            {
                throw new ModelException("Failed to self-thin. The stocking limit property of stand is null.");
            }
            Stocking.Enforce(this);
        }

        /// <summary>
        /// Closes a cycle. Snags are committed first, while records still carry this cycle's
        /// mortality; this happens only when a snag model exists with a minimum DBH of at most 500.
        /// Trees and seedlings then commit, seedlings taller than breast height move to trees, and
        /// recruits join seedlings or trees with their end-of-cycle stems. Because upgrading runs
        /// before recruits are placed, a recruit filed as a seedling is not promoted until the next
        /// commit.
        /// </summary>
        internal void CommitChanges()
        {
            Age += Cycle.Years;

            if (Model.SnagModel != null && Model.SnagModel.MinDBH <= 500)
            {
                CommitSnags();
            }

            CommitChanges(trees);
            CommitChanges(seedlings);
            UpgradeSeedlings();
            if (recruits.Count > 0)
            {
                foreach (var t in recruits)
                {
                    t.Stems = t.StemsAtCycleEnd();
                    t.MortalityRate = 0;
                    if (Model.IsSeedling(t))
                    {
                        t.List = TreeListTypeCodes.LiveSeedling;
                        seedlings.Add(t);
                    }
                    else
                    {
                        t.List = TreeListTypeCodes.LiveTree;
                        trees.Add(t);
                    }
                }
                recruits.Clear();
            }
            HasScheduledHarvest = false;
            // A new dictionary drops the cached measures, which were computed for the finished
            // cycle.
            MeasureCashe = new Dictionary<MeasureKey, double>();
        }

        /// <summary>
        /// Turns this cycle's mortality among trees at or above the snag minimum DBH into snags.
        /// When fewer than 0.0001 stems would survive, the record itself moves to snags; otherwise
        /// a clone takes only the dying stems. New snags have their increments and mortality
        /// zeroed, death year set to the cycle start and decay set to 0, then join the existing
        /// snags in the fall step.
        /// </summary>
        private void CommitSnags()
        {
            var toRemove = new List<TreeT>();

            //Convert live trees which will die this cycle to snag records
            foreach (var t in trees)
            {
                if (t.DBH < Model.SnagModel.MinDBH) { continue; }
                var dyingStems = t.StemsToDieThisCycle();
                if (t.Stems - dyingStems < .0001)
                {
                    t.List = TreeListTypeCodes.DeadSnag;
                    t.StemsToCut = 0;
                    t.MortalityRate = 0;
                    t.HeightIncrement = 0;
                    t.DBHIncrement = 0;
                    t.CrownHeightIncrement = 0;
                    t.Died = (short)Cycle.StartYear;
                    t.Decay = 0;
                    toRemove.Add(t);
                    snags.Add(t);
                }
                else if (dyingStems > 0)
                {
                    var n = t.ShallowClone();
                    n.List = TreeListTypeCodes.DeadSnag;
                    n.Stems = dyingStems;
                    n.StemsToCut = 0;
                    n.MortalityRate = 0;
                    n.HeightIncrement = 0;
                    n.DBHIncrement = 0;
                    n.CrownHeightIncrement = 0;
                    n.Died = (short)Cycle.StartYear;
                    n.Decay = 0;
                    snags.Add(n);
                }
            }
            // Removal is deferred until after the loop because a List cannot change while it is
            // being enumerated.
            foreach (var t in toRemove)
            {
                trees.Remove(t);
            }
            toRemove.Clear();

            // Decrement snags, time to fall?
            foreach (var s in snags)
            {
                // Snags with almost no stems left, or that have stood for the snag model's maximum
                // age by cycle end, are removed.
                if (s.Stems <= 0.001 || Cycle.EndYear - s.Died >= Model.SnagModel.MaxAge)
                {
                    toRemove.Add(s);
                    continue;
                }
                var snagFallRate = Model.SnagModel.PredictFallRate(s);
                // One minus the periodic fall rate is the share left standing. If GetPeriodicRate
                // returns 0.3 for a snag with 10 stems, 3 fall and 7 remain. A kept share of
                // exactly 0 is raised to 0.0001 so the record keeps a trace of stems.
                var rateForCycle = 1 - Cycle.GetPeriodicRate(snagFallRate);
                if (rateForCycle == 0) { rateForCycle = .0001; }
                s.StemFall = s.Stems * (1 - rateForCycle);
                s.Stems *= rateForCycle;
                s.Decay = Model.SnagModel.PredictNextDecayClass(s);
            }
            foreach (var t in toRemove)
            {
                snags.Remove(t);
            }
            toRemove.Clear();
            toRemove = null;
            CompressSnags();
        }

        /// <summary>
        /// With 100 or more snags, merges records that share species, 2 cm DBH class, decay class
        /// and death year. The class uses Math.Round's default round-half-to-even: DBH 31 gives
        /// 15.5 → 16 → 32, and DBH 29 gives 14.5 → 14 → 28. A merged record is a clone of the
        /// first, with stem-weighted DBH and height and summed stems and stem fall; 2 stems at 30
        /// and 6 at 32 give 31.5.
        /// </summary>
        private void CompressSnags()
        {
            if (snags.Count < 100) { return; } //No means to compress
            var newSnags = new List<TreeT>();
            foreach (var bg in snags.GroupBy(t => t.Species.Code.ToString() + "_" + (Math.Round(t.DBH / 2) * 2).ToString() + "_" + t.Decay + "_" + t.Died))
            {
                if (bg.Count() == 1) // No need to combine this one
                {
                    newSnags.Add(bg.First());
                }
                else
                {
                    var t = bg.First().ShallowClone();
                    double dbhStemsSum = 0;
                    double heightStemsSum = 0;
                    double st = 0;
                    double sf = 0;
                    foreach (var tt in bg)
                    {
                        dbhStemsSum += tt.DBH * tt.Stems;
                        heightStemsSum += tt.Height * tt.Stems;
                        st += tt.Stems;
                        sf += tt.StemFall;
                    }
                    t.DBH = dbhStemsSum / st;
                    t.Height = heightStemsSum / st;
                    t.Stems = st;
                    t.StemFall = sf;
                    newSnags.Add(t);
                }
            }
            snags.Clear();
            snags.AddRange(newSnags);
        }

        /// <summary>
        /// Removes records with fewer than 0.0001 stems left at cycle end and commits the rest. The
        /// index steps back after RemoveAt so the record that shifts into its place is not skipped.
        /// </summary>
        private void CommitChanges(IList<TreeT> treesToUpdate)
        {
            int i = -1;
            while (++i < treesToUpdate.Count)
            {
                if (treesToUpdate[i].StemsAtCycleEnd() < .0001)
                {
                    treesToUpdate.RemoveAt(i);
                    i--;
                    continue;
                }
                treesToUpdate[i].CommitChanges();
            }
        }

        /// <summary>
        /// Seedlings taller than breast height get a predicted DBH and are appended to the tree
        /// list, which is not sorted again here.
        /// </summary>
        private void UpgradeSeedlings()
        {
            int i = -1;
            while (++i < seedlings.Count)
            {
                if (seedlings[i].Height > Model.BreastHeight)
                {
                    var t = seedlings[i];
                    t.DBH = Model.PredictDBH(t);
                    t.List = TreeListTypeCodes.LiveTree;
                    trees.Add(t);
                    seedlings.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// MemberwiseClone shares every reference field, so Model, Cycle, History and the measure
        /// cache dictionary are the same objects in the copy. The four lists and their read-only
        /// views are rebuilt so list membership stays separate. Live trees are always cloned with
        /// the copy as owner; seedlings, snags and recruits are cloned only when asked for and
        /// otherwise left empty.
        /// </summary>
        public virtual StandT Copy(bool seedlings, bool recruits, bool snags)
        {
            var s = (StandT)MemberwiseClone();
            s.trees = new System.Collections.Generic.List<TreeT>(s.trees.Count);
            s.seedlings = new System.Collections.Generic.List<TreeT>(s.seedlings.Count);
            s.snags = new System.Collections.Generic.List<TreeT>(s.seedlings.Count);
            s.recruits = new System.Collections.Generic.List<TreeT>(s.recruits.Count);

            s.Trees = new ReadOnlyCollection<TreeT>(s.trees);
            s.Seedlings = new ReadOnlyCollection<TreeT>(s.seedlings);
            s.Snags = new ReadOnlyCollection<TreeT>(s.snags);
            s.Recruits = new ReadOnlyCollection<TreeT>(s.recruits);
            foreach (var t in trees)
            {
                s.trees.Add(t.ShallowClone(s));
            }
            if (seedlings)
            {
                foreach (var t in this.seedlings)
                {
                    s.seedlings.Add(t.ShallowClone(s));
                }
            }
            if (snags)
            {
                foreach (var t in this.snags)
                {
                    s.snags.Add(t.ShallowClone(s));
                }
            }
            if (recruits)
            {
                foreach (var t in this.recruits)
                {
                    s.recruits.Add(t.ShallowClone(s));
                }
            }
            return s;
        }

        IStand IStand.Copy(bool seedlings, bool recruits, bool snags)
        {
            return Copy(seedlings, recruits, snags);
        }

        /// <summary>
        /// Runs one random draw per cycle year and counts the years where the probability is at
        /// least the draw. A probability of 0.2 over 10 years yields 2 events on average.
        /// </summary>
        public int GetStochasticEventYears(double probability)
        {
            if (probability == 0) { return 0; }
            var rValue = 0;
            for (int i = 0; i < Cycle.Years; i++)
            {
                if (probability >= Model.Random.NextDouble()) { rValue++; } // Event occurs
            }
            return rValue;
        }

        /// <summary>
        /// Same draws, but also lists each event year as the cycle start year plus its offset. A
        /// probability that is not positive yields an empty list.
        /// </summary>
        public int GetStochasticEventYears(double probability, out List<int> years)
        {
            years = new List<int>();
            if (probability <= 0) { return 0; }
            for (int i = 0; i < Cycle.Years; i++)
            {
                if (probability >= Model.Random.NextDouble()) { years.Add(Cycle.StartYear + i); } // Event occurs
            }
            return years.Count;
        }

        //ReSharper disable InconsistentNaming
        private static readonly Tree<ModelT, StandT, TreeT>.TreeDbhHeightDescOrderComparer DbhHeightDescending = new Tree<ModelT, StandT, TreeT>.TreeDbhHeightDescOrderComparer();
        //ReSharper restore InconsistentNaming

        #endregion

        #region Records (output) support

        public DataTable ToStandTable(UnitSystems recordUnits)
        {
            // Stand table produced by the simulation's shared stand binder under the table name
            // Stand.
            return Simulation<ModelT, StandT, TreeT>.StandDataBinder.Upload(this, recordUnits, "Stand");
        }

        public DataTable ToTreeTable(UnitSystems recordUnits)
        {
            // The tree table covers trees and seedlings only, not snags or recruits.
            return Simulation<ModelT, StandT, TreeT>.TreeDataBinder.Upload(GetTreesAndSeedlings(), recordUnits, "Trees");
        }

        #endregion



        /// <summary>
        /// Makes one random recruit without adding it. Stems are drawn from 0 to maxStems − 1, and
        /// a draw of 0 becomes Double.Epsilon so NewRecruit's positive-factor check passes. When
        /// seedlings are supported, a NextDouble above 0.8, about one draw in five, yields a
        /// seedling; otherwise it yields a tree.
        /// </summary>
        internal TreeT NewRandomRecruit(int maxStems, int maxDBH, Random rand)
        {
            var spcIndex = rand.Next(Model.Species.Count);
            var spc = Model.Species[spcIndex];
            double stems;
            stems = rand.Next(0, maxStems);
            if (stems == 0) { stems = Double.Epsilon; }
            double h;
            if (Model.SupportsSeedlings && rand.NextDouble() > .8)
            {
                // Seedling record
                h = (rand.Next((int)(Model.MinSeedlingHeight * 1000), (int)(Model.BreastHeight * 1000)) / 1000d);
                // Seedling height is drawn in thousandths between the minimum seedling height and
                // breast height, with an age of 1 to 19.
                return NewRecruit(spc, Double.NaN, h, Double.NaN, stems, rand.Next(1, 20));
            }
            else
            {
                // Tree record
                var xd = rand.NextDouble() * Math.Min(spc.MaxDBH, maxDBH);
                // Tree DBH is drawn up to the smaller of the species and given maximum, raised to
                // MinDBH when it falls below, with an age of 1 to 199.
                if (xd < Model.MinDBH) { xd = Model.MinDBH; }
                return NewRecruit(spc, xd, Double.NaN, Double.NaN, stems, rand.Next(1, 200));
            }
        }

        #region Overrides

        public override string ToString()
        {
            // The null-conditional lets a stand with no cycle still print its ID and tree count.
            return SurveyID + " " + Cycle?.ToString() + " Tree count: " + trees.Count;
        }

        #endregion


    }
}
