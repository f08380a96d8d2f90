namespace SOLTAZO.CommonModels.Stocking
{
    using System;

    /// <summary> Stand Density Index summed tree by tree </summary>
    public class AdditiveStandDensityIndex : AdditiveStockingLine, IStandDensityIndex
    {
        /// <summary>
        /// Reference diameter for the per-stem factor: a stem whose DBH equals baseQMD contributes
        /// exactly 1, whatever the slope.
        /// </summary>
        private readonly double baseQMD;

        /// <summary> Constructor with a slope and SDI </summary>
        /// <param name="minDBH"> minimum allowed DBH </param>
        /// <param name="maxSDI"> maximum SDI allowed </param>
        /// <param name="baseQMD"> QMD at the max SDI </param>
        /// <param name="slope">  slope of the line </param>
        public AdditiveStandDensityIndex( double minDBH, double maxSDI, double baseQMD, double slope )
            : base( minDBH, maxSDI, slope, FindLogIntercept( slope, baseQMD, maxSDI ) )
        {
            // The body runs after the base constructor, so the intercept is computed from the
            // baseQMD parameter, not from this field.
            this.baseQMD = baseQMD;
        }

        /// <summary> Gets the BASE_QMD of this line, the QMD of MaxSDI </summary>
        public double BaseQMD
        {
            get
            {
                return baseQMD;
            }
        }

        /// <summary> Gets the SDI contribution of one stem of the tree </summary>
        /// <param name="tree"> the tree to evaluate </param>
        /// <returns> the SDI contribution </returns>
        public override double GetStockingFactor( ITree tree ) => Math.Pow( tree.DBH / baseQMD, -logSlope );
    }
}
