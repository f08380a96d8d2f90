using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// A stand-level view of an inventory. Areas are in acres, diameters in inches, heights in
    /// feet, and CycleLength in years. The counts and CycleLength are bytes, so each tops out at
    /// 255, and InternalCycle is a ushort. Trees is read-only, and GetTrees returns a slice of it
    /// by start index and count. SpeciesCount leaves out the other-tree code. GetSpeciesComponent
    /// gives each plant code's basal area as a fraction of the stand total, so 30 and 10 square
    /// feet yield 0.75 and 0.25. GetExpansionFactor divides the sampling-area measure by the stand
    /// measure, so 10 over 2 gives 5. GetCopy includes trees unless includeTrees is false, and it
    /// measures the copy at the given cycle, which falls back to zero when HasValidYears is false.
    /// The DefaultValue attribute on MinSamplingArea is only metadata for designers and serializers
    /// and never sets the property's value.
    /// </summary>
    public interface IStand
    {
        /// <summary>
        /// Gets a value indicating whether this instance has either inventoried snags.
        /// </summary>
        /// <value><c>true</c> if this instance has snags; otherwise, <c>false</c>.</value>
        bool HasSnags { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has trees with a value greater than zero.
        /// </summary>
        /// <value><c>true</c> if this instance has trees; otherwise, <c>false</c>.</value>
        bool HasTrees { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has valid years.
        /// </summary>
        bool HasValidYears { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has seedlings.
        /// </summary>
        /// <value><c>true</c> if this instance has seedlings; otherwise, <c>false</c>.</value>
        bool HasSeedlings { get; }

        /// <summary>
        /// Gets the length of the external cycle (Unit: years).
        /// </summary>
        /// <value>The length of the cycle.</value>
        byte CycleLength { get; }

        /// <summary>
        /// Gets the span of years since the initial condition (year zero).
        /// </summary>
        /// <value>The internal cycle which is equal to <c>ExternalCycle / Const.InternalCycleLength</c>.</value>
        ushort InternalCycle { get; }

        /// <summary>
        /// Gets the minimum sampling area allowed for the <see cref="IStand"/> (unit: acres).
        /// </summary>
        /// <value>The sampling area in acres.</value>
        [DefaultValue(Const.MinStandSamplingArea)]
        double MinSamplingArea { get; }

        /// <summary>
        /// Gets the maximum diameter at breast height value observed within the <see cref="IStand"/> (Units: inches).
        /// </summary>
        /// <value>The DBH.</value>
        int MaxDiameter { get; }

        /// <summary>
        /// Gets the maximum tree height observed within the <see cref="IStand"/> (Units: feet).
        /// </summary>
        /// <value>The height.</value>
        int MaxHeight { get; }

        /// <summary>
        /// Gets the number of conifer species within the <see cref="IStand"/>.
        /// </summary>
        /// <value>The number of conifers.</value>
        byte ConiferCount { get; }

        /// <summary>
        /// Gets the number of broadleaf species within the <see cref="IStand"/>.
        /// </summary>
        /// <value>The number of broadleaves.</value>
        byte BroadleafCount { get; }

        /// <summary>
        /// Gets the species richness. Computes the number of species from the basal area fractions and plant codes
        /// while excluding the other tree.
        /// </summary>
        /// <value>The species richness.</value>
        byte SpeciesCount { get; }

        /// <summary>
        /// Gets the total number of plots within the stand. Lazily computes and caches the number of plots on the stand's trees. 
        /// </summary>
        /// <value>The plot count.</value>
        int PlotCount { get; }

        /// <summary>
        /// Gets the plants inventoried within the <see cref="IStand"/>.
        /// </summary>
        /// <value>The plants.</value>
        IEnumerable<PlantCodes> Plants { get; }

        /// <summary>
        /// Gets the trees within this <see cref="IStand"/>.
        /// </summary>
        /// <value>A read-only list of trees.</value>
        IReadOnlyList<ITree> Trees { get; }

        /// <summary>
        /// Checks the trees within the <see cref="IStand"/> against the specified <see cref="IConstraint"/>.
        /// </summary>
        /// <param name="constraints">The <see cref="IConstraint"/>s.</param>
        void CheckConstraints(IEnumerable<IConstraint> constraints);

        /// <summary>
        /// Gets the value of the specified stand measurement.
        /// </summary>
        /// <param name="measure">The <see cref="StandMeasure"/>.</param>
        /// <returns>The amount of the <see cref="StandMeasure"/>.</returns>
        double Measure(StandMeasure measure);

        /// <summary>
        /// Gets the species component, which is all of the plant codes' basal area sum expressed as a fraction of the total sum.
        /// </summary>
        /// <returns>The species component.</returns>
        IDictionary<PlantCodes, double> GetSpeciesComponent();

        /// <summary>
        /// Gets a copy of the stand;
        /// </summary>
        /// <param name="includeTrees">if set to <c>true</c> by default include tree records that were copied. Otherwise only stand measurements are included.</param>
        /// <param name="cycle">The cycle by which the copied instance will be measured, which defaults to zero or the year. If the <see cref="T: HasValidYears"/> is <c>false</c> then the copy will default to zero.</param>
        IStand GetCopy(bool includeTrees = true, ushort cycle = 0);

        /// <summary>
        /// Gets a slice of the trees within the <see cref="IStand"/>.
        /// </summary>
        /// <param name="startIndex">Index of the start.</param>
        /// <param name="count">The count.</param>
        /// <returns>A list of trees.</returns>
        List<ITree> GetTrees(int startIndex, int count);

        /// <summary>
        /// Gets the expansion factor from the specified <see cref="StandMeasure"/>.
        /// Expansion factor = Sampling Area Measure / Stand Measure.
        /// </summary>
        /// <param name="measure">The <see cref="StandMeasure"/>.</param>
        /// <returns>The expansion factor.</returns>
        double GetExpansionFactor(StandMeasure measure);
    }
}
