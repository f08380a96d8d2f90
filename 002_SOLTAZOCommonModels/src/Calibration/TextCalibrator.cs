/*
 * Builds a per-species lookup table from delimited text and predicts a value for a tree by
 * interpolating within it. Each row gives a species, then one key for each predictor column, then
 * the response. InternalCalibrate follows those keys down a tree of PointRates nodes, one level
 * per predictor, creating nodes as needed and storing the response at the bottom. Predict starts
 * at the species root; at each level it reads that level's attribute, picks the two bracketing
 * keys and interpolates linearly between their sub-results, clamping to the end keys. Predictors
 * are either built-in stand or tree measures or caller-supplied functions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SOLTAZO.CommonModels.Calibration
{
    public sealed class MatrixModel
    {
        private readonly SpeciesRates speciesRates;

        #region Initialization
        public string CalibrationFile { get; private set; }

        public MatrixModel()
        {
            this.speciesRates = new SpeciesRates();
        }

        /// <summary>
        /// Disposing the StreamReader also closes the caller's stream; CalibrationFile is not
        /// changed by this overload.
        /// </summary>
        public void Calibrate(Stream calibration, TreeSpeciesList speciesList, Dictionary<string, Func<ITree, double>> userDefinedPredictorFunctions = null)
        {
            using (var sr = new StreamReader(calibration))
                this.InternalCalibrate(sr, speciesList, userDefinedPredictorFunctions);
        }

        public void Calibrate(string calibrationFile, TreeSpeciesList speciesList, Dictionary<string, Func<ITree, double>> userDefinedPredictorFunctions = null)
        {
            if (!File.Exists(calibrationFile)) throw new VariantException("Failed to locate calibration file: '{0}'", calibrationFile);
            try
            {
                // Set before reading, so it keeps the path even when parsing fails; any failure is
                // rethrown as a VariantException naming the file.
                CalibrationFile = calibrationFile;
                using (var sr = new StreamReader(calibrationFile))
                    this.InternalCalibrate(sr, speciesList, userDefinedPredictorFunctions);
            }
            catch (Exception ex)
            {
                throw new VariantException("Failed to load custom calibration. Check calibration file: '{0}'", ex, calibrationFile);
            }
        }

        private void InternalCalibrate(StreamReader sr, TreeSpeciesList speciesList, Dictionary<string, Func<ITree, double>> userDefinedPredictorFunctions = null)
        {
            //Read the header line
            string line = null;
            string[] array = null;
            // Tabs and commas both separate fields and empty entries are removed, so consecutive
            // delimiters count as one and a blank cell shifts the later values left.
            char[] splitDlmtrs = { '\t', ',' };
            int lineCnt = 1;
            line = sr.ReadLine();
            if (line == null) throw new ModelException("Blank calibration file stream.");
            // Only the first character of the header line is checked for a quote.
            if (line.StartsWith("\"")) throw new ModelException("Calibration file must not contain quote characters.");
            var headerLine = line.Split(splitDlmtrs, StringSplitOptions.RemoveEmptyEntries);
            if (!headerLine[0].Equals("Species", StringComparison.OrdinalIgnoreCase)) throw new ModelException("Expected 'Species' in the first header column position in the calibration file.");
            if (headerLine.Length < 3) throw new ModelException("Expected 3 or more columns in calibration file: 'Species,Predictors,.,.,.,Prediction'");
            // Takes every header column after Species, including the last one, which names the
            // leaf level. For example, the header 'Species,BA,DBH,Response' gives the predictors
            // BA, DBH and Response.
            var predictors = headerLine.Skip(1).ToArray();
            while ((line = sr.ReadLine()) != null)
            {
                lineCnt++;
                array = line.Split(splitDlmtrs, StringSplitOptions.RemoveEmptyEntries);

                //Interpret the array
                try
                {
                    var spp = speciesList.Find(array[0], true);
                    // Every cell after the species must parse as a float; a row with fewer values
                    // than predictors fails inside the loop, and the error is reported with its
                    // line number below.
                    var values = array.Skip(1).Select(x => float.Parse(x)).ToArray();
                    // Trace of the row 'DF,100,10,0.5' under that header: the species root is a BA
                    // node, key 100 leads to a DBH node, and key 10 leads to a Response node whose
                    // Response becomes 0.5. Existing nodes are reused, so calling Calibrate again
                    // merges rows, and a repeated key path overwrites the earlier response.
                    var prd = speciesRates.GetSafe(predictors.First(), userDefinedPredictorFunctions, spp.Code);
                    for (int i = 1; i < predictors.Length; i++)
                        prd = prd.GetSafe(values[i - 1], predictors[i], userDefinedPredictorFunctions);
                    prd.Response = values.Last();
                }
                catch (Exception ex)
                {
                    throw new VariantException("Failed to parse user-defined model calibration row '{0}'", ex, lineCnt);
                }
            }

        }

        #endregion

        public double Predict(ITree tree)
        {
            // A species with no calibration rows yields NaN rather than an exception.
            if (!speciesRates.ContainsKey(tree.Species.Code)) return double.NaN;
            return speciesRates[tree.Species.Code].Predict(tree);
        }


        #region Support Methods

        /// <summary>
        /// Writes the string into a MemoryStream and rewinds it so it can be passed to
        /// Calibrate(Stream); the writer is not disposed, so the stream stays open.
        /// </summary>
        internal static Stream ToStream(string s)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Matches names to built-in codes ignoring case; any unknown name throws a ModelException
        /// naming it.
        /// </summary>
        private static List<SystemDefinedPredictorCodes> GetPredictors(IEnumerable<string> predictors)
        {
            var Predictors = new List<SystemDefinedPredictorCodes>();
            foreach (var pred in predictors)
            {
                try
                {
                    var matchingPds = (SystemDefinedPredictorCodes)Enum.Parse(typeof(SystemDefinedPredictorCodes), pred, true);
                    Predictors.Add(matchingPds);
                }
                catch (Exception ex)
                {
                    throw new ModelException(@"Predictor '{0}' is not recognized by the calibrator.", ex, pred);
                }
            }
            return Predictors;
        }

        #endregion

        /// <summary>
        /// Response marks a leaf that holds a value; UserDefined marks a node whose attribute comes
        /// from a caller-supplied function.
        /// </summary>
        private enum SystemDefinedPredictorCodes
        {
            Response = 0,
            BA = 1,
            QMD = 2,
            STEMS = 3,
            LHT,
            TopHT100,
            BAL,
            DBH,
            HT,
            Age,
            Site,
            UserDefined
        }

        private abstract class EnhancedDictionary<K>
            : Dictionary<K, PointRates>
        {
            /// <summary>
            /// Returns the existing root for the key or creates one, so all rows for a species
            /// share one root whose predictor is set when the first row for that species creates
            /// it.
            /// </summary>
            public PointRates GetSafe(string predictor, Dictionary<string, Func<ITree, double>> userDefinedPredictorFunctions, K key)
            {
                if (this.ContainsKey(key)) return this[key];
                var newItem = new PointRates(predictor, userDefinedPredictorFunctions);
                this.Add(key, newItem);
                return newItem;
            }
        }

        private sealed class SpeciesRates : EnhancedDictionary<PlantCodes>
        { }

        private sealed class PointRates
        {
            public PointRates(string predictor, Dictionary<string, Func<ITree, double>> userDefinedPredictorFunctions)
            {
                // Caller-supplied functions are checked first, so one that shares a built-in
                // predictor's name replaces it.
                if (userDefinedPredictorFunctions != null && userDefinedPredictorFunctions.ContainsKey(predictor))
                {
                    this.PredictorCode = SystemDefinedPredictorCodes.UserDefined;
                    this.PredictorVariableName = predictor;
                    this.Response = double.NaN;
                    this.Items = new SortedList<float, PointRates>();
                    this.GetTreeAttribute = userDefinedPredictorFunctions[predictor];
                }
                else
                {
                    SystemDefinedPredictorCodes predictorVar;
                    // This parse is case-sensitive, unlike GetPredictors; the name 'UserDefined'
                    // parses but reaches the default case below and throws.
                    if (Enum.TryParse(predictor, out predictorVar))
                    {
                        InitializeInternalPredictorFunction(predictorVar);
                    }
                    else
                        throw new ModelException(@"Matrix model predictor function '{0}' is undefined.", predictor);
                }
            }

            private void InitializeInternalPredictorFunction(SystemDefinedPredictorCodes predictor)
            {
                this.PredictorCode = predictor;
                this.PredictorVariableName = predictor.ToString();
                this.Response = double.NaN;
                // Response nodes get no Items and no attribute function, and Predict returns their
                // Response directly.
                if (this.PredictorCode != SystemDefinedPredictorCodes.Response)
                    this.Items = new SortedList<float, PointRates>();
                switch (predictor)
                {
                    case SystemDefinedPredictorCodes.Site:
                        this.GetTreeAttribute = new Func<ITree, double>(GetPointSite);
                        break;
                    case SystemDefinedPredictorCodes.BA:
                        this.GetTreeAttribute = new Func<ITree, double>(GetPointBA);
                        break;
                    case SystemDefinedPredictorCodes.LHT:
                        this.GetTreeAttribute = new Func<ITree, double>(GetPointLHT);
                        break;
                    case SystemDefinedPredictorCodes.BAL:
                        this.GetTreeAttribute = new Func<ITree, double>(GetPointBAL);
                        break;
                    case SystemDefinedPredictorCodes.TopHT100:
                        this.GetTreeAttribute = new Func<ITree, double>(GetPointTopHeight100);
                        break;
                    case SystemDefinedPredictorCodes.QMD:
                        this.GetTreeAttribute = new Func<ITree, double>(GetPointQMD);
                        break;
                    case SystemDefinedPredictorCodes.STEMS:
                        this.GetTreeAttribute = new Func<ITree, double>(GetPointStems);
                        break;
                    case SystemDefinedPredictorCodes.DBH:
                        this.GetTreeAttribute = new Func<ITree, double>(GetPointDBH);
                        break;
                    case SystemDefinedPredictorCodes.HT:
                        this.GetTreeAttribute = new Func<ITree, double>(GetPointHeight);
                        break;
                    case SystemDefinedPredictorCodes.Age:
                        this.GetTreeAttribute = new Func<ITree, double>(GetPointAge);
                        break;
                    case SystemDefinedPredictorCodes.Response: break;
                    default:
                        throw new ModelException(@"Matrix model predictor function '{0}' is undefined.", predictor.ToString());
                }
            }

            /// <summary>
            /// A SortedList lookup that throws KeyNotFoundException for a key that did not appear
            /// in the calibration.
            /// </summary>
            public PointRates this[float key] { get { return this.Items[key]; } }
            public SystemDefinedPredictorCodes PredictorCode { get; set; }
            public string PredictorVariableName { get; set; }
            public SortedList<float, PointRates> Items { get; set; }
            public double Response { get; set; }
            private Func<ITree, double> GetTreeAttribute { get; set; }

            public PointRates GetSafe(float key, string predictor, Dictionary<string, Func<ITree, double>> userDefinedPredictorFunctions)
            {
                if (this.Items.ContainsKey(key)) return this.Items[key];
                var newItem = new PointRates(predictor, userDefinedPredictorFunctions);
                this.Items.Add(key, newItem);
                return newItem;
            }

            public double Predict(ITree tree)
            {
                if (this.Items == null) return this.Response;
                // A single child is returned without reading the attribute, so a level with one
                // key applies at any attribute value.
                if (this.Items.Count == 1)
                {
                    //There is only one data row, so return that value.
                    double rtv = this.Items.Values[0].Predict(tree);
                    if (double.IsNaN(rtv))
                        throw new VariantException("Predicted a rate equal to NaN for tree:\r\n\t{0}", tree);
                    return rtv;
                }

                //Interpolate.
                double xVal = GetTreeAttribute(tree);
                int lwrIdx = -1, uprIdx = -1;
                // Finds the first key not below the attribute value. With keys 100 and 200 and
                // sub-results 0.4 and 0.6: x of 150 gives upper index 1 and lower index 0, a slope
                // of 0.002 and a result of 0.5. x of 50 gives upper index 0, so keys 0 and 1 are
                // used and x is clamped to 100, giving 0.4. x of 250 finds no key, so the last two
                // keys are used and x is clamped to 200, giving 0.6.
                for (int i = 0; i < this.Items.Count; i++)
                {
                    if (xVal <= this.Items.Keys[i])
                    {
                        uprIdx = i;
                        break;
                    }
                }

                if (uprIdx == 0) { lwrIdx = 0; uprIdx = 1; }
                else if (uprIdx == -1) { lwrIdx = Math.Max(0, this.Items.Count - 2); uprIdx = Math.Max(0, this.Items.Count - 1); }
                else lwrIdx = uprIdx - 1;

                var x1 = this.Items.Keys[lwrIdx];
                // Both neighbours are evaluated recursively, and each reads the attribute for its
                // own level.
                var y1 = this.Items.Values[lwrIdx].Predict(tree);
                var x2 = this.Items.Keys[uprIdx];
                var y2 = this.Items.Values[uprIdx].Predict(tree);
                
                if (xVal < x1) xVal = x1; //Can't extrapolate over the range given.
                if (xVal > x2) xVal = x2; //Can't extrapolate over the range given.

                var retVal = InterpolateY(xVal, x1, y1, x2, y2);
                if (double.IsNaN(retVal))
                    throw new VariantException("Predicted a rate equal to NaN for tree:\r\n\t{0}", tree);
                return retVal;
            }

            private static double InterpolateY(double x, double x1, double y1, double x2, double y2)
            {
                // Equal x values would mean dividing by zero, so the average of the two y values
                // is returned instead.
                if (x1 == x2) return (y2 + y1) / 2.0; //If points are equal, return the average y
                double slope = (y2 - y1) / (x2 - x1);
                double intercept = y1 - (slope * x1);
                return slope * x + intercept; //Return interpolated y
            }

            #region Get Tree Attributes

            /// <summary>
            /// Returns a fixed value whatever the tree.
            /// </summary>
            private static double GetPointSite(ITree tree)
            {
                return 3500.0;
            }

            /// <summary>
            /// Stand-level predictors read the after-cut values of the tree's stand.
            /// </summary>
            private static double GetPointBA(ITree tree)
            {
                return tree.Stand.BasalArea_AfterCut;
            }

            private static double GetPointQMD(ITree tree)
            {
                return tree.Stand.QMD_AfterCut;
            }

            private static double GetPointStems(ITree tree)
            {
                return tree.Stand.Density_AfterCut;
            }

            private static double GetPointLHT(ITree tree)
            {
                return tree.Stand.Calc(StandMeasure.LoreysHeight, CycleStage.AfterCut);
            }

            private static double GetPointTopHeight100(ITree tree)
            {
                return tree.Stand.Calc(StandMeasure.TopHeight100, CycleStage.AfterCut);
            }

            private static double GetPointDBH(ITree tree)
            {
                return tree.DBH;
            }

            private static double GetPointHeight(ITree tree)
            {
                return tree.Height;
            }

            private static double GetPointAge(ITree tree)
            {
                return tree.Stand.Age;
            }

            private static double GetPointBAL(ITree tree)
            {
                return tree.BAL_AfterCut;
            }


            #endregion

            /// <summary>
            /// A leaf shows its rate; any other node shows its predictor name and number of
            /// children.
            /// </summary>
            public override string ToString()
            {
                if (this.PredictorCode == SystemDefinedPredictorCodes.Response)
                    return "Rate = " + Response.ToString();
                if (this.PredictorCode == SystemDefinedPredictorCodes.UserDefined)
                    return PredictorVariableName + "{" + PredictorCode.ToString() + "}["
                        + Items.Count.ToString() + "]";
                return PredictorCode.ToString() + "{SOLTAZO}["
                    + Items.Count.ToString() + "]";
            }
        }



    }
}
