using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Provides stand dynamic history in terms of activies applied over time.
    /// </summary>
    public sealed class StandHistory : IEnumerable<CycleHistory>
    {
        private readonly Dictionary<Cycle, CycleHistory> Dic;
        private readonly IStand standRef;

        /// <summary>
        /// CONSTRUCTOR
        /// </summary>
        internal StandHistory(IStand parent)
        {
            standRef = parent;
            Dic = new Dictionary<Cycle, CycleHistory>();
        }

        /// <summary>
        /// Gets a value for a specified key. 
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public CycleHistory this[Cycle key]
        {
            get
            {
                try
                {
                    return Dic[key];
                }
                catch (Exception)
                {
                    // Any lookup failure, including a null key, surfaces as KeyNotFoundException
                    // naming the cycle.
                    throw new KeyNotFoundException(string.Format("Failed to locate cycle '{0}' in stand history.", key));
                }
            }
        }

        /// <summary>
        /// Gets count of history records in collection.
        /// </summary>
        public int Count { get { return Dic.Count; } }

        /// <summary>
        /// Determines whether stand history for the specified stand cycle exists.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Contains(Cycle key)
        {
            return Dic.ContainsKey(key);
        }

        /// <summary>
        /// Determines whether any history of this activity exists.
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        public bool Contains(string activity)
        {
            foreach (var c in Dic.Values)
            {
                // Activity names match ordinally and ignore case, so "Thin" finds "thin".
                if (c.Activities.Contains(activity, StringComparer.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Determins whether history of this activity exists since a specified year.
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="minYear"></param>
        /// <returns></returns>
        public bool Contains(string activity, int minYear)
        {
            // The year test is strict, so a cycle that starts in minYear itself is not searched.
            // For example, with minYear 2000 only cycles starting in 2001 or later count.
            foreach (var item in Dic.Where(x => x.Key.StartYear > minYear))
            {
                if (item.Value.Activities.Contains(activity, StringComparer.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Adds a history item to the collection in the current stand cycle.
        /// </summary>
        [Commandable("Adds a history item to the collection in the current stand cycle.")]
        public void Add(string activity)
        {
            // Activities are always filed under the stand's cycle at the time of the call, so each
            // cycle holds at most one CycleHistory.
            if (Dic.ContainsKey(standRef.Cycle))
            {
                Dic[standRef.Cycle].activities.Add(activity.Trim());
            }
            else
            {
                var history = new CycleHistory(standRef.Cycle);
                history.activities.Add(activity?.Trim());
                Dic.Add(standRef.Cycle, history);
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the cycle histories.
        /// </summary>
        public IEnumerator<CycleHistory> GetEnumerator()
        {
            // Order follows the dictionary's enumeration, which is not guaranteed to match cycle
            // order.
            foreach (var item in Dic)
            {
                yield return item.Value;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        public override string ToString()
        {
            // Reports only the current cycle's activities, or "NA" when that cycle has none
            // recorded.
            return (Dic.ContainsKey(standRef.Cycle)) ? Dic[standRef.Cycle].ToString() : "NA";
        }
    }

    /// <summary>
    /// Provides a collection of activies applied to a stand over a
    /// forest-level timeframe.
    /// </summary>
    public sealed class CycleHistory
    {
        private readonly Cycle cycle;
        internal readonly List<string> activities = new List<string>();

        /// <summary>
        /// CONSTRUCTOR
        /// </summary>
        internal CycleHistory(Cycle cycle)
        {
            this.cycle = cycle;
            // The read-only wrapper is a view over activities, so items added through the internal
            // list show up here without rebuilding it.
            Activities = new System.Collections.ObjectModel.ReadOnlyCollection<string>(activities);
        }

        /// <summary>
        /// Gets stand cycle associated with activity history.
        /// </summary>
        public Cycle Cycle
        {
            get { return cycle; }
        }

        /// <summary>
        /// Gets collection of activity IDs describing stand dynamic history.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<string> Activities { get; set; }
        
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        public override string ToString()
        {
            // Activities are joined with single spaces, for example ["thin", "burn"] gives "thin
            // burn". An empty list gives "NA".
            if (activities.Count > 0)
            {
                string s = Activities[0];
                for (int i = 1; i < Activities.Count; i++)
                {
                    s += " " + Activities[i];
                }
                return s;
            }
            return "NA";
        }
    }
}
