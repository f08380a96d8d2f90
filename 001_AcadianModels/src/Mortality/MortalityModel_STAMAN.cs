/*
 * Per-tree mortality rates are read from a calibrated matrix, which is loaded from an embedded
 * resource when the model is built and can be replaced from a file through the Calibrate command.
 * Before any rates are read, SetBackgroundRates sets the matrix to the stand's management and
 * NbSite class.
 */
using System.IO;

using SOLTAZO.AcadianModels.STAMAN;
using SOLTAZO.AcadianModels.Properties;
using SOLTAZO.CommonModels;

namespace SOLTAZO.AcadianModels.Mortality
{
    /// <summary>
    /// Base-rate mortality model for ensemble
    /// </summary>
    internal sealed class MortalityModel_STAMAN : BaseMortalityModel
    {
        internal readonly CalibratedMatrix Calibration = new CalibratedMatrix();

        public MortalityModel_STAMAN(AcadianStandModel parent) : base(parent)
        {
            using (Stream stm = CalibratedMatrix.ToStream(Resources.STAMAN_MR))
            {
                Calibration.Calibrate(stm, MainModel.Species);
            }
        }

        [Commandable("Calibrates the STAMAN mortality model.")]
        public void Calibrate([AbsolutePath] string calibrationFile)
        {
            Calibration.Calibrate(calibrationFile, MainModel.Species);
        }

        public override void SetBackgroundRates(AcadianStand stand)
        {
            if (stand.NbSite == NbSiteClasses.None)
                throw new VariantException("Stand NbSite for STAMAN has not been set.");
            // SetSite has to come before GetRate, so that every tree in the stand is rated under
            // this stand's site and management.
            Calibration.SetSite(stand.Management, stand.NbSite);
            foreach (var t in stand.Trees)
            {
                double mr = Calibration.GetRate(t);
                if (MainModel.IsRandom)
                {
                    // In random mode the matrix rate goes through the tree's stochastic adjustment
                    // before it is stored.
                    mr = t.GetStochasticMortalityRate(mr);
                }
                t.MortalityRate = mr;
            }
        }
    }
}
