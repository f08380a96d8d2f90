namespace SOLTAZO.AcadianModels.Volume
{
    /// <summary>
    /// Out-of-range inputs yield 0.0 instead of an error, so callers cannot tell a zero volume from
    /// invalid input.
    /// </summary>
    internal interface IVolumeModel
    {
        /// <summary>
        /// Calculates the Scribner Log rule (Clark approximation) gross merchantable volume using supplied parameters.
        /// </summary>
        /// <param name="dbh">Diameter at breast height. (cm)</param>
        /// <param name="height">Total height. (m)</param>
        /// <param name="stumpHeight">Stump height. (m)</param>
        /// <param name="minTopDib">Top diameter inside bark. (cm)</param>
        /// <returns>The volume (dm³) or 0.0 if suppied input does not fall within the limits of the model.</returns>
        /// <seealso href="http://www.for.gov.bc.ca/hfd/pubs/Docs/Bro/Bro39.pdf"/>
        double GetVolume(double dbh, double height, double stumpHeight, double minTopDib);
    }
}
