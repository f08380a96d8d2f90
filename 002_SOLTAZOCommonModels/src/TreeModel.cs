/*
 * Base for per-tree submodels that belong to a stand model. It remembers the survey ID, cycle
 * number and cycle status last passed to SetContext. ContextHasChanged reports whether a stand
 * differs from those in any of the three.
 */
namespace SOLTAZO.CommonModels
{
    public abstract class TreeModel<ModelT, StandT, TreeT> : ITreeModel
        where ModelT : StandModel<ModelT, StandT, TreeT>, new()
        where StandT : Stand<ModelT, StandT, TreeT>, new()
        where TreeT : Tree<ModelT, StandT, TreeT>, new()
    {
        private string CurrentContext_SurveyID;
        private int CurrentContext_CyclePeriod;
        private CycleStatus CurrentContext_CycleStatus;

        protected readonly ModelT StandModel;

        public TreeModel(ModelT standModel)
        {
            this.StandModel = standModel;
        }

        /// <summary>
        /// Before any SetContext call the stored fields hold their defaults, so the comparison is
        /// against those.
        /// </summary>
        public bool ContextHasChanged(StandT stand)
        {
            return CurrentContext_SurveyID != stand.SurveyID || CurrentContext_CyclePeriod != (int)stand.Cycle || CurrentContext_CycleStatus != stand.Cycle.Status;
        }

        /// <summary>
        /// An override needs to call this base version, or the stored context is not updated for
        /// ContextHasChanged.
        /// </summary>
        public virtual void SetContext(StandT stand)
        {
             this.CurrentContext_SurveyID = stand.SurveyID;
             this.CurrentContext_CyclePeriod = (int)stand.Cycle;
             this.CurrentContext_CycleStatus = stand.Cycle.Status;
        }

        /// <summary>
        /// The explicit interface members cast the IStand to StandT, so a stand of any other type
        /// throws InvalidCastException.
        /// </summary>
        bool ITreeModel.ContextHasChanged(IStand stand)
        {
            return this.ContextHasChanged((StandT)stand);
        }

        void ITreeModel.SetContext(IStand stand)
        {
            this.SetContext((StandT)stand);
        }

    }
}
