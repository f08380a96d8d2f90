namespace SOLTAZO.AcadianModels.STAMAN
{
    /// <remarks>
    /// The enum constants are consitent with
    /// 1) the values in the NBSite table; and
    /// 2) the string prefix for the property name in NBSite e.g., the BEST_SgmtID propery holds the
    /// id of the highest covariate score stand segment.
    /// </remarks>
    public enum NbSiteClasses : byte
    {
        /// <summary>
        /// Not specified.
        /// </summary>
        None = 0,

        /// <summary>
        /// The most productive site.
        /// </summary>
        Best = 1,

        /// <summary>
        /// Second-class site.
        /// </summary>
        Good = 2,

        /// <summary>
        /// Third-class site.
        /// </summary>
        Moderate = 3,

        /// <summary>
        /// The least productive site.
        /// </summary>
        Poor = 4
    }

    /// <remarks>
    /// The enum constants are consitent with the values in the NBSite table.
    /// </remarks>
    public enum NbClimateZones : byte
    {
        /// <summary>
        /// Not specified.
        /// </summary>
        None = 0,

        /// <summary>
        /// Mountains.
        /// </summary>
        Mountain = 1,

        /// <summary>
        /// Uplands.
        /// </summary>
        Uplands = 2,

        /// <summary>
        /// Lowlands.
        /// </summary>
        Lowlands = 3
    }
}
