/*
 * Predicts a tree's diameter increment with one multiplicative equation. Its coefficients are a
 * shared set, some of them adjusted per species. The constructor builds the shared array and a
 * table of sixteen listed species, then passes each species of the parent model through
 * AcadianSpecies.AssignSurrogateParameters. PredictIncrement looks up the tree's species row and
 * combines it with tree size, crown ratio, crowding after cutting and the stand climate index.
 */
using System;

namespace SOLTAZO.AcadianModels.DiameterGrowth
{
    internal sealed class DBHGrowthModel_ARW2012 : BaseDBHGrowthModel
    {
        /// <summary>
        /// Eight coefficients shared by every species. Entries 0 to 3 are each added to the
        /// matching species B entry; entries 4 to 7 are used unchanged.
        /// </summary>
        private readonly double[] Coeff_A;
        /// <summary>
        /// Four entries per species, B0 to B3, each added to the matching entry of Coeff_A.
        /// </summary>
        private readonly CommonModels.TreeSpeciesCoefficients SpeciesCoeff_B;

        public DBHGrowthModel_ARW2012(AcadianStandModel parent) : base(parent)
        {
            Coeff_A = new double[1 + 7]
            {
                6.457884,     // Constant
                -0.823862,    // DBH exponent
                0.022554,     // DBH exponent * climate index
                -1.851315,    // Log(HT / DBH)
                -0.308888,    // Log(CCFL + 0.01)
                0.079318,     // Log(CCF + 0.01)
                -0.031568,    // climate index
                0.094266      // Log(CR + 0.01)
            };

            var parms = new CommonModels.TreeSpeciesCoefficients(MainModel.Species.Count);
            parms.Add(AcadianSpecies.AmericanBeech,     new double[] { /*B0*/-2.486235,    /*B1*/0.15901383,    /*B2*/0.0051531476,     /*B3*/1.18961429 });
            parms.Add(AcadianSpecies.BalsamFir,         new double[] { /*B0*/-1.54649,     /*B1*/-0.20905853,   /*B2*/0.0048563821,     /*B3*/-0.97218592 });
            parms.Add(AcadianSpecies.BlackSpruce,       new double[] { /*B0*/-4.204073,    /*B1*/-0.09128696,   /*B2*/-0.0001866966,    /*B3*/-0.79764521 });
            parms.Add(AcadianSpecies.EasternHemlock,    new double[] { /*B0*/-2.979242,    /*B1*/0.26478564,    /*B2*/-0.0039700379,    /*B3*/1.07984681 });
            parms.Add(AcadianSpecies.GrayBirch,         new double[] { /*B0*/29.432855,    /*B1*/-1.25712303,   /*B2*/-0.0012114151,    /*B3*/-6.10814552 });
            parms.Add(AcadianSpecies.WhiteBirch,        new double[] { /*B0*/-2.016814,    /*B1*/-0.11283684,   /*B2*/0.0053214184,     /*B3*/0.03478103 });
            parms.Add(AcadianSpecies.RedMaple,          new double[] { /*B0*/-2.555478,    /*B1*/0.07059206,    /*B2*/0.0010124083,     /*B3*/0.18920865 });
            parms.Add(AcadianSpecies.RedOak,            new double[] { /*B0*/-3.029395,    /*B1*/-0.0256642,    /*B2*/0.0205111497,     /*B3*/1.18643416 });
            parms.Add(AcadianSpecies.RedSpruce,         new double[] { /*B0*/-3.801751,    /*B1*/0.33205406,    /*B2*/-0.0169172071,    /*B3*/0.2518477 });
            parms.Add(AcadianSpecies.SugarMaple,        new double[] { /*B0*/-3.66117,     /*B1*/0.37326155,    /*B2*/-0.001406165,     /*B3*/1.27819076 });
            parms.Add(AcadianSpecies.WhitePine,         new double[] { /*B0*/1.245941,     /*B1*/0.17104121,    /*B2*/-0.0085065654,    /*B3*/0.89927063 });
            parms.Add(AcadianSpecies.WhiteSpruce,       new double[] { /*B0*/-1.827043,    /*B1*/0.06433461,    /*B2*/-0.003874854,     /*B3*/0.41703799 });
            parms.Add(AcadianSpecies.YellowBirch,       new double[] { /*B0*/-2.571105,    /*B1*/0.26088658,    /*B2*/-0.0007815649,    /*B3*/1.35174463 });
            // White cedar, quaking aspen and tamarack reuse the exact rows of eastern hemlock, red
            // maple and black spruce.
            parms.Add(AcadianSpecies.WhiteCedar,        new double[] { /*B0*/-2.979242,    /*B1*/0.26478564,    /*B2*/-0.0039700379,    /*B3*/1.07984681 });
            parms.Add(AcadianSpecies.QuakingAspen,      new double[] { /*B0*/-2.555478,    /*B1*/0.07059206,    /*B2*/0.0010124083,     /*B3*/0.18920865 });
            parms.Add(AcadianSpecies.Tamarack,          new double[] { /*B0*/-4.204073,    /*B1*/-0.09128696,   /*B2*/-0.0001866966,    /*B3*/-0.79764521 });

            // The explicit AcadianSpecies type in the foreach casts each parent species, so every
            // one must be an AcadianSpecies.
            foreach (AcadianSpecies sp in MainModel.Species)
                AcadianSpecies.AssignSurrogateParameters(sp, parms);

            SpeciesCoeff_B = parms;
        }

        internal override double PredictIncrement(AcadianTree tree)
        {
            double[] A = this.Coeff_A;
            double[] B = this.SpeciesCoeff_B[tree.Species];

            // Coefficients are summed pairwise. For balsam fir, the leading factor is 6.457884 -
            // 1.54649 = 4.911394. At climate index 0, its DBH exponent is -0.823862 - 0.20905853 =
            // -1.03292053. The Log(HT/DBH) term inside Exp equals (Height/DBH) raised to A3 + B3,
            // so height and DBH must both be positive. The 0.01 offsets keep the CCFL, CCF and
            // crown ratio logs finite when those values are zero.
            double pred_dbh = (A[0] + B[0]) *
                                Math.Pow(tree.DBH, A[1] + B[1] + (A[2] + B[2]) * tree.Stand.ClimateIndex) *
                                Math.Exp(((A[3] + B[3]) * Math.Log(tree.Height / tree.DBH)) +
                                            (A[4] * Math.Log(tree.CCFL_AfterCut + 0.01)) +
                                            (A[5] * Math.Log(tree.Stand.CCF_AfterCut + 0.01)) +
                                            (A[6] * tree.Stand.ClimateIndex) +
                                            (A[7] * Math.Log(tree.CrownRatio + 0.01)));

            return pred_dbh;
        }
    }
}
