namespace SOLTAZO.CommonModels.Calibration
{
    /// <summary>
    /// A model fitted to a stand's data that can be put back to its uncalibrated state through
    /// RemoveCalibration.
    /// </summary>
    public interface ICalibratable
    {
        /// <summary>
        /// Calibrates the model with the specified <see cref="IStand"/>.
        /// </summary>
        /// <param name="stand">The stand used to calibrate the <see cref="ICalibratable"/>.</param>
        void Calibrate(IStand stand);

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        bool Enabled { get; set; }

        /// <summary>
        /// Removes the calibration.
        /// </summary>
        void RemoveCalibration();
    }
}
