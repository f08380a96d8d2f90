namespace SOLTAZO.CommonModels.Calibration
{
    /// <summary>
    /// The default value of this enum is MLR, its first member.
    /// </summary>
    public enum CalibrationModes
    {
        /// <summary>
        /// Multiplicate linear regression.
        /// </summary>
        MLR,

        /// <summary>
        /// Measure of Deviation.
        /// </summary>
        MOD
    }
}
