namespace SOLTAZO.AcadianModels.Disturbance
{
    /// <summary>
    /// Values are pinned explicitly, so casts from int rely on them staying fixed.
    /// </summary>
    public enum SbwHosts : int
    {
        /// <summary>Balsam fir.</summary>
        BF = 0,

        /// <summary>White spruce.</summary>
        WS = 1,

        /// <summary>Red spruce.</summary>
        RS = 2,

        /// <summary>Black spruce.</summary>
        BS = 3
    }

    /// <summary>
    /// None is zero, so an uninitialized value means no outbreak.
    /// </summary>
    public enum SbwOutbreakPatterns : int
    {
        /// <summary>No SBW Outbreak.</summary>
        None = 0,

        /// <summary>Moderate SBW Outbreak Pattern.</summary>
        Moderate = 1,

        /// <summary>Severe SBW Outbreak Pattern.</summary>
        Severe = 2
    }
}
