using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Group names are matched case-insensitively; the lookup dictionary is only built once the
    /// collection holds more than five groups.
    /// </summary>
    public class TreeSpeciesGroups : System.Collections.ObjectModel.KeyedCollection<string, TreeSpeciesGroup>
    {
        private readonly TreeSpeciesList SpeciesList;

        /// <summary>
        /// Initializes a new instance of the class for a list of species.
        /// </summary>
        /// <param name="species">The species list for which to instantiate a new instance.</param>
        internal TreeSpeciesGroups(TreeSpeciesList species) :
            base(StringComparer.OrdinalIgnoreCase, 5)
        {
            SpeciesList = species;
        }

        public void Update(string groupName, params string[] speciesOrGroups)
        {
            // The cast selects the IList overload; without it the call would resolve back to this
            // method and recurse without end.
            Update(groupName, (IList<string>)speciesOrGroups);
        }

        public void Update(string groupName, IList<string> speciesOrGroups)
        {
            if (string.IsNullOrWhiteSpace(groupName))
            {
                throw new ArgumentException("Species group name must not be null or blank.");
            }

            if (speciesOrGroups == null || speciesOrGroups.Count == 0)
            {
                throw new ArgumentException("Expected at least one species code or group name for group declaration: " + groupName);
            }
            TreeSpeciesGroup group = null;
            if (Contains(groupName))
            {
                group = this[groupName];
                // Redeclaring a group replaces its members rather than extending them, so a group
                // that lists itself contributes nothing.
                group.Species.Clear();
            }
            else
            {
                group = new TreeSpeciesGroup(groupName);
                // The group is added before its members are resolved, so a ModelException below
                // leaves it in the collection with only the members resolved so far.
                Add(group);
            }

            // Each entry is tried as an exact species code, then as a declared group, then as a
            // genus code. A group must be declared before another group names it.
            foreach (string codeOrGroup in speciesOrGroups)
            {
                // Use of an exact species plant code
                if (SpeciesList.Contains(codeOrGroup))
                {
                    if (!group.Species.Contains(SpeciesList[codeOrGroup]))
                    {
                        group.Species.Add(SpeciesList[codeOrGroup]);
                    }
                }
                // Use of a species group name
                else if (Contains(codeOrGroup))
                {
                    // Except skips species already in the group, keeping members unique.
                    group.Species.AddRange(this[codeOrGroup].Species.Except(group.Species));
                }
                // Use of a generic species code: will add all variants of the species to the group
                else
                {
                    Genera gc;
                    // Is genus code recognized as a genus?
                    if (TreeSpecies.TryParseGeneraCode(codeOrGroup, out gc))
                    {
                        foreach (var spcs in SpeciesList.Where(s => s == gc))
                        {
                            if (!group.Species.Contains(spcs))
                            {
                                group.Species.Add(spcs);
                            }
                        }
                    }
                    else
                    {
                        throw new ModelException("Species '{0}' not recognized. If '{0}' is a user-defined species group, the " +
                            "group has not been declared yet.", codeOrGroup);
                    }
                }
            }
        }


        /// <summary>
        /// Adds a species group to the collection.
        /// </summary>
        /// <param name="index">The position at which to insert the group.</param>
        /// <param name="item">The species group to add.</param>
        /// <exception cref="ArgumentException">The group name is the name of a species in the list, or a reserved code.</exception>
        protected override void InsertItem(int index, TreeSpeciesGroup item)
        {
            // Rejecting species names here means a group name never shadows an exact species code
            // in Update.
            if (SpeciesList.Contains(item.Name))
            {
                throw new ArgumentException("Species group name '" + item.Name + "' has the same name as a variant species.");
            }
            if (TreeSpecies.IsReservedCode(item.Name))
            {
                throw new ArgumentException("Species group name '" + item.Name + "' is a reserved SOLTAZO species code or group name.");
            }

            base.InsertItem(index, item);
        }

        protected override string GetKeyForItem(TreeSpeciesGroup item)
        {
            return item.Name;
        }

    }
}
