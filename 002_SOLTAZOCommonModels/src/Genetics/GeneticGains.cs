/*
 * Holds genetic gain multipliers keyed by species code and tree origin, and applies them to the
 * diameter and height increments of a stand's trees and seedlings. Every Add overload forwards to
 * the six-argument Add. That Add checks each factor, expands a species code or group name into its
 * member species, and stores one entry per species, replacing any earlier entry for the same key.
 * Find looks up a tree by its exact species and origin, then falls back to the entry stored under
 * the unknown origin. ScaleIncrements walks trees, then seedlings, and multiplies each increment
 * that is not NaN by the matching factor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SOLTAZO.CommonModels.Genetics
{
    public sealed class GeneticGains
    {
        /// <summary>
        /// Species list used to turn the name passed to Add into one or more species codes.
        /// </summary>
        private readonly TreeSpeciesList Species;
        /// <summary>
        /// One entry per species code and origin pair; Add replaces an existing key, so the last
        /// call for a key wins, and Clear empties it.
        /// </summary>
        public Dictionary<SpeciesOrigin, TreeMultipliers> Multipliers { get; private set; }
        public GeneticGains(TreeSpeciesList species)
        {
            Species = species;
            Multipliers = new Dictionary<SpeciesOrigin, TreeMultipliers>();
        }
        /// <summary>
        /// Stores the entry under the unknown origin, which Find uses as the fallback for trees of
        /// any origin, and reuses the two size factors as the increment factors.
        /// </summary>
        [Commandable("Adds genetic gain multipliers for a species.")]
        public void Add([Description("Species code or species group name")] string species,
                                                     [Description("Factor to scale tree DBH by when loading/preparing trees during import; ")] double dbhMultiplier,
                                                     [Description("Factor to scale tree height by when loading/preparing trees during import.")] double heightMultiplier)
        {
            Add(TreeOriginCodes.Unknown, species, dbhMultiplier, heightMultiplier, dbhMultiplier, heightMultiplier);
        }

        /// <summary>
        /// Like the three-argument form but with separate increment factors, still stored under the
        /// unknown origin.
        /// </summary>
        [Commandable("Adds genetic gain multipliers for a species.")]
        public void Add([Description("Species code or species group name")] string species,
                                                [Description("Factor to scale tree DBH by when loading/preparing trees during import; ")] double dbhMultiplier,
                                                [Description("Factor to scale tree height by when loading/preparing trees during import.")] double heightMultiplier,
                                                [Description("Factor to scale tree DBH incrment by when loading/preparing trees during import.")] double dbhIncrementMultiplier,
                                                [Description("Factor to scale tree height increment by when loading/preparing trees during import.")] double heightIncrementMultiplier)
        {
            Add(TreeOriginCodes.Unknown, species, dbhMultiplier, heightMultiplier, dbhIncrementMultiplier, heightIncrementMultiplier);
        }
        /// <summary>
        /// Ties the entry to one origin and reuses the size factors as increment factors; e.g. 1.1
        /// and 1.05 are stored as DBH 1.1, height 1.05, DBH increment 1.1, height increment 1.05.
        /// </summary>
        [Commandable("Adds genetic gain multipliers for a species.")]
        public void Add([Description("Tree Origin (PLant, Seed Coppice)")] TreeOriginCodes origin,
                        [Description("Species code or species group name")] string species,
                        [Description("Factor to scale tree DBH by when loading/preparing trees during import; ")] double dbhMultiplier,
                        [Description("Factor to scale tree height by when loading/preparing trees during import.")] double heightMultiplier)
        {
            Add(origin, species, dbhMultiplier, heightMultiplier, dbhMultiplier, heightMultiplier);
        }
        [Commandable("Adds genetic gain multipliers for a species.")]
        public void Add([Description("Tree regeneration origin.")] TreeOriginCodes origin, 
                        [Description("Species code or species group name.")] string species,
                                                [Description("Factor to scale tree DBH by when loading/preparing trees during import; ")] double dbhMultiplier,
                                                [Description("Factor to scale tree height by when loading/preparing trees during import.")] double heightMultiplier,
                                                [Description("Factor to scale tree DBH incrment by when loading/preparing trees during import.")] double dbhIncrementMultiplier,
                                                [Description("Factor to scale tree height increment by when loading/preparing trees during import.")] double heightIncrementMultiplier)
        {
            // Each factor must lie strictly between 0.01 and 100, so 0.01 and 100 themselves are
            // rejected; all four are checked before anything is written, so a bad factor leaves
            // Multipliers unchanged.
            if (dbhMultiplier <= 0.01 || dbhMultiplier >= 100)
            {
                throw new ModelException("Genetic Gain Add(): {0}' DBH multiplier must be b/w 0.01 and 100.", species, dbhMultiplier);
            }
            if (heightMultiplier <= 0.01 || heightMultiplier >= 100)
            {
                throw new ModelException("Genetic Gain Add(): {0}' height multiplier must be b/w 0.01 and 100.", species, heightMultiplier);
            }
            if (dbhIncrementMultiplier <= 0.01 || dbhIncrementMultiplier >= 100)
            {
                throw new ModelException("Genetic Gain Add(): {0}' DBH increment multiplier must be b/w 0.01 and 100.", species, dbhIncrementMultiplier);
            }
            if (heightIncrementMultiplier <= 0.01 || heightIncrementMultiplier >= 100)
            {
                throw new ModelException("Genetic Gain Add(): {0}' height increment multiplier must be b/w 0.01 and 100.", species, heightIncrementMultiplier);
            }
            // find the species OR group
            var sp = Species.FindAll(species).ToList();
            // A name that matches no species stops the call without storing anything.
            if (sp.Count == 0)
            {
                throw new ModelException("Genetic Gain Add(): failed to find species or species group '{0}'.", species);
            }
            // A group name yields several species, and each gets its own entry with the same four
            // factors.
            foreach (var s in sp)
            {
                var key = new SpeciesOrigin { Species = s.Code, Origin = origin };
                var m = new TreeMultipliers { DBH = dbhMultiplier, Height = heightMultiplier, DBHIncrement = dbhIncrementMultiplier, HeightIncrement = heightIncrementMultiplier };
                // Removing first lets a repeated call overwrite the earlier factors instead of
                // throwing on the duplicate key.
                if (Multipliers.ContainsKey(key))
                {
                    Multipliers.Remove(key);
                }
                Multipliers.Add(key, m);
            }
        }
        /// <summary>
        /// Finds the specified tree's genetic gain multipliers, or returns <c>null</c> if no multipliers
        /// apply to this specific tree.
        /// </summary>
        /// <param name="tree">The tree.</param>
        internal TreeMultipliers Find(ITree tree)
        {
            // An exact match on species code and the tree's own origin is tried first.
            var key = new SpeciesOrigin(tree.Species.Code, tree.Origin);
            if (Multipliers.ContainsKey(key))
            {
                return Multipliers[key];
            }
            // Falls back to the same species under the default unknown origin; e.g. a planted tree
            // whose species was only added without an origin gets that entry.
            key = new SpeciesOrigin(tree.Species.Code);
            if (Multipliers.ContainsKey(key))
            {
                return Multipliers[key];
            }
            // Neither key is present, so the caller leaves this tree unscaled.
            return null;
        }

        // The problem with DBH and Height multipliers, are that they change the treatment response,
        // by significantly reducing the number of records fed into the response calculations.
        // These provide a comparably less dramatic(?) method of handling genetic gain,
        // but will probably need to be used in combination with other models, e.g.
        // matrix, individual-tree mortality, individual-tree growth, etc.
        internal void ScaleIncrements(IStand stand)
        {
            // With no entries nothing can match, so the stand is not walked at all.
            if (Multipliers.Count == 0)
            {
                return;
            }

            // do trees then seedlings
            ScaleIncrements(stand.GetTrees());
            ScaleIncrements(stand.GetSeedlings());
        }

        private void ScaleIncrements(IEnumerable<ITree> treesToScale)
        {
            foreach (var tr in treesToScale)
            {
                var mults = Find(tr);

                // Only the two increment factors are applied here, and increments that are NaN are
                // left untouched; e.g. a DBH increment of 0.5 with a factor of 1.2 becomes 0.6.
                if (mults != null)
                {
                    // dbh increment
                    if (!double.IsNaN(tr.DBHIncrement))
                    {
                        tr.DBHIncrement = tr.DBHIncrement * mults.DBHIncrement;
                    }
                    if (!double.IsNaN(tr.HeightIncrement))
                    {
                        tr.HeightIncrement = tr.HeightIncrement * mults.HeightIncrement;
                    }
                }
            }
        }

        [Commandable("Resets multipliers")]
        public void Clear()
        {
            // Removes every entry, so later ScaleIncrements calls return at once until Add is
            // called again.
            Multipliers.Clear();
        }
    }
    /// <summary>
    /// Dictionary key pairing species code and origin; as a struct with no custom equality, two
    /// keys match when both fields are equal. The origin defaults to unknown, which is the key Find
    /// falls back to.
    /// </summary>
    public struct SpeciesOrigin
    {
        public PlantCodes Species;
        public TreeOriginCodes Origin;
        public SpeciesOrigin(PlantCodes species,  TreeOriginCodes origin = TreeOriginCodes.Unknown)
        {
            Species = species;
            Origin = origin;
        }
    }
    /// <summary>
    /// The four factors stored for one key; ScaleIncrements reads only DBHIncrement and
    /// HeightIncrement.
    /// </summary>
    public class TreeMultipliers
    {
        public double DBH;
        public double Height;
        public double DBHIncrement;
        public double HeightIncrement;
    }
}
