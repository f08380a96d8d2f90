/*
 * Predicts height increment with a nonlinear equation built from eight shared coefficients, the
 * first four of which are shifted by a per-species offset. The constructor fills the offset table
 * for the listed species. It then passes every species of the stand model, together with the
 * table, to AcadianSpecies.AssignSurrogateParameters before storing it. The prediction combines
 * tree height, the height-to-DBH ratio, crown ratio, tree and stand crown competition after
 * cutting, and the stand climate index.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Height;
using System;

namespace SOLTAZO.AcadianModels.HeightGrowth
{
    internal sealed class HeightGrowthModel_ARW2012 : HeightGrowthModel<AcadianStandModel, AcadianStand, AcadianTree>
    {
        /// <summary>
        /// Positions 0–3 are added to the species offsets, while positions 4–7 apply alone to the
        /// CCFL, stand CCF, climate index and crown ratio terms.
        /// </summary>
        private readonly double[] Coeff_A = new double[8]
        {
            0.28224797,
            -0.2127215,
            -0.01833386,
            0.25355253,
            -0.04114756,
            0.184377,
            0.0627744,
            0.24801496
        };

        /// <summary>
        /// Holds four offsets per species, added to Coeff_A[0] through Coeff_A[3].
        /// </summary>
        private readonly TreeSpeciesCoefficients SpeciesCoeff_B;

        public HeightGrowthModel_ARW2012(AcadianStandModel parent) : base(parent)
        {
            // Sized to StandModel.Species.Count. WhiteCedar is given the same four values as
            // EasternHemlock.
            var coeff = new TreeSpeciesCoefficients(StandModel.Species.Count);

            coeff.Add(AcadianSpecies.AmericanBeech, new[] { -0.096326142, -0.385587627, 0.041956324, 0.073057767 });
            coeff.Add(AcadianSpecies.AmericanElm,   new[] { -0.001533614, -0.00076786, 0.001289321, -0.010340529 });
            coeff.Add(AcadianSpecies.Apple,         new[] { -0.121135006, 0.060611898, 0.003440679, -0.054463391 });
            coeff.Add(AcadianSpecies.BlackAsh,      new[] { -0.06284149, 0.05937909, -0.001061686, -0.008757632 });
            coeff.Add(AcadianSpecies.BlackCherry,   new[] { -0.115520584, 0.067217594, 0.006925466, -0.00471724 });
            coeff.Add(AcadianSpecies.BalsamFir,     new[] { -0.064885162, -0.493825218, 0.04560453, -0.159731651 });
            coeff.Add(AcadianSpecies.BlackSpruce,   new[] { 0.013996876, -0.033117888, -0.015001824, 0.103509931 });
            coeff.Add(AcadianSpecies.BigtoothAspen, new[] { -0.159780769, 0.692980065, -0.035751274, 0.099820343 });
            coeff.Add(AcadianSpecies.EasternHemlock,new[] { -0.121293407, 0.227656735, -0.008567868, 0.036358008 });
            coeff.Add(AcadianSpecies.GrayBirch,     new[] { 0.354244036, -0.704498937, 0.025044671, -0.033253212 });
            coeff.Add(AcadianSpecies.EasternHophornbeam, new[] { -0.162093542, 0.267861972, -0.007085304, -0.00212461 });
            coeff.Add(AcadianSpecies.JackPine,      new[] { 0.156442426, 0.042229315, -0.017984807, 0.091952404 });
            coeff.Add(AcadianSpecies.MountainAsh,   new[] { -0.148701231, 0.337504987, -0.013864567, 0.064056421 });
            coeff.Add(AcadianSpecies.NorwaySpruce,  new[] { 0.017493278, 0.429894476, -0.029724149, 0.072672725 });
            coeff.Add(AcadianSpecies.WhiteBirch,    new[] { 0.088165885, -0.458567483, 0.023784505, 0.1168545 });
            coeff.Add(AcadianSpecies.PinCherry,     new[] { -0.081386447, 0.115249635, 0.005455768, 0.148588294 });
            coeff.Add(AcadianSpecies.QuakingAspen,  new[] { 0.419609663, -0.163635529, -0.012204688, 0.116268207 });
            coeff.Add(AcadianSpecies.RedMaple,      new[] { 0.382304308, -0.323462913, -0.007739275, -0.017788916 });
            coeff.Add(AcadianSpecies.RedPine,       new[] { 0.408668442, -1.281264145, 0.079841964, -0.201211864 });
            coeff.Add(AcadianSpecies.RedOak,        new[] { 0.041238662, 0.324136746, -0.037802031, 0.136344516 });
            coeff.Add(AcadianSpecies.RedSpruce,     new[] { -0.074286263, -0.226522584, 0.02104759, -0.289040672 });
            coeff.Add(AcadianSpecies.SugarMaple,    new[] { -0.019831572, 0.328510367, -0.036606622, -0.221289867 });
            coeff.Add(AcadianSpecies.StripedMaple,  new[] { 0.041354496, -0.013760193, -0.004363713, -0.022994432 });
            coeff.Add(AcadianSpecies.Tamarack,      new[] { -0.116698653, 0.589299381, -0.036185173, 0.171323996 });
            coeff.Add(AcadianSpecies.WhiteAsh,      new[] { -0.135217066, 0.660147061, -0.039810361, 0.251005317 });
            coeff.Add(AcadianSpecies.Willow,        new[] { -0.191905731, 0.300123527, -0.008661183, 0.020770024 });
            coeff.Add(AcadianSpecies.WhitePine,     new[] { 0.024378127, -0.116841575, 0.01115716, -0.086724964 });
            coeff.Add(AcadianSpecies.WhiteSpruce,   new[] { -0.095252193, -0.230027684, 0.029609065, -0.329622463 });
            coeff.Add(AcadianSpecies.YellowBirch,   new[] { 0.202932724, -0.396022619, 0.007372751, -0.098342527 });
            coeff.Add(AcadianSpecies.WhiteCedar,    new[] { -0.121293407, 0.227656735, -0.008567868, 0.036358008 });

            // Runs after every explicit Add, so AssignSurrogateParameters sees the full table for
            // each species.
            foreach (AcadianSpecies aSpecies in StandModel.Species)
            {
                AcadianSpecies.AssignSurrogateParameters(aSpecies, coeff);
            }

            SpeciesCoeff_B = coeff;
        }

        public override double PredictIncrement(AcadianTree tree)
        {
            // The height-to-DBH ratio enters the equation through its logarithm, with a 0.01
            // offset.
            var rHeight = tree.Height / tree.DBH;

            // C holds the shared terms and D holds the species offsets for this tree.
            var C = Coeff_A;
            var D = SpeciesCoeff_B[tree.Species];

            // increment = (a0+b0) · H^(a1+b1+(a2+b2)·CI) · exp((a3+b3)·ln(H/DBH+0.01) +
            // a4·ln(CCFL+0.01) + a5·ln(CCF+0.01) + a6·CI + a7·ln(CR+0.01)). The 0.01 keeps each
            // log finite when its input is zero. For RedMaple, the combined leading terms are
            // 0.6646, −0.5362, −0.0261 and 0.2358.
            return (C[0] + D[0]) * Math.Pow(tree.Height,
                        C[1] + D[1] +
                        (C[2] + D[2]) * tree.Stand.ClimateIndex) *
                Math.Exp((C[3] + D[3]) * Math.Log(rHeight + 0.01) +
                         (C[4]) * Math.Log(tree.CCFL_AfterCut + 0.01) +
                         (C[5]) * Math.Log(tree.Stand.CCF_AfterCut + 0.01) +
                         (C[6]) * tree.Stand.ClimateIndex +
                          C[7] * Math.Log(tree.CrownRatio + 0.01));
        }
    }
}
