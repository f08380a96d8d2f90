/*
 * Extends the generic stand with Acadian site inputs, Acadian competition measures and Acadian
 * self-thinning. Each tree horizontal-environment update walks the trees once. It keeps running
 * sums of relative density, and of softwood and hardwood basal area and crown competition factor,
 * and gives each tree the sums reached before its diameter step. The snag pass does the same over
 * live and dead stems sorted by descending diameter, but writes only to dead ones. SelfThin sets
 * the private site class on cycle 0, applies poor-site growth and mortality penalties on each
 * call, and then enforces two stocking lines built from the stand model's A-line.
 */
using SOLTAZO.AcadianModels.STAMAN;
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Stocking;
using System;
using System.ComponentModel;
using System.Linq;

namespace SOLTAZO.AcadianModels
{
    /// <summary>
    /// An Acadian variant implementation of a <see cref="Stand"/>.
    /// </summary>
    public sealed class AcadianStand :
        Stand<AcadianStandModel, AcadianStand, AcadianTree>
    {
        /// <summary>
        /// Site productivity code that SetSiteClass writes on cycle 0 and every SelfThin call
        /// reads: 0 is normal, -1 poor and -2 very poor. It keeps its default 0 until SelfThin
        /// first runs with Cycle 0.
        /// </summary>
        private int siteClass;

        /// <summary>
        /// Gets or sets an Acadian climate index.
        /// </summary>
        [Commandable("Acadian model Climate Index. Index ranges from 0-45. \r\n                       See also: http://www.umaine.edu/cfru/publications/AR_2010_web.pdf")]
        [DataBind(DefaultValue = 13.5)]
        public double ClimateIndex { get; set; }

        [Commandable("Biomass Growth Index. Variant default = 3500 (mid-point in data). \r\n                       See also: http://www.growth-index.example/bgi.php")]
        [DataBind(DefaultValue = 3500)]
        public double BGI { get; set; }

        /// <summary>
        /// Only when this is true does SetSiteClass test species composition and volume. Otherwise
        /// the site class stays 0 and SelfThin applies no site penalties.
        /// </summary>
        [Commandable("Site is poor or very poor (bogs, barrens, high-elevation, and other marginal forest land).")]
        [DataBind(DefaultValue = false)]
        public bool PoorSite { get; set; }

        [DataBind(DefaultValue = AcadianZones.NB)]
        [Description("Acadian political zones.")]
        public AcadianZones Zone { get; set; }

        [Commandable("Management type group. May influence growth and mortality rates.")]
        [DataBind(DefaultValue = AcadianManagement.None)]
        public AcadianManagement Management { get; set; }

        /// <summary>
        /// Gets the stand hardwood basal area.
        /// </summary>
        public double BasalArea_Hardwood { get; private set; }

        [DataBind(DefaultValue = NbClimateZones.Lowlands)]
        [Description("New Brunswick climate zones defined for STAMAN (Default = Southern). \r\n                       Influences STAMAN static height prediction.")]
        public NbClimateZones NbClimate { get; set; }

        [DataBind(DefaultValue = NbSiteClasses.Moderate)]
        [Description("New Brunswick site classes defined for STAMAN (Default = Moderate). \r\n                       Influences STAMAN static height prediction and also growth and mortality rates.")]
        public NbSiteClasses NbSite { get; set; }

        /// <summary>
        /// Initializes base-class agnostic, non-default stand properties.
        /// </summary>
        protected override void Initialize()
        {
            // Assigns the starting site inputs in code: growth index, climate index and zone, and
            // the New Brunswick climate and site classes.
            BGI = 3500.0;
            ClimateIndex = 13.5;
            Zone = AcadianZones.NB;
            NbClimate = NbClimateZones.Uplands;
            NbSite = NbSiteClasses.Moderate;
        }

        /// <inheritdoc />
        protected override void UpdateTreeHorizontalEnvironment()
        {
            base.UpdateTreeHorizontalEnvironment();

            // The minimum-DBH trackers start at double.MaxValue, so the first tree overall and the
            // first tree of each group always open a new size step.
            double sw_MinDBH = double.MaxValue,
                   sw_BA = 0.0,
                   sw_CCF = 0.0,
                   sw_largerBA = 0.0,
                   sw_largerCCF = 0.0,
                   hw_MinDBH = double.MaxValue,
                   hw_BA = 0.0,
                   hw_CCF = 0.0,
                   hw_largerBA = 0.0,
                   hw_largerCCF = 0.0,
                   tree_MinDBH = double.MaxValue;
            float rank = 0f,
                  cumulativeRelativeDensity = 0f;
            // The cast throws InvalidCastException unless the stand's stocking implements additive
            // stocking, because each tree's factor is needed below.
            var additiveStocking = (IAdditiveStocking)Stocking;

            foreach (var tree in Trees)
            {
                // When a harvest is scheduled, competition is built from the stems left after the
                // cut rather than the current stems.
                var stems = HasScheduledHarvest ? tree.StemsAfterCut() : tree.Stems;

                // A tree whose DBH falls below every DBH seen so far gets the density of all
                // earlier trees, not counting itself. Trees of equal DBH share a rank. Example:
                // DBH 30, 30 and 20, each adding 0.1, give RDL 0, 0 and 0.2. The larger-tree
                // values depend on the order in which Trees enumerates.
                if (tree.DBH < tree_MinDBH)
                {
                    // set the rank to the current # trees cranking ASI before updating it,
                    // to avoid inclusion.
                    tree_MinDBH = tree.DBH;
                    rank = cumulativeRelativeDensity;
                    // Any accumulated rank above 10 is stored as 1 rather than as its real value.
                    if (rank > 10f) rank = 1f;
                }
                tree.RDL = rank;

                // Each tree adds its stocking factor times its stems, divided by the stand's
                // maximum stocking, after its own rank has been taken.
                cumulativeRelativeDensity = cumulativeRelativeDensity + (float)(additiveStocking.GetStockingFactor(tree) * stems / Stocking.Maximum);
                
                // Softwood and hardwood sums are kept apart. A group's larger-tree value moves up
                // to the group total only when a smaller DBH appears within that group, so equal
                // diameters in one group share a value.
                if (tree.Species.IsGymnosperm)
                {
                    // softwood member
                    if (tree.DBH < sw_MinDBH)
                    {
                        sw_largerBA = sw_BA;
                        sw_largerCCF = sw_CCF;
                        sw_MinDBH = tree.DBH;
                    }
                    sw_BA += tree.BA * stems;
                    sw_CCF += tree.CCF * stems;
                }
                else
                {
                    // hardwood member
                    if (tree.DBH < hw_MinDBH)
                    {
                        hw_largerBA = hw_BA;
                        hw_largerCCF = hw_CCF;
                        hw_MinDBH = tree.DBH;
                    }
                    hw_BA += tree.BA * stems;
                    hw_CCF += tree.CCF * stems;
                }

                // assign balance measures
                tree.AC_BAL_SW = (float)sw_largerBA;
                tree.AC_CCFL_SW = (float)sw_largerCCF;
                // For a softwood tree, the hardwood values are whatever the last hardwood size
                // step recorded, because those variables change only inside the hardwood branch.
                // The same holds the other way round.
                tree.AC_BAL_HW = (float)hw_largerBA;
                tree.AC_CCFL_HW = (float)hw_largerCCF;
            }

            // Total hardwood basal area over all trees, weighted by stems, using after-cut stems
            // when a harvest is scheduled.
            BasalArea_Hardwood = hw_BA;
        }

        /// <inheritdoc />
        protected override void UpdateSnagHorizontalEnvironment()
        {
            base.UpdateSnagHorizontalEnvironment();

            // bail early if this isn't the initial dispatch (invoking each and every Snag occurs then).
            if (Cycle != 0 && Snags.Count == 0)
            {
                // After cycle 0 the pass is skipped when there are no snags. On cycle 0 it always
                // runs.
                return;
            }

            double sw_MinDBH = double.MaxValue,
                   sw_BA = 0.0,
                   sw_CCF = 0.0,
                   sw_largerBA = 0.0,
                   sw_largerCCF = 0.0,
                   hw_MinDBH = double.MaxValue,
                   hw_BA = 0.0,
                   hw_CCF = 0.0,
                   hw_largerBA = 0.0,
                   hw_largerCCF = 0.0,
                   tree_MinDBH = double.MaxValue,
                   stems = 0.0;
            float rank = 0f,
                  cumulativeRelativeDensity = 0f;
            var additiveStocking = (IAdditiveStocking)Stocking;

            // Live trees and snags are merged with Union, which drops duplicates by equality, and
            // then sorted largest DBH first. Each dead stem is thereby ranked against everything
            // larger, whether live or dead.
            foreach (var tree in (from x in Trees.Union(Snags).ToList() orderby x.DBH descending select x))
            {
                stems = HasScheduledHarvest ? tree.StemsAfterCut() : tree.Stems;

                if (tree.DBH < tree_MinDBH)
                {
                    tree_MinDBH = tree.DBH;
                    rank = cumulativeRelativeDensity;
                    if (rank > 10f) rank = 1f;
                }
                // Only dead stems, those with Died above 0, receive rank and balance values. Live
                // trees are left as the tree pass set them.
                if (tree.Died > 0) tree.RDL = rank;

                // Live trees still add to the running density and the group sums, so a snag's
                // values include larger live competitors.
                cumulativeRelativeDensity = cumulativeRelativeDensity + (float)(additiveStocking.GetStockingFactor(tree) * stems / Stocking.Maximum);

                if (tree.Species.IsGymnosperm)
                {
                    // softwood member
                    if (tree.DBH < sw_MinDBH)
                    {
                        sw_largerBA = sw_BA;
                        sw_largerCCF = sw_CCF;
                        sw_MinDBH = tree.DBH;
                    }
                    sw_BA += tree.BA * stems;
                    sw_CCF += tree.CCF * stems;
                }
                else
                {
                    // hardwood member
                    if (tree.DBH < hw_MinDBH)
                    {
                        hw_largerBA = hw_BA;
                        hw_largerCCF = hw_CCF;
                        hw_MinDBH = tree.DBH;
                    }
                    hw_BA += tree.BA * stems;
                    hw_CCF += tree.CCF * stems;
                }

                // assign balance measures
                if (tree.Died > 0)
                {
                    tree.AC_BAL_SW = (float)sw_largerBA;
                    tree.AC_CCFL_SW = (float)sw_largerCCF;

                    tree.AC_BAL_HW = (float)hw_largerBA;
                    tree.AC_CCFL_HW = (float)hw_largerCCF;
                }
            }
        }

        /// <inheritdoc />
        protected override IStockingLimit GetStockingRelationship()
        {
            // before we return the Max_1 relationship, we can adjust the ALine here, so that all 
            // self thinning types also use our fudge
            var limit = AcadianStockingLineBuilder.GetMaxStandDensityRelationship_1cm(this);
            // A positive model A-line replaces the builder's value on the 1 cm line. A value of 0
            // or less keeps the builder's own A-line.
            if (Model.ALine > 0.0)
            {
                limit.ALine = Model.ALine;
            }
            return limit;
        }

        /// <inheritdoc />
        protected override void SelfThin()
        {
            // The site class is worked out once, on the first cycle, and reused by every later
            // call.
            if (Cycle == 0)
            {
                SetSiteClass();
            }
            // The penalties run on every call and before the early exit. They therefore apply even
            // when the stand stops at the check that Density is at most 10000 and BasalArea at
            // most 40 × ALine (34 at the default 0.85). Example on a poor site: a mortality rate
            // of 0.8 becomes min(1.2, 1) = 1, and increments shrink by a quarter.
            if (siteClass == -1)
            {
                // limit...growth and high mortality on low sites (but not on base site for NB).
                foreach (var tree in Trees)
                {
                    tree.DBHIncrement *= 0.75;
                    tree.HeightIncrement *= 0.75;
                    tree.MortalityRate = Math.Min((tree.MortalityRate * 1.5), 1.0);
                }
                // Recruits may be null. When present, each recruit gets a flat mortality rate that
                // replaces its rate instead of scaling it.
                if (Recruits != null)
                {
                    foreach (var recruit in Recruits)
                    {
                        recruit.MortalityRate = 0.05;
                    }
                }
            }
            else if (siteClass == -2)
            {
                // limit even further...growth and more mortality on very low sites.
                foreach (var tree in Trees)
                {
                    tree.DBHIncrement *= 0.5;
                    tree.HeightIncrement *= 0.5;
                    tree.MortalityRate = Math.Min((tree.MortalityRate * 2.0), 1.0);
                }
                if (Recruits != null)
                {
                    foreach (var recruit in Recruits)
                    {
                        recruit.MortalityRate = 0.15;
                    }
                }
            }

            // at this point, we can decide we don't need to self thin at all.
            if (Density <= 10000.0 && BasalArea <= 40.0 * Model.ALine)
            {
                // NOP!!
                return;
            }

            // we know we will self thin by this point, so we can call the base class method to fall through
            // if we do need to remove some trees before we check ourselves again.
            base.SelfThin();

            // setup the line(s) we must respect.
            var maximum_8p5cm = AcadianStockingLineBuilder.GetMaxStandDensityRelationship_8p5cm(this);
            // The stand-density line at 8.5 cm and the basal-area line are enforced after
            // base.SelfThin has run.
            var maximum_BA = AcadianStockingLineBuilder.GetMaxBasalAreaRelationship(this);

            if (Model.ALine > 0.0)
            {
                maximum_8p5cm.ALine = Model.ALine;
                // The basal-area line is set 0.1 above the density line. Example: ALine 0.85 gives
                // 0.85 and 0.95.
                maximum_BA.ALine = Model.ALine + 0.1;
                var RD = Stocking.GetRelativeDensity(Trees);
                // Relative density is measured on current trees after base thinning. On a poor
                // site below the A-line both lines drop by 15%, for example to 0.7225 and 0.8075.
                if (siteClass == -1 && RD < Model.ALine)
                {
                    maximum_8p5cm.ALine *= 0.85;
                    maximum_BA.ALine *= 0.85;
                }
                else if (siteClass == -2 && RD < 0.6)
                {
                    // On a very poor site the 30% cut applies only while relative density is under
                    // a fixed 0.6, independent of the A-line.
                    maximum_8p5cm.ALine *= 0.7;
                    maximum_BA.ALine *= 0.7;
                }
            }

            // enforce the limits on the stand.
            maximum_8p5cm.Enforce(this);
            // The density line is enforced first, so the basal-area line acts on the stand that
            // the first enforcement leaves.
            maximum_BA.Enforce(this);
        }

        /// <summary>
        /// Classifies the site from its composition and volume, and is used only when PoorSite is
        /// set.
        /// </summary>
        private void SetSiteClass()
        {
            siteClass = 0;
            if (!PoorSite)
            {
                return;
            }

            // Example: black spruce share 0.30, softwood-group share 0.60 and volume 100 give -1.
            // Volume 60 gives -2, and volume 130 leaves 0.
            var standVolume = this.Calc(StandMeasure.Volume);
            var BA_spruce = this.Calc(StandMeasure.BA, AcadianSpecies.BlackSpruce);
            var BA_spruceP = BA_spruce / BasalArea;

            double BA_soft = 0.0;
            foreach (AcadianTree tr in Trees)
            {
                if (tr.Species == AcadianSpecies.BlackSpruce
                    || tr.Species == AcadianSpecies.RedSpruce
                    || tr.Species == AcadianSpecies.Spruce
                    || tr.Species == AcadianSpecies.BalsamFir
                    || tr.Species == AcadianSpecies.WhiteCedar
                    || tr.Species == AcadianSpecies.Tamarack
                    || tr.Species == AcadianSpecies.Alder)
                {
                    BA_soft += tr.BA * tr.Stems;
                }
            }
            // Unlike the tree pass, this sum uses current stems, not after-cut stems. With zero
            // stand basal area both shares become NaN or infinite, and NaN fails the comparisons
            // below.
            BA_soft = BA_soft / BasalArea;

            // site designations.  
            // -2 = Very Poor
            // -1 = Poor (but better than very poor)

            if (BA_spruceP >= 0.25 & BA_soft >= 0.50)
            {
                // very poor
                if (standVolume < 75.0)
                {
                    // Both share thresholds must hold first. Volume below 75 is very poor, 75 up
                    // to 125 is poor, and higher volume keeps class 0.
                    siteClass = -2;
                }
                else if (standVolume < 125.0)
                {
                    siteClass = -1;
                }
            }
        }

        internal void DebugOutput_PredictedLoreysHeight()
        {
            // Sums stem-weighted basal area and predicted height times basal area over trees with
            // DBH of at least 9.0.
            double BA = 0.0;
            double HTxBA = 0.0;
            foreach (var tree in
                Trees.Where(t => t.DBH >= 9.0))
            {
                double newHeight = Model.HeightModel.PredictHeight(tree);
                BA += tree.BA * tree.Stems;
                HTxBA += (newHeight * tree.BA * tree.Stems);
            }
            // Basal-area-weighted mean predicted height, or 0 when no tree qualifies.
            var result = (BA > 0.0) ? (HTxBA / BA) : 0.0;
        }
    }
}
