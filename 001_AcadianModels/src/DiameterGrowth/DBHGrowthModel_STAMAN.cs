/*
 * Predicts diameter increment by reading rates from a calibrated matrix, which is loaded from an
 * embedded resource and calibrated for the parent model's species. SetContext must run for a stand
 * before its trees are predicted, because it sets the matrix's site from the stand's management
 * and NbSite.
 */
namespace SOLTAZO.AcadianModels.DiameterGrowth
{
    internal sealed class DBHGrowthModel_STAMAN : BaseDBHGrowthModel
    {
        private readonly STAMAN.CalibratedMatrix Calibration = new STAMAN.CalibratedMatrix();

        private readonly CommonModels.Calibration.MatrixModel PlantCalibration = new CommonModels.Calibration.MatrixModel();

        public DBHGrowthModel_STAMAN(AcadianStandModel parent) : base(parent)
        {
            // The resource stream is disposed as soon as calibration has read it.
            using (var stm = STAMAN.CalibratedMatrix.ToStream(Properties.Resources.STAMAN_DBHI))
            {
                this.Calibration.Calibrate(stm, MainModel.Species);
            }
        }

        internal override void SetContext(AcadianStand stand)
        {
            // Only stands older than 75 are affected, so age 75 itself keeps Plant, PCT or
            // Clearcut. The reset is written back to the stand before the site is chosen.
            if (stand.Age > 75)
            {
                // Don't allow plant value calibration after year 75
                if (stand.Management == AcadianManagement.Plant ||
                    stand.Management == AcadianManagement.PCT ||
                    stand.Management == AcadianManagement.Clearcut)
                {
                    stand.Management = AcadianManagement.None;
                }
            }
            // Runs before SetSite, which therefore receives the management value after any reset
            // above.
            base.SetContext(stand);
            this.Calibration.SetSite(stand.Management, stand.NbSite);
        }

        internal override double PredictIncrement(AcadianTree tree)
        {
            return this.Calibration.GetRate(tree);
        }
    }
}
