/*
 * Computes stand-level summaries for the stand's live trees: density, basal area, quadratic mean
 * diameter, several heights, crown competition, volume and volume increment. Each is filtered by
 * species and minimum diameter and read at one of three cycle stages. The public Calc overloads
 * build a MeasureKey and return a cached value when one exists. Otherwise they dispatch to a
 * private Calc, which narrows the trees with MeasureKey.Query and hands them to a per-measure
 * helper. Each helper switches on the stage to pick its accessors: current stems and sizes for
 * Start, after-cut stems for AfterCut, and end-of-cycle predictions for End. Values go into
 * MeasureCashe only for stages the cycle has already reached, and CommitChanges replaces that
 * dictionary when a cycle closes.
 */
namespace SOLTAZO.CommonModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract partial class Stand<ModelT, StandT, TreeT>
    {
        /// <summary>
        /// Key for one measure request. As a struct with no Equals override it is compared field by
        /// field in the dictionary, so two requests match only when measure, stage, species and
        /// minimum DBH are all equal.
        /// </summary>
        internal struct MeasureKey
        {
            public StandMeasure Measure;
            public CycleStage Stage;
            /// <summary>
            /// PlantCodes._TREE means every species: Query applies no species filter for it.
            /// </summary>
            public PlantCodes Species;
            /// <summary>
            /// Values at or below zero mean no diameter filter.
            /// </summary>
            public double MinDBH;

            /// <summary>
            /// Returns the trees the measure applies to without copying them. For _TREE with no
            /// diameter limit it returns the very sequence passed in; otherwise it returns a
            /// deferred Where query, so the filter runs again each time the result is enumerated.
            /// </summary>
            public IEnumerable<TreeT> Query(IEnumerable<TreeT> trees)
            {
                // Start and AfterCut filter on the current DBH, End on the DBH at cycle end. The
                // species and diameter conditions are combined only when both are set.
                switch (Stage)
                {
                    case CycleStage.Start:
                    case CycleStage.AfterCut:
                        if (MinDBH <= 0)
                        {
                            if (Species == PlantCodes._TREE) { return trees; }
                            {
                                // Lambdas inside a struct cannot use its instance fields, so the
                                // species code and minimum DBH are copied into locals before the
                                // Where clauses capture them.
                                var code = Species;
                                return trees.Where(t => t.Species.Code == code);
                            }
                        }
                        if (Species == PlantCodes._TREE)
                        {
                            var minDBH = MinDBH;
                            return trees.Where(t => t.DBH >= minDBH);
                        }
                        {
                            var minDBH = MinDBH;
                            var code = Species;
                            return trees.Where(t => t.Species.Code == code && t.DBH >= minDBH);
                        }
                    case CycleStage.End:
                        if (MinDBH <= 0)
                        {
                            if (Species == PlantCodes._TREE) { return trees; }
                            {
                                var code = Species;
                                return trees.Where(t => t.Species.Code == code);
                            }
                        }
                        if (Species == PlantCodes._TREE)
                        {
                            var minDBH = MinDBH;
                            // At End a tree now at DBH 14 that reaches 16 by cycle end counts for
                            // MinDBH 15; at Start the same tree does not.
                            return trees.Where(t => t.DBH_AtCycleEnd() >= minDBH);
                        }
                        {
                            var minDBH = MinDBH;
                            var code = Species;
                            return trees.Where(t => t.Species.Code == code && t.DBH_AtCycleEnd() >= minDBH);
                        }
                    default:
                        // Any stage outside the three handled ones throws here rather than
                        // returning an empty set.
                        throw new ModelException("Unrecognized cycle stage: '{0}'.", Stage);
                }
            }

            public override string ToString() { return Measure.ToString() + " " + Stage.ToString() + " " + Species.ToString() + " MinDBH: " + MinDBH.ToString(); }
        }

        /// <summary>
        /// Pairs a weight, such as a stem count or stem-weighted basal area, with a measured value
        /// for weighted statistics.
        /// </summary>
        private struct WeightMeasurePair
        {
            public double Weight;
            public double Measure;

            /// <summary>
            /// Negative inputs are stored as 0, and so is NaN, since NaN &gt; 0 is false. A missing
            /// value therefore adds zero to a weighted sum instead of turning it into NaN.
            /// </summary>
            public WeightMeasurePair(double weight, double measure)
            {
                Weight = weight > 0 ? weight : 0;
                Measure = measure > 0 ? measure : 0;
            }

            /// <summary>
            /// Weights are the stems for the stage and the measure is height. At Start and AfterCut
            /// a tree without a height gets 0, while End uses the end-of-cycle height. A minDBH
            /// that is NaN or not positive disables filtering; otherwise the filter uses the
            /// current DBH for Start and AfterCut and the end DBH for End.
            /// </summary>
            public static IEnumerable<WeightMeasurePair> GetStemHeightPairs(IEnumerable<ITree> trees, CycleStage stage, double minDBH)
            {
                switch (stage)
                {
                    case CycleStage.Start:
                        if (Double.IsNaN(minDBH) || minDBH <= 0) { return trees.Select(t => new WeightMeasurePair(t.Stems, t.HasHeight ? t.Height : 0)); }
                        return trees.Where(t => t.DBH >= minDBH).Select(t => new WeightMeasurePair(t.Stems, t.HasHeight ? t.Height : 0));
                    case CycleStage.AfterCut:
                        if (Double.IsNaN(minDBH) || minDBH <= 0) { return trees.Select(t => new WeightMeasurePair(t.StemsAfterCut(), t.HasHeight ? t.Height : 0)); }
                        return trees.Where(t => t.DBH >= minDBH).Select(t => new WeightMeasurePair(t.StemsAfterCut(), t.HasHeight ? t.Height : 0));
                    case CycleStage.End:
                        if (Double.IsNaN(minDBH) || minDBH <= 0) { return trees.Select(t => new WeightMeasurePair(t.StemsAtCycleEnd(), t.HeightAtCycleEnd())); }
                        return trees.Where(t => t.DBH_AtCycleEnd() >= minDBH).Select(t => new WeightMeasurePair(t.StemsAtCycleEnd(), t.HeightAtCycleEnd()));
                    default:
                        throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
                }
            }

            /// <summary>
            /// Same pattern with DBH as the measure. Without a diameter filter a record lacking DBH
            /// contributes 0; with a positive minimum the current DBH is used directly.
            /// </summary>
            public static IEnumerable<WeightMeasurePair> GetStemDBHPairs(IEnumerable<ITree> trees, CycleStage stage, double minDBH)
            {
                switch (stage)
                {
                    case CycleStage.Start:
                        if (Double.IsNaN(minDBH) || minDBH <= 0) { return trees.Select(t => new WeightMeasurePair(t.Stems, t.HasDBH ? t.DBH : 0)); }
                        return trees.Where(t => t.DBH >= minDBH).Select(t => new WeightMeasurePair(t.Stems, t.DBH));
                    case CycleStage.AfterCut:
                        if (Double.IsNaN(minDBH) || minDBH <= 0) { return trees.Select(t => new WeightMeasurePair(t.StemsAfterCut(), t.HasDBH ? t.DBH : 0)); }
                        return trees.Where(t => t.DBH >= minDBH).Select(t => new WeightMeasurePair(t.StemsAfterCut(), t.DBH));
                    case CycleStage.End:
                        if (Double.IsNaN(minDBH) || minDBH <= 0) { return trees.Select(t => new WeightMeasurePair(t.StemsAtCycleEnd(), t.DBH_AtCycleEnd())); }
                        return trees.Where(t => t.DBH_AtCycleEnd() >= minDBH).Select(t => new WeightMeasurePair(t.StemsAtCycleEnd(), t.DBH_AtCycleEnd()));
                    default:
                        throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
                }
            }

            /// <summary>
            /// The weight is stems times per-tree basal area, i.e. each record's share of stand
            /// basal area, paired with height. This is the same weighting Calc_LoreysHeight
            /// applies.
            /// </summary>
            public static IEnumerable<WeightMeasurePair> GetBasalAreaHeightPairs(IEnumerable<ITree> trees, CycleStage stage, double minDBH)
            {
                switch (stage)
                {
                    case CycleStage.Start:
                        if (Double.IsNaN(minDBH) || minDBH <= 0) { return trees.Select(t => new WeightMeasurePair(t.Stems * t.BA, t.Height)); }
                        return trees.Where(t => t.DBH >= minDBH).Select(t => new WeightMeasurePair(t.Stems * t.BA, t.Height));
                    case CycleStage.AfterCut:
                        if (Double.IsNaN(minDBH) || minDBH <= 0) { return trees.Select(t => new WeightMeasurePair(t.StemsAfterCut() * t.BA, t.Height)); }
                        return trees.Where(t => t.DBH >= minDBH).Select(t => new WeightMeasurePair(t.StemsAfterCut() * t.BA, t.Height));
                    case CycleStage.End:
                        if (Double.IsNaN(minDBH) || minDBH <= 0) { return trees.Select(t => new WeightMeasurePair(t.StemsAtCycleEnd() * t.BA_AtCycleEnd(), t.HeightAtCycleEnd())); }
                        return trees.Where(t => t.DBH_AtCycleEnd() >= minDBH).Select(t => new WeightMeasurePair(t.StemsAtCycleEnd() * t.BA_AtCycleEnd(), t.HeightAtCycleEnd()));
                    default:
                        throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
                }
            }
        }

        /// <summary>
        /// Passing 0 for minDBH and null for species means all trees of all species; the stage
        /// defaults to Start.
        /// </summary>
        public double Calc(StandMeasure measure, CycleStage stage = CycleStage.Start) { return Calc(measure, 0, null, stage); }

        public double Calc(StandMeasure measure, double minDBH, CycleStage stage = CycleStage.Start) { return Calc(measure, minDBH, null, stage); }

        public double Calc(StandMeasure measure, TreeSpecies species, CycleStage stage = CycleStage.Start) { return Calc(measure, 0, species, stage); }

        /// <summary>
        /// A null species maps to PlantCodes._TREE. The cache is consulted first, and on a miss the
        /// private Calc computes the value and may store it.
        /// </summary>
        public double Calc(StandMeasure measure, double minDBH, TreeSpecies species, CycleStage stage = CycleStage.Start)
        {
            var key = new MeasureKey { Measure = measure, MinDBH = minDBH, Species = species == null ? PlantCodes._TREE : species.Code, Stage = stage };
            if (MeasureCashe.ContainsKey(key)) { return MeasureCashe[key]; }
            return Calc(key);
        }

        /// <summary>
        /// Cache of computed measures for the current cycle. CommitChanges replaces it with a new
        /// dictionary, so values from one cycle are not read in the next.
        /// </summary>
        internal Dictionary<MeasureKey, double> MeasureCashe = new Dictionary<MeasureKey, double>();
        private double Calc(MeasureKey m)
        {
            // Stages compare by their enum order, so this holds for the current stage and any that
            // precede it.
            var createCache = m.Stage <= Cycle.Stage; // Only cache measures of stages already reached
            var value = 0d;
            switch (m.Measure)
            {
                // Density, QMD and BA come out of one pass over the trees, so all three are cached
                // together. A later request for either of the other two then hits the cache in the
                // public Calc.
                case StandMeasure.Density:
                case StandMeasure.QMD:
                case StandMeasure.BA:
                    double density;
                    var bAll = Calc_BasalArea(m.Query(trees), m.Stage, out density);
                    // With basal area 20 and density 500: 20 / (7.854e-05 × 500) = 509.3, whose
                    // square root gives a QMD of about 22.6. Zero density yields 0 instead of a
                    // division by zero.
                    var qmdAll = density <= 0 ? 0d : Math.Sqrt(bAll / (7.854e-05 * density));
                    if (createCache)
                    {
                        var baKey = new MeasureKey { Measure = StandMeasure.BA, MinDBH = m.MinDBH, Species = m.Species, Stage = m.Stage };
                        var densityKey = new MeasureKey { Measure = StandMeasure.Density, MinDBH = m.MinDBH, Species = m.Species, Stage = m.Stage };
                        var qmdKey = new MeasureKey { Measure = StandMeasure.QMD, MinDBH = m.MinDBH, Species = m.Species, Stage = m.Stage };
                        // Dictionary.Add throws on a key that is already present. This path runs
                        // only after the public Calc found no cached entry for the requested key.
                        MeasureCashe.Add(baKey, bAll);
                        MeasureCashe.Add(densityKey, density);
                        MeasureCashe.Add(qmdKey, qmdAll);
                    }
                    switch (m.Measure)
                    {
                        case StandMeasure.BA: return bAll;
                        case StandMeasure.QMD: return qmdAll;
                        case StandMeasure.Density: return density;
                    }
                    return 0;
                case StandMeasure.CanopyClosure:
                    // Canopy closure is computed by the model from the filtered trees and the
                    // stage.
                    value = Model.PredictCanopyCover(m.Query(trees), m.Stage);
                    break;
                case StandMeasure.CCF:
                    value = Calc_CCF(m.Query(trees), m.Stage);
                    break;
                case StandMeasure.Height:
                    value = Calc_MeanHeight(m.Query(trees), m.Stage);
                    break;
                case StandMeasure.LoreysHeight:
                    value = Calc_LoreysHeight(m.Query(trees), m.Stage);
                    break;
                case StandMeasure.MaxHeight:
                    value = Calc_MaxHeight(m.Query(trees), m.Stage);
                    break;
                case StandMeasure.QuadradicHeight:
                    value = Calc_QuadraticHeight(m.Query(trees), m.Stage);
                    break;
                case StandMeasure.TopHeight50:
                    value = StandMath.MeanHeightOfTallest(m.Query(trees), m.Stage, 50);
                    break;
                case StandMeasure.TopHeight100:
                    // The two top-height measures differ only in the count passed to
                    // MeanHeightOfTallest; the TopDBH pair below follows the same pattern.
                    value = StandMath.MeanHeightOfTallest(m.Query(trees), m.Stage, 100);
                    break;
                case StandMeasure.TopDBH50:
                    value = StandMath.MeanDiameterOfThickest(m.Query(trees), m.Stage, 50);
                    break;
                case StandMeasure.TopDBH100:
                    value = StandMath.MeanDiameterOfThickest(m.Query(trees), m.Stage, 100);
                    break;
                case StandMeasure.RelativeDensity:
                    value = Stocking.GetRelativeDensity(m.Query(trees), m.Stage);
                    break;
                case StandMeasure.StockingRatio:
                    value = Stocking.GetStockingRatio(m.Query(trees), m.Stage);
                    break;

                case StandMeasure.Volume:
                    value = Calc_Volume(m.Query(trees), m.Stage);
                    break;

                case StandMeasure.MerchantableVolume:
                    value = Calc_MerchantableVolume(m.Query(trees), m.Stage);
                    break;

                case StandMeasure.Volume_CAI:
                    // The periodic increment is divided by the cycle length to give a yearly rate.
                    // For example, volume rising from 100 to 130 over a 5-year cycle gives 6 per
                    // year.
                    value = Calc_Volume_PAI(m.Query(trees), m.Stage) / Cycle.Years;
                    break;

                case StandMeasure.MerchantableVolume_CAI:
                    value = Calc_MerchantableVolume_PAI(m.Query(trees), m.Stage) / Cycle.Years;
                    break;
                case StandMeasure.AvgTreeVolume:
                    value = Calc_AvgTreeVolume(m.Query(trees), m.Stage);
                    break;
                case StandMeasure.GiniIndex:
                    value = StandMath.GiniIndex(m.Query(trees), m.Stage);
                    break;
            }

            // A measure no case handles leaves value at 0, which is returned and cached like any
            // other result.
            if (createCache) { MeasureCashe.Add(m, value); }
            return value;
        }

        /// <summary>
        /// Sums stems into density and stem-weighted basal area, using end-of-cycle stems and basal
        /// area at End. An empty sequence gives 0 for both.
        /// </summary>
        private static double Calc_BasalArea(IEnumerable<ITree> trees, CycleStage stage, out double density)
        {
            density = 0;
            var ba = 0d;
            var stems = 0d;

            switch (stage)
            {
                case CycleStage.Start:
                    foreach (var t in trees)
                    {
                        density += t.Stems;
                        ba += t.BA * t.Stems;
                    }

                    break;
                case CycleStage.AfterCut:
                    foreach (var t in trees)
                    {
                        density += stems = t.StemsAfterCut();
                        ba += t.BA * stems;
                    }

                    break;
                case CycleStage.End:
                    foreach (var t in trees)
                    {
                        density += stems = t.StemsAtCycleEnd();
                        ba += t.BA_AtCycleEnd() * stems;
                    }

                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }
            return ba;
        }

        /// <summary>
        /// Sums each record's CCF times its stems. At End the CCF is predicted by the tree's own
        /// model from the end DBH, with the stand and model cast to the generic types.
        /// </summary>
        private static double Calc_CCF(IEnumerable<ITree> trees, CycleStage stage)
        {
            var value = 0d;
            switch (stage)
            {
                case CycleStage.Start:
                    foreach (var t in trees)
                    {
                        value += t.CCF * t.Stems;
                    }
                    break;
                case CycleStage.AfterCut:
                    foreach (var t in trees)
                    {
                        value += t.CCF * t.StemsAfterCut();
                    }
                    break;
                case CycleStage.End:
                    foreach (var t in trees)
                    {
                        // The prediction receives the tree's whole stand as context, not only the
                        // filtered subset.
                        value += ((ModelT)t.Stand.Model).PredictCCF(t.Species, t.DBH_AtCycleEnd(), (StandT)t.Stand) * t.StemsAtCycleEnd();
                    }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }

            return value;
        }

        /// <summary>
        /// Returns the height of the tallest record that still has stems at the stage and a height,
        /// or 0 when no record qualifies.
        /// </summary>
        private static double Calc_MaxHeight(IEnumerable<ITree> trees, CycleStage stage)
        {
            ITree t;
            switch (stage)
            {
                case CycleStage.Start:
                    t = trees.Where(t1 => t1.Stems > 0 && t1.HasHeight).OrderByDescending(t1 => t1.Height).FirstOrDefault();
                    if (t != null) { return t.Height; }
                    return 0;
                case CycleStage.AfterCut:
                    t = trees.Where(t1 => t1.StemsAfterCut() > 0 && t1.HasHeight).OrderByDescending(t1 => t1.Height).FirstOrDefault();
                    if (t != null) { return t.Height; }
                    return 0;

                case CycleStage.End:
                    t = trees.Where(t1 => t1.StemsAtCycleEnd() > 0 && t1.HeightAtCycleEnd() > 0).OrderByDescending(t1 => t1.HeightAtCycleEnd()).FirstOrDefault();
                    if (t != null) { return t.HeightAtCycleEnd(); }
                    return 0;

                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }
        }

        /// <summary>
        /// Stem-weighted mean height. For example, 100 stems at 10 m and 50 at 20 m give (1000 +
        /// 1000) / 150 = 13.3 m. No stems gives 0.
        /// </summary>
        private static double Calc_MeanHeight(IEnumerable<ITree> trees, CycleStage stage)
        {
            var totStems = 0d;
            var totHt = 0d;
            var stems = 0d;
            switch (stage)
            {
                case CycleStage.Start:
                    foreach (var t in trees)
                    {
                        totStems += t.Stems;
                        totHt += t.Height * t.Stems;
                    }
                    break;
                case CycleStage.AfterCut:
                    foreach (var t in trees)
                    {
                        totStems += stems = t.StemsAfterCut();
                        totHt += t.Height * stems;
                    }
                    break;
                case CycleStage.End:
                    foreach (var t in trees)
                    {
                        totStems += stems = t.StemsAtCycleEnd();
                        totHt += t.HeightAtCycleEnd() * stems;
                    }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }
            if (totStems > 0) { return totHt / totStems; }
            return 0;
        }

        /// <summary>
        /// Square root of the stem-weighted mean squared height. Equal stems at 10 and 20 give
        /// sqrt((100 + 400) / 2) = 15.8, above the plain mean of 15.
        /// </summary>
        private static double Calc_QuadraticHeight(IEnumerable<ITree> trees, CycleStage stage)
        {
            var totStems = 0d;
            var totHt = 0d;
            var stems = 0d;

            switch (stage)
            {
                case CycleStage.Start:
                    foreach (var t in trees)
                    {
                        totStems += t.Stems;
                        totHt += t.Height * t.Height * t.Stems;
                    }
                    break;
                case CycleStage.AfterCut:
                    foreach (var t in trees)
                    {
                        totStems += stems = t.StemsAfterCut();
                        totHt += t.Height * t.Height * stems;
                    }
                    break;
                case CycleStage.End:
                    foreach (var t in trees)
                    {
                        totStems += stems = t.StemsAtCycleEnd();
                        totHt += Math.Pow(t.HeightAtCycleEnd(), 2) * stems;
                    }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }
            if (totStems > 0) { return Math.Sqrt(totHt / totStems); }
            return 0;
        }

        /// <summary>
        /// Height weighted by each record's stems times basal area, so larger trees weigh more.
        /// Returns 0 when the total basal area is 0.
        /// </summary>
        private static double Calc_LoreysHeight(IEnumerable<ITree> trees, CycleStage stage)
        {
            double treeBA;
            var totBA = 0d;
            var htBA = 0d;

            switch (stage)
            {
                case CycleStage.Start:
                    foreach (var t in trees)
                    {
                        totBA += treeBA = t.Stems * t.BA;
                        htBA += t.Height * treeBA;
                    }
                    break;
                case CycleStage.AfterCut:
                    foreach (var t in trees)
                    {
                        totBA += treeBA = t.StemsAfterCut() * t.BA;
                        htBA += t.Height * treeBA;
                    }
                    break;
                case CycleStage.End:
                    foreach (var t in trees)
                    {
                        totBA += treeBA = t.StemsAtCycleEnd() * t.BA_AtCycleEnd();
                        htBA += t.HeightAtCycleEnd() * treeBA;
                    }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }

            if (totBA > 0) { return htBA / totBA; }
            return 0;
        }

        /// <summary>
        /// Per-tree volume from the tree's model times the stems at the stage. End uses the model's
        /// end-of-cycle volume prediction.
        /// </summary>
        private static double Calc_Volume(IEnumerable<ITree> trees, CycleStage stage)
        {
            var vol = 0d;
            switch (stage)
            {
                case CycleStage.Start:
                    foreach (var t in trees)
                    {
                        vol += t.Stand.Model.PredictVolume(t) * t.Stems;
                    }
                    break;
                case CycleStage.AfterCut:
                    foreach (var t in trees)
                    {
                        vol += t.Stand.Model.PredictVolume(t) * t.StemsAfterCut();
                    }
                    break;
                case CycleStage.End:
                    foreach (var t in trees)
                    {
                        vol += t.Stand.Model.PredictVolume_AtCycleEnd(t) * t.StemsAtCycleEnd();
                    }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }
            return vol;
        }

        /// <summary>
        /// Only trees with a DBH of at least 9 count (the end DBH at End), and true is passed as
        /// the second argument of the model's volume call.
        /// </summary>
        private static double Calc_MerchantableVolume(IEnumerable<ITree> trees, CycleStage stage)
        {
            var vol = 0d;
            switch (stage)
            {
                case CycleStage.Start:
                    foreach (var t in trees.Where(t => t.DBH >= 9))
                    {
                        vol += t.Stand.Model.PredictVolume(t, true) * t.Stems;
                    }
                    break;
                case CycleStage.AfterCut:
                    foreach (var t in trees.Where(t => t.DBH >= 9))
                    {
                        vol += t.Stand.Model.PredictVolume(t, true) * t.StemsAfterCut();
                    }
                    break;
                case CycleStage.End:
                    foreach (var t in trees.Where(t => t.DBH_AtCycleEnd() >= 9))
                    {
                        vol += t.Stand.Model.PredictVolume_AtCycleEnd(t, true) * t.StemsAtCycleEnd();
                    }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }
            return vol;
        }

        /// <summary>
        /// Growth over the cycle: end-of-cycle volume minus starting volume for the same records.
        /// Start measures from full stems, while AfterCut and End measure from after-cut stems, so
        /// stems removed by harvest are left out of the starting volume.
        /// </summary>
        private static double Calc_Volume_PAI(IEnumerable<ITree> trees, CycleStage stage)
        {
            var start = 0d;
            var end = 0d;
            switch (stage)
            {
                case CycleStage.Start:
                    foreach (var t in trees) { start += t.Stand.Model.PredictVolume(t) * t.Stems; }
                    break;
                case CycleStage.AfterCut:
                case CycleStage.End:
                    foreach (var t in trees) { start += t.Stand.Model.PredictVolume(t) * t.StemsAfterCut(); }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }
            // trees is enumerated a second time here. When it is a Query result, the filter runs
            // again for this pass.
            foreach (var t in trees) { end += t.Stand.Model.PredictVolume_AtCycleEnd(t) * t.StemsAtCycleEnd(); }

            return end - start;
        }

        /// <summary>
        /// Same as Calc_Volume_PAI with the merchantable volume call. Both the start and end sums
        /// use trees whose current DBH is at least 9.
        /// </summary>
        private static double Calc_MerchantableVolume_PAI(IEnumerable<ITree> trees, CycleStage stage)
        {
            var start = 0d;
            var end = 0d;
            switch (stage)
            {
                case CycleStage.Start:
                    foreach (var t in trees.Where(t => t.DBH >= 9)) { start += t.Stand.Model.PredictVolume(t, true) * t.Stems; }
                    break;
                case CycleStage.AfterCut:
                case CycleStage.End:
                    foreach (var t in trees.Where(t => t.DBH >= 9)) { start += t.Stand.Model.PredictVolume(t, true) * t.StemsAfterCut(); }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }
            foreach (var t in trees.Where(t => t.DBH >= 9)) { end += t.Stand.Model.PredictVolume_AtCycleEnd(t, true) * t.StemsAtCycleEnd(); }
            return end - start;
        }

        /// <summary>
        /// Total volume divided by total stems at the stage; returns 0 when the total volume is 0.
        /// </summary>
        private static double Calc_AvgTreeVolume(IEnumerable<ITree> trees, CycleStage stage)
        {
            var stems = 0d;
            var vol = 0d;
            var st = 0d;
            switch (stage)
            {
                case CycleStage.Start:
                    foreach (var t in trees) { stems += st = t.Stems; vol += t.Stand.Model.PredictVolume(t) * st; }
                    break;
                case CycleStage.AfterCut:
                    foreach (var t in trees) { stems += st = t.StemsAfterCut(); vol += t.Stand.Model.PredictVolume(t) * st; }
                    break;
                case CycleStage.End:
                    foreach (var t in trees) { stems += st = t.StemsAtCycleEnd(); vol += t.Stand.Model.PredictVolume_AtCycleEnd(t) * st; }
                    break;
                default:
                    throw new ModelException("Unrecognized cycle stage: '{0}'.", stage);
            }
            if (vol == 0) { return 0; }
            return vol / stems;
        }
    }
}
