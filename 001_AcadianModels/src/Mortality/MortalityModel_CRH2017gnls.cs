using System;
using SOLTAZO.CommonModels;

namespace SOLTAZO.AcadianModels.Mortality
{
    /// <summary>
    /// Acadian GNLS Annual Mortality Model
    /// </summary>
    // ReSharper disable once InconsistentNaming
    internal sealed class MortalityModel_CRH2017gnls : BaseMortalityModel
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MortalityModel_CRH2017gnls"/> class.
        /// </summary>
        /// <param name="parent">The Acadian stand model of this instance.</param>
        public MortalityModel_CRH2017gnls(AcadianStandModel parent)
            : base(parent)
        {
            // The delegates set here live on the AcadianSpecies instances rather than on this
            // model, so constructing it replaces whatever mortality functions those species
            // carried.
            AssignModels();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Explicit species-to-equation map. Several species share one equation: Spruce and
        /// RedSpruce, PitchPine and JackPine, BalsamPoplar and Poplar, GreenAsh and Ash, both
        /// hornbeams, Apple and OtherHardwood, ChokeCherry and Unknown, and the four shrubs on
        /// Predict_ALNUS.
        /// </summary>
        private void AssignModels()
        {
            // Must run first. AssignSurrogateModels treats any non-null delegate as already set,
            // so functions left from an earlier assignment would otherwise survive.
            ClearModels();
            AcadianSpecies.BalsamFir.PredictMortalityRate = AnnualMortProbEquations.Predict_Fir;
            // The genus-level Spruce entry takes the red spruce equation.
            AcadianSpecies.Spruce.PredictMortalityRate = AnnualMortProbEquations.Predict_RedSpruce;
            AcadianSpecies.WhiteSpruce.PredictMortalityRate = AnnualMortProbEquations.Predict_WhiteSpruce;
            AcadianSpecies.RedSpruce.PredictMortalityRate = AnnualMortProbEquations.Predict_RedSpruce;
            AcadianSpecies.BlackSpruce.PredictMortalityRate = AnnualMortProbEquations.Predict_BlackSpruce;
            AcadianSpecies.NorwaySpruce.PredictMortalityRate = AnnualMortProbEquations.Predict_NorwaySpruce;
            AcadianSpecies.WhitePine.PredictMortalityRate = AnnualMortProbEquations.Predict_WhitePine;
            AcadianSpecies.RedPine.PredictMortalityRate = AnnualMortProbEquations.Predict_RedPine;
            AcadianSpecies.JackPine.PredictMortalityRate = AnnualMortProbEquations.Predict_JackPine;
            // Predict_ScotsPine hands trees of dbh 50 and over to the red pine equation.
            AcadianSpecies.ScotchPine.PredictMortalityRate = AnnualMortProbEquations.Predict_ScotsPine;
            // PitchPine shares the jack pine equation.
            AcadianSpecies.PitchPine.PredictMortalityRate = AnnualMortProbEquations.Predict_JackPine;
            AcadianSpecies.Tamarack.PredictMortalityRate = AnnualMortProbEquations.Predict_EasternLarch;
            // Larch and Tamarack have separate functions with identical coefficients; only their
            // ramp start differs (34.8 against 35.3).
            AcadianSpecies.Larch.PredictMortalityRate = AnnualMortProbEquations.Predict_Larch;
            AcadianSpecies.EasternHemlock.PredictMortalityRate = AnnualMortProbEquations.Predict_EasternHemlock;
            AcadianSpecies.WhiteCedar.PredictMortalityRate = AnnualMortProbEquations.Predict_WhiteCedar;
            AcadianSpecies.RedMaple.PredictMortalityRate = AnnualMortProbEquations.Predict_RedMaple;
            AcadianSpecies.SugarMaple.PredictMortalityRate = AnnualMortProbEquations.Predict_SugarMaple;
            AcadianSpecies.StripedMaple.PredictMortalityRate = AnnualMortProbEquations.Predict_StripedMaple;
            AcadianSpecies.MountainMaple.PredictMortalityRate = AnnualMortProbEquations.Predict_MountainMaple;
            AcadianSpecies.YellowBirch.PredictMortalityRate = AnnualMortProbEquations.Predict_YellowBirch;
            AcadianSpecies.WhiteBirch.PredictMortalityRate = AnnualMortProbEquations.Predict_PaperBirch;
            AcadianSpecies.GrayBirch.PredictMortalityRate = AnnualMortProbEquations.Predict_GreyBirch;
            AcadianSpecies.Poplar.PredictMortalityRate = AnnualMortProbEquations.Predict_Poplar;
            AcadianSpecies.QuakingAspen.PredictMortalityRate = AnnualMortProbEquations.Predict_QuakingAspen;
            AcadianSpecies.BigtoothAspen.PredictMortalityRate = AnnualMortProbEquations.Predict_BigAspen;
            // BalsamPoplar takes the general Poplar equation, whose taper, zone and removal terms
            // therefore apply to it.
            AcadianSpecies.BalsamPoplar.PredictMortalityRate = AnnualMortProbEquations.Predict_Poplar;
            AcadianSpecies.AmericanBeech.PredictMortalityRate = AnnualMortProbEquations.Predict_AmericanBeech;
            AcadianSpecies.Ash.PredictMortalityRate = AnnualMortProbEquations.Predict_Ash;
            AcadianSpecies.WhiteAsh.PredictMortalityRate = AnnualMortProbEquations.Predict_WhiteAsh;
            AcadianSpecies.BlackAsh.PredictMortalityRate = AnnualMortProbEquations.Predict_BlackAsh;
            AcadianSpecies.GreenAsh.PredictMortalityRate = AnnualMortProbEquations.Predict_Ash;
            AcadianSpecies.Oak.PredictMortalityRate = AnnualMortProbEquations.Predict_Oak;
            AcadianSpecies.RedOak.PredictMortalityRate = AnnualMortProbEquations.Predict_RedOak;
            AcadianSpecies.AmericanHornbeam.PredictMortalityRate = AnnualMortProbEquations.Predict_Ironwood;
            AcadianSpecies.EasternHophornbeam.PredictMortalityRate = AnnualMortProbEquations.Predict_Ironwood;
            AcadianSpecies.PinCherry.PredictMortalityRate = AnnualMortProbEquations.Predict_PinCherry;
            AcadianSpecies.BlackCherry.PredictMortalityRate = AnnualMortProbEquations.Predict_BlackCherry;
            // ChokeCherry and Unknown both fall to the small-tree equation.
            AcadianSpecies.ChokeCherry.PredictMortalityRate = AnnualMortProbEquations.Predict_SmallTree;
            AcadianSpecies.Willow.PredictMortalityRate = AnnualMortProbEquations.Predict_Willow;
            AcadianSpecies.Apple.PredictMortalityRate = AnnualMortProbEquations.Predict_OH;
            AcadianSpecies.MountainAsh.PredictMortalityRate = AnnualMortProbEquations.Predict_Sorbus;
            AcadianSpecies.Alder.PredictMortalityRate = AnnualMortProbEquations.Predict_ALNUS;
            AcadianSpecies.Serviceberry.PredictMortalityRate = AnnualMortProbEquations.Predict_ALNUS;
            AcadianSpecies.Dogwood.PredictMortalityRate = AnnualMortProbEquations.Predict_ALNUS;
            AcadianSpecies.Hawthorn.PredictMortalityRate = AnnualMortProbEquations.Predict_ALNUS;
            AcadianSpecies.OtherHardwood.PredictMortalityRate = AnnualMortProbEquations.Predict_OH;
            AcadianSpecies.Unknown.PredictMortalityRate = AnnualMortProbEquations.Predict_SmallTree;

            // Must come after every explicit assignment, because only species still null are given
            // a surrogate.
            AssignSurrogateModels();
        }

        /// <summary>
        /// Leaves every species in AcadianSpecies.List without a function until AssignModels fills
        /// them in.
        /// </summary>
        private void ClearModels()
        {
            foreach (AcadianSpecies s in AcadianSpecies.List)
            {
                s.PredictMortalityRate = null;
            }
        }

        /// <summary>
        /// Any species in AcadianSpecies.List still without a function takes its surrogate's
        /// delegate.
        /// </summary>
        private void AssignSurrogateModels()
        {
            foreach (AcadianSpecies s in AcadianSpecies.List)
            {
                if (s.PredictMortalityRate == null)
                {
                    // The predicate asks for a surrogate that already has a function; a null
                    // result means none qualified.
                    var sur = AcadianSpecies.GetSurrogate(s, x => x.PredictMortalityRate != null);
                    if (sur != null)
                    {
                        s.PredictMortalityRate = sur.PredictMortalityRate;
                    }
                    else
                    {
                        // Construction fails outright rather than leaving a species whose null
                        // delegate would throw when SetBackgroundRates calls it.
                        throw new VariantException("Failed to assign Height imputation function for species '{0}'", s);
                    }
                }
            }
        }
        #endregion

        #region IMortality Interface

        /// <summary>
        /// Ceiling of 0.15 per year for every rate the equations return; the large-tree ramp also
        /// tops out here.
        /// </summary>
        private const double MaxLargeTreeMR = 0.15D;
        /// <summary>
        /// Calculate background mortality rates.
        /// </summary>
        /// <param name="stand">The stand.</param>
        public override void SetBackgroundRates(AcadianStand stand)
        {
            // Removes MGMT flag for planted only stands
            if (stand.Age >= 50 && stand.Management == AcadianManagement.Plant)
                stand.Management = AcadianManagement.None;

            // Clearcut and PCT flags end at stand age 40, and Plant at 50. These writes change the
            // stand itself and must precede the tree loop, because the equations read
            // stand.Management for their Harvested term.
            if (stand.Age >= 40)
            {
                if (stand.Management == AcadianManagement.Clearcut || stand.Management == AcadianManagement.PCT)
                    stand.Management = AcadianManagement.None;
            }

            foreach (var tree in stand.Trees)
            {
                // Dispatches through the delegate set in AssignModels, so the equation used
                // depends on which model was constructed last.
                var mr = ((AcadianSpecies)tree.Species).PredictMortalityRate(tree);

                // A negative rate is floored at 0 before the stochastic or periodic step sees it.
                if (mr < 0)
                    mr = 0;

                // Random mode draws per tree through GetStochasticMortalityRate. In the fixed
                // mode, trees with fewer than 0.5 stems still get a draw from MainModel.Random:
                // their periodic rate is compared with it and the rate becomes 1 or 0. All other
                // trees keep the annual rate.
                if (MainModel.IsRandom)
                {
                    // get random value
                    mr = tree.GetStochasticMortalityRate(mr);
                }
                else
                {
                    // Model output greater than 95% (random uniform) would result in a tree death at the current
                    // cycle length. Because we have a fixed random number, we have to be creative here...
                    if (tree.Stems < 0.50)
                    {
                        // periodic model implementation
                        if (tree.Stand.Cycle.GetPeriodicRate(mr) > MainModel.Random.NextDouble())
                            mr = 1;
                        else
                            mr = 0;
                    }
                }

                // Holds the annual rate, a stochastic result, or 0 or 1 for fractional-stem trees
                // in the fixed mode.
                tree.MortalityRate = mr;
            }
        }

        #endregion

        /// <summary>
        /// Functions that predict species specific probability of annual mortality. 
        /// MR = (1/ (1 + exp(-x)))
        /// </summary>
        private static class AnnualMortProbEquations
        {
            /// <summary>
            /// Balsam fir. Linear predictor and logistic, an extra reduction in zone NB, the 0.15
            /// cap, then the large-tree ramp from dbh 31.
            /// </summary>
            public static double Predict_Fir(AcadianTree tree)
            {
                var dbh = tree.DBH;

                // The floor keeps Log10(dbh + 10) at 1.097 or more, so the BAL ratio never divides
                // by zero, and it gives smaller trees the rate of a 2.5 tree. tree.Height is still
                // the real one.
                if (dbh < 2.5)
                    dbh = 2.5;

                // Harvested is 1 for Plant or PCT stands and 0 otherwise. Because
                // SetBackgroundRates clears those flags by age first, older stands get 0.
                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                  tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                // For fir the effect stays full up to dbh 20 and falls linearly to zero at 30.
                // Example: dbh 25 gives (30 - 25) / 10 = 0.5.
                if (Harvested > 0)
                {
                    if (dbh >= 30.0) // start to turn off at 20
                        Harvested = 0.0;
                    else if (dbh > 20)
                        Harvested = Harvested * (30.0 - dbh) / (30.0 - 20);
                }


                // Zone dummies count only from dbh 9. The removal term is the percent of basal
                // area removed: BasalArea 30 and BasalArea_AfterCut 21 give 30. It is 0 while QMD
                // is 3 or less. Fir adds a linear BAL term beside BAL / Log10(dbh + 10).
                var p = -6.83328703152469 + 0.326668800305249 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + 0.862756463205972 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.215576139050903 * Math.Sqrt(dbh) + 0.208690274031923 * tree.Height + 0.365385985078011 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0327413243034575 * tree.Stand.BasalArea + -0.227047523119768 * tree.BAL + -0.656744169295621 * Harvested + 0.0167079757546278 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0) + -1.18710510409168E-05 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0);

                // The logistic gives an annual probability: a predictor of -4 yields 1 / (1 +
                // 54.6) = 0.018. A very negative predictor yields 0, not NaN.
                p = 1.0 / (1.0 + Math.Exp(-p));


                // June 2020
                if (tree.Stand.Zone == AcadianZones.NB && dbh >= 15)
                {
                    // The multiplier runs from 0.92625 at dbh 15 to 0.9105 at dbh 40 and beyond.
                    // It applies before the cap.
                    p *= -0.00063 * Math.Min(dbh, 40) + 0.9357;
                }
                
                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020
                var startCurve = 31.0d;
                // The ramp floor p02 rises from 0 at startCurve to the cap at MaxDBH, and p
                // becomes the larger of the two. Example with MaxDBH 61: dbh 46 gives 0.15 × 15 /
                // 30 = 0.075. The ramp needs MaxDBH above startCurve.
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    // Past MaxDBH p02 exceeds 0.15, so the cap is applied again.
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Black spruce. Removal enters only as its square. The ramp starts at 29.4.
            /// </summary>
            public static double Predict_BlackSpruce(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant || 
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    // The effect fades from dbh 25 to zero at 50. Example: dbh 37.5 gives 0.5.
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -5.27724417500234 + 0.37006509938277 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + 0.866798458103123 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + -0.247095875519607 * Math.Sqrt(dbh) + 0.09987394760069 * tree.Height + 0.132511103510164 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0501277825560668 * tree.Stand.BasalArea + -0.132173150499384 * Harvested + 0.000205171204496736 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020
                var startCurve = 29.4d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves both RedSpruce and the genus Spruce. Same terms as black spruce; the ramp
            /// starts at 44.5.
            /// </summary>
            public static double Predict_RedSpruce(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -4.49631230778637 + -0.0262718560806997 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + 0.31454655448766 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + -0.178416164731056 * Math.Sqrt(dbh) + 0.0591515777057253 * tree.Height + 0.110507820801679 * (tree.BAL / Math.Log10(dbh + 10)) + -0.060029965246831 * tree.Stand.BasalArea + -0.735621786374607 * Harvested + 0.000295686301963124 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));
                

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020
                var startCurve = 44.5d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Red maple. Large negative sqrt(dbh) slope (-1.22) and a Harvested weight of -0.884.
            /// The ramp starts at 42.
            /// </summary>
            public static double Predict_RedMaple(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -1.83293983094493 + -0.119753847561315 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.532018138889789 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + -1.2218988086209 * Math.Sqrt(dbh) + 0.086077748359888 * tree.Height + 0.0837005415749817 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0273045596425836 * tree.Stand.BasalArea + -0.884262607638495 * Harvested + 0.000127318063575538 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));
                

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020
                var startCurve = 42.0d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// White spruce. Adds a linear BAL term and both linear and squared removal terms. The
            /// ramp starts at 39.1.
            /// </summary>
            public static double Predict_WhiteSpruce(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -8.37144396137904 + 0.0354513875157578 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + 0.331178415347759 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.742005190375741 * Math.Sqrt(dbh) + 0.0828217895830754 * tree.Height + 0.684006440874762 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0472879582975221 * tree.Stand.BasalArea + -0.410471045158207 * tree.BAL + -0.357409472232047 * Harvested + -0.0198715366504333 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0) + 0.000339009302579056 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));
              

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020
                var startCurve = 39.1d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves WhiteBirch. Linear plus squared removal and a linear BAL term. The ramp
            /// starts at 35.1.
            /// </summary>
            public static double Predict_PaperBirch(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -5.29004676368374 + 0.50094815588386 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.107264764980309 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.660890413262729 * Math.Sqrt(dbh) + -0.095195162491427 * tree.Height + 0.240913111202495 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0404770285434006 * tree.Stand.BasalArea + -0.123259442196546 * tree.BAL + -0.569047142252669 * Harvested + 0.0164798181634032 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0) + -3.8658425015481E-05 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020
                var startCurve = 35.1d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Sugar maple. It has the largest Harvested weight here (-1.508) and removal as a
            /// square only. The ramp starts at 55.9.
            /// </summary>
            public static double Predict_SugarMaple(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -0.576548833428376 + -0.251240598234451 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.561897248299909 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + -1.58844402215855 * Math.Sqrt(dbh) + 0.0779016866830116 * tree.Height + 0.0656815930069705 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0194860815579606 * tree.Stand.BasalArea + -1.50778912137684 * Harvested + 0.00012791209920845 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020
                var startCurve = 55.9d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Yellow birch has no Harvested term, so the management flags do not affect it, and
            /// removal enters linearly only. The ramp starts at 57.4.
            /// </summary>
            public static double Predict_YellowBirch(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -3.25358916200666 + -0.164074529610361 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.910439568767732 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.533726320898353 * Math.Sqrt(dbh) + -0.302218414888159 * tree.Height + 0.0332646326424984 * (tree.BAL / Math.Log10(dbh + 10)) + -0.00667860963587986 * tree.Stand.BasalArea + 0.0159388064872275 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020
                var startCurve = 57.4d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves Tamarack. Its coefficients match Predict_Larch exactly, so editing one does
            /// not change the other. The ramp starts at 35.3.
            /// </summary>
            public static double Predict_EasternLarch(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -7.09556789868841 + -0.241054528677052 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.535433158386919 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.820638608893799 * Math.Sqrt(dbh) + -0.0281814672377853 * tree.Height + 0.66415442008902 * (tree.BAL / Math.Log10(dbh + 10)) + -0.00740794147161069 * tree.Stand.BasalArea + -0.432137585991792 * tree.BAL + -0.937626728047552 * Harvested + -0.0316518688708684 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0) + 0.000661515850880445 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020
                var startCurve = 35.3d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// American beech. No Harvested term, and the stand basal area slope is positive
            /// (0.00195). The ramp starts at 57.4 would be wrong; it starts at 42.2.
            /// </summary>
            public static double Predict_AmericanBeech(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -4.69369498496747 + -0.373646537692522 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.69731370596706 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.538564533100407 * Math.Sqrt(dbh) + -0.0858505048456673 * tree.Height + 0.0198470585376528 * (tree.BAL / Math.Log10(dbh + 10)) + 0.00195409623840103 * tree.Stand.BasalArea + 0.0143605124470698 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020
                var startCurve = 42.2d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }


            /// <summary>
            /// Serves JackPine and PitchPine. No zone or management terms: dbh^1.5, dbh, height, a
            /// BAL × dbh interaction and ln(QMD + 1). The ramp starts at 29.8.
            /// </summary>
            public static double Predict_JackPine(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                // Adding 1 keeps the log defined and zero at QMD 0. Example: QMD 15 gives ln 16 =
                // 2.773.
                var p = -9.40499264361222 + 0.0427606219434771 * Math.Pow(dbh, 1.5) + -0.226561298497698 * dbh + -0.179501657126455 * tree.Height + -0.00541438528144522 * tree.BAL * dbh + 0.149801681357324 * tree.BAL + 2.50688125743218 * Math.Log(tree.Stand.QMD + 1);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 29.8d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// White pine. The only equation here with a positive Harvested weight (0.238). dbh is
            /// clamped to 70 before use.
            /// </summary>
            public static double Predict_WhitePine(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                // Prevent negative mortality rates
                if (dbh > 70) dbh = 70;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -4.83497671187912 + 0.404393321584372 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.143507569035516 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + -0.174023710011337 * Math.Sqrt(dbh) + 0.0292363543393257 * tree.Height + 0.204811530309141 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0153283885876238 * tree.Stand.BasalArea + -0.0968395190179517 * tree.BAL + 0.238127257491595 * Harvested;
                
                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 65.3d;
                // The ramp uses the clamped dbh, so it stops rising at 70, where p02 is 0.15 × 4.7
                // / (MaxDBH - 65.3).
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Quaking aspen. Linear and squared removal terms and a linear BAL term. The ramp
            /// starts at 45.1.
            /// </summary>
            public static double Predict_QuakingAspen(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -4.99515086955743 + 0.15278429446625 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.28112049779067 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.704749236540385 * Math.Sqrt(dbh) + -0.0792151251782368 * tree.Height + 0.338530596086648 * (tree.BAL / Math.Log10(dbh + 10)) + -0.048383659169625 * tree.Stand.BasalArea + -0.163215028225473 * tree.BAL + -0.779409701861715 * Harvested + -0.0192459476397289 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0) + 0.000432665493145568 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 45.1d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Red pine. Same form as jack pine, with a positive height slope. It also receives
            /// Scots pine trees of dbh 50 and over. The ramp starts at 38.8.
            /// </summary>
            public static double Predict_RedPine(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -7.62210083894218 + 0.0622993253235097 * Math.Pow(dbh, 1.5) + -0.583440435905003 * dbh + 0.0911468076468385 * tree.Height + -0.00308569272422703 * tree.BAL * dbh + 0.056546837241411 * tree.BAL + 2.16082409054966 * Math.Log(tree.Stand.QMD + 1);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 38.8d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves WhiteCedar. Same form as jack pine, with a smaller QMD weight (0.924). The
            /// ramp starts at 47.1.
            /// </summary>
            public static double Predict_WhiteCedar(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -6.98388941976892 + -0.0047188039931657 * Math.Pow(dbh, 1.5) + 0.0690080090984721 * dbh + -0.118811582677091 * tree.Height + -0.00259362992565489 * tree.BAL * dbh + 0.0400029831214134 * tree.BAL + 0.924298351236572 * Math.Log(tree.Stand.QMD + 1);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 47.1d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Eastern hemlock. Four terms only: intercept, dbh^1.5, dbh and BAL, so stand density,
            /// zone and management do not affect it. Example: dbh 20 with BAL 0 gives a predictor
            /// of -6.014 and a rate of about 0.0024.
            /// </summary>
            public static double Predict_EasternHemlock(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -4.25784175096981 + 0.0191140014375521 * Math.Pow(dbh, 1.5) + -0.173294209832162 * dbh + 0.0192809248651752 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 60.6d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves GrayBirch. No removal term. The ramp starts at 21.
            /// </summary>
            public static double Predict_GreyBirch(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -5.19936956637153 + 0.113385082525973 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.563740880388911 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 1.19327699870449 * Math.Sqrt(dbh) + -0.175182143558231 * tree.Height + 0.194846797856127 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0556948524067104 * tree.Stand.BasalArea + -0.0581031428694255 * tree.BAL + -0.888448600199246 * Harvested;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 21.0d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// White ash. Four-term form (dbh^1.5, dbh, BAL). The ramp starts at 44.5.
            /// </summary>
            public static double Predict_WhiteAsh(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -2.95522899949939 + 0.0339407013978146 * Math.Pow(dbh, 1.5) + -0.312602230792745 * dbh + 0.0213343589610636 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 44.5d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Norway spruce. Same terms as white spruce with different weights. The ramp starts at
            /// 34.9.
            /// </summary>
            public static double Predict_NorwaySpruce(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                // The trailing -0.49197 adds to the leading constant, giving an effective
                // intercept of -8.82703.
                var p = -8.33505980279956 + 0.0706259958595516 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + 0.329436170905825 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.718940010193029 * Math.Sqrt(dbh) + 0.0863138014647081 * tree.Height + 0.688433933312217 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0457632196670719 * tree.Stand.BasalArea + -0.415400340115392 * tree.BAL + -0.36407409253555 * Harvested + -0.020470725473825 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0) + 0.00034953728358557 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0) + -0.491970179377871;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 34.9d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Red oak. Four-term form. The ramp starts at 52.7.
            /// </summary>
            public static double Predict_RedOak(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -2.8197332073533 + 0.0205430254273834 * Math.Pow(dbh, 1.5) + -0.218696655429439 * dbh + 0.0189833628918787 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 52.7d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Striped maple. All slopes are positive, so the predictor rises with dbh and BAL. The
            /// ramp starts at 21.2.
            /// </summary>
            public static double Predict_StripedMaple(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -3.31054427914199 + 0.0103790566837315 * Math.Pow(dbh, 1.5) + 0.00670721304483258 * dbh + 0.00466522275587722 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 21.2d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Pin cherry. Has zone and management terms but no removal term. The ramp starts at
            /// 21.7.
            /// </summary>
            public static double Predict_PinCherry(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    // This taper divides by 50 rather than 30: Harvested is 1 below dbh 20, 0.6 at
                    // 20, 0.3 at 35 and 0 at 50.
                    if (dbh >= 50) // start to turn off at 20
                        Harvested = 0.0;
                    else if (dbh >= 20)
                        Harvested = Harvested * (50 - dbh) / (50);
                }

                var p = -3.26192104285651 + 0.582212338021978 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.262597497283611 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.172388561804768 * Math.Sqrt(dbh) + -0.0153396647856031 * tree.Height + 0.218737078450907 * (tree.BAL / Math.Log10(dbh + 10)) + -0.032471116436377 * tree.Stand.BasalArea + -0.108864158275129 * tree.BAL + -0.760957627236707 * Harvested;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 21.7d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }


            /// <summary>
            /// Serves BigtoothAspen. Four-term form. The ramp starts at 49.4.
            /// </summary>
            public static double Predict_BigAspen(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -2.73755389587481 + 0.0328454106648354 * Math.Pow(dbh, 1.5) + -0.256741704320461 * dbh + 0.0337013771432784 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 49.4d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves MountainMaple. Four-term form.
            /// </summary>
            public static double Predict_MountainMaple(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                // Larger trees are all evaluated as dbh 15, so they share the rate of a 15 tree.
                if (dbh > 15) dbh = 15;

                var p = -2.687995413488 + -0.0309508468033471 * Math.Pow(dbh, 1.5) + 0.142445820778873 * dbh + 0.00234225335083279 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 15d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves AmericanHornbeam and EasternHophornbeam. Four-term form. The ramp starts at
            /// 28.2.
            /// </summary>
            public static double Predict_Ironwood(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -2.82387937869168 + 0.125439973432734 * Math.Pow(dbh, 1.5) + -0.70354493105934 * dbh + 0.0506998841676966 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 28.2d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves ScotchPine. Four-term form with a negative dbh^1.5 slope.
            /// </summary>
            public static double Predict_ScotsPine(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                // Hands the whole tree to Predict_RedPine, which reads tree.DBH itself. This
                // equation's own ramp from 36.3 therefore covers only dbh up to 50.
                if (dbh >= 50) // use red pine
                    return Predict_RedPine(tree);

                var p = -8.18674164611691 + -0.128764810096985 * Math.Pow(dbh, 1.5) + 0.618663676636421 * dbh + 0.101162953846686 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 36.3d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Black ash. Four-term form. The ramp starts at 33.
            /// </summary>
            public static double Predict_BlackAsh(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -3.04449199320431 + 0.0404084271759396 * Math.Pow(dbh, 1.5) + -0.228603783077952 * dbh + 0.00630023513301366 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 33d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            public static double Predict_BalsamPoplar(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                if (dbh >= 50)  // use Poplar
                    return Predict_Poplar(tree);

                var p = -2.58568212684167 + -0.00963614485337604 * Math.Pow(dbh, 1.5) + -0.0535528229914531 * dbh + 0.0252701840776237 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 54.5d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves Alder, Serviceberry, Dogwood and Hawthorn. It has the lowest ramp start here,
            /// 11.3.
            /// </summary>
            public static double Predict_ALNUS(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -1.53887631169271 + 0.0807132404168674 * Math.Pow(dbh, 1.5) + -0.3432556486368 * dbh + 0.0124034752707931 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 11.3d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Black cherry. Four-term form. The ramp starts at 33.7.
            /// </summary>
            public static double Predict_BlackCherry(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -2.46395381273329 + 0.0142316444928338 * Math.Pow(dbh, 1.5) + -0.138449125383001 * dbh + 0.0244720680545636 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 33.7d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Willow. Four-term form.
            /// </summary>
            public static double Predict_Willow(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                // Larger willows are all evaluated as dbh 20.
                if (dbh > 20) dbh = 20;

                var p = -2.44433127831875 + -0.0299559868477924 * Math.Pow(dbh, 1.5) + 0.152661273917474 * dbh + 0.00519663486993403 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 29.5d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            public static double Predict_Acer(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -4.64392579414204 + -0.220568213521671 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.719072383916859 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.813037920240586 * Math.Sqrt(dbh) + -0.247218130298499 * tree.Height + 0.165250529312277 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0273032788370754 * tree.Stand.BasalArea + -0.0663587938482329 * tree.BAL + -0.951740765224901 * Harvested + 0.00950082240540876 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0) + 1.20649951727467E-05 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 47.8d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            public static double Predict_Birch(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -4.23375134469376 + 0.394684901633153 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.137052098841243 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.31294140228214 * Math.Sqrt(dbh) + -0.0882104800517335 * tree.Height + 0.137928609179444 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0336970440792701 * tree.Stand.BasalArea + -0.0539416582515266 * tree.BAL + -0.46025646059366 * Harvested + 0.0126515121030179 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0) + -1.68893312227075E-05 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 48.2d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            public static double Predict_Pine(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -5.51651899172011 + 0.348089022026026 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.188145868556719 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.11973742754851 * Math.Sqrt(dbh) + 0.0310042733858028 * tree.Height + 0.522515148137208 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0377349509133579 * tree.Stand.BasalArea + -0.308684171500131 * tree.BAL + -0.178836387487791 * Harvested;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 55.4d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves Poplar and BalsamPoplar. Linear and squared removal and a linear BAL term.
            /// The ramp starts at 46.
            /// </summary>
            public static double Predict_Poplar(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -4.81874707255167 + 0.126407622151757 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.435330873257455 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.675385068537394 * Math.Sqrt(dbh) + -0.0852725841129559 * tree.Height + 0.320013489833258 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0467649449923858 * tree.Stand.BasalArea + -0.152513502028183 * tree.BAL + -0.778588443875602 * Harvested + -0.0110385211956527 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0) + 0.000357610272781798 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 46d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves Larch. Same coefficients as Predict_EasternLarch; only the ramp start differs
            /// (34.8).
            /// </summary>
            public static double Predict_Larch(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                double Harvested = tree.Stand.Management == AcadianManagement.Plant ||
                                   tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

                if (Harvested > 0)
                {
                    if (dbh >= 50) // start to turn off at 25
                        Harvested = 0.0;
                    else if (dbh > 25)
                        Harvested = Harvested * (50 - dbh) / (50 - 25);
                }

                var p = -7.09556789868841 + -0.241054528677052 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.535433158386919 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.820638608893799 * Math.Sqrt(dbh) + -0.0281814672377853 * tree.Height + 0.66415442008902 * (tree.BAL / Math.Log10(dbh + 10)) + -0.00740794147161069 * tree.Stand.BasalArea + -0.432137585991792 * tree.BAL + -0.937626728047552 * Harvested + -0.0316518688708684 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0) + 0.000661515850880445 * ((tree.Stand.QMD > 3) ? Math.Pow(100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100, 2.0) : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 34.8d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves ChokeCherry and Unknown. No Harvested term, and removal enters linearly. The
            /// ramp starts at 20.4.
            /// </summary>
            public static double Predict_SmallTree(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -4.09917616928195 + -0.000294694940077477 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -0.872060323260933 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 1.20733790207295 * Math.Sqrt(dbh) + -0.21883744937913 * tree.Height + 0.0704093527351588 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0509022766280655 * tree.Stand.BasalArea + 0.0196315020283602 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 20.4d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves Ash and GreenAsh. No Harvested term, and the NS zone weight is large
            /// (-1.325). The ramp starts at 43.9.
            /// </summary>
            public static double Predict_Ash(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -4.04184344680885 + -0.533657493670673 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.ME)) ? 1 : 0) + -1.3250007123833 * (((dbh >= 9) & (tree.Stand.Zone == AcadianZones.NS)) ? 1 : 0) + 0.872336924893258 * Math.Sqrt(dbh) + -0.268964645872665 * tree.Height + 0.0776492460399225 * (tree.BAL / Math.Log10(dbh + 10)) + -0.0395437815814107 * tree.Stand.BasalArea + 0.014324691332069 * ((tree.Stand.QMD > 3) ? 100 - tree.Stand.BasalArea_AfterCut / tree.Stand.BasalArea * 100 : 0.0);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 43.9d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves the genus Oak. Four-term form. The ramp starts at 52.6.
            /// </summary>
            public static double Predict_Oak(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -2.74478626621388 + 0.020524119430444 * Math.Pow(dbh, 1.5) + -0.221552508508099 * dbh + 0.0174108895983428 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 52.6d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            public static double Predict_Cherry(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -2.40681036876337 + 0.0171724275333587 * Math.Pow(dbh, 1.5) + -0.113016051116379 * dbh + 0.0393031939277652 * tree.Height + -0.00100088435038265 * tree.BAL * dbh + 0.046914591246666 * tree.BAL + -0.365452209592498 * Math.Log(tree.Stand.QMD + 1);

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 27.7d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves Apple and OtherHardwood. Four-term form. The ramp starts at 32.4.
            /// </summary>
            public static double Predict_OH(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -3.34896713904642 + 0.0248068266276964 * Math.Pow(dbh, 1.5) + -0.17315545843983 * dbh + 0.033063452967372 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 32.4d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }

            /// <summary>
            /// Serves MountainAsh. Four-term form. The ramp starts at 29.1.
            /// </summary>
            public static double Predict_Sorbus(AcadianTree tree)
            {
                var dbh = tree.DBH;
                if (dbh < 2.5)
                    dbh = 2.5;

                var p = -3.32070313875561 + 0.0163602366750744 * Math.Pow(dbh, 1.5) + -0.0858672958969884 * dbh + 0.0294514337038133 * tree.BAL;

                p = 1.0 / (1.0 + Math.Exp(-p));

                // cap the mortality rate. Limits the maximum annual mortality rate to machinery damages.
                p = Math.Min(p, MaxLargeTreeMR);

                // if large then interpolate the rate of mortality from the max of the rate and the minus diameter
                // growth model.
                // 9-2020

                var startCurve = 29.1d;
                if (dbh >= startCurve)
                {
                    var maxDbh = tree.Species.MaxDBH;
                    var p02 = MaxLargeTreeMR * (dbh - startCurve) / (maxDbh - startCurve);
                    p = Math.Max(p, p02);
                    if (p >= MaxLargeTreeMR)
                    {
                        p = MaxLargeTreeMR;
                    }
                }

                return p;
            }
        }
    }
}
