namespace SOLTAZO.CommonModels.Calibration
{
    /// <summary>
    /// Chooses whether trees are weighted by basal area or by stem count.
    /// </summary>
    public enum TreeWeightModes
    {
        /// <summary>
        /// Use the basal area.
        /// </summary>
        BA,

        /// <summary>
        /// Use the amount of stems.
        /// </summary>
        Stems
    }
}
