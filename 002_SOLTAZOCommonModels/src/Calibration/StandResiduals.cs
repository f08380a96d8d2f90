/*
 * Pairs each tree's observed and predicted states across a remeasurement period so they can be
 * compared. TreeObservation.Construct takes the original tree plus its model copies at the start
 * and the end (null when the tree died). From these it builds observed/predicted pairs for height,
 * diameter increment and height increment, leaving each one null when there is no measurement.
 * ObservedPredictedPair stores both values as floats and exposes their difference. StandResiduals
 * matches trees from several stand snapshots by ID, and writes and reads a semicolon-delimited
 * text format in which a line starting with '~' opens each stand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;

namespace SOLTAZO.CommonModels.Calibration
{
    /// <summary>
    /// Holds the stand-level context shared by every TreeObservation of one survey; Period supplies
    /// the number of years used to annualize predicted increments.
    /// </summary>
    internal sealed class StandObservation
    {
        public string SurveyID;
        public float BA;
        public Cycle Period;
    }

    internal sealed class TreeObservation
    {
        public StandObservation Stand;
        public long ID;
        public PlantCodes Species;
        public bool HasTopKill;
        public float DBH;
        public float BAL;
        public ObservedPredictedPair HT;
        public ObservedPredictedPair DBHI;
        public ObservedPredictedPair HTI;
        /// <summary>
        /// Construct sets this when no end-of-period tree is given; once set, GetPredicted and
        /// GetObserved refuse the increment models.
        /// </summary>
        public bool Died { get; set; }

        /// <summary>
        /// The HT pair is null when the original tree had no height, and DBHI or HTI may be null
        /// when increments were not measured, so callers must first check that the matching field
        /// is set. A dead tree throws ModelException for either increment before its pair is
        /// touched.
        /// </summary>
        internal float GetPredicted(CalibratableModels model)
        {
            switch (model)
            {
                case CalibratableModels.HT:
                    return this.HT.Predicted;
                case CalibratableModels.DBHI:
                    if (this.Died) throw new ModelException("Cannot get DBHI for Calibrator; tree record '{0}' has died.", this.ID);
                    return this.DBHI.Predicted;
                case CalibratableModels.HTI:
                    if (this.Died) throw new ModelException("Cannot get HTI for Calibrator; tree record '{0}' has died.", this.ID);
                    return this.HTI.Predicted;
                default:
                    throw new SOLTAZOException("Unknown calibratable model '{0}'", model);
            }
        }

        /// <summary>
        /// Same branching as GetPredicted, but returns the measured value, with the same dead-tree
        /// and unknown-model exceptions.
        /// </summary>
        internal float GetObserved(CalibratableModels model)
        {
            switch (model)
            {
                case CalibratableModels.HT:
                    return this.HT.Observed;
                case CalibratableModels.DBHI:
                    if (this.Died) throw new ModelException("Cannot get DBHI for Calibrator; tree record '{0}' has died.", this.ID);
                    return this.DBHI.Observed;
                case CalibratableModels.HTI:
                    if (this.Died) throw new ModelException("Cannot get HTI for Calibrator; tree record '{0}' has died.", this.ID);
                    return this.HTI.Observed;
                default:
                    throw new SOLTAZOException("Unknown calibratable model '{0}'", model);
            }
        }

        /// <summary>
        /// True when at least one of the three pairs was built, meaning the tree has data for some
        /// model.
        /// </summary>
        internal bool HasObservation()
        {
            return this.HT != null || this.DBHI != null || this.HTI != null;
        }

        /// <summary>
        /// predicted0 supplies the start-of-period BAL and the input to the height model.
        /// predicted1 is the projected tree at the end of the period, and passing null marks the
        /// tree as dead.
        /// </summary>
        internal static TreeObservation Construct(ITree original, ITree predicted0, ITree predicted1, StandObservation stand)
        {
            if (original == null) throw new NullReferenceException("Tree object is null!");
            var fitted = new TreeObservation()
            {                
                Stand = stand,
                ID = original.ID,
                Species = original.Species.Code,
                HasTopKill = original.HasTopKill,
                DBH = (float)original.DBH,
                BAL = predicted0.BAL,
                Died = predicted1 == null
            };
            // The divisor for predicted increments comes from the stand's period, not from the
            // trees.
            double years = fitted.Stand.Period.Years;
            if (!fitted.Died && !double.IsNaN(original.DBHIncrement))
            {
                // The observed increment is taken from the record; the predicted one is the
                // projected change per year. Example: DBH 10.0 projected to 12.0 over a 5-year
                // period gives 0.4. A NaN observed increment produces no pair.
                fitted.DBHI = new ObservedPredictedPair(original.DBHIncrement, (predicted1.DBH - original.DBH) / years);
            }
            if (original.HasHeight)
            {
                // The height model is asked about the start-of-period copy, so observed and
                // predicted height refer to the same time point.
                var predHT = predicted0.Stand.Model.PredictHeight(predicted0);
                fitted.HT = new ObservedPredictedPair(original.Height, predHT);
                // A height increment is paired only for trees that have a measured height, are
                // alive at the end, and have a non-NaN observed increment. Example: height 20
                // projected to 23 over 5 years predicts 0.6.
                if (!fitted.Died && !double.IsNaN(original.HeightIncrement))
                {
                    fitted.HTI = new ObservedPredictedPair(original.HeightIncrement, (predicted1.Height - original.Height) / years);
                }
            }
            return fitted;
        }
    }

    internal sealed class ObservedPredictedPair
    {
        public ObservedPredictedPair(float observedValue, float predictedValue)
        {
            this.Observed = observedValue;
            this.Predicted = predictedValue;
        }
        /// <summary>
        /// Narrows double inputs to float, so both values are stored at single precision.
        /// </summary>
        public ObservedPredictedPair(double observedValue, double predictedValue)
            : this((float)observedValue, (float)predictedValue)
        { }
        public readonly float Observed;
        public readonly float Predicted;
        /// <summary>
        /// Observed minus predicted: observed 30 and predicted 28 give 2, so a positive residual
        /// means the model predicted too low.
        /// </summary>
        public float Residual
        {
            get { return this.Observed - this.Predicted; }
        }
    }

    /// <summary>
    /// Marked obsolete with the error flag, so references to it from other non-obsolete code fail
    /// to compile.
    /// </summary>
    [Obsolete("Depreciated", true)]
    internal sealed class StandResiduals
    {
        /// <summary>
        /// Backing list filled by Read and by both Construct methods; Trees exposes it read-only.
        /// </summary>
        private readonly List<_TreeResiduals> trees;
        private const char delimiter = ';';

        #region Constructor

        private StandResiduals()
        {
            this.trees = new List<_TreeResiduals>();
            this.Trees = new ReadOnlyCollection<_TreeResiduals>(this.trees);
        }

        #endregion

        #region Properties

        public string Scenario { get; private set; }
        public string SurveyID { get; private set; }
        public Cycle RemeasurePeriod { get; private set; }
        public double BA { get; private set; }
        public ReadOnlyCollection<_TreeResiduals> Trees { get; private set; }

        #endregion

        #region IO

        /// <summary>
        /// Writes a header line '~;Scenario;SurveyID;StartYear;Years;BA', then one 18-field line
        /// per tree, which is the layout Read expects. With append set to true, successive stands
        /// accumulate in the same file.
        /// </summary>
        public void ToFile(string filePath, bool append)
        {
            using (var writ = new StreamWriter(filePath, append))
            {
                writ.Write('~'); writ.Write(delimiter);
                writ.Write(this.Scenario); writ.Write(delimiter);
                writ.Write(this.SurveyID); writ.Write(delimiter);
                writ.Write(this.RemeasurePeriod.StartYear); writ.Write(delimiter);
                writ.Write(this.RemeasurePeriod.Years); writ.Write(delimiter);
                writ.WriteLine(this.BA);
                foreach (_TreeResiduals record in this.trees)
                {
                    writ.Write(record.ID); writ.Write(delimiter);
                    writ.Write(record.Species); writ.Write(delimiter);
                    writ.Write(record.HasTopKill); writ.Write(delimiter);
                    writ.Write(record.BAL); writ.Write(delimiter);
                    writ.Write(record.DBH); writ.Write(delimiter);
                    writ.Write(record.DBHEnd.Observed); writ.Write(delimiter);
                    writ.Write(record.DBHEnd.Predicted); writ.Write(delimiter);
                    writ.Write(record.Height.Observed); writ.Write(delimiter);
                    writ.Write(record.Height.Predicted); writ.Write(delimiter);
                    writ.Write(record.HeightEnd.Observed); writ.Write(delimiter);
                    writ.Write(record.HeightEnd.Predicted); writ.Write(delimiter);
                    writ.Write(record.CrownRatio.Observed); writ.Write(delimiter);
                    writ.Write(record.CrownRatio.Predicted); writ.Write(delimiter);
                    writ.Write(record.CrownRatioEnd.Observed); writ.Write(delimiter);
                    writ.Write(record.CrownRatioEnd.Predicted); writ.Write(delimiter);
                    writ.Write(record.Stems); writ.Write(delimiter);
                    writ.Write(record.StemsEnd.Observed); writ.Write(delimiter);
                    writ.WriteLine(record.StemsEnd.Predicted);
                }
            }
        }
        /// <summary>
        /// This is a lazy iterator: the existence check and the file opening run only when
        /// enumeration starts. Each stand is yielded when the next '~' header or the end of the
        /// file is reached, so its trees are complete before it is returned.
        /// </summary>
        public static IEnumerable<StandResiduals> Read(string residualFile)
        {
            if (!File.Exists(residualFile)) throw new SOLTAZOException("Residual file does not exist: '{0}'.", residualFile);
            int lineCnt = 0;
            StandResiduals retVal = null;
            using (var sr = new StreamReader(residualFile))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {

                    lineCnt++;
                    // Blank and whitespace-only lines are skipped but still counted, so reported
                    // line numbers match the file.
                    if (line.Length == 0 || string.IsNullOrWhiteSpace(line)) continue;
                    if (line[0] == '~')
                    {//Stand header found
                        if (retVal != null) yield return retVal;
                        retVal = new StandResiduals();
                        var items = Regex.Split(line, ";");
                        // The header must split into exactly six fields; a scenario or survey ID
                        // containing ';' changes the count and is rejected.
                        if (items.Length != 6)
                            throw new SOLTAZOException("Failed to read residual file. Unexpected stand header format on line '{0}'.", lineCnt);
                        try
                        {
                            retVal.Scenario = items[1];
                            retVal.SurveyID = items[2];
                            // Fields 3 and 4 hold the start year and length written by ToFile, and
                            // rebuild the period the same way Construct does.
                            retVal.RemeasurePeriod = new Cycle(0, int.Parse(items[3]), int.Parse(items[4]), true);
                            retVal.BA = double.Parse(items[5]);

                        }
                        catch (Exception ex)
                        {
                            throw new SOLTAZOException("Failed to read residual file. Unexpected stand header format on line '{0}'.", ex, lineCnt);
                        }
                        continue;
                    }

                    var lineItems = Regex.Split(line, ";");
                    if (lineItems.Length != 18)
                        throw new SOLTAZOException("Failed to read residual file. Unexpected tree line format on line '{0}'.", lineCnt);
                    _TreeResiduals tree = new _TreeResiduals();
                    try
                    {
                        // A tree line that comes before any header leaves retVal null; the
                        // resulting exception is caught below and reported as a tree-line format
                        // error.
                        tree.Years = retVal.RemeasurePeriod.Years;
                        tree.ID = long.Parse(lineItems[0]);
                        tree.Species = TreeSpecies.ParsePlantCode(lineItems[1]);
                        tree.HasTopKill = bool.Parse(lineItems[2]);
                        tree.BAL = float.Parse(lineItems[3]);
                        tree.DBH = float.Parse(lineItems[4]);
                        tree.DBHEnd = new _ObservedPredictedPair(float.Parse(lineItems[5]), float.Parse(lineItems[6]));
                        tree.Height = new _ObservedPredictedPair(float.Parse(lineItems[7]), float.Parse(lineItems[8]));
                        tree.HeightEnd = new _ObservedPredictedPair(float.Parse(lineItems[9]), float.Parse(lineItems[10]));
                        tree.CrownRatio = new _ObservedPredictedPair(float.Parse(lineItems[11]), float.Parse(lineItems[12]));
                        tree.CrownRatioEnd = new _ObservedPredictedPair(float.Parse(lineItems[13]), float.Parse(lineItems[14]));
                        tree.Stems = float.Parse(lineItems[15]);
                        tree.StemsEnd = new _ObservedPredictedPair(float.Parse(lineItems[16]), float.Parse(lineItems[17]));
                    }
                    catch (Exception ex)
                    {
                        throw new SOLTAZOException("Failed to read residual file. Unexpected tree line format on line '{0}'.", ex, lineCnt);
                    }
                    retVal.trees.Add(tree);
                }
            }
            if (retVal != null) yield return retVal;
        }

        #endregion

        #region Static Constructor


        /// <summary>
        /// Aligns four snapshots by tree ID into the slots [observed start, predicted start,
        /// observed end, predicted end]. The period starts at the first survey year and lasts until
        /// the second, so surveys 10 years apart give a 10-year period.
        /// </summary>
        internal static StandResiduals Construct(IStand observed0, IStand predicted0, IStand observed1, IStand predicted1)
        {
            var retVal = new StandResiduals();
            retVal.Scenario = observed0.Scenario;
            retVal.SurveyID = observed0.SurveyID;
            retVal.RemeasurePeriod = new Cycle(0, observed0.SurveyYear, observed1.SurveyYear - observed0.SurveyYear, true);
            retVal.BA = predicted0.BasalArea;

            //Populate a dictionary of trees.
            Dictionary<long, ITree[]> dic = new Dictionary<long, ITree[]>();
            foreach (ITree tree in observed0.GetTrees())
            {
                // Negative IDs are rejected, and a repeated ID makes Dictionary.Add throw, so the
                // start survey needs unique non-negative IDs.
                if (tree.ID >= 0) dic.Add(tree.ID, new ITree[] { tree, null, null, null });
                else throw new ModelException("When comparing observed vs. predicted stand growth, all trees must be assigned an ID >= 0 before records are loaded.\r\nCheck survey ID '{0}'", observed0.SurveyID);

            }

            // Every predicted start tree must match an observed start tree by ID; a miss surfaces
            // as a ModelException.
            foreach (ITree tree in predicted0.GetTrees())
            {
                try
                {
                    dic[tree.ID][1] = tree;
                }
                catch (KeyNotFoundException ex)
                {
                    throw new ModelException("Different trees found when comparing same stand. The error should never occur.", ex);
                }
            }

            foreach (ITree tree in observed1.GetTrees())
            {
                if (tree.ID < 0) throw new ModelException("When comparing observed vs. predicted stand growth, all trees must be assigned an ID >= 0 before records are loaded.\r\nCheck survey ID '{0}'", observed0.SurveyID);
                // An end-survey tree that is absent at the start gets its own entry with empty
                // start slots; a repeated ID within the end survey overwrites the earlier slot.
                if (dic.ContainsKey(tree.ID)) dic[tree.ID][2] = tree;
                else dic.Add(tree.ID, new ITree[] { null, null, tree, null });
            }

            foreach (ITree tree in predicted1.GetTrees())
            {
                if (dic.ContainsKey(tree.ID)) dic[tree.ID][3] = tree;
                else dic.Add(tree.ID, new ITree[] { null, null, null, tree });
            }

            foreach (ITree[] items in dic.Values)
            {
                retVal.trees.Add(_TreeResiduals.Construct(items[0], items[1], items[2], items[3]));
            }
            return retVal;
        }

        /// <summary>
        /// Three-snapshot variant with the slots [original, predicted start, projected end]. The
        /// period runs from the survey year to the end year of predicted1's cycle.
        /// </summary>
        internal static StandResiduals Construct(IStand original, IStand predicted0, IStand predicted1)
        {
            var retVal = new StandResiduals();
            retVal.Scenario = original.Scenario;
            retVal.SurveyID = original.SurveyID;
            retVal.RemeasurePeriod = new Cycle(0, original.SurveyYear, predicted1.Cycle.EndYear - original.SurveyYear, true);
            retVal.BA = predicted0.BasalArea;

            //Populate a dictionary of trees.
            Dictionary<long, ITree[]> dic = new Dictionary<long, ITree[]>();
            foreach (ITree tree in original.GetTrees())
            {
                dic.Add(tree.ID, new ITree[] { tree, null, null });
            }

            foreach (ITree tree in predicted0.GetTrees())
            {
                try
                {
                    dic[tree.ID][1] = tree;
                }
                catch (KeyNotFoundException ex)
                {
                    throw new ModelException("Different trees found when comparing same stand. The error should never occur.", ex);
                }
            }

            foreach (ITree tree in predicted1.GetTrees())
            {
                // Projected trees with no original record are dropped, unlike in the four-stand
                // overload; original trees missing here keep a null end slot.
                if (dic.ContainsKey(tree.ID)) dic[tree.ID][2] = tree;
            }

            ICalibratable cal = predicted0.Model.HeightModel as ICalibratable;
            // The height model's calibration is switched off while the rows are built and switched
            // back on afterwards, so residual heights come from the uncalibrated model.
            if (cal != null && cal.Enabled)
            {//Use the uncalibrated model to populate the dictionary.
                cal.Enabled = false;
                foreach (ITree[] items in dic.Values)
                {
                    retVal.trees.Add(_TreeResiduals.Construct(items[0], items[1], items[2], retVal.RemeasurePeriod.Years));
                }
                //Put back calibrated model back on to Stand callback
                cal.Enabled = true;
            }
            else foreach (ITree[] items in dic.Values)
                {
                    retVal.trees.Add(_TreeResiduals.Construct(items[0], items[1], items[2], retVal.RemeasurePeriod.Years));
                }
            return retVal;
        }
        #endregion

    }
}
