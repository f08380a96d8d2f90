using System;

namespace SOLTAZO.CommonModels.Height
{
    /// <summary>
    /// Heights are in feet. The optional amend delegate takes a tree and a height and returns the
    /// amended height.
    /// </summary>
    public interface IHeightModel : ITreeModel
    {
        /// <summary>
        /// Predicts the height (feet) of the specified <see cref="ITree"/>.
        /// </summary>
        /// <param name="tree">The <see cref="ITree"/>.</param>
        /// <returns>Height in feet.</returns>
        double PredictHeight(ITree tree);

        /// <summary>
        /// Gets or sets the function that is used to optionally amend the height prediction.
        /// </summary>
        /// <value>The function delegate.</value>
        Func<ITree, double, double> AmendHeightPrediction { get; set; }
    }
}
