/*
 * Holds the named species rank sets, looked up by Name regardless of letter case. Update either
 * refills an existing set of that name or adds a new one, building each set from the manager's
 * current species list.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.Management.Command;
using System;
using System.Collections.ObjectModel;

namespace SOLTAZO.Management.SpeciesControl
{
   public class SpeciesRankSets : KeyedCollection<string, SpeciesRankSet>
   {
      private readonly SpeciesManager speciesLookup = null;

      internal SpeciesRankSets(SpeciesManager speciesLookup)
         : base(StringComparer.OrdinalIgnoreCase)
      {
         this.speciesLookup = speciesLookup;
      }

      internal void Update(CmdLine ranksCmd)
      {
         ranksCmd.ThrowIfArgsCountNot(0);
         ranksCmd.ThrowIfNoChildCmds();

         foreach (CmdLine rnkSetCmd in ranksCmd.ChildCmds)
         {
            if (Contains(rnkSetCmd.Key))
            {
               Dispatch.Message("Updating species rank set: '{0}'", rnkSetCmd.Key);
               // The existing set object is kept and only its values are replaced, so anything
               // already holding this set sees the new ranks.
               SpeciesRankSet rankSet = this[rnkSetCmd.Key];
               rankSet.SpeciesValues.Clear();
               // The new set starts every species at 0 before the listed ranks are applied, so
               // species left out of the command lose their earlier rank rather than keeping it.
               SpeciesRankSet pendingRankSet = new SpeciesRankSet(rnkSetCmd, speciesLookup.SpeciesList);
               // Add the rank to the species values
               foreach (var spcRnk in pendingRankSet.SpeciesValues)
               {
                  rankSet.SpeciesValues.Add(spcRnk.Key, spcRnk.Value);
               }
            }
            else
            {
               Dispatch.Message("Adding new species rank set: '{0}'", rnkSetCmd.Key);
               this.Add(new SpeciesRankSet(rnkSetCmd, speciesLookup.SpeciesList));
            }
         }
      }

      protected override string GetKeyForItem(SpeciesRankSet item)
      {
         return item.Name;
      }
   }
}
