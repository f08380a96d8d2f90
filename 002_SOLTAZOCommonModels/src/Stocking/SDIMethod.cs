namespace SOLTAZO.CommonModels.Stocking
{
    /// <summary>
    /// Reineke is the default value, and Summation uses the fixed -1.605 exponent.
    /// </summary>
    internal enum SDIMethod
    {
        /// <summary>
        /// Reineke's stand diameter index (generates skewed diameter distributions).
        /// </summary>
        Reineke,

        /// <summary>
        /// Summation of quadradic mean diameter raised to the negative 1.605 slope.
        /// </summary>
        Summation
    }
}
