namespace SOLTAZO.CommonModels.Stocking
{
    /// <summary>
    /// Joins the reference size, BaseQMD, with the stocking line and limit members.
    /// </summary>
    public interface IStandDensityIndex : IStockingLine, IStockingLimit
    {
        /// <summary>
        /// Gets the base quadradic mean diameter. This value is also referred to as the reference size.
        /// </summary>
        /// <value>The base QMD.</value>
        double BaseQMD { get; }
    }
}
