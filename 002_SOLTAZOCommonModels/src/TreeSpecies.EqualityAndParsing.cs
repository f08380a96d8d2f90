using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.CommonModels
{
    public partial class TreeSpecies : IComparable<TreeSpecies>, IEqualityComparer<TreeSpecies>, IEquatable<TreeSpecies>
    {
        public static bool operator ==(TreeSpecies x, TreeSpecies y)
        {
            // The casts to object force reference comparison and avoid calling this operator
            // again. Two nulls, or the same instance, are equal here.
            if ((object)x == (object)y) { return true; } // handles null == null
            if ((object)x == null || (object)y == null) { return false; }
            // Equality depends only on fiaID, so two instances with different keys but the same
            // FIA ID are equal.
            return x.fiaID == y.fiaID;
        }

        public static bool operator !=(TreeSpecies x, TreeSpecies y)
        {
            return !(x == y);
        }

        public static bool operator ==(TreeSpecies x, Genera genera)
        {
            return (object)x != null && x.Genus == genera;
        }

        public static bool operator !=(TreeSpecies x, Genera genera)
        {
            // A null species is always unequal to any genus.
            return (object)x == null || x.Genus != genera;
        }

        public static bool operator ==(TreeSpecies x, PlantCodes code)
        {
            return (object)x != null && x.Code == code;
        }

        public static bool operator !=(TreeSpecies x, PlantCodes code)
        {
            return (object)x == null || x.Code != code;
        }

        public static bool operator ==(TreeSpecies x, short FIA_ID)
        {
            return (object)x != null && x.fiaID == FIA_ID;
        }

        public static bool operator !=(TreeSpecies x, short FIA_ID)
        {
            return !(x == FIA_ID);
        }

        public override bool Equals(object o)
        {
            // A non-TreeSpecies argument becomes null, which never equals this non-null instance.
            TreeSpecies that = o as TreeSpecies;
            return (this == that);
        }

        public bool Equals(TreeSpecies other)
        {
            return this == other;
        }

        public bool Equals(TreeSpecies x, TreeSpecies y)
        {
            return x == y;
        }

        public bool Equals(string variantKey)
        {
            // This compares the key, ignoring case, not fiaID, so it can disagree with the other
            // Equals overloads.
            return this.key.Equals(variantKey, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // The hash is fiaID so that it agrees with ==. Equal species always hash alike.
            return this.fiaID;
        }

        public int GetHashCode(TreeSpecies species)
        {
            return species.fiaID;
        }

        public int CompareTo(TreeSpecies other)
        {
            // Both shorts are widened to int before subtracting, so the difference cannot
            // overflow. For example, 202 - 122 gives 80, which is positive.
            return this.fiaID - other.fiaID;
        }

        /// <summary>
        /// Used to address individual species parameter arrays and debugging purposes.
        /// </summary>
        public override string ToString()
        {
            return $"{key}[{GetPlantCodeName(Code)}]";
        }

        /// <summary>
        /// Used to parse species code identifers from input files.  This handles
        /// both three letter alphanumeric self-defined plant codes and species FIA Identifiers
        /// </summary>
        /// <param name="plantCode"></param>
        /// <returns></returns>
        public static PlantCodes ParsePlantCode(string plantCode)
        {
            if (string.IsNullOrWhiteSpace(plantCode)){
                throw new ArgumentNullException("Species plant code could not be parsed.");
            }

            // Catch and check the plant code beginning with a '2'.  If so, throw an informative error.
            if (plantCode.StartsWith("2T"))
            {
                throw new ModelException(
                    "In SOLTAZO, the first character '2' in species code '{0}' must be replaced with the character '_'. Do this for all plant codes beginning with the value '2'.",
                    plantCode);
            }
            try
            {
                // Unlike TryParsePlantCode, this parse is case-sensitive. Numeric strings are
                // converted to the underlying value, which is how FIA IDs get through.
                return (PlantCodes)Enum.Parse(typeof(PlantCodes), plantCode);
            }
            catch(Exception e)
            {
                throw new ModelException("Species '{0}' is not recognized as a valid SOLTAZO plant code or FIA numeric ID.", e, plantCode);
            }
        }

        /// <summary>
        /// Allows for check of reserved codes at runtime.
        /// </summary>
        /// <param name="speciesCode"></param>
        /// <returns></returns>
        internal static bool IsReservedCode(string speciesCode)
        {
            // Numbers are rejected first because Enum.TryParse accepts numeric strings and would
            // otherwise report any number as a reserved code.
            if (double.TryParse(speciesCode, out var _))
                throw new ArgumentException("Species keys and group names cannot be numbers.");

            // TryParsePlantCode throws on blank input or a leading "2T" instead of returning
            // false, so those exceptions reach the caller.
            if (TryParsePlantCode(speciesCode, out var _))
                return true;

            if (TryParseGeneraCode(speciesCode, out var _))
                return true;

            return false;
        }

        /// <summary>
        /// Used to parse species code identifers from input files.  This handles
        /// both three letter alphanumeric self-defined plant codes and species FIA Identifiers
        /// </summary>
        /// <param name="plantCode"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static bool TryParsePlantCode(string plantCode, out PlantCodes code)
        {
            // Catch and check the plant code beginning with a '2'.  If so, throw an informative error.
            if (string.IsNullOrWhiteSpace(plantCode))
            {
                throw new ArgumentNullException("Species plant code could not be parsed.");
            }
            if (plantCode.StartsWith("2T"))
            {
                throw new ModelException(
                    "In SOLTAZO, the first character '2' in species code '{0}' must be replaced with the character '_'. Do this for all plant codes beginning with the value '2'.",
                    plantCode);
            }

            // Note: The TryParse call below ignores case.
            return Enum.TryParse(plantCode, true, out code);
        }

        /// <summary>
        /// Used to parse genera code identifers in group file.
        /// </summary>
        /// <param name="genusCode"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static bool TryParseGeneraCode(string genusCode, out Genera code)
        {
            if (string.IsNullOrWhiteSpace(genusCode))
            {
                throw new ArgumentNullException("Genus code could not be parsed.");
            }

            return Enum.TryParse(genusCode, true, out code);
        }

        internal static TreeSpeciesList GetAll()
        {
            var species = new List<TreeSpecies>();
            foreach (var plantCode in ((IEnumerable)Enum.GetValues(typeof(PlantCodes))).Cast<PlantCodes>())
            {
                // The zero-valued member is skipped.
                if (plantCode != default(PlantCodes))
                {
                    // Keys are numbered by list position, so the skipped default leaves no gap.
                    // The first species added gets key S0.
                    species.Add(new TreeSpecies($"S{species.Count}", plantCode));
                }
            }

            return new TreeSpeciesList(species);
        }
    }
}
