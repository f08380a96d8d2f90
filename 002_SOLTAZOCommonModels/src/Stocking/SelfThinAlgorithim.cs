namespace SOLTAZO.CommonModels.Stocking
{
    /// <summary>
    /// BinarySearch is ordinal zero and so the default value.
    /// </summary>
    internal enum SelfThinAlgorithim
    {
        /// <summary>
        /// A binary search algorithm by QMD.
        /// </summary>
        BinarySearch,

        /// <summary>
        /// A stochastic process.
        /// </summary>
        Stochastic
    }
}
