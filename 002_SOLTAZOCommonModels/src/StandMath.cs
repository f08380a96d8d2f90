/*
 * Computes stand-level summaries from a collection of trees at one of three cycle stages: start,
 * after cut, or end of cycle. Four methods rank the trees by diameter or height, walk them largest
 * first, and take a stems-weighted mean of diameter or height over the first sample stems,
 * clipping the last tree's stems so the total is exactly the sample. The fifth builds a basal-area
 * distribution over 25 diameter classes and turns it into a Gini index scaled to 0–1. In every
 * method the stage decides which per-tree accessors supply stems, diameter and height: Start and
 * AfterCut use current diameter and height, and End uses the end-of-cycle values. The methods
 * share no state, and an unknown stage raises ModelException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// StandMath offers a variety of static stand-level calculations.
    /// </summary>
    public static class StandMath
    {

        #region Fvs DIAMEAN
        /// <summary>
        /// Calculates the stand mean diameter of the thickest trees, where
        /// sample represents the sample stems-per-unit area and measured in diameter classes.
        /// </summary>
        public static double MeanDiameterOfThickest(IEnumerable<ITree> trees, CycleStage stage, int sample = 50)
        {
            // stems is the share counted for the current tree, count the running total toward
            // sample, and result the running sum of stems times diameter; the mean is result /
            // count.
            double stems = 0;
            double count = 0;
            double result = 0;

            switch (stage)
            {
                case CycleStage.Start:
                    // PLINQ OrderByDescending yields an ordered sequence, so foreach visits trees
                    // from the largest DBH down and the break below can end enumeration early.
                    foreach (var item in trees.AsParallel().OrderByDescending(t => t.DBH))
                    {
                        // The first tree lacking a DBH ends the walk, so it and every tree after
                        // it in the ordering are left out of the mean.
                        if (!item.HasDBH) break;

                        stems = item.Stems;
                        // Clip the tree that crosses the sample. With sample 50: a DBH 20 tree
                        // with 30 stems gives count 30 and result 600; a DBH 16 tree with 40 stems
                        // would reach 70, so only 20 are taken, count becomes 50 and result 920,
                        // for a mean of 18.4.
                        if ((count + stems) > sample)
                        {
                            stems = (sample - count);
                        }
                        count += stems;
                        result += (stems * item.DBH);
                        // Once the sample is filled the remaining trees are not read. With sample
                        // 0 the first tree is clipped to 0 stems and this break fires at once.
                        if (count == sample)
                            break;
                    }
                    break;
                // After a cut the ranking and the diameters stay current; only the stem count
                // comes from StemsAfterCut.
                case CycleStage.AfterCut:
                    foreach (var item in trees.AsParallel().OrderByDescending(t => t.DBH))
                    {
                        if (!item.HasDBH) break;

                        stems = item.StemsAfterCut();
                        if ((count + stems) > sample)
                        {
                            stems = (sample - count);
                        }
                        count += stems;
                        result += (stems * item.DBH);
                        if (count == sample)
                            break;
                    }
                    break;
                case CycleStage.End:
                    // End of cycle ranks and weights by end-of-cycle diameter and stems, so the
                    // trees selected can differ from those chosen at Start.
                    foreach (var item in trees.AsParallel().OrderByDescending(t => t.DBH_AtCycleEnd()))
                    {
                        if (!item.HasDBH) break;

                        stems = item.StemsAtCycleEnd();
                        if ((count + stems) > sample)
                        {
                            stems = (sample - count);
                        }
                        count += stems;
                        result += (stems * item.DBH_AtCycleEnd());
                        if (count == sample)
                            break;
                    }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }

            // Returns 0 instead of dividing when nothing was counted: an empty collection, a first
            // tree without DBH, zero stems, or sample 0. If the stand holds fewer than sample
            // stems, the mean is over all that were counted.
            return (count > 0) ? (result / count) : 0;
        }

        /// <summary>
        /// Calculates the stand mean diameter of the tallest trees, where
        /// sample represents the sample stems-per-unit area and measured in diameter classes.
        /// </summary>
        public static double MeanDiameterOfTallest(IEnumerable<ITree> trees, CycleStage stage, int sample = 50)
        {
            double stems = 0;
            double count = 0;
            double result = 0;

            switch (stage)
            {
                case CycleStage.Start:
                    // Trees are ranked by height with DBH breaking ties, but the value averaged is
                    // DBH, giving the diameter of the tallest stems.
                    foreach (var item in trees.AsParallel().OrderByDescending(t => t.Height).ThenByDescending(t => t.DBH))
                    {
                        // The walk stops at the first tree without a DBH even though the order is
                        // by height, so any shorter trees after it are not counted.
                        if (!item.HasDBH) break;

                        stems = item.Stems;
                        if ((count + stems) > sample)
                        {
                            stems = (sample - count);
                        }
                        count += stems;
                        result += (stems * item.DBH);
                        if (count == sample)
                            break;
                    }
                    break;
                case CycleStage.AfterCut:
                    foreach (var item in trees.AsParallel().OrderByDescending(t => t.Height).ThenByDescending(t => t.DBH))
                    {
                        if (!item.HasDBH) break;

                        stems = item.StemsAfterCut();
                        if ((count + stems) > sample)
                        {
                            stems = (sample - count);
                        }
                        count += stems;
                        result += (stems * item.DBH);
                        if (count == sample)
                            break;
                    }
                    break;
                case CycleStage.End:
                    // Both the height ranking and the DBH tie-break use end-of-cycle values, as
                    // does the averaged diameter.
                    foreach (var item in trees.AsParallel().OrderByDescending(t => t.HeightAtCycleEnd()).ThenByDescending(t => t.DBH_AtCycleEnd()))
                    {
                        if (!item.HasDBH) break;

                        stems = item.StemsAtCycleEnd();
                        if ((count + stems) > sample)
                        {
                            stems = (sample - count);
                        }
                        count += stems;
                        result += (stems * item.DBH_AtCycleEnd());
                        if (count == sample)
                            break;
                    }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }

            return (count > 0) ? (result / count) : 0;
        }

        /// <summary>
        /// Calculates the stand mean height of the tallest trees, where
        /// sample represents the sample stems-per-unit area and measured in diameter classes.
        /// </summary>
        public static double MeanHeightOfTallest(IEnumerable<ITree> trees, CycleStage stage, int sample = 50)
        {
            double stems = 0;
            double count = 0;
            double result = 0;

            switch (stage)
            {
                case CycleStage.Start:
                    // The same clipped, stems-weighted selection as MeanDiameterOfThickest, but
                    // ranked and averaged by height.
                    foreach (var item in trees.AsParallel().OrderByDescending(t => t.Height))
                    {
                        // HasHeight ends the walk here because height is both the ranking key and
                        // the averaged value.
                        if (!item.HasHeight) break;

                        stems = item.Stems;
                        if ((count + stems) > sample)
                        {
                            stems = (sample - count);
                        }
                        count += stems;
                        result += (stems * item.Height);
                        if (count == sample)
                            break;
                    }
                    break;
                case CycleStage.AfterCut:
                    foreach (var item in trees.AsParallel().OrderByDescending(t => t.Height))
                    {
                        if (!item.HasHeight) break;

                        stems = item.StemsAfterCut();
                        if ((count + stems) > sample)
                        {
                            stems = (sample - count);
                        }
                        count += stems;
                        result += (stems * item.Height);
                        if (count == sample)
                            break;
                    }
                    break;
                case CycleStage.End:
                    foreach (var item in trees.AsParallel().OrderByDescending(t => t.HeightAtCycleEnd()))
                    {
                        if (!item.HasHeight) break;

                        stems = item.StemsAtCycleEnd();
                        if ((count + stems) > sample)
                        {
                            stems = (sample - count);
                        }
                        count += stems;
                        result += (stems * item.HeightAtCycleEnd());
                        if (count == sample)
                            break;
                    }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }

            return (count > 0) ? (result / count) : 0;
        }

        /// <summary>
        /// Calculates the stand mean height of the most dominant stems, where
        /// sample represents the sample stems-per-unit area and measured in diameter classes.
        /// </summary>
        public static double MeanHeightOfThickest(IEnumerable<ITree> trees, CycleStage stage, int sample = 50)
        {
            double stems = 0;
            double count = 0;
            double result = 0;

            switch (stage)
            {
                case CycleStage.Start:
                    // Ranks by DBH with height breaking ties, and averages height.
                    foreach (var item in trees.AsParallel().OrderByDescending(t => t.DBH).ThenByDescending(t => t.Height))
                    {
                        // Unlike the other three methods, a tree without height is skipped rather
                        // than ending the walk: the order is by diameter, so such a tree can sit
                        // anywhere in it. The sample is then filled from the following trees that
                        // have a height.
                        if (!item.HasHeight) continue;

                        stems = item.Stems;
                        if ((count + stems) > sample)
                        {
                            stems = (sample - count);
                        }
                        count += stems;
                        result += (stems * item.Height);
                        if (count == sample)
                            break;
                    }
                    break;
                case CycleStage.AfterCut:
                    foreach (var item in trees.AsParallel().OrderByDescending(t => t.DBH).ThenByDescending(t => t.Height))
                    {
                        if (!item.HasHeight) continue;

                        stems = item.StemsAfterCut();
                        if ((count + stems) > sample)
                        {
                            stems = (sample - count);
                        }
                        count += stems;
                        result += (stems * item.Height);
                        if (count == sample)
                            break;
                    }
                    break;
                case CycleStage.End:
                    foreach (var item in trees.AsParallel().OrderByDescending(t => t.DBH_AtCycleEnd()).ThenByDescending(t => t.HeightAtCycleEnd()))
                    {
                        if (!item.HasHeight) continue;

                        stems = item.StemsAtCycleEnd();
                        if ((count + stems) > sample)
                        {
                            stems = (sample - count);
                        }
                        count += stems;
                        result += (stems * item.HeightAtCycleEnd());
                        if (count == sample)
                            break;
                    }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }

            return (count > 0) ? (result / count) : 0;
        }
        #endregion

        #region Fvs GINI

        /// <summary>
        /// Calculates the adjusted GINI index for a cycle stage.  Result has been adjusted to 
        /// a maximum value consistent with SDIMAX, hence the final normalizing step.
        /// </summary>
        public static double GiniIndex(IEnumerable<ITree> trees, CycleStage stage)
        {
            // N serves as the rank counter, R as the rank-weighted sum and TB as the total basal
            // area over all classes.
            double N = 0;
            double TB = 0;
            double R = 0;
            // There are 25 diameter classes, each 2 units wide; the last one is open-ended.
            var distribution = new double[25];
            int DbhClass = 0;

            switch (stage)
            {
                case CycleStage.Start:
                    foreach(var item in trees)
                    {
                        // The class index is DBH halved and truncated, capped at 24: DBH 7.9 goes
                        // to class 3, and DBH 60 goes to class 24 along with every larger tree.
                        DbhClass = Math.Min(24, (int)(item.DBH / 2.0));
                        // Each class accumulates basal area times stems, so classes are weighted
                        // by their share of stand basal area rather than by tree count.
                        distribution[DbhClass] += (item.BA * item.Stems);
                    }
                    break;
                case CycleStage.AfterCut:
                    foreach (var item in trees)
                    {
                        DbhClass = Math.Min(24, (int)(item.DBH / 2.0));
                        distribution[DbhClass] += (item.BA * item.StemsAfterCut());
                    }
                    break;
                case CycleStage.End:
                    foreach (var item in trees)
                    {
                        DbhClass = Math.Min(24, (int)(item.DBH_AtCycleEnd() / 2.0));
                        // At End both the class and the basal area come from end-of-cycle values.
                        distribution[DbhClass] += (item.BA_AtCycleEnd() * item.StemsAtCycleEnd());
                    }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }

            // All 25 classes are sorted ascending by basal area, empty ones included, so N ends at
            // 25 whatever the number of trees.
            foreach (var x in from x in distribution orderby x select x)
            {
                // N is incremented before the multiply, so ranks run from 1 to 25 and the largest
                // class gets weight 25.
                R += ((N += 1) * x);
                TB += x;
            }

            double G = double.NaN;
            if (N > 0)
            {
                // G = 2R/(N·TB) − (N+1)/N. With equal basal area in every class, R = 13·TB and G =
                // 0. With all basal area in one class, R = 25·TB and G = 2 − 26/25 = 0.96, the
                // upper bound (N−1)/N. If TB is 0, as for an empty stand, 0/0 makes G NaN.
                G = (2.0 * R) / (N * TB) - ((N + 1.0) / N);    // values range 0 - 0.96
            }
            // Dividing by 0.96 maps the one-class maximum to exactly 1; a NaN G stays NaN.
            return G / 0.96; // normalize to 0 - 1
        }
        #endregion


    }
}
