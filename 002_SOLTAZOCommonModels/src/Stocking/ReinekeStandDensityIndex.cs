namespace SOLTAZO.CommonModels.Stocking
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary> Reineke's Stand Density Index implementation </summary>
    public class ReinekeStandDensityIndex : StockingLine, IStandDensityIndex
    {
        internal readonly double baseQMD;

        /// <summary> Constructor with an slope and SDI checked against max and min </summary>
        /// <param name="minDBH"> minimum allowed DBH </param>
        /// <param name="maxSDI"> maximum imperial SDI allowed at maxDBH </param>
        /// <param name="baseQMD"> QMD at the max SDI ( D_max of 16 to D_t max DBH ) </param>
        /// <param name="slope">  slope of the line </param>
        public ReinekeStandDensityIndex( double minDBH, double maxSDI, double baseQMD, double slope = -1.605 )
            : base( minDBH, maxSDI, slope, FindLogIntercept( slope, baseQMD, maxSDI ) )
        {
            this.baseQMD = baseQMD;
        }

        /// <summary> Gets the BASE_QMD of this line, the QMD of MaxSDI </summary>
        public double BaseQMD
        {
            get
            {
                return baseQMD;
            }
        }

        /// <summary> Gets the stocking given the full calculation using QMD and density</summary>
        /// <param name="trees"> a set of trees to inspect </param>
        /// <param name="stage"> At the beginning, after cut or at the end</param>
        /// <returns> the stocking </returns>
        public override double GetStocking( IEnumerable<ITree> trees, CycleStage stage = CycleStage.Start )
        {
            // An empty set returns 0; First() below would otherwise throw.
            if(trees.Count() == 0) return 0;

            // Stand totals are read from the first tree's stand, so the trees passed in only
            // select the stand and are not summed themselves.
            IStand stand = trees.First().Stand;

            // For End, QMD is read at AfterCut while density keeps End. This matches
            // DifferenceFromALineStocking, so reported and enforced stocking agree.
            CycleStage s = stage == CycleStage.End ? CycleStage.AfterCut : stage;

            double qmd = stand.Calc( StandMeasure.QMD,     MinDBH, s );
            double d   = stand.Calc( StandMeasure.Density, MinDBH, stage );
            return GetStocking(qmd, d);
        }

        /// <summary> Gets the stocking given specific qaud mean DBH ( QMD)  and stems </summary>
        /// <param name="qmd"> Quad mean DBH ( (Average D2 )^(1/2) ) </param>
        /// <param name="density"> TPH</param>
        /// <returns> The stocking </returns>
        public double GetStocking(double qmd, double density)
        {
            // Zero QMD, e.g. no trees at or above MinDBH, gives zero stocking.
            if ( qmd == 0 )
                return 0;

            // Example with LogSlope -1.605: qmd 12.7 and BaseQMD 25.4 give density * 0.5^1.605 ≈
            // 0.329 * density.
            return density *  Math.Pow( qmd / BaseQMD, -LogSlope );
        }

        /// <summary> used to enforce the max SDI restriction </summary>
        /// <param name="stand">This stand</param>
        public override void Enforce(IStand stand)
        {
            KillSmallestFirst( stand );
        }

        /// <summary> Enforcement method. Overrides mortality rates to kill trees smallest first until under limit.</summary>
        /// <param name="stand">      stand to thin </param>
        private void KillSmallestFirst(IStand stand)
        {
            double difference = DifferenceFromALineStocking(stand);
            while ( difference > 0 ) {
                foreach ( ITree tree in  stand.GetTrees().Reverse() ) {
                    double treeStems = tree.StemsAtCycleEnd();
                    if ( treeStems == 0 ) continue;
                    // Trees below MinDBH are skipped because the stand measures that set the
                    // excess exclude them.
                    if ( treeStems <= difference ) {
                        if ( tree.DBH_AtCycleEnd() >= MinDBH ) {
                            difference -= treeStems;
                            tree.MortalityRate = 1;
                        }
                    }
                    else {
                        if ( difference <= 0 )
                            break;
                        if ( tree.DBH_AtCycleEnd() >= MinDBH ) {
                            // Adds the remaining excess to the stems already dying, turns the
                            // total into a rate over current Stems, and ends the pass.
                            double needMoreMortality = tree.StemsToDieThisCycle() + difference;
                            tree.MortalityRate = needMoreMortality / tree.Stems;
                            difference = 0;
                            break;
                        }
                    }
                }
                // Mortality changes QMD as well as density, so one pass can leave an excess.
                // Passes repeat until the recomputed excess is zero.
                difference = DifferenceFromALineStocking(stand);
            }
        } //KillSmallestFirst

        /// <summary> Gets the stocking of the stand beyond the A Line </summary>
        /// <param name="stand"> The stand to observe </param>
        /// <returns> The total amount of stocking over the A Line </returns>
        private double DifferenceFromALineStocking(IStand stand)
        {
            double qmd = stand.Calc( StandMeasure.QMD, MinDBH, CycleStage.AfterCut );
            double d   = stand.Calc( StandMeasure.Density, MinDBH, CycleStage.End);
            return DifferenceFromALineStocking(qmd, d);
        }

        /// <summary> Gets the stocking given QMD and Density beyond the A Line</summary>
        /// <param name="qmd"> Quad mean DBH </param>
        /// <param name="density"> site density</param>
        /// <returns> The stocking beyond the A-Line to be reduced </returns>
        private double DifferenceFromALineStocking( double qmd, double density )
        {
            // The cap is Maximum scaled by ALine, not Maximum itself.
            double returnVal = GetStocking( qmd, density ) - Maximum * ALine;
            // Excesses within 1e-5 count as zero so rounding cannot keep the thinning loop
            // running.
            if ( System.Math.Abs(returnVal) <= 1e-5 ) return 0;
            return returnVal;
       }

        /// <summary> Finds a QMD given a diameter and a density</summary>
        /// <param name="slopeLog10">  slope from the Log10 of SDI and Log10 DBH </param>
        /// <param name="interceptLog10"> Log10 Intercept of the A Line from Log10 SDI and DBH</param>
        /// <param name="density"> Site density(TPH ) </param>
        /// <returns> QMD of array of log diameter frequency </returns>
        public static double FindQMD(double slopeLog10, double interceptLog10, double density){
            // Density is clamped to at least 1 so Log10 is never negative infinity.
            if ( density < 1 )
                density = 1;
            double sdiLog10 = Math.Log10(density ) ;
            // Inverts log10(density) = slope * log10(qmd) + intercept. Example: slope -1.605,
            // intercept 5, density 1000 gives 10^1.246 ≈ 17.6.
            return Math.Pow(10, (sdiLog10 - interceptLog10) / slopeLog10);
        }

        /// <summary> Finds a density given a DBH and a density</summary>
        /// <param name="slopeLog10">  slope from the Log10 of SDI and Log10 DBH </param>
        /// <param name="interceptLog10"> Log10 Intercept of the A Line from Log10 SDI and DBH</param>
        /// <param name="qmd"> QMD </param>
        /// <returns> the density at the QMD </returns>
        public static double FindDensity(double slopeLog10, double interceptLog10, double qmd){
            // Zero QMD returns 10^intercept directly because Log10(0) is negative infinity.
            if ( qmd < 0)
                throw new ModelException( "QMD argument must be >= 0." );
            else if ( qmd == 0 )
              return Math.Pow(10, interceptLog10 );

            double dbhLog10 = Math.Log10(qmd) ;
            // Example: slope -1.605, intercept 5, qmd 10 gives 10^3.395 ≈ 2483.
            return  Math.Pow(10, slopeLog10 * dbhLog10 + interceptLog10 );
        }
    }
}
