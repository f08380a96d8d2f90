using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.CommonModels.Stocking
{
    /// <summary>
    /// Defines a stocking limit. This is tree limit equal to or greater than (<see cref="minDBH"/>)
    /// (a minDBH of zero means any tree greater than 0).
    /// </summary>
    public abstract class StockingLimit : IStockingLimit
    {
        /// <summary>
        /// Trees below this DBH are left out of stocking. Zero admits every tree with a positive
        /// DBH.
        /// </summary>
        internal readonly double minDBH;
        internal readonly double max;

        /// <summary>
        /// Get the amount of stocking (a number between 0 to <see cref="Maximum"/>.
        /// </summary>
        /// <param name="trees">Tree list to get stocking for.</param>
        /// <param name="stage">Cycle stage.</param>
        public abstract double GetStocking(IEnumerable<ITree> trees,
                                           CycleStage stage = CycleStage.Start);

        /// <summary>
        /// Enforces the stocking limit.
        /// </summary>
        /// <param name="stand">Stand to enforce the limit on.</param>
        public abstract void Enforce(IStand stand);

        /// <summary>
        /// Instantiates a new stocking limit.
        /// </summary>
        /// <param name="minDBH">Minimum DBH a tree must be to included in stocking calculations.
        /// </param>
        /// <param name="maximum">Maximum (absolute).</param>
        public StockingLimit(double minDBH, double maximum)
        {
            this.minDBH = minDBH;
            this.max = maximum;

            // These assignments go through the virtual setters, so a derived override of ALine,
            // BLine or CLine runs before the derived constructor body.
            this.ALine = 0.8;
            this.BLine = 0.65;
            this.CLine = 0.35;
        }

        #region Properties.

        /// <summary>
        /// Gets the minimum DBH.
        /// </summary>
        /// <value>The minimum DBH</value>
        public double MinDBH
        {
            get { return minDBH; }
        }

        /// <summary>
        /// Gets the maximum stocking possible.
        /// </summary>
        /// <value>The maximum</value>
        public double Maximum
        {
            get { return max; }
        }

        /// <summary>
        /// Gets or sets A.
        /// </summary>
        /// <value>The a.</value>
        public virtual double ALine { get; set; }

        /// <summary>
        /// Gets or sets B.
        /// </summary>
        /// <value>The b.</value>
        public virtual double BLine { get; set; }

        /// <summary>
        /// Gets or sets c.
        /// </summary>
        /// <value>The c.</value>
        public virtual double CLine { get; set; }

        #endregion Properties.

        /// <summary>
        /// Gets the amount of relative stocking, i.e., between 0 and 1.0.
        /// </summary>
        /// <param name="trees">Trees to get stocking for.</param>
        /// <param name="stage">Cycle stage.</param>
        /// <returns>A non-negative number. A stocking at or above 1.0 is indicative of overstocking.</returns>
        public double GetRelativeDensity(IEnumerable<ITree> trees,
                                         CycleStage stage = CycleStage.Start)
        {
            // Maximum is the absolute stocking at full density. A maximum of zero gives an
            // infinite or NaN ratio.
            return GetStocking(trees, stage) / max;
        }

        /// <summary>
        /// Gets the amount of relative stocking, i.e., between 0 and 1.0.
        /// </summary>
        /// <param name="trees">Trees.</param>
        /// <param name="stage">Cycle stage.</param>
        /// <returns>Stocking</returns>
        public double GetStockingRatio(IEnumerable<ITree> trees,
                                       CycleStage stage = CycleStage.Start)
        {
            // Rescales relative density so that the A line reads 1.0. For example, with ALine 0.8,
            // a relative density of 0.6 gives 0.75.
            return GetRelativeDensity(trees, stage) * (1 / ALine);
        }

        /// <summary>
        /// Searches by bisection for one multiplier on every tree's starting mortality rate that
        /// brings func to within 0.001 of target. It overwrites MortalityRate on the trees and
        /// returns false if the bracket collapses first. In that case the trees keep the last rates
        /// tried. The bracket updates assume func rises as mortality rises.
        /// </summary>
        internal static bool AdjustMortality(IEnumerable<ITree> trees, double target,
                                      Func<IEnumerable<ITree>, double> func)
        {
            List<ITree> local_trees = trees.ToList();
            double precision = 0.0000001;
            // NaN rates count as zero. The 1e-7 offset lets a zero rate still scale with the
            // multiplier. adjustment[i] pairs with local_trees[i] only if enumerating trees twice
            // yields the same order.
            double[] adjustment = ((trees.Select(t => double.IsNaN(t.MortalityRate) ? 0.0
                                                             : t.MortalityRate).ToArray())
                                   .Select(x => x + precision)).ToArray();
            // If the starting rates already meet the target, the loop never runs and no rate is
            // changed.
            double result = func(trees);
            double guess = 1.0;
            // The multiplier is searched between 0 and 1e7. When the first error is positive, the
            // next guess is about 5e6. The Math.Min cap then holds every rate at 1.0.
            double upper = 1 / precision;
            double lower = 0.0;
            double error = double.NaN;
            // A positive error means the result is below target.
            while ((error = GetDelta(result, target)) != 0)
            {
                //We need to adjust the guess. Too high is negative so halve from the top
                // Too low is positive so adjust it using bisection method algorithim
                if (error > 0)
                {
                    lower = guess;
                }
                else
                {
                    upper = guess;
                }
                guess = ((upper - lower) / 2) + lower;

                //Check the change in targetMort versus the precision,
                //if its too small then I'm afraid we'll be stuck in an infinte loop
                if (Math.Abs(upper - lower) < precision)
                {
                    return false;
                }

                //set the new mortality rates
                for (int i = 0; i < local_trees.Count; i++)
                {
                    // Capped at 1.0 because the MortalityRate setter throws above 1.
                    local_trees[i].MortalityRate = Math.Min(adjustment[i] * guess, 1.0);
                }
                result = func(local_trees);
            }
            return true;
        }

        /// <summary>
        /// Gets a difference, i.e., <paramref name="goal"/> - <paramref name="value"/>.<para>Note:
        /// this function may return zero if the absolute value is <![CDATA[<]]>=
        /// <paramref name="precision"/>.</para>
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="goal">The goal.</param>
        /// <param name="precision">The precision. An absolute value limit for a difference between two
        /// quantities of interest. For example, in the U.S.A., most real estate brokers use a 0.125%
        /// precision constraint on the difference between the actual sale price and the asking/listing
        /// price.</param>
        /// <returns>
        /// A double.
        /// </returns>
        private static double GetDelta(double value, double goal, double precision = 0.001)
        {
            // For example, goal 0.5 and value 0.4995 give 0.0005, which returns 0 and counts as a
            // match.
            double result = goal - value;
            if (Math.Abs(result) > precision)
            {
                return result;
            }
            return 0.0;
        }
    }
}
