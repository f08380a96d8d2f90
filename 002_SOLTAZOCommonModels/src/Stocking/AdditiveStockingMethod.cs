namespace SOLTAZO.CommonModels.Stocking
{
    /// <summary>
    /// Numbered in reverse, with Over as 1 and Not as 5, so a lower value means denser crown cover.
    /// </summary>
    internal enum FvsStockingClass
    {
        /// <summary>
        /// Not stocked, cc less than 10%.
        /// </summary>
        Not = 5,

        /// <summary>
        /// Poor stocking, cc from 10-40%.
        /// </summary>
        Poor = 4,

        /// <summary>
        /// Moderately stocked, cc from 40-70%.
        /// </summary>
        Moderate = 3,

        /// <summary>
        /// Fully stocked, cc from 40-100%.
        /// </summary>
        Full = 2,

        /// <summary>
        /// Overstocked, cc greaterthan 100%.
        /// </summary>
        Over = 1,

    }

    /// <summary>
    /// Lower values mean larger trees, with Timber as 1.
    /// </summary>
    internal enum FvsSizeClass
    {
        /// <summary>
        /// Zero is the default value for a class not yet assigned.
        /// </summary>
        None = 0,

        /// <summary>
        /// DBH 5.0 inches or greater.
        /// </summary>
        Timber = 1,

        /// <summary>
        /// DBH 3.0 - 5.0 inches.
        /// </summary>
        Pole = 2,

        /// <summary>
        /// DBH up to 3 inches, but not seedling or CWD.
        /// </summary>
        Sapling = 3,

        /// <summary>
        /// A sprout.
        /// </summary>
        Chaparral = 4,

        /// <summary>
        /// A seedling without sprouts.
        /// </summary>
        NonStocked = 5
    }
}
