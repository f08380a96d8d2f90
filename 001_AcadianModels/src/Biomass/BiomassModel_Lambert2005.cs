/*
 * Computes the biomass of each tree component (stem wood, stem bark, branches and foliage) from
 * diameter alone, or from diameter and height, with one power equation per component and
 * coefficients picked per species. The constructor walks the given species list once, builds a
 * LambertParameters object for each entry and stores it at the array slot equal to that species'
 * ListIndex. Both GetBiomass overloads read that slot back, so the indices must not change after
 * construction. LambertParameters picks its coefficients through a branch tree: gymnosperm or not,
 * then genus, then for some genera a single plant code, falling back to a genus-level set and then
 * a group-level set. Each call does four Math.Pow products and returns a new TreeBiomass, and
 * nothing is cached between calls.
 */
using System;

using SOLTAZO.CommonModels;

namespace SOLTAZO.AcadianModels.Biomass {
    /// <summary>
    /// Sealed BiomassModel whose two GetBiomass overrides share one coefficient lookup. The only
    /// per-instance state is the coefficient array, which is filled in the constructor and never
    /// changed afterwards. Many calls can therefore reuse one instance without recomputing any
    /// branch selection.
    /// </summary>
    public sealed class BiomassModel_Lambert2005 : BiomassModel {

        #region Fields

        private readonly TreeSpeciesList SpeciesList;
        /// <summary>
        /// Coefficient sets indexed by TreeSpecies.ListIndex, one slot per entry of the list passed
        /// to the constructor. A lookup with a species whose ListIndex is outside 0..Count-1 throws
        /// IndexOutOfRangeException. A species from another list whose index happens to fall in
        /// range silently gets the coefficients of whichever species owns that slot here.
        /// </summary>
        private readonly LambertParameters[] SpeciesParameters;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds every coefficient set up front, so each later GetBiomass call costs only one
        /// array read and the arithmetic. A null list fails at species.Count with a
        /// NullReferenceException before anything is stored. An empty list yields a zero-length
        /// array, and every later lookup then throws.
        /// </summary>
        public BiomassModel_Lambert2005(TreeSpeciesList species) {
            this.SpeciesList = species;
            // The array length is the list count, so ListIndex values are expected to run from 0
            // to Count-1. An index equal to or above Count throws here during construction, not
            // later.
            this.SpeciesParameters = new LambertParameters[species.Count];
            // Each species is placed by its own ListIndex rather than by loop position, so the
            // list's enumeration order does not matter. If two species share an index, the one
            // enumerated later overwrites the earlier one. A slot that no species claims stays
            // null, and GetBiomass would then throw on its first field read.
            foreach (TreeSpecies ts in species) { this.SpeciesParameters[ts.ListIndex] = new LambertParameters(ts); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Diameter-only form: each component is coefficient1 × dbh^coefficient2, with both taken
        /// from the DBH_ fields of the species' set. For example, a species matching
        /// PlantCodes.AbiesBalsamea with dbh 10 gives stem wood 0.0534 × 10^2.403 ≈ 0.0534 × 252.9
        /// ≈ 13.5. The result is in whatever units the coefficients were fitted for; this code does
        /// no conversion.
        /// </summary>
        public override TreeBiomass GetBiomass(TreeSpecies species, double dbh) {
            // Same index lookup as the height overload, so both overloads always use the same
            // branch choice for a given species.
            LambertParameters p = this.SpeciesParameters[species.ListIndex];
            // Math.Pow rules carry through: dbh 0 gives 0 for each component, because every DBH
            // exponent here is positive. A negative dbh with a non-integer exponent gives NaN. The
            // four components are set independently, and no total is computed here.
            return new TreeBiomass() {
                StemWood = p.DBH_bwood1 * Math.Pow(dbh, p.DBH_bwood2),
                StemBark = p.DBH_bbark1 * Math.Pow(dbh, p.DBH_bbark2),
                Branches = p.DBH_bbranches1 * Math.Pow(dbh, p.DBH_bbranches2),
                Foliage = p.DBH_bfoliage1 * Math.Pow(dbh, p.DBH_bfoliage2)
            };
        }

        /// <summary>
        /// Diameter-and-height form: each component is coefficient1 × dbh^coefficient2 ×
        /// height^coefficient3, with all three taken from the HT_ fields. For the AbiesBalsamea set
        /// with dbh 10 and height 10, stem wood is 0.0294 × 10^1.8357 × 10^0.864 = 0.0294 ×
        /// 10^2.6997 ≈ 0.0294 × 500.8 ≈ 14.7. This is close to, but not equal to, the 13.5 from the
        /// diameter-only overload, because the two sets of coefficients are separate.
        /// </summary>
        public override TreeBiomass GetBiomass(TreeSpecies species, double dbh, double height) {
            // The HT_ coefficients are separate values, not the DBH_ ones with an extra term, so
            // the two overloads can disagree for the same tree.
            LambertParameters p = this.SpeciesParameters[species.ListIndex];
            // Where a height exponent is 0.0, Math.Pow(height, 0.0) returns 1, so that component
            // ignores height entirely, even for height 0. Where a height exponent is negative, a
            // height of 0 gives PositiveInfinity for that component. A taller tree with the same
            // dbh then gets less of that component.
            return new TreeBiomass() {
                StemWood = p.HT_bwood1 * Math.Pow(dbh, p.HT_bwood2) * Math.Pow(height, p.HT_bwood3),
                StemBark = p.HT_bbark1 * Math.Pow(dbh, p.HT_bbark2) * Math.Pow(height, p.HT_bbark3),
                Branches = p.HT_bbranches1 * Math.Pow(dbh, p.HT_bbranches2) * Math.Pow(height, p.HT_bbranches3),
                Foliage = p.HT_bfoliage1 * Math.Pow(dbh, p.HT_bfoliage2) * Math.Pow(height, p.HT_bfoliage3)
            };
        }

        #endregion

        #region Nested Classes

        /// <summary>
        /// Holds one species' twenty coefficients: eight for the diameter-only equations (a
        /// multiplier and a dbh exponent per component) and twelve for the height equations (a
        /// multiplier, a dbh exponent and a height exponent per component). The constructor runs
        /// once per species and all fields are readonly afterwards.
        /// </summary>
        private sealed class LambertParameters {
            /// <summary>
            /// Fields start as NaN, so a coefficient left unassigned by the branch tree would turn
            /// its component's result into NaN rather than a silent zero.
            /// </summary>
            public readonly Double DBH_bwood1 = Double.NaN;
            public readonly Double DBH_bwood2 = Double.NaN;
            public readonly Double DBH_bbark1 = Double.NaN;
            public readonly Double DBH_bbark2 = Double.NaN;
            public readonly Double DBH_bbranches1 = Double.NaN;
            public readonly Double DBH_bbranches2 = Double.NaN;
            public readonly Double DBH_bfoliage1 = Double.NaN;
            public readonly Double DBH_bfoliage2 = Double.NaN;

            /// <summary>
            /// Naming pattern for the height set: 1 is the multiplier, 2 is the dbh exponent and 3
            /// is the height exponent. The same pattern holds for DBH_ fields, which have only 1
            /// and 2.
            /// </summary>
            public readonly Double HT_bbark1 = Double.NaN;
            public readonly Double HT_bbark2 = Double.NaN;
            public readonly Double HT_bbark3 = Double.NaN;
            public readonly Double HT_bbranches1 = Double.NaN;
            public readonly Double HT_bbranches2 = Double.NaN;
            public readonly Double HT_bbranches3 = Double.NaN;
            public readonly Double HT_bfoliage1 = Double.NaN;
            public readonly Double HT_bfoliage2 = Double.NaN;
            public readonly Double HT_bfoliage3 = Double.NaN;
            public readonly Double HT_bwood1 = Double.NaN;
            public readonly Double HT_bwood2 = Double.NaN;
            public readonly Double HT_bwood3 = Double.NaN;

            /// <summary>
            /// Picks coefficients by testing the species in a fixed order: the IsGymnosperm split
            /// first, then genus tests in the order written, then plant-code tests inside a genus.
            /// The first match wins. A species that matches a tested genus but none of its listed
            /// plant codes gets that genus's final else set. A species whose genus is not tested
            /// gets the group-wide fallback at the end of its gymnosperm or angiosperm branch.
            /// </summary>
            public LambertParameters(TreeSpecies species) {
                // Splits the tree into two groups, so a genus is only ever looked for on its own
                // side, and each side ends with its own group-level fallback set.
                if (species.IsGymnosperm) {
                    // Compares the species against a Genera value. The inner test then narrows it
                    // to a single plant code.
                    if (species == Genera.Abies) {
                        // Only this plant code gets the first Abies set. Any other species equal
                        // to Genera.Abies falls to the else set below.
                        if (species == PlantCodes.AbiesBalsamea) {
                            this.DBH_bwood1 = 5.34E-2;
                            this.DBH_bwood2 = 2.403;
                            this.DBH_bbark1 = 1.15E-2;
                            this.DBH_bbark2 = 2.3484;
                            this.DBH_bbranches1 = 7.0E-3;
                            this.DBH_bbranches2 = 2.5406;
                            this.DBH_bfoliage1 = 8.4E-2;
                            this.DBH_bfoliage2 = 1.6695;

                            // Height-form coefficients for the same species. Their dbh exponents
                            // differ from the DBH_ ones because height now carries part of the
                            // size effect.
                            this.HT_bbark1 = 5.3E-3;
                            this.HT_bbark2 = 2.0876;
                            this.HT_bbark3 = 0.5842;
                            this.HT_bbranches1 = 1.17E-2;
                            this.HT_bbranches2 = 3.5097;
                            // A negative height exponent means branch mass falls as height rises
                            // at a fixed dbh. With dbh 10 and height 10 this gives 0.0117 ×
                            // 10^3.5097 × 10^-1.3006 = 0.0117 × 10^2.2091 ≈ 1.89, and doubling
                            // height multiplies the result by 2^-1.3006 ≈ 0.41.
                            this.HT_bbranches3 = -1.3006;
                            this.HT_bfoliage1 = 1.245E-1;
                            this.HT_bfoliage2 = 2.523;
                            this.HT_bfoliage3 = -1.123;
                            this.HT_bwood1 = 2.94E-2;
                            this.HT_bwood2 = 1.8357;
                            this.HT_bwood3 = 0.864;
                        }
                        else {
                            // Genus-level Abies set, used for every species equal to Genera.Abies
                            // except PlantCodes.AbiesBalsamea.
                            this.DBH_bwood1 = 5.28E-2;
                            this.DBH_bwood2 = 2.4309;
                            this.DBH_bbark1 = 1.08E-2;
                            this.DBH_bbark2 = 2.3876;
                            this.DBH_bbranches1 = 1.21E-2;
                            this.DBH_bbranches2 = 2.3519;
                            this.DBH_bfoliage1 = 2.51E-2;
                            this.DBH_bfoliage2 = 2.0389;

                            this.HT_bbark1 = 9.0E-4;
                            this.HT_bbark2 = 1.446;
                            this.HT_bbark3 = 1.8839;
                            this.HT_bbranches1 = 4.7E-2;
                            this.HT_bbranches2 = 2.9288;
                            this.HT_bbranches3 = -1.1588;
                            this.HT_bfoliage1 = 5.51E-2;
                            this.HT_bfoliage2 = 1.7585;
                            // A height exponent of 0.0 makes foliage in the height form depend on
                            // dbh alone: 0.0551 × dbh^1.7585 × 1.
                            this.HT_bfoliage3 = 0.0;
                            this.HT_bwood1 = 2.68E-2;
                            this.HT_bwood2 = 1.7579;
                            this.HT_bwood3 = 0.9871;
                        }
                    }
                    else if (species == Genera.Picea) {
                        // First of two plant-code tests inside Picea. The order between this one
                        // and PiceaRubens only matters if a species could equal both.
                        if (species == PlantCodes.PiceaMariana) {
                            this.DBH_bwood1 = 0.0477;
                            this.DBH_bwood2 = 2.5147;
                            this.DBH_bbark1 = 0.0153;
                            this.DBH_bbark2 = 2.2429;
                            this.DBH_bbranches1 = 0.0278;
                            this.DBH_bbranches2 = 2.0839;
                            this.DBH_bfoliage1 = 0.1648;
                            this.DBH_bfoliage2 = 1.4143;

                            this.HT_bbark1 = 0.0115;
                            this.HT_bbark2 = 1.7405;
                            this.HT_bbark3 = 0.6589;
                            this.HT_bbranches1 = 0.038;
                            this.HT_bbranches2 = 3.2558;
                            this.HT_bbranches3 = -1.4218;
                            this.HT_bfoliage1 = 0.2048;
                            this.HT_bfoliage2 = 2.5754;
                            this.HT_bfoliage3 = -1.3704;
                            this.HT_bwood1 = 0.0309;
                            this.HT_bwood2 = 1.7527;
                            this.HT_bwood3 = 1.0014;
                        }
                        else if (species == PlantCodes.PiceaRubens) {
                            // Second Picea plant code. A species equal to Genera.Picea that
                            // matches neither code reaches the genus-level else set.
                            this.DBH_bwood1 = 0.0989;
                            this.DBH_bwood2 = 2.2814;
                            this.DBH_bbark1 = 0.022;
                            this.DBH_bbark2 = 2.0908;
                            this.DBH_bbranches1 = 0.0005;
                            this.DBH_bbranches2 = 3.275;
                            this.DBH_bfoliage1 = 0.0066;
                            this.DBH_bfoliage2 = 2.4213;

                            this.HT_bbark1 = 0.0274;
                            this.HT_bbark2 = 2.0188;
                            // Bark, branches and foliage height exponents are all 0.0 in this set,
                            // so in the height overload only stem wood changes with height. For
                            // example, foliage is 0.0106 × dbh^2.2709 whether height is 5 or 25.
                            this.HT_bbark3 = 0.0;
                            this.HT_bbranches1 = 0.0005;
                            this.HT_bbranches2 = 3.3136;
                            this.HT_bbranches3 = 0.0;
                            this.HT_bfoliage1 = 0.0106;
                            this.HT_bfoliage2 = 2.2709;
                            this.HT_bfoliage3 = 0.0;
                            this.HT_bwood1 = 0.0143;
                            this.HT_bwood2 = 1.6441;
                            this.HT_bwood3 = 1.4065;
                        }
                        else {
                            // Genus-level Picea fallback, used for any species equal to
                            // Genera.Picea other than the two plant codes above.
                            this.DBH_bwood1 = 0.0359;
                            this.DBH_bwood2 = 2.5775;
                            this.DBH_bbark1 = 0.0116;
                            this.DBH_bbark2 = 2.3022;
                            this.DBH_bbranches1 = 0.0283;
                            this.DBH_bbranches2 = 2.0823;
                            this.DBH_bfoliage1 = 0.1601;
                            this.DBH_bfoliage2 = 1.467;

                            this.HT_bbark1 = 0.0124;
                            this.HT_bbark2 = 1.6962;
                            this.HT_bbark3 = 0.6489;
                            this.HT_bbranches1 = 3.25E-2;
                            this.HT_bbranches2 = 2.8573;
                            this.HT_bbranches3 = -9.127E-1;
                            this.HT_bfoliage1 = 0.202;
                            this.HT_bfoliage2 = 2.3802;
                            this.HT_bfoliage3 = -1.1103;
                            this.HT_bwood1 = 0.0265;
                            this.HT_bwood2 = 1.7952;
                            this.HT_bwood3 = 0.9733;
                        }
                    }
                    else if (species == Genera.Pinus) {
                        // First of three plant-code tests inside Pinus. Each has its own full set
                        // of coefficients.
                        if (species == PlantCodes.PinusStrobus) {
                            this.DBH_bwood1 = 0.0997;
                            this.DBH_bwood2 = 2.2709;
                            this.DBH_bbark1 = 0.0192;
                            this.DBH_bbark2 = 2.2038;
                            this.DBH_bbranches1 = 5.6E-3;
                            this.DBH_bbranches2 = 2.6011;
                            this.DBH_bfoliage1 = 2.84E-2;
                            this.DBH_bfoliage2 = 1.9375;

                            this.HT_bbark1 = 0.0069;
                            this.HT_bbark2 = 1.6589;
                            this.HT_bbark3 = 0.9582;
                            this.HT_bbranches1 = 0.0184;
                            this.HT_bbranches2 = 3.1968;
                            this.HT_bbranches3 = -1.0876;
                            this.HT_bfoliage1 = 0.0584;
                            this.HT_bfoliage2 = 2.2389;
                            this.HT_bfoliage3 = -0.5968;
                            this.HT_bwood1 = 1.7E-2;
                            this.HT_bwood2 = 1.7779;
                            this.HT_bwood3 = 1.137;
                        }
                        else if (species == PlantCodes.PinusBanksiana) {
                            // Second Pinus plant code, reached only when the PinusStrobus test
                            // fails.
                            this.DBH_bwood1 = 0.0804;
                            this.DBH_bwood2 = 2.4041;
                            this.DBH_bbark1 = 0.0184;
                            this.DBH_bbark2 = 2.0703;
                            this.DBH_bbranches1 = 0.0079;
                            this.DBH_bbranches2 = 2.4155;
                            this.DBH_bfoliage1 = 3.89E-2;
                            this.DBH_bfoliage2 = 1.729;

                            this.HT_bbark1 = 0.0141;
                            this.HT_bbark2 = 1.5994;
                            this.HT_bbark3 = 0.5957;
                            this.HT_bbranches1 = 1.85E-2;
                            this.HT_bbranches2 = 3.0584;
                            this.HT_bbranches3 = -0.9816;
                            this.HT_bfoliage1 = 0.0325;
                            this.HT_bfoliage2 = 1.7879;
                            this.HT_bfoliage3 = 0.0;
                            this.HT_bwood1 = 0.0199;
                            this.HT_bwood2 = 1.6883;
                            this.HT_bwood3 = 1.2456;
                        }
                        else if (species == PlantCodes.PinusResinosa) {
                            // Third Pinus plant code. A species equal to Genera.Pinus matching
                            // none of the three takes the genus-level set below.
                            this.DBH_bwood1 = 0.0475;
                            this.DBH_bwood2 = 2.5437;
                            this.DBH_bbark1 = 0.0186;
                            this.DBH_bbark2 = 2.0807;
                            this.DBH_bbranches1 = 0.0198;
                            this.DBH_bbranches2 = 2.1287;
                            this.DBH_bfoliage1 = 0.0432;
                            this.DBH_bfoliage2 = 1.7166;

                            this.HT_bbark1 = 0.0099;
                            this.HT_bbark2 = 1.6049;
                            this.HT_bbark3 = 0.7456;
                            this.HT_bbranches1 = 0.044;
                            this.HT_bbranches2 = 3.719;
                            this.HT_bbranches3 = -2.0399;
                            this.HT_bfoliage1 = 0.0785;
                            this.HT_bfoliage2 = 2.5377;
                            this.HT_bfoliage3 = -1.1213;
                            this.HT_bwood1 = 0.0202;
                            this.HT_bwood2 = 1.7179;
                            this.HT_bwood3 = 1.2078;
                        }
                        else {
                            // Genus-level Pinus set for any other species equal to Genera.Pinus.
                            this.DBH_bwood1 = 0.0564;
                            this.DBH_bwood2 = 2.4465;
                            this.DBH_bbark1 = 0.0188;
                            this.DBH_bbark2 = 2.0527;
                            this.DBH_bbranches1 = 0.0033;
                            this.DBH_bbranches2 = 2.7515;
                            this.DBH_bfoliage1 = 2.12E-2;
                            this.DBH_bfoliage2 = 2.069;

                            this.HT_bbark1 = 0.0277;
                            this.HT_bbark2 = 1.5192;
                            this.HT_bbark3 = 0.4645;
                            this.HT_bbranches1 = 1.25E-2;
                            this.HT_bbranches2 = 3.3865;
                            this.HT_bbranches3 = -1.1939;
                            this.HT_bfoliage1 = 0.0731;
                            this.HT_bfoliage2 = 2.3439;
                            this.HT_bfoliage3 = -0.7378;
                            this.HT_bwood1 = 1.06E-2;
                            this.HT_bwood2 = 1.7725;
                            this.HT_bwood3 = 1.3285;
                        }
                    }
                    else if (species == Genera.Larix) {
                        // Larix has no plant-code split, so every species equal to Genera.Larix
                        // shares this one set.
                        this.DBH_bwood1 = 0.0625;
                        this.DBH_bwood2 = 2.4475;
                        this.DBH_bbark1 = 0.0174;
                        this.DBH_bbark2 = 2.1109;
                        this.DBH_bbranches1 = 0.0196;
                        this.DBH_bbranches2 = 2.2652;
                        this.DBH_bfoliage1 = 0.0801;
                        this.DBH_bfoliage2 = 1.4875;

                        this.HT_bbark1 = 0.012;
                        this.HT_bbark2 = 1.7059;
                        this.HT_bbark3 = 0.5811;
                        this.HT_bbranches1 = 0.0336;
                        this.HT_bbranches2 = 3.1335;
                        this.HT_bbranches3 = -1.1559;
                        this.HT_bfoliage1 = 0.1324;
                        this.HT_bfoliage2 = 2.114;
                        this.HT_bfoliage3 = -0.8781;
                        this.HT_bwood1 = 0.0276;
                        this.HT_bwood2 = 1.6724;
                        this.HT_bwood3 = 1.1443;
                    }
                    else if (species == PlantCodes.TsugaCanadensis || species == Genera.Tsuga) {
                        // Reached when the species equals either PlantCodes.TsugaCanadensis or
                        // Genera.Tsuga. Both conditions lead to this single set, so there is no
                        // separate genus-level fallback for Tsuga.
                        this.DBH_bwood1 = 0.0619;
                        this.DBH_bwood2 = 2.3821;
                        this.DBH_bbark1 = 0.0139;
                        this.DBH_bbark2 = 2.3282;
                        this.DBH_bbranches1 = 0.0217;
                        this.DBH_bbranches2 = 2.2653;
                        this.DBH_bfoliage1 = 0.0776;
                        this.DBH_bfoliage2 = 1.6995;

                        this.HT_bbark1 = 0.0118;
                        this.HT_bbark2 = 1.9893;
                        this.HT_bbark3 = 0.47;
                        this.HT_bbranches1 = 0.0215;
                        this.HT_bbranches2 = 2.6553;
                        this.HT_bbranches3 = -0.4682;
                        this.HT_bfoliage1 = 0.1471;
                        this.HT_bfoliage2 = 2.0108;
                        this.HT_bfoliage3 = -0.608;
                        this.HT_bwood1 = 0.0257;
                        this.HT_bwood2 = 1.9277;
                        this.HT_bwood3 = 0.8576;
                    }
                    else if (species == PlantCodes.JuniperusVirginiana || species == Genera.Juniperus) {
                        // Same either-or test as Tsuga, for the Juniperus plant code or genus. The
                        // bark and branches height exponents are 0.0, so in the height form only
                        // wood and foliage respond to height.
                        this.DBH_bwood1 = 1.277E-1;
                        this.DBH_bwood2 = 1.9778;
                        this.DBH_bbark1 = 3.77E-2;
                        this.DBH_bbark2 = 1.6064;
                        this.DBH_bbranches1 = 0.0254;
                        this.DBH_bbranches2 = 2.2884;
                        this.DBH_bfoliage1 = 0.055;
                        this.DBH_bfoliage2 = 1.8656;

                        this.HT_bbark1 = 0.0283;
                        this.HT_bbark2 = 1.7079;
                        this.HT_bbark3 = 0.0;
                        this.HT_bbranches1 = 0.0219;
                        this.HT_bbranches2 = 2.3585;
                        this.HT_bbranches3 = 0.0;
                        this.HT_bfoliage1 = 2.575E-1;
                        this.HT_bfoliage2 = 2.5136;
                        this.HT_bfoliage3 = -1.5565;
                        this.HT_bwood1 = 0.052;
                        this.HT_bwood2 = 1.7731;
                        this.HT_bwood3 = 7.054E-1;
                    }
                    else if (species == PlantCodes.ThujaOccidentalis || species == Genera.Thuja) {
                        // Either PlantCodes.ThujaOccidentalis or Genera.Thuja selects this set. As
                        // the last genus test in the gymnosperm branch, it is checked only after
                        // Abies, Picea, Pinus, Larix, Tsuga and Juniperus have all failed.
                        this.DBH_bwood1 = 6.54E-2;
                        this.DBH_bwood2 = 2.2121;
                        this.DBH_bbark1 = 0.0114;
                        this.DBH_bbark2 = 2.1432;
                        this.DBH_bbranches1 = 0.0335;
                        this.DBH_bbranches2 = 1.9367;
                        this.DBH_bfoliage1 = 0.0499;
                        this.DBH_bfoliage2 = 1.7278;

                        this.HT_bbark1 = 0.0076;
                        this.HT_bbark2 = 1.7861;
                        this.HT_bbark3 = 0.6132;
                        this.HT_bbranches1 = 0.0501;
                        this.HT_bbranches2 = 2.5165;
                        this.HT_bbranches3 = -0.8774;
                        this.HT_bfoliage1 = 0.0813;
                        this.HT_bfoliage2 = 2.218;
                        this.HT_bfoliage3 = -0.7907;
                        this.HT_bwood1 = 0.0295;
                        this.HT_bwood2 = 1.7026;
                        this.HT_bwood3 = 0.9428;
                    }
                    else {
                        // Gymnosperm fallback, used by any gymnosperm whose genus matched none of
                        // the tests above. It always yields finite coefficients, so an unlisted
                        // softwood still gets a result instead of NaN.
                        this.DBH_bwood1 = 6.48E-2;
                        this.DBH_bwood2 = 2.3927;
                        this.DBH_bbark1 = 1.62E-2;
                        this.DBH_bbark2 = 2.1959;
                        this.DBH_bbranches1 = 1.56E-2;
                        this.DBH_bbranches2 = 2.2916;
                        this.DBH_bfoliage1 = 8.61E-2;
                        this.DBH_bfoliage2 = 1.6261;

                        this.HT_bbark1 = 0.01;
                        this.HT_bbark2 = 1.8463;
                        this.HT_bbark3 = 0.5616;
                        this.HT_bbranches1 = 0.0301;
                        this.HT_bbranches2 = 3.0038;
                        this.HT_bbranches3 = -1.052;
                        this.HT_bfoliage1 = 0.1554;
                        this.HT_bfoliage2 = 2.4021;
                        this.HT_bfoliage3 = -1.1043;
                        this.HT_bwood1 = 0.0284;
                        this.HT_bwood2 = 1.6894;
                        this.HT_bwood3 = 1.0857;
                    }
                }
                else {
                    // Angiosperm branch: reached whenever IsGymnosperm is false. Its genus tests
                    // run in the order written, with a group-level fallback at the end.
                    if (species == Genera.Acer) {
                        if (species == PlantCodes.AcerSaccharinum) {
                            // First of two Acer plant codes. Only this exact code gets this set.
                            this.DBH_bwood1 = 0.2324;
                            this.DBH_bwood2 = 2.1;
                            this.DBH_bbark1 = 0.0278;
                            this.DBH_bbark2 = 2.0433;
                            this.DBH_bbranches1 = 0.0028;
                            this.DBH_bbranches2 = 3.102;
                            this.DBH_bfoliage1 = 0.143;
                            this.DBH_bfoliage2 = 1.258;

                            this.HT_bbark1 = 0.0123;
                            this.HT_bbark2 = 1.825;
                            this.HT_bbark3 = 0.501;
                            this.HT_bbranches1 = 0.0543;
                            this.HT_bbranches2 = 3.7343;
                            this.HT_bbranches3 = -1.6497;
                            // This foliage multiplier is large, but it is paired with a height
                            // exponent of -2.1697, so for ordinary heights the product is pulled
                            // back down. At dbh = height the exponents sum to 2.1092 - 2.1697 =
                            // -0.0605.
                            this.HT_bfoliage1 = 6.6808;
                            this.HT_bfoliage2 = 2.1092;
                            this.HT_bfoliage3 = -2.1697;
                            this.HT_bwood1 = 0.0274;
                            this.HT_bwood2 = 1.7126;
                            this.HT_bwood3 = 1.1086;
                        }
                        else if (species == PlantCodes.AcerSaccharum) {
                            // Second Acer plant code. Any other species equal to Genera.Acer takes
                            // the genus-level set below.
                            this.DBH_bwood1 = 0.1315;
                            this.DBH_bwood2 = 2.3129;
                            this.DBH_bbark1 = 0.0631;
                            this.DBH_bbark2 = 1.9241;
                            this.DBH_bbranches1 = 0.033;
                            this.DBH_bbranches2 = 2.3741;
                            this.DBH_bfoliage1 = 0.0393;
                            this.DBH_bfoliage2 = 1.693;

                            this.HT_bbark1 = 0.0103;
                            this.HT_bbark2 = 1.7111;
                            this.HT_bbark3 = 0.8509;
                            this.HT_bbranches1 = 0.0661;
                            this.HT_bbranches2 = 2.594;
                            this.HT_bbranches3 = -0.4933;
                            // As with the first Acer set, a large multiplier is offset by a
                            // strongly negative height exponent. When dbh equals height the
                            // foliage exponents sum to 2.4527 - 2.3008 = 0.1519, so foliage grows
                            // only slowly with overall size in that case.
                            this.HT_bfoliage1 = 2.5019;
                            this.HT_bfoliage2 = 2.4527;
                            this.HT_bfoliage3 = -2.3008;
                            this.HT_bwood1 = 0.0301;
                            this.HT_bwood2 = 2.0313;
                            this.HT_bwood3 = 0.8171;
                        }
                        else {
                            // Genus-level Acer set for any other species equal to Genera.Acer.
                            this.DBH_bwood1 = 0.1014;
                            this.DBH_bwood2 = 2.3448;
                            this.DBH_bbark1 = 0.0291;
                            this.DBH_bbark2 = 2.0893;
                            this.DBH_bbranches1 = 0.0175;
                            this.DBH_bbranches2 = 2.4846;
                            this.DBH_bfoliage1 = 0.0515;
                            this.DBH_bfoliage2 = 1.5198;

                            // All three non-wood height exponents are 0.0 here, so in the height
                            // form bark, branches and foliage match a pure dbh power law. Only
                            // stem wood uses height, through 0.0315 × dbh^2.0342 × height^0.7485.
                            this.HT_bbark1 = 0.0283;
                            this.HT_bbark2 = 2.0907;
                            this.HT_bbark3 = 0.0;
                            this.HT_bbranches1 = 0.0225;
                            this.HT_bbranches2 = 2.4106;
                            this.HT_bbranches3 = 0.0;
                            this.HT_bfoliage1 = 0.0571;
                            this.HT_bfoliage2 = 1.4898;
                            this.HT_bfoliage3 = 0.0;
                            this.HT_bwood1 = 0.0315;
                            this.HT_bwood2 = 2.0342;
                            this.HT_bwood3 = 0.7485;
                        }
                    }
                    else if (species == Genera.Betula) {
                        // First of two Betula plant codes. This set's branches and foliage height
                        // exponents are 0.0, so height affects only its wood and bark.
                        if (species == PlantCodes.BetulaAlleghaniensis) {
                            this.DBH_bwood1 = 0.1932;
                            this.DBH_bwood2 = 2.1569;
                            this.DBH_bbark1 = 0.0192;
                            this.DBH_bbark2 = 2.2475;
                            this.DBH_bbranches1 = 0.0305;
                            this.DBH_bbranches2 = 2.4044;
                            this.DBH_bfoliage1 = 0.1119;
                            this.DBH_bfoliage2 = 1.3973;

                            this.HT_bbark1 = 0.0069;
                            this.HT_bbark2 = 2.0834;
                            this.HT_bbark3 = 0.5371;
                            this.HT_bbranches1 = 0.0325;
                            this.HT_bbranches2 = 2.3851;
                            this.HT_bbranches3 = 0.0;
                            this.HT_bfoliage1 = 0.1683;
                            this.HT_bfoliage2 = 1.2764;
                            this.HT_bfoliage3 = 0.0;
                            this.HT_bwood1 = 0.0259;
                            this.HT_bwood2 = 1.9044;
                            this.HT_bwood3 = 0.9715;
                        }
                        else if (species == PlantCodes.BetulaPopulifolia) {
                            // Second Betula plant code, checked only after the
                            // BetulaAlleghaniensis test fails.
                            this.DBH_bwood1 = 0.072;
                            this.DBH_bwood2 = 2.3885;
                            this.DBH_bbark1 = 0.0168;
                            this.DBH_bbark2 = 2.2569;
                            this.DBH_bbranches1 = 8.8E-3;
                            this.DBH_bbranches2 = 2.5689;
                            this.DBH_bfoliage1 = 9.9E-3;
                            this.DBH_bfoliage2 = 1.8985;

                            this.HT_bbark1 = 0.0148;
                            this.HT_bbark2 = 1.8433;
                            this.HT_bbark3 = 0.5021;
                            this.HT_bbranches1 = 0.015;
                            this.HT_bbranches2 = 3.0347;
                            this.HT_bbranches3 = -0.7629;
                            this.HT_bfoliage1 = 0.0455;
                            this.HT_bfoliage2 = 2.6447;
                            this.HT_bfoliage3 = -1.4955;
                            this.HT_bwood1 = 0.0295;
                            this.HT_bwood2 = 1.9064;
                            this.HT_bwood3 = 0.9139;
                        }
                        else {
                            // Genus-level Betula set for any other species equal to Genera.Betula.
                            this.DBH_bwood1 = 0.0593;
                            this.DBH_bwood2 = 2.5026;
                            this.DBH_bbark1 = 0.0135;
                            this.DBH_bbark2 = 2.4053;
                            this.DBH_bbranches1 = 1.35E-2;
                            this.DBH_bbranches2 = 2.5532;
                            this.DBH_bfoliage1 = 0.0546;
                            this.DBH_bfoliage2 = 1.6351;

                            this.HT_bbark1 = 8.0E-3;
                            this.HT_bbark2 = 1.9754;
                            this.HT_bbark3 = 0.6659;
                            this.HT_bbranches1 = 2.57E-2;
                            this.HT_bbranches2 = 3.1754;
                            this.HT_bbranches3 = -0.9417;
                            this.HT_bfoliage1 = 0.1415;
                            this.HT_bfoliage2 = 2.3074;
                            this.HT_bfoliage3 = -1.1189;
                            this.HT_bwood1 = 0.0338;
                            this.HT_bwood2 = 2.0702;
                            this.HT_bwood3 = 0.6876;
                        }
                    }
                    else if (species == Genera.Fraxinus) {
                        // First of two Fraxinus plant codes. Unlike most sets, its bark height
                        // exponent is negative while its foliage height exponent is positive.
                        if (species == PlantCodes.FraxinusNigra) {
                            this.DBH_bwood1 = 0.0941;
                            this.DBH_bwood2 = 2.3491;
                            this.DBH_bbark1 = 0.0323;
                            this.DBH_bbark2 = 2.0761;
                            this.DBH_bbranches1 = 0.0448;
                            this.DBH_bbranches2 = 1.9771;
                            this.DBH_bfoliage1 = 0.0538;
                            this.DBH_bfoliage2 = 1.3584;

                            this.HT_bbark1 = 0.0897;
                            this.HT_bbark2 = 2.2634;
                            // A negative bark height exponent: at a fixed dbh, a taller tree gets
                            // less bark in the height form.
                            this.HT_bbark3 = -0.567;
                            this.HT_bbranches1 = 0.0994;
                            this.HT_bbranches2 = 2.163;
                            this.HT_bbranches3 = -0.4809;
                            this.HT_bfoliage1 = 0.0124;
                            this.HT_bfoliage2 = 1.0325;
                            // A positive foliage height exponent: at a fixed dbh, a taller tree
                            // gets more foliage, which is the reverse of most sets above.
                            this.HT_bfoliage3 = 0.8747;
                            this.HT_bwood1 = 0.0306;
                            this.HT_bwood2 = 2.1836;
                            this.HT_bwood3 = 0.574;
                        }
                        else if (species == PlantCodes.FraxinusPennsylvanica) {
                            // Second Fraxinus plant code. Its branches and foliage height
                            // exponents are 0.0.
                            this.DBH_bwood1 = 0.1571;
                            this.DBH_bwood2 = 2.1817;
                            this.DBH_bbark1 = 0.0416;
                            this.DBH_bbark2 = 2.0509;
                            this.DBH_bbranches1 = 0.0177;
                            this.DBH_bbranches2 = 2.337;
                            this.DBH_bfoliage1 = 0.1041;
                            this.DBH_bfoliage2 = 1.2185;

                            this.HT_bbark1 = 0.0219;
                            this.HT_bbark2 = 1.419;
                            this.HT_bbark3 = 0.8963;
                            this.HT_bbranches1 = 0.0176;
                            this.HT_bbranches2 = 2.3313;
                            this.HT_bbranches3 = 0.0;
                            this.HT_bfoliage1 = 0.0761;
                            this.HT_bfoliage2 = 1.3077;
                            this.HT_bfoliage3 = 0.0;
                            this.HT_bwood1 = 0.0224;
                            this.HT_bwood2 = 1.7845;
                            this.HT_bwood3 = 1.066;
                        }
                        else {
                            // Genus-level Fraxinus set for any other species equal to
                            // Genera.Fraxinus. Its branches height exponent is 0.0 while its
                            // foliage height exponent is positive.
                            this.DBH_bwood1 = 0.1861;
                            this.DBH_bwood2 = 2.1665;
                            this.DBH_bbark1 = 0.0406;
                            this.DBH_bbark2 = 1.9946;
                            this.DBH_bbranches1 = 0.0461;
                            this.DBH_bbranches2 = 2.2291;
                            this.DBH_bfoliage1 = 0.1106;
                            this.DBH_bfoliage2 = 1.2277;

                            this.HT_bbark1 = 0.0126;
                            this.HT_bbark2 = 1.6456;
                            this.HT_bbark3 = 0.7893;
                            this.HT_bbranches1 = 0.0354;
                            this.HT_bbranches2 = 2.3046;
                            this.HT_bbranches3 = 0.0;
                            this.HT_bfoliage1 = 0.0195;
                            this.HT_bfoliage2 = 1.0509;
                            this.HT_bfoliage3 = 0.7836;
                            this.HT_bwood1 = 0.0224;
                            this.HT_bwood2 = 1.7438;
                            this.HT_bwood3 = 1.1899;
                        }
                    }
                    else if (species == Genera.Populus) {
                        // First of two Populus plant codes. Its bark height exponent is 0.0, so
                        // bark in the height form depends on dbh alone.
                        if (species == PlantCodes.PopulusGrandidentata) {
                            this.DBH_bwood1 = 0.0959;
                            this.DBH_bwood2 = 2.343;
                            this.DBH_bbark1 = 0.0308;
                            this.DBH_bbark2 = 2.224;
                            this.DBH_bbranches1 = 0.0047;
                            this.DBH_bbranches2 = 2.653;
                            this.DBH_bfoliage1 = 0.008;
                            this.DBH_bfoliage2 = 2.0149;

                            this.HT_bbark1 = 0.024;
                            this.HT_bbark2 = 2.3055;
                            this.HT_bbark3 = 0.0;
                            this.HT_bbranches1 = 0.0131;
                            this.HT_bbranches2 = 3.1274;
                            this.HT_bbranches3 = -0.8379;
                            this.HT_bfoliage1 = 0.0382;
                            this.HT_bfoliage2 = 2.1673;
                            this.HT_bfoliage3 = -0.6842;
                            this.HT_bwood1 = 0.0128;
                            this.HT_bwood2 = 2.0633;
                            this.HT_bwood3 = 0.9516;
                        }
                        else if (species == PlantCodes.PopulusTremuloides) {
                            // Second Populus plant code. Its foliage height exponent is 0.0.
                            this.DBH_bwood1 = 0.0605;
                            this.DBH_bwood2 = 2.475;
                            this.DBH_bbark1 = 0.0168;
                            this.DBH_bbark2 = 2.3949;
                            this.DBH_bbranches1 = 8.0E-3;
                            this.DBH_bbranches2 = 2.5214;
                            this.DBH_bfoliage1 = 0.0261;
                            this.DBH_bfoliage2 = 1.6304;

                            this.HT_bbark1 = 0.0063;
                            this.HT_bbark2 = 2.0819;
                            this.HT_bbark3 = 0.6617;
                            this.HT_bbranches1 = 0.0137;
                            this.HT_bbranches2 = 2.927;
                            this.HT_bbranches3 = -0.6221;
                            this.HT_bfoliage1 = 0.027;
                            this.HT_bfoliage2 = 1.6183;
                            this.HT_bfoliage3 = 0.0;
                            this.HT_bwood1 = 0.0142;
                            this.HT_bwood2 = 1.9389;
                            this.HT_bwood3 = 1.0572;
                        }
                        else {
                            // Genus-level Populus set for any other species equal to
                            // Genera.Populus.
                            this.DBH_bwood1 = 0.051;
                            this.DBH_bwood2 = 2.4529;
                            this.DBH_bbark1 = 0.0297;
                            this.DBH_bbark2 = 2.1131;
                            this.DBH_bbranches1 = 0.012;
                            this.DBH_bbranches2 = 2.4165;
                            this.DBH_bfoliage1 = 2.76E-2;
                            this.DBH_bfoliage2 = 1.6215;

                            this.HT_bbark1 = 0.018;
                            this.HT_bbark2 = 1.8131;
                            this.HT_bbark3 = 0.5144;
                            this.HT_bbranches1 = 0.0112;
                            this.HT_bbranches2 = 3.0861;
                            this.HT_bbranches3 = -0.7164;
                            this.HT_bfoliage1 = 0.0617;
                            this.HT_bfoliage2 = 1.8615;
                            this.HT_bfoliage3 = -0.5375;
                            this.HT_bwood1 = 0.0117;
                            this.HT_bwood2 = 1.7757;
                            this.HT_bwood3 = 1.2555;
                        }
                    }
                    else if (species == Genera.Quercus) {
                        // Only Quercus plant code tested. Any other species equal to
                        // Genera.Quercus takes the set below.
                        if (species == PlantCodes.QuercusAlba) {
                            this.DBH_bwood1 = 0.0762;
                            this.DBH_bwood2 = 2.3335;
                            this.DBH_bbark1 = 0.0338;
                            this.DBH_bbark2 = 1.9845;
                            this.DBH_bbranches1 = 0.0113;
                            this.DBH_bbranches2 = 2.6211;
                            this.DBH_bfoliage1 = 0.0188;
                            this.DBH_bfoliage2 = 1.7881;

                            this.HT_bbark1 = 0.0308;
                            this.HT_bbark2 = 1.7479;
                            this.HT_bbark3 = 0.3504;
                            this.HT_bbranches1 = 0.0022;
                            this.HT_bbranches2 = 2.0165;
                            // Positive height exponents for branches and foliage in this set mean
                            // both grow with height at a fixed dbh. With height 10, branches gain
                            // a factor of 10^1.3953 ≈ 24.8 over height 1.
                            this.HT_bbranches3 = 1.3953;
                            this.HT_bfoliage1 = 0.0053;
                            this.HT_bfoliage2 = 1.2822;
                            this.HT_bfoliage3 = 1.1323;
                            this.HT_bwood1 = 0.0442;
                            this.HT_bwood2 = 1.6818;
                            this.HT_bwood3 = 1.031;
                        }
                        else {
                            // Genus-level Quercus set for any other species equal to
                            // Genera.Quercus. Its foliage height exponent is 0.0.
                            this.DBH_bwood1 = 1.754E-1;
                            this.DBH_bwood2 = 2.1616;
                            this.DBH_bbark1 = 3.81E-2;
                            this.DBH_bbark2 = 2.0991;
                            this.DBH_bbranches1 = 0.0085;
                            this.DBH_bbranches2 = 2.779;
                            this.DBH_bfoliage1 = 3.73E-2;
                            this.DBH_bfoliage2 = 1.674;

                            this.HT_bbark1 = 0.0326;
                            this.HT_bbark2 = 1.81;
                            this.HT_bbark3 = 0.4153;
                            this.HT_bbranches1 = 0.0013;
                            this.HT_bbranches2 = 3.0637;
                            this.HT_bbranches3 = 0.3153;
                            this.HT_bfoliage1 = 0.0582;
                            this.HT_bfoliage2 = 1.5438;
                            this.HT_bfoliage3 = 0.0;
                            this.HT_bwood1 = 0.0285;
                            this.HT_bwood2 = 1.8501;
                            this.HT_bwood3 = 1.0204;
                        }
                    }
                    else if (species == Genera.Prunus) {
                        // Prunus has no plant-code split, so every species equal to Genera.Prunus
                        // shares this set.
                        this.DBH_bwood1 = 0.3743;
                        this.DBH_bwood2 = 1.9406;
                        this.DBH_bbark1 = 0.0679;
                        this.DBH_bbark2 = 1.8377;
                        this.DBH_bbranches1 = 0.0796;
                        this.DBH_bbranches2 = 2.0103;
                        this.DBH_bfoliage1 = 0.084;
                        this.DBH_bfoliage2 = 1.2319;

                        this.HT_bbark1 = 0.0101;
                        this.HT_bbark2 = 1.5956;
                        this.HT_bbark3 = 0.919;
                        this.HT_bbranches1 = 0.0005;
                        this.HT_bbranches2 = 2.8004;
                        this.HT_bbranches3 = 0.8603;
                        this.HT_bfoliage1 = 0.1976;
                        this.HT_bfoliage2 = 1.4421;
                        this.HT_bfoliage3 = -0.5264;
                        this.HT_bwood1 = 0.0181;
                        this.HT_bwood2 = 1.7013;
                        this.HT_bwood3 = 1.3057;
                    }
                    else if (species == Genera.Tilia) {
                        // Single set for all species equal to Genera.Tilia. Its foliage height
                        // exponent is 0.0.
                        this.DBH_bwood1 = 0.0562;
                        this.DBH_bwood2 = 2.4102;
                        this.DBH_bbark1 = 0.0302;
                        this.DBH_bbark2 = 2.0976;
                        this.DBH_bbranches1 = 0.023;
                        this.DBH_bbranches2 = 2.2382;
                        this.DBH_bfoliage1 = 0.0288;
                        this.DBH_bfoliage2 = 1.6378;

                        this.HT_bbark1 = 0.0057;
                        this.HT_bbark2 = 1.5881;
                        this.HT_bbark3 = 1.1472;
                        this.HT_bbranches1 = 0.0039;
                        this.HT_bbranches2 = 2.0084;
                        this.HT_bbranches3 = 0.8588;
                        this.HT_bfoliage1 = 0.0147;
                        this.HT_bfoliage2 = 1.83;
                        this.HT_bfoliage3 = 0.0;
                        this.HT_bwood1 = 0.0168;
                        this.HT_bwood2 = 1.9844;
                        this.HT_bwood3 = 0.8989;
                    }
                    else if (species == Genera.Fagus) {
                        // Single set for all species equal to Genera.Fagus. Its branches and
                        // foliage height exponents are 0.0.
                        this.DBH_bwood1 = 0.1478;
                        this.DBH_bwood2 = 2.2986;
                        this.DBH_bbark1 = 0.012;
                        this.DBH_bbark2 = 2.2388;
                        this.DBH_bbranches1 = 0.037;
                        this.DBH_bbranches2 = 2.368;
                        this.DBH_bfoliage1 = 0.0376;
                        this.DBH_bfoliage2 = 1.6164;

                        this.HT_bbark1 = 0.0049;
                        this.HT_bbark2 = 1.9057;
                        this.HT_bbark3 = 0.677;
                        this.HT_bbranches1 = 0.0355;
                        this.HT_bbranches2 = 2.3749;
                        this.HT_bbranches3 = 0.0;
                        this.HT_bfoliage1 = 0.0452;
                        this.HT_bfoliage2 = 1.5567;
                        this.HT_bfoliage3 = 0.0;
                        this.HT_bwood1 = 0.0432;
                        this.HT_bwood2 = 2.0378;
                        this.HT_bwood3 = 0.7;
                    }
                    else if (species == Genera.Carya) {
                        // Single set for all species equal to Genera.Carya. Its branches and
                        // foliage height exponents are 0.0.
                        this.DBH_bwood1 = 0.2116;
                        this.DBH_bwood2 = 2.2013;
                        this.DBH_bbark1 = 0.0365;
                        this.DBH_bbark2 = 2.1133;
                        this.DBH_bbranches1 = 8.7E-3;
                        this.DBH_bbranches2 = 2.8927;
                        this.DBH_bfoliage1 = 0.0173;
                        this.DBH_bfoliage2 = 1.983;

                        this.HT_bbark1 = 0.0081;
                        this.HT_bbark2 = 1.4943;
                        this.HT_bbark3 = 1.1324;
                        this.HT_bbranches1 = 5.0E-3;
                        this.HT_bbranches2 = 3.0463;
                        this.HT_bbranches3 = 0.0;
                        this.HT_bfoliage1 = 1.21E-2;
                        this.HT_bfoliage2 = 2.0865;
                        this.HT_bfoliage3 = 0.0;
                        this.HT_bwood1 = 0.0139;
                        this.HT_bwood2 = 1.5913;
                        this.HT_bwood3 = 1.508;
                    }
                    else if (species == Genera.Ostrya) {
                        // Single set for all species equal to Genera.Ostrya. Unlike most sets, its
                        // height exponents for bark, branches and wood are all larger than their
                        // dbh exponents.
                        this.DBH_bwood1 = 0.1929;
                        this.DBH_bwood2 = 1.9672;
                        this.DBH_bbark1 = 0.0671;
                        this.DBH_bbark2 = 1.5911;
                        this.DBH_bbranches1 = 2.78E-2;
                        this.DBH_bbranches2 = 2.1336;
                        this.DBH_bfoliage1 = 2.93E-2;
                        this.DBH_bfoliage2 = 1.9502;

                        this.HT_bbark1 = 0.0012;
                        this.HT_bbark2 = 1.1486;
                        // Bark height exponent 2.2903 against dbh exponent 1.1486: at a fixed dbh,
                        // doubling height multiplies bark by 2^2.2903 ≈ 4.9.
                        this.HT_bbark3 = 2.2903;
                        this.HT_bbranches1 = 0.0009;
                        this.HT_bbranches2 = 1.9152;
                        this.HT_bbranches3 = 1.7769;
                        this.HT_bfoliage1 = 0.0247;
                        this.HT_bfoliage2 = 2.0056;
                        this.HT_bfoliage3 = 0.0;
                        this.HT_bwood1 = 0.0083;
                        this.HT_bwood2 = 1.6534;
                        this.HT_bwood3 = 1.7479;
                    }
                    else if (species == Genera.Ulmus) {
                        // Last genus test in the angiosperm branch, so it is checked only after
                        // every earlier genus test fails.
                        this.DBH_bwood1 = 0.0402;
                        this.DBH_bwood2 = 2.5804;
                        this.DBH_bbark1 = 0.0073;
                        this.DBH_bbark2 = 2.4859;
                        this.DBH_bbranches1 = 0.0401;
                        this.DBH_bbranches2 = 2.1826;
                        this.DBH_bfoliage1 = 0.075;
                        this.DBH_bfoliage2 = 1.3436;

                        this.HT_bbark1 = 0.0078;
                        this.HT_bbark2 = 2.454;
                        // Bark, branches and foliage height exponents are all 0.0, so in the
                        // height form only stem wood, 0.0207 × dbh^2.2276 × height^0.6488, changes
                        // with height.
                        this.HT_bbark3 = 0.0;
                        this.HT_bbranches1 = 0.0393;
                        this.HT_bbranches2 = 2.188;
                        this.HT_bbranches3 = 0.0;
                        this.HT_bfoliage1 = 0.0516;
                        this.HT_bfoliage2 = 1.4511;
                        this.HT_bfoliage3 = 0.0;
                        this.HT_bwood1 = 0.0207;
                        this.HT_bwood2 = 2.2276;
                        this.HT_bwood3 = 0.6488;
                    }
                    else {
                        // Angiosperm fallback, used by any non-gymnosperm whose genus matched none
                        // of the tests above, so every species gets a complete set of
                        // coefficients.
                        this.DBH_bwood1 = 0.0871;
                        this.DBH_bwood2 = 2.3702;
                        this.DBH_bbark1 = 0.0241;
                        this.DBH_bbark2 = 2.1969;
                        this.DBH_bbranches1 = 0.0167;
                        this.DBH_bbranches2 = 2.4807;
                        this.DBH_bfoliage1 = 0.039;
                        this.DBH_bfoliage2 = 1.6229;

                        this.HT_bbark1 = 0.0094;
                        this.HT_bbark2 = 1.8677;
                        this.HT_bbark3 = 0.6985;
                        this.HT_bbranches1 = 4.33E-2;
                        this.HT_bbranches2 = 2.6817;
                        this.HT_bbranches3 = -5.731E-1;
                        this.HT_bfoliage1 = 0.0859;
                        this.HT_bfoliage2 = 1.8485;
                        this.HT_bfoliage3 = -0.5383;
                        this.HT_bwood1 = 0.0359;
                        this.HT_bwood2 = 2.0263;
                        this.HT_bwood3 = 0.6987;
                    }
                }
            }
        }

        #endregion
    }
}
