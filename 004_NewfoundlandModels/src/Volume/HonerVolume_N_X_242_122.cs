/*
 * Computes total, merchantable and net merchantable stem volume with two equation forms. Static
 * GetVolume asks GetParameters for a coefficient set. Balsam Fir and Black Spruce in districts 2
 * and 4 to 18 get a per-district set for the district formula; every other case gets a per-species
 * set for a form shaped like HonerVolume's. The method returns total volume and hands back clamped
 * merchantable and net volume through out parameters. The instance GetVolume reads a tree's
 * current or cycle-end DBH and height and returns total, gross or net volume according to its
 * merchantable flag and NetDownGrossVolumeIfPossible.
 */
using SOLTAZO.CommonModels;
using System;
using System.Collections.Generic;

namespace SOLTAZO.NewfoundlandModels.Volume
{
    /// <summary>
    /// Apart from NetDownGrossVolumeIfPossible, no state lives on instances; all coefficient tables
    /// are static.
    /// </summary>
    public sealed class HonerVolume_N_X_242_122
    {
        #region Fields

        /// <summary>
        /// One coefficient set. Under the district formula, a and b form the total-volume
        /// denominator, c, d and e the merchantable ratio, and nv_a to nv_c the net ratio. Under
        /// the species formula, t, a and b enter the total-volume equation and c, d and e the
        /// ratio.
        /// </summary>
        private class NewfoundlandVolumeParameters
        {
            /// <summary>
            /// Used only by the species formula, in the factor (1 - 0.04365 * t); district sets
            /// carry -999 here.
            /// </summary>
            public double t;

            public double a;

            public double b;

            public double c;

            public double d;

            public double e;

            /// <summary>
            /// A value of -999 in nv_a tells the district formula that this set has no net-volume
            /// coefficients.
            /// </summary>
            public double nv_a;

            public double nv_b;

            public double nv_c;

            public NewfoundlandVolumeParameters(double t, double a, double b, double c, double d, double e, double nv_a, double nv_b, double nv_c)
            {
                this.t = t;
                this.a = a;
                this.b = b;
                this.c = c;
                this.d = d;
                this.e = e;

                this.nv_a = nv_a;
                this.nv_b = nv_b;
                this.nv_c = nv_c;
            }


            /// <summary>
            /// Builds the Balsam Fir table indexed directly by district number, with 27 slots from
            /// 0 to 26. Slots 0, 1 and 3 stay null, so a caller may only index districts that hold
            /// a set; GetParameters reads only 2 and 4 to 18.
            /// </summary>
            public static NewfoundlandVolumeParameters[] GetParams_NX242_BF_District()
            {
                var district_params = new NewfoundlandVolumeParameters[]{
                    null, null,
                    new NewfoundlandVolumeParameters(-999, 262.322, 22922.7, 0.974644, -0.132053, -0.297085, 0.983241, -0.226207, -0.204599),
                    null,
                    new NewfoundlandVolumeParameters(-999, 437.8, 24897, 0.98018, -0.1585, -0.2708, 0.6884, 1.2318, -2.0652),
                    new NewfoundlandVolumeParameters(-999, 539.47, 21248.6, 0.974823, -0.123923, -0.216385, 0.679888, 1.26481, -1.92435),
                    new NewfoundlandVolumeParameters(-999, -137.705, 29503.7, 0.965777, -0.00124, -0.423416, 0.698104, 1.119163, -1.829755),
                    new NewfoundlandVolumeParameters(-999, -137.705, 29503.7, 0.965777, -0.00124, -0.423416, 0.698104, 1.119163, -1.829755),
                    new NewfoundlandVolumeParameters(-999, 539.47, 21248.6, 0.974824, -0.123923, -0.216385, 0.679888, 1.26481, -1.92435),
                    new NewfoundlandVolumeParameters(-999, 422.533, 22409, 0.980294, -0.171247, -0.238653, 0.979256, -1.086146, 1.145851),
                    new NewfoundlandVolumeParameters(-999, 223.389, 25844.6, 0.971973, -0.079675, -0.384698, 0.582519, 2.140849, -3.303438),
                    new NewfoundlandVolumeParameters(-999, -250.162, 32290.9, 0.908867, 0.502039, -1.654068, 0.995985, -0.211412, -0.689281),
                    new NewfoundlandVolumeParameters(-999, 223.389, 25844.6, 0.971973, -0.079675, -0.384698, 0.582519, 2.140849, -3.303438),
                    new NewfoundlandVolumeParameters(-999, 118.5, 27712, 0.95605, 0.00014, -0.487, 0.54449, 1.7336, -2.4493),
                    new NewfoundlandVolumeParameters(-999, 341.891, 23397.3, 0.982777, -0.251265, -0.061656, 0.960489, -0.27486, 0.712432),
                    new NewfoundlandVolumeParameters(-999, 355.127, 23577.2, 0.979869, -0.149891, -0.270167, 0.960812, -0.27486, 0.712432),
                    new NewfoundlandVolumeParameters(-999, 976.679, 19124.8, 0.975378, -0.269972, -0.117096, 0.978513, -0.680124, 0.664771),
                    new NewfoundlandVolumeParameters(-999, 363.236, 28987.6, 0.978818, -0.214649, -0.234138, 0.809946, 1.341591, -3.12522),
                    new NewfoundlandVolumeParameters(-999, 316.467, 30434.1, 0.977993, -0.19425, -0.434036, 0.980479, -0.257869, -0.383703),
                    new NewfoundlandVolumeParameters(-999, 631.598, 23697.4, 0.984417, -0.212482, -0.184066, 0.787487, 0.346134, -0.676701),
                    null, null, null, null, null, null, null};

                // Slots 19 to 26 all receive one shared set without net-volume coefficients.
                district_params[19] = new NewfoundlandVolumeParameters(-999, 508.87, 24940.8, -0.27849, 0.98578, -0.13313, -999, -999, -999);
                district_params[20] = new NewfoundlandVolumeParameters(-999, 508.87, 24940.8, -0.27849, 0.98578, -0.13313, -999, -999, -999);
                district_params[21] = new NewfoundlandVolumeParameters(-999, 508.87, 24940.8, -0.27849, 0.98578, -0.13313, -999, -999, -999);
                district_params[22] = new NewfoundlandVolumeParameters(-999, 508.87, 24940.8, -0.27849, 0.98578, -0.13313, -999, -999, -999);
                district_params[23] = new NewfoundlandVolumeParameters(-999, 508.87, 24940.8, -0.27849, 0.98578, -0.13313, -999, -999, -999);
                district_params[24] = new NewfoundlandVolumeParameters(-999, 508.87, 24940.8, -0.27849, 0.98578, -0.13313, -999, -999, -999);
                district_params[25] = new NewfoundlandVolumeParameters(-999, 508.87, 24940.8, -0.27849, 0.98578, -0.13313, -999, -999, -999);
                district_params[26] = new NewfoundlandVolumeParameters(-999, 508.87, 24940.8, -0.27849, 0.98578, -0.13313, -999, -999, -999);

                return district_params;
            }

            /// <summary>
            /// Black Spruce counterpart, with the same 27-slot layout and the same null slots.
            /// </summary>
            public static NewfoundlandVolumeParameters[] GetParams_NX242_BS_District()
            {
                var district_params = new NewfoundlandVolumeParameters[]{
                    null, null,
                    new NewfoundlandVolumeParameters(-999, 103.609, 24081.6, 0.94887, 0.033554, -0.538523,  0.908028, 0.17713, -0.691993),
                    null,
                    new NewfoundlandVolumeParameters(-999, 265.5, 25703, 0.95693, 0.0145, -0.52473,  0.92645, -0.0561, -0.4103),
                    new NewfoundlandVolumeParameters(-999, 701.669, 18339.2, 0.96771, -0.075511, -0.296611,  0.913574, 0.151089, -0.548499),
                    new NewfoundlandVolumeParameters(-999, 221.735, 26194.7, 0.979041, -0.136302, -0.270339,  0.823445, 0.509031, -1.113124),
                    new NewfoundlandVolumeParameters(-999, 221.735, 26194.7, 0.970494, -0.136302, -0.270339,  0.823445, 0.509031, -1.113124),
                    new NewfoundlandVolumeParameters(-999, 410.642, 20619.1, 0.972089, -0.091555, -0.265896,  0.979059, -0.241433, -0.07342),
                    new NewfoundlandVolumeParameters(-999, 637.508, 19483.9, 0.991722, -0.295545, 0.005044,  0.831684, 0.026773, -0.004683),
                    new NewfoundlandVolumeParameters(-999, 232.837, 25533.5, 0.973079, -0.078912, -0.382876,  0.852451, 0.434123, -0.996256),
                    new NewfoundlandVolumeParameters(-999, 250.038, 25895.4, 0.976197, -0.111445, -0.329052,  0.968237, -0.173999, -0.287188),
                    new NewfoundlandVolumeParameters(-999, 564.943, 21351.5, 0.976105, -0.14372, -0.209912,  0.213688, 4.34915, -6.086958),
                    new NewfoundlandVolumeParameters(-999, 61.3, 28162, 0.96511, -0.04424, -0.4465,  0.84868, 0.3249, -0.8821),
                    new NewfoundlandVolumeParameters(-999, 493.562, 21638.5, 0.982363, -0.223579, -0.19622,  0.973822, -0.487512, 0.243262),
                    new NewfoundlandVolumeParameters(-999, 359.545, 24820.5, 0.989523, -0.264598, -0.200187,  1.135679, -1.85546, 2.11607),
                    new NewfoundlandVolumeParameters(-999, 434.071, 21962.4, 0.969936, -0.125432, -0.346514,  0.908656, -0.038002, -0.427857),
                    new NewfoundlandVolumeParameters(-999, 315.579, 30525.9, 0.973515, -0.175156, -0.397072,  0.984112, -0.561918, 0.15881),
                    new NewfoundlandVolumeParameters(-999, 738.709, 28667.6, 0.983174, -0.256851, -0.40572,  0.911441, 0.061013, -0.798157),
                    new NewfoundlandVolumeParameters(-999, 353.675, 24667.5, 0.965961, -0.074168, -0.411016,  0.701274, 1.15934, -1.835772),
                    null, null, null, null, null, null, null};

                // As in the Balsam Fir table, slots 19 to 26 get one shared set with no net
                // coefficients.
                district_params[19] = new NewfoundlandVolumeParameters(-999, 503.859, 24113.8, -0.09953, 0.96175, -0.61195, -999, -999, -999);
                district_params[20] = new NewfoundlandVolumeParameters(-999, 503.859, 24113.8, -0.09953, 0.96175, -0.61195, -999, -999, -999);
                district_params[21] = new NewfoundlandVolumeParameters(-999, 503.859, 24113.8, -0.09953, 0.96175, -0.61195, -999, -999, -999);
                district_params[22] = new NewfoundlandVolumeParameters(-999, 503.859, 24113.8, -0.09953, 0.96175, -0.61195, -999, -999, -999);
                district_params[23] = new NewfoundlandVolumeParameters(-999, 503.859, 24113.8, -0.09953, 0.96175, -0.61195, -999, -999, -999);
                district_params[24] = new NewfoundlandVolumeParameters(-999, 503.859, 24113.8, -0.09953, 0.96175, -0.61195, -999, -999, -999);
                district_params[25] = new NewfoundlandVolumeParameters(-999, 503.859, 24113.8, -0.09953, 0.96175, -0.61195, -999, -999, -999);
                district_params[26] = new NewfoundlandVolumeParameters(-999, 503.859, 24113.8, -0.09953, 0.96175, -0.61195, -999, -999, -999);

                return district_params;
            }

            /// <summary>
            /// Per-species sets for the species formula. Every set shares the ratio coefficients
            /// 0.9604, -0.166 and -0.7868, differs only in t, a and b, and has no net coefficients.
            /// A new dictionary is built on each call, so the result is held in SpeciesParams; a
            /// duplicate key would throw while it is built.
            /// </summary>
            public static Dictionary<PlantCodes, NewfoundlandVolumeParameters> GetParams_NX122_NX67()
            {
                return new Dictionary<PlantCodes, NewfoundlandVolumeParameters>() {
                    { PlantCodes.EasternWhitePine, new NewfoundlandVolumeParameters( 0.184, 0.691, 363.676, 0.9604, -0.166, -0.7868, -999, -999, -999 ) },
                    { PlantCodes.JackPine, new NewfoundlandVolumeParameters( 0.184, 0.691, 363.676, 0.9604, -0.166, -0.7868, -999, -999, -999 ) },
                    { PlantCodes.RedPine, new NewfoundlandVolumeParameters( 0.184, 0.691, 363.676, 0.9604, -0.166, -0.7868, -999, -999, -999 ) },
                    { PlantCodes.BlackSpruce, new NewfoundlandVolumeParameters( 0.164, 3.092, 253.123, 0.9604, -0.166, -0.7868, -999, -999, -999 ) },
                    { PlantCodes.WhiteSpruce, new NewfoundlandVolumeParameters( 0.176,2.184, 287.181, 0.9604, -0.166, -0.7868, -999, -999, -999 ) },
                    { PlantCodes.BalsamFir, new NewfoundlandVolumeParameters( 0.152,2.139, 301.634, 0.9604, -0.166, -0.7868, -999, -999, -999 ) },
                    { PlantCodes.Tamarack, new NewfoundlandVolumeParameters( 0.213,3.541, 295.289, 0.9604, -0.166, -0.7868, -999, -999, -999 ) },
                    { PlantCodes.QuakingAspen, new NewfoundlandVolumeParameters( 0.127,-0.312, 436.683, 0.9604, -0.166, -0.7868, -999, -999, -999 ) },
                    { PlantCodes.PaperBirch, new NewfoundlandVolumeParameters( 0.176,2.222, 300.373, 0.9604, -0.166, -0.7868,  -999, -999, -999 ) },
                    { PlantCodes.YellowBirch, new NewfoundlandVolumeParameters( 0.181,1.475, 369.588, 0.9604, -0.166, -0.7868, -999, -999, -999 ) },
                    { PlantCodes.RedMaple, new NewfoundlandVolumeParameters( 0.176,2.222, 300.373, 0.9604, -0.166, -0.7868, -999, -999, -999 ) },
                    { PlantCodes.GrayBirch,       new NewfoundlandVolumeParameters( 0.176,2.222, 300.373, 0.9604, -0.166, -0.7868, -999, -999, -999 ) },
                    // the species without parameters take their surrogate's: red spruce and other softwoods black spruce's, alder and unknown paper birch's
                    { PlantCodes.RedSpruce, new NewfoundlandVolumeParameters( 0.164, 3.092, 253.123, 0.9604, -0.166, -0.7868, -999, -999, -999 ) },
                    { PlantCodes.CONIFER, new NewfoundlandVolumeParameters( 0.164, 3.092, 253.123, 0.9604, -0.166, -0.7868, -999, -999, -999 ) },
                    { PlantCodes.ALDEX, new NewfoundlandVolumeParameters( 0.176,2.222, 300.373, 0.9604, -0.166, -0.7868,  -999, -999, -999 ) },
                    { PlantCodes.UNDPCD, new NewfoundlandVolumeParameters( 0.176,2.222, 300.373, 0.9604, -0.166, -0.7868,  -999, -999, -999 ) }
                };
            }
        }

        #endregion Fields

        #region Constructors

        #endregion Constructors

        /// <summary>
        /// Read only by the instance GetVolume and only for merchantable requests. The net value it
        /// selects equals the gross value whenever the chosen set has no net coefficients.
        /// </summary>
        [Commandable("If set to true, gross volume calculations will use net volume calculations where possible. See documentation on issues/assuptions with this calculation.")]
        public bool NetDownGrossVolumeIfPossible { get; set; }


        /// <summary>
        /// Takes the species code and the stand's district from the tree and picks current or
        /// cycle-end DBH and height. It passes the species top diameter and stump height to the
        /// static overload only when merchantable is true.
        /// </summary>
        public double GetVolume(NewfoundlandTree tree, bool merchantable, bool atCycleEnd = false)
        {
            double volume;

            var sp = tree.Species.Code;
            var district = tree.Stand.District;

            double dbh = atCycleEnd ? tree.DBH_AtCycleEnd() : tree.DBH;

            double height = atCycleEnd ? tree.HeightAtCycleEnd() : tree.Height;

            double netVol;
            // Both out values are always computed; the flags below only choose whether total,
            // gross or net volume is returned.
            volume = GetVolume(
                    sp,
                    district,
                    dbh,
                    height,
                    merchantable ? tree.Species.TopDiameter : 0,
                    merchantable ? tree.Species.StumpHeight : 0,
                    out double grossVol,
                    out netVol);

            if (merchantable)
            {
                if (NetDownGrossVolumeIfPossible)
                    return netVol;
                else
                    return grossVol;
            }
            else
            {
                // Non-merchantable requests return total volume, computed with a top diameter and
                // stump height of 0.
                return volume;
            }
        }

        /// <summary>
        /// Returns total volume fVOL and fills merchVol and netMerchVol. merchVol is held between 0
        /// and fVOL. netMerchVol equals merchVol when no net coefficients exist, is capped at
        /// merchVol, and is raised to at least 95 percent of merchVol when constrainNetVolume is
        /// true. Throws ArgumentException when no parameters exist for the species and district.
        /// </summary>
        public static double GetVolume(PlantCodes species, int district, double dbh, double ht, double topDIB, double stumpHt, out double merchVol, out double netMerchVol, bool constrainNetVolume = true)
        {
            var paramSet = GetParameters(species, district, out var useDistrictFormula);

            double fVOL = 0;

            // NaN marks net volume as not computed; only the district formula with real net
            // coefficients replaces it.
            netMerchVol = double.NaN;

            if (useDistrictFormula)
            {
                // District formula total: dbh^2 / (a + b/ht). For Balsam Fir in district 2 with
                // dbh 20 and ht 15, this is 400 / (262.322 + 1528.18) = 0.2234.
                fVOL += ((Math.Pow(dbh, 2.0) / (paramSet.a + (paramSet.b / ht))));

                // fTD grows with top diameter relative to DBH and with stump height relative to
                // height; with topDIB 9 and stumpHt 0.3 in the example it is 0.2025 * 1.02 =
                // 0.20655.
                double fTD = Math.Pow(topDIB / dbh, 2.0) * (1.0 + (stumpHt / ht));

                // In the example the ratio is 0.974644 - 0.02728 - 0.01268 = 0.93469, so merchVol
                // is 0.2088.
                merchVol = fVOL * (paramSet.c + paramSet.d * fTD + paramSet.e * (fTD * fTD));

                // Applies the same quadratic with the net coefficients, giving a ratio of 0.92779
                // and a net of 0.2073 in the example. That lies between 95 percent of merchVol
                // (0.1984) and merchVol, so the checks below leave it unchanged.
                if (paramSet.nv_a != -999)
                    netMerchVol = fVOL * (paramSet.nv_a + paramSet.nv_b * fTD + paramSet.nv_c * (fTD * fTD));
            } 
            else
            {
                // Species formula total, the same shape as HonerVolume's: t takes the place of b2,
                // a of c1 and b of c2, with 0.00439 as the leading constant.
                fVOL += 0.00439 * dbh * dbh * Math.Pow(1.0 - 0.04365 * paramSet.t, 2)
               / (paramSet.a + 0.3048 * paramSet.b / ht);

                // Unlike the district formula, the top-diameter ratio here divides by DBH already
                // reduced by the t factor.
                double fTD = Math.Pow(topDIB /
                  (dbh * (1.0 - 0.04365 * paramSet.t)), 2.0) * (1.0 + (stumpHt / ht));

                merchVol = fVOL * (paramSet.c + paramSet.d * fTD + paramSet.e * (fTD * fTD));
            }

            // A quadratic ratio can fall outside the usable range at extreme fTD, so merchantable
            // volume is clamped between 0 and the total.
            if (merchVol < 0)
                merchVol = 0;
            if (merchVol > fVOL)
                merchVol = fVOL;

            // When no net value was computed, net volume simply mirrors merchantable volume.
            if (double.IsNaN(netMerchVol))
                netMerchVol = merchVol;
            else if (netMerchVol > merchVol) {
                netMerchVol = merchVol;
            } else if (constrainNetVolume && netMerchVol < (merchVol * 0.95)) {
                // A net value below 95 percent of merchantable is raised to that floor, so in this
                // mode net is never less than 0.95 * merchVol.
                netMerchVol = merchVol * 0.95;
            }

            // The total is returned without clamping; callers that want merchantable or net volume
            // read the out parameters.
            return fVOL;
        }

        /// <summary>
        /// Chooses the coefficient set and reports which formula it belongs to through
        /// useDistrictFormula.
        /// </summary>
        private static NewfoundlandVolumeParameters GetParameters(PlantCodes species, int district, out bool useDistrictFormula)
        {
            try
            {

                // Only districts 2 and 4 to 18 have district sets, and only for Balsam Fir and
                // Black Spruce; these indexes fall on non-null slots of both tables.
                if (district == 2 || (district >= 4 && district <= 18))
                {
                    if (species == PlantCodes.BalsamFir)
                    {
                        useDistrictFormula = true;
                        return BF_DistrictParams[district];
                    }

                    if (species == PlantCodes.BlackSpruce)
                    {
                        useDistrictFormula = true;
                        return BS_DistrictParams[district];
                    }

                    useDistrictFormula = false;
                    // Three species borrow another species' set: Norway Spruce uses White Spruce,
                    // Balsam Poplar uses Quaking Aspen and Other Hardwood uses Paper Birch. The
                    // else branch below repeats the same mapping.
                    if (species == PlantCodes.NorwaySpruce)
                    {
                        return SpeciesParams[PlantCodes.WhiteSpruce];
                    }
                    else if (species == PlantCodes.BalsamPoplar)
                    {
                        return SpeciesParams[PlantCodes.QuakingAspen];
                    }
                    else if (species == PlantCodes.OtherHardwood)
                    {
                        return SpeciesParams[PlantCodes.PaperBirch];
                    }
                    else
                    {
                        return SpeciesParams[species];
                    }
                }

                // district parameters are only available for balsam fir and black spruce
                else
                {
                    useDistrictFormula = false;
                    if (species == PlantCodes.NorwaySpruce)
                    {
                        return SpeciesParams[PlantCodes.WhiteSpruce];
                    }
                    else if (species == PlantCodes.BalsamPoplar)
                    {
                        return SpeciesParams[PlantCodes.QuakingAspen];
                    }
                    else if (species == PlantCodes.OtherHardwood)
                    {
                        return SpeciesParams[PlantCodes.PaperBirch];
                    }
                    else
                    {
                        return SpeciesParams[species];
                    }
                }

            }
            catch (Exception e)
            {
                // Wraps any failure, including the KeyNotFoundException from a species missing in
                // SpeciesParams, into one ArgumentException that names species and district and
                // keeps the original as inner exception.
                throw new ArgumentException("No valid volume parameters for Species " + species.ToString()
                        + " in District " + district + ".", e);
            }
        }

        
        
        
        #region Method Helpers

        /// <summary>
        /// Static initializers run before any static member is first used, so GetParameters sees
        /// built tables even though they are declared after it.
        /// </summary>
        private static readonly NewfoundlandVolumeParameters[] BF_DistrictParams = NewfoundlandVolumeParameters.GetParams_NX242_BF_District();
        private static readonly NewfoundlandVolumeParameters[] BS_DistrictParams = NewfoundlandVolumeParameters.GetParams_NX242_BS_District();

        /// <summary>
        /// Built once and afterwards only read, by every instance.
        /// </summary>
        private static readonly Dictionary<PlantCodes, NewfoundlandVolumeParameters> SpeciesParams = NewfoundlandVolumeParameters.GetParams_NX122_NX67();


        #endregion

        #region Test
        public static void Test()
        {
        }
        #endregion
    }
}
