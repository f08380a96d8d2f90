using System.Collections.Generic;

namespace SOLTAZO.CommonModels.Snags
{
    /// <summary>
    /// Models snag dynamics through fall rates, decay class steps within 0-5, and an amended
    /// dead-tree list. MinDBH and MaxAge are shorts, so they cap at 32767, and MaxAge is in years.
    /// Impute picks imputing attributes over calculating them, and Compress turns tree-record
    /// compression on or off.
    /// </summary>
    public interface ISnagModel
    {
        /// <summary>
        /// Gets or sets the minimum DBH requirement.
        /// </summary>
        /// <value>The minimum DBH.</value>
        short MinDBH { get; set; }

        /// <summary>
        /// Gets or sets the maximum age.
        /// </summary>
        /// <value>The maximum age in years.</value>
        short MaxAge { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance of <see cref="ISnagModel"/> will
        /// compress tree records.
        /// </summary>
        /// <value><c>true</c> if compress; otherwise, <c>false</c>.</value>
        bool Compress { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance of <see cref="ISnagModel"/> will impute
        /// tree attributes.
        /// </summary>
        /// <value><c>true</c> to impute attributes; otherwise, <c>false</c> to calculate the attributes.</value>
        bool Impute { get; set; }

        /// <summary>
        /// Predicts the fall rate of the specifed <see cref="ITree"/>.
        /// </summary>
        /// <param name="tree">The dead tree.</param>
        /// <returns>Fall rate.</returns>
        double PredictFallRate(ITree tree);

        /// <summary>
        /// Predicts the next decay class.
        /// </summary>
        /// <param name="tree">The dead tree.</param>
        /// <returns>Next decay class (0-5).</returns>
        byte PredictNextDecayClass(ITree tree);

        /// <summary>
        /// Predicts the inventory of dead trees with the specified <see cref="IStand"/>.
        /// </summary>
        /// <param name="stand">The <see cref="IStand"/>.</param>
        /// <returns>Amended list of dead trees.</returns>
        List<ITree> PredictInventory(IStand stand);
    }
}
