using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Manages a keyed collection of tree species.
    /// </summary>
    public sealed class TreeSpeciesList : IEnumerable<TreeSpecies>
    {
        /// <summary>
        /// Species keyed by case-insensitive species key. The list keeps input order, and each
        /// species' ListIndex is its position in that list.
        /// </summary>
        private readonly Dictionary<string, TreeSpecies> Dic;
        private readonly List<TreeSpecies> List;

        /// <summary>
        /// Initializes a new instance of the class using a sequence of species.
        /// </summary>
        /// <param name="species">A sequence of species from which to initialize an instance of the class.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="species"/> is null.</exception>
        public TreeSpeciesList(IEnumerable<TreeSpecies> species)
        {
            // The sequence is enumerated three times (two Count calls and the loop), so it must
            // yield the same species each time.
            Dic = new Dictionary<string, TreeSpecies>(species.Count(), StringComparer.OrdinalIgnoreCase);
            List = new List<TreeSpecies>(species.Count());
            // Groups receives this list before any species has been added to it.
            Groups = new TreeSpeciesGroups(this);

            var i = 0;
            foreach (var sp in species)
            {
                // Add the species to the dictionary with its key.
                if (Dic.Values.FirstOrDefault(s => s.Code == sp.Code) != null)
                {
                    throw new ModelException("A species having a plant code of '{0}' has already been added to this species list.", sp.Code);
                }
                try
                {
                    // Dictionary.Add throws ArgumentException for a key already present, ignoring
                    // case. ArgumentNullException derives from ArgumentException, so a null key
                    // also lands in the catch below.
                    Dic.Add(sp.Key, sp);
                }
                catch (ArgumentException e)
                {
                    throw new ModelException("A species having a key of '{0}' has already been added to this species list.", e, sp.Key);
                }
                catch (Exception)
                {
                    throw;
                }
                // The list and dictionary stay the same size, so Count is valid for both views.
                List.Add(sp);
                // The species object itself is updated, so a species placed in a second list keeps
                // the index from the most recent list.
                sp.ListIndex = i++;
            }
        }

        /// <summary>
        /// Gets a species from the list using the specified species key.
        /// </summary>
        /// <param name="key">A <see cref="System.String"/> representing a species key.</param>
        /// <returns>
        /// The species in the list having the specified key.
        /// </returns>
        /// <exception cref="KeyNotFoundException">There is no species with the specified key.</exception>
        public TreeSpecies this[string key]
        {
            get
            {
                try
                {
                    // Any lookup failure, including a null key, is reported as
                    // KeyNotFoundException.
                    return Dic[key];
                }
                catch (Exception)
                {
                    throw new KeyNotFoundException(string.Format("Failed to locate species key '{0}' in species list.", key));
                }
            }
        }

        /// <summary>
        /// Gets a species from the list at the specified index.
        /// </summary>
        /// <param name="index">The location in the list from which to retrun a species.</param>
        /// <returns>The species at the supplied index.</returns>
        public TreeSpecies this[int index]
        {
            get
            {
                try
                {
                    // Valid indexes run from 0 to Count - 1. Anything else is reported as
                    // ArgumentOutOfRangeException.
                    return List[index];
                }
                catch (Exception)
                {
                    throw new ArgumentOutOfRangeException(string.Format("Failed to locate species at index '{0}' in species list. This index is out of range.", index));
                }
            }
        }

        /// <summary>
        /// Gets a species from the list using the 3-alpha FIA plant code.
        /// </summary>
        /// <param name="code">A <see cref="PlantCodes"/> representing the FIA 3-alpha plant code.</param>
        /// <returns>
        /// The species in the list having the specified FIA 3-alpha plant code.
        /// </returns>
        /// <remarks>
        /// This method throws an exception if the list is empty, or if  <paramref name="code"/> 
        /// is not a code of <see cref="PlantCodes"/>.
        /// </remarks>
        public TreeSpecies this[PlantCodes code]
        {
            get
            {
                // Linear scan that relies on TreeSpecies' equality with a PlantCodes value. The
                // first match in dictionary order is returned.
                foreach (var species in Dic.Values)
                {
                    if (species == code)
                    {
                        return species;
                    }
                }
                throw new KeyNotFoundException(string.Format("Species '{0}' is not supported by this Variant model.\r\nConsider removing this " +
                    "tree record from the tree list, or changing the species to a similar surrogate species that is supported by the Variant model.", code));
            }
        }

        /// <summary>
        /// Gets the number of species in the list.
        /// </summary>
        /// <value>An <see langword="int"/> representing the number of species in the list.</value>
        public int Count
        {
            get
            {
                return Dic.Count;
            }
        }

        public TreeSpeciesGroups Groups { get; private set; }

        /// <summary>
        /// Determines if a key is contained within the list.
        /// </summary>
        /// <param name="key">A <see cref="string"/> representing the species key.</param>
        /// <returns>
        /// <see langword="true"/> if the specified key is contained by the list, or <see langword="false"/>
        /// if it is not.
        /// </returns>
        public bool Contains(string key)
        {
            return Dic.ContainsKey(key);
        }

        /// <summary>
        /// Determines if a key is contained within the list.
        /// </summary>
        /// <param name="key">A <see cref="string"/> representing the species key.</param>
        /// <param name="checkAllCodes"><see langword="true"/> to enable searches for species using the plant code, <see langword="false"/> to restrict search to species keys.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified key is contained by the list, or <see langword="false"/>
        /// if it is not.
        /// </returns>
        public bool Contains(string key, bool checkAllCodes)
        {
            // An exact key match (ignoring case) wins. The plant-code scan runs only when
            // checkAllCodes is set.
            if (Dic.ContainsKey(key))
            {
                return true;
            }

            if (!checkAllCodes)
            {
                return false;
            }           

            var code = TreeSpecies.ParsePlantCode(key);
            foreach (var sp in Dic.Values)
            {
                if (sp == code)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines if a FIA 3-alpha code is contained within the list.
        /// </summary>
        /// <param name="code">A <see cref="PlantCodes"/> representing the plant code.</param>
        /// <returns>
        /// <see langword="true"/> if the specified FIA 3-alpha plant code is contained by the list, or <see langword="false"/>
        /// if it is not.
        /// </returns>
        /// <remarks>This method returns <see langword="false"/> if <paramref name="code"/> is not a valid plant code.</remarks>
        public bool Contains(PlantCodes code)
        {
            foreach (var sp in Dic.Values)
            {
                if (sp == code)
                {
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Determines if a species matching a supplied predicate is contained in the species list.
        /// </summary>
        /// <param name="predicate">
        /// A predicate to use for searching the species list. 
        /// Predicate methods take a <see cref="TreeSpecies">TreeSpecies</see> as a parameter, and return bool indicating a match.
        /// </param>
        /// <returns>True if a matching species can be located.</returns>
        public bool Contains(Func<TreeSpecies, bool> predicate)
        {
            // Scans in input order and stops at the first match. An empty list gives false.
            return List.FirstOrDefault(predicate) != null;
        }

        /// <summary>
        /// Find a species by its key, or optionally by its plant code.
        /// </summary>
        /// <param name="key">The species key or plant code.</param>
        /// <param name="checkAllCodes"><see langword="true"/> to also search by plant code.</param>
        /// <returns>The matching species, or <see langword="null"/> if none is found.</returns>
        public TreeSpecies Find(string key, bool checkAllCodes)
        {
            // Returns null instead of throwing, both for an unknown key and for text that is not a
            // plant code.
            if (Dic.ContainsKey(key))
            {
                return Dic[key];
            }

            if (!checkAllCodes)
            {
                return null;
            }

            PlantCodes code;
            if (TreeSpecies.TryParsePlantCode(key, out code))
            {
                foreach (var sp in Dic.Values)
                {
                    if (sp == code)
                    {
                        return sp;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Tries an exact key first, then a plant code, then a group name. A key or code yields at
        /// most one species. No match yields an empty sequence. Nothing runs until the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<TreeSpecies> FindAll(string keyOrGroup)
        {
            if (Dic.ContainsKey(keyOrGroup))
            {
                yield return Dic[keyOrGroup];
            }
            else
            {
                PlantCodes code;
                if (TreeSpecies.TryParsePlantCode(keyOrGroup, out code))
                {
                    foreach (var sp in List)
                    {
                        if (sp == code)
                        {
                            yield return sp;
                            // Only the first species carrying the code is yielded.
                            break;
                        }
                    }
                }
                else if(Groups.Contains(keyOrGroup))
                {
                    foreach(var sp in Groups[keyOrGroup].Species)
                        yield return sp;
                }
            }
        }

        /// <summary>
        /// Resolves each entry in turn and throws at the first one that matches nothing. The result
        /// keeps first-seen order with no repeats. Example: key "A" then group "G" holding A and B
        /// gives [A, B].
        /// </summary>
        public List<TreeSpecies> FindAll(IEnumerable<string> keysOrGroups)
        {
            var list = new List<TreeSpecies>();

            foreach (var skorg in keysOrGroups)
            {
                var spc = FindAll(skorg).ToArray();
                if (spc.Length == 0)
                {
                    throw new ModelException("Species or group '{0}' is not defined.", skorg);
                }

                // Except also removes repeats within spc itself.
                list.AddRange(spc.Except(list));
            }

            return list;
        }

        /// <summary>
        /// Finds a surrogate species for a plant code, from most specific to least specific.
        /// </summary>
        /// <param name="code">The plant code for which to find a surrogate.</param>
        /// <returns>
        /// A species surrogate suitable for the supplied plant code, or <see langword="null"/> if no 
        /// surrogate was identified.
        /// </returns>
        public TreeSpecies FindSurrogateGroup(PlantCodes code)
        {
            // Temporary species used only to derive genus and classification flags from the code.
            // It is never added to the list.
            var unk = new TreeSpecies("Unknown", code);

            // attempt to find an exact match
            foreach (var sp in Dic.Values.Where(x => x.IsGenusGroup))
            {
                // A genus group is preferred over any single species of the same genus.
                if (sp.Genus == unk.Genus)
                    return sp;
            }

            // attempt to find another species in the same group
            foreach (var spcs in Dic.Values)
            {
                // Falls back to any species of the same genus with the same IsNonCommHW flag.
                // Dictionary order decides which one is returned.
                if (spcs.Genus == unk.Genus && spcs.IsNonCommHW == unk.IsNonCommHW)
                    return spcs;
            }

            // attempt to find generic species
            if (unk.IsGymnosperm && Contains(PlantCodes.OtherSoftwood))
                return this[PlantCodes.OtherSoftwood];
            // The generic hardwood is used only for non-commercial hardwoods. Others fall through
            // to the catch-all tree code.
            if (unk.IsNonCommHW && Contains(PlantCodes.OtherHardwood))
                return this[PlantCodes.OtherHardwood];

            // found nothing
            if (Contains(PlantCodes._TREE))
                return this[PlantCodes._TREE];

            // Null when neither the genus matches nor any generic or catch-all species is in the
            // list.
            return null;
        }

        /// <summary>
        /// Does nothing if the species already has parameters. Otherwise the first surrogate, in
        /// Surrogates order, that has parameters gives its entry to this species. Throws if none
        /// does, including when Surrogates is null.
        /// </summary>
        public void AssignSurrogateParameters<TreeSpeciesType>(TreeSpeciesType species, TreeSpeciesCoefficients parameters) where TreeSpeciesType : TreeSpecies
        {
            if (parameters.ContainsKey(species))
                return;

            foreach (var sp in this.GetSurrogates<TreeSpeciesType>(species))
                if (parameters.ContainsKey(sp))
                {
                    parameters.Add(species, parameters[sp]);
                    break;
                }

            if (!parameters.ContainsKey(species))
            {
                throw new VariantException("Failed to assign surrogate parameters for species '{0}'.", species);
            }
        }

        public TreeSpeciesType GetSurrogate<TreeSpeciesType>(TreeSpeciesType species,
            Func<TreeSpeciesType, bool> predicate) where TreeSpeciesType : TreeSpecies
        {
            // First surrogate, in Surrogates order, that is in this list and satisfies the
            // predicate. Null when none does.
            return GetSurrogates<TreeSpeciesType>(species).FirstOrDefault(x => predicate.Invoke(x));
        }


        /// <summary>
        /// Surrogates missing from this list are skipped. The cast throws if a stored species is
        /// not a TreeSpeciesType.
        /// </summary>
        public IEnumerable<TreeSpeciesType> GetSurrogates<TreeSpeciesType>(TreeSpeciesType species) where TreeSpeciesType : TreeSpecies
        {
            if (species.Surrogates == null)
                yield break;

            foreach (var x in species.Surrogates)
                if (Contains(x))
                    yield return (TreeSpeciesType)this[x];
        }

        #region IEnumerable<Species> Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="IEnumerator{T}">IEnumerator{TreeSpecies}</see>
        /// object that can be used to iterate through the collection.
        /// </returns>
        /// <remarks>
        /// <see cref="TreeSpeciesList"/> implements <see cref="IEnumerable{T}">IEnumerable{TreeSpecies}</see> 
        /// and so must support enumeration. 
        /// This interface requires that one method, GetEnumerator, be implemented.
        /// </remarks>
        public IEnumerator<TreeSpecies> GetEnumerator()
        {
            // Follows dictionary order, which is not specified. Use this[int] for input order.
            foreach (var sp in Dic)
            {
                yield return sp.Value;
            }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

    }
}
