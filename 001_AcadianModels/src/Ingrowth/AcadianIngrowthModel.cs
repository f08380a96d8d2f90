using SOLTAZO.AcadianModels;
using SOLTAZO.CommonModels;
using System;
using System.Collections.Generic;

namespace SOLTAZO.AcadianModels.Ingrowth
{
    /// <summary>
    /// Acadian Ingrowth model.
    /// </summary>
    public sealed class AcadianIngrowthModel : BaseIngrowthModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AcadianIngrowthModel"/> class.
        /// </summary>
        /// <param name="parent">The parent <see cref="AcadianStandModel"/> to use for context.</param>
        /// <exception cref="VariantException">Failed to initialize <see cref="AcadianIngrowthModel"/>.</exception>
        public AcadianIngrowthModel(AcadianStandModel parent)
            : base(parent)
        {
            // ARW2012 is the only defined type. Setting it builds Model from MainModel, which the
            // base constructor has already assigned; without it GetIngrowth would throw on a null
            // Model.
            ModelType = IngrowthModelTypes.ARW2012;
        }

        private IngrowthModelTypes modelType;

        #region Commandable Propperties

        /// <summary>
        /// Acadian ingrowth models' types.
        /// </summary>
        [CommandableAttribute("Model types. Set this property to change the underlying model used.")]
        public IngrowthModelTypes ModelType
        {
            get { return modelType; }
            set
            {
                try
                {
                    switch (value)
                    {
                        case IngrowthModelTypes.ARW2012:
                            // Model is itself a BaseIngrowthModel, so the wrapper and its
                            // implementation share the same parent.
                            Model = new IngrowthModel_ARW2012(MainModel);
                            break;

                        default:
                            // Reached by any integer cast to IngrowthModelTypes other than 0.
                            throw new VariantException("Unknown ingrowth model '{0}'.", value);
                    }
                    // Assigned only after the implementation is built, so a failed change keeps
                    // the previous type and Model.
                    modelType = value;
                }
                catch (VariantException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Wraps non-variant failures, keeping the original as the inner exception.
                    throw new VariantException("Failed to initialize ingrowth model '{0}'.", ex, value);
                }
            }
        }

        /// <summary>
        /// Gets the current model in use. The type of model will depend on the <see cref="ModelType"/> setting.
        /// Provides access to the underlying model's properties.
        /// </summary>
        [CommandableAttribute("Model in use.")]
        public BaseIngrowthModel Model { get; private set; }

        #endregion Commandable Propperties

        #region BaseIngrowthModel Members

        /// <summary>
        /// Computes the amount of ingrowth for the stand.
        /// </summary>
        /// <param name="stand">Current stand.</param>
        /// <returns>List of trees, representing ingrowth for the cycle.</returns>
        public override List<AcadianTree> GetIngrowth(AcadianStand stand)
        {
            // The stand is passed straight through; the returned list comes unchanged from the
            // current implementation.
            return Model.GetIngrowth(stand);
        }

        #endregion BaseIngrowthModel Members

        /// <summary>
        /// Ingrowth models available in Acadian.
        /// </summary>
        public enum IngrowthModelTypes : int
        {
            /// <summary>
            /// Acadian ARW 2012 model.
            /// </summary>
            ARW2012 = 0
        }
    }
}
