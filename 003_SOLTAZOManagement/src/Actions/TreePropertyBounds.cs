/*
 * Tree-level bounds that test whether one of a tree's values meets a user-given condition.
 * TreePropertyBound fixes the allowed comparison operators and requires an InBounds(ITree) test.
 * Each sealed subclass supplies its command key, the factor that converts its imperial unit to
 * metric, and the tree value it passes to the base InBounds check.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.Management.Command;

namespace SOLTAZO.Management.Actions
{
    internal abstract class TreePropertyBound : VariableBound
    {
        /// <summary>
        /// Equality, the four ordered comparisons and Between are accepted; ValidOperators exposes
        /// this set to VariableBound.
        /// </summary>
        private const OperatorArgs validOperators = OperatorArgs.EqualTo |
                                                    OperatorArgs.GreaterThan |
                                                    OperatorArgs.LessThan |
                                                    OperatorArgs.GreaterOrEqualTo |
                                                    OperatorArgs.LessOrEqualTo |
                                                    OperatorArgs.Between;

        public TreePropertyBound(string variableName, UnitSystems userUnits) : base(variableName, userUnits, false, false)
        {
        }

        protected override OperatorArgs ValidOperators { get { return validOperators; } }

        public abstract bool InBounds(ITree t);
    }

    internal sealed class DBHBound : TreePropertyBound
    {
        internal static string CmdKey_DBH = TreePropertyKeys.DBH.ToString();
        public DBHBound(UnitSystems userUnits) : base(CmdKey_DBH, userUnits)
        {
        }

        protected override double MetricConversionFactor { get { return UnitConversions.inch_To_cm; } }

        public override bool InBounds(ITree t)
        {
            // The tree's DBH is compared against the bound held by VariableBound.
            return base.InBounds(t.DBH);
        }
    }

    internal sealed class HTBound : TreePropertyBound
    {
        internal static string CmdKey_HT = TreePropertyKeys.HT.ToString();

        public HTBound(UnitSystems userUnits) : base(CmdKey_HT, userUnits)
        {
        }

        protected override double MetricConversionFactor { get { return UnitConversions.ft_To_m; } }

        public override bool InBounds(ITree t)
        {
            return base.InBounds(t.Height);
        }
    }

    internal sealed class BALBound : TreePropertyBound
    {
        internal static string CmdKey_BAL = TreePropertyKeys.BAL.ToString();
        public BALBound(UnitSystems userUnits) : base(CmdKey_BAL, userUnits)
        {
        }

        /// <summary>
        /// Uses the square-feet-per-acre to square-metres-per-hectare factor.
        /// </summary>
        protected override double MetricConversionFactor { get { return UnitConversions.ft2ac_To_m2ha; } }

        public override bool InBounds(ITree t)
        {
            return base.InBounds(t.BAL);
        }
    }

    internal sealed class FormBound : TreePropertyBound
    {
        /// <summary>
        /// Keyed by TreePropertyKeys.Grade and compared against the tree's Grade value.
        /// </summary>
        internal static string CmdKey_Form = TreePropertyKeys.Grade.ToString();

        public FormBound(UnitSystems userUnits) : base(CmdKey_Form, userUnits)
        {
        }

        /// <summary>
        /// A factor of 1 leaves values unchanged whatever the user's unit system.
        /// </summary>
        protected override double MetricConversionFactor { get { return 1; } }

        public override bool InBounds(ITree t)
        {
            return base.InBounds(t.Grade);
        }
    }
}
