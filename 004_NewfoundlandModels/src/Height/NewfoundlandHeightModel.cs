using System;
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Height;

namespace SOLTAZO.NewfoundlandModels.Height
{
    public sealed class NewfoundlandHeightModel : CalibratableHeightModel<NewfoundlandStandModel, NewfoundlandStand, NewfoundlandTree>
    {
        private HeightModelTypes modelType;

        public NewfoundlandHeightModel(NewfoundlandStandModel parent)
            : base(parent)
        {
            // Goes through the ModelType setter so CurrentModel is built here. If that fails,
            // construction throws instead of leaving a null model.
            this.ModelType = HeightModelTypes.CRH2024;
        }

        /// <summary>
        /// Current height model. Provides access to commandable properties of the current height model.
        /// </summary>
        [Commandable("Current height model. Provides access to commandable properties of the current height model.")]
        private HeightModel<NewfoundlandStandModel, NewfoundlandStand, NewfoundlandTree> CurrentModel { get; set; }

        /// <summary>
        /// Height model to be used.
        /// </summary>
        [Commandable("Set this property to change the underlying model used.")]
        public HeightModelTypes ModelType
        {
            get => this.modelType;
            set
            {
                try
                {
                    switch (value)
                    {
                        case HeightModelTypes.CRH2024:
                            // Each switch to a type builds a new inner model, so any settings on
                            // the previous CurrentModel are dropped.
                            this.CurrentModel = new HeightModel_NL_CRH2024(this.StandModel);
                            break;
                        default:
                            throw new VariantException("Unknown height model '{0}'.", value);
                    }

                    // The type is recorded only after the model was built. A failed switch keeps
                    // the previous type and model together.
                    this.modelType = value;
                }
                catch (VariantException)
                {
                    // Rethrown unchanged so the unknown-type message is not wrapped as an
                    // initialization failure.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure while building the model is wrapped with the requested
                    // type for the caller.
                    throw new VariantException("Failed to initialize height model '{0}'.", ex, value);
                }
            }
        }

        /// <summary>
        /// Enum of height model types.
        /// </summary>
        public enum HeightModelTypes
        {
            CRH2024
        }
        /// <summary>
        /// Re-initializes the model based on the current model context.
        /// </summary>
        public override void SetContext(NewfoundlandStand stand)
        {
            base.SetContext(stand);

            // Forwards the stand to the inner model, which does the actual prediction.
            this.CurrentModel.SetContext(stand);
        }

        /// <summary>
        /// Initializes heights for the given tree using the current height model.
        /// </summary>
        /// <param name="tree">Tree to initialize heights for.</param>
        /// <param name="withCycleGrowth">If true, predicts for the next cycle.</param>
        public override double Variant_PredictHeight(NewfoundlandTree tree, bool withCycleGrowth = false)
        {
            return this.CurrentModel.Variant_PredictHeight(tree, withCycleGrowth);
        }
    }
}
