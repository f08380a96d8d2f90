namespace SOLTAZO.CommonModels.Stocking
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary> 
    /// AdditiveStockingLine is used to carry a stocking limit 
    /// line for classes that refer to SDI and BasalArea.
    /// Maximum is a basal area density ( meters squared ), 
    /// Or an SDI.
    /// </summary>
    public abstract class AdditiveStockingLine : StockingLine, IAdditiveStocking
    {
        /// <summary> Gets the stocking contributed by a single stem of the tree. </summary>
        /// <param name="tree"> Tree to inspect </param>
        /// <returns> The stocking of one stem of the tree </returns>
        public abstract double GetStockingFactor(ITree tree);

        /// <summary> The default constructor </summary>
        /// <param name="minDBH"> The minimum DBH used to calculate the density </param>
        /// <param name="maximum"> the max basal area to start from </param>
        /// <param name="slopeLog10"> Log10 slope of the line </param>
        /// <param name="interceptLog10"> Log10 intercept of the line </param>
        public AdditiveStockingLine( double minDBH, double maximum, double slopeLog10, double interceptLog10 )
            : base( minDBH, maximum, slopeLog10, interceptLog10 ) { }

        /// <summary> Gets the stocking factor of the tree relative to the maximum </summary>
        /// <param name="tree"> Tree to inspect </param>
        /// <returns> The percent of the line the tree represents </returns>
        public double GetRelativeDensityFactor( ITree tree ) => GetStockingFactor(tree) / max;
        /// <summary> Gives the stocking as a ratio between standard stocking and A-Line stocking </summary>
        /// <param name="tree"> Tree to inspect </param>
        /// <returns> The index behind the A Line </returns>
        public double GetStockingRatio( ITree tree ) => GetStockingFactor(tree) / max * ( 1 / ALine );

        /// <summary> Gets the stocking of one stem of the tree at its end-of-cycle DBH; along the line a stem's stocking grows as DBH to the power -logSlope </summary>
        /// <param name="tree"> Tree to inspect </param>
        /// <returns> The stocking of one stem at the end of the cycle, or at the start for a tree without a DBH </returns>
        private double GetStockingFactorAtCycleEnd( ITree tree ) =>
            tree.HasDBH ? GetStockingFactor(tree) * Math.Pow( tree.DBH_AtCycleEnd() / tree.DBH, -logSlope ) : GetStockingFactor(tree);

        /// <summary> Calculates the stocking factor contributed by the trees found </summary>
        /// <param name="trees"> The trees to sum </param>
        /// <param name="stage"> When </param>
        /// <returns> the total stocking </returns>
        public override double GetStocking( IEnumerable<ITree> trees, CycleStage stage = CycleStage.Start )
        {
            double stockingSum = 0;
            switch ( stage )
            {
                case CycleStage.Start:
                    foreach ( ITree tree in trees )
                    {
                        // trees are sorted largest to smallest ( DBH )
                        if ( tree.DBH < minDBH )
                            break;
                        stockingSum += GetStockingFactor(tree) * tree.Stems;
                    }
                    break;
                case CycleStage.AfterCut:
                    foreach ( ITree tree in trees )
                    {
                        // trees are sorted largest to smallest ( DBH )
                        if ( tree.DBH < minDBH )
                            break;
                        stockingSum += GetStockingFactor(tree) * tree.StemsAfterCut(); ;
                    }
                    break;
                case CycleStage.End:
                    foreach ( ITree tree in trees )
                    {
                        // trees are sorted largest to smallest ( DBH )
                        if ( tree.DBH_AtCycleEnd() < minDBH )
                            break;
                        stockingSum += GetStockingFactorAtCycleEnd(tree) * tree.StemsAtCycleEnd(); ;
                    }
                    break;
                default:
                    throw new ModelException("Unknown cycle stage.");
            }
            return stockingSum;
        }

        /// <summary> Enforcement method. Overrides mortality rates ( using Monsi&amp;Saeki shade decline ) until under limit.  </summary>
        /// <param name="stand"> stand to thin </param>
        public override void Enforce(IStand stand) => KillByShade(stand);

        #region SupportingCode

        /// <summary> Kills trees by DBH in most cases, large to small. </summary>
        /// <param name="stand">      stand to thin </param>
        private void KillSmallestFirst( IStand stand ) {
            double difference = DifferenceFromALineStocking( stand, CycleStage.End);
            if ( difference <= 0 ) return;

            List<ITree> reverseTrees = stand.GetTrees().Reverse().ToList();
            while ( difference > 0 ) {
                foreach ( ITree tree in reverseTrees ) {
                    double treeStems = tree.StemsAtCycleEnd();
                    if ( treeStems == 0 ) continue;
                    double treeStocking = GetStockingFactorAtCycleEnd( tree ) * treeStems;
                    if ( treeStocking <= difference ) {
                        tree.MortalityRate = 1.0;
                        if ( tree.DBH_AtCycleEnd() >= MinDBH )
                            difference -= treeStocking;
                    }
                    else {
                        if ( difference <= 0 )
                            break;
                        double stemsToKill = ( tree.StemsAtCycleEnd() * difference ) / treeStocking;
                        double neededTotalStems = tree.StemsToDieThisCycle() + stemsToKill;
                        tree.MortalityRate = stand.Cycle.GetAnnualRate(neededTotalStems / tree.Stems);
                        if ( tree.DBH_AtCycleEnd() >= MinDBH ) {
                            difference = 0;
                            break;
                        }
                    }
                }
                difference = DifferenceFromALineStocking(stand, CycleStage.End);
            }
        }

        /// <summary> Processes a stand per Monsi/Saeki and Shade tolerance </summary>
        /// <param name="stand"> the stand to shade </param>
        private void KillByShade( IStand stand ) {
            double difference = DifferenceFromALineStocking( stand, CycleStage.End);

            if ( difference <= 0 ) return;

            List<TreeKillInfo> thinninTargetTrees = GetTreesToKill(stand);

            double factor = 1;
            double factorLo = 10000;
            double factorHi = 0;
            double lastDelta = double.NaN;
            int iterations = 0;
            while ( Math.Abs(lastDelta = difference - thinninTargetTrees.Where( t => t.DBH >= minDBH )
                                                                      .Sum(t => t.GetStockingToKill(factor))) > 0.01 ) {
                if ( lastDelta > 0 )
                    factorHi = factor;
                else
                    factorLo = factor;

                factor = ( factorLo - factorHi) / 2 + factorHi;
                if ( factor == factorLo || factor == factorHi ) { // we didn't go anywhere, so bail.
                    Dispatch.Warning("Self Thin",
                        WarningLevel.Significant,
                        7474,
                        "Self-thinning algorithm failed to converge exactly on the stocking line.");
                    break;
                }
                if ( iterations++ == 1000 ) {
                    Dispatch.Warning("Self Thin",
                        WarningLevel.Significant,
                        7474,
                        "Self-thinning algorithm failed to converge exactly on the stocking line.");
                    break;
                }
            }
            foreach ( TreeKillInfo treeInfo in thinninTargetTrees ) {
                double needToKill = treeInfo.ThinProb * factor;
                if ( needToKill >= 1 )
                    treeInfo.Tree.MortalityRate = 1;
                else {
                    double stemsToKill = treeInfo.Stems_AtEnd * needToKill;
                    double totalStemsToKill = treeInfo.Tree.StemsToDieThisCycle() + stemsToKill;
                    treeInfo.Tree.MortalityRate = stand.Cycle.GetAnnualRate(totalStemsToKill / treeInfo.Tree.Stems);
                }
            }
        }

        /// <summary> Gets a list of trees allowed to be thinned under RDL criteria </summary>
        /// <param name="stand"> The stand to look at </param>
        /// <returns> a list of allowed trees </returns>
        private List<TreeKillInfo> GetTreesToKill( IStand stand ) {
            List<TreeKillInfo> retVal = new List<TreeKillInfo>();

            double RDL = 0;
            double ba  = 0;
            double baA = 0;
            double bLineStocking = BLine * Maximum;
            foreach ( ITree tree in stand.GetTrees() ) {
                ba  = ba + ( baA = GetStockingFactorAtCycleEnd(tree) * tree.StemsAtCycleEnd());
                RDL = ba / Maximum;
                if ( ba > bLineStocking )
                    retVal.Add(new TreeKillInfo(tree, baA, RDL));
            } 
            return retVal;
        }

        /// <summary> Gets the stocking of the stand beyond the A Line </summary>
        /// <param name="stand"> The stand to observe </param>
        /// <param name="stage"> Which interval </param>
        /// <returns> The total amount of stocking over the A Line </returns>
        private double DifferenceFromALineStocking( IStand stand, CycleStage stage ) {
            double returnVal = GetStocking( stand.GetTrees(), stage ) - Maximum * ALine;
            if ( System.Math.Abs(returnVal) <= 1e-5 ) return 0;
            return returnVal;
        }

        /// <summary> Auto kill candidates </summary>
        private class TreeKillInfo {
            /// <summary> The actual object </summary>
            public ITree Tree;
            /// <summary> Its percent of the A Line </summary>
            public double RDL;
            /// <summary> The DBH of the Tree at cycle end </summary>
            public double DBH;
            /// <summary> Stocking factor at cycle end </summary>
            public double Stocking_AtEnd;
            /// <summary> Stems at cycle end </summary>
            public double Stems_AtEnd;
            /// <summary> The odds it will drop </summary>
            public double ThinProb;

            /// <summary> The main constructor </summary>
            /// <param name="t"> The tree </param>
            /// <param name="stockingT"> its stocking factor </param>
            /// <param name="RDL"> The RDL given the tree </param>
            public TreeKillInfo( ITree t, double stockingT, double RDL ) {
                Tree               = t;
                this.RDL           = RDL;
                Stocking_AtEnd     = stockingT;
                DBH                = t.DBH_AtCycleEnd();
                Stems_AtEnd        = Tree.StemsAtCycleEnd();
                ThinProb           = GetThinProbability(t.Species.ShadeTolerance, RDL);
            }

            /// <summary> Monsi/Saeki shade decline </summary>
            /// <param name="shadeTolerance"> between 0 and 5; 0 is completely intolerant 5 is very tolerant </param>
            /// <param name="RDL">            Reineke RDL </param>
            /// <returns> a chance of blow down </returns>
            private double GetThinProbability( double shadeTolerance, double RDL ) {
                double val = Math.Log10(RDL + 1) * 2 * ( 1 - Math.Log10(shadeTolerance) );
                if ( val < 0.0001 )
                    val = 0.0001;
                return val;
            }

            /// <summary> Gets the amount of crowding killed given the multiplier of the thin probability </summary>
            /// <param name="multiplier"> the amount of growth or decline to use </param>
            /// <returns> The amount of stocking killed </returns>
            public double GetStockingToKill( double multiplier ) {
                double chance = ThinProb * multiplier;
                if ( chance > 1 )
                    chance = 1;
                return Stocking_AtEnd * chance;
            }

            /// <summary> Gets the stems to kill </summary>
            /// <param name="factor"> The multiplier </param>
            /// <returns> the stems to kill </returns>
            public double GetStemsToKill( double factor ) {
                double chance = ThinProb * factor;
                if ( chance > 1 )
                    chance = 1;
                return Stems_AtEnd * chance;
            }
        }
        #endregion
    }
}
