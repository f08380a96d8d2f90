namespace SOLTAZO.CommonModels.Stocking
{
    using System;

    /// <summary> A stocking line measured in basal area </summary>
    public sealed class BasalAreaStockingLine :
        AdditiveStockingLine {
        /// <summary> Constructor to set the maximum PDBH and basal area </summary>
        /// <param name="minDBH"> the min DBH which to calculate the maximum for </param>
        /// <param name="maxBA"> The max basal Area in m^2/ha </param>
        public BasalAreaStockingLine( double minDBH, double maxBA )
            : base( minDBH, maxBA, -2, FindLogIntercept( maxBA ) ) { }
        /// <summary> always returns tree.BA </summary>
        /// <param name="tree"> the tree to evaluate </param>
        /// <returns> the BA contribution </returns>
        public override double GetStockingFactor( ITree tree ) => tree.BA;

        /// <summary> Intercept for A-Line </summary>
        /// <param name="basalArea">Horizontal Basal Area density</param>
        /// <returns>Log10 Base BA density</returns>
        public static double FindLogIntercept( double basalArea ) {
            // Zero or negative basal area is rejected because Log10 would give negative infinity
            // or NaN.
            if ( basalArea <= 0 )
                throw new ModelException( "StockingLine: basal area argument must be > 0." );
            // The slope is fixed at -2. Example: maxBA 40 gives log10(40 / 7.854E-5) =
            // log10(509,295) ≈ 5.71.
            return Math.Log10(basalArea/7.854E-5);
        }
    }
}
