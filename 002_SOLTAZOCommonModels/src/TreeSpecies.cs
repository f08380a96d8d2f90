/*
 * Holds one tree species' traits, checked at construction. The constructor validates the variant
 * key, upper-cases it, and stores the plant code, deriving the FIA ID from the code's numeric
 * value. It then assigns defaults and calls Initialize, so anything Initialize assigns replaces
 * those defaults. ListIndex links the species to a single tree list, and the stump height and top
 * diameter setters enforce their ranges.
 */
using System;
using System.Collections.Generic;

namespace SOLTAZO.CommonModels
{
    public partial class TreeSpecies : IComparable<TreeSpecies>, IEqualityComparer<TreeSpecies>, IEquatable<TreeSpecies>
    {
        /// <summary>
        /// Always upper-case and at least two letters or digits long, as ensured by
        /// ThrowIfInvalidKey and the constructor.
        /// </summary>
        internal readonly string key;
        private readonly short fiaID;
        private int listIndex;

        private float stumpHeight;
        private float topDiameter;

        public TreeSpecies(string key, PlantCodes plantCode)
        {
            ThrowIfInvalidKey(key);

            this.key = key.ToUpper();
            this.Code = plantCode;
            // The FIA ID is the PlantCodes enum value cast to short, so it always agrees with
            // Code.
            this.fiaID = (short)plantCode;

            // set defaults
            this.ShadeTolerance = float.NaN;

            // wood's specific gravity is a required species trait.
            this.Wood_SG_Dry = float.NaN;

            // Defaults go through the property setters, so the same range checks apply to them as
            // to later assignments.
            this.StumpHeight = 0.3F;
            this.TopDiameter = 8.0F;

            this.MaxDBH = 1200F;
            this.MaxDBHIncrement = 5.0F;
            this.MaxHeight = 120F;
            this.MaxHeightIncrement = 4.0F;

            // A value of -1 means the species is not yet in a list, and the ListIndex setter
            // relies on this.
            this.listIndex = -1;
            this.Surrogates = new List<PlantCodes>();

            Initialize();
        }

        public int ListIndex
        {
            get => listIndex;
            internal set
            {
                // The index can be set only once: setting 3 and then 5 throws. Setting -1 leaves
                // the species unassigned, so a later set still succeeds.
                if (this.listIndex != -1)
                {
                    throw new ModelException("A TreeSpecies object cannot be added to more than one tree list.");
                }
                this.listIndex = value;
            }
        }

        public string Key => key;

        private static void ThrowIfInvalidKey(string value)
        {
            // Null or whitespace is checked first, so "" reports the empty-key message rather than
            // the length message.
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ModelException("Variant species key cannot be null or empty.");
            }
            if(value.Length < 2)
            {
                throw new ModelException("Variant species key '{0}' must be >= 2 letter characters.", value);
            }
            // A key like "6BB" passes, but "D-F" throws when it reaches '-'.
            foreach (char c in value)
            {
                // some keys are non-alpha, e.g., 6BB, so digits are allowed but non-alphanumeric characters cannot
                // appear anywhere.
                if(char.IsLetterOrDigit(c) == false)
                {
                    throw new ModelException("Variant species key '{0}' must only contain letter characters.", value);
                }
            }
            // The reserved-code check runs only after the format checks pass.
            if(TreeSpecies.IsReservedCode(value))
            {
                throw new ModelException("Variant species key '{0}' cannot be a reserved species or group code.", value);
            }
        }

        public PlantCodes Code { get; private set; }

        public List<PlantCodes> Surrogates { get; private set; }

        public short FIA_ID => fiaID;

        public Genera Genus { get; private set; }

        public bool IsGymnosperm { get; private set; }

        public bool IsNonCommHW { get; private set; }

        public bool IsGenusGroup { get; private set; }

        public bool IsUnknown { get; private set; }

        public bool? CanStumpSprout { get; protected set; }

        public float StumpHeight
        {
            get => stumpHeight;

            set
            {
                // Both bounds are inclusive, so 0 and 1 are accepted. NaN also passes, because
                // both comparisons are false for it.
                if (value > 1.0F || value < 0.0F)
                {
                    throw new ModelException("Species '{0}' stump height must be between 0 and 1 meters.", this.Code);
                }

                stumpHeight = value;
            }
        }

        public float TopDiameter
        {
            get => topDiameter;
            set
            {
                // Zero is accepted, and NaN passes here as well.
                if (value < 0.0F)
                {
                    throw new ModelException("Species '{0}' top diameter (cm) must be zero or larger.", this.Code);
                }
                topDiameter = value;
            }
        }

        /// <summary>
        /// These bounds start from the constructor defaults (for example, 1200 for MaxDBH) and can
        /// be changed only within the class or subclasses.
        /// </summary>
        public float MaxDBH { get; protected set; }
        public float MaxHeight { get; protected set; }
        public float MaxDBHIncrement { get; protected set; }
        public float MaxHeightIncrement { get; protected set; }
        public float ShadeTolerance { get; protected set; }
        public float DroughtTolerance { get; protected set; }
        public float WaterLogTolerance { get; protected set; }
        public float Wood_SG_Dry { get; protected set; }
        public float Wood_SG_Green { get; protected set; }
        public float Bark_SG_Green { get; protected set; }
        public float Wood_MC { get; protected set; }
        public float Bark_MC { get; protected set; }
    }
}
