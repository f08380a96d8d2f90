using System;
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Height;
using SOLTAZO.NewfoundlandModels.Height;
using HTypes = SOLTAZO.NewfoundlandModels.HeightGrowth.NewfoundlandHeightGrowthModel.HeightGrowthModelTypes;

namespace SOLTAZO.NewfoundlandModels.HeightGrowth
{
    public sealed class NewfoundlandHeightGrowthModel : HeightGrowthModel<NewfoundlandStandModel, NewfoundlandStand, NewfoundlandTree>
    {

        private HTypes modelType;


        public NewfoundlandHeightGrowthModel(NewfoundlandStandModel parent) : base(parent)
        {
            // Uses the setter so Model is never null once construction succeeds.
            this.ModelType = HTypes.StaticCRH2024;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the height growth model to be used.
        /// </summary>
        [Commandable("Set this property to change the underlying model used.")]
        public HTypes ModelType
        {
            get => this.modelType;
            set
            {
                try
                {
                    switch (value)
                    {
                        case HTypes.StaticCRH2024:
                            // Model is replaced only when construction succeeds. A throw leaves
                            // the previous Model and modelType as they were.
                            this.Model = new HeightModel_NL_CRH2024(this.StandModel);
                            break;

                        default:
                            throw new VariantException("Unknown height increment model '{0}'.", value);
                    }
                                     
                    this.modelType = value;
                }
                catch (VariantException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new VariantException("Failed to initialize height model '{0}'.", ex, value);
                }
            }
        }

        /// <summary>
        /// Model in use.
        /// </summary>
        [Commandable("Model in use.")]
        public HeightGrowthModel<NewfoundlandStandModel, NewfoundlandStand, NewfoundlandTree> Model { get; private set; }
        #endregion


        #region Enums

        /// <summary>
        /// Enum of height growth models
        /// </summary>
        public enum HeightGrowthModelTypes
        {
            StaticCRH2024 = 4,

        }

        #endregion


        /// <summary>
        /// Re-initializes the model based on the current model context.
        /// </summary>
        public override void SetContext(NewfoundlandStand stand)
        {
            base.SetContext(stand);

            this.Model.SetContext(stand);
        }


        /// <summary>
        /// Predicts growth for current tree.
        /// </summary>
        /// <param name="tree">Tree to predict growth for.</param>
        public override double PredictIncrement(NewfoundlandTree tree)
        {
            // The raw increment is treated as per year: the checks below multiply it by
            // Cycle.Years.
            double increment = this.Model.PredictIncrement(tree);

            // don't allow for negative increments
            if (increment < 0)
            {
                // A negative increment returns 0 before the height limit is checked, so such trees
                // never shrink.
                return 0;
            }

            // limit height
            if (tree.Height + increment * tree.Stand.Cycle.Years > tree.Species.MaxHeight)
            {
                // Spreads the remaining room to MaxHeight over the cycle. For example, MaxHeight
                // 30, Height 28 and Years 5 give (30 - 28) / 5 = 0.4 per year, still capped by
                // MaxHeightIncrement. A tree already above MaxHeight gets a negative value here,
                // which returns 0.
                increment = Math.Min((tree.Species.MaxHeight - tree.Height) / tree.Stand.Cycle.Years, tree.Species.MaxHeightIncrement);

                // Handle small negative numbers due to rounding errors.
                return increment <= 0 ? 0 : increment;
            }

            // Enforce species maximum
            return increment > tree.Species.MaxHeightIncrement ? (double)tree.Species.MaxHeightIncrement : increment;
        }
    }
}
