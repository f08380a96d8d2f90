using System.Collections.Generic;

namespace SOLTAZO.CommonModels.Stocking
{
    /// <summary>
    /// Stage defaults to CycleStage.Start, so leaving it out evaluates the trees at the start of
    /// the growth cycle. Enforce changes the stand because trees over the limit are adjusted or
    /// removed, so take any measurement needed from the unthinned stand first. Maximum is the
    /// relative density ceiling that the stocking tables relate to. This MinDBH is a double and is
    /// separate from the short MinDBH on ISnagModel.
    /// </summary>
    public interface IStockingLimit
    {
        /// <summary>
        /// Gets the minimum dbh value.
        /// </summary>
        /// <value>The minimum dbh.</value>
        double MinDBH { get; }

        /// <summary>
        /// Gets the relative density maximum for the stand that the stocking tables relate to.
        /// </summary>
        /// <value>The stocking maximum.</value>
        double Maximum { get; }

        /// <summary>
        /// Gets or sets the a-line.
        /// </summary>
        /// <value>The a-line.</value>
        double ALine { get; set; }

        /// <summary>
        /// Gets or sets the b-line.
        /// </summary>
        /// <value>The b-line.</value>
        double BLine { get; set; }

        /// <summary>
        /// Gets or sets the c-line.
        /// </summary>
        /// <value>The c-line.</value>
        double CLine { get; set; }

        /// <summary>
        /// Gets the relative density for the specified trees.
        /// </summary>
        /// <param name="trees">The list of trees.</param>
        /// <param name="stage">The growth cycle relative to the trees.</param>
        /// <returns>The relative density value.</returns>
        double GetRelativeDensity(IEnumerable<ITree> trees, CycleStage stage = CycleStage.Start);

        /// <summary>
        /// Gets the stocking ratio for the specified trees.
        /// </summary>
        /// <param name="trees">The list of trees.</param>
        /// <param name="stage">The growth cycle relative to the trees.</param>
        /// <returns>The stocking ratio value.</returns>
        double GetStockingRatio(IEnumerable<ITree> trees, CycleStage stage = CycleStage.Start);

        /// <summary>
        /// Gets the stocking for the specified trees.
        /// </summary>
        /// <param name="trees">The list of trees.</param>
        /// <param name="stage">The growth cycle relative to the trees.</param>
        /// <returns>The stocking value.</returns>
        double GetStocking(IEnumerable<ITree> trees, CycleStage stage = CycleStage.Start);

        /// <summary>
        /// Enforces the limits on the trees in the specified <see cref="IStand"/>. Trees are adjusted or removed if the limits are exceeded 
        /// by the <c>DecreaseToLimit</c> method.
        /// </summary>
        /// <param name="stand">The stand.</param>
        void Enforce(IStand stand);
    }
}
