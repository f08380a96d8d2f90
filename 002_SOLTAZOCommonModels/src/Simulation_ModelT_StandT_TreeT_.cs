/*
 * Projects a stand of trees through time: a stand and its trees are built from a data row and tree
 * table, or from bindable objects, then advanced cycle by cycle through harvest, growth
 * prediction, amendment, optional self-thinning and commit, with an event raised at each stage.
 * Both Load overloads end in PrepareStand, which leaves the stand ReadyToSimulate. When the
 * model's calibrator is calibrating, they also keep snapshots from before and after preparation,
 * which go to the calibrator after the last cycle. Simulate turns the survey year, YPC, Years and
 * CurrentYear into cycles, and each cycle must follow the stand's current cycle number.
 * CompareForecast derives these settings from two surveys, simulates a copy of the first and
 * compares all three stands.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Threading;
using SOLTAZO.CommonModels.Validation;

namespace SOLTAZO.CommonModels
{
    public abstract class Simulation<ModelT, StandT, TreeT> :
        ISimulation, ITestable
        where ModelT : StandModel<ModelT, StandT, TreeT>, new()
        where StandT : Stand<ModelT, StandT, TreeT>, new()
        where TreeT : Tree<ModelT, StandT, TreeT>, new()
    {

        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each StandT/TreeT
        /// combination builds and shares its own pair of binders across all its simulations.
        /// </summary>
        internal static DataBinder StandDataBinder = new DataBinder(typeof(StandT), Array.Empty<string>());
        internal static DataBinder TreeDataBinder = new DataBinder(typeof(TreeT), new string[] { "Species" });

        /// <summary>
        /// Set only while calibrating; each Load overwrites both, so calibration observations
        /// always pair with the most recently loaded stand.
        /// </summary>
        private StandT loadedStand;
        private StandT updatedStand;
        /// <summary>
        /// Gates every On* raiser below.
        /// </summary>
        private bool eventsOn = true;

        public Simulation()
        {
            // Switches the calling thread to invariant culture so culture-sensitive parsing and
            // formatting on it follow fixed rules; the change stays on the thread after the
            // constructor returns.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            this.CurrentYear = -1;
            // new ModelT() through the new() constraint goes through reflection, so an exception
            // from the model constructor can arrive wrapped in TargetInvocationException. An inner
            // ModelException is rethrown as is, any other inner exception is wrapped in a
            // ModelException, and a wrapper without an inner exception is rethrown unchanged.
            try
            {
                this.Model = new ModelT();
            }
            catch (TargetInvocationException e)
            {
                if (e.InnerException != null)
                {
                    if (e.InnerException is ModelException)
                    {
                        throw e.InnerException;
                    }
                    else
                    {
                        throw new ModelException("Failed to construct variant model object instance. Check inner exception(s) message for details.",
                            e);
                    }
                }
                else
                {
                    throw;
                }
            }
            catch (ModelException)
            {
                // Catch order matters: without this clause a ModelException would fall into the
                // general catch below and be wrapped again.
                throw;
            }
            catch (Exception e)
            {
                throw new ModelException("Failed to construct variant model object instance. Check inner exception(s) message for details.",
                    e);
            }
        }

        [Commandable("Name of simulation scenario.")]
        public string Scenario { get; set; }

        [Commandable(@"Current year. Default = Current year (value = -1, unless set to a year > 1900 and less than the current year).")]
        public int CurrentYear { get; set; }

        private int ypc = 1;
        [Commandable(@"Years per cycle. Default = 1.")]
        public int YPC
        {
            get { return ypc; }
            set
            {
                // Reads this.Model, which the constructor has already set; with a MaxYearsPerCycle
                // of 10, values 1 to 10 are kept and 0 or 11 throw without changing the field.
                if (value < 1 || value > this.Model.MaxYearsPerCycle)
                {
                    throw new ModelException("Years per cycle '{0}' must be between 1 and {1}.",
                        value, this.Model.MaxYearsPerCycle);
                }
                ypc = value;
            }
        }

        private int yrs = 100;
        [Commandable("Total years to simulate.")]
        public int Years {
            get { return yrs; }
            set {
                // Zero is accepted and is passed unchanged to Cycle.GetIterations.
                if (value < 0)
                {
                    throw new ModelException("Simulation horizon (years) '{0}' must be >= zero.", value);
                }
                yrs = value;
            }
        }

        [Commandable("Model used to project stands in this simulation.")]
        public ModelT Model { get; private set; }
        IStandModel ISimulation.Model
        {
            get { return this.Model; }
        }


        /// <summary>
        /// Per simulation the order is Preparing (on load and again after each commit), then per
        /// cycle SimulationStarted (cycle 0 only), CycleStarted, Harvesting, Amending, CycleEnded,
        /// and SimulationEnded after the last cycle.
        /// </summary>
        public event EventHandler<SimulationEventArgs> Preparing;
        public event EventHandler<SimulationEventArgs> SimulationStarted;
        public event EventHandler<SimulationEventArgs> CycleStarted;
        public event EventHandler<HarvestingEventArgs> Harvesting;
        public event EventHandler<SimulationEventArgs> Amending;
        public event EventHandler<SimulationEventArgs> CycleEnded;
        public event EventHandler<SimulationEventArgs> SimulationEnded;

        /// <summary>
        /// Load a single stand to simulate using data in database. The 'stand' parameter must
        /// correspond to a table row with the expected column names and data types. The 'trees' parameter, optional, must correspond to a
        /// table with the expected column names and data types. 
        /// </summary>
        /// <param name="stand">Data item containing data to load as stand.</param>
        /// <param name="trees">Data table containing zero to many trees, optional.</param>
        /// <param name="units">Indicates whether input data is in English or Metric unit system.</param>
        /// <returns></returns>
        public StandT Load(DataRow stand, DataTable trees, UnitSystems units)
        {
            StandT result = new StandT();

            // The stand gets its scenario and model before the binder writes column values onto
            // it.
            result.Initialize(this.Scenario, this.Model);

            StandDataBinder.Download(result, stand, units, true);

            int treeIndex = 0;
            if (trees != null)
            {
                foreach (DataRow row in trees.Rows)
                {
                    TreeT t = new TreeT();

                    t.Initialize(result);

                    TreeDataBinder.Download(t, row, units, false);
                    // Must run after the stand row is bound, since it divides by the stand's Plots
                    // times Stockable; a row with Stems 12 in a stand with Plots 3 and Stockable 1
                    // ends up with Stems 4.
                    t.Stems = t.Stems / (result.Plots * result.Stockable);
                    t.StemsToCut = t.StemsToCut / (result.Plots * result.Stockable);
                    // treeIndex counts every row in table order and gives each tree its load
                    // position.
                    result.LoadTree(t, treeIndex++);
                }

                // Without a TreeID column no duplicate check runs at all.
                if (trees.Columns.Contains("TreeID"))
                {
                    HashSet<long> iDs = new HashSet<long>();
                    // One set spans trees, seedlings and snags, so each ID may appear only once
                    // across all three, and the first repeat throws.
                    foreach (ITree t in result.GetTreesAndSeedlings())
                    {
                        if (iDs.Add(t.ID) == false)
                        {
                            throw new ModelException(@"Found duplicate tree ID values in table '{0}' column 'TreeID' for survey ID '{1}'." +
                                                     @"Tree ID values must be unique.",
                                trees.TableName, result.SurveyID);
                        }
                    }
                    foreach (TreeT t in result.snags)
                    {
                        if (iDs.Add(t.ID) == false)
                        {
                            throw new ModelException(@"Found duplicate tree ID value '{0}' in table '{1}' column 'TreeID' for survey ID '{2}'." +
                                                     @"Tree ID values are loaded, they must be unique.",
                                t.ID, trees.TableName, result.SurveyID);
                        }
                    }
                }
            }

            // assign calibration data
            if (this.Model.Calibrator.Calibrating)
            {
                // Snapshot taken before PrepareStand; the second one below is taken after it, and
                // both are used when the last cycle ends.
                this.loadedStand = result.Copy(false, false, false);
            }

            // Raises Preparing, updates the stand and sets ReadyToSimulate, which PrepareToCycle
            // checks before cycle 0.
            PrepareStand(result);
            if (this.Model.Calibrator.Calibrating)
            {
                this.updatedStand = result.Copy(false, false, false);
            }

            return result;
        }
        IStand ISimulation.Load(DataRow stand, DataTable trees, UnitSystems units)
        {
            return this.Load(stand, trees, units);
        }

        public StandT Load(IBindableStand stand, IEnumerable<IBindableTree> trees)
        {
            StandT result = new StandT();
            // The bindable stand gets a reference to the new stand before any values are copied.
            stand.StandSOLTAZO = result;

            result.Initialize(this.Scenario, this.Model);

            // Only these five stand values are copied from the bindable stand.
            result.SurveyID = stand.SurveyID;
            result.SurveyYear = stand.SurveyYear;
            result.SurveyAge = stand.SurveyAge;
            result.Stockable = stand.Stockable;
            result.Plots = stand.Plots;

            HashSet<long> treeIDs = new HashSet<long>();
            int index = 0;
            if (trees != null)
            {
                foreach (IBindableTree t in trees)
                {
                    // Each tree is checked before it is loaded, so a negative or repeated ID
                    // throws and leaves a partly filled stand; this duplicate check covers only
                    // the given trees.
                    if (t.ID < 0)
                    {
                        throw new ModelException("Tree IDs must be >=0 when loading tree records. " +
                                                 "Check Survey ID '{0}': Tree '{1}'.",
                            result.SurveyID, t.ID);
                    }
                    if (treeIDs.Add(t.ID) == false)
                    {
                        throw new ModelException("Found duplicate IDs for Tree '{0}' within stand '{1}.",
                            t.ID, result.SurveyID);
                    }

                    // LoadTree's return value is stored back on the bindable tree; unlike the
                    // DataRow overload, stems are not divided by Plots times Stockable here.
                    t.TreeRef = result.LoadTree(t, index++);
                }
            }

            // assign calibration data
            if (this.Model.Calibrator.Calibrating)
            {
                this.loadedStand = result.Copy(false, false, false);
            }

            PrepareStand(result);
            if (this.Model.Calibrator.Calibrating)
            {
                this.updatedStand = result.Copy(false, false, false);
            }

            return result;
        }
        IStand ISimulation.Load(IBindableStand stand, IEnumerable<IBindableTree> trees)
        {
            return this.Load(stand, trees);
        }

        public void Simulate(IStand stand)
        {
            if (stand == null)
            {
                throw new ModelException(@"Simulation could not be started. Stand passed is null. ");
            }

            // A stand of any other IStand type throws instead of running.
            if (stand is StandT)
            {
                // Cycles are fixed from YPC, Years and CurrentYear at this call, so changing those
                // properties later does not affect the run.
                Cycle[] iterations = Cycle.GetIterations(stand.SurveyYear, this.YPC, this.Years, this.CurrentYear);
                this.Iterate((StandT)stand, iterations);                
            }
            else
            {
                throw new ModelException("Simulation could not be started. Stand interface passed is not convertable to expected type: {0}.",
                    typeof(StandT));
            }
        }

        /// <summary>
        /// Cycles run in array order; PrepareToCycle throws if one does not follow the stand's
        /// current cycle.
        /// </summary>
        internal void Iterate(StandT s, Cycle[] iterations)
        {
            for (int i = 0; i < iterations.Length; i++)
            {
                this.Iterate(s, iterations[i]);
            }
        }

        internal void Iterate(StandT s, Cycle cycle)
        {
            this.PrepareToCycle(s, cycle);
            this.Iterate(s);
        }

        private void Iterate(StandT s)
        {
            // Stage and Status are set before each step so event handlers and stand methods can
            // see where the cycle is.
            s.Cycle.Stage = CycleStage.Start;
            // Casting a Cycle to int gives its number; only cycle 0 raises SimulationStarted.
            if ((int)s.Cycle == 0)
            {
                this.OnSimulationStarted(s);
            }
            this.OnCycleStarted(s);

            // Harvesting handlers run with status CuttingStand; the stage becomes AfterCut only
            // after they return.
            s.Cycle.Status = CycleStatus.CuttingStand;
            this.OnHarvesting(s);
            s.Cycle.Stage = CycleStage.AfterCut;

            // The scan stops at the first tree with StemsToCut above zero, so the environments are
            // updated at most once per cycle and only when some cut is scheduled.
            foreach (TreeT t in s.Trees)
            {
                if (t.StemsToCut > 0)
                {
                    s.HasScheduledHarvest = true;
                    s.Cycle.Status = CycleStatus.UpdatingAfterCutEnvironment;
                    s.UpdateTreeHorizontalEnvironment();
                    s.UpdateSnagHorizontalEnvironment();
                    s.UpdateVerticalEnvironment();
                    break;
                }
            }
            s.Cycle.Status = CycleStatus.PredictingStandDynamics;
            this.Model.PredictStandDynamics(s);
            s.Cycle.Status = CycleStatus.AmendingPredictions;
            // Calibration amends increments before the Amending handlers run and genetic-gain
            // scaling applies after them, so handlers see calibrated but unscaled increments.
            if (this.Model.Calibrator.Calibrated)
            {
                this.Model.Calibrator.AmendDBHIncrements(s);
                this.Model.Calibrator.AmendHTIncrements(s);
            }
            this.OnAmending(s);
            if (this.Model.GeneticGains.Multipliers.Count > 0)
            {
                this.Model.GeneticGains.ScaleIncrements(s);
            }
            if (this.Model.LimitStocking == true)
            {
                s.Cycle.Status = CycleStatus.SelfThinning;
                s.SelfThin();
            }
            s.Cycle.Stage = CycleStage.End;
            s.Cycle.Status = CycleStatus.Reporting;
            // CycleEnded handlers run before CommitChanges, so they see predicted changes that are
            // not yet committed.
            this.OnCycleEnded(s);
            s.Cycle.Status = CycleStatus.CommittingChanges;
            s.CommitChanges();
            // Preparing again after the commit leaves the stand ReadyToSimulate for the next cycle
            // or a later run.
            PrepareStand(s);
            if (s.Cycle.IsLast)
            {
                if (this.Model.Calibrator.Calibrating)
                {
                    // Hands the calibrator the stand as loaded, as first prepared, and as
                    // simulated to the end.
                    this.Model.Calibrator.AddObservations(this.loadedStand, this.updatedStand, s);
                }
                this.OnSimulationCompleted(s);
            }
        }
        
        /// <summary>
        /// Cycle 0 requires the stand to be at cycle 0, and a stand not ReadyToSimulate gets the
        /// new cycle and is re-prepared first. Any later cycle must be exactly one past the stand's
        /// cycle: a stand at cycle 2 accepts only cycle 3.
        /// </summary>
        private void PrepareToCycle(StandT s, Cycle cycle)
        {
            if ((int)cycle == 0)
            {
                if ((int)s.Cycle != 0)
                {
                    throw new ModelException(@"Found temporal cycle ID mismatch between the current stand cycle '{0}' and current simulation cycle '{1}' for SurveyID '{2}'. " +
                                             "This error should not occur, contact SOLTAZO development team.",
                        s.Cycle, cycle, s.SurveyID);
                }
                if (s.Cycle.Status != CycleStatus.ReadyToSimulate)
                {
                    // This should happen when simulation was iterated through a stand
                    // at least once (although without simulation).
                    cycle.Status = s.Cycle.Status;
                    s.Cycle = cycle;
                    this.PrepareStand(s);
                }
            }
            else
            {
                if ((int)s.Cycle + 1 != (int)cycle)
                {
                    throw new ModelException(@"Found temporal cycle ID mismatch between the current stand cycle '{0}' and current simulation cycle '{1}' for SurveyID '{2}'. "  +
                                             "This error should not occur, contact SOLTAZO development team.",
                        (int)s.Cycle + 1, cycle, s.SurveyID);
                }
            }
            // Copying the status keeps what PrepareStand set when the stand's cycle object is
            // replaced.
            cycle.Status = s.Cycle.Status;
            s.Cycle = cycle;
        }

        private void PrepareStand(StandT s)
        {
            // Status stays PreparingStand while Preparing handlers and Update run, and becomes
            // ReadyToSimulate only after both finish.
            s.Cycle.Status = CycleStatus.PreparingStand;
            this.OnPreparing(s);
            s.Update();
            s.Cycle.Status = CycleStatus.ReadyToSimulate;            
        }

        /// <summary>
        /// Overwrites CurrentYear, YPC and Years on this simulation, and they keep those values
        /// afterward. For surveys in 2000 and 2013 with ypc 5, yrs is 13, so CurrentYear is 2000 +
        /// 13 % 5 = 2003, YPC is 5 and Years is 10. For a gap of 5 years or less, or one shorter
        /// than ypc, a single cycle of the whole gap is used, which the YPC setter rejects if it
        /// exceeds the model's maximum.
        /// </summary>
        public StandChangeComparer<K> CompareForecast<K>(IStand observed0, IStand observed1, int ypc = 5) where K :
            ITreeGroupKey<K>, new()
        {
            this.CurrentYear = -1;
            var year0 = observed0.SurveyYear;

            int yrs = observed1.SurveyYear - year0;
            if (yrs <= 0)
            {
                throw new ModelException("Cannot compare growth for stands '{0}' to '{1}'. Survey year diference <= 0.",
                    observed0.SurveyID, observed1.SurveyID);
            }
            if (yrs > 5 && yrs >= ypc)
            {
                this.CurrentYear = year0 + yrs % ypc;
                this.YPC = ypc;
                this.Years = (yrs / ypc) * ypc; // round down to a multiple of ypc
            }
            else
            {
                this.YPC = yrs;
                this.Years = yrs;
            }
            // The simulation runs on the stand returned by Copy rather than on observed0, which is
            // then compared with observed1 and the prediction.
            IStand predicted = observed0.Copy(false, false, false);
            this.Simulate(predicted);

            StandChangeComparer<K> comparer = new StandChangeComparer<K>();
            comparer.Compare(observed0, observed1, predicted);
            return comparer;

        }

        /// <summary>
        /// Each raiser does nothing when eventsOn is false or no handler is subscribed; subclasses
        /// can override them to act before or instead of raising.
        /// </summary>
        protected virtual void OnPreparing(StandT stand)
        {
            if (this.eventsOn) this.Preparing?.Invoke(this, new SimulationEventArgs(stand));
        }
        protected virtual void OnSimulationStarted(StandT stand)
        {
            if(this.eventsOn) this.SimulationStarted?.Invoke(this, new SimulationEventArgs(stand));
        }
        protected virtual void OnCycleStarted(StandT stand)
        {
            if(this.eventsOn) this.CycleStarted?.Invoke(this, new SimulationEventArgs(stand));
        }
        protected virtual void OnHarvesting(StandT stand)
        {
            if(this.eventsOn) this.Harvesting?.Invoke(this, new HarvestingEventArgs(stand));
        }
        protected virtual void OnAmending(StandT stand)
        {
            if(this.eventsOn) this.Amending?.Invoke(this, new SimulationEventArgs(stand));
        }
        protected virtual void OnCycleEnded(StandT stand)
        {
            if(this.eventsOn) this.CycleEnded?.Invoke(this, new SimulationEventArgs(stand));
        }
        protected virtual void OnSimulationCompleted(StandT stand)
        {
            if(this.eventsOn) this.SimulationEnded?.Invoke(this, new SimulationEventArgs(stand));
        }

        /// <summary>
        /// The explicit ITestable member forwards to the virtual Test so subclasses can replace the
        /// test.
        /// </summary>
        void ITestable.Test(int seed)
        {
            this.Test(seed);
        }

        /// <summary>
        /// Round-trips a random stand through stand and tree tables in a randomly chosen unit
        /// system, loads it back and simulates it; the same seed repeats the same random choices.
        /// </summary>
        protected virtual void Test(int seed)
        {
            Random rand = new Random(seed);

            UnitSystems us = rand.NextDouble() > 0.5 ? UnitSystems.English : UnitSystems.Metric;

            StandT s = this.NewRandomStand(rand, seed.ToString());
            DataRow sr = s.ToStandTable(us).Rows[0];
            DataTable tr = s.ToTreeTable(us);

            // Next(0, 100) yields 0 to 99 years, while YPC keeps its current value.
            this.Years = rand.Next(0, 100);

            StandT s2 = this.Load(sr, tr, us);

            this.Simulate(s2);
        }

        private StandT NewRandomStand(Random rand, string standID)
        {
            StandT s = new StandT();
            s.SurveyID = standID;

            s.Initialize(this.Scenario, this.Model);

            int maxID = rand.Next(1, 5000);

            int treeCount = rand.Next(1, 1000);
            // Integer division: with maxID 3000 and treeCount 400, maxStems is (7 + 1) * 2 = 16.
            int maxStems = ((maxID / treeCount) + 1) * 2;

            // Counts of 100, 200 and so on up to 900 return a stand with no trees.
            if (treeCount % 100 == 0)
            {
                //This will result in a num stand tables only sim.
                return s;
            }

            for (int i = 0; i < treeCount; i++)
            {
                // Recruits with 0.000001 stems or fewer are dropped, and kept trees take the loop
                // index as ID, so IDs are unique but can have gaps.
                TreeT t = s.NewRandomRecruit(maxStems, rand.Next(50), rand);
                if (t.Stems > 0.000001)
                {
                    t.ID = i;
                    s.trees.Add(t);
                }
            }


            return s;
        }

        /// <summary>
        /// Returns the closed generic types so callers holding only ISimulation can tell which
        /// stand and tree classes this simulation uses.
        /// </summary>
        System.Type ISimulation.GetTreeType()
        {
            return typeof(TreeT);
        }

        System.Type ISimulation.GetStandType()
        {
            return typeof(StandT);
        }

    }

}
