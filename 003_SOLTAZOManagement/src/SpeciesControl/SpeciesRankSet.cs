using SOLTAZO.CommonModels;
using SOLTAZO.Management.Command;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.Management.SpeciesControl
{
   /// <summary>
   /// Represents a collection of <see cref="TreeSpecies"/> where each species has an associated
   /// rank (i.e., numerical weight) used for shade and wind protection  tree planting profitability calculations.
   /// </summary>
   /// <remarks>
   /// Most FVS/SOLTAZO variants have a rank selection set that has the same number of species as the species list 
   /// selected for the configuration this class can only virtually represent.  However, if the user has modified 
   /// the species list using alternatives (e.g., FVS keyword ADDSPP, or DELETE) this may result in a change in 
   /// number or order of the tree records in the species list.
   /// Thus, to uniquely identify a <see cref="TreeSpecies"/> record, within some collection of species ranks, 
   /// we expose an indexer that accepts a <see cref="TreeSpecies"/> object.  This collection therefore represents 
   /// a set of indexer that is used to identify species-specific ranks.
   /// Why do it this way?  The simpler approach would be to have a fixed size array or list of rank values where 
   /// the index of a rank corresponded to a specific index in the species list.  However, this is too error prone.
   /// </remarks>
   public class SpeciesRankSet
   {
      internal SpeciesRankSet(CmdLine rankCmd, TreeSpeciesList species)
      {
         Name = rankCmd.Key; // e.g., TOTAL, THIN, HARVEST, etc.
         // Every species starts at rank 0, so the indexer returns 0 for a listed species with no
         // rank line. It throws KeyNotFoundException only for a species outside the list. A
         // duplicate species in the list would make Add throw.
         SpeciesValues = new Dictionary<TreeSpecies, double>();
         foreach (var spc in species)
         { SpeciesValues.Add(spc, 0.0); }
         Initialize(rankCmd, species);
      }

      public double this[TreeSpecies species] => SpeciesValues[species];

      public string Name { get; set; }

      internal Dictionary<TreeSpecies, double> SpeciesValues { get; set; }

      private void Initialize(CmdLine rankCmd, TreeSpeciesList species)
      {
         rankCmd.ThrowIfNoChildCmds();
         foreach (CmdLine cmd in rankCmd.ChildCmds)
         {
            // A rank accepts an integer or a decimal as its first argument.
            double value = cmd.ValidateArgument(0, ArgType.Int | ArgType.Double, false).Value;
            // A key may name a species, genus or group, so one line can set several species.
            IList<TreeSpecies> spcSet = species.FindAll(cmd.Key).ToList();
            if (spcSet.Count == 0)
            {
               throw new CmdException("Failed to assign rank for species: '{0}'. This species, genus, or group is not recognized.", cmd, cmd.Key);
            }
            foreach (TreeSpecies spc in spcSet)
            {
               // Later lines overwrite earlier ones. For example, a genus set to 2 and then one of
               // its species set to 5 leaves that species at 5.
               SpeciesValues[spc] = value;
            }
         }
      }

      public bool Contains(TreeSpecies species)
      {
         return SpeciesValues.ContainsKey(species);
      }
   }
}
