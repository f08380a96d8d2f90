/*
 * A bounded statement for one 'Rank' line under RULES: it accepts only the assignment operator and
 * uses a conversion factor of 1, so its value is taken as written.
 */
using SOLTAZO.Management.Command;
using SOLTAZO.CommonModels;

namespace SOLTAZO.Management.Actions
{
	internal sealed class RankStatement : BoundedStatement
	{
		#region Constructors

		public RankStatement(CmdLine c, UnitSystems units, TreeSpeciesList species)
			: base(c, units, species, false, false, true)
		{
		}

		#endregion

		#region Properties

		protected override OperatorArgs ValidOperators
		{
			get { return OperatorArgs.Assignment; }
		}

		// Unitless, no conversion needed at this time.
		protected override double MetricConversionFactor
		{
			get { return 1.0; }
		}

		#endregion
	}
}
