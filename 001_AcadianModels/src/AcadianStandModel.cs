/*
 * Configures the Acadian variant and drives one growth cycle of a stand. Variant setup fixes the
 * flags and the A-line, and builds the crown, diameter-growth, height-growth, mortality, ingrowth,
 * volume, snag and budworm models, each given this model. Switch changes the equation type of four
 * of those models to a named calibration set. PredictStandDynamics runs diameter increments,
 * height increments, per-tree crown increments and background mortality in that order, then
 * optional ingrowth and budworm disturbance. The crown and volume predictions delegate to the
 * Crown and Volume models, so they need those models to be built first.
 */
using SOLTAZO.AcadianModels.Crown;
using SOLTAZO.AcadianModels.DiameterGrowth;
using SOLTAZO.AcadianModels.Disturbance;
using SOLTAZO.AcadianModels.Grade;
using SOLTAZO.AcadianModels.Height;
using SOLTAZO.AcadianModels.HeightGrowth;
using SOLTAZO.AcadianModels.Ingrowth;
using SOLTAZO.AcadianModels.Mortality;
using SOLTAZO.AcadianModels.Snags;
using SOLTAZO.AcadianModels.Volume;
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Grade;
using SOLTAZO.CommonModels.Height;
using SOLTAZO.CommonModels.Snags;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SOLTAZO.AcadianModels
{
    /// <summary>
    /// An Acadian variant of a <see cref="StandModel"/>.
    /// </summary>
    public sealed class AcadianStandModel :
        StandModel<AcadianStandModel, AcadianStand, AcadianTree>
    {
        /// <summary>
        /// An enumeration of potential Acadian model implementation calibration sets.
        /// </summary>
        public enum AcadianCalibrationSets
        {
            /// <summary>
            /// The variant's default calibration set.
            /// </summary>
            Default = 0,

            /// <summary>
            /// The Acadian calibration released with the FVS - NE 2012 build.
            /// </summary>
            FVS2012 = 1,

            /// <summary>
            /// The Acadian calibration used and delivered with STAMAN 2000.
            /// </summary>            
            STAMAN = 2
        }

        /// <inheritdoc />
        protected override TreeSpeciesList InitializeVariantSpecies()
        {
            return AcadianSpecies.List;
        }

        /// <inheritdoc />
        protected override void InitializeVariantModels()
        {
            // The stand's SelfThin reads ALine 0.85 for its early-exit threshold and its stocking
            // lines.
            IsRandom = false;
            LimitStocking = true;
            IngrowthOn = true;
            ALine = 0.85;

            // Each component model gets this instance, and the later prediction methods
            // dereference these properties.
            HeightModel = new AcadianHeightModel(this);
            Crown = new AcadianCrownModel(this);
            DiameterGrowth = new AcadianDBHGrowthModel(this);
            HeightGrowth = new AcadianHeightGrowthModel(this);
            Mortality = new AcadianMortalityModel(this);
            Ingrowth = new AcadianIngrowthModel(this);
            Volume = new VolumeModel(this);
            SnagModel = new AcadianSnagModel(this);
            GradeModels.Load(new GradeModel_NHRI());
            SBW = new SbwDisturbance();
        }

        /// <inheritdoc />
        public override double MinDBH
        {
            // Fixed at 1.0 for every stand.
            get
            {
                // the minimum threshold for inclusion of DBH measured trees
                return 1.0;
            }
        }

        /// <summary>
        /// Switches calibration sets for model archetypes, when possible.
        /// </summary>
        /// <param name="calibrationSet">The set to switch to.</param>
        [Commandable("Switches all available tree models, where possible, to an alternate calibration.")]
        public void Switch([Description("Calibration set name: 0) DEFAULT, 1) Acadian, 2) STAMAN")] AcadianCalibrationSets calibrationSet)
        {
            // Assignments are not rolled back. If one throws, the models set before it keep their
            // new types.
            try
            {
                switch (calibrationSet)
                {
                    case AcadianCalibrationSets.Default:
                        Mortality.ModelType = AcadianMortalityModel.MortalityModelTypes.CRH2017;
                        DiameterGrowth.ModelType = AcadianDBHGrowthModel.DBHIModelTypes.CRH2016;
                        HeightGrowth.ModelType = AcadianHeightGrowthModel.HeightGrowthModelTypes.StaticCRH2017;
                        (HeightModel as AcadianHeightModel).ModelType = AcadianHeightModel.HeightModelTypes.CRH2017;
                        break;

                    case AcadianCalibrationSets.FVS2012:
                        Mortality.ModelType = AcadianMortalityModel.MortalityModelTypes.JAK2013;
                        DiameterGrowth.ModelType = AcadianDBHGrowthModel.DBHIModelTypes.JAK2012;
                        HeightGrowth.ModelType = AcadianHeightGrowthModel.HeightGrowthModelTypes.StaticARW2012;
                        (HeightModel as AcadianHeightModel).ModelType = AcadianHeightModel.HeightModelTypes.ARW2012;
                        break;

                    case AcadianCalibrationSets.STAMAN:
                        Mortality.ModelType = AcadianMortalityModel.MortalityModelTypes.STAMAN;
                        DiameterGrowth.ModelType = AcadianDBHGrowthModel.DBHIModelTypes.STAMAN;
                        HeightGrowth.ModelType = AcadianHeightGrowthModel.HeightGrowthModelTypes.StaticSTAMAN;
                        (HeightModel as AcadianHeightModel).ModelType = AcadianHeightModel.HeightModelTypes.STAMAN;
                        break;

                    default:
                        // Reached only by enum values cast from integers outside 0 to 2.
                        throw new VariantException("Unknown model calibration set: '{0}'.", calibrationSet);
                }
            }
            catch (VariantException) { throw; }
            catch (Exception e)
            {
                // Any other failure is wrapped together with the name of the requested set.
                throw new VariantException("Failed to initialize a model within calibration set '{0}'.", e, calibrationSet);
            }
        }

        [Commandable("Acadian Crown model(s).")]
        public AcadianCrownModel Crown { get; private set; }

        [Commandable("Acadian diameter growth model(s).")]
        public AcadianDBHGrowthModel DiameterGrowth { get; private set; }

        [Commandable("Acadian height growth model(s).")]
        public AcadianHeightGrowthModel HeightGrowth { get; private set; }

        [Commandable("Acadian mortality model(s).")]
        public AcadianMortalityModel Mortality { get; private set; }

        [Commandable("Acadian ingrowth model(s).")]
        public AcadianIngrowthModel Ingrowth { get; private set; }

        /// <summary>
        /// Gets the <see cref="VolumeModel"/> for this instance.
        /// </summary>
        public VolumeModel Volume { get; private set; }

        [Commandable("Acadian spruce budworm disturbance model interface.")]
        public SbwDisturbance SBW { get; private set; }

        /// <inheritdoc />        
        public override double PredictDBH(AcadianTree tree)
        {
            // This call always throws, so trees must come with a measured DBH.
            throw new NotImplementedException("Missing DBHs cannot be predicted by SOLTAZO.AcadianModel");
        }

        /// <inheritdoc />
        public override double PredictCrownRatio(AcadianTree tree)
        {
            // Crown ratio is 1 minus the ratio of crown base height to total height. Example:
            // height 20 and base 8 give 0.6. A zero height gives an infinite or NaN result.
            return 1.0 - Crown.PredictHeightToBase(tree) / tree.Height;
        }

        /// <inheritdoc />
        public override double PredictOpenCrownWidth(TreeSpecies species, double dbh, AcadianStand site)
        {
            var p = Crown.OpenGrownWidth_SpeciesParams[species];
            // Power law a·DBH^b on species parameters. Example: a 2 and b 0.5 at DBH 16 give 8.
            return p[0] * Math.Pow(dbh, p[1]);
        }

        /// <inheritdoc />
        public override double PredictCrownWidth(AcadianTree tree)
        {
            var p = Crown.ForestGrownWidth_SpeciesParams[tree.Species];
            var CWo = PredictOpenCrownWidth(tree.Species, tree.DBH, tree.Stand);
            var CWf = p[0] * Math.Pow(tree.DBH, p[1]);
            // Returns the ratio of open-grown to forest-grown width at the same DBH, not a width.
            // Example: 8 over 6.4 gives 1.25.
            return CWo / CWf;
        }

        /// <inheritdoc />
        public override double PredictCrownWidth_AtCycleEnd(AcadianTree tree)
        {
            var p = Crown.ForestGrownWidth_SpeciesParams[tree.Species];
            // Same ratio as PredictCrownWidth, computed on the DBH projected to the end of the
            // cycle.
            var FutureDBH = tree.DBH_AtCycleEnd();
            var CWo = PredictOpenCrownWidth(tree.Species, FutureDBH, tree.Stand);
            var CWf = p[0] * Math.Pow(FutureDBH, p[1]);
            return CWo / CWf;
        }

        /// <inheritdoc />
        public override double PredictVolume(AcadianTree tree, bool merchantable)
        {
            try
            {
                return Volume.GetVolume(tree, merchantable);
            }
            catch (Exception e)
            {
                // Any volume failure is rethrown with the tree's text for diagnosis.
                throw new VariantException("Failed to predict volume for tree:\r\n\t{0}", e, tree);
            }
        }

        /// <inheritdoc />
        public override double PredictVolume_AtCycleEnd(AcadianTree tree, bool merchantable)
        {
            try
            {
                // The third argument asks the volume model for cycle-end DBH and height instead of
                // current values.
                return Volume.GetVolume(tree, merchantable, true);
            }
            catch (Exception e)
            {
                throw new VariantException("Failed to predict volume for tree:\r\n\t{0}", e, tree);
            }
        }

        /// <inheritdoc />
        public override void PredictStandDynamics(AcadianStand stand)
        {
            DiameterGrowth.SetIncrements(stand);
            HeightGrowth.SetIncrements(stand);
            // Crown increments are set per tree after both diameter and height increments have
            // been assigned.
            foreach (var tree in stand.Trees)
            {
                tree.CrownHeightIncrement = Crown.PredictAnnualIncrement(tree);
            }

            Mortality.SetBackgroundRates(stand);

            if (IngrowthOn)
            {
                // New recruits are added before disturbance, so the budworm model sees them in the
                // stand.
                var recruits = Ingrowth.GetIngrowth(stand);
                stand.AddRecruit(recruits);
            }

            if (SBW.Active)
            {
                // The activation message is sent only on the first cycle, not on every cycle.
                if (stand.Cycle == 0)
                {
                    Dispatch.Message("Spruce budworm disturbance is active.");
                }

                SBW.Disturb(stand);
            }
        }
    }
}
