/*
 * Keeps one multiplicative modifier per species for a concrete calibrator to fill in through
 * Calibrate, and hands it back to models through GetModifierValue. The constructor creates a
 * neutral modifier (1.0, unbounded DBH range) for each species in the supplied list, keyed by
 * species code. A modifier applies only to trees whose DBH lies strictly inside its bounds;
 * otherwise the factor is 1.0.
 */
using System.Collections.ObjectModel;

namespace SOLTAZO.CommonModels.Calibration
{
    public abstract class SpeciesCalibration : ICalibratable
    {
        internal readonly SpeciesModifiers Modifiers;

        public abstract void Calibrate(IStand stand);

        private bool enabled = true;

        public SpeciesCalibration(TreeSpeciesList modelSpecies)
        {
            this.Modifiers = new SpeciesModifiers();
            foreach (TreeSpecies species in modelSpecies)
            {
                this.Modifiers.Add(new SpeciesModifier(species.Code));
            }
            this.MinObservations = 5;
            this.MaxAbsoluteModifier = 0.5;
            this.WeightMode = TreeWeightModes.BA;
        }

        [Commandable("Controls whether calibration is used.")]
        public bool Enabled
        {
            get { return this.enabled; }
            set
            {
                // This tests the old value, so any assignment made while calibration is on resets
                // every modifier to 1.0 with an unbounded range, even when the new value is true.
                if (enabled) RemoveCalibration();
                this.enabled = value;
            }
        }

        [Commandable(@"Minimum tree observations required before a species modifier 
                       for a model will be calibrated. Must be >= 1 [Default = 5].")]
        public int MinObservations { get; set; }

        [Commandable(@"Maximum absolute multiplier permitted.
                       Default = 0.5; in other words,
                       modifiers that alter predictions 
                       by more than +/-50% should be ignored.")]
        public double MaxAbsoluteModifier { get; set; }
        
        [Commandable("Tree weighting option used when calculating the species modifier.")]
        public TreeWeightModes WeightMode { get; set; }
        
        public virtual double GetModifierValue(ITree tree)
        {
            // The KeyedCollection indexer throws KeyNotFoundException when the tree's species was
            // not in the constructor's list.
            var m =  this.Modifiers[tree.Species.Code];
            // The bounds are exclusive. With MinDBH 10 and MaxDBH 20, a DBH of 10 gets 1.0 and a
            // DBH of 15 gets the modifier. After Reset the bounds are double.MinValue and
            // double.MaxValue, so every finite DBH qualifies.
            if (m.MinDBH < tree.DBH && m.MaxDBH > tree.DBH) 
                return m.Modifier;
            return 1.0;
        }

        public void RemoveCalibration()
        {
            foreach (SpeciesModifier modifier in Modifiers)
                modifier.Reset();
        }
    }

    #region SpeciesModifiers, SpeciesModifier

    internal class SpeciesModifiers : KeyedCollection<PlantCodes, SpeciesModifier>
    {
        protected override PlantCodes GetKeyForItem(SpeciesModifier item)
        {
            return item.Species;
        }
    }

    internal class SpeciesModifier
    {
        public SpeciesModifier(PlantCodes species)
        {
            this.Species = species;
            this.Reset();
        }

        public PlantCodes Species { get; private set; }

        public double MinDBH { get; set; }

        public double MaxDBH { get; set; }

        public double Modifier { get; set; }

        internal void Reset()
        {
            this.Modifier = 1.0;
            this.MinDBH = double.MinValue;
            this.MaxDBH = double.MaxValue;
        }
    }
    #endregion
}
