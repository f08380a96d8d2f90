/*
 * Shared base for the Acadian snag implementations. It holds the owning stand model and builds an
 * initial snag inventory for a stand. For each 10-cm DBH class it draws at random whether snags
 * are present and predicts their density from the live trees in that class and stand basal area.
 * It scales the density by management type and splits each class into five snag records.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Snags;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.AcadianModels.Snags
{
    public abstract class BaseSnagModel : SnagModel
    {
        protected readonly AcadianStandModel MainModel;
        public BaseSnagModel(AcadianStandModel parent)
        {
            MainModel = parent;
        }

        /// <summary>
        /// Classes are evaluated from 10 upward until one reaches 10 above the first tree's DBH.
        /// Example: a first DBH of 25 evaluates 10, 20 and 30 and stops at 40. A stand with no
        /// trees makes First throw.
        /// </summary>
        public override List<ITree> PredictInventory(IStand stand)
        {
            List<ITree> snags = new List<ITree>();

            double[] dbhclasses90 = new double[]{ 10, 20, 30, 40, 50, 60 };

            double dbhMin = stand.GetTrees().First().DBH;

            for (int i = 0; i < dbhclasses90.Length; i++)
            {
                if (dbhclasses90[i] >= dbhMin + 10)
                    break;

                double stemDensity = PredictDBHSnagDensity(stand, dbhclasses90[i]);
                if (stemDensity <= 0)
                    continue;

                var s = GenerateSnags(stand, dbhclasses90[i], stemDensity);
                snags.AddRange(s);
            }

            return snags;
        }

        private double PredictDBHSnagDensity(IStand stand, double DBHclass)
        {
            // Both bounds are inclusive, so a tree at exactly 20 counts in both the 10 and the 20
            // class.
            var trees = from t in stand.GetTrees() where t.DBH >= DBHclass && t.DBH <= DBHclass + 10 select t;

            double stemDensity = 0.0;
            double classBA = 0.0;
            foreach (ITree tree in trees)
            {
                stemDensity += tree.Stems;
                classBA += tree.BA * tree.Stems;
            }
                        
            double BA = stand.Calc(StandMeasure.BA, 3, CycleStage.PostCut);
            double BAL = stand.Calc(StandMeasure.BAL, 3, CycleStage.PostCut);

            double yip = 0.6998861 + -0.0252674 * DBHclass + -0.4410325 * Math.Sqrt(DBHclass) + 0.305353 * classBA + -0.0042496 * stemDensity + 0.7153004 * Math.Log(BA + 1) + -0.0159513 * Math.Sqrt(BAL);
            // Logistic transform of the presence score. A uniform draw above this probability
            // means the class gets no snags, so repeated runs can give different inventories.
            double prob = Math.Exp(yip) / (1 + Math.Exp(yip));
            if (prob <= 0 || prob < MainModel.Random.NextDouble())
                return 0;
            
            double density = 238.844259 + -84.828023 * Math.Log(DBHclass) + 1.812399 * DBHclass + 0.018546 * stemDensity + 0.136003 * BA;

            // The stand must be an AcadianStand. Any management value outside the five listed
            // cases throws.
            AcadianManagement mgt = ((AcadianStand)stand).Management;
            switch (mgt)
            {
                case AcadianManagement.None:
                    density *= 1.15;
                    break;
                case AcadianManagement.PartialCut:
                    density *= 1;
                    break;
                case AcadianManagement.Clearcut:
                    density *= 0.55;
                    break;
                case AcadianManagement.PCT:
                    density *= 0.35;
                    break;
                case AcadianManagement.Plant:
                    density *= 0.18;
                    break;
                default:
                    throw new VariantException("Snag inventory prediction: undefined management type: {0}", mgt);
            }

            // A negative linear density prediction is treated as no snags.
            if (density <= 0)
                return 0;

            return density;
        }

        /// <summary>
        /// Records are produced lazily, but PredictInventory enumerates them straight away through
        /// AddRange.
        /// </summary>
        private IEnumerable<ITree> GenerateSnags(IStand stand, double dbhClass, double density)
        {
            dbhClass += 1; // center is DBH:{10,20,30,40,50,60} + 1 => {11,21,31,41,51,61}
            for (int i = 0; i < 5; i++)
            {
                double dbh = dbhClass + 2 * i; // spread is ±1 {11,13,15,17,19}, ±2 {21,23,25,27,29} etc
                double den = density / 5;      // same number of stems in each of the five sizes
                yield return stand.NewSnag(null, dbh, double.NaN, den, 7, 2); // 7 is enough time for all snags to be closed thus start = 8 years ago
            }
        }
    }
}
