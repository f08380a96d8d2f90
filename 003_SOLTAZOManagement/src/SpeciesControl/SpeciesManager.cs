/*
 * Applies a parsed SPECIES command block to a shared species list. Update visits each child
 * command in order and dispatches it by key to the group, rank, stump-height or top-diameter
 * handler. Those handlers write values straight onto the TreeSpecies objects held in SpeciesList.
 * UserUnits is set only by a Units child, and the stump and top handlers read it to convert USA
 * input, so Units must come first. Rank sets are held in a SpeciesRankSets built with this
 * manager, so they resolve species against the same list.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.Management.Command;
using System;

namespace SOLTAZO.Management.SpeciesControl
{
   public class SpeciesManager
   {
      private enum SpeciesCmdKeys
      {
         Groups,
         Ranks,
         Stump,
         Top,
         Units
      }

      internal SpeciesManager(TreeSpeciesList speciesList)
      {
         SpeciesList = speciesList;
         UserUnits = UnitSystems.METRIC;
         Ranks = new SpeciesRankSets(this);
      }

      /// <summary>
      /// The SOLTAZO/FVS species list.
      /// </summary>
      public TreeSpeciesList SpeciesList { get; private set; }

      /// <summary>
      /// The species rank sets, for models that use rank logic, such as SOLTAZO tree planting.
      /// </summary>
      public SpeciesRankSets Ranks { get; private set; }

      /// <summary>
      /// The expected input/command units for SPECIES GROUP/STUMP/TOP/RANK subcommands.
      /// </summary>
      public UnitSystems UserUnits { get; private set; }

      internal void Update(CmdLine speciesCmd)
      {
         speciesCmd.ThrowIfArgsCountNot(0);
         speciesCmd.ThrowIfNoChildCmds();

         foreach (var cmd in speciesCmd.ChildCmds)
         {
            SpeciesCmdKeys key = cmd.ParseKey<SpeciesCmdKeys>();
            switch (key)
            {
               case SpeciesCmdKeys.Units:
                  // The reference comparison with the first child allows Units only in first
                  // position, so a second Units entry also throws even if another Units came
                  // first.
                  if (speciesCmd.ChildCmds[0] != cmd)
                  { throw new CmdException("The '{0}' command, when used, must be stated before all other commands under 'SPECIES'.", cmd, SpeciesCmdKeys.Units); }
                  // Any argument text other than USA, in any letter case, selects METRIC.
                  UserUnits = cmd.ValidateArgument(0, ArgType.Variable, false).Text.Equals("USA", StringComparison.OrdinalIgnoreCase) ? UnitSystems.USA : UnitSystems.METRIC;
                  break;
               case SpeciesCmdKeys.Groups:
                  UpdateSpeciesGroups(cmd);
                  break;
               case SpeciesCmdKeys.Ranks:
                  Ranks.Update(cmd);
                  break;
               case SpeciesCmdKeys.Stump:
                  UpdateStumpHeight(cmd);
                  break;
               case SpeciesCmdKeys.Top:
                  UpdateTopDiameter(cmd);
                  break;
               default:
                  throw new SOLTAZOException("Unknown Species command '{0}'.", key);
            }
         }
      }

      /// <summary>
      /// Each child's key names the group and its arguments name the member species or groups.
      /// Groups are applied one at a time, so when a later group fails, earlier ones stay updated;
      /// the failure is rethrown with the offending command and the original exception attached.
      /// </summary>
      internal void UpdateSpeciesGroups(CmdLine groupCmd)
      {
         groupCmd.ThrowIfArgsCountNot(0);
         groupCmd.ThrowIfNoChildCmds();
         foreach (CmdLine cmd in groupCmd.ChildCmds)
         {
            string key = cmd.Key;
            string[] variables = cmd.CastArguments<string>();
            if (variables.Length == 0)
            {
               throw new CmdException("Expected at least one species or group variable name following group declaration '{0}'", cmd, cmd.Key);
            }
            try
            {
               SpeciesList.Groups.Update(key, variables);
            }
            catch (Exception inner)
            {
               throw new CmdException("Failed to update species group '{0}'.", cmd, inner, cmd.Key);
            }
         }
      }

      /// <summary>
      /// The optional argument is applied first to every species, and then each child overrides it
      /// for the species its key matches. For example, under USA units, "Top 10" with a child "DF
      /// 12" gives every species 25.4 and gives DF-matched species 30.48. Values set before a throw
      /// are not undone.
      /// </summary>
      private void UpdateTopDiameter(CmdLine cmd)
      {
         if (!cmd.HasChildCmds && !cmd.HasArguments)
         {
            throw new CmdException("Expected a global top diameter value and [or] sub commands following command 'Top'.", cmd);
         }

         if (cmd.HasArguments)
         {
            cmd.ThrowIfArgsCountGT(1);
            float value = (float)cmd.ValidateArgument(0, ArgType.Number).Value;
            if (UserUnits == UnitSystems.USA)
            {
               // This converts inches to centimetres, so 10 becomes 25.4.
               value *= 2.54F;
            }
            foreach (TreeSpecies spc in SpeciesList)
            {
               spc.TopDiameter = value;
            }
         }
         if (cmd.HasChildCmds)
         {
            foreach (CmdLine child in cmd.ChildCmds)
            {
               child.ThrowIfArgsCountNot(1);
               float value = (float)child.ValidateArgument(0, ArgType.Number, false).Value;
               if (UserUnits == UnitSystems.USA)
               {
                  value *= 2.54F;
               }
               int count = 0;
               // FindAll may match one species or every member of a group, so a single child can
               // set many species.
               foreach (TreeSpecies spc in SpeciesList.FindAll(child.Key))
               {
                  spc.TopDiameter = value;
                  count++;
               }
               // if no species was updated using the key, throw an exception:
               if (count == 0)
               {
                  throw new CmdException("Failed to assign top diameter for species: '{0}'. This species (or species group) has not been declared.", child, child.Key);
               }
            }
         }
      }

      /// <summary>
      /// This uses the same order as UpdateTopDiameter: the global value first, then per-key
      /// overrides, and a key that matches no species throws.
      /// </summary>
      private void UpdateStumpHeight(CmdLine cmd)
      {
         if (!cmd.HasChildCmds && !cmd.HasArguments)
         {
            throw new CmdException("Expected a global stump height value and [or] sub commands following command 'Stump'.", cmd);
         }

         if (cmd.HasArguments)
         {
            cmd.ThrowIfArgsCountGT(1);
            float value = (float)cmd.ValidateArgument(0, ArgType.Number).Value;
            if (UserUnits == UnitSystems.USA)
            {
               // Under USA units each input is scaled by this factor, so 10 becomes about 3.05.
               value *= 0.30487806F;
            }
            foreach (TreeSpecies spc in SpeciesList)
            {
               spc.StumpHeight = value;
            }
         }
         if (cmd.HasChildCmds)
         {
            foreach (CmdLine child in cmd.ChildCmds)
            {
               child.ThrowIfArgsCountNot(1);
               float value = (float)child.ValidateArgument(0, ArgType.Number, false).Value;
               if (UserUnits == UnitSystems.USA)
               {
                  value *= 0.30487806F;
               }
               int count = 0;
               foreach (TreeSpecies spc in SpeciesList.FindAll(child.Key))
               {
                  spc.StumpHeight = value;
                  count++;
               }
               // if no species was updated using the key, throw an exception:
               if (count == 0)
               {
                  throw new CmdException("Failed to assign stump height for species: '{0}'. This species (or species group) has not been declared.", child, child.Key);
               }
            }
         }
      }
   }
}
