/*
 * Predicts tree crown quantities for the Acadian growth model: height to the base of the crown and
 * its yearly recession. It also holds coefficient tables for open-grown and forest-grown crown
 * width. The constructor stores the parent stand model, then builds every table once from that
 * model's species list. The two predictors look up these tables by the tree's species and combine
 * them with its height, diameter, crown ratio and its stand's crowding values. Species without a
 * listed row get values through AcadianSpecies.AssignSurrogateParameters or, in the two width
 * tables, from a gymnosperm or non-gymnosperm default pair.
 */
using System;

namespace SOLTAZO.AcadianModels.Crown
{
    public sealed class AcadianCrownModel
    {
        /// <summary>
        /// Source of the species list that every table is built for; set once, in the constructor.
        /// </summary>
        private readonly AcadianStandModel ParentModel;

        public AcadianCrownModel(AcadianStandModel parent)
        {
            this.ParentModel = parent;
            // Has to run after ParentModel is assigned, because each table builder is handed
            // ParentModel.Species.
            this.InitializeParams();
        }

        /// <summary>
        /// The internal setters let other code in the assembly replace a table after construction;
        /// the predictors read whichever table is current.
        /// </summary>
        internal CommonModels.TreeSpeciesCoefficients HeightToBase_SpeciesParams { get; set; }    // per-species parameters for crown ratio equation (23)
        internal CommonModels.TreeSpeciesCoefficients OpenGrownWidth_SpeciesParams { get; set; }  // per-species parameters for open-grown crown width equation (6)
        internal CommonModels.TreeSpeciesCoefficients ForestGrownWidth_SpeciesParams { get; set; }  // per-species parameters for forest-grown crown width
        /// <summary>
        /// Six coefficients shared by all species, indexed 0 to 5 in the order built by
        /// GetParams_CrownRecession and used in that order by PredictAnnualIncrement.
        /// </summary>
        internal double[] Recession_Params { get; private set; }                            // parameters for modeling crown recession

        private void InitializeParams()
        {
            this.HeightToBase_SpeciesParams = AcadianCrownModel.GetParams_HeightToBase(this.ParentModel.Species);
            this.OpenGrownWidth_SpeciesParams = AcadianCrownModel.GetParams_OpenCrownWidth(this.ParentModel.Species);
            this.ForestGrownWidth_SpeciesParams = AcadianCrownModel.GetParams_CrownWidth(this.ParentModel.Species);
            this.Recession_Params = AcadianCrownModel.GetParams_CrownRecession();
        }

        /// <summary>
        /// Each row has six coefficients, but only the first, the intercept, differs between
        /// species; a2 to a6 are identical in every row. Because the intercept sits inside Exp,
        /// species differ only by a constant factor on the exponential term.
        /// </summary>
        private static CommonModels.TreeSpeciesCoefficients GetParams_HeightToBase(CommonModels.TreeSpeciesList species)
        {
            var parms = new CommonModels.TreeSpeciesCoefficients(species.Count);
            parms.Add(AcadianSpecies.AmericanBeech,     new double[] { 0.072315973,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.Apple,             new double[] { 0.468209753,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.BlackAsh,          new double[] { 0.403352176,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.BlackCherry,       new double[] { 0.091877391,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.BalsamFir,         new double[] { 0.384285699,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.BalsamPoplar,      new double[] { 0.153977579,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.BlackSpruce,       new double[] { 0.062928555,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.BigtoothAspen,     new double[] { 0.300740571,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.EasternCottonwood, new double[] { 0.797959999,       0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.EasternHemlock,    new double[] { 0.694637729,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.GrayBirch,         new double[] { 0.109067672,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.EasternHophornbeam, new double[] { 0.405297638,       0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.JackPine,          new double[] { 0.019917083,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.NorwaySpruce,      new double[] { 1.246252766,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.WhiteBirch,        new double[] { 0.109753923,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.PinCherry,         new double[] { 0.019812041,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.QuakingAspen,      new double[] { 0.351533757,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.RedMaple,          new double[] { 0.088221799,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.RedPine,           new double[] { 0.140181262,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.RedOak,            new double[] { -0.07951733,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.RedSpruce,         new double[] { 0.169391735,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.ScotchPine,        new double[] { 0.534904218,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.SugarMaple,        new double[] { 0.12687574,         0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,   -0.01701/*a5*/, -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.Tamarack,          new double[] { -0.013307105,       0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.WhiteAsh,          new double[] { 0.142361829,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.WhiteCedar,        new double[] { 0.710322685,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.WhiteOak,          new double[] { 0.457913142,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.WhitePine,         new double[] { 0.144014883,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.WhiteSpruce,       new double[] { 0.390975538,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });
            parms.Add(AcadianSpecies.YellowBirch,       new double[] { 0.293935064,        0.00636 /*a2*/,  -0.02288/*a3*/,      0.08232/*a4*/,  -0.01701/*a5*/,  -0.01701/*a6*/ });

            // Runs for every species in the parent list, listed or not, after the fixed rows are
            // added. The explicit AcadianSpecies type in the foreach casts each entry, so every
            // entry must be one.
            foreach (AcadianSpecies x in species)
                AcadianSpecies.AssignSurrogateParameters(x, parms);

            return parms;
        }

        /// <summary>
        /// Fifteen species have fixed two-coefficient rows. The loop below gives any other species
        /// in the list a default pair.
        /// </summary>
        private static CommonModels.TreeSpeciesCoefficients GetParams_OpenCrownWidth(CommonModels.TreeSpeciesList species)
        {
            var parms = new CommonModels.TreeSpeciesCoefficients(species.Count);
            parms.Add(AcadianSpecies.AmericanBeech,     new double[] { 2.93, 0.434 });
            parms.Add(AcadianSpecies.BalsamFir,         new double[] { 1.37, 0.572 });
            parms.Add(AcadianSpecies.BlackSpruce,       new double[] { 0.535, 0.742 });
            parms.Add(AcadianSpecies.EasternHemlock,    new double[] { 2.44, 0.408 });
            parms.Add(AcadianSpecies.GrayBirch,         new double[] { 2.24, 0.382 });
            parms.Add(AcadianSpecies.WhiteBirch,        new double[] { 1.48, 0.623 });
            parms.Add(AcadianSpecies.QuakingAspen,      new double[] { 1.31, 0.586 });
            parms.Add(AcadianSpecies.RedMaple,          new double[] { 2.17, 0.491 });
            parms.Add(AcadianSpecies.RedOak,            new double[] { 4.08, 0.31 });
            parms.Add(AcadianSpecies.RedSpruce,         new double[] { 1.80, 0.461 });
            parms.Add(AcadianSpecies.SugarMaple,        new double[] { 3.31, 0.356 });
            parms.Add(AcadianSpecies.WhiteCedar,        new double[] { 1.63, 0.436 });
            parms.Add(AcadianSpecies.WhitePine,         new double[] { 1.24, 0.585 });
            parms.Add(AcadianSpecies.WhiteSpruce,       new double[] { 1.50, 0.496 });
            parms.Add(AcadianSpecies.YellowBirch,       new double[] { 4.04, 0.308 });

            foreach (CommonModels.TreeSpecies x in species)       // fill in any remaining with generic parameters
            {
                if (!parms.ContainsKey(x))
                {
                    // Gymnosperms and all other species get separate default pairs. Species
                    // already in the table are skipped, so a listed row always wins over a
                    // default.
                    if (x.IsGymnosperm)
                        parms.Add(x, new double[] { 1.597128571, 0.513957143 });
                    else
                        parms.Add(x, new double[] { 2.24262, 0.462653333 });
                }
            }

            return parms;
        }

        /// <summary>
        /// Same layout and fallback as the open-grown table. Here the second coefficient is
        /// negative for ten of the fifteen listed species and for the non-gymnosperm default.
        /// </summary>
        private static CommonModels.TreeSpeciesCoefficients GetParams_CrownWidth(CommonModels.TreeSpeciesList species)
        {
            var parms = new CommonModels.TreeSpeciesCoefficients(species.Count);
            parms.Add(AcadianSpecies.AmericanBeech,     new double[] { 1.0,  0.194});
            parms.Add(AcadianSpecies.BalsamFir,         new double[] { 1.49, 0.105});
            parms.Add(AcadianSpecies.BlackSpruce,       new double[] { 1.00, 0.174 });
            parms.Add(AcadianSpecies.EasternHemlock,    new double[] { 1.90, -0.057 });
            parms.Add(AcadianSpecies.GrayBirch,         new double[] { 3.10, -0.214 });
            parms.Add(AcadianSpecies.WhiteBirch,        new double[] { 2.10, -0.035 });
            parms.Add(AcadianSpecies.QuakingAspen,      new double[] { 2.65, -0.157 });
            parms.Add(AcadianSpecies.RedMaple,          new double[] { 2.63, -0.132 });
            parms.Add(AcadianSpecies.RedOak,            new double[] { 4.10, -0.272 });
            parms.Add(AcadianSpecies.RedSpruce,         new double[] { 4.33, -0.264 });
            parms.Add(AcadianSpecies.SugarMaple,        new double[] { 1.00, 0.161 });
            parms.Add(AcadianSpecies.WhiteCedar,        new double[] { 2.19, -0.080 });
            parms.Add(AcadianSpecies.WhitePine,         new double[] { 1.00, 0.147 });
            parms.Add(AcadianSpecies.WhiteSpruce,       new double[] { 2.09, -0.069 });
            parms.Add(AcadianSpecies.YellowBirch,       new double[] { 4.23 , -0.294});

            foreach (CommonModels.TreeSpecies x in species)       // fill in any remaining with generic parameters
            {
                if (!parms.ContainsKey(x))
                {
                    if (x.IsGymnosperm)
                        parms.Add(x, new double[] { 2.3276, 0.027842857 });
                    else
                        parms.Add(x, new double[] { 2.79282, -0.090113333 });
                }
            }

            return parms;
        }

        /// <summary>
        /// Returns a new array on each call, so the instance field never shares its array with
        /// another model.
        /// </summary>
        private static double[] GetParams_CrownRecession()
        {
            var parms = new double[6]
            {
                /* const */ 2.862601,
                /* log(crown ratio)*/ -2.29777,
                /* log(acadian ccf) */ -0.27199,
                /* shade_tol^2 */ -0.01976,
                /* shade tol * crown ratio */ 0.245808,
                /* ln(1.01 - crown ratio)*/ -0.5015956
            };

            return parms;
        }

        /// <summary>
        /// Predicts height to the crown base as Height / (1 + e^S). S is the species intercept plus
        /// terms in DBH, height, DBH/height, log(stand CCF + 1) and log(BAL + 1). Since e^S is
        /// positive, a positive height gives a result between 0 and that height, nearing the full
        /// height as S falls. Example: S = 0 gives e^S = 1, so a tree of height 20 gets a base at
        /// 10; S = ln 3 gives 20 / 4 = 5.
        /// </summary>
        public double PredictHeightToBase(AcadianTree tree)
        {
            // The tree's species must be present in the table, which holds the species of the
            // parent model's list at construction.
            var parms = this.HeightToBase_SpeciesParams[tree.Species];

            // DBH / Height needs a nonzero height, and the two logs need stand CCF and BAL above
            // -1. The +1 offsets make those terms zero for a stand with no crowding and a tree
            // with no larger trees around it.
            var eqn = Math.Exp(parms[0] + (parms[1] * tree.DBH) + (parms[2] * tree.Height) + (parms[3] * (tree.DBH / tree.Height)) + 
                        parms[4] * Math.Log(tree.Stand.CCF+ 1.0) + parms[5] * Math.Log((float)(tree.BAL+1))) ;

            var ht = tree.Height / (1.0 + eqn);

            return ht;
        }

        /// <summary>
        /// Predicts the yearly rise of the crown base. The numerator is Height * CrownRatio plus
        /// HeightIncrement. It is divided by 1 + e^S, where S combines crown ratio, stand CCF after
        /// cutting and species shade tolerance through the recession coefficients.
        /// </summary>
        public double PredictAnnualIncrement(AcadianTree tree)
        {
            var parms = this.Recession_Params;

            // Example: height 15, crown ratio 0.4 and increment 0.3 give 15 * 0.4 + 0.3 = 6.3.
            double ht = tree.Height * tree.CrownRatio + tree.HeightIncrement;

            // The denominator is always greater than 1, so the prediction has the same sign as the
            // numerator and a smaller size. The logs need crown ratio between -0.01 and 1.01 and
            // CCF_AfterCut above -1.
            var sum = 1.0D + Math.Exp(parms[0] +
                            (parms[1] * Math.Log(tree.CrownRatio + 0.01)) +
                            (parms[2] * Math.Log(tree.Stand.CCF_AfterCut + 1.0)) +
                            (parms[3] * Math.Pow(tree.Species.ShadeTolerance, 2.0)) +
                            (parms[4] * tree.Species.ShadeTolerance * tree.CrownRatio) +
                            (parms[5] * Math.Log(1.01 - tree.CrownRatio)));

            // With the numerator of 6.3 and a denominator of 3, the prediction is 2.1 before the
            // cap below.
            double pred = ht / sum;

            // Caps a positive prediction so that ten years of it cannot exceed the current crown
            // length. Example: crown length 5 and prediction 0.6 give 6 > 5, so 0.5 is returned.
            // Zero or negative predictions are returned unchanged.
            if (pred > 0.0 && pred * 10 > tree.CrownLength())
                return tree.CrownLength() / 10.0;
            else
                return pred;
        }
    }
}
