/*
 * Predicts total and merchantable stem volume from diameter and height for the Newfoundland
 * variant, with one set of six coefficients chosen per species. The constructor runs Initialize,
 * which uses chained early returns to reach, for each species, the same six values that the
 * Acadian class's nested switches assign. The two GetVolume methods apply the same formulas as
 * that class: total volume from b2, c1 and c2, and merchantable volume as that total times a
 * quadratic in r1, r2 and r3. Merchantable volume is clamped at zero. The coefficients are fixed
 * once the object is built.
 */
using SOLTAZO.CommonModels;
using System;

namespace SOLTAZO.NewfoundlandModels.Volume
{
    /// <summary>
    /// Instances hold only the six coefficients set by the constructor, so a GetVolume call reads
    /// no other state.
    /// </summary>
    public sealed class HonerVolume : IVolumeModel
    {
        /// <summary>
        /// Initialize assigns all six fields on every path, so the object is ready for GetVolume as
        /// soon as it is constructed.
        /// </summary>
        public HonerVolume(TreeSpecies species)
        {
            this.Initialize(species);
        }

        #region Constants

        /// <summary>
        /// b2 enters only through the factor 1 − 0.04365·b2. That factor is squared in total volume
        /// and inverse-squared in the merchantable term.
        /// </summary>
        private double b2;

        /// <summary>
        /// c1 is the constant part of the total-volume divisor. It may be negative; quaking aspen
        /// uses −0.312.
        /// </summary>
        private double c1;

        /// <summary>
        /// c2 is multiplied by 0.3048 and divided by height in the total-volume divisor, so taller
        /// trees get a smaller divisor.
        /// </summary>
        private double c2;

        /// <summary>
        /// r1 is the merchantable ratio when the term is zero, which happens only when minTopDib is
        /// 0.
        /// </summary>
        private double r1;

        /// <summary>
        /// r2 multiplies the term linearly in the merchantable ratio.
        /// </summary>
        private double r2;

        /// <summary>
        /// r3 multiplies the squared term. It is negative for every species, so the ratio falls
        /// faster as the top diameter nears dbh.
        /// </summary>
        private double r3;
        #endregion

        #region Method Helpers

        /// <summary>
        /// Tests run in this order: gymnosperm, then genus Pinus, then Picea, then the balsam fir
        /// code, then the shared softwood values. Hardwoods go through Populus, Betula and the
        /// remaining genera. Every branch returns as soon as its six values are set.
        /// </summary>
        private void Initialize(TreeSpecies s)
        {
            if (s.IsGymnosperm)
            {
                if (s.Genus == Genera.Pinus)
                {
                    // Eastern White Pine (species code 129).
                    if (s.Code == PlantCodes.EasternWhitePine)
                    {
                        this.b2 = 1.840E-01;

                        this.c1 = 6.910E-01;

                        this.c2 = 3.63676E+02;

                        this.r1 = 9.735E-01;

                        this.r2 = -2.348E-01;

                        this.r3 = -7.378E-01;

                        return;
                    }

                    // Red Pine (species code 125).
                    if (s.Code == PlantCodes.RedPine)
                    {
                        this.b2 = 1.51E-01;

                        this.c1 = 7.1E-01;

                        this.c2 = 3.55623E+02;

                        this.r1 = 9.672E-01;

                        this.r2 = -3.93E-02;

                        this.r3 = -1.0523E+00;

                        return;
                    }

                    // Jack Pine (species code 105).
                    if (s.Code == PlantCodes.JackPine)
                    {
                        this.b2 = 1.51E-01;

                        this.c1 = 8.97E-01;

                        this.c2 = 3.48530E+02;

                        this.r1 = 9.635E-01;

                        this.r2 = -1.5E-01;

                        this.r3 = -8.081E-01;

                        return;
                    }

                    // Lodgepole Pine (species code 108).
                    if (s.Code == PlantCodes.LodgepolePine)
                    {
                        this.b2 = 1.18E-01;

                        this.c1 = 6.94E-01;

                        this.c2 = 3.43896E+02;

                        this.r1 = 9.658E-01;

                        this.r2 = -1.278E-01;

                        this.r3 = -8.108E-01;

                        return;
                    }

                    // The default uses the Jack Pine form for other species
                    // in the Pinus genus.
                    this.b2 = 1.51E-01;

                    this.c1 = 8.97E-01;

                    this.c2 = 3.48530E+02;

                    this.r1 = 9.635E-01;

                    this.r2 = -1.50E-01;

                    this.r3 = -8.081E-01;

                    return;
                }

                // Picea is reached only after Pinus has returned, so the order of these genus
                // tests does not matter for any one species.
                if (s.Genus == Genera.Picea)
                {
                    // Black Spruce (species code 95).
                    if (s.Code == PlantCodes.BlackSpruce)
                    {
                        this.b2 = 1.64E-01;

                        this.c1 = 1.588;

                        this.c2 = 3.33364E+02;

                        this.r1 = 9.526E-01;

                        this.r2 = -1.027E-01;

                        this.r3 = -8.199E-01;

                        return;
                    }

                    // Red Spruce (species code 97).
                    if (s.Code == PlantCodes.RedSpruce)
                    {
                        this.b2 = 1.69E-01;

                        this.c1 = 1.226;

                        this.c2 = 3.15832E+02;

                        this.r1 = 9.644E-01;

                        this.r2 = -9.95E-02;

                        this.r3 = -7.658E-01;

                        return;
                    }

                    // The default is used for other species in the Picea genus.
                    this.b2 = 1.76E-01;

                    this.c1 = 1.44;

                    this.c2 = 3.42175E+02;

                    this.r1 = 9.611E-01;

                    this.r2 = -2.456E-01;

                    this.r3 = -6.801E-01;

                    return;
                }

                // The fir test comes after both genus tests. It therefore applies only to
                // gymnosperms outside Pinus and Picea, which matches the Acadian nesting.
                if (s.Code == PlantCodes.BalsamFir)
                {
                    this.b2 = 1.52E-01;

                    this.c1 = 2.139E+00;

                    this.c2 = 3.01634E+02;

                    this.r1 = 9.352E-01;

                    this.r2 = -3.95E-02;

                    this.r3 = -8.147E-01;

                    return;
                }
                // The remaining softwoods share b2 and the ratio coefficients;
                // only c1 and c2 differ by species.

                this.b2 = 1.55E-01;

                this.r1 = 9.645E-01;

                this.r2 = -1.616E-01;

                this.r3 = -7.945E-01;

                // Cedar and hemlock only replace c1 and c2. The shared b2 and ratio values above
                // must already be set.
                if (s.Code == PlantCodes.NorthernWhiteCedar)
                {
                    this.c1 = 4.167;

                    this.c2 = 2.44906E+02;

                    return;
                }

                if (s.Code == PlantCodes.EasternHemlock)
                {
                    this.c1 = 1.112;

                    this.c2 = 3.50092E+02;

                    return;
                }
                // Every remaining conifer gets the c1 and c2 that other spruces also use, combined
                // with the shared softwood ratio set above.
                this.c1 = 1.440E+00;

                this.c2 = 3.42175E+02;

                return;
            }

            // Populus shares b2 and the ratio coefficients; c1 and c2 differ for Quaking Aspen.
            if (s.Genus == Genera.Populus)
            {
                this.b2 = 1.27E-01;

                this.r1 = 9.354E-01;

                this.r2 = 9.57E-02;

                this.r3 = -7.868E-01;

                // Aspen's c1 is negative, so its divisor stays positive only while
                // 0.3048·436.683/height exceeds 0.312.
                if (s.Code == PlantCodes.QuakingAspen)
                {
                    this.c1 = -0.312;

                    this.c2 = 436.683;

                    return;
                }

                this.c1 = 0.42;

                this.c2 = 394.644;

                return;
            }

            // Betula: Yellow Birch form, otherwise the default birch form.
            if (s.Genus == Genera.Betula)
            {
                if (s.Code == PlantCodes.YellowBirch)
                {
                    this.b2 = 1.81E-01;

                    this.c1 = 1.449;

                    this.c2 = 344.754;
                    this.r1 = 8.778E-01;
                    this.r2 = -2.417E-01;
                    this.r3 = -5.247E-01;
                    return;
                }

                // Birches other than yellow birch use these six values.
                this.b2 = 1.76E-01;

                this.c1 = 2.222;

                this.c2 = 300.373;

                this.r1 = 9.087E-01;
                this.r2 = -3.049E-01;
                this.r3 = -5.107E-01;
                return;
            }
            // The remaining hardwoods share b2 and the ratio coefficients;
            // only c1 and c2 differ by genus.

            this.b2 = 1.45E-01;

            this.r1 = 9.057E-01;

            this.r2 = -7.080E-02;

            this.r3 = -8.375E-01;

            // From here on the hardwood tests compare genus rather than species code, so all
            // species of a listed genus share c1 and c2.
            if (s.Genus == Genera.Acer)
            {
                this.c1 = 1.046;

                this.c2 = 383.972;

                return;
            }
            if (s.Genus == Genera.Tilia)
            {
                this.c1 = 0.948;

                this.c2 = 401.456;

                return;
            }
            if (s.Genus == Genera.Fagus)
            {
                this.c1 = 0.959;

                this.c2 = 334.829;

                return;
            }
            if (s.Genus == Genera.Prunus)
            {
                this.c1 = 0.033;

                this.c2 = 393.336;

                return;
            }
            if (s.Genus == Genera.Ulmus)
            {
                this.c1 = 0.634;

                this.c2 = 440.496;

                return;
            }
            if (s.Genus == Genera.Ostrya)
            {
                this.c1 = 1.877;

                this.c2 = 332.585;

                return;
            }
            // This is the fallback for hardwoods of any other genus. Unlike the other branches it
            // needs no return because it is the last statement.
            this.c1 = 1.512;

            this.c2 = 336.509;
        }
        #endregion

        #region IVolumeModel Members

        /// <summary>
        /// Total volume is 0.0043891·dbh²·(1 − 0.04365·b2)² / (c1 + 0.3048·c2/height), and height
        /// must be positive. For aspen at dbh 22 and height 18 this is about 2.1008 / 7.0825 ≈
        /// 0.297.
        /// </summary>
        public double GetVolume(double dbh, double height)
        {
            return (0.0043891 * Math.Pow(dbh, 2.0) * Math.Pow(1.0 - 0.04365 * this.b2, 2.0)) / (this.c1 + (0.3048 * this.c2 / height));
        }

        /// <summary>
        /// Merchantable volume is the total volume times r1 + r2·term + r3·term². The ratio falls
        /// as minTopDib rises: the aspen test case gives about 0.238 at a top of 15 against 0.278
        /// at a top of 5.
        /// </summary>
        public double GetVolume(double dbh, double height, double stumpHeight, double minTopDib)
        {
            double totalVolume;

            // A 0.0 return is a hack for small trees when dbh is less than the specified top diametner
            if (dbh <= minTopDib) { return 0.0; }

            totalVolume = GetVolume(dbh, height);

            // Calculate proportion of tree volume above specified top diameter.
            double term = Math.Pow(minTopDib, 2.0) * Math.Pow(dbh, -2.0) * Math.Pow(1.0 - 0.04365 * this.b2, -2.0) * (1.0 + stumpHeight / height);

            // If the top diameter is close to dbh, the term can exceed 1. Then the quadratic can
            // go negative; for eastern white pine r1 + r2 + r3 is only 0.0009.
            double volume = totalVolume * (this.r1 + this.r2 * term + this.r3 * Math.Pow(term, 2.0));

            // A negative polynomial result is reported as zero volume rather than returned as is.
            return volume < 0 ? 0 : volume;
        }
        #endregion
    }
}
