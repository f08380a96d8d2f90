/*
 * Wraps a variant height prediction with an optional amendment and a per-tree calibration
 * multiplier, then bounds the result. The multiplier comes from a HeightCalibration built for the
 * stand model's species, and Enabled, Calibrate and RemoveCalibration pass straight through to
 * that object.
 */
namespace SOLTAZO.CommonModels.Height
{
    /// <summary>
    /// Represents the foundation for a height model that uses the 'remeasurement of site index' or modifier calibration method to localize predictions.
    /// </summary>
    public abstract class CalibratableHeightModel<ModelT, StandT, TreeT> : HeightModel<ModelT, StandT, TreeT>, SOLTAZO.CommonModels.Calibration.ICalibratable
        where ModelT : StandModel<ModelT, StandT, TreeT>, new()
        where StandT : Stand<ModelT, StandT, TreeT>, new()
        where TreeT: Tree<ModelT, StandT, TreeT>, new()
    {
        public CalibratableHeightModel(ModelT parent)
            : base(parent)
        {
            this.Calibration = new HeightCalibration(this.StandModel.Species);
        }

        [Commandable("Model calibration properties and methods for localizing predictions.")]
        public HeightCalibration Calibration { get; protected set; }
        
        public bool Enabled
        {
            get { return this.Calibration.Enabled; }
            set { this.Calibration.Enabled = value; }
        }

        public void Calibrate(IStand stand)
        {
            this.Calibration.Calibrate(stand);
        }

        public void RemoveCalibration()
        {
            this.Calibration.RemoveCalibration();
        }

        /// <summary>
        /// Order matters: amend the variant height, scale it by the calibration modifier when
        /// enabled, then cap it at the species MaxHeight and floor it at breast height for trees
        /// with a DBH. E.g. 20 scaled by 1.1 is 22, which is capped to 21 if MaxHeight is 21.
        /// </summary>
        public override double PredictHeight(TreeT tree)
        {
            double hgt = Variant_PredictHeight(tree);

            if (AmendHeightPrediction != null)
                hgt = AmendHeightPrediction(tree, hgt);

            if (this.Calibration.Enabled)
                hgt *= this.Calibration.GetModifierValue(tree);

            if (hgt > tree.Species.MaxHeight)
                return tree.Species.MaxHeight;

            // Avoid predicting trees as shorter than breast height.
            if (tree.HasDBH && hgt < this.StandModel.BreastHeight)
                return this.StandModel.BreastHeight;

            return hgt;
        }
    }
}
