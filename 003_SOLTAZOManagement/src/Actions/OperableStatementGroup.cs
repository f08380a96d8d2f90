/*
 * Builds a stand operability test from a command. The arguments give the allowed cycles. A HISTORY
 * child gives the history entries required. The remaining children become OperableStatement
 * objects through InitializeStatement. IsOperable checks the cycle, then history, then every
 * statement, and returns false at the first failure, so a stand must pass all of them. Periods and
 * HistoryConditions stay null when not given, which turns those checks off.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SOLTAZO.Management.Command;

namespace SOLTAZO.Management.Actions
{
  internal sealed class OperableStatementGroup : StatementGroup<OperableStatementGroup.CommandKeys, OperableStatement>
  {
    public const string CMD_HISTORY = "HISTORY";

    /// <summary>
    /// Matched case-insensitively; a name "None" means the stand must have no history.
    /// </summary>
    public HashSet<string> HistoryConditions;
    public byte[] Periods { get; private set; }

    public OperableStatementGroup(CmdLine cmd, Activity parent)
        : base(cmd, parent)
    {
    }

    protected override void Initialize(params string[] omitCmds)
    {
      if (Cmd.HasArguments)
      {
        Periods = Cmd.CastArgumentsToInt<byte>();
      }

      if (Cmd.HasChildCmds)
      {
        foreach (CmdLine c in Cmd.ChildCmds)
        {
          if (c.KeyEquals(OperableStatementGroup.CMD_HISTORY))
          {
            c.ThrowIfNoArgs();
            
            string[] names = c.CastArguments<string>(0);
            HistoryConditions = new HashSet<string>(names.Distinct(StringComparer.OrdinalIgnoreCase), StringComparer.OrdinalIgnoreCase);
          }
        }
      }

      // HISTORY is handled above and passed to the base in omitCmds.
      base.Initialize(CMD_HISTORY);
    }

    protected override OperableStatement InitializeStatement(CommandKeys key, CmdLine cmd, UnitSystems userUnits)
    {
      // Cycle, Year and Age ignore units and species; the others receive the user's unit system
      // and the model's species list. An unknown key yields null.
      SOLTAZO.CommonModels.TreeSpeciesList ls = Prescription.Manager.Simulation.Model.Species;

      switch (key)
      {
        case CommandKeys.Cycle:
          return new OperableCycle(cmd);
        case CommandKeys.Year:
          return new OperableYear(cmd);
        case CommandKeys.Age:
          return new OperableAge(cmd);
        case CommandKeys.Trees:
          return new OperableTrees(cmd, userUnits, ls);
        case CommandKeys.BA:
          return new OperableBA(cmd, userUnits, ls);
        case CommandKeys.RD:
          return new OperableRD(cmd, userUnits, ls);
        case CommandKeys.GTV:
          return new OperableGTV(cmd, userUnits, ls);
        case CommandKeys.GMV:
          return new OperableGMV(cmd, userUnits, ls);
        case CommandKeys.QMD:
          return new OperableQMD(cmd, userUnits, ls);
        case CommandKeys.LHT:
          return new OperableLHT(cmd, userUnits, ls);
        case CommandKeys.ATV:
          return new OperableATV(cmd, userUnits, ls);
        default:
          return null;
      }
    }

    public bool IsOperable(SOLTAZO.CommonModels.IStand s)
    {
      // The cycle is compared as a byte, matching how Periods was parsed.
      if (Periods != null && !Periods.Contains((byte)(int)s.Cycle))
      {
        return false;
      }

      if (HistoryConditions != null && HistoryConditions.Count > 0)
      {
        // "None" takes precedence: any other names listed with it are ignored, and the stand must
        // have an empty history. Otherwise every listed name must appear in the stand's history.
        if (HistoryConditions.Contains("None"))
        {
          if (s.History.Count > 0)
          {
            return false;
          }
        }
        else
        {
          foreach (string h in HistoryConditions)
          {
            if (!s.History.Contains(h))
            {
              return false;
            }
          }
        }
      }

      // With no statements, passing the period and history checks is enough.
      if (Statements == null || Statements.Count == 0)
      {
        return true;
      }

      foreach (OperableStatement c in Statements)
      {
        if (!c.IsOperable(s))
        {
          return false;
        }
      }
      return true;
    }

    public enum CommandKeys : int { Cycle, Year, Age, Trees, BA, RD, GTV, GMV, QMD, LHT, ATV }
  }
}
