/*
 * Limits trees by their Risk value, and uses the Risk key's name as the variable name.
 */
namespace SOLTAZO.Management.Actions
{
    using CommonModels;
    using IO.Reports;

    internal sealed class RiskBound : TreePropertyBound
    {
        internal static string CmdKey_Risk = TreePropertyKeys.Risk.ToString();

        public RiskBound(UnitSystems userUnits) : base(CmdKey_Risk, userUnits)
        {
        }

        /// <summary>
        /// A factor of 1.0 leaves risk limits unchanged even when the user's units are USA.
        /// </summary>
        protected override double MetricConversionFactor => 1.0;

        public override bool InBounds(ITree t) => InBounds(t.Risk);
    } // end 'RiskBound' class
} // end SOLTAZO.Management.Actions
