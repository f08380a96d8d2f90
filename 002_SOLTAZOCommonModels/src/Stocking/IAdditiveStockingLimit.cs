namespace SOLTAZO.CommonModels.Stocking
{
    /// <summary>
    /// Adds per-tree factors to the stand-level methods of IStockingLimit. Results are fractions,
    /// not percentages, so the 40-100% crown closure of full stocking maps to 0.4 through 1.0.
    /// </summary>
    public interface IAdditiveStocking : IStockingLimit
    {
        /// <summary>
        /// Gets the relative density for the specified <see cref="ITree"/>. The FVS relative diensity equation is derived from the QMD/TPH sloped limited equations.
        /// FVS resource: https://www.fs.usda.gov/treesearch/pubs/25858
        /// </summary>
        /// <param name="tree">The tree.</param>
        /// <returns>The relative density expressed as a fraction.</returns>
        double GetRelativeDensityFactor(ITree tree);

        /// <summary>
        /// Gets the stocking ratio for the specified <see cref="ITree"/>.
        /// </summary>
        /// <param name="tree">The tree.</param>
        /// <returns>The stocking ratio expressed as a fraction.</returns>
        double GetStockingFactor(ITree tree);

        /// <summary>
        /// Gets the stocking class of the specified <see cref="ITree"/>, which is under one of the standard five stocking classes. 
        /// Full stocking ranges from 40-100% crown close. 
        /// Adapted for SOR from USFS-PSW-RP-202 Photo Series Plots for Use in Stand Exams.
        /// </summary>
        /// <param name="tree">The tree.</param>
        /// <returns>The stocking ratio.</returns>
        double GetStockingRatio(ITree tree);
    }
}
