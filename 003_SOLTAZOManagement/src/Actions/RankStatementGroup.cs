/*
 * Parses a RULES block into RankStatement entries and scores a tree by the first entry whose
 * bounds contain it, with an optional weight that PriorityRule multiplies into the tree's
 * priority.
 */
using SOLTAZO.Management.Command;
using SOLTAZO.CommonModels;

namespace SOLTAZO.Management.Actions
{
	internal sealed class RankStatementGroup : StatementGroup<RankStatementGroup.CommandKeys, RankStatement>
	{
		public RankStatementGroup(CmdLine cmd, Activity parent)
			: base(cmd, parent)
		{
		}

		public double Weight { get; private set; }

		protected override void Initialize(params string[] omitCmds)
		{
			if (!Cmd.HasChildCmds)
			{
				throw new CmdException("Expected one or more 'Rank' command lines under 'Cut.Priority.Ranks' statement.", Cmd);
			}

			// With no argument on the RULES line, Weight is 1, so rule values enter the priority
			// sum unscaled.
			Weight = (Cmd.HasArguments) ?
				Cmd.ValidateArgument(0, ArgType.Number, true).Value : (Weight = 1f);

			Cmd.ThrowIfArgsCountGT(1);

			base.Initialize(omitCmds);
		}

		protected override RankStatement InitializeStatement(CommandKeys key, CmdLine cmd, UnitSystems userUnits)
		{
			switch (key)
			{
				case CommandKeys.Rank:
					{
						return new RankStatement(cmd, userUnits, Prescription.Manager.SpeciesManager.SpeciesList);
					}
				default:
					return null;
			}
		}

		public double GetRank(ITree t)
		{
			// First match wins, so statement order sets precedence; a tree that matches no
			// statement ranks 0.
			foreach (RankStatement rule in Statements)
			{
				if (rule.InBounds(t))
				{
					return rule.Value;
				}
			}
			return 0.0;
		}

		public enum CommandKeys
		{
			Rank
		}
	}
}
