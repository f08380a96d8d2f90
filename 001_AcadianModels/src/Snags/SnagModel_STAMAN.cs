/*
 * STAMAN snag fall model. Each species is linked to one of five coefficient sets, directly or
 * through a surrogate. The fall rate is a linear predictor in log time since death and DBH, with
 * an annualized share of the basal area removed added when a harvest is scheduled.
 */
using SOLTAZO.CommonModels;
using System;

namespace SOLTAZO.AcadianModels.Snags
{
    internal sealed class SnagModel_STAMAN : BaseSnagModel
    {
        private readonly TreeSpeciesCoefficients SpeciesParams;
        
        public SnagModel_STAMAN(AcadianStandModel parent) : base(parent)
        {
            double[] __betas = new double[] { -0.06621, 0.1302, 0.02793, -0.001092, -0.02567 };
            double[] __bg = new double[] { -0.0693084 , 0.1488837 , 0.0305149 , -0.001242 , -0.0292361 };
            double[] __bfs = new double[] { -0.04724, 0.08099, 0.01854 , -0.0006887, -0.01602 };
            double[] __bh = new double[] { -0.06081, 0.1187, 0.02515, -0.0009705, -0.02344 };
            double[] __bm = new double[] { -0.0488899, 0.0844018, 0.0193344, -0.0007256, -0.0166701 };

            // The five shared arrays are stored by reference, so species in the same group point
            // to the same coefficients.
            TreeSpeciesCoefficients o = new TreeSpeciesCoefficients(MainModel.Species.Count);
            o.Add(AcadianSpecies.BalsamFir, __betas);
            o.Add(AcadianSpecies.JackPine, __betas);
            o.Add(AcadianSpecies.AmericanBeech, __betas);
            o.Add(AcadianSpecies.WhiteBirch, __betas);
            o.Add(AcadianSpecies.Poplar, __betas);
            o.Add(AcadianSpecies.WhiteAsh, __betas);

            o.Add(AcadianSpecies.Spruce, __bg);
            
            o.Add(AcadianSpecies.WhiteCedar, __bfs);
            o.Add(AcadianSpecies.Tamarack, __bfs);

            o.Add(AcadianSpecies.EasternHemlock, __bh);
            o.Add(AcadianSpecies.WhitePine, __bh);
            o.Add(AcadianSpecies.RedPine, __bh);
            
            o.Add(AcadianSpecies.RedMaple, __bm);
            o.Add(AcadianSpecies.SugarMaple, __bm);
            o.Add(AcadianSpecies.Oak, __bm);
            o.Add(AcadianSpecies.YellowBirch, __bm);

            foreach (AcadianSpecies sp in MainModel.Species)
                AcadianSpecies.AssignSurrogateParameters(sp, o);
            
            SpeciesParams = o;
        }

        #region SnagModel members        
        public override double PredictFallRate(ITree tree)
        {
            double[] sp = SpeciesParams[tree.Species];

            if (tree.Died == 0)
            {
                return 0;
            }
            else
            {
                // Time since death is rounded up to the next multiple of 5, and an exact multiple
                // also moves up by 5. Examples: 0 becomes 5, 7 becomes 10 and 10 becomes 15. The
                // value is therefore at least 5, which keeps the logarithms positive.
                int yearsSinceDeath = tree.Stand.Cycle.EndYear - tree.Died;
                yearsSinceDeath = (yearsSinceDeath / 5 + 1) * 5;
                // Capping DBH at 50 limits the effect of size for very large snags.
                double D = Math.Min(50, tree.DBH);

                double E = sp[0] + sp[1] * Math.Log(yearsSinceDeath) + sp[2] * Math.Log(D) + sp[3] * D + sp[4] * Math.Log(yearsSinceDeath) * Math.Log(D);

                if (tree.Stand.HasScheduledHarvest)
                {// Maguire et al. (1991); Eq. 9
                    // The harvest term annualizes the fraction of basal area removed. Example: 30
                    // before and 20 after the cut gives one third before annualizing. The sum is
                    // capped at 1.
                    double y = tree.Stand.Cycle.GetAnnualRate((tree.Stand.BasalArea - tree.Stand.BasalArea_AfterCut) / tree.Stand.BasalArea);
                    if (y + E >= 1.0)
                        return 1.0;

                    return y + E;
                }

                // Without a harvest the linear predictor is returned as is, and AcadianSnagModel
                // clamps it to 0 to 1.
                return E;
            }
        }

        public override byte PredictNextDecayClass(ITree tree)
        {           
            return 0;
        }
        #endregion
    }
}
