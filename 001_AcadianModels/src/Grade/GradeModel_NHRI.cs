/*
 * Assigns and advances stem-quality grades 1 to 3 for trees that are neither gymnosperms nor
 * flagged IsNonCommHW and whose shade tolerance exceeds 2.5. Ungraded records are split into three
 * grade fractions by diameter. In the current cycle, grade 2 and grade 3 records move toward
 * better grades, either by a random draw per record or by splitting off exact fractions. Which of
 * those two paths runs depends on whether the number of qualifying records reaches randomLimit.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Grade;
using System;
using System.Linq;

namespace SOLTAZO.AcadianModels.Grade
{
    internal sealed class GradeModel_NHRI : GradeModel
    {
        public GradeModel_NHRI() : base("NHRI") { }

        /// <summary>
        /// Casts to AcadianStand, so passing any other IStand type throws InvalidCastException.
        /// </summary>
        protected override void Update(IStand stand, int randomLimit)
        {
            Update((AcadianStand)stand, randomLimit);
        }

        private static void Update(AcadianStand stand, int randomLimit)
        {
            // ToArray fixes the set before the loop, so records produced by Split below are not
            // visited again in this pass.
            var list = stand.Trees.Where(t => !t.Species.IsGymnosperm && !t.Species.IsNonCommHW && (t.Species.ShadeTolerance > 2.5)).ToArray();

            if (list.Length == 0)
            {   // if there are none forget it.
                return;
            }

            // At or above randomLimit qualifying records, grade changes use random draws on whole
            // records rather than exact fractional splits.
            bool limitCutGrade = list.Length >= randomLimit;
            var rand = stand.Model.Random;
            var p = new double[3];

            foreach (var tree in list)
            {
                if (tree.Grade == 0)
                {
                    // DBH is clamped to 5–70 so the quadratics are only evaluated over that range.
                    // For example, DBH 20 gives p[0] ≈ 0.1422, p[2] ≈ 0.6960 and p[1] ≈ 0.1618.
                    var dbh = Math.Min(Math.Max(tree.DBH, 5.0), 70.0);
                    p[0] = 6.53e-05 * dbh * dbh - 0.0018006 * dbh + 0.1521678;
                    p[2] = 3.08525e-05 * dbh * dbh - 0.0048063862 * dbh + 0.7798280549;
                    // p[1] takes the remainder so that the three proportions sum to 1.
                    p[1] = 1 - p[0] - p[2];

                    var trs = tree.Split(p);

                    trs[0].Grade = 1;
                    trs[1].Grade = 2;
                    trs[2].Grade = 3;
                }
                else if (stand.Cycle.Stage == CycleStage.Current && tree.Grade > 1)
                {   // only reset grades for simulated trees
                    if (tree.Grade == 2)
                    {   // all of class 2 either stay class 2 or become class 1 over one cycle
                        if (limitCutGrade)
                        {
                            if (stand.Cycle.GetPeriodicRate(0.005) >= rand.NextDouble())
                            {
                                tree.Grade = 1;
                            }
                        }
                        else
                        {   // give exact amount
                            var cs = stand.Cycle.GetPeriodicRate(0.005);
                            var trs = tree.Split(new[] { (1 - cs), cs });
                            trs[1].Grade = 1;
                        }
                    }
                    else
                    {   // from class 3 to 2 or 1
                        if (limitCutGrade)
                        {
                            // 0.0075 is the sum of the 0.005 and 0.0025 rates used in the exact
                            // branch, and the 2/3 and 1/3 shares keep that same ratio.
                            if (stand.Cycle.GetPeriodicRate(0.0075) >= rand.NextDouble())
                            {   // split between class 2 and class 1
                                var trs = tree.Split(
                                    new[] {
                                        2.0 / 3.0,
                                        1.0 / 3.0 });
                                trs[0].Grade = 2;
                                trs[1].Grade = 1;
                            }
                        }
                        else
                        {   // give exact amount
                            var cs = stand.Cycle.GetPeriodicRate(0.005);
                            var cs2 = stand.Cycle.GetPeriodicRate(0.0025);
                            var trs = tree.Split(
                                new[] {
                                    (1 - cs - cs2),
                                    cs,
                                    cs2 });
                            // pass to 2
                            trs[1].Grade = 2;
                            // pass to 1
                            trs[2].Grade = 1;
                        }
                    }
                }
            }
        }
    }
}
