/*
 * Wraps one of five interchangeable height models, chosen through ModelType and defaulting to
 * StaticCRH2017. SetContext and PredictIncrement forward to the chosen model. The predicted
 * increment is then bounded so it is never negative, never above the species' MaxHeightIncrement,
 * and does not carry the tree past MaxHeight over the cycle's years.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Height;
using SOLTAZO.AcadianModels.Height;
using System;

namespace SOLTAZO.AcadianModels.HeightGrowth
{
    public sealed class AcadianHeightGrowthModel : HeightGrowthModel<AcadianStandModel, AcadianStand, AcadianTree>
    {
        public enum HeightGrowthModelTypes
        {
            ARW2012,
            StaticARW2012,
            StaticSTAMAN,
            StaticNB_CRH2015,
            StaticCRH2017
        }

        private HeightGrowthModelTypes modelType;

        public AcadianHeightGrowthModel(AcadianStandModel parent) : base(parent)
        {
            ModelType = HeightGrowthModelTypes.StaticCRH2017;
        }

        [Commandable("Set this property to change the underlying model used.")]
        public HeightGrowthModelTypes ModelType
        {
            get { return modelType; }
            set
            {
                // Model is replaced before modelType is stored, so a failed constructor leaves
                // both the previous model and its type in place. VariantException passes through
                // unchanged, and any other exception is wrapped in one that names the requested
                // type.
                try
                {
                    switch (value)
                    {
                        case HeightGrowthModelTypes.ARW2012:
                            Model = new HeightGrowthModel_ARW2012(StandModel);
                            break;

                        case HeightGrowthModelTypes.StaticARW2012:
                            Model = new HeightModel_ARW2012(StandModel);
                            break;

                        case HeightGrowthModelTypes.StaticSTAMAN:
                            Model = new HeightModel_STAMAN(StandModel);
                            break;
                        
                        case HeightGrowthModelTypes.StaticNB_CRH2015:
                            Model = new HeightModel_NB_CRH2015(StandModel);
                            break;

                        case HeightGrowthModelTypes.StaticCRH2017:
                            Model = new HeightModel_CRH2017(StandModel);
                            break;

                        // Reached for integer values cast to the enum that match no member.
                        default:
                            throw new VariantException("Unknown height increment model '{0}'.", value);
                    }
                    modelType = value;
                }
                catch (VariantException) { throw; }
                catch (Exception ex) { throw new VariantException("Failed to initialize height model '{0}'.", ex, value); }
            }
        }

        [Commandable("Model in use.")]
        public HeightGrowthModel<AcadianStandModel, AcadianStand, AcadianTree> Model { get; private set; }

        public override void SetContext(AcadianStand stand)
        {
            // The base context is set first, then the delegate model receives the same stand.
            base.SetContext(stand);
            Model.SetContext(stand);
        }

        public override double PredictIncrement(AcadianTree tree)
        {
            var hg = Model.PredictIncrement(tree);

            if (hg < 0.0)
            {
                return 0.0;
            }

            // Example: height 20, MaxHeight 25, 5 cycle years and hg 1.5 project to 27.5, so the
            // increment becomes (25 − 20) / 5 = 1.0, then capped by MaxHeightIncrement. A tree
            // already at or above MaxHeight gets 0.
            if (tree.Height + (hg * tree.Stand.Cycle.Years) > tree.Species.MaxHeight)
            {
                hg = Math.Min((tree.Species.MaxHeight - tree.Height) / tree.Stand.Cycle.Years, tree.Species.MaxHeightIncrement);

                return (hg > 0.0) ? hg : 0.0;
            }

            if (hg > tree.Species.MaxHeightIncrement)
            {
                return tree.Species.MaxHeightIncrement;
            }

            return hg;
        }
    }
}
