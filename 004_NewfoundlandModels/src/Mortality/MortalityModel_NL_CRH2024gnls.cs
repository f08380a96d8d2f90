/*
 * Computes each tree's annual mortality rate for stands of the Newfoundland variant. The
 * constructor binds a predictor delegate onto each shared species object: balsam fir and black
 * spruce get the Newfoundland equations, the other listed species get Acadian-form equations, and
 * any species still unbound gets a surrogate's delegate. SetBackgroundRates first resets a stand's
 * management once it reaches age 50. It then calls each tree's species delegate, floors the result
 * at zero, and in random mode or for fractional stems converts it into a stochastic rate. Every
 * predictor follows the same pattern: a logit-scale linear predictor, a logistic transform, a cap
 * at MaxLargeTreeMR, and a DBH-based adjustment for large trees.
 */
using System;
using SOLTAZO.CommonModels;
using SOLTAZO.AcadianModels;

namespace SOLTAZO.NewfoundlandModels.Mortality
{
    /// <summary>
    /// The annual mortality model for the Newfoundland variant, based on the 2024 gnls equations.
    /// </summary>
    internal sealed class MortalityModel_NL_CRH2024gnls : BaseMortalityModel
    {
        /// <summary>
        /// The maximum large-tree annual mortality rate
        /// </summary>
        private const double MaxLargeTreeMR = 0.15;

        /// <summary>
        /// Initializes a new instance of the mortality model.
        /// </summary>
        /// <param name="parent">The parent stand.</param>
        public MortalityModel_NL_CRH2024gnls(
                NewfoundlandStandModel parent)
           : base(parent)
        {
            // Runs on every construction. The delegates it sets are on species objects reached
            // through static members of NewfoundlandSpecies, so building a new model rebinds the
            // predictors for every caller that reads those species. SetBackgroundRates depends on
            // this binding being done first.
            AssignModels();
        }
        #region Inititialize

        /// <summary>
        /// Assign target mortality models, using the Newfoundland variant.
        /// Implementations from the Acadian variant may be substituted
        /// </summary>
        private void AssignModels()
        {
            // Clearing first makes a null delegate mean "not bound by this model", and
            // AssignSurrogateModels relies on that. Without it, a delegate left from an earlier
            // setup would stay in place and no surrogate would be chosen for that species.
            ClearModels();

            // Balsam fir and black spruce are from Newfoundland variant
            NewfoundlandSpecies.BalsamFir.PredictMortalityRate =
                AnnualMortProbEquations_NewfoundlandVariant.Predict_Fir;
            // The Acadian class further down also contains fir and black spruce equations. These
            // two assignments bind the Newfoundland forms, which use stand age, QMD, a Labrador
            // flag and a planting term that fades with age.
            NewfoundlandSpecies.BlackSpruce.PredictMortalityRate =
                AnnualMortProbEquations_NewfoundlandVariant.Predict_BlackSpruce;

            // all other species are from Acadian variant
            NewfoundlandSpecies.WhiteSpruce.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_WhiteSpruce;
            // Each Acadian predictor is a static method bound as a delegate. The species object
            // passes the tree straight to it, and no state of this model instance is captured.
            NewfoundlandSpecies.RedSpruce.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_RedSpruce;
            // Norway spruce has the same term layout as white spruce, with different coefficients
            // and one extra constant added after the thinning terms.
            NewfoundlandSpecies.NorwaySpruce.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_NorwaySpruce;
            NewfoundlandSpecies.WhitePine.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_WhitePine;
            // Red pine and jack pine use a reduced form: dbh^1.5, dbh, BAL×DBH, BAL and ln(QMD +
            // 1). It has no basal-area, planting or thinning terms.
            NewfoundlandSpecies.RedPine.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_RedPine;
            NewfoundlandSpecies.JackPine.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_JackPine;
            // Tamarack is bound to Predict_EasternLarch, whose large-tree threshold is 35.3 cm.
            // Predict_Larch carries the same coefficients with a threshold of 34.8 cm.
            NewfoundlandSpecies.Tamarack.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_EasternLarch;

            // The hardwoods below mostly use the same sqrt(DBH), height, BAL, basal-area, planting
            // and thinning layout as the spruces; each predictor notes where it departs from that
            // layout.
            NewfoundlandSpecies.RedMaple.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_RedMaple;
            // Yellow birch's equation has no planting term and only a linear thinning term, so
            // management status does not affect it.
            NewfoundlandSpecies.YellowBirch.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_YellowBirch;
            // White birch is bound to the paper birch equation, which has a negative height
            // coefficient. Taller trees of equal DBH therefore get a lower rate.
            NewfoundlandSpecies.WhiteBirch.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_PaperBirch;
            // Quaking aspen keeps its own full equation. Bigtooth aspen's reduced equation,
            // Predict_BigAspen, is not bound to this species.
            NewfoundlandSpecies.QuakingAspen.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_QuakingAspen;
            // Balsam poplar is bound to the general Predict_Poplar equation for all diameters.
            // Predict_BalsamPoplar is a separate method that switches to Predict_Poplar only at 50
            // cm and above.
            NewfoundlandSpecies.BalsamPoplar.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_Poplar;
            // Other hardwood uses the three-term reduced form (dbh^1.5, dbh, BAL). It ignores
            // height, stand basal area, planting and thinning.
            NewfoundlandSpecies.OtherHardwood.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_OH;
            // Alder uses the same reduced three-term form as other hardwood, with its own
            // coefficients and a low large-tree threshold of 11.3 cm.
            NewfoundlandSpecies.Alder.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_ALNUS;
            // The Unknown species gets Predict_SmallTree. That equation uses sqrt(DBH), height,
            // BAL, basal area and a linear thinning term, but no planting term.
            NewfoundlandSpecies.Unknown.PredictMortalityRate =
                AnnualMortProbEquations_AcadianVariant.Predict_SmallTree;

            // Assign fall back species models
            AssignSurrogateModels();
        }

        /// <summary>
        /// Removes the Big Tree models for specific species.
        /// </summary>
        private void ClearModels()
        {
            // remove all the big tree equations
            foreach (NewfoundlandSpecies sp in NewfoundlandSpecies.List)
            {
                // Every species is nulled, including those reassigned immediately after, so the
                // surrogate pass finds exactly the species that AssignModels leaves unbound.
                sp.PredictMortalityRate = null;
            }
        }

        /// <summary>
        /// Assigns the surrogate models to unassigned species.
        /// </summary>
        private void AssignSurrogateModels()
        {
            // check for unassigned species, and assign surrogates.
            foreach (NewfoundlandSpecies sp in NewfoundlandSpecies.List)
            {
                // Only species with no delegate are touched. Species bound in AssignModels keep
                // their own equation even if a surrogate rule would pick another.
                if (sp.PredictMortalityRate == null)
                {
                    // The predicate accepts any species that already has a delegate. A species
                    // given a surrogate earlier in this same loop also qualifies, so the order of
                    // NewfoundlandSpecies.List can affect which delegate is copied.
                    NewfoundlandSpecies surrogate =
                        NewfoundlandSpecies.List.GetSurrogate(
                            sp,
                            x => x.PredictMortalityRate != null);

                    // A null surrogate means no species passing the predicate was returned for
                    // this one.
                    if (surrogate != null)
                    {
                        // The delegate reference is copied, not the surrogate species itself.
                        // Later rebinding of the surrogate species does not change this species.
                        sp.PredictMortalityRate = surrogate.PredictMortalityRate;
                    }
                    else
                    {
                        // Construction fails here instead of leaving a null delegate. A null
                        // delegate would otherwise throw when SetBackgroundRates invokes it for a
                        // tree of this species.
                        throw new VariantException(
                            "Failed to assign Height imputation function for species '{0}'",
                            sp);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets MortalityRate on every tree of the stand for one step. The constructor must already
        /// have bound the delegates. Management resets happen before the tree loop, so every tree
        /// in this call sees the same management value.
        /// </summary>
        public override void SetBackgroundRates(NewfoundlandStand stand)
        {
            // drop the plant management treatment at stand age 50+
            if ((stand.Age >= 50) &&
                ((stand.Management == NewfoundlandManagement.Plant)))
            {
                // From age 50, a planted stand is treated as unmanaged. The predictors read
                // tree.Stand.Management, so their planting term is switched off. The change is
                // written to the stand itself and persists into later steps.
                stand.Management = NewfoundlandManagement.None;
            }

            // Clearcut and PCT get the same age-50 reset. After both blocks, a stand aged 50 or
            // more reaches the tree loop with none of Plant, Clearcut or PCT. For example, a PCT
            // stand at age 52 becomes None, and the predictors then use planted = 0.
            if (stand.Age >= 50)
            {
                if ((stand.Management == NewfoundlandManagement.Clearcut) ||
                    (stand.Management == NewfoundlandManagement.PCT))
                {
                    stand.Management = NewfoundlandManagement.None;
                }
            }


            // Implement the desired function on the trees of this stand.
            foreach (NewfoundlandTree tree in stand.Trees)
            {
                // compute the standard mortality rate
                double mr = ((NewfoundlandSpecies)tree.Species).PredictMortalityRate(tree);

                // A negative rate is treated as no mortality, so the stochastic and
                // fractional-stem steps below always start from a value of zero or more.
                if (mr < 0.0)
                {
                    mr = 0;
                }

                // Random mode replaces the expected rate with a tree-specific stochastic one. The
                // fractional-stem branch below runs only when random mode is off, even though it
                // also draws from MainModel.Random.
                if (MainModel.IsRandom)
                {
                    // compute the random mortality rate using a random Ln mortality multiplier:
                    mr = tree.GetStochasticMortalityRate(mr);
                }
                else if (tree.Stems < 0.5)
                {
                    // if a fractional stem, then compute the random mortlality rate based on cycle time
                    // and a random number between 0 and 1
                    if (tree.Stand.Cycle.GetPeriodicRate(mr) > MainModel.Random.NextDouble())
                    {
                        // In deterministic runs, a record with under half a stem is resolved
                        // all-or-nothing: the rate over the cycle is compared with a uniform draw.
                        // For example, a periodic rate of 0.30 with a draw of 0.22 gives mr = 1.
                        mr = 1; // basically simulate their death
                    }
                    else
                    {
                        // If the draw is at or above the periodic rate (say 0.45 against 0.30),
                        // the record survives this step whole, with zero mortality, instead of
                        // being reduced by an expected rate.
                        mr = 0;
                    }


                }

                // Records with half a stem or more in deterministic mode keep the floored expected
                // annual rate. The rate is only stored here; Stems is not changed by this method.
                tree.MortalityRate = mr;
            }

        }

        #region Big Tree Mortality Prediction Methods

        /// <summary>
        /// The second species-specific models for computing MortalityRate, for the Newfoundland variant.
        /// </summary>
        private static class AnnualMortProbEquations_NewfoundlandVariant
        {
            /// <summary>
            /// Predicts the amount of mortality on Balsam Fir
            /// </summary>
            /// <param name="tree">BalsamFir tree</param>
            /// <returns></returns>
            public static double Predict_Fir(NewfoundlandTree tree)
            {
                double mr;

                // DBH below 2.5 cm is raised to 2.5, which keeps log10(dbh + 10) at 1.097 or more,
                // so the BAL ratio never divides by zero. The raised value is also used for the 29
                // cm test below.
                double dbhcm = tree.DBH;
                if (dbhcm < 2.5)
                {
                    dbhcm = 2.50;
                }

                int planted;
                // Both Plant and PCT count as planted, so a precommercially thinned stand gets the
                // same planting term as a planted one until the age-50 reset clears it.
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                const double intercept = -8.46950117862524;

                // This is the logit-scale linear predictor. The planting term fades with age: at
                // Age 10 it is -1176.40 / 105 ≈ -11.2, and at Age 40 it is -1176.40 / 1605 ≈
                // -0.73. With BAL 10 and DBH 15 the two BAL terms nearly cancel: 0.4330 × 10 /
                // 1.398 ≈ 3.10 minus 0.3057 × 10 ≈ 3.06 leaves about +0.04.
                mr = intercept +
                      (0.186308173462181 * Math.Log(tree.Stand.Age + 5)) +
                      (0.293981050431579 * Math.Sqrt(dbhcm)) +
                      (1.20493430482961 * Math.Log(tree.Stand.QMD + 1)) +
                      (-1.3680335387267 * (tree.Stand.IsLabrador ? 1 : 0)) + // Labrador
                      (0.432967198589183 * (tree.BAL / Math.Log10(dbhcm + 10))) +
                      (-0.0250686057615736 * tree.Stand.BasalArea) +
                      (-0.305716055595207 * tree.BAL) +
                      (-1176.39638906143 * planted / (Math.Pow(tree.Stand.Age, 2) + 5));

                // The logistic transform maps the predictor into (0, 1). For example, -3 gives 1 /
                // (1 + e^3) ≈ 0.047.
                mr = 1.0 / (1.0 + Math.Exp(-mr));
                // The cap means a linear predictor of 0, which gives a probability of 0.5, returns
                // 0.15.
                mr = Math.Min(mr, MaxLargeTreeMR);
                // Trees of at least 29 cm DBH are held to at most 0.07. A rate of 0.12 at 30 cm
                // becomes 0.07, while 0.05 is left unchanged because the outer test fails.
                if (mr >= 0.07)
                {
                    if (dbhcm >= 29)
                    {
                        mr = 0.07;
                    }
                }

                // The result lies in (0, 0.15], or in (0, 0.07] from 29 cm up.
                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Black Spruce
            /// </summary>
            /// <param name="tree">BlackSpruce tree</param>
            /// <returns></returns>
            public static double Predict_BlackSpruce(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // The same 2.5 cm floor as for fir keeps the square root and the log10 divisor
                // bounded from below.
                if (dbhcm < 2.5)
                {
                    dbhcm = 2.50;
                }
                int planted;
                // Plant and PCT again both set the planting flag. The age-50 reset in
                // SetBackgroundRates is what eventually removes it.
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                const double intercept = -12.1136522398074;

                // The black spruce planting term fades faster in absolute size than fir's: -317.88
                // / 105 ≈ -3.03 at Age 10 and -317.88 / 905 ≈ -0.35 at Age 30. The Labrador flag
                // shifts the logit by -0.36 here, against -1.37 for fir.
                mr = intercept +
                      (0.839689624522513 * Math.Log(tree.Stand.Age + 5)) +
                      (0.516104282392494 * Math.Sqrt(dbhcm)) +
                      (0.885469503053932 * Math.Log(tree.Stand.QMD + 1)) +
                      (-0.360788621784261 * (tree.Stand.IsLabrador ? 1 : 0)) + // Labrador
                      (0.429456535093136 * (tree.BAL / Math.Log10(dbhcm + 10))) +
                      (-0.027376121339937 * tree.Stand.BasalArea) +
                      (-0.298310210475613 * tree.BAL) +
                      (-317.877438489876 * planted / (Math.Pow(tree.Stand.Age, 2) + 5));

                // Logistic transform followed by the 0.15 cap, the same as in the fir equation.
                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);
                // Black spruce uses a lower 24.7 cm threshold for the 0.07 ceiling. A 25 cm tree
                // predicted at 0.10 returns 0.07.
                if (mr >= 0.07)
                {
                    if (dbhcm >= 24.7)
                    {
                        mr = 0.07;
                    }
                }

                // Returns a value in (0, 0.15], limited to 0.07 from 24.7 cm up.
                return mr;
            }

        }

        /// <summary>
        /// The Acadian species-specific models for computing MortalityRate, for the Acadian variant.
        /// </summary>
        private static class AnnualMortProbEquations_AcadianVariant
        {

            /// <summary>
            /// Predicts the amount of mortality on Balsam Fir
            /// </summary>
            /// <param name="tree">BalsamFir tree</param>
            /// <returns></returns>
            public static double Predict_Fir(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // For fir, the planting effect tapers with DBH. It is full up to 20 cm, linear
                // between 20 and 30 cm, and zero from 30 cm. At 25 cm, plant = (30 - 25) / 10 =
                // 0.5.
                if (plant > 0)
                {
                    if (dbhcm >= 30)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 20)
                    {
                        plant = plant *
                                (30.0 - dbhcm) / (30.0 - 20.0);
                    }
                }

                double thin;
                // thin is the percent of basal area removed by the cut. With BasalArea 30 and
                // BasalArea_AfterCut 24 it is 100 - 80 = 20. It is 0 when the two are equal, and
                // it is forced to 0 when QMD is 3 or less.
                if (tree.Stand.QMD > 3)
                {
                    thin = (100 - tree.Stand.BasalArea_AfterCut /
                             tree.Stand.BasalArea * 100);
                }
                else
                {
                    thin = 0;
                }

                double thinSquared;
                // The same removal percentage is squared under the same QMD gate. In the example
                // above it is 400.
                if (tree.Stand.QMD > 3)
                {
                    thinSquared = Math.Pow(100 - tree.Stand.BasalArea_AfterCut /
                            tree.Stand.BasalArea * 100, 2);
                }
                else
                {
                    thinSquared = 0;
                }

                const double intercept =
                    -5.9705305683187175;                 // for 2024.gnls equation

                // With thin 20, the two thinning terms add 0.01671 × 20 - 0.0000119 × 400 ≈ 0.329
                // to the logit. Fir thus gets a higher rate after heavier cuts over this range.
                mr = intercept
                    + (0.215576139050903 * Math.Sqrt(dbhcm))
                    + (0.208690274031923 * ht)
                    + (0.365385985078011 * (bal / Math.Log10(dbhcm + 10)))
                    + (-0.0327413243034575 * ba)
                    + (-0.227047523119768 * bal)
                    + (-0.656744169295621 * plant)
                    + (0.0167079757546278 * thin) // for 2024.gnls equation
                    + (-0.0000118710510409168 * thinSquared); // for 2024.gnls equation


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                // The capped logistic value is the base rate. The block below can only raise it
                // for large trees.
                mr = Math.Min(mr, MaxLargeTreeMR);

                // From this DBH, mortality rises linearly from 0 at INDBH to MaxLargeTreeMR at the
                // species' MaxDBH.
                double INDBH = 31;

                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    // Worked example: if MaxDBH were 61, a 46 cm fir gets calmr = 0.15 × 15 / 30 =
                    // 0.075. Math.Max keeps whichever of that and the equation rate is higher.
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    // Beyond MaxDBH, calmr exceeds 0.15, so it is clamped back to the cap. Large
                    // trees therefore never exceed 0.15.
                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;

                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Black Spruce
            /// </summary>
            /// <param name="tree">BlackSpruce tree</param>
            /// <returns></returns>
            public static double Predict_BlackSpruce(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Floor at 2.5 cm, as in every predictor, so the BAL / log10 term stays finite.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Black spruce, like most Acadian species here, tapers the planting effect between
                // 25 and 50 cm. At 35 cm, plant = (50 - 35) / 25 = 0.6, and from 50 cm it is 0.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                double thinSquared;
                // Only the squared removal percentage enters this equation. With 20 percent
                // removed it adds 0.000205 × 400 ≈ 0.082 to the logit.
                if (tree.Stand.QMD > 3)
                {
                    thinSquared = Math.Pow(100 - tree.Stand.BasalArea_AfterCut /
                           tree.Stand.BasalArea * 100, 2);
                }
                else
                {
                    thinSquared = 0;
                }
                const double intercept = -4.4104457168992175;               // for 2024.gnls import equation


                // This black spruce equation has no separate BAL term, only BAL divided by
                // log10(dbh + 10). Its sqrt(DBH) coefficient is negative, so the predicted rate
                // falls with diameter before the large-tree ramp.
                mr = intercept
                   + (-0.247095875519607 * Math.Sqrt(dbhcm))
                   + (0.09987394760069 * ht)
                   + (0.132511103510164 * (bal / Math.Log10(dbhcm + 10)))
                   + (-0.0501277825560668 * ba)
                   + (-0.132173150499384 * plant)
                   + (0.000205171204496736 * thinSquared);  // for 2024.gnls import equation


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 29.4 cm. If MaxDBH were 49.4, a 39.4 cm tree would get at
                // least 0.15 × 10 / 20 = 0.075.
                const double INDBH = 29.4;               // for 2024.gnls import equation


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                      (dbhcm - INDBH) / (maxDBH - INDBH));
                    // The higher of the equation rate and the ramp rate is kept. A small equation
                    // rate cannot pull a large tree below the ramp.
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }


                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Red Spruce
            /// </summary>
            /// <param name="tree">RedSpruce tree</param>
            /// <returns></returns>
            public static double Predict_RedSpruce(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Red spruce uses the same 2.5 cm floor, written as 2.50 here.
                if (dbhcm < 2.5) { dbhcm = 2.50; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm, as for black spruce. Combined with the
                // -0.736 coefficient, a 30 cm planted tree's logit is lowered by 0.736 × 0.8 ≈
                // 0.59.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                double thinSquared;
                // As for black spruce, red spruce uses only the squared removal percentage; 30
                // percent removed gives 900 × 0.000296 ≈ 0.27 on the logit.
                if (tree.Stand.QMD > 3)
                {
                    thinSquared = Math.Pow(100 - tree.Stand.BasalArea_AfterCut /
                           tree.Stand.BasalArea * 100, 2);
                }
                else
                {
                    thinSquared = 0;
                }
                const double intercept = -4.18176575329871;// for 2024.gnls import equation

                mr = intercept
                     + (-0.178416164731056 * Math.Sqrt(dbhcm))
                     + (0.0591515777057253 * ht)
                     + (0.110507820801679 * (bal / Math.Log10(dbhcm + 10)))
                     + (-0.060029965246831 * ba)
                     + (-0.735621786374607 * plant)
                     + (0.000295686301963124 * thinSquared); // for 2024.gnls import equation


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // Red spruce's ramp starts late, at 44.5 cm, so most trees keep the capped
                // equation rate.
                const double INDBH = 44.5;


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Red Maple
            /// </summary>
            /// <param name="tree">RedMaple tree</param>
            /// <returns></returns>
            public static double Predict_RedMaple(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Red maple floors DBH at 2.5 cm before the strongly negative sqrt(DBH) term.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm. At 40 cm, plant = 10 / 25 = 0.4, lowering
                // the logit by 0.884 × 0.4 ≈ 0.35.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                double thinSquared;
                // Squared removal percentage only, gated by QMD above 3.
                if (tree.Stand.QMD > 3)
                {
                    thinSquared = Math.Pow(100 - tree.Stand.BasalArea_AfterCut /
                           tree.Stand.BasalArea * 100, 2);
                }
                else
                {
                    thinSquared = 0;
                }
                const double intercept = -2.364957969834719;// for 2024.gnls import equation

                // The sqrt(DBH) coefficient of -1.222 dominates: it contributes -2.44 at 4 cm and
                // -6.11 at 25 cm. The rate therefore drops quickly as red maple grows.
                mr = intercept
                   + (-1.2218988086209 * Math.Sqrt(dbhcm))
                   + (0.0860777483598880 * ht)
                   + (0.0837005415749817 * (bal / Math.Log10(dbhcm + 10)))
                   + (-0.0273045596425836 * ba)
                   + (-0.884262607638495 * plant)
                   + (0.000127318063575538 * thinSquared); // for 2024.gnls import equation


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 42 cm. Below that, the capped logistic rate stands alone.
                const double INDBH = 42;


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on White Spruce
            /// </summary>
            /// <param name="tree">WhiteSpruce tree</param>
            /// <returns></returns>
            public static double Predict_WhiteSpruce(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // White spruce floors DBH at 2.5 cm.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm, with coefficient -0.357.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                double thin;
                // Linear removal percentage, computed only when QMD is above 3.
                if (tree.Stand.QMD > 3)
                {
                    thin = (100 - tree.Stand.BasalArea_AfterCut /
                             tree.Stand.BasalArea * 100);
                }
                else
                {
                    thin = 0;
                }

                double thinSquared;
                // The squared removal percentage uses the same gate and the same expression.
                if (tree.Stand.QMD > 3)
                {
                    thinSquared = Math.Pow(100 - tree.Stand.BasalArea_AfterCut /
                           tree.Stand.BasalArea * 100, 2);
                }
                else
                {
                    thinSquared = 0;
                }
                const double intercept = -8.04026554603128;                 // for 2024.gnls import equation

                // For white spruce the thinning terms lower the logit at moderate removals and
                // less so at heavy ones. 20 percent gives -0.397 + 0.136 ≈ -0.26, and 50 percent
                // gives -0.994 + 0.848 ≈ -0.15; the combined term is lowest near 29 percent.
                mr = intercept
                   + (0.742005190375741 * Math.Sqrt(dbhcm))
                   + (0.0828217895830754 * ht)
                   + (0.684006440874762 * (bal / Math.Log10(dbhcm + 10)))
                   + (-0.0472879582975221 * ba)
                   + (-0.410471045158207 * bal)
                   + (-0.357409472232047 * plant)
                   + (-0.0198715366504333 * thin) // for 2024.gnls import equation
                   + (0.000339009302579056 * thinSquared); // for 2024.gnls import equation


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 39.1 cm. If MaxDBH were 59.1, a 49.1 cm tree would get at
                // least 0.075.
                const double INDBH = 39.1;                  // for 2024.gnls import equation


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on White Birch
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_PaperBirch(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Paper birch floors DBH at 2.5 cm.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm, with coefficient -0.569.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                double thin;
                // Linear removal percentage with positive coefficient 0.0165. A 20 percent cut
                // adds about 0.33 before the squared term.
                if (tree.Stand.QMD > 3)
                {
                    thin = (100 - tree.Stand.BasalArea_AfterCut /
                             tree.Stand.BasalArea * 100);
                }
                else
                {
                    thin = 0;
                }

                double thinSquared;
                // The squared term, with coefficient -0.0000387, trims about 0.015 at 20 percent
                // removed.
                if (tree.Stand.QMD > 3)
                {
                    thinSquared = Math.Pow(100 - tree.Stand.BasalArea_AfterCut /
                            tree.Stand.BasalArea * 100, 2);
                }
                else
                {
                    thinSquared = 0;
                }
                const double intercept = -5.397311528664049;

                // Height enters negatively (-0.095 per unit), so at equal DBH a taller birch gets
                // a lower rate.
                mr = intercept
                   + (0.660890413262729 * Math.Sqrt(dbhcm))
                   + (-0.0951951624914270 * ht)
                   + (0.240913111202495 * (bal / Math.Log10(dbhcm + 10)))
                   + (-0.0404770285434006 * ba)
                   + (-0.123259442196546 * bal)
                   + (-0.569047142252669 * plant)
                   + (0.0164798181634032 * thin) // for 2024.gnls import equation
                   + (-0.0000386584250154810 * thinSquared); // for 2024.gnls import equation


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 35.1 cm.
                const double INDBH = 35.1;


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Yellow Birch
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_YellowBirch(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Yellow birch reads no management, so the age-50 reset in SetBackgroundRates has
                // no effect on it.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double thin;
                // Only the linear removal percentage is used. 20 percent adds 0.0159 × 20 ≈ 0.32
                // to the logit.
                if (tree.Stand.QMD > 3)
                {
                    thin = (100 - tree.Stand.BasalArea_AfterCut /
                             tree.Stand.BasalArea * 100);
                }
                else
                {
                    thin = 0;
                }

                const double intercept = -4.164028730774392;// for 2024.gnls import equation
                // No separate BAL term; height lowers the logit by 0.302 per unit.
                mr = intercept
                    + (0.533726320898353 * Math.Sqrt(dbhcm))
                    + (-0.302218414888159 * ht)
                    + (0.0332646326424984 * (bal / Math.Log10(dbhcm + 10)))
                    + (-0.00667860963587986 * ba)
                    + (0.0159388064872275 * thin); // for 2024.gnls import equation


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts late, at 57.4 cm.
                const double INDBH = 57.4;


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Eastern Larch
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_EasternLarch(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Eastern larch floors DBH at 2.5 cm; this is the predictor bound to Tamarack.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm, with the strong coefficient -0.938.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                double thin;
                // Linear removal percentage, with a negative coefficient for larch.
                if (tree.Stand.QMD > 3)
                {
                    thin = (100 - tree.Stand.BasalArea_AfterCut /
                             tree.Stand.BasalArea * 100);
                }
                else
                {
                    thin = 0;
                }

                double thinSquared;
                // The squared term has a positive coefficient. Together with the linear term, 20
                // percent removed gives -0.633 + 0.265 ≈ -0.37, and 50 percent gives -1.583 +
                // 1.654 ≈ +0.07.
                if (tree.Stand.QMD > 3)
                {
                    thinSquared = Math.Pow(100 - tree.Stand.BasalArea_AfterCut /
                           tree.Stand.BasalArea * 100, 2);
                }
                else
                {
                    thinSquared = 0;
                }

                const double intercept = -7.631001057075329;// for 2024.gnls import equation

                mr = intercept
                    + (0.820638608893799 * Math.Sqrt(dbhcm))
                    + (-0.0281814672377853 * ht)
                    + (0.66415442008902 * (bal / Math.Log10(dbhcm + 10)))
                    + (-0.00740794147161069 * ba)
                    + (-0.432137585991792 * bal)
                    + (-0.937626728047552 * plant)
                    + (-0.0316518688708684 * thin) // for 2024.gnls import equation
                    + (0.000661515850880445 * thinSquared); // for 2024.gnls import equation


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 35.3 cm.
                const double INDBH = 35.3;// for 2024.gnls import equation


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Jack Pine
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_JackPine(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Jack pine floors DBH at 2.5 cm and reads neither management nor the cut.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                double bal = tree.BAL;

                double ht = tree.Height;

                const double intercept = -9.40499264361222; // for 2024.gnls import equation



                // The BAL effect depends on DBH through the BAL×DBH term: its net coefficient is
                // 0.1498 - 0.00541 × DBH, which changes sign near 27.7 cm. Ln(QMD + 1) stays
                // defined at QMD 0.
                mr = intercept
                  + (0.0427606219434771 * Math.Pow(dbhcm, 1.5))
                  + (-0.226561298497698 * dbhcm)
                  + (-0.179501657126455 * ht)
                  + (-0.00541438528144522 * bal * dbhcm)
                  + (0.149801681357324 * bal)
                  + (2.50688125743218 * Math.Log(tree.Stand.QMD + 1));


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 29.8 cm.
                const double INDBH = 29.8;


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on White Pine
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_WhitePine(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // White pine DBH is clamped to [2.5, 70] cm, and the clamped value is used both in
                // the equation and in the ramp.
                if (dbhcm < 2.5) { dbhcm = 2.5; }
                // Because of this upper clamp, the ramp is evaluated at 70 cm at most. For a 90 cm
                // tree, calmr = 0.15 × 4.7 / (MaxDBH - 65.3).
                if (dbhcm > 70) { dbhcm = 70; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm. Here the coefficient is +0.238, so planting
                // raises white pine's logit.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                const double intercept = -4.978484280914636;// for 2024.gnls import equation
                // No thinning terms. The equation combines sqrt(DBH), height, the two BAL terms
                // and basal area.
                mr = intercept
                    + (-0.174023710011337 * Math.Sqrt(dbhcm))
                    + (0.0292363543393257 * ht)
                    + (0.204811530309141 * (bal / Math.Log10(dbhcm + 10)))
                    + (-0.0153283885876238 * ba)
                    + (-0.0968395190179517 * bal)
                    + (0.238127257491595 * plant);


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 65.3 cm, which leaves only 65.3 to 70 cm of clamped DBH where
                // it can apply.
                const double INDBH = 65.3;

                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Quaking Aspen
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_QuakingAspen(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Quaking aspen floors DBH at 2.5 cm.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm, with coefficient -0.779.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                double thin;
                // Linear removal percentage with a negative coefficient.
                if (tree.Stand.QMD > 3)
                {
                    thin = (100 - tree.Stand.BasalArea_AfterCut /
                             tree.Stand.BasalArea * 100);
                }
                else
                {
                    thin = 0;
                }

                double thinSquared;
                // Squared term: 20 percent removed gives -0.385 + 0.173 ≈ -0.21 from both thinning
                // terms together.
                if (tree.Stand.QMD > 3)
                {
                    thinSquared = Math.Pow(100 - tree.Stand.BasalArea_AfterCut /
                           tree.Stand.BasalArea * 100, 2);
                }
                else
                {
                    thinSquared = 0;
                }

                const double intercept = -5.27627136734810;                 // for 2024.gnls import equation


                mr = intercept
                    + (0.704749236540385 * Math.Sqrt(dbhcm))
                    + (-0.0792151251782368 * ht)
                    + (0.338530596086648 * (bal / Math.Log10(dbhcm + 10)))
                    + (-0.0483836591696250 * ba)
                    + (-0.163215028225473 * bal)
                    + (-0.779409701861715 * plant)
                    + (-0.0192459476397289 * thin) // for 2024.gnls import equation
                    + (0.000432665493145568 * thinSquared); // for 2024.gnls import equation


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 45.1 cm.
                const double INDBH = 45.1;


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Red Pine
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_RedPine(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Red pine floors DBH at 2.5 cm and reads height straight from the tree.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                double bal = tree.BAL;


                const double intercept = -7.62210083894218;                 // for 2024.gnls import equation

                // The net BAL coefficient, 0.0565 - 0.00309 × DBH, turns negative above about 18.3
                // cm. Heavy overtopping then lowers rather than raises a larger red pine's rate.
                mr = intercept
                   + (0.0622993253235097 * Math.Pow(dbhcm, 1.5))
                   + (-0.583440435905003 * dbhcm)
                   + (0.0911468076468385 * tree.Height)
                   + (-0.00308569272422703 * bal * dbhcm)
                   + (0.0565468372414110 * bal)
                   + (2.16082409054966 * Math.Log(tree.Stand.QMD + 1));


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);
                // The ramp starts at 38.8 cm.
                const double INDBH = 38.8;  // for 2024.gnls import equation

                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Grey Birch
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_GreyBirch(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Grey birch floors DBH at 2.5 cm.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm, with coefficient -0.888.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                const double intercept = -5.763110446760441;                   // for 2024.gnls import equation


                // No thinning terms. The sqrt(DBH) coefficient of 1.193 makes the rate climb with
                // diameter.
                mr = intercept
                    + (1.19327699870449 * Math.Sqrt(dbhcm))
                    + (-0.175182143558231 * ht)
                    + (0.194846797856127 * (bal / Math.Log10(dbhcm + 10)))
                    + (-0.0556948524067104 * ba)
                    + (-0.0581031428694255 * bal)
                    + (-0.888448600199246 * plant);


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts early, at 21 cm.
                const double INDBH = 21; // for 2024.gnls import equation


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Norway Spruce
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_NorwaySpruce(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Norway spruce floors DBH at 2.5 cm.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm, with coefficient -0.364.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                double thin;
                // Linear removal percentage, gated by QMD above 3.
                if (tree.Stand.QMD > 3)
                {
                    thin = (100 - tree.Stand.BasalArea_AfterCut /
                             tree.Stand.BasalArea * 100);
                }
                else
                {
                    thin = 0;
                }

                double thinSquared;
                // Squared removal percentage under the same gate.
                if (tree.Stand.QMD > 3)
                {
                    thinSquared = Math.Pow(100 - tree.Stand.BasalArea_AfterCut /
                           tree.Stand.BasalArea * 100, 2);
                }
                else
                {
                    thinSquared = 0;
                }



                const double intercept = -8.005623631893734;                 // for 2024.gnls import equation
                // The trailing -0.492 is a constant, so the effective intercept is -8.0056 -
                // 0.4920 ≈ -8.4976.
                mr = intercept
                   + (0.718940010193029 * Math.Sqrt(dbhcm))
                   + (0.0863138014647081 * ht)
                   + (0.688433933312217 * (bal / Math.Log10(dbhcm + 10)))
                   + (-0.0457632196670719 * ba)
                   + (-0.415400340115392 * bal)
                   + (-0.364074092535550 * plant)
                   + (-0.0204707254738250 * thin) // for 2024.gnls import equation
                   + (0.000349537283585570 * thinSquared)  // for 2024.gnls import equation
                   + (-0.491970179377871); // for 2024.gnls import equation

                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 34.9 cm.
                const double INDBH = 34.9; // for 2024.gnls import equation


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Big Aspen
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_BigAspen(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Big aspen uses only DBH and BAL.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                double bal = tree.BAL;




                const double intercept =
                    -2.73755389587481;            // for 2024.gnls import equation
                // The dbh^1.5 and dbh terms together lower the logit until about 27.2 cm (where
                // 1.5 × 0.0328 × sqrt(d) equals 0.2567) and raise it after that.
                mr = intercept
                   + (0.0328454106648354 * Math.Pow(dbhcm, 1.5))
                   + (-0.256741704320461 * dbhcm)
                   + (0.0337013771432784 * bal);

                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);
                // The ramp starts at 49.4 cm.
                const double INDBH = 49.4;   // for 2024.gnls import equation

                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }
                return mr;
            }

            /// <summary>
            /// call Poplar the same as Balsam Poplar
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_BalsamPoplar(NewfoundlandTree tree)
            {
                double dbhcm = tree.DBH;
                // The floored DBH decides the branch, but Predict_Poplar re-reads tree.DBH itself.
                if (dbhcm < 2.5) { dbhcm = 2.5; }
                // Trees of 50 cm or more get the full poplar equation, with its planting, height
                // and thinning terms, instead of the reduced form below.
                if (dbhcm >= 50) return Predict_Poplar(tree);

                double mr;
                double bal = tree.BAL;


                const double intercept =
                    -2.58568212684167;       // for 2024.gnls import equation
                // Below 50 cm, both DBH terms are negative, so the rate falls steadily with
                // diameter, and BAL raises it by 0.0253 per unit.
                mr = intercept
                   + (-0.00963614485337604 * Math.Pow(dbhcm, 1.5))
                   + (-0.0535528229914531 * dbhcm)
                   + (0.0252701840776237 * bal);

                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);
                const double INDBH = 54.5; // for 2024.gnls import equation

                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }
                return mr;
            }


            /// <summary>
            /// Predicts the amount of mortality on Montane alder
            /// </summary>
            /// <param name="tree">ALNUS tree</param>
            /// <returns></returns>
            public static double Predict_ALNUS(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Alder floors DBH at 2.5 cm.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                double bal = tree.BAL;

                const double intercept =
                    -1.53887631169271;        // for 2024.gnls import equation
                // The DBH terms reach their lowest combined value near 8.0 cm (where 1.5 × 0.0807
                // × sqrt(d) equals 0.3433) and rise after that.
                mr = intercept
                   + (0.0807132404168674 * Math.Pow(dbhcm, 1.5))
                   + (-0.343255648636800 * dbhcm)
                   + (0.0124034752707931 * bal);

                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 11.3 cm. If MaxDBH were 21.3, a 16.3 cm alder would get at
                // least 0.075.
                const double INDBH = 11.3; // for 2024.gnls import equation

                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }
                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Acer
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_Acer(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // The Acer equation floors DBH at 2.5 cm.
                if (dbhcm < 2.5) { dbhcm = 2.50; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm, with coefficient -0.952.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                double thin;
                // Linear removal percentage.
                if (tree.Stand.QMD > 3)
                {
                    thin = (100 - tree.Stand.BasalArea_AfterCut /
                             tree.Stand.BasalArea * 100);
                }
                else
                {
                    thin = 0;
                }

                double thinSquared;
                // Squared removal percentage. Both thinning coefficients are positive, so any cut
                // raises the rate.
                if (tree.Stand.QMD > 3)
                {
                    thinSquared = Math.Pow(100 - tree.Stand.BasalArea_AfterCut /
                           tree.Stand.BasalArea * 100, 2);
                }
                else
                {
                    thinSquared = 0;
                }

                const double intercept = -5.362998178058899;          // for 2024.gnls import equation

                mr = intercept
                    + (0.813037920240586 * Math.Sqrt(dbhcm))
                    + (-0.247218130298499 * ht)
                    + (0.165250529312277 * (bal / Math.Log10(dbhcm + 10)))
                    + (-0.0273032788370754 * ba)
                    + (-0.0663587938482329 * bal)
                    + (-0.951740765224901 * plant)
                    + (0.00950082240540876 * thin) // for 2024.gnls import equation
                    + (0.0000120649951727467 * thinSquared); // for 2024.gnls import equation


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 47.8 cm.
                const double INDBH = 47.8;// for 2024.gnls import equation


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;

            }

            /// <summary>
            /// Predicts the amount of mortality on Birch
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_Birch(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // The Birch equation floors DBH at 2.5 cm.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm, with coefficient -0.460.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                double thin;
                // Linear removal percentage.
                if (tree.Stand.QMD > 3)
                {
                    thin = (100 - tree.Stand.BasalArea_AfterCut /
                             tree.Stand.BasalArea * 100);
                }
                else
                {
                    thin = 0;
                }

                double thinSquared;
                // Squared removal percentage. 20 percent removed gives 0.253 - 0.007 ≈ +0.25 in
                // total.
                if (tree.Stand.QMD > 3)
                {
                    thinSquared = Math.Pow(100 - tree.Stand.BasalArea_AfterCut /
                           tree.Stand.BasalArea * 100, 2);
                }
                else
                {
                    thinSquared = 0;
                }

                const double intercept = -4.370803443535003;     // for 2024.gnls import equation
                mr = intercept
                    + (0.312941402282140 * Math.Sqrt(dbhcm))
                    + (-0.0882104800517335 * ht)
                    + (0.137928609179444 * (bal / Math.Log10(dbhcm + 10)))
                    + (-0.0336970440792701 * ba)
                    + (-0.0539416582515266 * bal)
                    + (-0.460256460593660 * plant)
                    + (0.0126515121030179 * thin) // for 2024.gnls import equation
                    + (-0.0000168893312227075 * thinSquared); // for 2024.gnls import equation


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 48.2 cm.
                const double INDBH = 48.2; // for 2024.gnls import equation



                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Pine
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_Pine(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // The Pine equation floors DBH at 2.5 cm.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm, with coefficient -0.179.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                const double intercept = -5.704664860276829;                   // for 2024.gnls import equation
                // No thinning terms. The BAL/log10 term (0.523) and the plain BAL term (-0.309)
                // partly offset each other.
                mr = intercept
                    + (0.119737427548510 * Math.Sqrt(dbhcm))
                    + (0.0310042733858028 * ht)
                    + (0.522515148137208 * (bal / Math.Log10(dbhcm + 10)))
                    + (-0.0377349509133579 * ba)
                    + (-0.308684171500131 * bal)
                    + (-0.178836387487791 * plant);


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 55.4 cm.
                const double INDBH = 55.4;// for 2024.gnls import equation


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Poplar
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_Poplar(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Poplar floors DBH at 2.5 cm. This equation serves balsam poplar at all sizes and
                // Predict_BalsamPoplar from 50 cm.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm, with coefficient -0.779.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                double thin;
                // Linear removal percentage.
                if (tree.Stand.QMD > 3)
                {
                    thin = (100 - tree.Stand.BasalArea_AfterCut /
                             tree.Stand.BasalArea * 100);
                }
                else
                {
                    thin = 0;
                }

                double thinSquared;
                // Squared removal percentage. 20 percent removed gives -0.221 + 0.143 ≈ -0.08 in
                // total.
                if (tree.Stand.QMD > 3)
                {
                    thinSquared = Math.Pow(100 - tree.Stand.BasalArea_AfterCut /
                           tree.Stand.BasalArea * 100, 2);
                }
                else
                {
                    thinSquared = 0;
                }

                const double intercept =
                    -5.254077945809125;          // for 2024.gnls import equation
                mr = intercept
                    + (0.675385068537394 * Math.Sqrt(dbhcm))
                    + (-0.0852725841129559 * ht)
                    + (0.320013489833258 * (bal / Math.Log10(dbhcm + 10)))
                    + (-0.0467649449923858 * ba)
                    + (-0.152513502028183 * bal)
                    + (-0.778588443875602 * plant)
                    + (-0.0110385211956527 * thin) //for 2024.gnls import equation
                    + (0.000357610272781798 * thinSquared); //for 2024.gnls import equation


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 46 cm.
                const double INDBH = 46;// for 2024.gnls import equation


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Larch
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_Larch(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // The Larch equation floors DBH at 2.5 cm; its coefficients match
                // Predict_EasternLarch.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                int planted;
                if ((tree.Stand.Management == NewfoundlandManagement.Plant) ||
                    (tree.Stand.Management == NewfoundlandManagement.PCT))
                {
                    planted = 1;
                }
                else
                {
                    planted = 0;
                }

                double bal = tree.BAL;

                double ht = tree.Height;

                double ba = tree.Stand.BasalArea;

                double plant = planted;

                // Planting taper between 25 and 50 cm.
                if (plant > 0)
                {
                    if (dbhcm >= 50)
                    {
                        plant = 0;
                    }
                    else if (dbhcm > 25)
                    {
                        plant = plant *
                                (50.0 - dbhcm) / 25.0;
                    }
                }

                double thin;
                // Linear removal percentage.
                if (tree.Stand.QMD > 3)
                {
                    thin = (100 - tree.Stand.BasalArea_AfterCut /
                             tree.Stand.BasalArea * 100);
                }
                else
                {
                    thin = 0;
                }

                double thinSquared;
                // Squared removal percentage.
                if (tree.Stand.QMD > 3)
                {
                    thinSquared = Math.Pow(100 - tree.Stand.BasalArea_AfterCut /
                           tree.Stand.BasalArea * 100, 2);
                }
                else
                {
                    thinSquared = 0;
                }


                const double intercept = -7.6310010570753291;                   // for 2024.gnls import equation

                mr = intercept
                    + (0.820638608893799 * Math.Sqrt(dbhcm))
                    + (-0.0281814672377853 * ht)
                    + (0.66415442008902 * (bal / Math.Log10(dbhcm + 10)))
                    + (-0.00740794147161069 * ba)
                    + (-0.432137585991792 * bal)
                    + (-0.937626728047552 * plant)
                    + (-0.0316518688708684 * thin) // for 2024.gnls import equation
                    + (0.000661515850880445 * thinSquared); // for 2024.gnls import equation

                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 34.8 cm, against 35.3 in Predict_EasternLarch.
                const double INDBH = 34.8;// for 2024.gnls import equation


                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Other Softwood
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_SmallTree(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Predict_SmallTree floors DBH at 2.5 cm.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                double bal = tree.BAL;
                double ht = tree.Height;
                double ba = tree.Stand.BasalArea;

                const double intercept = -4.971236492542883;// for 2024.gnls import equation

                // The conditional removal percentage is parenthesised, so the 0.0196 factor
                // applies to it whether it is the cut percentage or 0. There is no squared term
                // and no planting term.
                mr = intercept
                    + (1.20733790207295 * Math.Sqrt(dbhcm))
                    + (-0.21883744937913 * ht)
                    + ((bal / Math.Log10(dbhcm + 10)) * 0.0704093527351588)
                    + ((-0.0509022766280655) * ba)
                    + (tree.Stand.QMD > 3 ? 100 - tree.Stand.BasalArea_AfterCut /
                        tree.Stand.BasalArea * 100 : 0) * 0.0196315020283602; // for 2024.gnls import equation


                mr = 1.0 / (1.0 + Math.Exp(-mr));
                mr = Math.Min(mr, MaxLargeTreeMR);
                // The ramp starts at 20.4 cm.
                const double INDBH = 20.4;// for 2024.gnls import equation



                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

            /// <summary>
            /// Predicts the amount of mortality on Other Hardwood
            /// </summary>
            /// <param name="tree">Tree</param>
            /// <returns></returns>
            public static double Predict_OH(NewfoundlandTree tree)
            {
                double mr;

                double dbhcm = tree.DBH;
                // Other hardwood floors DBH at 2.5 cm.
                if (dbhcm < 2.5) { dbhcm = 2.5; }

                double bal = tree.BAL;
                const double intercept = -3.34896713904642;                    // for 2024.gnls import equation
                // The DBH terms reach their lowest combined value near 21.7 cm (where 1.5 × 0.0248
                // × sqrt(d) equals 0.1732) and rise after that. BAL adds 0.0331 per unit.
                mr = intercept
                    + (0.0248068266276964 * Math.Pow(dbhcm, 1.5))
                    + (-0.173155458439830 * dbhcm)
                    + (0.0330634529673720 * bal);

                mr = 1.0 / (1.0 + Math.Exp(-mr));

                mr = Math.Min(mr, MaxLargeTreeMR);

                // The ramp starts at 32.4 cm. If MaxDBH were 52.4, a 42.4 cm tree would get at
                // least 0.075.
                const double INDBH = 32.4;                 // for 2024.gnls import equation
                if (dbhcm >= INDBH)
                {
                    double maxDBH = tree.Species.MaxDBH;
                    double calmr = (MaxLargeTreeMR *
                                        (dbhcm - INDBH) / (maxDBH - INDBH));
                    mr = Math.Max(mr, calmr);

                    if (mr >= MaxLargeTreeMR) mr = MaxLargeTreeMR;
                }



                return mr;
            }

        }
        #endregion

    }
}
