namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Individual tree
    /// </summary>
    public interface ITreeModel
    {
        /// <summary>
        /// Checks if the given stand has changed since the last update
        /// </summary>
        /// <param name="stand">stand to compare</param>
        /// <returns>true if the context has changed</returns>
        bool ContextHasChanged(IStand stand);
        /// <summary>
        /// Update the model to know about the changes
        /// </summary>
        /// <param name="stand">stand to update with</param>
        void SetContext(IStand stand);
    }
}
