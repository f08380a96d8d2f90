/*
 * Ontario 2006 snag model: annualized fall rates and stochastic decay-class transitions. Each
 * species has two coefficients. The first feeds the fall rate of dead trees that have no decay
 * class yet, and the second feeds the fall rate of snags with decay classes 1 to 5. A fall rate
 * comes from a logistic equation turned into an annual rate through the stand's cycle. Decay
 * classes move forward using cumulative transition probabilities and the model's random generator.
 */
using SOLTAZO.CommonModels;
using System;

namespace SOLTAZO.AcadianModels.Snags
{
    internal sealed class SnagModel_Ontario2006 : BaseSnagModel
    {
        private readonly TreeSpeciesCoefficients SpeciesParams;
        public SnagModel_Ontario2006(AcadianStandModel parent) : base(parent)
        {
            TreeSpeciesCoefficients o = new TreeSpeciesCoefficients()
            {
                { AcadianSpecies.OtherSoftwood, new double[] { 1.151, -0.293 } },
                { AcadianSpecies.AmericanBeech, new double[] { -0.546, 0.069 } },
                { AcadianSpecies.AmericanBasswood, new double[] { 1.149, 1.163 } },
                { AcadianSpecies.BlackCherry, new double[] { 0.0, -0.542 } },
                { AcadianSpecies.EasternHophornbeam, new double[] { 1.056, 0.837 } },
                { AcadianSpecies.OtherHardwood, new double[] { 0.444, 0.466 } },
                { AcadianSpecies.QuakingAspen, new double[] { 0.404, 0.189 } },
                { AcadianSpecies.RedMaple, new double[] { 0.336, 0.348 } },
                { AcadianSpecies.RedOak, new double[] { 0.881, -0.264 } },
                { AcadianSpecies.SugarMaple, new double[] { 0.0, 0.0 } },
                { AcadianSpecies.WhiteAsh, new double[] { 0.057, 0.092 } },
                { AcadianSpecies.WhiteBirch, new double[] { -0.907, -0.481 } },
                { AcadianSpecies.YellowBirch, new double[] { 0.454, -0.38 } },
                { AcadianSpecies.BalsamFir, new double[] { 1.151, -0.293 } },
                { AcadianSpecies.Spruce, new double[] { 1.151, -0.293 } },
                { AcadianSpecies.WhitePine, new double[] { 1.151, -0.293 } },
                { AcadianSpecies.WhiteCedar, new double[] { 1.151, -0.293 } },
                { AcadianSpecies.EasternHemlock, new double[] { 1.151, -0.293 } },
                { AcadianSpecies.Tamarack, new double[] { 1.151, -0.293 } },
            };
            
            // Species of the main model that are missing from the table get surrogate coefficients
            // before the table is stored.
            foreach (AcadianSpecies species in MainModel.Species)
                AcadianSpecies.AssignSurrogateParameters(species, o);

            SpeciesParams = o;
        }

        /// <summary>
        /// Fall adjustment by decay class, indexed by class minus 1, so classes 1 to 5 map to
        /// entries 0 to 4.
        /// </summary>
        private static readonly double[] SnagFallDecayParam = 
        {
            0.0, 0.177, 0.542, 0.702, 0.528      
        };

        /// <summary>
        /// Rows are the current decay class, 0 to 5. Each row holds cumulative probabilities for
        /// next classes 1 to 5. Zeros mark classes lower than the current one, and the last entry
        /// of 1 guarantees a result.
        /// </summary>
        private static readonly double[][] DecayTransitionProbabilities = 
        {
            new double[]{ 0.29,  0.519, 0.715, 0.839, 1},
            new double[]{ 0.045, 0.231, 0.560, 0.726, 1},
            new double[]{ 0,     0.165, 0.544, 0.748, 1},
            new double[]{ 0,     0,     0.351, 0.697, 1},
            new double[]{ 0,     0,     0,     0.527, 1},
            new double[]{ 0,     0,     0,     0,     1},
        };

        #region SnagModel members
        public override double PredictFallRate(ITree tree)
        {
            // Died equal to 0 marks a live tree, which cannot fall as a snag.
            if (tree.Died == 0)
            {
                return 0;
            }
            else if (tree.Decay == 0)
            {
                return GetTreeFallRate(tree);
            }
            else
            {
                return GetSnagFallRate(tree);
            }
        }

        private double GetTreeFallRate(ITree tree)
        {
            // Example for a coefficient of 0, D = 20, Ba = 30 and no harvest: E = −0.805 − 0.32 −
            // 0.78 = −1.905, so the probability is about 0.13 before annualizing.
            double Sp = SpeciesParams[tree.Species][0];

            int Hv = tree.Stand.HasScheduledHarvest ? 1 : 0;
            double D = Math.Min(50, tree.DBH);
            double Ba = tree.Stand.BasalArea;            
            
            // Hv * D has the effect of making no treatment = 0
            double E = -0.805 + Sp + -0.016 * D + -0.026 * Ba + 3.389 * Hv + -0.084 * (D * Hv);

            double probOfFall = Math.Exp(E) / (1 + Math.Exp(E));
            return tree.Stand.Cycle.GetAnnualRate(probOfFall);
        }

        private double GetSnagFallRate(ITree tree)
        {
            if (tree.Decay > 5)
                throw new VariantException("Decay class must be <= 5 for tree: '{0}'", tree);

            double Sp = SpeciesParams[tree.Species][1];
            double Gk = SnagFallDecayParam[tree.Decay - 1];
            // Ba here is the basal area removed by the cut, not the standing basal area.
            double Ba = tree.Stand.BasalArea - tree.Stand.BasalArea_AfterCut;
            double D = Math.Min(50, tree.DBH);

            double G = 5.691 + Sp + Gk + -3.777 * Math.Log(D) + 0.531 * Math.Pow(Math.Log(D), 2) + 0.157 * Ba;
            double probOfFall = Math.Exp(G) / (1 + Math.Exp(G));
            return tree.Stand.Cycle.GetAnnualRate(probOfFall);
        }

        public override byte PredictNextDecayClass(ITree tree)
        {
            if (tree.Decay > 5)
                throw new VariantException("Decay class > 5 for tree '{0}'", tree);

            if (tree.Decay == 5)
                return 5;

            // In cycles shorter than 5 years a transition happens only with probability Years/5.
            // Example: a 1-year cycle keeps the current class 80% of the time.
            if (tree.Stand.Cycle.Years < 5 && tree.Stand.Model.Random.NextDouble() > Math.Min(1, tree.Stand.Cycle.Years / 5.0))
                return tree.Decay;

            double[] p = DecayTransitionProbabilities[tree.Decay];

            double u = tree.Stand.Model.Random.NextDouble();
            for (int i = 0; i < p.Length; i++)
            {
                // Zero entries are skipped so that a draw of exactly 0 cannot move a snag to a
                // class below its current one. Example: class 2 with u = 0.3 passes 0.165 and
                // stops at 0.544, returning class 3.
                if (p[i] == 0)
                    continue;

                if (u <= p[i])
                    return (byte)(i + 1);
            }

            throw new VariantException("Failed to predict decay class transition for tree '{0}'", tree);
        }
        #endregion
    }
}
