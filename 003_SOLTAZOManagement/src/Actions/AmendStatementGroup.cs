using SOLTAZO.CommonModels;
using SOLTAZO.Management.Command;
using SOLTAZO.Management.SpeciesControl;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.Management.Actions
{
    /// <summary>
    ///     Class that represents an amend statement group.
    /// </summary>
    internal sealed class AmendStatementGroup : StatementGroup<AmendStatementGroup.CommandKeys, AmendStatement>
    {
        #region CommandKeys
        /// <summary>
        /// Enumerates on the valid keys at the current statement level for an amend statement.
        /// </summary>
        public enum CommandKeys { BLEND, HT, DBHI, HTI, HTK, MR }
        #endregion CommandKeys

        #region Fields and variables
        /// <summary>
        /// variable for tracking the last cycle for which the amender was called against an attached stand.
        /// </summary>
        private Cycle lastCycle;

        #endregion Fields and variables
        #region Constructors
        /// <summary>
        ///     AmendStatementGroup constructor.
        /// </summary>
        /// <param name="cmd">
        ///    The amendStatementGroup command line.
        /// </param>
        /// <param name="parent">
        ///    Reference to the parent activity.
        /// </param>
        public AmendStatementGroup(CmdLine cmd, Activity parent) : base(cmd, parent) { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Integers, denoting project cycles at which the amend statement is 
        /// applicable. From the 'AMEND' command, synonymouse with 'DO.'
        /// </summary>
        public int[] Periods { get; private set; }

        /// <summary>
        /// A collection of double, denoting weights for the parameterized amend
        /// function at each of the project periods where the amend statement is applicable.
        /// </summary>
        public double[] BlendRatios { get; private set; }

        /// <summary>
        /// The current (for the action in which this statement is making an applied impact)
        /// blend ratio.
        /// </summary>
        public double BlendRatio { get; set; }

        /// <summary>
        /// The class tracks the number of times the eligible and applicable 
        /// function is called. This property holds that count value.
        /// </summary>
        internal int Calls { get; set; }

        /// <summary>
        /// The internal collection of height amendments.
        /// </summary>
        private List<AmendmentHT> HTRules { get; set; }

        /// <summary>
        /// The internal collection of real-diameter-increment amendments.
        /// </summary>
        private List<AmendmentDBHI> DBHIRules { get; set; }

        /// <summary>
        /// The internal collection of height-ground increment amendments.
        /// </summary>
        private List<AmendmentHTI> HTIRules { get; set; }
        
        /// <summary>
        /// The internal collection of HTK amendments.
        /// </summary>
        private List<AmendmentHTK> HTKRules { get; set; }

        /// <summary>
        /// The internal collection of mortality rate amendments.
        /// </summary>
        private List<AmendmentMR> MRRules { get; set; }

        /// <summary>
        /// Returns true if the statement group has a height-age amendment; otherwise, false.
        /// </summary>
        public bool HasHeightAmendment { get { return HTRules != null && HTRules.Count > 0; } }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Overloads the method for secondary initialization of the class.
        /// </summary>
        /// <param name="omitCmds">
        ///     Defunct variable that, at one time, could be used to omit other commands
        ///     at the same level as this amend statement.
        /// </param>
        protected override void Initialize(params string[] omitCmds)
        {
            HTRules = new List<AmendmentHT>();
            DBHIRules = new List<AmendmentDBHI>();
            HTIRules = new List<AmendmentHTI>();
            HTKRules = new List<AmendmentHTK>();
            MRRules = new List<AmendmentMR>();

            if (Cmd.HasArguments)
            {
                Periods = Cmd.CastArgumentsToInt<int>();
            }
            else
            {
                // With no periods given, the group has a single period, 0, and a single ratio.
                Periods = new int[] { 0 };
            }
            // Ratios default to full weight until a BLEND statement lowers them. Periods must be
            // set first, because SetBlendRatios reads it and indexes by it.
            BlendRatios = new double[Periods.Length];
            for (int i = 0; i < BlendRatios.Length; i++)
            {
                BlendRatios[i] = 1.0;
            }
            string blend = CommandKeys.BLEND.ToString();
            if (Cmd.HasChildCmds)
            {
                foreach (CmdLine child in Cmd.ChildCmds)
                {
                    if (child.KeyEquals(blend))
                    {
                        SetBlendRatios(child);
                    }
                }
            }
            base.Initialize(blend);
        }

        /// <summary>
        /// Invoked by the group initializer when internal child statements are encountered prior to
        /// processing of the child statements themselves.
        /// </summary>
        /// <param name="key">
        ///     The child statement key.
        /// </param>
        /// <param name="cmd">
        ///     The child command, itself.
        /// </param>
        /// <param name="userUnits">
        ///     A representation of the user units.
        /// </param>
        protected override AmendStatement InitializeStatement(CommandKeys key, CmdLine cmd, UnitSystems userUnits)
        {
            TreeSpeciesList species = Prescription.Manager.Simulation.Model.Species;
            switch (key)
            {
                case CommandKeys.HT:
                    AmendmentHT heightAmendment = new AmendmentHT(this, cmd, userUnits, species);
                    // Each list keeps statement order, which decides which rule wins when several
                    // are in bounds.
                    HTRules.Add(heightAmendment);
                    return heightAmendment;
                case CommandKeys.DBHI:
                    AmendmentDBHI dbhiAmendment = new AmendmentDBHI(this, cmd, userUnits, species);
                    DBHIRules.Add(dbhiAmendment);
                    return dbhiAmendment;
                case CommandKeys.HTI:
                    AmendmentHTI htiAmendment = new AmendmentHTI(this, cmd, userUnits, species);
                    HTIRules.Add(htiAmendment);
                    return htiAmendment;
                case CommandKeys.HTK:
                    AmendmentHTK topKillAmendment = new AmendmentHTK(this, cmd, userUnits, species);
                    HTKRules.Add(topKillAmendment);
                    return topKillAmendment;
                case CommandKeys.MR: // mortality rates
                    AmendmentMR mortRates = new AmendmentMR(this, cmd, userUnits, species);
                    MRRules.Add(mortRates);
                    return mortRates;
                default:
                    // Keys without a rule kind yield no statement.
                    return null;
            }
        }
        /// <summary>
        /// Sets the collection of blend ratios based on parameters provided as command line arguments.
        /// </summary>
        /// <param name="cmd"></param>
        private void SetBlendRatios(CmdLine cmd)
        {
            int start = cmd.ValidateArgument(0, ArgType.Int, false).Value;
            // End defaults to the last listed period, which is the largest only when periods are
            // listed in ascending order.
            int end = Periods.Last();
            Argument e = cmd.ValidateArgument(1, true, ArgType.Int, false);
            if(e != null) { end = e.Value; }
            cmd.ThrowIfArgsCountGT(2);
            if (start < 0) { throw new CmdException("BLEND Start cycle argument '{0}' must be >= zero.", cmd, start); }
            if (start > end) { throw new CmdException("BLEND cycle arguments: Start '{0}' > End '{1}'", cmd, start, end); }
            // Every entry is rewritten, so with several BLEND statements the last one wins.
            for (int i = 0; i < Periods.Length; i++)
            {
                // When start equals end, periods up to it get 1 and later ones get 0. The ramp
                // branch is never reached then, so there is no division by zero.
                if (Periods[i] <= start)
                {
                    BlendRatios[i] = 1.0;
                }
                else if (Periods[i] >= end)
                {
                    BlendRatios[i] = 0.0;
                }
                else
                {
                    // Linear ramp from 1 at start to 0 at end. For example, Periods {0,2,4,6} with
                    // BLEND 1 5 give 1.0, 0.75, 0.25 and 0.0.
                    BlendRatios[i] = 1 + (0.0 - 1) *((Periods[i] - (double)start)/(end - (double)start));
                }
                                
            }
        }

        /// <summary>
        /// Informs amend methods that a new cycle has commenced. Called at the start of each project cycle.
        /// </summary>
        /// <param name="currentCycle"></param>
        private void UpdateTimeDependentProperties(Cycle currentCycle)
        {
            // Cycles are compared by reference, so calling both public entry points with the same
            // cycle advances the count once. A different Cycle instance counts as a new cycle.
            if (ReferenceEquals(lastCycle, currentCycle))
            {
                return;
            }
            // At cycle 0 the count resets and lastCycle is not recorded, so repeated calls at
            // cycle 0 keep selecting the first ratio.
            if (currentCycle == 0)
            {
                Calls = 0;
            }
            else
            {
                lastCycle = currentCycle;
                // Calls counts distinct cycles seen since the last reset, not period numbers. A
                // group first called after cycle 0 starts at the second ratio.
                Calls += 1;
            }
            // Once the calls run past the listed ratios, the last ratio holds for every later
            // cycle.
            if (Calls >= BlendRatios.Length)
            {
                BlendRatio = BlendRatios.Last();
            }
            else
            {
                BlendRatio = BlendRatios[Calls];
            }
        }

        /// <summary>
        /// Invoked prior to the start of a project cycle.
        /// if the statment group has a height amendment,
        /// this method injects the model such that height 
        /// predictions are amended (adjusted) to account for
        /// a change in site fertility (due to fertilization).
        /// </summary>
        /// <param name="stand">
        ///    Represents the stand to which the statement group
        ///    is attached.
        /// </param>
        public void TryAssignHeightModel_AmendHeightPrediction(IStand stand)
        {            
            // The cycle count and blend ratio are updated before deciding whether to install the
            // hook.
            UpdateTimeDependentProperties(stand.Cycle);
            // The hook is installed only while height rules exist and the current ratio is
            // positive.
            if(HTRules != null && HTRules.Count > 0 && BlendRatio > 0.0)
            {
                stand.Model.HeightModel.AmendHeightPrediction = new Func<ITree, double, double>(AmendHeightPrediction);
            }
        }

        /// <summary>
        /// Amends the predicted height on/before the age prediction is to be made.
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="prediction"></param>
        /// <returns></returns>
        private double AmendHeightPrediction(ITree tree, double prediction)
        {
            // Rules are tried in statement order, and only the first in-bounds rule applies. A
            // tree that matches none keeps the unamended prediction.
            foreach (AmendmentHT amend in HTRules)
            {
                if (amend.InBounds(tree))
                {
                    return amend.AmendHeightPrediction(tree, prediction);
                }
            }
            return prediction;
        }

        /// <summary>
        /// Amends the growth attributes through pre-cut (through adjustments to potential) 
        /// and post-cut (adjusting actual) operations.
        /// </summary>
        /// <param name="stand"></param>
        public void Amend(IStand stand)
        {
            UpdateTimeDependentProperties(stand.Cycle);

            // A zero or negative ratio skips every amendment for the whole stand in this cycle.
            if (BlendRatio <= 0.0)
            {
                return;
            }
            foreach (ITree t in stand.GetTrees())
            {                
                // For each tree, at most one rule of each kind applies: the first in-bounds one in
                // statement order. The kinds run in the order DBHI, HTI, MR, HTK.
                foreach (AmendmentDBHI amend in DBHIRules)
                {
                    if (amend.InBounds(t))
                    {                        
                        amend.Apply(t);
                        break;
                    }
                }

                foreach(AmendmentHTI amend in HTIRules)
                {
                    if (amend.InBounds(t))
                    {
                        amend.Apply(t);
                        break;
                    }
                }

                foreach(AmendmentMR amend in MRRules)
                {
                    if (amend.InBounds(t))
                    {
                        amend.Apply(t);
                        break;
                    }
                }
                foreach (AmendmentHTK amend in HTKRules)
                {
                    if (amend.InBounds(t))
                    {
                        amend.Apply(t);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Resets the calls on the statements amender function.
        /// </summary>
        internal void Reset()
        {
            // Only the count is reset. lastCycle and BlendRatio are kept, so a following call with
            // that same cycle still does nothing.
            Calls = 0;
        }

        /// <summary>
        /// Fraction remaining after first-order decay with the given half-life.
        /// </summary>
        private static double GetFirstOrderDecay (double halfLife, double time)
        {
            // The result equals 0.5^(time/halfLife). A half-life of 10 gives 0.5 at time 10 and
            // 0.25 at time 20.
            double k = (System.Math.Log(0.5) / halfLife);
            return System.Math.Exp(time * k);
        }

        #endregion Methods
    }
}
