/*
 * Compares an observed stand remeasurement with a model's prediction for the same interval,
 * tallying survivor stems, diameter and volume growth, mortality and ingrowth per tree group for
 * both sides. Compare builds a new dictionary keyed by the group key that one shared T instance
 * derives from each tree, then replaces Comparisons with it. Aggregate merges another comparer's
 * results into this one, so Compare must have run on both comparers first, or Comparisons is null.
 * Observed-tree tallies only consider IDs below 1000000.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.CommonModels.Validation
{
    public class StandChangeComparer<T>
        where T : ITreeGroupKey<T>, new()
    {
        private readonly TreeIDEqualityComparer TreeIDComparer = new TreeIDEqualityComparer();

        /// <summary>
        /// One instance per closed generic type, shared by every comparer of the same T and used
        /// only to call GetKey.
        /// </summary>
        private static readonly T KeyBuilder = new T();

        public Dictionary<T, ComparitiveDynamics> Comparisons
        {
            get;
            private set;
        }

        public int PlotCount
        {
            get;
            set;
        }

        public void Compare(IStand observed0, IStand observed1, IStand predicted1)
        {
            PlotCount = 1;
            var dic = new Dictionary<T, ComparitiveDynamics>();
            // Example: surveys in 2010 and 2015 give 5, so a tree going from 10 to 12 in DBH grows
            // 0.4 per year; equal survey years give a zero divisor.
            float years = observed1.SurveyYear - observed0.SurveyYear;
            var model = observed0.Model;

            // surviving trees observed
            foreach (var pairGroup in observed0.GetTrees().Where(x => x.ID < 1000000).
                Join(observed1.GetTrees(), t0 => t0.ID, t1 => t1.ID, (t0, t1) => new { t0, t1 }).
                GroupBy(x => KeyBuilder.GetKey(x.t0)))
            {
                var t = GetComparitiveDynamics(dic, pairGroup.Key);
                t.Observed.SurvivorStems = (float)(from x in pairGroup select x.t1.Stems).Sum();
                t.Observed.SurvivorGrowth = (float)(from x in pairGroup select (x.t1.DBH - x.t0.DBH) / years).Average();
                // Both volumes are multiplied by the later stem count, so this measures growth on
                // surviving stems only and leaves stem loss to mortality.
                t.Observed.SurvivorVolumeGrowth =
                    (float)(from x in pairGroup select model.PredictVolume(x.t1, false) * x.t1.Stems - model.PredictVolume(x.t0, false) * x.t1.Stems).Sum();
            }

            // surviving trees predicted
            foreach (var pairGroup in observed0.GetTrees().Where(x => x.ID < 1000000).
                Join(predicted1.GetTrees(), t0 => t0.ID, t1 => t1.ID, (t0, t1) => new { t0, t1 }).
                GroupBy(x => KeyBuilder.GetKey(x.t0)))
            {
                var t = GetComparitiveDynamics(dic, pairGroup.Key);
                t.Predicted.SurvivorStems = (float)(from x in pairGroup select x.t1.Stems).Sum();
                t.Predicted.SurvivorGrowth = (float)(from x in pairGroup select (x.t1.DBH - x.t0.DBH) / years).Average();
                t.Predicted.SurvivorVolumeGrowth =
                    (float)(from x in pairGroup select model.PredictVolume(x.t1, false) * x.t1.Stems - model.PredictVolume(x.t0, false) * x.t1.Stems).Sum();
            }

            // inital trees and mortality
            foreach (var t0 in observed0.GetTrees().Where(x => x.ID < 1000000))
            {
                var t = GetComparitiveDynamics(dic, t0);
                t.InitialTrees++;
                t.InitialStems += t0.Stems;
                // Weight adds the interval length once per initial tree, so three trees over 5
                // years weigh 15.
                t.Weight += years;

                // (observed and predicted) Mortality
                var t1 = observed1.GetTrees().FirstOrDefault(x => x.ID == t0.ID);
                if (t1 == null)
                {
                    t.Observed.Mortality += (float)t0.Stems;
                    t.Observed.MortalityVolume -= (float)model.PredictVolume(t0, false) * (float)t0.Stems;
                }

                t1 = predicted1.GetTrees().FirstOrDefault(x => x.ID == t0.ID);
                if (t1 == null)
                {
                    t.Predicted.Mortality += (float)t0.Stems;
                    t.Predicted.MortalityVolume -= (float)model.PredictVolume(t0, false) * (float)t0.Stems;
                }
                else
                {
                    // A predicted tree can survive with fewer stems; the drop counts as mortality,
                    // e.g. 10 stems predicted to 7 adds 3.
                    t.Predicted.Mortality += (float)t0.Stems - (float)t1.Stems;
                    t.Predicted.MortalityVolume -= (float)(model.PredictVolume(t0, false) * (t0.Stems - t1.Stems));
                }
            }

            // Calculate observed ingrowth and missed trees
            foreach (var t1 in observed1.GetTrees().Where(x => x.ID < 1000000).
                Except(observed0.GetTrees().Where(x => x.ID < 1000000), TreeIDComparer))
            {
                var t = GetComparitiveDynamics(dic, t1);
                t.Observed.Ingrowth += (float)t1.Stems;
                t.Observed.IngrowthVolume += (float)(model.PredictVolume(t1, false) * t1.Stems);

                // With a 5-year cycle, a new tree of DBH 14 or more is counted as missed as well
                // as ingrowth.
                if (t1.DBH >= 9 + predicted1.Cycle.Years)
                {
                    t.Observed.MissedTrees += (float)t1.Stems;
                }
            }

            // Predicted trees with negative IDs are treated as model-generated ingrowth.
            foreach (var t1p in predicted1.GetTrees().Where(x => x.ID < 0))
            {
                var t = GetComparitiveDynamics(dic, t1p);
                t.Predicted.Ingrowth += (float)t1p.Stems;
                t.Predicted.IngrowthVolume += (float)(model.PredictVolume(t1p, false) * t1p.Stems);
            }
            // for survey IDs starting with "34_", predicted trees that crossed the ingrowth diameter
            // during the cycle are also counted as ingrowth
            if (observed0.SurveyID.StartsWith("34_"))
            {
                // Example: DBH 10 with increment 0.5 over 5 years back-calculates to 7.5, below 9,
                // so the tree counts as ingrowth.
                foreach (var t1p in predicted1.GetTrees().Where(
                                            x => x.ID >= 1000000 &&
                                                x.DBH >= 9 &&
                                                (x.DBH - x.DBHIncrement * x.Stand.Cycle.Years < 9)
                                            )
                         )
                {
                    var t = GetComparitiveDynamics(dic, t1p);
                    t.Predicted.Ingrowth += (float)t1p.Stems;
                    t.Predicted.IngrowthVolume += (float)(model.PredictVolume(t1p, false) * t1p.Stems);
                }
            }

            // Replaces rather than merges, so calling Compare again discards earlier and
            // aggregated results.
            this.Comparisons = dic;
        }

        public void Aggregate(StandChangeComparer<T> standChangeComparison)
        {
            // Compare resets this to 1, so after merging two other comparers it reads 3.
            PlotCount++;

            foreach (var sc in standChangeComparison.Comparisons)
            {
                if (!this.Comparisons.ContainsKey(sc.Key))
                {
                    // The other comparer's object is stored by reference, so later aggregation
                    // into this key also changes what that comparer holds.
                    Comparisons.Add(sc.Key, sc.Value);
                }
                else
                {
                    Comparisons[sc.Key].Aggregate(sc.Value);
                }
            }
        }

        #region Static Methods
        /// <summary>
        /// Derives the key from the tree; the overload below takes a key already built by a
        /// GroupBy. Both create an empty entry on first use.
        /// </summary>
        private static ComparitiveDynamics GetComparitiveDynamics(Dictionary<T, ComparitiveDynamics> dic, ITree t)
        {
            var key = KeyBuilder.GetKey(t);
            if (!dic.ContainsKey(key))
            {
                dic.Add(key, new ComparitiveDynamics());
            }

            return dic[key];
        }

        private static ComparitiveDynamics GetComparitiveDynamics(Dictionary<T, ComparitiveDynamics> dic, T treeGroupKey)
        {
            if (!dic.ContainsKey(treeGroupKey))
            {
                dic.Add(treeGroupKey, new ComparitiveDynamics());
            }

            return dic[treeGroupKey];
        }
        #endregion
    }
}
