using System;

namespace SOLTAZO.CommonModels.Stocking
{
    /// <summary>
    /// Represents a Stand Density Index (SDI), as described by Woodall and Monleon. 2007. A stand density index
    /// based on timber product output and its application to multispecies natural forests.
    /// Gen. Tech. Rep. NRS-17. Newtown Square, PA. U.S. Department of Agriculture, Forest Service, Northern
    /// Research Station. 9 p. The index is is based on total volume (within trees greater than or equal to 25.4cm DBH)
    /// and measured as the weighted specific gravity of a species.
    /// </summary>
    public sealed class WoodallStandDensityIndex : AdditiveStandDensityIndex
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WoodallStandDensityIndex"/> class for the specified maximum SDI.
        /// </summary>
        public WoodallStandDensityIndex(double maxSDI)
            : base(minDBH: 12.7, maxSDI: maxSDI, baseQMD: 25, slope: -1.6)
        {
            // This runs after the base constructor, so it replaces any value the base chain
            // assigned.
            ALine = 0.8;
        }

        /// <summary>
        /// The maximum SDI is computed from the stand before the base constructor runs.
        /// </summary>
        public WoodallStandDensityIndex(IStand stand)
            : this(GetMaxSDI99(stand))
        {            
        }

        /// <summary>
        /// Gets the estimated maximum stand density index (SDI) at the 99th percentile
        /// for the specified stand by average wood specific gravity.
        /// </summary>
        public static double GetMaxSDI99(IStand stand)
        {
            // The weighted mean of dry wood specific gravity, with each record weighted by BA
            // times Stems.
            double wood_sg = 0, wood_sg_ba = 0, ba = 0;

            foreach (var tree in stand.GetTrees())
            {
                if (!(tree.DBH >= 12.7))
                    break;

                wood_sg_ba += tree.BA * tree.Stems * tree.Species.Wood_SG_Dry;
                ba += tree.BA * tree.Stems;
            }

            if (ba > 0)
            {
                wood_sg = wood_sg_ba / ba;
                // The maximum SDI falls as specific gravity rises. For example, an SG of 0.5 gives
                // -1049.3 + 2057.3 = 1008.0.
                return -2098.6 * wood_sg + 2057.3;
            }
            else
            {
                // This fallback is used when no basal area was summed.
                return 1200;
            }
        }
    }
}
