/*
 * Predicts tree heights for an Acadian stand model by giving each species a height function chosen
 * by the stand's zone and then evaluating that function for a tree. The constructor and SetContext
 * fill CurrentSpeciesHeightModels, an array indexed by species ListIndex, through AssignModels.
 * AssignModels clears the array, applies the zone's table (ME, NS or PE, NB, or the region-wide
 * default) and then fills any empty slots from a surrogate species. SetContext must run for a
 * stand before Variant_PredictHeight, because it sets the end-of-cycle basal area and the Loreys
 * height estimate that every function receives. Each function is a static method in one of the
 * nested equation classes: it evaluates a bounded exponential curve in dbh and, when the height
 * estimate is known and dbh is between 5 and 50, blends the curve value with that estimate.
 * Variant_PredictHeight rejects a NaN result and caps the rest at the species maximum height.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Height;

namespace SOLTAZO.AcadianModels.Height
{
    /// <summary>
    /// Sealed height model whose per-stand state is the delegate table plus the three fields below.
    /// SetContext overwrites all of them, so results always reflect the stand that SetContext was
    /// last called with.
    /// </summary>
    internal sealed class HeightModel_CRH2017
        : HeightModel<AcadianStandModel, AcadianStand, AcadianTree>
    {
        #region Model Setup

        #region Properties

        /// <summary>
        /// Delegate table indexed by AcadianSpecies.ListIndex. Each entry takes the tree, the dbh
        /// to use, the basal-area expansion ratio and the Loreys height estimate, and returns a
        /// height. Several slots can hold the same method; for example, both hornbeam species point
        /// at an Ironwood curve. Surrogate filling copies delegate references, so slots share
        /// entries rather than holding separate ones.
        /// </summary>
        private Func<AcadianTree, double, double, double, double>[]
            CurrentSpeciesHeightModels { get; set; }

        #endregion Properties

        #region Fields

        /// <summary>
        /// Zone whose table is currently loaded. SetContext compares the stand's zone with it and
        /// skips the rebuild when consecutive stands share a zone. Construction leaves it at
        /// NotSpecified, which maps to the region-wide table.
        /// </summary>
        private AcadianZones Zone;
        /// <summary>
        /// Stand basal area at cycle end, set in SetContext. Variant_PredictHeight divides it by
        /// the current stand basal area to get baExp when it predicts with cycle growth.
        /// </summary>
        private double BasalAreaAtEnd;
        /// <summary>
        /// Stand-level height passed as the LHT argument to every curve. It is NaN unless a cycle-0
        /// Future stand yields an in-range estimate, and a NaN makes every curve skip its blending
        /// step.
        /// </summary>
        private double LoreysHeight;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Builds the region-wide table plus surrogates right away, so the delegate array is filled
        /// before any SetContext call. If a species has no usable surrogate, construction throws
        /// VariantException from AssignSurrogateModels.
        /// </summary>
        public HeightModel_CRH2017(AcadianStandModel parent) : base(parent)
        {
            // NotSpecified has no case of its own in AssignModels, so it reaches the default
            // branch and loads AssignModels_AcadianRegion.
            this.AssignModels(AcadianZones.NotSpecified);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Prepares per-stand state in a fixed order: base context first, then the end-of-cycle
        /// basal area, then the Loreys height estimate, then the species table if the zone changed.
        /// Variant_PredictHeight reads these fields unchanged, so this call must come first for
        /// each stand whose trees are predicted.
        /// </summary>
        public override void SetContext(AcadianStand stand)
        {
            // Base context is set before the stand-specific values below are computed from the
            // same stand.
            base.SetContext(stand);

            // For a future cycle, the current basal area stands in for the end value, so baExp
            // later becomes BasalArea / BasalArea = 1 (for example 25 / 25). Otherwise the
            // end-stage basal area is calculated; 30 at the end against 25 now gives baExp 1.2.
            if (stand.Cycle.Status == CycleStatus.Future)
                this.BasalAreaAtEnd = stand.BasalArea;
            else
                this.BasalAreaAtEnd = stand.Calc(StandMeasure.BasalArea, CycleStage.End);

            // The estimate is attempted only when Cycle equals 0 and the status is Future. In
            // every other case LoreysHeight is NaN and all curves return their unblended value.
            if (stand.Cycle == 0 && stand.Cycle.Status == CycleStatus.Future)
                this.LoreysHeight = this.EstimateLoreysHeight(stand);
            else
                this.LoreysHeight = double.NaN;

            // Setup species-specific height functions
            if (stand.Zone != this.Zone)
                this.AssignModels(stand.Zone);
        }

        /// <summary>
        /// Rebuilds the delegate table for a zone in four steps: clear it, record the zone, fill
        /// the zone's entries, then fill any remaining null slots from surrogates. Passing
        /// assignSurrogates as false skips the last step, so species missing from the zone table
        /// keep null slots.
        /// </summary>
        private void AssignModels(AcadianZones zone, bool assignSurrogates = true)
        {
            // ClearModels resets Zone to NotSpecified, so it has to run before the assignment on
            // the next line. If the order were reversed, the recorded zone would always read
            // NotSpecified and SetContext would rebuild the table on every call for a zoned stand.
            this.ClearModels();

            // The zone is recorded before filling, so SetContext's later comparison sees the zone
            // this table was built for.
            this.Zone = zone;

            // Assign functions to currently-defined 
            switch (this.Zone)
            {
                // The Maine table mostly uses HeightEquationsME but borrows region-wide curves for
                // six species; see AssignModels_ME.
                case AcadianZones.ME:
                    this.AssignModels_ME();
                    break;

                // PE shares the NS table. That table assigns no curve to BlackAsh, GreenAsh or
                // Ash, so in these zones those species always get their function from surrogates.
                case AcadianZones.NS:
                case AcadianZones.PE:
                    this.AssignModels_NS();
                    break;

                // The NB table mixes HeightEquationsNB methods with region-wide ones.
                case AcadianZones.NB:
                    this.AssignModels_NB();
                    break;

                // NotSpecified and any zone without its own case, including the call from the
                // constructor, get the region-wide table.
                default:
                    this.AssignModels_AcadianRegion();
                    break;
            }

            // Use a surrogate function for tree species not in above list. 
            if (assignSurrogates)
                AssignSurrogateModels();
        }

        /// <summary>
        /// Replaces the table with a fresh array of null entries sized by the stand model's species
        /// count, so no delegate from a previous zone survives. Every ListIndex used later must be
        /// below that count, or the array access throws IndexOutOfRangeException.
        /// </summary>
        private void ClearModels()
        {
            // AssignModels overwrites this with the requested zone right afterwards. Called on its
            // own, ClearModels leaves the table empty and the zone unset.
            this.Zone = AcadianZones.NotSpecified;

            // Clear model array
            this.CurrentSpeciesHeightModels
                = new Func<AcadianTree, double, double, double, double>[
                    this.StandModel.Species.Count];
        }

        /// <summary>
        /// Gives each null slot the delegate of a surrogate species that already has one. The
        /// predicate passed to GetSurrogate reads the live array, so a slot filled earlier in this
        /// loop can act as the surrogate for a later species. When no usable surrogate is found, it
        /// throws VariantException naming the species, which aborts the rebuild part-way.
        /// </summary>
        private void AssignSurrogateModels()
        {
            // Iterates the static AcadianSpecies.List, not the stand model's Species collection
            // that sized the array.
            foreach (AcadianSpecies spp in AcadianSpecies.List)
            {
                // Only null slots are touched; species already set by the zone table keep their
                // own equation.
                if (CurrentSpeciesHeightModels[spp.ListIndex] == null)
                {
                    // The lambda lets GetSurrogate judge candidates by whether their slot
                    // currently holds a function.
                    var surrogate = AcadianSpecies.GetSurrogate(spp,
                        x => this.CurrentSpeciesHeightModels[x.ListIndex]
                            != null);

                    // Re-checks both the returned surrogate and its slot, so a null surrogate or
                    // an empty slot ends in the exception branch instead of copying null into the
                    // table.
                    if (surrogate != null
                        && this.CurrentSpeciesHeightModels[surrogate.ListIndex]
                        != null)
                    {
                        // Copies the reference, so the species and its surrogate now share one
                        // method.
                        this.CurrentSpeciesHeightModels[spp.ListIndex]
                            = this.CurrentSpeciesHeightModels[surrogate.ListIndex];
                    }
                    else
                    {
                        // Format-style message with the species as argument. Because the
                        // constructor runs this path, a species without a surrogate stops the
                        // model from being built at all.
                        throw new VariantException(
                            "Failed to assign Height imputation function for species '{0}'",
                            spp);
                    }
                }
            }
        }

        #endregion

        #endregion Model Setup

        #region Model Assignments

        /// <summary>
        /// Region-wide table, used for NotSpecified and for any zone without its own case. It
        /// assigns 44 slots, all from HeightEquationsAC. Some species share a method: GreenAsh and
        /// Ash share PredictHeight_Ash, and five minor species share PredictHeight_SmallTree.
        /// </summary>
        private void AssignModels_AcadianRegion()
        {
            #region All Species

            this.CurrentSpeciesHeightModels[AcadianSpecies.BalsamFir.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_Fir;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Spruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_Spruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteSpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_WhiteSpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedSpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_RedSpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BlackSpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_BlackSpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.NorwaySpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_NorwaySpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhitePine.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_WhitePine;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedPine.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_RedPine;
            this.CurrentSpeciesHeightModels[AcadianSpecies.JackPine.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_JackPine;
            // Tamarack uses the EasternLarch curve, while the Larch slot below gets the separate
            // Larch curve.
            this.CurrentSpeciesHeightModels[AcadianSpecies.Tamarack.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_EasternLarch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Larch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_Larch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.EasternHemlock.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_EasternHemlock;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteCedar.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_WhiteCedar;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_RedMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.SugarMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_SugarMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.StripedMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_StripedMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.MountainMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_MountainMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.YellowBirch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_YellowBirch;
            // WhiteBirch maps to the PaperBirch curve and GrayBirch maps to GreyBirch.
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteBirch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_PaperBirch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.GrayBirch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_GreyBirch;
            // The Poplar slot gets the generic Poplar curve, while BalsamPoplar gets its own curve
            // below.
            this.CurrentSpeciesHeightModels[AcadianSpecies.Poplar.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_Poplar;
            this.CurrentSpeciesHeightModels[AcadianSpecies.QuakingAspen.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_QuakingAspen;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BigtoothAspen.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_BigAspen;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BalsamPoplar.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_BalsamPoplar;
            this.CurrentSpeciesHeightModels[AcadianSpecies.AmericanBeech.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_AmericanBeech;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_WhiteAsh;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BlackAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_BlackAsh;
            // GreenAsh has no region-wide curve of its own and shares PredictHeight_Ash with the
            // Ash slot.
            this.CurrentSpeciesHeightModels[AcadianSpecies.GreenAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_Ash;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Ash.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_Ash;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Oak.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_Oak;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedOak.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_RedOak;
            // Both hornbeam species use the same Ironwood curve.
            this.CurrentSpeciesHeightModels[AcadianSpecies.AmericanHornbeam.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_Ironwood;
            this.CurrentSpeciesHeightModels[AcadianSpecies.EasternHophornbeam.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_Ironwood;
            this.CurrentSpeciesHeightModels[AcadianSpecies.PinCherry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_PinCherry;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BlackCherry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_BlackCherry;
            // ChokeCherry, Apple, Dogwood, Hawthorn and Unknown all point at
            // PredictHeight_SmallTree.
            this.CurrentSpeciesHeightModels[AcadianSpecies.ChokeCherry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_SmallTree;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Apple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_SmallTree;
            this.CurrentSpeciesHeightModels[AcadianSpecies.MountainAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_MountainAsh;
            // Alder gets the ALNUS curve, whose asymptote is the constant 28 rather than a
            // BGI-dependent value.
            this.CurrentSpeciesHeightModels[AcadianSpecies.Alder.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_ALNUS;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Serviceberry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_Serviceberry;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Dogwood.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_SmallTree;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Hawthorn.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_SmallTree;
            // OtherHardwood uses PredictHeight_OH; the NB table also points this slot at the same
            // region-wide method.
            this.CurrentSpeciesHeightModels[AcadianSpecies.OtherHardwood.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_OH;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Unknown.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_SmallTree;
            #endregion
        }

        /// <summary>
        /// Table for NS and PE. It assigns 41 slots, mostly from HeightEquationsNS, and leaves
        /// BlackAsh, GreenAsh and Ash null, so AssignSurrogateModels must supply those three. If
        /// their surrogates also lack a function, the rebuild throws.
        /// </summary>
        private void AssignModels_NS()
        {
            #region

            this.CurrentSpeciesHeightModels[AcadianSpecies.BalsamFir.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_Fir;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Spruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_Spruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteSpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_WhiteSpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedSpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_RedSpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BlackSpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_BlackSpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.NorwaySpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_NorwaySpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhitePine.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_WhitePine;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedPine.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_RedPine;
            this.CurrentSpeciesHeightModels[AcadianSpecies.JackPine.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_JackPine;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Tamarack.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_EasternLarch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Larch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_Larch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.EasternHemlock.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_EasternHemlock;
            // WhiteCedar is one of three slots here taken from HeightEquationsAC; the others are
            // MountainMaple and BlackCherry.
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteCedar.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_WhiteCedar;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_RedMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.SugarMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_SugarMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.YellowBirch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_YellowBirch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteBirch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_PaperBirch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.GrayBirch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_GreyBirch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Poplar.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_Poplar;
            this.CurrentSpeciesHeightModels[AcadianSpecies.QuakingAspen.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_QuakingAspen;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BigtoothAspen.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_BigAspen;
            // BalsamPoplar shares the NS Poplar curve with the Poplar slot.
            this.CurrentSpeciesHeightModels[AcadianSpecies.BalsamPoplar.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_Poplar;
            this.CurrentSpeciesHeightModels[AcadianSpecies.AmericanBeech.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_AmericanBeech;
            // WhiteAsh is the only ash species assigned in this table; the other ash species fall
            // through to surrogates.
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_WhiteAsh;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Oak.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_Oak;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedOak.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_RedOak;
            this.CurrentSpeciesHeightModels[AcadianSpecies.StripedMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_StripedMaple;
            // MountainMaple uses the region-wide curve in this table.
            this.CurrentSpeciesHeightModels[AcadianSpecies.MountainMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_MountainMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.AmericanHornbeam.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_Ironwood;
            this.CurrentSpeciesHeightModels[AcadianSpecies.EasternHophornbeam.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_Ironwood;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Apple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_SmallTree;
            this.CurrentSpeciesHeightModels[AcadianSpecies.PinCherry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_PinCherry;
            // BlackCherry uses the region-wide curve in this table.
            this.CurrentSpeciesHeightModels[AcadianSpecies.BlackCherry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_BlackCherry;
            this.CurrentSpeciesHeightModels[AcadianSpecies.ChokeCherry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_SmallTree;
            this.CurrentSpeciesHeightModels[AcadianSpecies.MountainAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_MountainAsh;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Alder.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_ALNUS;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Serviceberry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_Serviceberry;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Dogwood.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_SmallTree;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Hawthorn.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_SmallTree;
            this.CurrentSpeciesHeightModels[AcadianSpecies.OtherHardwood.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_OH;
            // Unknown, like Apple, ChokeCherry, Dogwood and Hawthorn, uses the NS small-tree
            // curve.
            this.CurrentSpeciesHeightModels[AcadianSpecies.Unknown.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNS.PredictHeight_SmallTree;

            #endregion
        }

        /// <summary>
        /// Maine table with 44 slots. NorwaySpruce, JackPine, MountainMaple, MountainAsh, Alder and
        /// Serviceberry come from HeightEquationsAC; every other slot comes from HeightEquationsME.
        /// </summary>
        private void AssignModels_ME()
        {
            #region

            this.CurrentSpeciesHeightModels[AcadianSpecies.BalsamFir.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_Fir;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Spruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_Spruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteSpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_WhiteSpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedSpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_RedSpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BlackSpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_BlackSpruce;
            // NorwaySpruce is taken from the region-wide curves.
            this.CurrentSpeciesHeightModels[AcadianSpecies.NorwaySpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_NorwaySpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhitePine.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_WhitePine;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedPine.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_RedPine;
            // JackPine is taken from the region-wide curves.
            this.CurrentSpeciesHeightModels[AcadianSpecies.JackPine.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_JackPine;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Tamarack.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_EasternLarch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Larch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_Larch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.EasternHemlock.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_EasternHemlock;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteCedar.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_WhiteCedar;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_RedMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.SugarMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_SugarMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.StripedMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_StripedMaple;
            // MountainMaple is taken from the region-wide curves.
            this.CurrentSpeciesHeightModels[AcadianSpecies.MountainMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_MountainMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.YellowBirch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_YellowBirch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteBirch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_PaperBirch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.GrayBirch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_GreyBirch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Poplar.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_Poplar;
            this.CurrentSpeciesHeightModels[AcadianSpecies.QuakingAspen.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_QuakingAspen;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BigtoothAspen.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_BigAspen;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BalsamPoplar.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_BalsamPoplar;
            this.CurrentSpeciesHeightModels[AcadianSpecies.AmericanBeech.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_AmericanBeech;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_WhiteAsh;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BlackAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_BlackAsh;
            // GreenAsh shares the ME WhiteAsh curve, while the Ash slot below uses the separate ME
            // Ash curve.
            this.CurrentSpeciesHeightModels[AcadianSpecies.GreenAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_WhiteAsh;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Ash.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_Ash;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Oak.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_Oak;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedOak.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_RedOak;
            this.CurrentSpeciesHeightModels[AcadianSpecies.AmericanHornbeam.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_Ironwood;
            this.CurrentSpeciesHeightModels[AcadianSpecies.EasternHophornbeam.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_Ironwood;
            this.CurrentSpeciesHeightModels[AcadianSpecies.PinCherry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_PinCherry;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BlackCherry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_BlackCherry;
            this.CurrentSpeciesHeightModels[AcadianSpecies.ChokeCherry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_SmallTree;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Apple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_SmallTree;
            // MountainAsh, Alder and Serviceberry, on this line and the next two, all come from
            // the region-wide curves.
            this.CurrentSpeciesHeightModels[AcadianSpecies.MountainAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_MountainAsh;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Alder.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_ALNUS;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Serviceberry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_Serviceberry;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Dogwood.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_SmallTree;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Hawthorn.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_SmallTree;
            this.CurrentSpeciesHeightModels[AcadianSpecies.OtherHardwood.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_OH;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Unknown.ListIndex]
                = HeightModel_CRH2017.HeightEquationsME.PredictHeight_SmallTree;

            #endregion
        }

        /// <summary>
        /// New Brunswick table with 44 slots. NorwaySpruce, BlackAsh, Oak, RedOak, BlackCherry,
        /// MountainAsh, Serviceberry and OtherHardwood use HeightEquationsAC; every other slot uses
        /// HeightEquationsNB.
        /// </summary>
        private void AssignModels_NB()
        {
            #region

            this.CurrentSpeciesHeightModels[AcadianSpecies.BalsamFir.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_Fir;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Spruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_Spruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteSpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_WhiteSpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedSpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_RedSpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BlackSpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_BlackSpruce;
            // NorwaySpruce is taken from the region-wide curves.
            this.CurrentSpeciesHeightModels[AcadianSpecies.NorwaySpruce.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_NorwaySpruce;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhitePine.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_WhitePine;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedPine.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_RedPine;
            this.CurrentSpeciesHeightModels[AcadianSpecies.JackPine.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_JackPine;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Tamarack.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_EasternLarch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Larch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_Larch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.EasternHemlock.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_EasternHemlock;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteCedar.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_WhiteCedar;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_RedMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.SugarMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_SugarMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.StripedMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_StripedMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.MountainMaple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_MountainMaple;
            this.CurrentSpeciesHeightModels[AcadianSpecies.YellowBirch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_YellowBirch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteBirch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_PaperBirch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.GrayBirch.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_GreyBirch;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Poplar.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_Poplar;
            this.CurrentSpeciesHeightModels[AcadianSpecies.QuakingAspen.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_QuakingAspen;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BigtoothAspen.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_BigAspen;
            // BalsamPoplar shares the NB Poplar curve.
            this.CurrentSpeciesHeightModels[AcadianSpecies.BalsamPoplar.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_Poplar;
            this.CurrentSpeciesHeightModels[AcadianSpecies.AmericanBeech.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_AmericanBeech;
            this.CurrentSpeciesHeightModels[AcadianSpecies.WhiteAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_WhiteAsh;
            // BlackAsh is taken from the region-wide curves.
            this.CurrentSpeciesHeightModels[AcadianSpecies.BlackAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_BlackAsh;
            // GreenAsh shares the NB WhiteAsh curve.
            this.CurrentSpeciesHeightModels[AcadianSpecies.GreenAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_WhiteAsh;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Ash.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_Ash;
            // Oak and RedOak, on this line and the next, both use region-wide curves.
            this.CurrentSpeciesHeightModels[AcadianSpecies.Oak.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_Oak;
            this.CurrentSpeciesHeightModels[AcadianSpecies.RedOak.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_RedOak;
            this.CurrentSpeciesHeightModels[AcadianSpecies.AmericanHornbeam.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_Ironwood;
            this.CurrentSpeciesHeightModels[AcadianSpecies.EasternHophornbeam.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_Ironwood;
            this.CurrentSpeciesHeightModels[AcadianSpecies.PinCherry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_PinCherry;
            this.CurrentSpeciesHeightModels[AcadianSpecies.BlackCherry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_BlackCherry;
            this.CurrentSpeciesHeightModels[AcadianSpecies.ChokeCherry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_SmallTree;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Apple.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_SmallTree;
            this.CurrentSpeciesHeightModels[AcadianSpecies.MountainAsh.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_MountainAsh;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Alder.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_ALNUS;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Serviceberry.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_Serviceberry;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Dogwood.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_SmallTree;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Hawthorn.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_SmallTree;
            // OtherHardwood uses the region-wide OH curve.
            this.CurrentSpeciesHeightModels[AcadianSpecies.OtherHardwood.ListIndex]
                = HeightModel_CRH2017.HeightEquationsAC.PredictHeight_OH;
            this.CurrentSpeciesHeightModels[AcadianSpecies.Unknown.ListIndex]
                = HeightModel_CRH2017.HeightEquationsNB.PredictHeight_SmallTree;
            #endregion
        }

        #endregion

        #region Height Imputation Functions

        /// <summary>
        /// Returns a stand-level height for blending into the curves, or NaN when the data are
        /// insufficient or the value falls outside 4 to 20. When every tree is measured, it takes
        /// the stand's start-of-cycle LHT measure directly. Otherwise it averages measured heights,
        /// weighted by Weight when at least five distinct trees have a positive weight, and
        /// unweighted when none do. Example: five trees with weight 2 and heights 8, 10, 12, 14 and
        /// 16 give sumWeights 10, sumWH 240 and a result of 12.
        /// </summary>
        private double EstimateLoreysHeight(AcadianStand stand)
        {
            // Estimate Loreys height as the sum of weighted height divided by the sum of weights of trees with height measurements. 
            // If plot expansion factor is not available base on number of trees instead
            double sumWeights = 0d, sumWH = 0d;
            // The filtered list is materialised once, so the counts and loops below reuse it
            // instead of re-filtering stand.Trees.
            var treesWithHeight = stand.Trees.Where(t => t.HasHeight).ToList();
            // With no measured trees, including an empty stand, the method returns NaN before the
            // all-measured branch can run.
            if (treesWithHeight.Count == 0) return double.NaN;

            // When every tree is measured, the stand calculation replaces the averaging and the
            // five-tree minimum does not apply.
            if (treesWithHeight.Count == stand.Trees.Count)
            {
                var lht = stand.Calc(StandMeasure.LHT, CycleStage.Start);
                // The non-short-circuit | evaluates both bounds, so values such as 3.5 or 21
                // become NaN. A NaN lht fails both comparisons and is returned as NaN anyway.
                if (lht < 4 | lht > 20) return double.NaN;
                return lht;
            }

            // At least five distinct tree IDs must have heights. Repeated records for one ID count
            // once here.
            if (treesWithHeight.Select(t => t.ID).Distinct().Count()
                < 5) return double.NaN;

            // Counts distinct IDs with a positive weight. This decides whether the weighted or the
            // unweighted mean is used.
            int totTreesWts = treesWithHeight.Where(t => t.Weight > 0).Select(t => t.ID).Distinct().Count();
            bool hasWts = totTreesWts > 0;

            // If some trees are weighted but fewer than five, the result is NaN. The unweighted
            // fallback below applies only when no measured tree has a positive weight.
            if (hasWts && totTreesWts < 5)
                return double.NaN;

            if (hasWts)
            {
                // Only positively weighted trees contribute. Repeated records for one ID each add
                // their weight and height, unlike the distinct counts above.
                foreach (var tree in treesWithHeight.Where(t => t.Weight > 0))
                {
                    sumWeights += tree.Weight;
                    sumWH += tree.Height * tree.Weight;
                }
            }
            else
            {
                // In the unweighted case every measured tree counts with weight 1, so the result
                // is the plain mean height.
                foreach (var tree in treesWithHeight)
                {
                    sumWeights += 1d;
                    sumWH += tree.Height;
                }
            }

            // Guards the division on the next lines against a zero or negative total.
            if (sumWeights <= 0) return double.NaN;

            var h = sumWH / sumWeights;
            // The same 4 to 20 window as the all-measured branch. A mean of 22, for example,
            // returns NaN, and the curves then run unblended.
            if (h < 4 | h > 20) return double.NaN;
            return h;
        }

        /// <summary>
        /// Looks up the tree's species function and evaluates it in one of two ways. Without cycle
        /// growth it uses the current dbh and a basal-area ratio of 1. With withCycleGrowth it uses
        /// the end-of-cycle dbh and BasalAreaAtEnd divided by the stand's current basal area. The
        /// result is checked for NaN and then capped at the species MaxHeight. SetContext for the
        /// tree's stand must have run first, since the ratio and the LHT argument come from fields
        /// it sets.
        /// </summary>
        public override double Variant_PredictHeight(AcadianTree tree, bool withCycleGrowth = false)
        {
            double dbh = tree.DBH;
            double BA = tree.Stand.BasalArea;
            // A ratio of 1 leaves the BAL and basal-area terms in each curve at their current
            // values.
            double baExp = 1d;
            if (withCycleGrowth)
            {
                dbh = tree.DBH_AtCycleEnd();
                // Every curve multiplies both tree.BAL and tree.Stand.BasalArea by this ratio,
                // scaling current competition to cycle end. For example, 30 / 25 = 1.2 turns a BAL
                // of 10 into 12 inside the curves.
                baExp = this.BasalAreaAtEnd / BA;
            }

            // Indexing by ListIndex relies on the table having been filled for the current zone.
            // The delegate receives the dbh chosen above, which may differ from tree.DBH.
            var predHT = this.CurrentSpeciesHeightModels[tree.Species.ListIndex].Invoke(
                    tree, dbh, baExp, this.LoreysHeight);
            // NaN can arise inside a curve, for example from the logarithm of a negative argument
            // or a fractional power of a negative dbh. It is reported here rather than capped,
            // because Math.Min with a NaN operand returns NaN.
            if (double.IsNaN(predHT))
            {
                throw new VariantException("Variant tree height model returned NaN for tree: {0}", tree);
            }

            // The cap applies only from above; no lower bound is applied here.
            return Math.Min(predHT, tree.Species.MaxHeight);
        }

        #endregion Height imputation functions

        #region Model Equations

        #region Common
        /// <summary>
        /// Region-wide equations. Each method computes 1.3 + A * (1 - exp(-R * dbh^p)). A is either
        /// a constant or a + b * BGI / 1000. R is usually c + d * ln(BAL * baExp + 1) + e *
        /// BasalArea * baExp; in a few methods it is c + d * ln(BAL * baExp + 10) with no
        /// basal-area term. When LHT is not NaN and 5 &lt; dbh &lt; 50, the curve value H is
        /// replaced by g + h * H + i * LHT + j * H * LHT; otherwise H is returned as is.
        /// </summary>
        private static class HeightEquationsAC
        {
            /// <summary>
            /// Alder curve with a fixed asymptote of 28 and a negative BAL coefficient, so R falls
            /// as BAL rises. Worked case: dbh 10, BAL 0, basal area 20 and baExp 1 give R = 0.05059
            /// + 0.02051 = 0.07110 and dbh^0.5422 of about 3.485. Then 1 - e^-0.2478 is about
            /// 0.2195, and the height is about 1.3 + 6.146 = 7.45. With LHT 12, the blend turns
            /// that into about 7.79.
            /// </summary>
            public static double PredictHeight_ALNUS(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                // At dbh 0, Math.Pow returns 0, so the bracket is 1 - e^0 = 0 and the height is
                // exactly 1.3. As dbh grows, the result approaches 1.3 + 28.
                double Est_HT = 1.3 +
                                 ((28) * (1 - Math.Exp(-1 *
                                                       ((0.0505918591017686) + (-0.0101548628721794) *
                                                        Math.Log(tree.BAL * baExp + 1) +
                                                        (0.0010254764039284) * tree.Stand.BasalArea * baExp) *
                                                       Math.Pow(dbh, (0.542178015222224)))));
                // & is the non-short-circuit AND on bools, so all three tests run, but the outcome
                // equals &&. A dbh of exactly 5 or 50 is outside the open range and keeps the
                // curve value.
                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.07300932247785 + (0.623924262746841) * Est_HT + (-0.110768911112269) * LHT +
                             0.0380995149701599 * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Fixed asymptote of 38.65 with log offset 10 and no stand basal-area term. At BAL 0,
            /// R = 0.03830 + 0.000937 * ln 10, about 0.04045. The +10 keeps the log at ln 10 (about
            /// 2.303) or more for non-negative BAL.
            /// </summary>
            public static double PredictHeight_AmericanBeech(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + ((38.6532560762248) * (1 - Math.Exp(-1 *
                        ((0.038295286460207) + (0.000937445984923851) *
                         Math.Log(tree.BAL * baExp + 10)) * Math.Pow((dbh), (0.710982944893906)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 3.43341143495069 + (0.188446007570273) * Est_HT + (-0.189052878371314) * LHT +
                             0.0530281557183814 * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Asymptote is 24.657 + 0.727 * BGI / 1000; the trailing * 1 changes nothing, and a
            /// BGI of 2000 raises it to about 26.11. Among the zone tables, only the region-wide
            /// one assigns this method to BalsamPoplar; NS and NB use their Poplar curves and ME
            /// uses its own BalsamPoplar.
            /// </summary>
            public static double PredictHeight_BalsamPoplar(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (24.6574326546972 + 0.727434988238711 * tree.Stand.BGI / 1000 * 1) *
                                 (1 - Math.Exp(-1 *
                                               ((0.0415480705139099) + (0.00319908098666182) *
                                                Math.Log(tree.BAL * baExp + 1) + (7.82337594569986E-05) *
                                                tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, 0.882881789197947)));

                if (!Double.IsNaN(LHT) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.07356396972569 + (0.612478625179162) * Est_HT + 0.0747363033475415 * LHT +
                             (0.0179889054535635) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// BigtoothAspen curve with asymptote 10.08 + 3.391 * BGI / 1000, so BGI carries a
            /// large share: 13.47 at BGI 1000 and about 20.25 at 3000. All three R terms are
            /// positive, so higher BAL or higher stand basal area both speed the approach to the
            /// asymptote.
            /// </summary>
            public static double PredictHeight_BigAspen(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (10.0796114376865 + 3.39096930872391 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0414760603325322) + (0.00207853011704022) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.00053042043907325) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.931964667568552))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -0.00397073336071126 + (0.669204085862598) * Est_HT + 0.232317204598232 * LHT +
                             (0.00940159921470212) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Region-wide black ash curve, also assigned by the NB table for BlackAsh. The base
            /// rate of 0.0727 is paired with a low dbh exponent of 0.709, so R * dbh^p grows more
            /// slowly than dbh.
            /// </summary>
            public static double PredictHeight_BlackAsh(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (12.049819738894 + 3.03672759684199 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0726682346413804) + (0.00302654028606385) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000144203648244772) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.708605175192233))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 3.98984439985169 + (0.264543635763121) * Est_HT + (-(0.228478407701305)) * LHT +
                             (0.0504904214173193) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Used for BlackCherry in the region-wide, NS and NB tables. The asymptote intercept
            /// is only 2.585, so BGI dominates it: BGI 1000 gives 5.85. The BAL coefficient is
            /// negative and the dbh exponent is just above 1.
            /// </summary>
            public static double PredictHeight_BlackCherry(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (2.584866574452 + 3.26079597111476 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0416805874133161) + (-(0.000841619916299555)) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.00067355313303142) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.01651066404826))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.704575410879284 + (0.673099193929815) * Est_HT + 0.0223905733793096 * LHT +
                             (0.0180573625912192) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Asymptote of 39.49 + 1.204 * BGI / 1000 with a base rate of only 0.00955 and
            /// exponent 1.058. At dbh 10 with BAL and basal area 0, R * dbh^p is about 0.11, so the
            /// bracket is only about 0.10.
            /// </summary>
            public static double PredictHeight_BlackSpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (39.4891912231966 + 1.20363974123904 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.00954892607001933) + (0.00115147858853589) *
                                                    Math.Log(tree.BAL * baExp + 1) + (6.98777389884972E-05) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.05811504397953))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.0398373332903285 + (0.634249920090932) * Est_HT + (0.214795162082982) * LHT +
                             0.0137613931634147 * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// The blend's negative LHT coefficient is offset by the positive H * LHT term. For H
            /// 10 and LHT 15, the result is 2.674 + 5.238 - 1.865 + 4.106, about 10.15.
            /// </summary>
            public static double PredictHeight_EasternHemlock(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (21.0698177232879 + 1.3389839173994 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0206929497427988) + (0.00121668355349428) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000116859153310102) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.968755188206711))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.67390473376077 + (0.523849291103391) * Est_HT + -(0.12432214635601) * LHT +
                             0.0273722643888034 * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Serves the Tamarack slot in the region-wide table. It has no * 1 factor, which does
            /// not change the arithmetic. Its coefficients are close to, but not the same as, those
            /// of PredictHeight_Larch.
            /// </summary>
            public static double PredictHeight_EasternLarch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (16.2459431390369 + 2.63384062171028 * tree.Stand.BGI / 1000) *
                                (1 - Math.Exp(-1 * ((0.0224337762683313) + (0.00224865690070396) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000427831751740263) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.991697232952853))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.284573033459182 + (0.557284232959337) * Est_HT + 0.232606457857759 * LHT +
                             (0.0183448099488799) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Worked case: BGI 1000, BAL 0, basal area 0 and dbh 20 give asymptote 12.182, R =
            /// 0.01729 and 20^1.0976 of about 26.80. Then 1 - e^-0.4633 is about 0.3708, and the
            /// height is about 5.82. Blending H 10 with LHT 15 gives 1.378 + 5.604 - 0.449 + 4.246,
            /// about 10.78.
            /// </summary>
            public static double PredictHeight_Fir(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (8.58705023408196 + 3.59499736977827 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0172860573711321) + (0.00210263456754733) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000257716994017201) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.09763885769257))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.37844189592835 + 0.560369212131056 * Est_HT + -(0.0299007652492271) * LHT +
                             (0.0283052122035651) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// GrayBirch slot. Its basal-area coefficient of 0.0012 is large relative to most here:
            /// a stand basal area of 30 with baExp 1 adds about 0.036 to a base rate of 0.0628.
            /// </summary>
            public static double PredictHeight_GreyBirch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (10.5799161293079 + 1.31358477109477 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0627772434724409) + (0.00293784438405998) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.00119596818336021) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.920956676536564))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.16576554235082 + (0.734423521565497) * Est_HT + -(0.0511043781786799) * LHT +
                             0.0181145031136576 * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Shared by AmericanHornbeam and EasternHophornbeam. The basal-area coefficient is
            /// negative (-0.000463), so a denser stand lowers R while a higher BAL raises it.
            /// </summary>
            public static double PredictHeight_Ironwood(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (12.5576879650843 + 1.19887754551598 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0870438670804018) + (0.00957255621093766) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.000462929364788665)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.849647581829985))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.24202184946089 + (0.646414047589977) * Est_HT + (-(0.0469611080775204)) * LHT +
                             (0.0218050893369294) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Also used for JackPine by the ME table. Asymptote is 42.60 + 1.897 * BGI / 1000. The
            /// blend leans on LHT, with coefficient 0.453 against an H weight of 0.304.
            /// </summary>
            public static double PredictHeight_JackPine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (42.5956460738204 + 1.89674350555401 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.00923815133550954) + (0.00192809087803753) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000262744342851159) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.90059770890272))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.392009377762152 + (0.303504829596712) * Est_HT + 0.452714076581296 * LHT +
                             (0.0197919388337492) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Its coefficients are identical to those of PredictHeight_Sorbus. It supplies
            /// MountainAsh in the region-wide, ME and NB tables.
            /// </summary>
            public static double PredictHeight_MountainAsh(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (6.28033371220733 + 2.5627906028097 * tree.Stand.BGI / 1000) * 1 *
                                 (1 -
                                  Math.Exp(-1 * ((0.0544278647808916) + (0.00148129337060609) *
                                                 Math.Log(tree.BAL * baExp + 1) + (0.00174349596234747) *
                                                 tree.Stand.BasalArea * baExp) *
                                           Math.Pow(dbh, (0.715127636086635))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.36103934278226 + (0.377176444071857) * Est_HT + -(0.215831961720483) * LHT +
                             (0.0585850128458216) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Used for MountainMaple in the region-wide, NS and ME tables. The base rate is 0.1335
            /// with a negative BAL coefficient of -0.0148: at BAL * baExp of 20, ln 21 (about
            /// 3.045) lowers R by about 0.045.
            /// </summary>
            public static double PredictHeight_MountainMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (7.63974970458343 + 1.48423993092977 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.133548710675459) + (-(0.0148180591949174)) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000806007250485928) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.845157551298369))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.36808021090015 + (0.70224582181507) * Est_HT + -(0.122592193586593) * LHT +
                             (0.0257398206792638) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Fixed asymptote of 28 with a basal-area term. It supplies NorwaySpruce in the
            /// region-wide, ME and NB tables.
            /// </summary>
            public static double PredictHeight_NorwaySpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 +
                                 ((28) * (1 - Math.Exp(-1 *
                                                       ((0.0134909719805905) + (0.00130950360091313) *
                                                        Math.Log(tree.BAL * baExp + 1) + (0.000212886861123611) *
                                                        tree.Stand.BasalArea * baExp) *
                                                       Math.Pow(dbh, (1.04221775393479)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.2349635264125 + (0.324938894354823) * Est_HT + (0.242503583280297) * LHT +
                             (0.0265435852910068) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// WhiteBirch slot, with a negative blend intercept of -0.213. For H 3 and LHT 5, the
            /// blend gives -0.213 + 1.945 + 1.137 + 0.177, about 3.05.
            /// </summary>
            public static double PredictHeight_PaperBirch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (9.99769360176888 + 4.08517082753486 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0407735319834387) + (0.00473871792545408) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000244117488117535) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.858674715681023))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.213470246991836) + (0.648485715748571) * Est_HT + 0.227338181391214 * LHT +
                             (0.0118302777524816) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Asymptote is 4.98 + 3.71 * BGI / 1000, so BGI 2000 gives about 12.41. The dbh
            /// exponent of 0.754 makes R * dbh^p grow more slowly than dbh.
            /// </summary>
            public static double PredictHeight_PinCherry(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (4.98380889830814 + 3.71114425328612 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0579882154733135) + (0.00393595146848036) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.00110223652245258) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.754368269092862))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.468287451282503 + (0.692560969958096) * Est_HT + (0.0552418479515693) * LHT +
                             (0.0180757165564246) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// QuakingAspen slot; its asymptote at BGI 1000 is about 22.41. The blend weights H by
            /// 0.665 and LHT by 0.196, with a small interaction of 0.0115.
            /// </summary>
            public static double PredictHeight_QuakingAspen(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (20.4296515060812 + 1.98297452440411 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0388449893367475) + (0.00344984619293217) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000255780934269074) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.899919368534273))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.236656171178107 + 0.664554488423852 * Est_HT + (0.196428100430427) * LHT +
                             (0.0114915537268281) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// RedMaple slot; its asymptote at BGI 1000 is about 12.60. All R terms are positive,
            /// with a BAL coefficient of 0.0057.
            /// </summary>
            public static double PredictHeight_RedMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (9.61283028791747 + 2.98260483031804 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0449323227423197) + (0.00571939099206897) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000302190152231934) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.90909103385451))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.49179171473668 + 0.632180292419833 * Est_HT + 0.11137834834174 * LHT +
                             (0.0167386244466225) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Region-wide red oak, also assigned by the NB table. The asymptote intercept is
            /// 3.497, and BGI 1000 raises it to about 7.54.
            /// </summary>
            public static double PredictHeight_RedOak(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (3.49673268360151 + 4.04111646156248 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0388345240639617) + (0.00203439933639508) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000336121750888709) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.02294347480326))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.920526713385405 + 0.575969607912856 * Est_HT + 0.120157839362115 * LHT +
                             (0.0161499558362038) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Fixed asymptote of 31.73 and log offset 10 with a negative base rate. At BAL 0, R =
            /// -0.00453 + 0.00503 * 2.303, about 0.00705, and R grows with BAL. R would reach zero
            /// only if ln(BAL * baExp + 10) fell to about 0.90, which needs BAL * baExp below about
            /// -7.5.
            /// </summary>
            public static double PredictHeight_RedPine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 +
                                 ((31.7264947041323) * (1 - Math.Exp(-1 *
                                                                     ((-(0.00452920592840433)) + 0.00502872476249983 *
                                                                      Math.Log(tree.BAL * baExp + 10)) *
                                                                     Math.Pow(dbh, (1.23308061290204)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.45540479975797) + (0.368849992857933) * Est_HT + 0.57720452111473 * LHT +
                             (0.00686702095051763) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// RedSpruce slot; its asymptote at BGI 1000 is about 17.82, and its dbh exponent of
            /// 1.16 makes R * dbh^p grow faster than dbh.
            /// </summary>
            public static double PredictHeight_RedSpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (16.2084507556652 + 1.61403810824001 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0160647283621584) + (0.00243169414682402) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000117137855312089) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.15998667032833))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.699948105934965 + 0.590506036726351 * Est_HT + 0.080133822076129 * LHT +
                             (0.0205900944414321) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Supplies Serviceberry in the region-wide, ME and NB tables. The blend keeps 0.825 of
            /// H and gives LHT a slightly negative coefficient of -0.0068.
            /// </summary>
            public static double PredictHeight_Serviceberry(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (13.8627447275749 + 0.459522648611416 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0324036545176553) + (0.00290238681273238) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000231640152902887) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.18859063465143))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.343892446078644 + (0.824748915366297) * Est_HT + (-(0.00684435413748906)) * LHT +
                             (0.0113450594507758) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// StripedMaple slot. Blend example: H 5 and LHT 10 give 3.069 + 2.168 - 2.191 + 2.029,
            /// about 5.07.
            /// </summary>
            public static double PredictHeight_StripedMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (9.96129152089741 + 2.40343971447239 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0625329212613017) + (0.00620728636849675) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000309442287501348) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.841836869467153))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 3.06864563605716 + 0.433597737293315 * Est_HT + (-(0.219130795953065)) * LHT +
                             0.0405775695397668 * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// SugarMaple slot with a slightly negative basal-area coefficient, so a denser stand
            /// lowers R a little. Its asymptote at BGI 1000 is about 16.87.
            /// </summary>
            public static double PredictHeight_SugarMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (14.3689332785801 + 2.50378323235930 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0480154385688836) + (0.00626967690413373) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.0000712927448913464)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.903750293175133))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.39384100647376 + 0.437420717751125 * Est_HT + (-(0.0314980574692255)) * LHT +
                             0.0279818079869036 * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// WhiteAsh slot in the region-wide table; its asymptote at BGI 1000 is about 13.20.
            /// </summary>
            public static double PredictHeight_WhiteAsh(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (10.0548826181606 + 3.14329043781088 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0460062525896779) + (0.00460465723589463) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000195359959218733) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.968302785730022))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.52068375122735 + 0.537109058767907 * Est_HT + 0.0268577010671101 * LHT +
                             (0.0230468252629967) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Used for WhiteCedar in both the region-wide and NS tables; its asymptote at BGI 1000
            /// is about 18.30.
            /// </summary>
            public static double PredictHeight_WhiteCedar(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (17.3033438274011 + 1.00079711720471 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0264237681158212) + (0.00167781555739938) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000376542106794497) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.995676031609087))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.0206710373393423 + (0.747355147936187) * Est_HT + 0.0867219786105323 * LHT +
                             (0.0121560093099615) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// WhitePine slot with a negative blend intercept of -0.509. For H 10 and LHT 15, the
            /// blend gives -0.509 + 6.178 + 3.920 + 1.698, about 11.29.
            /// </summary>
            public static double PredictHeight_WhitePine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (22.4489504619475 + 1.30657683882284 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0122267011780226) + (0.0022779964082773) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000105529297100954) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.11629297263955))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.509254939105521) + (0.617845675340041) * Est_HT + (0.261333680658911) * LHT +
                             (0.0113189444643128) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// WhiteSpruce slot with a large asymptote, about 27.01 at BGI 1000, and a low base
            /// rate of 0.0090.
            /// </summary>
            public static double PredictHeight_WhiteSpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (24.1338076723757 + 2.87670999896625 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.00900288663699624) + (0.00110044128432785) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000109911874444417) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.09609483037388))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.988593255800268 + 0.554880688199624 * Est_HT + 0.0764980319448809 * LHT +
                             (0.0224356849106657) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// YellowBirch slot. Its basal-area coefficient is negative (-0.000129), so stand
            /// density slightly slows the approach to the asymptote.
            /// </summary>
            public static double PredictHeight_YellowBirch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (10.6493972465976 + 3.32291325527413 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0547983255149078) + (0.00612303766111254) *
                                                    Math.Log(tree.BAL * baExp + 1) +
                                                    (-(0.000129244053128540)) * tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.832107018628238))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.82007113043887 + 0.470106883554825 * Est_HT + (0.0107905935647106) * LHT +
                             (0.0275968446493604) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Maple-group curve in the standard form; its asymptote at BGI 1000 is about 14.40.
            /// </summary>
            public static double PredictHeight_Acer(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (10.9760867996933 + 3.42656209738941 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0427722630110774) + (0.00589878878541212) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000117342918760564) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.880980427674805))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.671701614788564 + (0.599369197145057) * Est_HT + 0.111858948075426 * LHT +
                             (0.0173605684567786) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Serves both GreenAsh and Ash in the region-wide table. Its basal-area coefficient is
            /// slightly negative, and its asymptote at BGI 1000 is about 13.70.
            /// </summary>
            public static double PredictHeight_Ash(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (10.0749215785278 + 3.62849068337765 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0491589343087304) + (0.00441815481970145) *
                                                    Math.Log(tree.BAL * baExp + 1) +
                                                    (-(0.0000213826096641044)) * tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.898131933282374))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.47061230764181 + (0.516473204450977) * Est_HT + (0.0383034677644754) * LHT +
                             (0.02409908641452) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Birch-group curve in the standard form; its asymptote at BGI 1000 is about 12.29.
            /// </summary>
            public static double PredictHeight_Birch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (9.09749048739333 + 3.19677602820127 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0500496868534166) + (0.00574231291970577) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000204299896715700) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.883319013832306))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.760705830570039 + (0.580256707637056) * Est_HT + (0.115617963066611) * LHT +
                             (0.0187475692810945) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Cherry-group curve; its asymptote at BGI 1000 is about 9.97, and its basal-area
            /// coefficient of 0.00123 outweighs the BAL coefficient of 0.00056.
            /// </summary>
            public static double PredictHeight_Cherry(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (7.03942824566578 + 2.93036192035591 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0631277968411656) + (0.000560118156452466) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.00122806893207064) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.758608034736131))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.548566933958185 + (0.76094043480461) * Est_HT + (0.0147874365523707) * LHT +
                             (0.0141288054327913) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Larch slot in the region-wide table. Its asymptote at BGI 1000 is about 18.63,
            /// against about 18.88 for the EasternLarch curve.
            /// </summary>
            public static double PredictHeight_Larch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (16.0157403811261 + 2.61315380956889 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0227348040658705) + (0.00229174651706678) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000427866615630253) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.992446176265751))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.0948089633090266 + 0.585911196278936 * Est_HT + (0.249919477622481) * LHT +
                             (0.0157065136662917) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Oak slot in the region-wide table, also assigned by NB. Its asymptote at BGI 1000 is
            /// about 7.88.
            /// </summary>
            public static double PredictHeight_Oak(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (3.95488784040219 + 3.92294730347961 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0389003800418614) + (0.00182849212274147) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000354494824130822) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.02113228797951))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.898559885908605 + (0.581036012519139) * Est_HT + 0.119615313874914 * LHT +
                             (0.0159028138027406) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// OtherHardwood curve, assigned by the region-wide and NB tables. Its basal-area
            /// coefficient is slightly negative, and its asymptote at BGI 1000 is about 15.37.
            /// </summary>
            public static double PredictHeight_OH(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (12.8221557381052 + 2.54717235115813 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0628814866100296) + (0.00480898964934321) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.0000323064585860678)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.757182448466292))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.89321421789632 + (0.483154252268965) * Est_HT + (-(0.0788483813059552)) * LHT +
                             (0.032398184314151) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Pine-group curve whose asymptote depends little on BGI: 24.64 at BGI 0 and about
            /// 25.11 at BGI 1000.
            /// </summary>
            public static double PredictHeight_Pine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (24.6352990667172 + 0.473869904670401 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0141957265865852) + (0.00286196732962238) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000202437444019847) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.0556913862273))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.106714843573618 + (0.526944898747783) * Est_HT + (0.297693718353742) * LHT +
                             (0.0130765806551015) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Poplar slot in the region-wide table; its asymptote at BGI 1000 is about 20.15.
            /// </summary>
            public static double PredictHeight_Poplar(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (17.8161532986381 + 2.33018260612634 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0408219302579468) + (0.00313683694757008) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000322153821293581) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.896667709102527))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.248623919788647 + (0.653518525700089) * Est_HT + 0.202688674700989 * LHT +
                             (0.011707063751432) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Serves ChokeCherry, Apple, Dogwood, Hawthorn and Unknown in the region-wide table.
            /// Its BGI coefficient of 11.996 is far larger than the others here, so BGI 1000 gives
            /// an asymptote of about 36.37.
            /// </summary>
            public static double PredictHeight_SmallTree(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (24.3694015778793 + 11.9963050139589 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.014790361235604) + (0.000752120479516939) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000723647286950199) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.785404345725472))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.38642676934807 + (0.620953880397651) * Est_HT + (-(0.099759662401941)) * LHT +
                             (0.0277235826496519) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Its coefficients are identical to those of PredictHeight_MountainAsh in this class.
            /// </summary>
            public static double PredictHeight_Sorbus(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (6.28033371220733 + 2.5627906028097 * tree.Stand.BGI / 1000) * 1 *
                                 (1 -
                                  Math.Exp(-1 * ((0.0544278647808916) + (0.00148129337060609) *
                                                 Math.Log(tree.BAL * baExp + 1) + (0.00174349596234747) *
                                                 tree.Stand.BasalArea * baExp) *
                                           Math.Pow(dbh, (0.715127636086635))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.36103934278226 + (0.377176444071857) * Est_HT + -(0.215831961720483) * LHT +
                             (0.0585850128458216) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Spruce slot in the region-wide table; its asymptote at BGI 1000 is about 21.41, with
            /// a dbh exponent of 1.14.
            /// </summary>
            public static double PredictHeight_Spruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (20.2840802543087 + 1.13044238903113 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.014476875874466) + (0.00194557729616017) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000120446027353030) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.14180205670657))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.694826062390363 + (0.585914894164563) * Est_HT + (0.110732277055768) * LHT +
                             (0.0195444719181588) * Est_HT * LHT;
                }
                return Est_HT;
            }
        }
        #endregion

        /// <summary>
        /// NS and PE equations in the same two forms as HeightEquationsAC, with their own
        /// coefficients. The NS table takes WhiteCedar, MountainMaple and BlackCherry from the
        /// region-wide class; this class has no method for those three species.
        /// </summary>
        private static class HeightEquationsNS
        {
            /// <summary>
            /// Alder curve for NS and PE with a negative BAL coefficient and a dbh exponent of
            /// 1.20. Its asymptote is about 7.37 at BGI 1000.
            /// </summary>
            public static double PredictHeight_ALNUS(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (6.37328892856902 + 0.997357091359737 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0381218426456576) + (-(0.00295781337606721)) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000597299027620857) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.20165634918682))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.90450083916889 + (0.436796636808668) * Est_HT + (-(0.187868023217406)) * LHT +
                             (0.0550967453055806) * Est_HT * LHT;
                }
                return Est_HT;
            }


            /// <summary>
            /// The blend gives LHT a strongly negative coefficient (-0.382) but a large interaction
            /// (0.0616). For H 10 and LHT 15, it gives 5.357 + 1.585 - 5.728 + 9.241, about 10.45.
            /// </summary>
            public static double PredictHeight_AmericanBeech(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (18.5981009614332 + 0.813426422750509 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0316002116570933) + (0.00294148905179484) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000155190182796691) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.863704251758042))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 5.35656054693884 + (0.158471229031499) * Est_HT + (-(0.381878044655337)) * LHT +
                             (0.0616076723186028) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// BigtoothAspen slot. Here the basal-area coefficient (0.00118) is larger than the BAL
            /// coefficient (0.00075).
            /// </summary>
            public static double PredictHeight_BigAspen(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (10.5569125225773 + 2.61233779600688 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0413422450134635) + (0.000750880862445848) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.00117665045704138) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.903829158149263))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.01060534664844 + (0.579821761888715) * Est_HT + (-(0.0357701688811922)) * LHT +
                             (0.0244073537868852) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// BlackSpruce slot with a steep dbh exponent of 1.458 and an asymptote of about 12.29
            /// at BGI 1000.
            /// </summary>
            public static double PredictHeight_BlackSpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (11.1684835197568 + 1.11914338907668 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0118178204221105) + (0.00185445838067115) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000118857309750694) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.45837889571765))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.32684475170292 + (0.444345451969584) * Est_HT + (-(0.139449844134747)) * LHT +
                             (0.0465194728237795) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// EasternHemlock slot; its asymptote at BGI 1000 is about 22.48.
            /// </summary>
            public static double PredictHeight_EasternHemlock(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (20.5584978578931 + 1.92449014477431 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0149774779215941) + (0.00222733428191514) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000198151467051520) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.929858749899824))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.99138682452987 + (0.482308308099536) * Est_HT + (-(0.147903459980841)) * LHT +
                             (0.0303968191352409) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Tamarack slot in the NS table; its asymptote at BGI 1000 is about 16.09.
            /// </summary>
            public static double PredictHeight_EasternLarch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (14.7118540285603 + 1.38061263294380 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0221695891721924) + (0.00270076039466575) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000609176563976774) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.06226449739727))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.41970538129709 + (0.498535989599928) * Est_HT + 0.0548135760385315 * LHT +
                             (0.0302834123690357) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Fir slot with dbh exponent 1.278 and a negative LHT coefficient in the blend. For H
            /// 10 and LHT 15, the blend gives 2.688 + 5.123 - 3.143 + 6.039, about 10.71.
            /// </summary>
            public static double PredictHeight_Fir(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (7.71582175426238 + 1.65613451148092 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0144994969465527) + (0.00118407871144417) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000466169895767175) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.27810032801927))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.68812724519602 + 0.512304864551533 * Est_HT + (-(0.209534194220930)) * LHT +
                             (0.0402574806242744) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// GrayBirch slot with dbh exponent 1.288; its asymptote at BGI 1000 is about 9.49.
            /// </summary>
            public static double PredictHeight_GreyBirch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (8.12164719197482 + 1.36990923692168 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0327744046889793) + (0.00144649603215836) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000636886656436514) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.28788664878059))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.49077608841701 + (0.687821904669296) * Est_HT + (-(0.0995784707526839)) * LHT +
                             (0.0240841649361943) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Shared by both hornbeam slots in NS and PE. Its basal-area coefficient is negative,
            /// and the blend has a large intercept of 4.78.
            /// </summary>
            public static double PredictHeight_Ironwood(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (10.9976242756381 + 1.35130369478268 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0232130750161250) + (0.00989453932118376) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.000139080971036509)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.14106267468537))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 4.78189594704031 + (0.272180076483194) * Est_HT + (-(0.348216322824645)) * LHT +
                             (0.0535571756141465) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// JackPine slot with a fixed asymptote of 28 and a full basal-area term.
            /// </summary>
            public static double PredictHeight_JackPine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 +
                                 ((28) * (1 - Math.Exp(-1 * ((0.0132103451720332) + (0.00268520556877137) *
                                                             Math.Log(tree.BAL * baExp + 1) + (0.000648528388933079) *
                                                             tree.Stand.BasalArea * baExp) *
                                                       Math.Pow(dbh, (0.907984363606299)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.58562557927975 + (0.360213607408972) * Est_HT + (0.143040654393069) * LHT +
                             (0.0298335728975850) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Its coefficients are identical to those of PredictHeight_Sorbus in this class. It
            /// supplies MountainAsh only in the NS table; the other zones use the region-wide
            /// curve.
            /// </summary>
            public static double PredictHeight_MountainAsh(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (3.08375757495079 + 1.79446640205235 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0464530067004659) + (0.00228143166328137) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.00178233915258094) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.05310171628555))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.62310256750139 + (0.364182756255750) * Est_HT + (-(0.247754116876068)) * LHT +
                             (0.0610397530432836) * Est_HT * LHT;
                }
                return Est_HT;
            }


            /// <summary>
            /// NorwaySpruce slot with a fixed asymptote of 28 and a dbh exponent just under 1.
            /// </summary>
            public static double PredictHeight_NorwaySpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 +
                                 (28 * (1 - Math.Exp(-1 * ((0.0153867626241293) + (0.000618689597823498) *
                                                           Math.Log(tree.BAL * baExp + 1) + (0.000288012894550336) *
                                                           tree.Stand.BasalArea * baExp) *
                                                     Math.Pow(dbh, (0.997624023810901)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.15643552014557 + (0.327991027907872) * Est_HT + (0.255284553445113) * LHT +
                             (0.0256662225091787) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// WhiteBirch slot; its asymptote at BGI 1000 is about 8.92, with a dbh exponent of
            /// 1.12.
            /// </summary>
            public static double PredictHeight_PaperBirch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (5.35806652660898 + 3.55874900362487 * tree.Stand.BGI / 1000) * 1 *
                                (1 -
                                 Math.Exp(-1 * ((0.0229301991792238) + (0.00564067718654734) *
                                                Math.Log(tree.BAL * baExp + 1) + (0.000253627688122978) *
                                                tree.Stand.BasalArea * baExp) *
                                          Math.Pow(dbh, (1.12445112146008))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.67476902806234 + 0.464078581937046 * Est_HT + 0.0239925540063364 * LHT +
                             (0.0312804671001942) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// PinCherry slot whose BAL coefficient (0.000105) is tiny, so R depends almost
            /// entirely on the base rate and stand basal area.
            /// </summary>
            public static double PredictHeight_PinCherry(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (2.67682132474765 + 2.23027317849874 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0443691282682081) + (0.000104706542497259) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000944586985382798) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.21616915707313))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.02087081771968 + (0.696369760966914) * Est_HT + (-(0.068123561167423)) * LHT +
                             (0.0269386212473977) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// QuakingAspen slot. The blend has a negative LHT coefficient offset by an interaction
            /// of 0.0274.
            /// </summary>
            public static double PredictHeight_QuakingAspen(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (11.4269347848708 + 2.26680331982726 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0308436354025659) + (0.00411862180756393) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000452808254702486) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.06125138929057))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.49198980826961 + 0.550571268652639 * Est_HT + (-(0.080433729851501)) * LHT +
                             (0.0273696290543916) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// RedMaple slot; its asymptote at BGI 1000 is about 10.94.
            /// </summary>
            public static double PredictHeight_RedMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (8.5350267366862 + 2.40505269406803 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0273168797230079) + (0.00648389634058354) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000379444565139733) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.08073468063587))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.85438070395265 + 0.428687480696312 * Est_HT + (-(0.116315262096388)) * LHT +
                             (0.0363842887322195) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// RedOak slot with a negative BAL coefficient and a large basal-area coefficient of
            /// 0.00171. Its coefficients are close to, but not the same as, those of
            /// PredictHeight_Oak.
            /// </summary>
            public static double PredictHeight_RedOak(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (7.79702138568225 + 2.31273090051681 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0466975347557021) + (-(0.00531699392824065)) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.00171285922220330) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.933680833582006))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 3.50546664495606 + (0.477453066994231) * Est_HT + (-(0.210955700092168)) * LHT +
                             (0.0348473273728764) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Fixed asymptote of 23.40 with log offset 10 and a negative base rate. At BAL 0, R =
            /// -0.00707 + 0.00590 * 2.303, about 0.00652.
            /// </summary>
            public static double PredictHeight_RedPine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 +
                                 ((23.4046012528401) * (1 - Math.Exp(-1 *
                                                                     ((-(0.00707219628370331)) + 0.00590327920525567 *
                                                                      Math.Log(tree.BAL * baExp + 10)) *
                                                                     Math.Pow(dbh, (1.37085780392884)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.495818817937689 + 0.253641292991486 * Est_HT + 0.523587958985996 * LHT +
                             (0.0126835912977591) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// RedSpruce slot whose asymptote depends little on BGI: 18.51 at BGI 0 and about 18.92
            /// at 1000.
            /// </summary>
            public static double PredictHeight_RedSpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (18.513961580581 + 0.404826803479826 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0128518789963963) + (0.00223219359038305) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000167456152335541) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.21222927953570))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.98258539851939 + (0.596231731302488) * Est_HT + -(0.0839835141018681) * LHT +
                             (0.025643949157871) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Fixed asymptote of 20.16 with log offset 10 and no basal-area term. At BAL 0, R is
            /// about 0.00499 + 0.01789 = 0.02288.
            /// </summary>
            public static double PredictHeight_Serviceberry(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 +
                                 ((20.163967417298) * (1 - Math.Exp(-1 *
                                                                    ((0.00499438169819627) + (0.00776882019713439) *
                                                                     Math.Log(tree.BAL * baExp + 10)) *
                                                                    Math.Pow(dbh, (1.22655449610310)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.06704023855469 + (0.71259202645123) * Est_HT + -(0.0763904883181452) * LHT +
                             (0.0217716447414484) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// StripedMaple slot with a dbh exponent of 1.29 and a negative LHT coefficient in the
            /// blend.
            /// </summary>
            public static double PredictHeight_StripedMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (6.76386387651644 + 1.89922351455881 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0295852916104103) + (0.00486166705830138) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000176473002035872) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.28942376804891))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 3.84236438990939 + 0.269149930464901 * Est_HT + -(0.275333994732347) * LHT +
                             (0.0529137750751791) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// The blend barely uses H (0.0998) and relies on the interaction. For H 10 and LHT 10,
            /// it gives 6.487 + 0.998 - 3.508 + 5.523, about 9.50.
            /// </summary>
            public static double PredictHeight_SugarMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (17.3346933729314 + 0.667506664721354 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0232345389891546) + (0.00720647769011782) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000107876388438829) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.09556589865920))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 6.48661145623068 + (0.0998418203368813) * Est_HT + -(0.350803777784973) * LHT +
                             (0.0552345573528608) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Assigned only to the WhiteAsh slot; the other ash species in NS and PE come from
            /// surrogates. The blend has a large intercept of 6.30 and an H weight of only 0.083.
            /// </summary>
            public static double PredictHeight_WhiteAsh(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (10.1499414443591 + 2.05885260796417 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0321437116336522) + (0.00745509589894414) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000603728495430413) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.11743872245761))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 6.30440485219025 + (0.0825964418746374) * Est_HT + -(0.410560815869096) * LHT +
                             (0.0637898070321200) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// WhitePine slot; its asymptote depends little on BGI, rising from 22.56 to about
            /// 23.10 at BGI 1000.
            /// </summary>
            public static double PredictHeight_WhitePine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (22.5567706264357 + 0.544775109700965 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.00945701851962562) + (0.00243522416249805) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000271622546826072) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.09367262071583))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.563080258969201 + (0.616558759005417) * Est_HT + (0.12331938422725) * LHT +
                             (0.0158699295954584) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// WhiteSpruce slot; its asymptote at BGI 1000 is about 16.89, with a dbh exponent of
            /// 1.20.
            /// </summary>
            public static double PredictHeight_WhiteSpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (15.3309961350046 + 1.56188303095875 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.01069775667566) + (0.00151395953192611) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000205387766025524) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.19777508749825))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.10481202542765 + (0.491901313695354) * Est_HT + (-(0.0861525174193061)) * LHT +
                             (0.0340193366743053) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// YellowBirch slot; its asymptote at BGI 1000 is about 12.39.
            /// </summary>
            public static double PredictHeight_YellowBirch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (10.4540477502637 + 1.94090260576395 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0307869089757456) + (0.0069806562182871) *
                                                    Math.Log(tree.BAL * baExp + 1) + 0.000131785939578390 *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.0338297401322))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 4.15189846201259 + (0.279074740682694) * Est_HT + -(0.253250312685226) * LHT +
                             (0.0503548318892365) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Maple-group curve for NS and PE; its asymptote at BGI 1000 is about 12.07.
            /// </summary>
            public static double PredictHeight_Acer(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (9.68174713865161 + 2.38984423109172 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0260142320122251) + (0.00693260975289943) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000265535025469968) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.06928284605159))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 3.34590651650234 + (0.370831003804893) * Est_HT + (-(0.142977450189604)) * LHT +
                             (0.0394199040989063) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Ash-group curve for NS and PE. The blend has an intercept of 6.30 and a strongly
            /// negative LHT coefficient.
            /// </summary>
            public static double PredictHeight_Ash(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (9.80474856175227 + 2.19127203800911 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.033119534304758) + (0.00731064206661792) *
                                                    Math.Log(tree.BAL * baExp + 1) + 0.0000750854972368195 *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.10146128388519))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 6.29517343844086 + (0.0764765887312854) * Est_HT + -(0.408117925456338) * LHT +
                             (0.0642117746290142) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Birch-group curve for NS and PE; its asymptote at BGI 1000 is about 9.46.
            /// </summary>
            public static double PredictHeight_Birch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (6.78521700885938 + 2.67089089483413 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0269146520608564) + (0.00587744955439527) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000261598005080587) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.13258363150760))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.95002965928233 + (0.384064030499599) * Est_HT + -(0.137112213053453) * LHT +
                             (0.0414507166332582) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Cherry-group curve for NS and PE with a negative BAL coefficient; its asymptote at
            /// BGI 1000 is about 5.87.
            /// </summary>
            public static double PredictHeight_Cherry(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (3.74188625714563 + 2.12587484699518 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0458441148415618) + (-(0.00215822610793345)) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000958335088913477) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.16787272342829))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.30296030802231 + (0.729423913044064) * Est_HT + -(0.121698607791859) * LHT +
                             (0.0251684323417110) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Larch slot; its asymptote at BGI 1000 is about 15.98, close to the EasternLarch
            /// curve's 16.09.
            /// </summary>
            public static double PredictHeight_Larch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (14.5561678460267 + 1.42397032550637 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0224816179118613) + (0.00277238391529696) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000599497306865962) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.05922880872684))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.840197455221826 + 0.570431081144317 * Est_HT + 0.119522397507335 * LHT +
                             (0.0226051256144858) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Oak slot with a negative BAL coefficient and coefficients close to those of
            /// PredictHeight_RedOak.
            /// </summary>
            public static double PredictHeight_Oak(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (7.87063877916459 + 2.29003960792219 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0464108985107007) + (-(0.00520818452978070)) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.00168469193550445) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.937063405354398))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 3.54969652008137 + (0.471692751854130) * Est_HT + (-(0.214590740457628)) * LHT +
                             (0.0352991300491166) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// OtherHardwood slot with a fixed asymptote of 19.96 and log offset 10. At BAL 0, R is
            /// about 0.00350 + 0.02215 = 0.02565.
            /// </summary>
            public static double PredictHeight_OH(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (19.9620364831378) * (1 - Math.Exp(-1 *
                                                                         ((0.00350292611976215) +
                                                                          (0.00962023637270297) *
                                                                          Math.Log(tree.BAL * baExp + 10)) *
                                                                         Math.Pow(dbh, (1.06587919496459))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.86582207369908 + (0.459716124250830) * Est_HT + (-(0.222208259202078)) * LHT +
                             (0.0415070477621070) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Pine-group curve for NS and PE; its asymptote at BGI 1000 is about 22.78.
            /// </summary>
            public static double PredictHeight_Pine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (21.7067822737963 + 1.07622211887779 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.00908728166503809) + (0.00244572727230162) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000259642077900905) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.08427472133222))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.501851215252700 + (0.572843306786317) * Est_HT + (0.177199410714327) * LHT +
                             (0.0155463185499778) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Serves both Poplar and BalsamPoplar in NS and PE; its asymptote at BGI 1000 is about
            /// 13.09.
            /// </summary>
            public static double PredictHeight_Poplar(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (10.5424712364803 + 2.54975711872619 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0339927621523287) + (0.00332341425583549) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000642297458915912) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.00761469664748))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.28892741998899 + (0.558504206208751) * Est_HT + -(0.0574898346840211) * LHT +
                             (0.0261986134975612) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Serves Apple, ChokeCherry, Dogwood, Hawthorn and Unknown in NS and PE. Its dbh
            /// exponent of 1.43 is steep.
            /// </summary>
            public static double PredictHeight_SmallTree(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (7.19851280023555 + 1.93743115117389 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0151357219724285) + (0.00240111136734888) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000276831460826161) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.42888851879820))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.90630304513733 + (0.455252803282721) * Est_HT + (-(0.129799571353086)) * LHT +
                             (0.0395938950834634) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Its coefficients are identical to those of PredictHeight_MountainAsh in this class.
            /// </summary>
            public static double PredictHeight_Sorbus(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (3.08375757495079 + 1.79446640205235 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0464530067004659) + (0.00228143166328137) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.00178233915258094) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.05310171628555))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.62310256750139 + (0.364182756255750) * Est_HT + (-(0.247754116876068)) * LHT +
                             (0.0610397530432836) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Spruce slot; its asymptote depends little on BGI, rising from 17.92 to about 18.32
            /// at BGI 1000.
            /// </summary>
            public static double PredictHeight_Spruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (17.9201212799652 + 0.402214465849763 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0132892713817874) + (0.00195259717703464) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000161750966073483) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.23111961181929))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.98729703195444 + (0.558879724159216) * Est_HT + -(0.0733111326912467) * LHT +
                             (0.0283920708120874) * Est_HT * LHT;
                }
                return Est_HT;
            }
        }

        /// <summary>
        /// NB equations in the two shared forms, some with fixed asymptotes of 28 or 35. The NB
        /// table takes NorwaySpruce, BlackAsh, Oak, RedOak, BlackCherry, MountainAsh, Serviceberry
        /// and OtherHardwood from the region-wide class instead.
        /// </summary>
        private static class HeightEquationsNB
        {
            #region NB
            /// <summary>
            /// Alder slot whose blend keeps more than all of H (1.054) and has a negative
            /// interaction. For H 5 and LHT 10, it gives 0.134 + 5.269 - 0.155 - 0.216, about 5.03.
            /// </summary>
            public static double PredictHeight_ALNUS(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (5.54233336639717 + 0.902988680632130 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.123034124927615) + (-(0.00603676321729980)) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.00140360117180153) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.01896718903842))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.133893123882589 + (1.05382565631295) * Est_HT + (-(0.0154895157622456)) * LHT +
                             (-(0.00431312041438736)) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// AmericanBeech slot with a negative basal-area coefficient; its asymptote at BGI 1000
            /// is about 11.33.
            /// </summary>
            public static double PredictHeight_AmericanBeech(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (7.00846164530015 + 4.31893818992281 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0434869481547040) + (0.0101878174665699) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.000278729300029996)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.857456904269497))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.26428252747320 + (0.609843436001625) * Est_HT + (-(0.0510602823476883)) * LHT +
                             (0.0231818722453294) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// BigtoothAspen slot; its asymptote at BGI 1000 is about 17.05.
            /// </summary>
            public static double PredictHeight_BigAspen(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (14.390244639392 + 2.66046567809041 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0430070809657102) + (0.00395965694348597) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000315477012546951) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.948785446928103))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.50935333806420 + (0.555987533675066) * Est_HT + 0.0609122818227697 * LHT +
                             (0.0213921837062473) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// BlackSpruce slot with a fixed asymptote of 28 and a basal-area term, so only
            /// competition and dbh shape it.
            /// </summary>
            public static double PredictHeight_BlackSpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (28 * (1 - Math.Exp(-1 * ((0.0139052473688853) +
                                                                (0.00186437470953760) * Math.Log(tree.BAL * baExp +
                                                                    1) +
                                                                (0.000104462755880878) * tree.Stand.BasalArea *
                                                                baExp) *
                                                          Math.Pow(dbh, (1.11240290574238)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.404985467451209 + (0.563392583075641) * Est_HT + (0.165481089593496) * LHT +
                             (0.0213409649371490) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// EasternHemlock slot with a fixed asymptote of 35, the largest constant among the NB
            /// curves.
            /// </summary>
            public static double PredictHeight_EasternHemlock(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (35 * (1 - Math.Exp(-1 * ((0.0180881806692525) + (0.00178318887769681) *
                                                               Math.Log(tree.BAL * baExp + 1) +
                                                               (0.0000560647642041110) * tree.Stand.BasalArea *
                                                               baExp) *
                                                         Math.Pow(dbh, (0.895201024516027)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.06841410195478 + (0.569933084788335) * Est_HT + (0.0624091275352625) * LHT +
                             (0.0202819784153356) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Tamarack slot. Its coefficients are identical to those of PredictHeight_Larch in
            /// this class.
            /// </summary>
            public static double PredictHeight_EasternLarch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (23.7127446876518 + 2.86391470448656 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0231794449123560) + (0.00342520243770599) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000179585525064347) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.932387382816224))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.469937945753707) + (0.746592878279605) * Est_HT + 0.231767168060712 * LHT +
                             (0.00726312805228643) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Fir slot; its asymptote at BGI 1000 is about 20.28. The blend gives LHT an almost
            /// zero coefficient of 0.0051.
            /// </summary>
            public static double PredictHeight_Fir(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (18.5154673567607 + 1.76364121949145 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0128055765057378) + (0.00244775510758670) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000197346060641176) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.15334754967688))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.651325721432209 + 0.747925830205676 * Est_HT + (0.00509834615283554) * LHT +
                             (0.0147162189558524) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// GrayBirch slot; its asymptote at BGI 1000 is about 13.48.
            /// </summary>
            public static double PredictHeight_GreyBirch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (12.0143566588707 + 1.46958547476026 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0565804341250683) + (0.00849721254101144) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000772752950817464) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.953655678919409))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.44871356353972 + (0.577268706539779) * Est_HT + (-(0.0398620073241423)) * LHT +
                             (0.0300536973736536) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Shared by both hornbeam slots in NB. Its basal-area coefficient is slightly negative
            /// and its BAL coefficient is large at 0.0115.
            /// </summary>
            public static double PredictHeight_Ironwood(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (17.8018336456054 + 2.47654944065069 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0427463793328431) + (0.0115465163498145) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.0000145960831622920)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.782969458203866))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.00854601135758 + (0.769643897933437) * Est_HT + (-(0.0572912589227123)) * LHT +
                             (0.0150595619655335) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// JackPine slot with coefficients close to the region-wide JackPine curve; its
            /// asymptote at BGI 1000 is about 45.20.
            /// </summary>
            public static double PredictHeight_JackPine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (43.0297990857509 + 2.17382570553832 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0087741285700013) + (0.00189912526122971) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000225099813301488) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.920328139637525))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.400351076553839 + (0.301883422767724) * Est_HT + (0.450175448364867) * LHT +
                             (0.0202292217172982) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// MountainMaple slot whose asymptote barely depends on BGI (coefficient 0.096). It has
            /// a high base rate of 0.217, a negative BAL coefficient and a dbh exponent of 1.45.
            /// </summary>
            public static double PredictHeight_MountainMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (6.19650332572284 + 0.0964091649963934 * tree.Stand.BGI / 1000) * 1 *
                                (1 -
                                 Math.Exp(-1 * ((0.217041070738661) + (-(0.0375182620141248)) *
                                                Math.Log(tree.BAL * baExp + 1) + (0.00187789778252242) *
                                                tree.Stand.BasalArea * baExp) *
                                          Math.Pow(dbh, (1.45248895814800))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.986225458424346 + (0.861758522156045) * Est_HT + (-(0.0588603299315376)) * LHT +
                             (0.00789319221434248) * Est_HT * LHT;
                }
                return Est_HT;
            }


            /// <summary>
            /// WhiteBirch slot; its asymptote at BGI 1000 is about 18.63.
            /// </summary>
            public static double PredictHeight_PaperBirch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (15.8977356580936 + 2.72740329597657 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0413271606601742) + (0.00520268075801318) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000307701670093633) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.852021938959333))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.134044196956818 + (0.688858206430195) * Est_HT + (0.147826638300647) * LHT +
                             (0.0121166872090592) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// PinCherry slot; its asymptote at BGI 1000 is about 13.42.
            /// </summary>
            public static double PredictHeight_PinCherry(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (12.2017559265355 + 1.22228841368322 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0655703614483938) + (0.00857473522939410) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000684135532461278) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, 0.851456675566840)));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.728154073353079 + (0.659566129880607) * Est_HT + (0.0185335828220508) * LHT +
                             (0.0215499548401955) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// QuakingAspen slot with a slightly negative blend intercept; its asymptote at BGI
            /// 1000 is about 23.62.
            /// </summary>
            public static double PredictHeight_QuakingAspen(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (21.9844519103893 + 1.63488134533071 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0371440490745942) + (0.00434995945099355) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000194476489842927) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.930174203129268))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.0617417018875546) + 0.69983413668786 * Est_HT + (0.224301859708409) * LHT +
                             (0.00878153894292298) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// RedMaple slot; its asymptote at BGI 1000 is about 15.44.
            /// </summary>
            public static double PredictHeight_RedMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (13.6314081929902 + 1.80843230756191 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0486050782234088) + (0.00827982877977031) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000410432426552081) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.905159998379318))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.669512109877421 + (0.655113404703383) * Est_HT + 0.0498618544592567 * LHT +
                             (0.0180504795675577) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Fixed asymptote of 41.47 with log offset 10 and a negative base rate. At BAL 0, R =
            /// -0.00123 + 0.00377 * 2.303, about 0.00744.
            /// </summary>
            public static double PredictHeight_RedPine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (41.4656140172268) * (1 - Math.Exp(-1 *
                                                                         ((-(0.00122844302664274)) +
                                                                          (0.00376634811781317) *
                                                                          Math.Log(tree.BAL * baExp + 10)) *
                                                                         Math.Pow(dbh, (1.15036056686145))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(1.08639175820372) + (0.582717706138012) * Est_HT + (0.483961456594866) * LHT +
                             (0.00315019984772039) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// RedSpruce slot whose asymptote depends little on BGI: 24.71 at BGI 0 and about 25.05
            /// at 1000.
            /// </summary>
            public static double PredictHeight_RedSpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (24.7147044008205 + 0.331648235134999 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0148834139417121) + (0.00199140179146356) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000115319239565907) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.11829190285353))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.199715427922618 + (0.655990091857211) * Est_HT + (0.132299487082358) * LHT +
                             (0.0147847253254194) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// StripedMaple slot with a negative BAL coefficient and a high base rate of 0.129.
            /// </summary>
            public static double PredictHeight_StripedMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (9.61145578823255 + 0.813674039653291 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.128548442540754) + (-(0.0106086286450286)) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.00100080867911375) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.06776735848009))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.97704986592929 + (0.672692581012043) * Est_HT + (-(0.146661340502946)) * LHT +
                             (0.0233904656503961) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// SugarMaple slot; its asymptote at BGI 1000 is about 15.55.
            /// </summary>
            public static double PredictHeight_SugarMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (13.0854865955844 + 2.45951700832632 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.054321121138296) + (0.00906722458905692) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000269420831987006) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.895256035885814))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.53370183539586 + (0.482534366825250) * Est_HT + (-(0.0994897469036096)) * LHT +
                             (0.0277500442110033) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Serves WhiteAsh and GreenAsh in NB; its asymptote at BGI 1000 is about 17.75.
            /// </summary>
            public static double PredictHeight_WhiteAsh(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (15.5864578211321 + 2.16005532936063 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0579278901330232) + (0.00916879178304541) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000115180382010610) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.850410227204625))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.465368363755144 + (0.594289417730571) * Est_HT + (0.0777317398235722) * LHT +
                             (0.0196979240556806) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// WhiteCedar slot; its asymptote at BGI 1000 is about 15.80.
            /// </summary>
            public static double PredictHeight_WhiteCedar(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (14.3706572776957 + 1.42857924762728 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0253600676155519) + (0.00320223084657224) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000850934626746934) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.01626883099779))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.112467457376057 + (0.737062907169051) * Est_HT + (0.0744571719160307) * LHT +
                             (0.0127553432634185) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// WhitePine slot with a large asymptote of 42.07 that barely moves with BGI, and a
            /// negative blend intercept of -1.064.
            /// </summary>
            public static double PredictHeight_WhitePine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (42.0695882542745 + 0.370895607290024 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.00721430107611986) + (0.00208762702323371) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000277022639129637) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.10003350841213))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(1.06363943435018) + (0.745909416445947) * Est_HT + (0.288481778916033) * LHT +
                             0.00486999892356953 * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// WhiteSpruce slot with a fixed asymptote of 28 and a dbh exponent of 1.18.
            /// </summary>
            public static double PredictHeight_WhiteSpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 +
                                 (28 * (1 - Math.Exp(-1 * ((0.00969836933127446) + (0.00135187267981090) *
                                                           Math.Log(tree.BAL * baExp + 1) + (0.000109414539730286) *
                                                           tree.Stand.BasalArea * baExp) *
                                                     Math.Pow(dbh, (1.18331324563333)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.914403661278029 + (0.513683597128875) * Est_HT + (0.109389109309150) * LHT +
                             (0.0237641658091459) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// YellowBirch slot; its asymptote at BGI 1000 is about 13.78.
            /// </summary>
            public static double PredictHeight_YellowBirch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (11.053129456831 + 2.72308522508694 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0602663048487347) + (0.00899726398402277) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000176039056263272) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.839759775353521))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.52982428327174 + (0.551676618268485) * Est_HT + (0.0159086792127461) * LHT +
                             (0.0219494744245223) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Maple-group curve for NB; its asymptote at BGI 1000 is about 15.09.
            /// </summary>
            public static double PredictHeight_Acer(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (12.4012043094097 + 2.68403064230658 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0480713977823227) + (0.00885543571592867) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000160193611281680) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.887791217451934))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.984954149926077 + (0.630688812402663) * Est_HT + (0.0326249180511717) * LHT +
                             (0.0179841838494001) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Ash slot in NB; its asymptote at BGI 1000 is about 16.35.
            /// </summary>
            public static double PredictHeight_Ash(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (13.7688437899099 + 2.58365078077396 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0609141785877779) + (0.00801669834042737) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000124463418872709) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.856466907272537))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.30769206054800 + (0.584899224076883) * Est_HT + (-(0.010181952182527)) * LHT +
                             (0.0222274359768069) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Birch-group curve for NB; its asymptote at BGI 1000 is about 14.22.
            /// </summary>
            public static double PredictHeight_Birch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (11.6962496116013 + 2.52386466218779 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0520677445035688) + (0.00722868838073237) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000330271000150749) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.884541285229071))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.420787400812736 + (0.664986268761516) * Est_HT + (0.124614959732182) * LHT +
                             (0.0131564108287332) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Cherry-group curve for NB; its asymptote at BGI 1000 is about 13.51.
            /// </summary>
            public static double PredictHeight_Cherry(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (12.323660838736 + 1.18217012441014 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0648751678291391) + (0.00844307986665962) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000676589826857297) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.858271598863933))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.05078375415524 + (0.637396106888532) * Est_HT + (-(0.0351113027727454)) * LHT +
                             (0.0259763103932022) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Larch slot. Its coefficients are identical to those of PredictHeight_EasternLarch in
            /// this class, so Tamarack and Larch give the same heights in NB.
            /// </summary>
            public static double PredictHeight_Larch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (23.7127446876518 + 2.86391470448656 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0231794449123560) + (0.00342520243770599) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000179585525064347) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.932387382816224))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.469937945753707) + (0.746592878279605) * Est_HT + (0.231767168060712) * LHT +
                             0.00726312805228643 * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Other-hardwood curve for NB with a negative basal-area coefficient and a large BAL
            /// coefficient of 0.0195.
            /// </summary>
            public static double PredictHeight_OH(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (8.5385002370139 + 2.46342319552453 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0555221427206846) + (0.019455509869041) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.000734749028485053)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.899974237582825))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.65665538008391 + (0.577843682271084) * Est_HT + (-(0.0863271496292626)) * LHT +
                             (0.0278168563499334) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Fixed asymptote of 32.76 with log offset 10. At BAL 0, R = -0.00617 + 0.00749 *
            /// 2.303, about 0.01108.
            /// </summary>
            public static double PredictHeight_Pine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 +
                                 ((32.7588319653614) * (1 - Math.Exp(-1 * ((-(0.00617206357895160)) +
                                                                           (0.00749291335826856) *
                                                                           Math.Log(tree.BAL * baExp + 10)) *
                                                                     Math.Pow(dbh, (1.15809778767645)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.359748296955792) + (0.586057397554352) * Est_HT + (0.366951536085800) * LHT +
                             (0.00809833069947671) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Serves Poplar and BalsamPoplar in NB; its asymptote at BGI 1000 is about 22.77.
            /// </summary>
            public static double PredictHeight_Poplar(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (21.0781006582131 + 1.68905373042376 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0380602896228112) + (0.00437207769784093) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000205731208557168) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.933793957668888))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.0627564028195616 + (0.689958054364066) * Est_HT + (0.208245906337542) * LHT +
                             (0.00981372404822916) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Serves ChokeCherry, Apple, Dogwood, Hawthorn and Unknown in NB. The BAL term is
            /// written as a subtraction, which is the same as a negative coefficient.
            /// </summary>
            public static double PredictHeight_SmallTree(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (11.0816495625353 + 0.834580071740372 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * (0.0843173526378955 - 0.00269620181907563 *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000427065724737968) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.04721539162340))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.647575213798082 + (0.933372993084844) * Est_HT + (-(0.0564481356174114)) * LHT +
                             (0.00592710199934339) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Spruce slot with a fixed asymptote of 37.28 and log offset 10. At BAL 0, R is about
            /// 0.00213 + 0.00920 = 0.01133.
            /// </summary>
            public static double PredictHeight_Spruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 +
                                 ((37.2786194990774) * (1 - Math.Exp(-1 * ((0.00212900979132736) +
                                                                           (0.00399520909039775) *
                                                                           Math.Log(tree.BAL * baExp + 10)) *
                                                                     Math.Pow(dbh, (1.11789995657462)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.273161532020767) + (0.684607085477322) * Est_HT + (0.246508741707721) * LHT +
                             (0.0079412696938357) * Est_HT * LHT;
                }
                return Est_HT;
            }
            #endregion
        }

        /// <summary>
        /// Maine equations in the two shared forms. The ME table takes NorwaySpruce, JackPine,
        /// MountainMaple, MountainAsh, Alder and Serviceberry from the region-wide class, which is
        /// why this class has no methods for them.
        /// </summary>
        private static class HeightEquationsME
        {
            /// <summary>
            /// AmericanBeech slot; its basal-area coefficient is nearly zero (0.0000185), so R
            /// depends mainly on the base rate and BAL.
            /// </summary>
            public static double PredictHeight_AmericanBeech(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (18.581321664073 + 1.54482977191121 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.049924183807798) + (0.00362998518082347) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000184720860439360) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.807082482517668))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 3.59178784728389 + (0.390852491708067) * Est_HT + (-(0.180058693938181)) * LHT +
                             (0.0366822773025001) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// BalsamPoplar slot, the only zone-specific balsam poplar curve used by a zone table.
            /// Its asymptote at BGI 1000 is about 15.88.
            /// </summary>
            public static double PredictHeight_BalsamPoplar(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (14.4567581719501 + 1.42730030205909 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0462671250466312) + (0.00276725615273541) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000147430214122853) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.997010557396686))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.884634616495318 + (0.642195553989876) * Est_HT + 0.082692835122094 * LHT +
                             (0.0167469015533390) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// BigtoothAspen slot; its asymptote at BGI 1000 is about 15.36.
            /// </summary>
            public static double PredictHeight_BigAspen(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (12.6210729962746 + 2.73625699126238 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0473739224308390) + (0.00317640685923823) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000195085942971156) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.963291015414099))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.32619874584638 + (0.565811637080626) * Est_HT + 0.222267046478786 * LHT +
                             (0.0108173208565550) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// BlackAsh slot; its asymptote at BGI 1000 is about 10.43.
            /// </summary>
            public static double PredictHeight_BlackAsh(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (8.27231944755449 + 2.16128715618093 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0672996492077339) + (0.00573696461633176) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000400289904068518) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, 0.863451027284082)));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 3.31028198605941 + (0.310204487460563) * Est_HT + (-(0.161518208110352)) * LHT +
                             (0.0461769282348322) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// BlackCherry slot with a negative BAL coefficient and a negative blend intercept of
            /// -0.197.
            /// </summary>
            public static double PredictHeight_BlackCherry(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (8.88983218953703 + 2.15857902965288 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0552472356025406) + (-(0.000276941737674372)) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000765840263262291) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.881972522519862))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.197261391746900) + (0.677169707531909) * Est_HT + (0.186317714558287) * LHT +
                             (0.00990502901934849) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// BlackSpruce slot with a fixed asymptote of 18.51 and log offset 10. At BAL 0, R is
            /// about 0.00512 + 0.01155 = 0.01667.
            /// </summary>
            public static double PredictHeight_BlackSpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 +
                                 ((18.5130088337017) * (1 - Math.Exp(-1 * ((0.00511704617645842) +
                                               (0.00501668116470183) * Math.Log(tree.BAL * baExp + 10)) *
                                                                       Math.Pow(dbh, (1.39362909761496)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.0757305617735357 + (0.638078051427952) * Est_HT + (0.215279644202441) * LHT +
                             (0.0119000603113991) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// EasternHemlock slot with a fixed asymptote of 33.20 and log offset 10. At BAL 0, R
            /// is about 0.01262 + 0.00637 = 0.01899.
            /// </summary>
            public static double PredictHeight_EasternHemlock(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (33.1997141348783) * (1 - Math.Exp(-1 *
                        ((0.0126220024493418) + (0.00276482431927921) * Math.Log(tree.BAL * baExp + 10)) *
                        Math.Pow(dbh, (0.969166157207385))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.58490182941897 + (0.603635067838383) * Est_HT + (-(0.125888383294816)) * LHT +
                             (0.0224196726239334) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Tamarack slot; its asymptote at BGI 1000 is about 20.62.
            /// </summary>
            public static double PredictHeight_EasternLarch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (19.6208458657764 + 0.996942123171498 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0188400258196042) + (0.00267534767561112) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000235408099473278) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.18175420768455))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.770036625335259 + (0.495040782961384) * Est_HT + (0.260802830635183) * LHT +
                             (0.0168868135511412) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Fir slot whose asymptote barely moves with BGI (coefficient 0.216): 16.97 at BGI 0.
            /// </summary>
            public static double PredictHeight_Fir(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (16.973819144496 + 0.216487124793570 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0244639498160260) + (0.00343181036558755) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000136135933965172) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.19203291442129))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.476945278789267 + (0.675939098824051) * Est_HT + (0.0297526581475442) * LHT +
                             (0.0193901038396121) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// GrayBirch slot whose blend keeps most of H (0.848) and has a slightly negative
            /// intercept.
            /// </summary>
            public static double PredictHeight_GreyBirch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (8.60991736628625 + 1.15727151656625 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0606099580876487) + (0.00798007210008998) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000744894706510150) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.12847349147903))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.0457205322663812) + (0.847718943292226) * Est_HT + (0.0830965012138948) * LHT +
                             (0.00588343695554709) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Shared by both hornbeam slots in ME. Its basal-area coefficient is negative, and its
            /// asymptote barely moves with BGI.
            /// </summary>
            public static double PredictHeight_Ironwood(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (18.158327356367 + 0.244149156594923 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.085593225888452) + (0.00336441556073542) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.000206470835552123)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.839454945426235))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.71205838131391 + (0.640168523800007) * Est_HT + (-(0.0913274298613439)) * LHT +
                             (0.0227659290639735) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// WhiteBirch slot with a blend intercept of -1.095 and a small interaction of 0.0027.
            /// </summary>
            public static double PredictHeight_PaperBirch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (8.72628560370166 + 3.01386014095663 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0605470572093789) + (0.00579154711771644) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000152913049692055) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.887709006022318))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(1.09515546224322) + (0.760444465488274) * Est_HT + (0.300680123425308) * LHT +
                             0.00273443985798413 * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// PinCherry slot whose interaction term is tiny and negative. For H 8 and LHT 12, the
            /// blend gives -0.561 + 7.140 + 1.787 - 0.002, about 8.36.
            /// </summary>
            public static double PredictHeight_PinCherry(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (5.25205024604092 + 2.37120447206615 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0662477898193525) + (0.0105531181864223) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000833952808798736) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.897587620018917))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.561127134382944) + (0.892444954469416) * Est_HT + (0.148927889612616) * LHT +
                             (-(0.0000182455732406208)) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// QuakingAspen slot; its asymptote at BGI 1000 is about 22.27.
            /// </summary>
            public static double PredictHeight_QuakingAspen(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (21.4612309244232 + 0.806182721029509 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0546865772692138) + (0.00457449748900624) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000250887993146679) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.888764266200121))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.530828489294887 + (0.681230574977506) * Est_HT + (0.168713746473967) * LHT +
                             (0.0100541574908651) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// RedMaple slot; its asymptote at BGI 1000 is about 16.01.
            /// </summary>
            public static double PredictHeight_RedMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (14.0596628349566 + 1.95395111086773 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0605687895023463) + (0.00480014799439387) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000115014794304964) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.874189780428412))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.00716098569127 + (0.6288689360816) * Est_HT + (0.0780417773525296) * LHT +
                             (0.015816395348936) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// RedOak slot with an almost zero basal-area coefficient of 0.0000048 and a large
            /// blend intercept of 4.70.
            /// </summary>
            public static double PredictHeight_RedOak(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (16.1118024775959 + 1.48927766336221 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0471895781638233) + (0.00330986797518464) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.00000475259709008388) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.00296153836000))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 4.70360269939816 + (0.348259008880307) * Est_HT + (-(0.0936885964253901)) * LHT +
                             (0.0284584846956341) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// RedPine slot with a dbh exponent of 1.43. The blend weights LHT (0.653) above H
            /// (0.342).
            /// </summary>
            public static double PredictHeight_RedPine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (21.8558342936942 + 0.831343796528252 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.00325643463447083) + (0.000789123552659106) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000787988773628934) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.43003137266573))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.339515959540809) + (0.342448333227875) * Est_HT + 0.653426865774149 * LHT +
                             (0.00387133134791197) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// RedSpruce slot with a fixed asymptote of 23.34 and log offset 10. At BAL 0, R is
            /// about 0.01057 + 0.01984 = 0.03041.
            /// </summary>
            public static double PredictHeight_RedSpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (23.3426419904484) * (1 - Math.Exp(-1 *
                                                                          ((0.0105692844695764) +
                                                                           (0.00861471911892258) *
                                                                           Math.Log(tree.BAL * baExp + 10)) *
                                                                          Math.Pow(dbh, (1.04264874744986))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(1.02497338703917) + (0.635498361381694) * Est_HT + (0.223392634106908) * LHT +
                             (0.0147136225537535) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// StripedMaple slot with a negative basal-area coefficient and a base rate of 0.0958.
            /// </summary>
            public static double PredictHeight_StripedMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (8.44408096465840 + 1.53861091084167 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0957926487833781) + (0.0111658370283182) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.000143933065452719)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.822487565432690))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.51892136848689 + (0.542673697990447) * Est_HT + (-(0.177264912274109)) * LHT +
                             (0.0325773328620698) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// SugarMaple slot with a slightly negative basal-area coefficient; its asymptote at
            /// BGI 1000 is about 19.05.
            /// </summary>
            public static double PredictHeight_SugarMaple(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (18.1409995913681 + 0.904176531176726 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0581885450060646) + (0.00353287080795034) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.0000335946170981509)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.945594578201284))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 4.29777470251251 + (0.376783207064585) * Est_HT + (-(0.157878220081948)) * LHT +
                             (0.0318503075830975) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Serves WhiteAsh and GreenAsh in ME. Its basal-area coefficient is slightly negative.
            /// </summary>
            public static double PredictHeight_WhiteAsh(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (16.8785693012135 + 2.51053488202664 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0535065411055290) + (0.00317455564957033) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.0000351463792664303)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.874302362297415))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.35289294173020 + (0.574782412703269) * Est_HT + (-(0.014074745737766)) * LHT +
                             (0.0191526526410161) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// WhiteCedar slot; its asymptote at BGI 1000 is about 15.36.
            /// </summary>
            public static double PredictHeight_WhiteCedar(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (13.9576174257087 + 1.40482418414418 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0275853383797094) + (0.000968270161057499) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000826064860270603) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.01038825956789))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.284841953855272 + (0.776654379885911) * Est_HT + (0.0425024435186059) * LHT +
                             (0.0122023498889902) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// WhitePine slot with a fixed asymptote of 33.25 and log offset 10. At BAL 0, R is
            /// about 0.00775 + 0.01272 = 0.02047.
            /// </summary>
            public static double PredictHeight_WhitePine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 +
                                 ((33.2540931367432) *
                                  (1 - Math.Exp(-1 * ((0.00774516873977799) + (0.00552413227482475) *
                                                      Math.Log(tree.BAL * baExp + 10)) *
                                                Math.Pow(dbh, (0.999367954659169)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.211631625527881 + (0.553577721393108) * Est_HT + (0.244822157102226) * LHT +
                             0.0121610250717354 * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// WhiteSpruce slot with a large asymptote of 32.30 that barely moves with BGI.
            /// </summary>
            public static double PredictHeight_WhiteSpruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (32.2964738971291 + 0.524767714575239 * tree.Stand.BGI / 1000) * 1 *
                                (1 -
                                 Math.Exp(-1 * ((0.014893410038364) + (0.000968716636808028) *
                                                Math.Log(tree.BAL * baExp + 1) + (0.0000844760538534426) *
                                                tree.Stand.BasalArea * baExp) *
                                          Math.Pow(dbh, (1.02912406925614))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.37642238533791 + (0.592575238111932) * Est_HT + (0.0241714467798695) * LHT +
                             (0.0206636528443350) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// YellowBirch slot with a slightly negative basal-area coefficient; its asymptote at
            /// BGI 1000 is about 15.50.
            /// </summary>
            public static double PredictHeight_YellowBirch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (14.121325476439 + 1.38288918844646 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0684096540381005) + (0.00541877674360103) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.0000504219236276967)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.873369905305137))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.68091274022954 + (0.449879008325840) * Est_HT + (-(0.0618787636304618)) * LHT +
                             0.0295073704674802 * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Maple-group curve for ME; its asymptote at BGI 1000 is about 17.62.
            /// </summary>
            public static double PredictHeight_Acer(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (15.9610489569759 + 1.66108320788653 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0592477709459803) + (0.00449270197790127) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000493675258592679) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.880497939976573))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 1.59303379198443 + (0.575922553198909) * Est_HT + (0.0382655929686142) * LHT +
                             (0.0189282984334943) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Ash slot in ME. Its BGI coefficient of 5.42 is large relative to its intercept,
            /// giving an asymptote of about 13.08 at BGI 1000.
            /// </summary>
            public static double PredictHeight_Ash(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (7.65596111389752 + 5.41956616299023 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0481400070197061) + (0.00253029226980783) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.0000242387355256147)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.830308376902825))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.150374648510385) + (0.661959952364470) * Est_HT + (0.191158593177185) * LHT +
                             (0.0112913632875148) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Birch-group curve for ME; its asymptote at BGI 1000 is about 12.48.
            /// </summary>
            public static double PredictHeight_Birch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (10.2996788080383 + 2.18080179377253 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0654540685677935) + (0.00591297092466794) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000159866090553973) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.901346429060695))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.591255590595014 + (0.636915093632138) * Est_HT + (0.132537322441326) * LHT +
                             (0.0139976794098852) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Cherry-group curve for ME; its asymptote at BGI 1000 is about 11.16.
            /// </summary>
            public static double PredictHeight_Cherry(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (9.31564886445072 + 1.84150847521167 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0710572884902120) + (0.00307099611603626) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000928509717894606) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.821069451945865))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.751037009972553 + (0.674929762295568) * Est_HT + (0.0623282104274588) * LHT +
                             (0.0147240511224202) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Larch slot; its asymptote at BGI 1000 is about 21.93.
            /// </summary>
            public static double PredictHeight_Larch(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (21.2024833338708 + 0.731263136894850 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0181028465685167) + (0.00267122949374509) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000228995365802413) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.17368447148451))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.893023885720429 + (0.489932326933017) * Est_HT + 0.243841617971005 * LHT +
                             (0.0175123600083137) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Oak slot with a blend intercept of 4.56; its coefficients are close to those of
            /// PredictHeight_RedOak.
            /// </summary>
            public static double PredictHeight_Oak(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (16.6359294203792 + 1.35558185990925 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0464176092150446) + (0.00300048936174747) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.0000506487004165002) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (1.00184181841535))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 4.56289327012915 + (0.360369657842376) * Est_HT + (-(0.0897770078426642)) * LHT +
                             (0.0279542846174642) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// OtherHardwood slot with a fixed asymptote of 19.87 and log offset 10. At BAL 0, R is
            /// about 0.07117 + 0.01537 = 0.08653.
            /// </summary>
            public static double PredictHeight_OH(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 +
                                 ((19.8736366687548) * (1 - Math.Exp(-1 * ((0.0711687682274561) +
                                                                           (0.00667321747331949) *
                                                                           Math.Log(tree.BAL * baExp + 10)) *
                                                                     Math.Pow(dbh, (0.784457530422038)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 4.99430168847477 + (0.240317956937290) * Est_HT + (-(0.315581509756749)) * LHT +
                             (0.0504546952626255) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Pine-group curve with a fixed asymptote of 32.95 and log offset 10. At BAL 0, R is
            /// about 0.00534 + 0.01235 = 0.01769.
            /// </summary>
            public static double PredictHeight_Pine(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 +
                                ((32.9536122639148) * (1 - Math.Exp(-1 * ((0.00534048274535464) +
                                                                            (0.00536277258062220) *
                                                                            Math.Log(tree.BAL * baExp + 10)) *
                                                                      Math.Pow(dbh, (1.03795168039241)))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.127326391541856) + (0.546081670320095) * Est_HT + (0.300414536450055) * LHT +
                             (0.0107150662477301) * Est_HT * LHT;
                }
                return Est_HT;
            }
            /// <summary>
            /// Poplar slot; its asymptote at BGI 1000 is about 19.17.
            /// </summary>
            public static double PredictHeight_Poplar(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (17.7493706815481 + 1.41776658228697 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0511502541290966) + (0.00409410791308587) *
                                                    Math.Log(tree.BAL * baExp + 1) + (0.000291591667759798) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.926141238625189))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 0.987206241734129 + (0.613515029041497) * Est_HT + (0.172358385750880) * LHT +
                             (0.0123918839163200) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Serves ChokeCherry, Apple, Dogwood, Hawthorn and Unknown in ME. Its basal-area
            /// coefficient is negative.
            /// </summary>
            public static double PredictHeight_SmallTree(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (7.97291360876145 + 1.58876218419035 * tree.Stand.BGI / 1000) * 1 *
                                (1 - Math.Exp(-1 * ((0.0874176414582262) + (0.0119645732123647) *
                                                    Math.Log(tree.BAL * baExp + 1) + (-(0.000210815583309546)) *
                                                    tree.Stand.BasalArea * baExp) *
                                               Math.Pow(dbh, (0.858387790939100))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = 2.05269116574378 + (0.600944539219030) * Est_HT + (-(0.141337031523188)) * LHT +
                             (0.0281222574816425) * Est_HT * LHT;
                }
                return Est_HT;
            }

            /// <summary>
            /// Spruce slot with a fixed asymptote of 23.81 and log offset 10. At BAL 0, R is about
            /// 0.01026 + 0.01876 = 0.02903.
            /// </summary>
            public static double PredictHeight_Spruce(AcadianTree tree, double dbh, double baExp, double LHT)
            {
                double Est_HT = 1.3 + (23.8108230713427) * (1 - Math.Exp(-1 * ((0.0102610564071946) +
                                                                               (0.00814919762278358) *
                                                                               Math.Log(tree.BAL * baExp + 10)) *
                                                                         Math.Pow(dbh, (1.04552515161070))));

                if (!(Double.IsNaN(LHT)) & dbh > 5 & dbh < 50)
                {
                    Est_HT = -(0.732889021134084) + (0.638058197972447) * Est_HT + (0.206339432530308) * LHT +
                             (0.0146514596807566) * Est_HT * LHT;
                }
                return Est_HT;
            }
        }
        #endregion
    }
}
