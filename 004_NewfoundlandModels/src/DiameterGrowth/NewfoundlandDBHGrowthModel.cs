/*
 * Delegates DBH increment prediction to a selected inner model, which a user-loaded matrix model
 * can override. Every prediction is then bounded by the species maximum DBH and maximum increment.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Calibration;
using System;

namespace SOLTAZO.NewfoundlandModels.DiameterGrowth
{
	public sealed class NewfoundlandDBHGrowthModel : BaseDBHGrowthModel
	{
		public enum DBHIModelTypes
		{
            /// <summary>
            /// Represents CRH2024 DBH growth model
            /// </summary>
            CRH2024
		}

		private DBHIModelTypes modelType;
		private MatrixModel customModel;

		public NewfoundlandDBHGrowthModel(NewfoundlandStandModel parent) : base(parent)
        {
            this.ModelType = DBHIModelTypes.CRH2024; //SET default dbhi growth model
        }

		[Commandable("Model types. Set this property to change the underlying model used.")]
		public DBHIModelTypes ModelType
		{
			get
			{
				return this.modelType;
			}
			// Builds the inner model before recording the type, so a failed build keeps the
			// previous type. Errors other than VariantException are wrapped in one.
			set
			{
				try
				{
                    if (value == DBHIModelTypes.CRH2024)
					{
						this.Model = new DBHGrowthModel_NL_CRH2024(this.MainModel);
					}
					else
					{
						throw new VariantException("Unknown DBH increment model type '{0}'.", value);
					}
					this.modelType = value;
				}
				catch (VariantException) { throw; }
				catch (Exception ex)
				{
					throw new VariantException("Failed to initialize DBH increment model '{0}'.", ex, value);
				}
			}
		}

		[Commandable("Updates/overrides DBHI model with a custom user defined SOLTAZO 'matrix' model.")]
		public void Update([AbsolutePath]string matrixModelFile)
		{
			// Replaces any earlier custom model and passes no predictor mappings.
			customModel = new MatrixModel();
			customModel.Calibrate(matrixModelFile, base.MainModel.Species, null);
		}

		[Commandable("Model in use.")]
		public BaseDBHGrowthModel Model { get; private set; }

		internal override void SetContext(NewfoundlandStand stand)
		{
			base.SetContext(stand);
			this.Model.SetContext(stand);
		}

		internal override double PredictIncrement(NewfoundlandTree tree)
		{
			// A tree already above MaxDBH gets zero growth, which bypasses the 0.05 floor below.
			if (tree.DBH > tree.Species.MaxDBH) return 0.0; //STOP predictions if we have a very large tree...

			double i;
			//IF THE CUSTOM MODEL IS NOT AVAILABLE REVERT TO THE MAIN MODEL...
            if (customModel != null)
            {
                // If the custom model returns NaN, the inner model is used instead.
                if (double.IsNaN(i = customModel.Predict(tree))) i = Model.PredictIncrement(tree);
            }
			else i = Model.PredictIncrement(tree);

			if (i <= 0.0) i = 0.05;
			else if (i < 0.05) i = 0.05;

			// Caps growth so DBH reaches but does not pass MaxDBH within the cycle. Example: DBH
			// 48, MaxDBH 50 and i 0.6 over 5 years gives min(0.4, MaxDBHIncrement).
			if (tree.DBH + (i * tree.Stand.Cycle.Years) >= tree.Species.MaxDBH)
			{
				i = Math.Min((tree.Species.MaxDBH - tree.DBH) / tree.Stand.Cycle.Years, tree.Species.MaxDBHIncrement);
			}
			else if (i > tree.Species.MaxDBHIncrement) i = tree.Species.MaxDBHIncrement;

			return i;
		}
	}
}
