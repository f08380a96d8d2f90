namespace SOLTAZO.CommonModels.Height
{
    /// <summary>
    /// Represents a model that predicts increment in height.
    /// </summary>
    public abstract class HeightGrowthModel<ModelT, StandT, TreeT> : TreeModel<ModelT, StandT, TreeT>
        where ModelT : StandModel<ModelT, StandT, TreeT>, new()
        where StandT : Stand<ModelT, StandT, TreeT>, new()
        where TreeT : Tree<ModelT, StandT, TreeT>, new()
    {
        public HeightGrowthModel(ModelT standModel)
            : base(standModel)
        { }

        /// <summary>
        /// Predicts the height growth increment (cm/yr) for the specified tree.
        /// </summary>
        public abstract double PredictIncrement(TreeT tree);
        
        /// <summary>
        /// Context is refreshed, when ContextHasChanged reports so, before any tree is predicted.
        /// Every tree's HeightIncrement is then overwritten, none skipped.
        /// </summary>
        public void SetIncrements(StandT stand)
        {
            if(ContextHasChanged(stand))
                SetContext(stand);

            foreach (var tree in stand.Trees)
                tree.HeightIncrement = PredictIncrement(tree); 
        }
    }
}
