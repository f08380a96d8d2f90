/*
 * Predicts a tree's total and merchantable stem volume from its diameter and height, using one set
 * of six coefficients per species. The constructor calls Initialize once. Initialize branches on
 * softwood or hardwood, then on genus, then on species code (or on genus again for the remaining
 * hardwoods), and stores the six values in fields. Every branch sets all six, and nothing changes
 * them afterwards. The two-argument GetVolume computes total volume from those fields. The
 * four-argument overload reuses that total and multiplies it by a quadratic ratio. It returns zero
 * when the tree is no thicker than the top diameter, and also when the ratio would make the result
 * negative.
 */
using SOLTAZO.CommonModels;
using System;

namespace SOLTAZO.AcadianModels.Volume
{
    /// <summary>
    /// This is a Honer volume model driver.
    /// </summary>
    /// <remarks>
    /// Total stem volume is predicted from diameter and height; merchantable
    /// volume is obtained by applying a ratio that depends on the minimum top
    /// diameter and the stump height.
    /// </remarks>
    public sealed class HonerVolume : IVolumeModel
    {
        /// <summary>
        /// Total volume coefficients.
        /// </summary>
        private double b2, c1, c2;

        /// <summary>
        /// Merchantable volume ratio coefficients.
        /// </summary>
        private double r1, r2, r3;

        /// <summary>
        /// Initializes a new instance of the <see cref="HonerVolume"/> class.
        /// </summary>
        /// <param name="species">The species.</param>
        public HonerVolume(TreeSpecies species)
        {
            // initialize the variant specifics.
            Initialize(species);
        }

        /// <summary>
        /// Initializes the specified species.
        /// </summary>
        /// <param name="s">The s.</param>
        private void Initialize(TreeSpecies s)
        {
            // softwoods
            if (s.IsGymnosperm)
            {
                // by genus
                switch (s.Genus)
                {

                    // pine species group
                    case Genera.Pinus:
                        {
                            // Pines are keyed by species code. Each named case sets all six fields
                            // itself, so no value carries over from another branch.
                            switch (s.Code)
                            {
                                // eastern white pine
                                case PlantCodes.EasternWhitePine:
                                    {
                                        b2 = 0.184;
                                        c1 = 0.691;
                                        c2 = 363.676;
                                        r1 = 0.9735;
                                        r2 = -0.2348;
                                        r3 = -0.7378;
                                        break;
                                    }

                                // red pine
                                case PlantCodes.RedPine:
                                    {
                                        b2 = 0.151;
                                        c1 = 0.71;
                                        c2 = 355.623;
                                        r1 = 0.9672;
                                        r2 = -0.0393;
                                        r3 = -1.0523;
                                        break;
                                    }

                                // jack pine
                                case PlantCodes.JackPine:
                                    {
                                        b2 = 0.151;
                                        c1 = 0.897;
                                        c2 = 348.53;
                                        r1 = 0.9635;
                                        r2 = -0.15;
                                        r3 = -0.8081;
                                        break;
                                    }

                                // lodgepole pine
                                case PlantCodes.LodgepolePine:
                                    {
                                        b2 = 0.118;
                                        c1 = 0.694;
                                        c2 = 343.896;
                                        r1 = 0.9658;
                                        r2 = -0.1278;
                                        r3 = -0.8108;
                                        break;
                                    }
                                // Pines other than the four named ones get exactly the jack pine
                                // values, so changing one of these two blocks without the other
                                // makes them diverge.
                                default:
                                    {
                                        b2 = 0.151;
                                        c1 = 0.897;
                                        c2 = 348.53;
                                        r1 = 0.9635;
                                        r2 = -0.15;
                                        r3 = -0.8081;
                                        break;
                                    }
                            }
                            // This break ends the Pinus section of the outer genus switch; C#
                            // rejects a section that falls through into the Picea case.
                            break;
                        }

                    // spruce group
                    case Genera.Picea:
                        {
                            // Spruces are keyed by code in the same way, with every case setting
                            // all six fields.
                            switch (s.Code)
                            {
                                // black spruce
                                case PlantCodes.BlackSpruce:
                                    {
                                        b2 = 0.164;
                                        c1 = 1.588;
                                        c2 = 333.364;
                                        r1 = 0.9526;
                                        r2 = -0.1027;
                                        r3 = -0.8199;
                                        break;
                                    }

                                // red spruce
                                case PlantCodes.RedSpruce:
                                    {
                                        b2 = 0.169;
                                        c1 = 1.226;
                                        c2 = 315.832;
                                        r1 = 0.9644;
                                        r2 = -0.0995;
                                        r3 = -0.7658;
                                        break;
                                    }
                                // Other spruces share c1 and c2 with the other-softwoods default
                                // further down (1.44 and 342.175), but they use their own b2 and
                                // ratio coefficients.
                                default:
                                    {
                                        b2 = 0.176;
                                        c1 = 1.44;
                                        c2 = 342.175;
                                        r1 = 0.9611;
                                        r2 = -0.2456;
                                        r3 = -0.6801;
                                        break;
                                    }
                            }

                            break;
                        }

                    // other gymnosperms
                    default:
                        {
                            // common values
                            b2 = 0.155;
                            // These shared values must be set before the inner switch. The cedar,
                            // hemlock and default cases assign only c1 and c2 and rely on them.
                            // Balsam fir is the one case that overwrites all four again.
                            r1 = 0.9645;
                            r2 = -0.1616;
                            r3 = -0.7945;

                            // species switch
                            switch (s.Code)
                            {
                                // balsam fir
                                case PlantCodes.BalsamFir:
                                    {
                                        // Balsam fir replaces every shared value, so its ratio
                                        // differs from the rest of this group: at term 0.5 it is
                                        // 0.9352 − 0.01975 − 0.2037 ≈ 0.712.
                                        b2 = 0.152;
                                        c1 = 2.139;
                                        c2 = 301.634;
                                        r1 = 0.9352;
                                        r2 = -0.0395;
                                        r3 = -0.8147;
                                        break;
                                    }

                                // northern white cedar
                                case PlantCodes.NorthernWhiteCedar:
                                    {
                                        // Cedar has the largest c1 here. With c2 = 244.906 at
                                        // height 18 the divisor is 4.167 + 0.3048·244.906/18 ≈
                                        // 8.31.
                                        c1 = 4.167;
                                        c2 = 244.906;
                                        break;
                                    }

                                // eastern hemlock
                                case PlantCodes.EasternHemlock:
                                    {
                                        c1 = 1.112;
                                        c2 = 350.092;
                                        break;
                                    }

                                // other softwoods
                                default:
                                    {
                                        // Any conifer outside Pinus and Picea that is not fir,
                                        // cedar or hemlock lands here.
                                        c1 = 1.44;
                                        c2 = 342.175;
                                        break;
                                    }
                            }

                            break;
                        }
                }

                // all other species groups
            }
            else
            {
                // by genus
                switch (s.Genus)
                {

                    // poplar group
                    case Genera.Populus:
                        {
                            // common values
                            b2 = 0.127;
                            // Every Populus species shares b2 and the ratio. r2 is positive only
                            // in this group, so the ratio here bends down more slowly as the term
                            // grows.
                            r1 = 0.9354;
                            r2 = 0.0957;
                            r3 = -0.7868;

                            // species
                            switch (s.Code)
                            {
                                // Aspen's c1 is negative, so the divisor c1 + 0.3048·c2/height
                                // stays positive only while 133.10/height exceeds 0.312, which
                                // means heights below about 426.6.
                                case PlantCodes.QuakingAspen:
                                    {
                                        c1 = -0.312;
                                        c2 = 436.683;
                                        break;
                                    }
                                default:
                                    {
                                        c1 = 0.42;
                                        c2 = 394.644;
                                        break;
                                    }
                            }

                            break;
                        }

                    // birch group
                    case Genera.Betula:
                        {
                            // Birches are keyed by code. Both cases set all six values, so no
                            // common block is needed.
                            switch (s.Code)
                            {
                                case PlantCodes.YellowBirch:
                                    {
                                        b2 = 0.181;
                                        c1 = 1.449;
                                        c2 = 344.754;
                                        r1 = 0.8778;
                                        r2 = -0.2417;
                                        r3 = -0.5247;
                                        break;
                                    }
                                default:
                                    {
                                        b2 = 0.176;
                                        c1 = 2.222;
                                        c2 = 300.373;
                                        r1 = 0.9087;
                                        r2 = -0.3049;
                                        r3 = -0.5107;
                                        break;
                                    }
                            }

                            break;
                        }

                    // other hardwoods
                    default:
                        {
                            // The inner switch below tests genus, not code. Every species in a
                            // listed genus therefore gets the same c1 and c2, and all of them
                            // share this b2 and ratio.
                            b2 = 0.145;
                            r1 = 0.9057;
                            r2 = -0.0708;
                            r3 = -0.8375;
                            switch (s.Genus)
                            {
                                case Genera.Acer:
                                    {
                                        c1 = 1.046;
                                        c2 = 383.972;
                                        break;
                                    }

                                case Genera.Tilia:
                                    {
                                        c1 = 0.948;
                                        c2 = 401.456;
                                        break;
                                    }

                                case Genera.Fagus:
                                    {
                                        c1 = 0.959;
                                        c2 = 334.829;
                                        break;
                                    }

                                case Genera.Prunus:
                                    {
                                        c1 = 0.033;
                                        c2 = 393.336;
                                        break;
                                    }

                                case Genera.Ulmus:
                                    {
                                        c1 = 0.634;
                                        c2 = 440.496;
                                        break;
                                    }

                                case Genera.Ostrya:
                                    {
                                        c1 = 1.877;
                                        c2 = 332.585;
                                        break;
                                    }

                                // Hardwoods of any genus not listed above, and not Populus or
                                // Betula, take this c1 and c2.
                                default:

                                    {
                                        c1 = 1.512;
                                        c2 = 336.509;
                                        break;
                                    }
                            }

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Gets the volume for the specified height and diameter.
        /// </summary>
        /// <param name="dbh">The diameter.</param>
        /// <param name="height">The height.</param>
        /// <returns></returns>
        public double GetVolume(double dbh, double height)
        {
            // Total volume is 0.0043891·dbh²·(1 − 0.04365·b2)² divided by c1 + 0.3048·c2/height,
            // so height must be positive. Worked example for quaking aspen at dbh 22 and height
            // 18: the numerator is 0.0043891·484·0.98894 ≈ 2.1008. The divisor is −0.312 +
            // 133.101/18 ≈ 7.0825. The volume is therefore about 0.2966.
            return (0.0043891 * Math.Pow(dbh, 2.0) * Math.Pow(1.0 - (0.04365 * b2), 2.0)) / (c1 + (0.3048 * c2 / height));
        }

        /// <summary>
        /// Gets the volume for the specified height and diameter.
        /// </summary>
        /// <param name="dbh">The dbh.</param>
        /// <param name="height">The height.</param>
        /// <param name="stumpHeight">The stump height - affects the merchantable ratio.</param>
        /// <param name="minTopDib">The minimum top DIB - affects the merchantable ratio.</param>
        /// <returns></returns>
        public double GetVolume(double dbh, double height, double stumpHeight, double minTopDib)
        {
            // A tree no thicker than the top diameter has no merchantable part. Returning here
            // skips the total-volume call and keeps the term below about (1 − 0.04365·b2)⁻²·(1 +
            // stumpHeight/height).
            if (dbh <= minTopDib)
            {
                return 0.0;
            }
            // This comes from the two-argument overload, so merchantable volume uses the same
            // coefficients and the same height precondition.
            var totalVolume = GetVolume(dbh, height);
            // The term is (minTopDib/dbh)² divided by the squared b2 factor, then raised by 1 +
            // stumpHeight/height. For aspen at dbh 22, height 18, stump 0.15 and top 15: 0.46488 /
            // 0.98894 · 1.00833 ≈ 0.4740. With a top of 5 the term is about 0.0527.
            var term = Math.Pow(minTopDib, 2.0)
                  * Math.Pow(dbh, -2.0)
                  * Math.Pow(1.0 - (0.04365 * b2), -2.0)
                  * (1.0 + (stumpHeight / height));
            // The merchantable ratio is r1 + r2·term + r3·term². At term 0 it equals r1, which is
            // below 1. For the aspen term 0.4740 it is 0.9354 + 0.0454 − 0.1768 ≈ 0.804, giving
            // about 0.238. A top of 5 gives a ratio of about 0.938 and a volume of about 0.278.
            var res = totalVolume * (r1 + (r2 * term) + (r3 * Math.Pow(term, 2.0)));
            // The polynomial can turn negative near the upper end of the term range. For eastern
            // white pine, r1 + r2 + r3 = 0.0009, so at term 1.05 the ratio is about −0.087. Such
            // results are reported as zero.
            return (res < 0d) ? 0d : res;
        }
    }
}
