using SOLTAZO.CommonModels;

namespace SOLTAZO.NewfoundlandModels.DiameterGrowth
{
    /// <summary>
    /// Base for diameter growth models. Subclasses supply PredictIncrement, and SetIncrements
    /// overwrites DBHIncrement on every tree in the stand.
    /// </summary>
    public abstract class BaseDBHGrowthModel
    {
        /// <summary>
        /// Main model that created this model instance.
        /// </summary>
        protected readonly NewfoundlandStandModel MainModel;

        /// <summary>
        /// Predicts DBH increment for the specified tree.
        /// </summary>
        /// <param name="tree">Tree to initialize increment for.</param>
        /// <returns>The predicted DBH growth.</returns>
        internal abstract double PredictIncrement(NewfoundlandTree tree);


        public BaseDBHGrowthModel(NewfoundlandStandModel parent)
        {
            this.MainModel = parent;
        }

        /// <summary>
        /// Initializes increments for all trees in the specified stand.
        /// </summary>
        /// <param name="stand">Stand to initialize increment for.</param>
        public void SetIncrements(NewfoundlandStand stand)
        {
            // The context is set once, before the loop, so every tree in the stand is predicted
            // against the same stand state.
            this.SetContext(stand);

            foreach (var tree in stand.Trees)
            {
                tree.DBHIncrement = this.PredictIncrement(tree);
            }
        }

        /// <summary>
        /// Re-initializes the model based on the current model context.
        /// </summary>
        internal virtual void SetContext(NewfoundlandStand stand)
        {
        }
    }
}
