/*
 * Holds the STAMAN rate table and answers per-tree rate queries from it. Calibrate fills a nested
 * lookup from a tab-separated source: management type, then NB site class, then species, then
 * three levels of sorted points (stand basal area, crown status, DBH), each ending in a single
 * rate. Species with no rows borrow a surrogate's rates. SetSite then picks the species table for
 * one management type and site class, and GetRate reads that table. Each point level interpolates
 * linearly between the two keys around the tree's value, so the three levels blend into one rate.
 * Calibrate must run first, then SetSite, then GetRate.
 */
using SOLTAZO.CommonModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SOLTAZO.AcadianModels.STAMAN
{
    internal sealed class CalibratedMatrix
    {
        /// <summary>
        /// NB site classes by Management types
        /// </summary>
        private sealed class ManagementTypes : EnhancedDictionary<byte, Sites> { }
        /// <summary>
        /// Species rates by NB site class
        /// </summary>
        private sealed class Sites : EnhancedDictionary<Byte, SpeciesRates> { }
        /// <summary>
        /// POM species for a given site
        /// </summary>
        private sealed class SpeciesRates : EnhancedDictionary<PlantCodes, BARates> { }
        /// <summary>
        /// Base class for rates defined by predictor levels
        /// </summary>
        private abstract class PointRates<T> : SortedList<byte, T>, IRate where T : IRate, new()
        {
            protected abstract double GetPoint(AcadianTree tree);

            /// <summary>
            /// Get-or-create indexer used while loading. It returns the existing entry for the key,
            /// or adds and returns a new empty one, whatever the flag's value.
            /// </summary>
            public T this[byte key, bool createIfNotContains]
            {
                get
                {
                    if (base.ContainsKey(key))
                        return base[key];

                    T value = new T();
                    base.Add(key, value);
                    return value;
                }
            }

            /// <summary>
            /// Reads the tree's value for this level and finds the first sorted key at or above it.
            /// It takes the two neighbouring keys around that value, asks each child level for its
            /// rate, and interpolates between them. Example with keys 10, 20 and 30 and x = 25: x1
            /// is 2, x0 is 1, and the result lies on the line from (20, ya) to (30, yb).
            /// </summary>
            public virtual double GetRate(AcadianTree tree)
            {
                double x = GetPoint(tree);

                int x0 = -1;
                int x1 = -1;

                for (int i = 0; i < base.Count; i++)
                {
                    if (x <= base.Keys[i])
                    {
                        x1 = i;
                        break;
                    }
                }

                // The value is at or below the smallest key, so the first two keys are used and
                // the clamp below gives the first key's rate.
                if (x1 == 0)
                {
                    x0 = 0;
                    x1 = 1;
                }
                else if (x1 == -1)
                {
                    // The value is above every key, so the last two keys are used. Math.Max keeps
                    // the indices at 0 or more when the list is short.
                    x0 = Math.Max(0, base.Count - 2);
                    x1 = Math.Max(0, base.Count - 1);
                }
                else
                {
                    x0 = x1 - 1;
                }

                byte xa = base.Keys[x0];
                double ya = base.Values[x0].GetRate(tree);

                byte xb = base.Keys[x1];
                double yb = base.Values[x1].GetRate(tree);

                // Clamping to [xa, xb] means a value outside the calibrated range gets the edge
                // rate and is never extrapolated.
                if (x < xa)
                    x = xa;
                if (x > xb)
                    x = xb;

                double value = PointRates<T>.InterpolateY(x, xa, ya, xb, yb);

                if (double.IsNaN(value))
                    throw new VariantException("STAMAN predicted a rate equal to NaN for tree:\r\n\t{0}", tree);

                return value;
            }

            /// <summary>
            /// Evaluates at x the straight line through (x1, y1) and (x2, y2). Example: (20, 0.5)
            /// and (30, 0.7) give m = 0.02 and y0 = 0.1, so x = 25 returns 0.6.
            /// </summary>
            private static double InterpolateY(double x, double x1, double y1, double x2, double y2)
            {
                double m = (y2 - y1) / (x2 - x1);
                double y0 = y1 - m * x1;
                return m * x + y0;
            }          
        }
        /// <summary>
        /// Basal area points for a POM species at a given site
        /// </summary>
        private sealed class BARates : PointRates<CSRates>
        {
            protected override double GetPoint(AcadianTree tree)
            {
                return tree.Stand.BasalArea_AfterCut;
            }

            public override string ToString()
            {
                return "BA Points[" + Count + "]";
            }
        }
        /// <summary>
        /// Crowing status points
        /// </summary>
        private sealed class CSRates : PointRates<DBHRates>
        {
            protected override double GetPoint(AcadianTree tree)
            {
                // Crown status is the share of stand basal area that is not in larger trees, on a
                // 0 to 100 scale. Example: BA 30 and BAL 12 give (1 − 0.4) × 100 = 60. A stand
                // with no basal area gets 0.
                double csx = tree.Stand.BasalArea_AfterCut <= 0 ? 0.0 : 1.0 - tree.BAL_AfterCut / tree.Stand.BasalArea_AfterCut;
                return csx * 100.0;
            }

            public override string ToString()
            {
                return "CS Points[" + Count + "]";
            }
        }
        /// <summary>
        /// DBH points
        /// </summary>
        private sealed class DBHRates : PointRates<DBHRate>
        {
            protected override double GetPoint(AcadianTree tree)
            {
                return tree.DBH;
            }

            public override string ToString()
            {
                return "DBH Points[" + Count + "]";
            }
        }

        /// <summary>
        /// Leaf of the point chain. It returns its stored rate and ignores the tree.
        /// </summary>
        private sealed class DBHRate : IRate
        {
            public double Rate { get; set; }

            public double GetRate(AcadianTree tree)
            {
                return Rate;
            }

            public override string ToString()
            {
                return "Rate = " + Rate;
            }
        }

        /// <summary>
        /// Root of the calibrated lookup. InternalCalibrate clears it and fills it again.
        /// </summary>
        private readonly ManagementTypes Management;
        /// <summary>
        /// Species table chosen by SetSite. GetRate reads it, and it stays null until SetSite
        /// succeeds.
        /// </summary>
        private SpeciesRates CurrentSpeciesRates;

        public CalibratedMatrix()
        {
            Management = new ManagementTypes();
        }


        #region Calibrate
        /// <summary>
        /// The StreamReader disposes the caller's stream when it is done. Surrogate filling runs
        /// only after every row has parsed.
        /// </summary>
        public void Calibrate(Stream calibration, TreeSpeciesList speciesList)
        {
            using (StreamReader sr = new StreamReader(calibration))
                InternalCalibrate(sr, speciesList);

            AddCalibrationForMissingSpecies(speciesList);
        }
        /// <summary>
        /// Turns text into a readable stream. It rewinds to position 0 so that a reader starts at
        /// the first character. The writer is flushed but not disposed, so the stream stays open.
        /// </summary>
        internal static Stream ToStream(string s)
        {            
            Stream stream = new MemoryStream();
            StreamWriter sw = new StreamWriter(stream);
            sw.Write(s);
            sw.Flush();
            stream.Position = 0;
            return stream;
        }
        public void Calibrate(string calibrationFile, TreeSpeciesList speciesList)
        {
            if (!File.Exists(calibrationFile))
                throw new VariantException("Failed to locate STAMAN calibration file: '{0}'", calibrationFile);

            // Any failure while reading or parsing is wrapped once more, with the file name added.
            try
            {
                using (StreamReader sr = new StreamReader(calibrationFile))
                    InternalCalibrate(sr, speciesList);
            }
            catch (Exception ex)
            {
                throw new VariantException("Failed to calibrate STAMAN model. Check calibration file: '{0}'", ex, calibrationFile);
            }

            AddCalibrationForMissingSpecies(speciesList);
        }
        
        private void InternalCalibrate(StreamReader sr, TreeSpeciesList speciesList)
        {
            // Clearing first means a second calibration replaces the earlier table and does not
            // merge with it.
            Management.Clear();

            string line;
            char[] tab = new char[] { '\t' };
            int row = 1;
            while ((line = sr.ReadLine()) != null)
            {
                string[] ss = line.Split(tab, StringSplitOptions.RemoveEmptyEntries);

                // The column count is checked before the header test, so a header line must also
                // have exactly 7 tab-separated fields.
                if (ss.Length != 7)
                    throw new VariantException("Expected to find 7 columns in STAMAN calibration file");

                // Only the first line may be a header. It is skipped when its first character is
                // not a digit.
                if (row++ == 1 && !Char.IsNumber(ss[0][0]))
                    continue;

                try
                {
                    byte management = byte.Parse(ss[0]);
                    byte nbSiteClass = byte.Parse(ss[1]);

                    // Species are matched by name first. Otherwise the text is parsed as a plant
                    // code and compared with each species in the list. An unmatched code throws,
                    // and the catch below wraps that error.
                    TreeSpecies species = null;
                    if (speciesList.Contains(ss[2]))
                    {
                        species = speciesList[ss[2]];
                    }
                    else
                    {
                        PlantCodes code = TreeSpecies.ParsePlantCode(ss[2]);
                        foreach (TreeSpecies sp in speciesList)
                        {
                            if (sp == code)
                            {
                                species = sp;
                                break;
                            }
                        }

                        if (species == null)
                            throw new KeyNotFoundException(String.Format("Species '{0}' is not supported by this Variant model.", code));
                    }

                    byte minPred = byte.Parse(ss[3]);
                    byte maxPred = byte.Parse(ss[4]);
                    byte predInc = byte.Parse(ss[5]);
                    float rate = float.Parse(ss[6]);

                    // Builds or reuses every level on the way down. Columns 4, 5 and 6 become the
                    // BA, crown-status and DBH keys in that order. A repeated row reaches the same
                    // leaf, so the later rate wins.
                    Management[management, true][nbSiteClass, true][species.Code, true][minPred, true][maxPred, true][predInc, true].Rate = rate;
                }
                catch (Exception ex)
                {
                    throw new VariantException("Failed to parse STAMAN calibration row '{0}'", ex, row);
                }
            }
        }
        /// <summary>
        /// For every management type and site class, each listed species without rows gets the
        /// rates of its first surrogate that has rows. The same BARates object is shared, not
        /// copied. If no surrogate has rows, calibration fails. Every entry in the list must be an
        /// AcadianSpecies.
        /// </summary>
        private void AddCalibrationForMissingSpecies(TreeSpeciesList speciesList)
        {
            foreach (Sites site in Management.Values)
            {
                foreach (SpeciesRates species in site.Values)
                {
                    foreach (AcadianSpecies o in speciesList.Cast<AcadianSpecies>())
                    {
                        if (!species.ContainsKey(o.Code))
                        {
                            var surrogate = AcadianSpecies.GetSurrogates(o).FirstOrDefault(x => species.ContainsKey(x.Code));
                            if (surrogate == null)
                                throw new VariantException("STAMAN: surrogate species required for {0}.", o);

                            species.Add(o.Code, species[surrogate.Code]);
                        }
                    }
                }
            }
        }
        #endregion

        #region SetSite
        /// <summary>
        /// An unknown management type raises KeyNotFoundException from the dictionary, which is
        /// reported as a VariantException.
        /// </summary>
        public void SetSite(AcadianManagement managementType, NbSiteClasses nbSiteClass)
        {
            if (Management.Count == 0)
                throw new VariantException("STAMAN calibration needs to be loaded.");
            
            try
            {
                Sites sites = Management[(byte)managementType];                
                if (sites.ContainsKey((byte)nbSiteClass))
                    CurrentSpeciesRates = sites[(byte)nbSiteClass];
                else if (sites.Count == 1 && sites.First().Key == 0)
                    CurrentSpeciesRates = sites.First().Value;
                else
                    throw new VariantException("Could not find NB site class '{0}' in STAMAN calibrated matrix.", nbSiteClass);
            }
            catch (KeyNotFoundException ex)
            {
                throw new VariantException("Could not find NB management type '{0}' in STAMAN calibrated matrix.", ex, managementType);
            }
        }

        public double GetRate(AcadianTree tree)
        {
            if (Management.Count == 0)
                throw new VariantException("STAMAN calibration needs to be loaded before predictions can be made.");
            
            if (CurrentSpeciesRates == null)
                throw new VariantException("STAMAN calibration management and site context must be set before predictions can be made.");

            // A species absent from the chosen table makes the dictionary throw
            // KeyNotFoundException.
            return CurrentSpeciesRates[tree.Species.Code].GetRate(tree);
        }
        #endregion
        
        #region IRate        
        private interface IRate
        {
            double GetRate(AcadianTree tree);
        }
        #endregion

        #region EnhancedDictionary
        /// <summary>
        /// Dictionary with the same get-or-create indexer as PointRates. It lets a calibration row
        /// build its whole path in one expression.
        /// </summary>
        private class EnhancedDictionary<K, V> : Dictionary<K, V> where V : new()
        {
            public V this[K key, bool createIfNotContains]
            {
                get
                {
                    if (base.ContainsKey(key))
                        return base[key];

                    V value = new V();
                    base.Add(key, value);
                    return value;
                }
            }
        }
        #endregion
    }
}
