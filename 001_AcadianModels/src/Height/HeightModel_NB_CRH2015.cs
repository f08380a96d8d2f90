/*
 * Predicts a tree's total height from diameter, a stand growth index (BGI), stand basal area,
 * quadratic mean diameter (QMD), BAL and a management flag, using one seven-coefficient row per
 * species. The constructor builds the species table once; group entries such as Spruce, Oak, Ash
 * and Poplar have their own rows, and several species share identical rows. SetContext must run
 * for a stand before heights are predicted with cycle growth, because it caches the stand's
 * end-of-cycle basal area in a field that Variant_PredictHeight reads. The prediction rescales the
 * competition terms by how much basal area grows over the cycle, applies a Norway spruce
 * multiplier, and caps the result at the species' maximum height.
 */
using System;
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Height;

namespace SOLTAZO.AcadianModels.Height
{
    internal sealed class HeightModel_NB_CRH2015 :
        HeightModel<AcadianStandModel, AcadianStand, AcadianTree>
    {
        #region Coefficients: Species

        /// <summary>
        /// Species-indexed rows read as c[0]..c[6]; c[6] is the DBH exponent and is positive in
        /// every row, so a zero DBH always makes the exponential term vanish.
        /// </summary>
        private readonly TreeSpeciesCoefficients SpeciesCoeff;

        #endregion

        /// <summary>
        /// Per-stand cache written by SetContext and read by Variant_PredictHeight. It holds
        /// whatever stand was last passed to SetContext; it is 0 until SetContext has run, and then
        /// growthFactor simply stays 1 because the basal area used is at least 2.
        /// </summary>
        private double BasalAreaAtEnd;



        #region Constructor

        /// <summary>
        /// Rows are added for broad groups (Spruce, Larch, Poplar, Oak, Ash, OtherHardwood and
        /// others) as well as for individual species. NorwaySpruce copies WhiteSpruce, PitchPine
        /// copies JackPine, ScotchPine copies RedPine, EasternHophornbeam copies AmericanHornbeam,
        /// and StripedMaple copies MountainMaple.
        /// </summary>
        public HeightModel_NB_CRH2015(AcadianStandModel parent) : base(parent) {
            #region Coefficients: Species

            // The table is sized from the parent model's species count, so the species list must
            // already exist on StandModel here.
            var x = new TreeSpeciesCoefficients(StandModel.Species.Count);
            x.Add(AcadianSpecies.BalsamFir, new[] {
                20.9427806, 1.31965493, 0.011794601, 0.0001961802,
                0.0023576706, -0.002542759, 1.0914853
            });
            x.Add(AcadianSpecies.Spruce, new[] {
                21.711183, 0.42402103, 0.018660468, 0.0001852859,
                0.00276864788, 0.003098526, 1.05641921
            });
            x.Add(AcadianSpecies.BlackSpruce, new[] {
                19.6882531, 0.51559008, 0.017167819, 0.0002045526,
                0.0021301769, -0.007391019, 1.1484081
            });
            x.Add(AcadianSpecies.RedSpruce, new[] {
                18.8807047, 1.1071164, 0.017936583, 0.0002056219,
                0.0018275491, -0.0048821096, 1.09457166
            });
            x.Add(AcadianSpecies.WhiteSpruce, new[] {
                26.6331145, 1.29561728, 0.009885622, 0.0002006764,
                0.001255751, -0.00275185, 1.08806876
            });
            // Same values as WhiteSpruce; Norway spruce is told apart only by the 1.085 multiplier
            // applied at the end of Variant_PredictHeight.
            x.Add(AcadianSpecies.NorwaySpruce, new[] {
                26.6331145, 1.29561728, 0.009885622, 0.0002006764,
                0.001255751, -0.00275185, 1.08806876
            });
            x.Add(AcadianSpecies.EasternHemlock, new[] {
                23.3339148, 2.1786478, 0.015445505, 0.0002621313,
                0.001292988, -0.00186563, 0.91008264
            });
            x.Add(AcadianSpecies.WhiteCedar, new[] {
                14.1482113, 1.35178161, 0.021403102, 0.0002775836,
                0.002174814, -0.00505832779, 1.00782437
            });
            x.Add(AcadianSpecies.Larch, new[] {
                19.743926, 2.15809958, 0.017860715, 0.000536400051,
                0.005030535, 0.0046762414, 0.91931778
            });
            x.Add(AcadianSpecies.Tamarack, new[] {
                19.9565156, 2.50184941, 0.019758912, 0.00052811773,
                0.004161201, -0.0058592054, 0.90444366
            });
            x.Add(AcadianSpecies.JackPine, new[] {
                25.7703809, 3.58908515, 0.005533386, 0.0003789689,
                0.005092342, -0.0057823064, 0.82611208
            });
            x.Add(AcadianSpecies.WhitePine, new[] {
                27.3154928, 1.75884535, 0.008326816, 0.0002891133,
                0.000453247, -0.001490701, 1.16083159
            });
            x.Add(AcadianSpecies.RedPine, new[] {
                30.1802622, 0.53284428, 0.007510517, 0.0004322375,
                0.0016743385, -0.001628156, 1.02787003
            });
            x.Add(AcadianSpecies.PitchPine, new[] {
                25.7703809, 3.58908515, 0.005533386, 0.0003789689,
                0.005092342, -0.0057823064, 0.82611208
            });
            x.Add(AcadianSpecies.ScotchPine, new[] {
                30.1802622, 0.53284428, 0.007510517, 0.0004322375,
                0.0016743385, -0.001628156, 1.02787003
            });
            x.Add(AcadianSpecies.Apple, new[] {
                5.5546403, 1.12928262, 0.08547864, 0.0009598286,
                0.001034281, -0.006388139, 1.01262679
            });
            x.Add(AcadianSpecies.AmericanBeech, new[] {
                8.238472, 3.12584126, 0.019155501, 0.00052971669,
                0.009264378, -0.013673561, 0.85811464
            });
            x.Add(AcadianSpecies.BlackCherry, new[] {
                20.9533458, 1.89544559, 0.029034092, 0.0004061047,
                -0.000180651, -0.000802043, 0.9962339
            });
            x.Add(AcadianSpecies.ChokeCherry, new[] {
                18.4168605, 1.62151997, 0.033759454, 0.000450118,
                0.000938171, -0.002993727, 1.00446451
            });
            x.Add(AcadianSpecies.PinCherry, new[] {
                12.1033602, 0.61239881, 0.073670107, 0.0010537977,
                0.004285649, -0.009867247, 0.98177035
            });
            x.Add(AcadianSpecies.Poplar, new[] {
                25.313079, 1.71714341, 0.033028402, 0.00062744729,
                0.004726344, 0.0062845637, 0.79618321
            });
            x.Add(AcadianSpecies.QuakingAspen, new[] {
                24.6979819, 1.84414411, 0.032859632, 0.00065728623,
                0.00442998, -0.0041134904, 0.80167533
            });
            x.Add(AcadianSpecies.BigtoothAspen, new[] {
                17.1557497, 2.26935874, 0.042347214, 0.00059680521,
                0.003407361, -0.0058967723, 0.88300188
            });
            x.Add(AcadianSpecies.BalsamPoplar, new[] {
                23.3175817, 1.70020732, 0.027813279, 0.00054183828,
                0.00119776, -0.002012971, 0.94473753
            });
            x.Add(AcadianSpecies.RedMaple, new[] {
                14.7713498, 1.83336053, 0.050448421, 0.0007696954,
                0.005395608, -0.009185388, 0.82314535
            });
            x.Add(AcadianSpecies.SugarMaple, new[] {
                13.0314185, 2.28521903, 0.043582753, 0.0009614623,
                0.00376371, -0.007546226, 0.90901878
            });
            x.Add(AcadianSpecies.Oak, new[] {
                14.937707, 1.30989445, 0.026648418, 0.000271806,
                0.008383171, -0.003190616, 0.94201912
            });
            x.Add(AcadianSpecies.RedOak, new[] {
                16.0589652, 0.87220755, 0.024961636, 0.00053950074,
                0.006750799, -0.011472204, 0.99630377
            });
            x.Add(AcadianSpecies.WhiteBirch, new[] {
                13.4710361, 2.71037398, 0.038034835, 0.0004011125,
                0.00724896, -0.01135957, 0.80831864
            });
            x.Add(AcadianSpecies.YellowBirch, new[] {
                13.0470941, 2.28548648, 0.047037001, 0.0008032679,
                0.005067595, -0.008571949, 0.82149344
            });
            x.Add(AcadianSpecies.GrayBirch, new[] {
                10.2147201, 1.21447086, 0.100105913, 0.0011359983,
                -0.001598213, -0.002225923, 1.04881696
            });
            x.Add(AcadianSpecies.Ash, new[] {
                14.824533, 2.19507896, 0.040846678, 0.00061380355,
                0.005500633, 0.002897434, 0.8698096
            });
            x.Add(AcadianSpecies.WhiteAsh, new[] {
                15.5640781, 2.31530327, 0.041473706, 0.000718624,
                0.005526819, -0.008565518, 0.83069213
            });
            x.Add(AcadianSpecies.BlackAsh, new[] {
                11.57264, 2.61991243, 0.063260297, 0.00063613851,
                -0.000373817, -0.001654216, 0.91683088
            });
            x.Add(AcadianSpecies.MountainAsh, new[] {
                26.4080405, 2.59763938, 0.005539181, 0.00055060459,
                0.005359317, -0.0055109338, 0.79448823
            });
            x.Add(AcadianSpecies.Willow, new[] {
                6.7351986, 1.41580958, 0.097193393, 0.0010553359,
                -0.002195142, -0.001516415, 1.00140991
            });
            x.Add(AcadianSpecies.OtherHardwood, new[] {
                10.0931537, 1.099639, 0.059613468, 0.0007358173,
                0.00241497215, -0.006994367, 1.00354127
            });
            x.Add(AcadianSpecies.AmericanHornbeam, new[] {
                13.8471084, 2.17136208, 0.03534197, 0.00063617502,
                0.005480144, -0.008883523, 0.8708902
            });
            x.Add(AcadianSpecies.EasternHophornbeam, new[] {
                13.8471084, 2.17136208, 0.03534197, 0.00063617502,
                0.005480144, -0.008883523, 0.8708902
            });
            x.Add(AcadianSpecies.Alder, new[] {
                19.8782495, 2.15793603, 0.044449281, 0.0004322147,
                -0.003246754, 0.002985874, 0.99985996
            });
            x.Add(AcadianSpecies.MountainMaple, new[] {
                9.9415866, 1.49585944, 0.096262151, 0.000768663,
                -0.00820011, 0.00603723, 1.13540238
            });
            x.Add(AcadianSpecies.StripedMaple, new[] {
                9.9415866, 1.49585944, 0.096262151, 0.000768663,
                -0.00820011, 0.00603723, 1.13540238
            });
            // Boxelder, CommonPersimmon, Dogwood, Hawthorn and Serviceberry all share this one
            // row, so a change to one of them must be repeated in the other four to keep them
            // alike.
            x.Add(AcadianSpecies.Boxelder, new[] {
                11.8660962, 0.65973811, 0.056895466, 0.000590307568,
                -0.000315463, -0.003855897, 1.12136046
            });
            x.Add(AcadianSpecies.CommonPersimmon, new[] {
                11.8660962, 0.65973811, 0.056895466, 0.000590307568,
                -0.000315463, -0.003855897, 1.12136046
            });
            x.Add(AcadianSpecies.Dogwood, new[] {
                11.8660962, 0.65973811, 0.056895466, 0.000590307568,
                -0.000315463, -0.003855897, 1.12136046
            });
            x.Add(AcadianSpecies.Hawthorn, new[] {
                11.8660962, 0.65973811, 0.056895466, 0.000590307568,
                -0.000315463, -0.003855897, 1.12136046
            });
            x.Add(AcadianSpecies.Serviceberry, new[] {
                11.8660962, 0.65973811, 0.056895466, 0.000590307568,
                -0.000315463, -0.003855897, 1.12136046
            });

            // Runs after every explicit row is in place, so AssignSurrogateParameters works on the
            // complete table for each species of the stand model.
            foreach (AcadianSpecies sp in StandModel.Species) {
                AcadianSpecies.AssignSurrogateParameters(sp, x);
            }

            SpeciesCoeff = x;

            #endregion
        }

        #endregion



        #region Method overrides, model-specific

        /// <summary>
        /// The base context is set first, then the end-of-cycle basal area is cached once per
        /// stand, so it is not recomputed for every tree.
        /// </summary>
        public override void SetContext(AcadianStand stand) {
            base.SetContext(stand);

            // The basal area at CycleStage.End, as computed by stand.Calc, is later compared
            // against the current basal area to scale competition.
            BasalAreaAtEnd = stand.Calc(StandMeasure.BasalArea, CycleStage.End);
        }



        /// <summary>
        /// Compared with the ARW2012 variant, the offset is 1.3 rather than 1.37 and the result is
        /// capped at the species' MaxHeight.
        /// </summary>
        public override double Variant_PredictHeight(AcadianTree tree,
                                                     bool withCycleGrowth = false) {
            var c = SpeciesCoeff[tree.Species];
            var dbh = tree.DBH;

            var stand = tree.Stand;
            var growthFactor = 1.0d;
            // Floored at 2 so the log argument and the growthFactor ratio are never built on a
            // near-zero basal area; a stand at 0.5 is treated as 2.
            var basalArea = Math.Max(2.0d, tree.Stand.BasalArea);

            // Without cycle growth, DBH and growthFactor stay at the current DBH and 1, so current
            // stand values are used unchanged.
            if (withCycleGrowth) {
                dbh = tree.DBH_AtCycleEnd();

                // The factor only ever raises competition. With a current basal area of 20 and an
                // end value of 25, growthFactor is 1.25, BAL is scaled by 1.25 and the
                // basal-area·QMD product inside the log by 1.5625. An end value of 18 leaves the
                // factor at 1.
                if (BasalAreaAtEnd > basalArea) {
                    growthFactor = BasalAreaAtEnd / basalArea;
                }
            }


            // Only precommercially thinned or planted stands switch on the c[5] term; every other
            // management value contributes nothing.
            var managementIndicator = (stand.Management == AcadianManagement.PCT) ||
                                      (stand.Management == AcadianManagement.Plant)
                                          ? 1
                                          : 0;

            // Height is 1.3 plus an asymptote c[0] + c[1]·BGI/1000 times 1 - exp(-rate·dbh^c[6]).
            // The rate combines c[2], BAL, the log of basal area times QMD and the management
            // flag, and growthFactor enters BAL once and the log product squared. At DBH 0,
            // dbh^c[6] is 0, so the exponential is 1 and the result is 1.3.
            var ht = 1.3 + (c[0] + (c[1] * (stand.BGI / 1000.0d))) * (1.0 -
                                                                      Math.Exp(
                                                                          -(c[2] +
                                                                            (c[3] *
                                                                             tree.BAL *
                                                                             growthFactor) +
                                                                            (c[4] *
                                                                             Math.Log(basalArea *
                                                                                      stand
                                                                                         .QMD *
                                                                                      growthFactor *
                                                                                      growthFactor)) +
                                                                            (c[5] *
                                                                             managementIndicator)) *
                                                                           Math.Pow(dbh,
                                                                                     c[6]))
                                                                     );

            // The multiplier is applied before the cap, so a boosted Norway spruce height can
            // still be cut back to MaxHeight.
            if (tree.Species == AcadianSpecies.NorwaySpruce) {
                ht *= 1.085;
            }

            // The cap bounds the result from above only; no lower bound is applied here.
            return Math.Min(ht, tree.Species.MaxHeight);
        }

        #endregion
    }
}
