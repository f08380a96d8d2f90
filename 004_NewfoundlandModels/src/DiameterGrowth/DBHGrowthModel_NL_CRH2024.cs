/*
 * Predicts DBH increment per tree for Newfoundland stands by binding a prediction delegate to each
 * species object and then scaling what it returns. Construction loads a matrix model from a CSV
 * under the application base directory. It then binds BalsamFir and BlackSpruce to that matrix
 * model, binds other species to fixed-coefficient equations, and fills any gap from a surrogate
 * species. SetContext must run for a stand before its trees are predicted, because it stores the
 * stand basal area in a static field that several equations read. PredictIncrement calls the
 * species delegate, floors the result, boosts partial cuts, and multiplies by a clamped species
 * calibration modifier.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Calibration;
using System;
using System.Collections.Generic;

namespace SOLTAZO.NewfoundlandModels.DiameterGrowth
{
    /// <summary>
	/// Represents Newfoundland (NL_CRH2024) DBH growth (predicting DBH increment)
	/// </summary>
	internal sealed class DBHGrowthModel_NL_CRH2024 : BaseDBHGrowthModel
    {
        /// <summary>
        /// SetContext caches the stand basal area here, and the fixed-coefficient equations read it
        /// through Math.Log(standBA + 10). Because the field is static, it holds whichever stand
        /// was set last across all instances. Predictions must therefore follow the SetContext call
        /// for the same stand.
        /// </summary>
        private static double standBA;

        /// <summary>
        /// Order matters here. LoadMatrixModelCalibration creates and calibrates MatrixModel before
        /// AssignModels binds MatrixModel.Predict as a delegate. If the two calls were swapped,
        /// building that delegate from a null MatrixModel would throw.
        /// </summary>
        public DBHGrowthModel_NL_CRH2024(NewfoundlandStandModel parent) : base(parent)
        {
            string textfile = AppDomain.CurrentDomain.BaseDirectory + @"DiameterGrowth/DBHGrowthModel_NL_CRH2024_RF_GoodSite_2024Feb06.csv";
            LoadMatrixModelCalibration(textfile);
            AssignModels();
        }

        /// <summary>
        /// Runs the base context setup, then copies this stand's basal area into the shared static
        /// field so the equations below see the current stand.
        /// </summary>
        internal override void SetContext(NewfoundlandStand stand)
        {
            base.SetContext(stand);
            standBA = stand.BasalArea;
        }

        /// <summary>
        /// Only PredictIncrement reads this flag. Besides the conditions in the description, the
        /// lock also needs the tree's stored DBHIncrement to be above zero. The stored value is
        /// returned as it is, so the partial-cut factor and calibration modifier are not applied to
        /// it again.
        /// </summary>
        [Commandable("If true, tree DBH increments are only updated every 5th cycle (every 5 years). Increments are always updated if harvesting occurs, or when DBH increment is not yet set." +
            "Default = FALSE" +
            "This property is only active when years per cycle = 1 (Simulation.YPC = 1)")]
        public bool LockAnnualPredictions { get; set; }

        /// <summary>
        /// Gets the raw increment from the species delegate bound in AssignModels and floors it at
        /// 0.01. It multiplies by 1.05 for partial cuts, then by the species calibration modifier
        /// clamped to 0.5–1.5. Example: a raw 0.30 in a partial cut gives 0.315, and with modifier
        /// 1.009 the result is about 0.318.
        /// </summary>
        internal override double PredictIncrement(NewfoundlandTree tree)
        {
            // Reuse applies only with one-year cycles, an already positive stored increment, and
            // no scheduled harvest on the stand.
            if (LockAnnualPredictions && tree.Stand.Cycle.Years == 1 && tree.DBHIncrement > 0 && !tree.Stand.HasScheduledHarvest)
            {
                int c = (int)tree.Stand.Cycle;
                // The cycle's integer value decides reuse. Cycle 7 gives 7 % 5 = 2, so the stored
                // increment comes back unchanged; cycle 10 gives 0 and falls through to a fresh
                // prediction.
                if (c % 5 > 0) return tree.DBHIncrement;
            }

            // PredictDBHI is the delegate assigned on the species object in AssignModels, which
            // throws rather than leave any listed species without one.
            double dbhi = ((NewfoundlandSpecies)tree.Species).PredictDBHI(tree);
            // Keeps the base positive so the multiplicative adjustments cannot produce zero or
            // negative growth; a delegate returning −0.2 becomes 0.01.
            if (dbhi < 0.01) dbhi = 0.01;

            var mgmt = tree.Stand.Management;
            if (mgmt == NewfoundlandManagement.PartialCut)
            {
                dbhi *= 1.05;
            }

            //Self model calibration
            double modifier = GetSelfCalibrationPredictionModifier(tree);
            // Clamping limits the calibration effect to between halving and +50%; a computed 1.8
            // is used as 1.5 and 0.3 as 0.5.
            if (modifier > 1.5) modifier = 1.5;
            else if (modifier < 0.5) modifier = 0.5;

            return dbhi * modifier;
        }

        /// <summary>
        /// Returns a multiplier per species. BalsamFir and BlackSpruce use a regression in DBH and
        /// the live stand basal area (tree.Stand.BasalArea, not the cached field). The other
        /// species get constants, with 0.8 for any species not listed. Example for BalsamFir at DBH
        /// 10 and basal area 20: −2.076 − 0.5915 − 0.2086 + 1.259·ln 20 (3.772) + 0.0005689·200
        /// (0.114) ≈ 1.009.
        /// </summary>
        private static double GetSelfCalibrationPredictionModifier(NewfoundlandTree tree)
        {
            var mod = 1.0;

            if (tree.Species == NewfoundlandSpecies.BalsamFir)
            {
                mod = -2.076 + -0.05915 * tree.DBH + -0.01043 * tree.Stand.BasalArea + 1.259 * Math.Log(tree.DBH + 10) + 0.0005689 * tree.DBH * tree.Stand.BasalArea;
            }
            else if (tree.Species == NewfoundlandSpecies.BlackSpruce)
            {
                // Same form with its own coefficients. At DBH 10 and basal area 20 it gives about
                // −2.605 − 0.844 − 0.214 + 4.408 + 0.211 ≈ 0.955.
                mod = -2.6050604 + -0.0844109 * tree.DBH + -0.0107204 * tree.Stand.BasalArea + 1.47141 * Math.Log(tree.DBH + 10) + 0.0010546 * tree.DBH * tree.Stand.BasalArea;
            }
            else if (tree.Species == NewfoundlandSpecies.WhiteSpruce)
            {
                mod = 0.829;
            }
            else if (tree.Species == NewfoundlandSpecies.WhiteBirch)
            {
                mod = 0.640;
            }
            else if (tree.Species == NewfoundlandSpecies.BalsamPoplar || tree.Species == NewfoundlandSpecies.QuakingAspen)
            {
                // BalsamPoplar and QuakingAspen share both this multiplier and the GetDBHI_Poplar
                // equation.
                mod = 0.459;
            }
            else if (tree.Species == NewfoundlandSpecies.Tamarack)
            {
                mod = 0.632;
            }
            else if (tree.Species == NewfoundlandSpecies.RedPine)
            {
                mod = 0.865;
            }
            else if (tree.Species == NewfoundlandSpecies.RedMaple)
            {
                mod = 0.856;
            }
            else
            {
                // Any species without its own branch, such as RedSpruce or Alder, lands here.
                mod = 0.8;
            }

            return mod;
        }

        /// <summary>
        /// Binds a DBH increment function to each species object. The species are static members of
        /// NewfoundlandSpecies, so these bindings are shared and are rewritten every time this
        /// class is constructed. Step 4 fills only the species that steps 2 and 3 leave null.
        /// </summary>
        private void AssignModels()
        {
            //1. Reset all to NULL
            foreach (NewfoundlandSpecies spp in NewfoundlandSpecies.List)
            {
                // Clearing first means step 4 treats as missing only the species this pass leaves
                // unassigned, not ones still holding a delegate from an earlier construction.
                spp.PredictDBHI = null;
            }

            //2. Assign 'native' DBHI models based on the MAIN REGIONAL calibration model
            NewfoundlandSpecies.BalsamFir.PredictDBHI = MatrixModel.Predict;
            NewfoundlandSpecies.BlackSpruce.PredictDBHI = MatrixModel.Predict;
            
            //3. Assign old native models, when/iff a species DO NOT exist in the MAIN model
            NewfoundlandSpecies.WhiteSpruce.PredictDBHI = GetDBHI_PIGL;
            NewfoundlandSpecies.RedSpruce.PredictDBHI = GetDBHI_PIRU;
            NewfoundlandSpecies.WhitePine.PredictDBHI = GetDBHI_PIST;
            NewfoundlandSpecies.RedPine.PredictDBHI = GetDBHI_PIRE;
            NewfoundlandSpecies.JackPine.PredictDBHI = GetDBHI_PIBA2;
            NewfoundlandSpecies.Tamarack.PredictDBHI = GetDBHI_LALA;
            NewfoundlandSpecies.RedMaple.PredictDBHI = GetDBHI_ACRU;
            NewfoundlandSpecies.YellowBirch.PredictDBHI = GetDBHI_BEAL2;
            NewfoundlandSpecies.WhiteBirch.PredictDBHI = GetDBHI_BEPA;
            NewfoundlandSpecies.QuakingAspen.PredictDBHI = GetDBHI_Poplar;
            NewfoundlandSpecies.BalsamPoplar.PredictDBHI = GetDBHI_Poplar;
            NewfoundlandSpecies.Alder.PredictDBHI = GetDBHI_ALNUS;
            // NorwaySpruce scales the white spruce equation rather than having its own coefficient
            // set; see GetDBHI_PIAB.
            NewfoundlandSpecies.NorwaySpruce.PredictDBHI = GetDBHI_PIAB;
            // OtherSoftwood reuses the GetDBHI_PIMA coefficients.
            NewfoundlandSpecies.OtherSoftwood.PredictDBHI = GetDBHI_PIMA;
            
            //4. Assign PROXY variables for species that still have no model
            foreach (NewfoundlandSpecies spp in NewfoundlandSpecies.List)
            {
                if (spp.PredictDBHI == null)
                {
                    // GetSurrogate picks another species whose PredictDBHI is already set, as
                    // judged by the predicate, and that delegate is copied over. If no surrogate
                    // qualifies, construction fails with a VariantException naming the species.
                    var surrogate = NewfoundlandSpecies.List.GetSurrogate(spp, (x) => x.PredictDBHI != null);
                    if (surrogate != null) spp.PredictDBHI = surrogate.PredictDBHI;
                    else throw new VariantException("Failed to assign DBHI function for species '{0}'", spp);
                }
            }
        }

        /// <summary>
        /// Created on first load and reused afterwards; its Predict method backs BalsamFir and
        /// BlackSpruce.
        /// </summary>
        private MatrixModel MatrixModel { get; set; }

        /// <summary>
        /// Builds the matrix model if missing and calibrates it from the given file against the
        /// main model's species list, supplying stand-level predictors by name.
        /// </summary>
        private void LoadMatrixModelCalibration(string textfile)
        {
            if (MatrixModel == null) MatrixModel = new MatrixModel();

            // Column names are matched case-insensitively. Each entry casts the tree's stand to
            // NewfoundlandStand, so a tree from another stand type would throw an
            // InvalidCastException. Flags become 1 or 0, and IsManaged is 1 for both PCT and Plant
            // management.
            Dictionary<string, Func<ITree, double>> mappings = new Dictionary<string, Func<ITree, double>>(StringComparer.OrdinalIgnoreCase)
            {
                { "SiteIndex", (tree) => ((NewfoundlandStand)tree.Stand).SiteIndex },
                { "IsGoodSite", (tree) => ((NewfoundlandStand)tree.Stand).IsGoodSite ? 1 : 0 },
                { "IsBarren", (tree) => ((NewfoundlandStand)tree.Stand).IsBarren ? 1 : 0 },
                { "IsManaged", (tree) => (((NewfoundlandStand)tree.Stand).Management == NewfoundlandManagement.PCT || ((NewfoundlandStand)tree.Stand).Management == NewfoundlandManagement.Plant) ? 1:0},
            };

            MatrixModel.Calibrate(textfile, MainModel.Species, mappings);
        }

        private double GetDBHI_NL_ABBA(NewfoundlandTree tree)
        {
            return MatrixModel.Predict(tree);
        }

        private double GetDBHI_NL_PIMA(NewfoundlandTree tree)
        {
            return MatrixModel.Predict(tree);
        }

        private static double GetDBHI_ABBA(NewfoundlandTree tree)
        {
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;
            double k = -0.0542170096178474;
            double a = -0.231411726145784;
            double b = 0.72054617659541;
            double c = 1.18596369183606;
            double d = 0.858555764533648;
            double e = 0.0127337064222897;
            double f = -0.00203521283465097;
            double g = -0.10272792689595;
            double i = -0.165845694147052;
            double j = -0.000612088260427553;
            d += -0.0230932297079555;

            double p = tree.Stand.Management == NewfoundlandManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == NewfoundlandManagement.PCT ? 1 : 0;

            if (p + q > 0)
            {
                if (dbh >= 30) p = q = 0;
                else if (dbh > 20) { p *= (30 - dbh) / (30 - 20.0); q *= (30 - dbh) / (30 - 20.0); }
            }

            double dbhi = k * p + a * q + ((1 + b * p + c * q) * (d + e * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + f * dbh + g * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + i * Math.Log(standBA + 10) + j * tree.BAL));
            if (dbhi < 0.01) dbhi = 0.01;

            return dbhi;
        }

        /// <summary>
        /// The fixed-coefficient species functions share one form: dbhi = k·p + a·q + (1 + b·p +
        /// c·q)·(d + e·(BGI/1000)·ln(1+dbh) + f·dbh + g·ln(BAL+1)/√(1+dbh) + i·ln(standBA+10) +
        /// j·BAL). Here p and q are the Plant and PCT weights, so under other management only the
        /// bracketed base term remains. d is shifted by a fixed constant before use. This version,
        /// bound to RedSpruce, fades the management effect between DBH 25 and 50 and does not floor
        /// its result.
        /// </summary>
        private static double GetDBHI_PIRU(NewfoundlandTree tree)
        {
            // DBH below 1 is evaluated as 1, so a tree at 0.4 is treated as 1 in every term.
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;
            double k = -0.118289808983121;
            double a = -0.170925406281447;
            double b = 1.09951869258947;
            double c = 1.27554059335378;
            double d = 0.728915665738077;
            double e = 0.00402357589330582;
            double f = -0.000731223592214336;
            double g = -0.097415767968803;
            double i = -0.120217015000832;
            double j = -0.00156884148931165;
            d += -0.00180676161564261;

            // p is 1 for planted stands and q is 1 for PCT stands; management holds one value, so
            // at most one of them is 1.
            double p = tree.Stand.Management == NewfoundlandManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == NewfoundlandManagement.PCT ? 1 : 0;

            if (p + q > 0)
            {
                // The management weights fade linearly: full weight up to DBH 25, none from 50. At
                // DBH 40 each weight is multiplied by (50 − 40) / 25 = 0.4.
                if (dbh >= 50) p = q = 0;
                else if (dbh > 25) { p *= (50 - dbh) / (25.0); q *= (50 - dbh) / (25.0); }
            }

            // Relies on standBA from the last SetContext call. tree.BAL enters both as ln(BAL+1)
            // scaled by 1/√(1+dbh) and as a linear term.
            double dbhi = k * p + a * q + ((1 + b * p + c * q) * (d + e * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + f * dbh + g * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + i * Math.Log(standBA + 10) + j * tree.BAL));

            return dbhi;
        }

        /// <summary>
        /// Bound to WhiteSpruce and also used as the base of GetDBHI_PIAB. Same form and 25–50 fade
        /// as above, with no floor on the result.
        /// </summary>
        private static double GetDBHI_PIGL(NewfoundlandTree tree)
        {
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;
            double k = -0.0212986669460998;
            double a = -0.0626771538675681;
            double b = 0.607844132033535;
            double c = 0.582899316041572;
            double d = 0.985223190353078;
            double e = 0.0154398283386147;
            double f = -0.00551974661637179;
            double g = -0.182111501983697;
            double i = -0.173616947838759;
            double j = -0.00256509243471114;
            d += -0.0198482564704549;

            double p = tree.Stand.Management == NewfoundlandManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == NewfoundlandManagement.PCT ? 1 : 0;

            if (p + q > 0)
            {
                if (dbh >= 50) p = q = 0;
                else if (dbh > 25) { p *= (50 - dbh) / (25.0); q *= (50 - dbh) / (25.0); }
            }

            double dbhi = k * p + a * q + ((1 + b * p + c * q) * (d + e * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + f * dbh + g * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + i * Math.Log(standBA + 10) + j * tree.BAL));

            return dbhi;
        }

        /// <summary>
        /// Bound to OtherSoftwood. Same form and 25–50 fade, with the result floored at 0.01.
        /// </summary>
        private static double GetDBHI_PIMA(NewfoundlandTree tree)
        {
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;
            double k = -0.288047336404245;
            double a = -0.22211394141256;
            double b = 3.22720734980987;
            double c = 2.60391212182335;
            double d = 0.42379786062991;
            double e = 0.0044928331816122;
            double f = -0.00236563940479161;
            double g = -0.0438646054272451;
            double i = -0.0697612651453818;
            double j = -0.000924293136260967;
            d += -0.0188722095904565;

            double p = tree.Stand.Management == NewfoundlandManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == NewfoundlandManagement.PCT ? 1 : 0;

            if (p + q > 0)
            {
                if (dbh >= 50) p = q = 0;
                else if (dbh > 25) { p *= (50 - dbh) / (25.0); q *= (50 - dbh) / (25.0); }
            }

            double dbhi = k * p + a * q + ((1 + b * p + c * q) * (d + e * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + f * dbh + g * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + i * Math.Log(standBA + 10) + j * tree.BAL));
            if (dbhi < 0.01) dbhi = 0.01;

            return dbhi;
        }

        /// <summary>
        /// Bound to WhitePine. Same form and 25–50 fade, with no floor.
        /// </summary>
        private static double GetDBHI_PIST(NewfoundlandTree tree)
        {
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;
            double k = -0.120284033795131;
            double a = -0.127393523647006;
            double b = 0.689814380637814;
            double c = 0.34514585474865;
            double d = 1.3619355271672;
            double e = 0.0120973223183761;
            double f = -0.00446346611976524;
            double g = -0.19592786446425;
            double i = -0.227012033933518;
            double j = -0.00433070299128571;
            d += -0.0187287612047071;

            double p = tree.Stand.Management == NewfoundlandManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == NewfoundlandManagement.PCT ? 1 : 0;

            if (p + q > 0)
            {
                if (dbh >= 50) p = q = 0;
                else if (dbh > 25) { p *= (50 - dbh) / (25.0); q *= (50 - dbh) / (25.0); }
            }

            double dbhi = k * p + a * q + ((1 + b * p + c * q) * (d + e * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + f * dbh + g * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + i * Math.Log(standBA + 10) + j * tree.BAL));

            return dbhi;
        }

        /// <summary>
        /// Bound to JackPine; the management weights fade between DBH 20 and 30. The fade runs
        /// without the p + q &gt; 0 check, which gives the same result because zero weights stay
        /// zero when scaled.
        /// </summary>
        private static double GetDBHI_PIBA2(NewfoundlandTree tree)
        {
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;
            double k = -0.0958817669532974;
            double a = -0.08751131233438;
            double b = 1.07381110932993;
            double c = 0.784070921519239;
            double d = 0.914381952314847;
            double e = 0.0119602252549247;
            double f = -0.00562260215588498;
            double g = -0.13872068372179;
            double i = -0.188292640475307;
            double j = -0.000999496901423289;
            d += -0.0254146309458365;

            double p = tree.Stand.Management == NewfoundlandManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == NewfoundlandManagement.PCT ? 1 : 0;

            // At DBH 25 each weight becomes (30 − 25) / 10 = 0.5; from DBH 30 up both are zero.
            if (dbh >= 30) p = q = 0;
            else if (dbh > 20) { p *= (30 - dbh) / (30 - 20.0); q *= (30 - dbh) / (30 - 20.0); }

            double dbhi = k * p + a * q + ((1 + b * p + c * q) * (d + e * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + f * dbh + g * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + i * Math.Log(standBA + 10) + j * tree.BAL));

            return dbhi;
        }

        /// <summary>
        /// Bound to RedPine. Same form with the 20–30 fade, with no floor.
        /// </summary>
        private static double GetDBHI_PIRE(NewfoundlandTree tree)
        {
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;
            double k = -0.199609720868355;
            double a = -0.223573160245605;
            double b = 1.67714725810909;
            double c = 1.69115118912497;
            double d = 0.995403922329421;
            double e = 0.015449862962739;
            double f = -0.00580820779668961;
            double g = -0.0599417542707064;
            double i = -0.204569341429498;
            double j = -0.00106062668396471;
            d += -0.00226240431846567;

            double p = tree.Stand.Management == NewfoundlandManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == NewfoundlandManagement.PCT ? 1 : 0;

            if (p + q > 0)
            {
                if (dbh >= 30) p = q = 0;
                else if (dbh > 20) { p *= (30 - dbh) / (30 - 20.0); q *= (30 - dbh) / (30 - 20.0); }
            }

            double dbhi = k * p + a * q + ((1 + b * p + c * q) * (d + e * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + f * dbh + g * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + i * Math.Log(standBA + 10) + j * tree.BAL));

            return dbhi;
        }

        /// <summary>
        /// Bound to Tamarack. Same form and 25–50 fade, with no floor.
        /// </summary>
        private static double GetDBHI_LALA(NewfoundlandTree tree)
        {
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;
            double k = -0.367003638573283;
            double a = -0.268569608188997;
            double b = 2.21185880411145;
            double c = 1.70950713765606;
            double d = 0.51557675587961;
            double e = 0.0010130911801315;
            double f = -0.00606299648555919;
            double g = -0.109412330422387;
            double i = -0.02067316273554;
            double j = -0.00495640993518108;
            d += -0.0317537666731217;

            double p = tree.Stand.Management == NewfoundlandManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == NewfoundlandManagement.PCT ? 1 : 0;

            if (p + q > 0)
            {
                if (dbh >= 50) p = q = 0;
                else if (dbh > 25) { p *= (50 - dbh) / (25.0); q *= (50 - dbh) / (25.0); }
            }

            double dbhi = k * p + a * q + ((1 + b * p + c * q) * (d + e * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + f * dbh + g * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + i * Math.Log(standBA + 10) + j * tree.BAL));

            return dbhi;
        }

        /// <summary>
        /// Bound to RedMaple. Same form and 25–50 fade. Here k and a are positive, so planting or
        /// PCT add a fixed amount rather than subtract one.
        /// </summary>
        private static double GetDBHI_ACRU(NewfoundlandTree tree)
        {
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;
            double k = 0.0907668224688317;
            double a = 0.00931685296419151;
            double b = 0.0699863715459994;
            double c = 0.577944791659035;
            double d = 0.437997924888379;
            double e = 0.00766010409530375;
            double f = -0.00184968914101671;
            double g = -0.0945959827008463;
            double i = -0.0615376631033007;
            double j = -0.00036085756204358;
            d += -0.0178266892470023;

            double p = tree.Stand.Management == NewfoundlandManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == NewfoundlandManagement.PCT ? 1 : 0;

            if (p + q > 0)
            {
                if (dbh >= 50) p = q = 0;
                else if (dbh > 25) { p *= (50 - dbh) / (25.0); q *= (50 - dbh) / (25.0); }
            }

            double dbhi = k * p + a * q + ((1 + b * p + c * q) * (d + e * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + f * dbh + g * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + i * Math.Log(standBA + 10) + j * tree.BAL));

            return dbhi;
        }

        /// <summary>
        /// Bound to YellowBirch. Same form and 25–50 fade, floored at 0.01. Its j is positive, so
        /// higher BAL raises the linear term instead of lowering it.
        /// </summary>
        private static double GetDBHI_BEAL2(NewfoundlandTree tree)
        {
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;
            double k = 0.0345442841961962;
            double a = -0.451562151775193;
            double b = 0.527657928829011;
            double c = 1.96908359515964;
            double d = 0.769561565058344;
            double e = 0.00814248174192011;
            double f = -0.00280470490210841;
            double g = -0.190892264981811;
            double i = -0.134021444520703;
            double j = 0.00246948681315415;
            d += -0.0239139516641289;

            double p = tree.Stand.Management == NewfoundlandManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == NewfoundlandManagement.PCT ? 1 : 0;

            if (p + q > 0)
            {
                if (dbh >= 50) p = q = 0;
                else if (dbh > 25) { p *= (50 - dbh) / (25.0); q *= (50 - dbh) / (25.0); }
            }

            double dbhi = k * p + a * q + ((1 + b * p + c * q) * (d + e * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + f * dbh + g * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + i * Math.Log(standBA + 10) + j * tree.BAL));
            if (dbhi < 0.01) dbhi = 0.01;

            return dbhi;
        }

        /// <summary>
        /// Bound to WhiteBirch. Same form and 25–50 fade, floored at 0.01.
        /// </summary>
        private static double GetDBHI_BEPA(NewfoundlandTree tree)
        {
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;
            double k = 0.0171098675019982;
            double a = -0.0884245153496534;
            double b = 0.773917806560532;
            double c = 1.02401832693507;
            double d = 0.375083843540051;
            double e = 0.0136684894225329;
            double f = -0.00715885392638172;
            double g = -0.130970575129671;
            double i = -0.0355624509879674;
            double j = -0.00126845745918082;
            d += -0.0110776380752184;

            double p = tree.Stand.Management == NewfoundlandManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == NewfoundlandManagement.PCT ? 1 : 0;

            if (p + q > 0)
            {
                if (dbh >= 50) p = q = 0;
                else if (dbh > 25) { p *= (50 - dbh) / (25.0); q *= (50 - dbh) / (25.0); }
            }

            double dbhi = k * p + a * q + ((1 + b * p + c * q) * (d + e * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + f * dbh + g * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + i * Math.Log(standBA + 10) + j * tree.BAL));
            if (dbhi < 0.01) dbhi = 0.01;

            return dbhi;
        }

        private static double GetDBHI_BEPO(NewfoundlandTree tree)
        {
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;
            double k = -0.039029860030029;
            double a = -0.0600969147624847;
            double b = 1.22221684030064;
            double c = 1.01190070928327;
            double d = 0.413855789560065;
            double e = 0.00431200512042265;
            double f = -0.00642809528992687;
            double g = -0.110675665272834;
            double i = -0.0356955994187432;
            double j = -0.00121263385180565;
            d += -0.0265381663555664;

            double p = tree.Stand.Management == NewfoundlandManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == NewfoundlandManagement.PCT ? 1 : 0;

            if (p + q > 0)
            {
                if (dbh >= 50) p = q = 0;
                else if (dbh > 25) { p *= (50 - dbh) / (25.0); q *= (50 - dbh) / (25.0); }
            }

            double dbhi = k * p + a * q + ((1 + b * p + c * q) * (d + e * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + f * dbh + g * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + i * Math.Log(standBA + 10) + j * tree.BAL));
            if (dbhi < 0.01) dbhi = 0.01;

            return dbhi;
        }

        /// <summary>
        /// Shared by QuakingAspen and BalsamPoplar. Same form and 25–50 fade, floored at 0.01.
        /// </summary>
        private static double GetDBHI_Poplar(NewfoundlandTree tree)
        {
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;
            double k = 0.224485720071945;
            double a = -0.0377357958214405;
            double b = 0.224417217762449;
            double c = 0.630849417968421;
            double d = 0.515627803840004;
            double e = 0.0131520692026541;
            double f = -0.00422775435629097;
            double g = -0.238883959214439;
            double i = -0.0318688517358215;
            double j = -0.00185049962401011;
            d += -0.0180348083813906;

            double p = tree.Stand.Management == NewfoundlandManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == NewfoundlandManagement.PCT ? 1 : 0;

            if (p + q > 0)
            {
                if (dbh >= 50) p = q = 0;
                else if (dbh > 25) { p *= (50 - dbh) / (25.0); q *= (50 - dbh) / (25.0); }
            }

            double dbhi = k * p + a * q + ((1 + b * p + c * q) * (d + e * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + f * dbh + g * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + i * Math.Log(standBA + 10) + j * tree.BAL));
            if (dbhi < 0.01) dbhi = 0.01;

            return dbhi;
        }

        /// <summary>
        /// Bound to Alder. This is a simpler form with no management, site or stand basal area
        /// terms: k + a·ln(1+dbh) + b·dbh + c·ln(BAL+10). DBH below 3 is evaluated as 3, and the
        /// result is not floored here, leaving that to the 0.01 floor in PredictIncrement. At DBH 3
        /// and BAL 0 it gives about 1.806 + 0.205 − 0.294 − 0.981 ≈ 0.737.
        /// </summary>
        private static double GetDBHI_ALNUS(NewfoundlandTree tree)
        {
            var dbh = tree.DBH; if (dbh < 3) dbh = 3;

            double k = 1.80570751164088;
            double a = 0.148134097216255;
            double b = -0.0978746620950283;
            double c = -0.425947271702697;

            double dbhi = k + a * Math.Log(1 + dbh) + b * dbh + c * Math.Log(tree.BAL + 10);

            return dbhi;
        }

        /// <summary>
        /// Bound to NorwaySpruce. It takes the white spruce increment, floors it at 0.01, scales it
        /// by exp(a + b·BAL + c·standBA) and adds k. With BAL and standBA both 0 and a white spruce
        /// value of 0.3, r = 0.1429 + 0.3·e^0.0579 ≈ 0.1429 + 0.318 = 0.461.
        /// </summary>
        private static double GetDBHI_PIAB(NewfoundlandTree tree)
        {
            // The floor keeps the base positive before scaling, since GetDBHI_PIGL can return
            // values below 0.01.
            double whiteSpruceDbhi = GetDBHI_PIGL(tree); if (whiteSpruceDbhi < 0.01) whiteSpruceDbhi = 0.01;

            double k = 0.14291344;
            double a = 0.05793548;
            double b = -0.00975494;
            double c = -0.00857093;

            // Because b and c are negative, a higher BAL or stand basal area shrinks the
            // exponential factor.
            var r = k + whiteSpruceDbhi * Math.Exp(a + b * tree.BAL + c * standBA);
            if (r < 0.01) r = 0.01;

            return r;
        }
    }
}
