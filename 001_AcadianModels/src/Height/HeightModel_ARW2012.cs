/*
 * Predicts a tree's total height from its diameter, the stand's climate index, crown competition
 * factor (CCF) and the basal area in larger trees (BAL), using one coefficient row per species.
 * The constructor fills a TreeSpeciesCoefficients table and hands each species of the parent stand
 * model, together with that table, to AcadianSpecies.AssignSurrogateParameters before storing it.
 * After that the table is only read. Variant_PredictHeight looks up the tree's species row and
 * evaluates a Chapman–Richards-style curve whose exponent shrinks or grows with stand density and
 * competition.
 */
using System;
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Height;

namespace SOLTAZO.AcadianModels.Height
{
    internal sealed class HeightModel_ARW2012 :
        HeightModel<AcadianStandModel, AcadianStand, AcadianTree>
    {
        #region Coefficients: Species

        /// <summary>
        /// Species-indexed rows of six coefficients read by Variant_PredictHeight as c[0]..c[5]; it
        /// is assigned once in the constructor and never replaced.
        /// </summary>
        private readonly TreeSpeciesCoefficients SpeciesCoeff;

        #endregion



        #region Constructor

        /// <summary>
        /// Only c[0] (the asymptote term) and c[3] (the shape exponent) differ between species in
        /// the rows below; c[1], c[2], c[4] and c[5] are the same values in every row, so a species
        /// differs from another only in maximum size and curve shape.
        /// </summary>
        public HeightModel_ARW2012(AcadianStandModel parent) : base(parent) {
            #region Coefficients: Species

            // The table is sized from the parent model's species count, so StandModel must already
            // hold its species list when the base constructor returns.
            var x = new TreeSpeciesCoefficients(StandModel.Species.Count);
            x.Add(AcadianSpecies.AmericanBeech, new[] {
                10.8158707856612, 0.801705832, 0.043617034,
                0.924826061279467, 0.011483716, -0.007550999
            }); //Beech
            x.Add(AcadianSpecies.AmericanElm, new[] {
                11.7564622731056, 0.801705832, 0.043617034,
                1.08328241524614, 0.011483716, -0.007550999
            }); //Elm
            x.Add(AcadianSpecies.Apple, new[] {
                0.3749369174951, 0.801705832, 0.043617034,
                0.572698033912433, 0.011483716, -0.007550999
            }); //Apple
            x.Add(AcadianSpecies.BlackAsh, new[] {
                10.8313041483646, 0.801705832, 0.043617034,
                0.907087160440532, 0.011483716, -0.007550999
            }); //BA
            x.Add(AcadianSpecies.BlackCherry, new[] {
                7.92123100344187, 0.801705832, 0.043617034,
                0.876069194958327, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.BalsamFir, new[] {
                14.2231837008005, 0.801705832, 0.043617034,
                1.2058721401787, 0.011483716, -0.007550999
            }); //BF
            x.Add(AcadianSpecies.BalsamPoplar, new[] {
                14.9701096659550, 0.801705832, 0.043617034,
                0.985317493651954, 0.011483716, -0.007550999
            }); //BP
            x.Add(AcadianSpecies.BlackSpruce, new[] {
                16.3341896960533, 0.801705832, 0.043617034,
                1.2373551649048, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.BigtoothAspen, new[] {
                17.7317636896451, 0.801705832, 0.043617034,
                0.981612292612654, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.AmericanBasswood, new[] {
                14.9734718508040, 0.801705832, 0.043617034,
                1.20259951918330, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.EasternHemlock, new[] {
                12.5128276246867, 0.801705832, 0.043617034,
                1.30934562855397, 0.011483716, -0.007550999
            }); //HE
            x.Add(AcadianSpecies.GreenAsh, new[] {
                10.9758414879768, 0.801705832, 0.043617034,
                0.974285864502065, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.GrayBirch, new[] {
                11.4090895568521, 0.801705832, 0.043617034,
                0.809957171223659, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.EasternHophornbeam, new[] {
                9.99449988220449, 0.801705832, 0.043617034,
                0.872309308556350, 0.011483716, -0.007550999
            }); //IH
            x.Add(AcadianSpecies.JackPine, new[] {
                24.6526527067474, 0.801705832, 0.043617034,
                1.55580139913788, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.NorwaySpruce, new[] {
                23.2057276903292, 0.801705832, 0.043617034,
                1.81018518002422, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.WhiteBirch, new[] {
                15.3041609174134, 0.801705832, 0.043617034,
                0.995541287936032, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.PinCherry, new[] {
                7.16903364299739, 0.801705832, 0.043617034,
                0.771998340621641, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.QuakingAspen, new[] {
                17.7339518383145, 0.801705832, 0.043617034,
                1.03198113195400, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.RedMaple, new[] {
                13.5820916611614, 0.801705832, 0.043617034,
                0.923751331401346, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.RedPine, new[] {
                14.8027223061520, 0.801705832, 0.043617034,
                1.48192178195090, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.RedOak, new[] {
                13.0156315788573, 0.801705832, 0.043617034,
                1.04872926218309, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.RedSpruce, new[] {
                15.7376064472330, 0.801705832, 0.043617034,
                1.24650663738866, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.SugarMaple, new[] {
                14.2798257816212, 0.801705832, 0.043617034,
                0.897772629422200, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.StripedMaple, new[] {
                8.23391805031053, 0.801705832, 0.043617034,
                0.890139885615435, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.Tamarack, new[] {
                15.4874550822927, 0.801705832, 0.043617034,
                0.978534868296669, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.WhiteAsh, new[] {
                14.0341893198299, 0.801705832, 0.043617034,
                0.896074538820344, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.WhiteCedar, new[] {
                9.81050574322564, 0.801705832, 0.043617034,
                1.20577216300413, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.WhiteOak, new[] {
                12.2689010358400, 0.801705832, 0.043617034,
                1.09868928322313, 0.011483716, -0.007550999
            });
            x.Add(AcadianSpecies.WhitePine, new[] {
                14.3402527027570, 0.801705832, 0.043617034,
                1.26660741270646, 0.011483716, -0.007550999
            }); //WP
            x.Add(AcadianSpecies.WhiteSpruce, new[] {
                15.2790095040821, 0.801705832, 0.043617034,
                1.33358772412707, 0.011483716, -0.007550999
            }); //WS
            x.Add(AcadianSpecies.YellowBirch, new[] {
                11.3139713318874, 0.801705832, 0.043617034,
                0.869044769329682, 0.011483716, -0.007550999
            });

            // Runs after every explicit row has been added, so AssignSurrogateParameters sees the
            // complete table for each species the stand model knows.
            foreach (AcadianSpecies sp in StandModel.Species) {
                AcadianSpecies.AssignSurrogateParameters(sp, x);
            }

            // Stored only after the surrogate pass, so no other method of this class sees a
            // partially filled table.
            SpeciesCoeff = x;

            #endregion
        }

        #endregion



        #region Methods

        #region Model-specific methods

        /// <summary>
        /// With withCycleGrowth set, only the diameter is taken from the cycle's end; ClimateIndex,
        /// CCF and BAL still come from the tree's and stand's current values.
        /// </summary>
        public override double Variant_PredictHeight(AcadianTree tree,
                                                     bool withCycleGrowth = false) {
            var c = SpeciesCoeff[tree.Species];
            var dbh = withCycleGrowth ? tree.DBH_AtCycleEnd() : tree.DBH;

            // The 1.37 offset is breast height, so a tree with zero DBH gives 1 - exp(0) = 0, 0
            // raised to a positive exponent is 0, and the result is exactly 1.37. The +1 inside
            // the log keeps it defined at CCF = 0, where ln(1) = 0 leaves the exponent as c[3] +
            // c[5]·BAL. For beech at DBH 20: c[2]·dbh = 0.8723, exp(-0.8723) ≈ 0.418, so the base
            // is about 0.582. Raising it to the exponent and scaling by c[0] + ClimateIndex^c[1]
            // gives the height above breast height.
            var ht = 1.37 + (c[0] + Math.Pow(tree.Stand.ClimateIndex, c[1]))
                          * (Math.Pow(1.0 - Math.Exp(-(c[2] * dbh)),
                                      c[3]
                                                + (c[4] * Math.Log(tree.Stand.CCF + 1.0))
                                                + (c[5] * tree.BAL)));

            return ht;
        }

        #endregion

        #endregion
    }
}
