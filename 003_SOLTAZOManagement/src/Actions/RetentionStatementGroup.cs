/*
 * Turns the children of a retention command into RetentionStatement objects by key and applies
 * them to a shared list of tree partitions. RetainTrees calls SatisfyTarget on each statement in
 * order, so later statements see the ToRetain amounts set by earlier ones.
 */
using System.Collections.Generic;

using SOLTAZO.Management.Command;

namespace SOLTAZO.Management.Actions
{
  internal sealed class RetentionStatementGroup : StatementGroup<RetentionStatementGroup.CommandKeys, RetentionStatement>
  {
    public RetentionStatementGroup(CmdLine cmd, Activity parent)
        : base(cmd, parent) { }

    /// <summary>
    /// True when the command produced no retention statements.
    /// </summary>
    internal bool HasNone => Statements == null || Statements.Count == 0;

    protected override RetentionStatement InitializeStatement(CommandKeys key, CmdLine cmd, UnitSystems userUnits)
    {
      // Every key passes the user's units and the model's species list; an unknown key yields
      // null.
      SOLTAZO.CommonModels.TreeSpeciesList ls = Prescription.Manager.Simulation.Model.Species;

      switch (key)
      {
        case CommandKeys.BA:
          return new RetentionBA(cmd, userUnits, ls);
        case CommandKeys.Trees:
          return new RetentionTrees(cmd, userUnits, ls);
        case CommandKeys.CCF:
          return new RetentionCCF(cmd, userUnits, ls);
        case CommandKeys.GTV:
          return new RetentionGTV(cmd, userUnits, ls);
        case CommandKeys.GMV:
          return new RetentionGMV(cmd, userUnits, ls);
        case CommandKeys.RD:
          return new RetentionRD(cmd, userUnits, ls);
        case CommandKeys.STK:
          return new RetentionSTK(cmd, userUnits, ls);
        case CommandKeys.J:
          return new RetentionJ(cmd, userUnits, ls);
        default:
          return null;
      }
    }

    internal void RetainTrees(IList<TreePartition> trees)
    {
      foreach (RetentionStatement s in Statements)
      {
        s.SatisfyTarget(trees);
      }
    }

    public enum CommandKeys : int { Trees, BA, CCF, GTV, GMV, STK, RD, J }
  }
}
