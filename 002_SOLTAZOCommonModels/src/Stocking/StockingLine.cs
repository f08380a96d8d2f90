using System;

namespace SOLTAZO.CommonModels.Stocking
{
    /// <summary>
    /// Defines a stocking line represented in LogY / LogX.
    /// </summary>
    public abstract class StockingLine : StockingLimit, IStockingLine
    {
        internal readonly double logSlope;
        internal readonly double logIntercept;

        /// <summary>
        /// Instantiates a new instance of the StockingLine class.
        /// </summary>
        /// <param name="minDBH">Minimum DBH.</param>
        /// <param name="maximum">Maximum stocking allowed.</param>
        /// <param name="slopeLog10">Slope</param>
        /// <param name="interceptLog10">(Log_10 TPH) Intercept at (log_10 100)</param>
        public StockingLine(double minDBH, double maximum,
                     double slopeLog10, double interceptLog10) : base(minDBH, maximum)
        {
            this.logSlope = slopeLog10;
            this.logIntercept = interceptLog10;
        }

        /// <summary>
        /// Gets the slope of the stocking line.
        /// </summary>
        /// <value>A double</value>
        public double LogSlope
        {
            get { return logSlope; }
        }

        /// <summary>
        /// Gets the intercept of the stocking line along the Y-axis.
        /// </summary>
        /// <value>A double.</value>
        public double LogIntercept
        {
            get { return logIntercept; }
        }

        /// <summary>
        /// Given a slope and a point in quadratic mean diameter, density coordinates computes a
        /// y-axis intercept.
        /// </summary>
        /// <param name="logSlope">The slope in log10 coordinates.</param>
        /// <param name="x">x-axis position.</param>
        /// <param name="y">y-axis position.</param>
        /// <returns>The log10 intercept.</returns>
        /// <exception cref="ModelException">Thrown when the x or y position is &lt;= 0.</exception>
        public static double FindLogIntercept(double logSlope, double x, double y)
        {
            // Log10 returns -Infinity for zero and NaN for negatives, so both positions are
            // rejected first. When both are invalid, the y message is the one reported.
            if (y <= 0)
            {
                throw new ModelException("Stocking line: y-axis position must be > 0.");
            }

            if (x <= 0)
            {
                throw new ModelException("Stocking line: x-axis position must be > 0.");
            }

            // The line is log10(y) = slope * log10(x) + intercept, solved here for the intercept,
            // which is log10(y) where x = 1. For example, slope -1.6 through x = 10, y = 1000
            // gives 3 - (-1.6 * 1) = 4.6.
            double logDensity = Math.Log10(y);
            double logqmd = Math.Log10(x);
            return logDensity - (logSlope * logqmd);
        }
    }
}
