namespace SOLTAZO.CommonModels.Stocking
{
    /// <summary>
    /// Slope b1 and intercept b0 describe the line on a log scale, not in raw units.
    /// </summary>
    public interface IStockingLine : IStockingLimit
    {
        /// <summary>
        /// Gets the log transformed slope b1-value for the quadradic mean diameter.
        /// </summary>
        /// <value>The log slope.</value>
        double LogSlope { get; }

        /// <summary>
        /// Gets the log transformed y-intercept b0-valur for the quadradic mean diameter.
        /// </summary>
        /// <value>The log intercept.</value>
        double LogIntercept { get; }
    }
}
