using SOLTAZO.AcadianModels;
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Height;
using System;

namespace SOLTAZO.AcadianModels.Height
{
    /// <summary>
    /// Acadian height (HT) model.
    /// </summary>
    public sealed class AcadianHeightModel : CalibratableHeightModel<AcadianStandModel, AcadianStand, AcadianTree>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AcadianHeightModel"/> class.
        /// </summary>
        /// <param name="parent">The parent <see cref="AcadianStandModel"/> to use for context.</param>
        public AcadianHeightModel(AcadianStandModel parent)
            : base(parent)
        {
            // Base constructor runs first, so StandModel is available here. Selecting the default
            // type builds CurrentModel; until then it is null, and SetContext and
            // Variant_PredictHeight would throw.
            ModelType = HeightModelTypes.CRH2017;
        }

        /// <summary>
        /// Available height models.
        /// </summary>
        public enum HeightModelTypes : int
        {
            /// <summary>
            /// The ARW 2012 model.
            /// </summary>
            ARW2012 = 0,

            /// <summary>
            /// The STAMAN model.
            /// </summary>
            STAMAN = 1,

            /// <summary>
            /// The NB CRH 2015 model.
            /// </summary>
            NB_CRH2015 = 2,

            /// <summary>
            /// The CRH2017 model
            /// </summary>
            CRH2017 = 3
        }

        private HeightModelTypes modelType;

        #region Commandable Properties

        /// <summary>
        /// Gets the current height model.
        /// </summary>
        /// <value>Implementation of the current <see cref="HeightModel&lt;TStandModel, TStand, TTree&gt;"/>.</value>
        [CommandableAttribute("Current height model. Provides access to commandable properties of the current height model.")]
        private HeightModel<AcadianStandModel, AcadianStand, AcadianTree> CurrentModel
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the model type.
        /// </summary>
        /// <value>One of the supported <see cref="HeightModelTypes"/>.</value>
        /// <exception cref="VariantException">Unknown height model.</exception>
        [CommandableAttribute("Set this property to change the underlying model used.")]
        public HeightModelTypes ModelType
        {
            get { return modelType; }
            set
            {
                try
                {
                    switch (value)
                    {
                        case HeightModelTypes.STAMAN:
                            CurrentModel = new HeightModel_STAMAN(StandModel);
                            break;
                        case HeightModelTypes.ARW2012:
                            CurrentModel = new HeightModel_ARW2012(StandModel);
                            break;
                        case HeightModelTypes.NB_CRH2015:
                            CurrentModel = new HeightModel_NB_CRH2015(StandModel);
                            break;
                        case HeightModelTypes.CRH2017:
                            CurrentModel = new HeightModel_CRH2017(StandModel);
                            break;
                        default:
                            // Reached by enum values cast from integers outside the four defined
                            // types.
                            throw new VariantException("Unknown height model '{0}'.", value);
                    }
                    // Stored only after the implementation is built. If the switch or a
                    // constructor throws, both modelType and CurrentModel keep their previous
                    // values.
                    modelType = value;
                }
                catch (VariantException)
                {
                    // Rethrown unchanged so the unknown-model message is not wrapped again by the
                    // generic handler below.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure inside an implementation constructor is reported as a
                    // VariantException, with the original kept as the inner exception.
                    throw new VariantException("Failed to initialize height model '{0}'.", ex, value);
                }
            }
        }

        #endregion Commandable Properties

        #region HeightModel Members

        /// <summary>
        /// Sets the context (stand) for which the model will compute values.
        /// </summary>
        /// <param name="stand">The stand to use for context.</param>
        /// <seealso cref="O:SetContext"/>
        public override void SetContext(AcadianStand stand)
        {
            base.SetContext(stand);
            // Base context is set before forwarding. A new implementation created by ModelType is
            // built from StandModel only, so it gets the stand only through this call; call
            // SetContext again after changing ModelType.
            CurrentModel.SetContext(stand);
        }

        /// <summary>
        /// Computes the predicted height (HT).
        /// </summary>
        /// <param name="tree">Tree for which to compute predicted HT.</param>
        /// <param name="withCycleGrowth">If set to <c>true</c>, the computation will return
        /// height at the end of the stand's cycle. If <c>false</c> (default) no cycle growth
        /// is added to the computation.</param>
        /// <returns>Predicted HT.</returns>
        public override double Variant_PredictHeight(AcadianTree tree, Boolean withCycleGrowth = false)
        {
            // withCycleGrowth is passed through unchanged; the chosen implementation decides how
            // cycle growth is added.
            return CurrentModel.Variant_PredictHeight(tree, withCycleGrowth);
        }

        #endregion HeightModel Members
    }
}
