using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using SOLTAZO.CommonModels.Calibration;
using SOLTAZO.CommonModels.Genetics;
using SOLTAZO.CommonModels.Grade;
using SOLTAZO.CommonModels.Height;
using SOLTAZO.CommonModels.Snags;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Declares behavior for a stand requiring simulation in accordance with a variant-specific Growth and Yield model.  
    /// A StandModel, therefore,  is not a model on its own, it may be thought of as the container for the otherwise abstract Growth and Yield model.  
    /// The StandModel class offers common services such as stand life cycle management, stand-level predictions (e.g. canopy cover), 
    /// and integration of other core modelling member classes.
    /// </summary>
    /// <typeparam name="ModelT">The model type.</typeparam>
    /// <typeparam name="StandT">The stand type.</typeparam>
    /// <typeparam name="TreeT">The tree type.</typeparam>
    public abstract class StandModel<ModelT, StandT, TreeT> : IStandModel
        where ModelT : StandModel<ModelT, StandT, TreeT>, new()
        where StandT : Stand<ModelT, StandT, TreeT>, new()
        where TreeT : Tree<ModelT, StandT, TreeT>, new()
    {
        /// <summary>
        /// CONSTRUCTOR
        /// </summary>
        protected StandModel()
        {
            // Species must be assigned first because GradeModels and GeneticGains are built from
            // it. InitializeVariantModels runs last, so it can use all of them. It runs from the
            // base constructor, which is before the derived constructor body, so overrides must
            // not depend on anything that body sets.
            Species = InitializeVariantSpecies();
            TreeAgitation = new TreeAgitation();
            GradeModels = new GradeModels(Species);
            GeneticGains = new GeneticGains(Species);
            InitializeVariantModels();
        }

        /// <summary>
        /// When implemented, returns a list of tree species by which records of this type can be categorized.
        /// </summary>
        protected abstract TreeSpeciesList InitializeVariantSpecies();

        /// <summary>
        /// When implemented, initializes grade, height and other models declared by the variant.
        /// </summary>
        protected abstract void InitializeVariantModels();

        #region Properties

        /// <summary>
        /// Gets list of tree species that will be recognized by this model.
        /// </summary>
        public TreeSpeciesList Species { get; private set; }

        /// <summary>
        /// Gets record mortality members, fitting methods and other properties controlling post-calibration over-riding of tree record survival probabilities.
        /// </summary>
        [Commandable("Tree record agitation properties.")]
        public TreeAgitation TreeAgitation { get; private set; }

        /// <summary>
        /// Gets static grade models that convert ITreeLogs to a set of length-based sawlog and log utilization grade proportions.
        /// </summary>
        [Commandable("Grade models declared by variant and[or] loaded by users.")]
        public GradeModels GradeModels { get; private set; }

        /// <summary>
        /// Gets height growth projection members, including height model lookup and lean-adjustment members.
        /// </summary>
        [Commandable( "Height model(s) declared by variant.")]
        public IHeightModel HeightModel { get; protected set; }

        /// <summary>
        /// Specifies a measurement taken at this height is considered a diameter at
        /// breast height (DBH). In metric units, a DBH is commonly obtained at 1.3 m.
        /// </summary>
        public virtual double BreastHeight { get { return 1.3; } }

        /// <summary>
        /// Gets minimum DBH for which diameter growth equations are valid for the
        /// full range of specified species.
        /// </summary>
        public virtual double MinDBH { get { return double.NaN; } }

        /// <summary>
        /// Gets a value indicating whether tree DBH has a minimum value required by
        /// a specified diameter growth equation.
        /// </summary>
        public bool HasMinDBHLimit { get { return MinDBH > 0; } }

        /// <summary>
        /// Gets minimum accepted height of seedlings in environment.
        /// </summary>
        /// <remarks>
        /// Height at breast height (<see cref="BreastHeight"/>) is considered a seedling (with undefined DBH).
        /// </remarks>
        public virtual double MinSeedlingHeight { get { return double.NaN; } }

        /// <summary>
        /// Gets a value indicating whether tree height has a minimum value required by
        /// a specified diameter growth equation.
        /// </summary>
        public bool HasMinSeedlingHeightLimit { get { return MinDBH > 0 || MinSeedlingHeight > 0; } }
        
        /// <summary>
        /// Gets a value indicating whether trees smaller than that defined by DBH or height minimums are supported by this model.
        /// </summary>
        public bool SupportsSeedlings { get { return !HasMinDBHLimit && !(MinSeedlingHeight > BreastHeight); } }

        /// <summary>
        /// Gets or sets maximum number of years in a projected cycle allowed.
        /// </summary>
        public virtual int MaxYearsPerCycle { get { return 10; } }

        /// <summary>
        /// Gets or sets a value representing whether predicted ingrowth takes
        /// place (true) or not (false).
        /// </summary>
        [Commandable("If true, ingrowth is predicted by the model.")]
        public bool IngrowthOn { get; set; }

        /// <summary>
        /// Gets or sets model for predicting snag destiny.
        /// </summary>
        [Commandable("Snag dynamics model.")]
        public ISnagModel SnagModel { get; set; }

        /// <summary>
        /// Stocking limits are enforced unless a caller switches them off.
        /// </summary>
        private bool _LimitStocking = true;
        /// <summary>
        /// If true (default), the maximum stocking boundary is enforced.
        /// </summary>
        [Commandable("If true (default), the maximum stocking boundary is enforced.")]
        public bool LimitStocking { get { return _LimitStocking; } set { _LimitStocking = value; } }

        /// <summary>
        /// Gets or sets a fraction that indicates desired tightness of normalized stocking.
        /// </summary>
        /// <remarks>
        /// The A-Line is used to determine when fully stocked trees begin to struggle with 
        /// proportionally smaller opportunities to grow.
        /// </remarks>
        [Commandable("Ratio of maximum size-density that represents normal stocking (A-Line).")]
        public double ALine { get; set; }

        /// <summary>
        /// This generator is unseeded until SetRandomSeed is called, and RandomSeed stays null
        /// until then.
        /// </summary>
        private Random _Random = new Random();
        /// <summary>
        /// Gets the pseudo-random number generator assigned to this Growth and Yield model.
        /// </summary>
        /// <remarks>
        /// Do not modify.  For deterministic grow operations, use <see cref="SetRandomSeed"/>.
        /// </remarks>
        public Random Random { get { return _Random; } }
        
        /// <summary>
        /// Gets or sets a value indicating whether random variation is re-applied at each model update.
        /// </summary>
        /// <remarks>
        /// Whether or not this property has any influence on model predictions depends on the Variant model.
        /// </remarks>
        [Commandable("If true, predictions will be random where possible.  \r\n                       Whether or not this property has any influence on model predictions depends on the Variant model.")]
        public bool IsRandom { get; set; }

        /// <summary>
        /// Gets seed applied to pseudo random-number generator instance.
        /// </summary>
        /// <remarks>
        /// Use <see cref="SetRandomSeed"/> to re-initialize <see cref="Random"/>.
        /// </remarks>
        public int? RandomSeed { get; private set; }

        /// <summary>
        /// Re-initializes the model random number generator with a deterministic seed.
        /// </summary>
        [Commandable("Re-initializes the model random number generator with a deterministic seed.")]
        public void SetRandomSeed([Description("Number used to make random projection repeatable.")] int seed)
        {
            // The generator is replaced, not reseeded. Code that cached the old Random reference
            // keeps drawing from the old sequence, so read Random again after seeding.
            RandomSeed = seed;
            _Random = new Random(seed);
        }

        private readonly Calibrator _Calibrator = new Calibrator();
        /// <summary>
        /// Gets tools offering a means to calibrate this model for observed conditions.
        /// </summary>
        [Commandable("Calibration properties and methods for this model.")]
        public Calibrator Calibrator { get { return _Calibrator; } }

        /// <summary>
        /// Gets a genetic gain lookup instance having DBH and height gain values associated with every declared tree species.
        /// </summary>
        [Commandable("Genetic gain multipliers lookup for this model.")]
        public GeneticGains GeneticGains { get; private set; }

        /// <summary>
        /// Determines whether a certain tree has the small-tree attributes required
        /// by this variant.
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="includeHeightGrowth">
        /// If this parameter is <c>true</c> then height increment for the
        /// projection cycle is considered.
        /// </param>
        public bool IsSeedling(ITree tree, bool includeHeightGrowth = false)
        {
            // A tree counts as a seedling only when it has no DBH and its height is at or below
            // breast height. A height of exactly 1.3 m still counts.
            if (includeHeightGrowth)
            {
                // This uses the height projected to cycle end, so a tree that grows past breast
                // height during the cycle stops counting as a seedling.
                return !tree.HasDBH && this.BreastHeight >= tree.HeightAtCycleEnd();
            }
            return !tree.HasDBH && this.BreastHeight >= tree.Height;
        }
        #endregion

        #region Predictive methods

        /// <summary>
        /// Calculates crown competition factor obtained when this tree is grown in the indicated stand.
        /// </summary>
        public virtual double PredictCCF(TreeSpecies species, double DBH, StandT site)
        {
            // Open-grown crown area in m² is divided by 10,000 m² per hectare and multiplied by
            // 100, giving percent of a hectare. For example, a 10 m crown covers 78.54 m², which
            // is 0.785. A tree without a positive DBH returns 1e-5 instead of 0.
            return (DBH > 0.0) ? Math.PI * Math.Pow(PredictOpenCrownWidth(species, DBH, site) / 2, 2) / 10000 * 100 : 1e-5;
        }

        /// <summary>
        /// Calculates canopy coverage for a stand of this variant at a specific <paramref name="stage"/>.
        /// </summary>
        public double PredictCanopyCover(IEnumerable<TreeT> trees, CycleStage stage)
        {
            double areaOfTrees = 0;

            #region in an area not sampled by the plots, return value of 0 percent

            // An empty set, or one where no tree has a positive DBH, reports 0 percent cover.
            // Trees without a DBH never add crown area.
            if ((trees != null) && (trees.FirstOrDefault(x => x.DBH > 0) == null))
            {
                return 0.0;
            }

            #endregion

            // A stage not listed here leaves the area at 0, so cover comes out as 0.
            switch (stage)
            {
                case CycleStage.Start:
                    // Crown area is weighted by the stems each record represents at the requested
                    // stage.
                    areaOfTrees = trees.Where(t => t.DBH > 0.0).Sum(t => (PredictCrownArea(t) * t.Stems));
                    break;
                case CycleStage.AfterCut:
                    areaOfTrees = trees.Where(t => t.DBH > 0.0).Sum(t => (PredictCrownArea(t) * t.StemsAfterCut()));
                    break;
                case CycleStage.End:
                    areaOfTrees = trees.Where(t => t.DBH > 0.0).Sum(t => (PredictCrownArea_AtCycleEnd(t) * t.StemsAtCycleEnd()));
                    break;
            }
            // r is total crown area as a percent of one hectare. Crowns covering 15,000 m² give r
            // = 150.
            double r = ((areaOfTrees * 100.0) / (10000.0));
            // The exponential form allows for crowns overlapping, so cover approaches 100 but
            // never reaches it. r = 100 gives 63.2 percent and r = 150 gives 77.7 percent.
            return 100.0 * (1.0 - Math.Exp(-0.01 * r));
        }

        /// <summary>
        /// Calculates crown area of tree.
        /// </summary>
        private double PredictCrownArea(TreeT tree)
        {
            double width = this.PredictCrownWidth(tree);
            // Widths outside 0–20 m throw, and that aborts the whole canopy cover calculation
            // instead of skipping the tree.
            if (width < 0 || width > 20)
            {
                throw new TreeException("Predicted forest-grown largest live crown width ({0} m) must range between 0 and 20 m.", tree, width);
            }
            return Math.PI * Math.Pow(width / 2, 2);
        }

        /// <summary>
        /// Calculates crown area of tree at the end of cycle time.
        /// </summary>
        private double PredictCrownArea_AtCycleEnd(TreeT tree)
        {
            // This applies the same 0–20 m bound as the start-of-cycle width, but to the width
            // projected to cycle end.
            double width = this.PredictCrownWidth_AtCycleEnd(tree);
            if (width < 0 || width > 20)
            {
                throw new TreeException("Predicted forest-grown largest live crown width ({0} m) must range between 0 and 20 m.", tree, width);
            }
            return Math.PI * Math.Pow(width / 2, 2);
        }
        
        double IStandModel.PredictDBH(ITree tree)
        {
            // The interface members cast to TreeT, so passing a tree of another variant throws
            // InvalidCastException.
            return PredictDBH((TreeT)tree);
        }

        /// <see cref="IHeightModel.PredictHeight">Specification.</see>
        double IStandModel.PredictHeight(ITree tree)
        {
            // HeightModel has no default here. It must be assigned through the protected setter
            // before this is called.
            return this.HeightModel.PredictHeight((TreeT)tree);
        }

        /// <see cref="ICrownRatioModel.PredictCrownRatio">Specification.</see>
        double IStandModel.PredictCrownRatio(ITree tree)
        {
            return PredictCrownRatio((TreeT)tree);
        }

        /// <summary>
        /// Calculates crown width of a tree at the start of the cycle.
        /// </summary>
        double IStandModel.PredictCrownWidth(ITree tree)
        {
            return PredictCrownWidth((TreeT)tree);
        }

        /// <summary>
        /// Calculates crown width given its representation at the end of the cycle.
        /// </summary>
        double IStandModel.PredictCrownWidth_AtCycleEnd(ITree tree)
        {
            return PredictCrownWidth_AtCycleEnd((TreeT)tree);
        }

        /// <summary>
        /// Calculates canopy coverage for this variant, stand cycle stage.
        /// </summary>
        double IStandModel.PredictCanopyCover(IEnumerable<ITree> trees, CycleStage stage)
        {
            // Cast is lazy, so a wrong tree type surfaces only when the trees are enumerated
            // inside PredictCanopyCover.
            return PredictCanopyCover(trees.Cast<TreeT>(), stage);
        }

        /// <summary>
        /// Calculates the volume of a tree.
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="merchantable">If this argument is set <c>true</c> then
        /// only volume of sweeps *12 inch and larger are considered, otherwise
        /// all the volume of the tree is calculated.</param>
        double IStandModel.PredictVolume(ITree tree, bool merchantable)
        {
            return PredictVolume((TreeT)tree, merchantable);
        }

        /// <summary>
        /// Calculates volume represented by the sweeps of a tree at the end of
        /// the cycle.
        /// </summary>
        double IStandModel.PredictVolume_AtCycleEnd(ITree tree, bool merchantable)
        {
            return PredictVolume_AtCycleEnd((TreeT)tree, merchantable);
        }
        
        /// <summary>
        /// Predicts the diameter of the tree as it is expected to be at this height
        /// when grown in a specified stand.
        /// </summary>
        public abstract double PredictDBH(TreeT tree);

        /// <summary>
        /// Predicts the crown ratio of a tree.
        /// </summary>
        public abstract double PredictCrownRatio(TreeT tree);

        /// <summary>
        /// Calculates crown width of an open grown tree.
        /// </summary>
        public abstract double PredictOpenCrownWidth(TreeSpecies species, double DBH, StandT site);

        /// <summary>
        /// Calculates crown width of a tree at the start of the projection cycle.
        /// </summary>
        public abstract double PredictCrownWidth(TreeT tree);

        /// <summary>
        /// Calculates crown width of a tree at the end of the projection cycle.
        /// </summary>
        public abstract double PredictCrownWidth_AtCycleEnd(TreeT tree);

        /// <summary>
        /// Calculates the volume of a tree.
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="merchantable">If this argument is set <c>true</c> then
        /// only volume of sweeps *12 inch and larger are considered, otherwise
        /// all the volume of the tree is calculated.</param>
        public abstract double PredictVolume(TreeT tree, bool merchantable);

        /// <summary>
        /// Calculates volume represented by the sweeps of a tree at the end of
        /// the cycle.
        /// </summary>
        public abstract double PredictVolume_AtCycleEnd(TreeT tree, bool merchantable);

        #endregion

        #region Overridable methods

        /// <summary>
        /// Performs forest growth and development predictions for a specified stand using scheme for initializing species, subjugating factors, 
        /// growth basic attributes, and finally applying all natural and cultural factors.
        /// </summary>
        public abstract void PredictStandDynamics(StandT stand);
        #endregion
    }
}
