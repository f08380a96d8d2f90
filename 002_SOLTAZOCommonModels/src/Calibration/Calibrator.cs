/*
 * Records tree observations while stands are simulated, fits per-species corrections to the height
 * (HT), diameter-increment (DBHI) and height-increment (HTI) predictions, and applies loaded
 * corrections during later runs. Start creates the observation list that AddObservations fills.
 * Build then groups the observations by species for each model type, scores the base predictions
 * against the observed values, refits the failing ones through Calibrate, and writes the accepted
 * fits either as "~MODEL=" lines or as an ACTIONS command block. Load reads "~MODEL=" lines back
 * into one CalibratedSpeciesModels per model type, and the Amend methods mix each species fit with
 * the base prediction using a blend ratio derived from the current cycle. Observations is null
 * until Start, and _HT, _DBHI and _HTI are null until Load finds matching models. Clear, Start and
 * Load each reset part of this shared state, so recording and applying a calibration never run at
 * the same time.
 */
using SOLTAZO.CommonModels.Statistics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace SOLTAZO.CommonModels.Calibration;

/// <summary>
/// Holds both the recording state and the loaded calibrations; one instance serves both Build and
/// the simulation-time Amend methods.
/// </summary>
public sealed class Calibrator
{
    #region private classes.

    /// <summary>
    /// Result of scoring one species' base predictions for one model type in Calibrate.
    /// CalibratedModel stays null when validation passed, and species whose refit threw are never
    /// added at all.
    /// </summary>
    sealed class Recalibration
    {
        public CalibratableModels Type { get; set; }
        public PlantCodes Species { get; set; }
        public IList<TreeObservation> Trees { get; set; }
        public RegressionModel ValidatedModel { get; set; }
        public double ValidatedScore { get; set; }
        public double BaseMSE { get; set; }
        public double BaseMB { get; set; }
        public double BaseMAB { get; set; }
        public double BaseMBW { get; set; }
        public RegressionModel CalibratedModel { get; set; }
        public Tuple<double, double> DBH_Bounds { get; set; }
        public Tuple<double, double> BAL_Bounds { get; set; }

        /// <summary>
        /// Turns an accepted refit into the linear form that Predict uses. Each regression
        /// parameter is matched by name without regard to case, and any coefficient with no
        /// matching parameter stays 0. Only IsRecalibrated entries reach this method, so
        /// CalibratedModel is non-null here.
        /// </summary>
        public CalibratedSpeciesModel ToCalibratedModel()
        {
            var md = new CalibratedSpeciesModel();
            md.Type = this.Type;
            md.Species = this.Species;
            foreach (var t in this.CalibratedModel.Parameters)
            {
                switch (t.Name.ToUpper())
                {
                    case "INTERCEPT":
                        md.Coeff_Intercept = t.Coefficient;
                        break;
                    // Calibrate names the base-prediction variable after the model type ("HT",
                    // "DBHI" or "HTI"), so those names all land on the predicted-value
                    // coefficient.
                    case "PREDICTED":
                    case "DBHI":
                    case "HTI":
                    case "HT":
                        md.Coeff_Predicted = t.Coefficient;
                        break;
                    case "DBH":
                        md.Coeff_DBH = t.Coefficient;
                        break;
                    case "BAL":
                        md.Coeff_BAL = t.Coefficient;
                        break;
                    case "STANDBA":
                        md.Coeff_StandBA = t.Coefficient;
                        break;
                    default:
                        // An unrecognised parameter name aborts the whole write instead of being
                        // silently dropped.
                        throw new ModelException("Unknown calibration variable '{0}'.", t.Name);
                }
            }
            // The observed DBH and BAL ranges become the model's validity window; Predict returns
            // the base value for trees outside it.
            md.MinDBH = this.DBH_Bounds.Item1;
            md.MaxDBH = this.DBH_Bounds.Item2;
            md.MinBAL = this.BAL_Bounds.Item1;
            md.MaxBAL = this.BAL_Bounds.Item2;
            return md;
        }
    }

    /// <summary>
    /// All species corrections loaded for a single model type, plus the cycle window that controls
    /// how strongly they apply.
    /// </summary>
    sealed class CalibratedSpeciesModels
    {
        public Dictionary<PlantCodes, CalibratedSpeciesModel> SpeciesModels;

        /// <summary>
        /// Enforces 0 &lt;= start &lt;= blend &lt;= end; a negative end is rejected through the
        /// chain of checks.
        /// </summary>
        public CalibratedSpeciesModels(int start, int blend, int end)
        {
            this.SpeciesModels = new Dictionary<PlantCodes, CalibratedSpeciesModel>();
            if (start < 0)
                throw new ModelException("Calibration StartCycle argument '{0}' must be >= zero.", start);
            if (blend < 0)
                throw new ModelException("Calibration BlendCycle argument '{0}' must be >= zero.", blend);
            if (start > blend)
                throw new ModelException("Calibration cycle argument error: StartCycle '{0}' > BlendCycle '{1}'", start, blend);
            if (blend > end)
                throw new ModelException("Calibration cycle argument error: BlendCycle '{0}' > EndCycle '{1}'", blend, end);

            this.StartCycle = start;
            this.BlendCycle = blend;
            this.EndCycle = end;
        }

        public int StartCycle { get; set; }
        public int BlendCycle { get; set; }
        public int EndCycle { get; set; }
        public double BlendRatio { get; set; }

        /// <summary>
        /// Pushes the ratio down to every species model, because Predict reads its own BlendRatio
        /// field rather than this object's.
        /// </summary>
        public void UpdateBlendRatios(Cycle cycle)
        {
            this.BlendRatio = this.GetBlendRatio(cycle);
            foreach (var cs in this.SpeciesModels.Values)
            {
                cs.BlendRatio = this.BlendRatio;
            }
        }
        /// <summary>
        /// Full correction from StartCycle through BlendCycle, a linear fade to zero by EndCycle,
        /// and no correction before StartCycle or from EndCycle on. For example, with start=1,
        /// blend=2 and end=6, cycle 0 gives 0, cycles 1 and 2 give 1, cycle 4 gives 0.5, and cycle
        /// 6 gives 0.
        /// </summary>
        public double GetBlendRatio(Cycle cycle)
        {
            if ((int)cycle < this.StartCycle)
                return 0D;
            if ((int)cycle <= this.BlendCycle)
                return 1D;
            if ((int)cycle >= this.EndCycle)
                return 0D;

            // Falls linearly from 1 at BlendCycle to 0 at EndCycle: (4 - 2) / (6 - 2) = 0.5 gives
            // 1 - 0.5 = 0.5.
            return 1D + (0D - 1D) * (((int)cycle - this.BlendCycle) / (double)(this.EndCycle - this.BlendCycle));
        }
    }

    /// <summary>
    /// A linear correction for one species and model type. The bounds default to 0 and +infinity,
    /// so a model deserialized without bounds applies to every tree.
    /// </summary>
    sealed class CalibratedSpeciesModel
    {
        public CalibratableModels Type { get; set; }
        public PlantCodes Species { get; set; }
        public double Coeff_Intercept;
        public double Coeff_Predicted;
        public double Coeff_StandBA;
        public double Coeff_DBH;
        public double Coeff_BAL;
        public double MinBAL;
        public double MaxBAL = double.PositiveInfinity;
        public double MinDBH;
        public double MaxDBH = double.PositiveInfinity;
        /// <summary>
        /// NaN until UpdateBlendRatios runs, so a blend ratio must be set before Predict is used.
        /// </summary>
        public double BlendRatio = Double.NaN;

        /// <summary>
        /// Mixes the base prediction with the linear correction x_o. For example, with intercept
        /// 0.5, predicted coefficient 0.9, all other coefficients 0, predicted 10 and BlendRatio
        /// 0.5: x_o = 0.5 + 9 = 9.5, and the result is 10*0.5 + 9.5*0.5 = 9.75.
        /// </summary>
        public double Predict(ITree t, double predicted)
        {
            if (t.DBH < this.MinDBH || t.DBH > this.MaxDBH || t.BAL < this.MinBAL || t.BAL > this.MaxBAL)
                return predicted;
            // Uses the stand's after-cut basal area, while Calibrate fits the StandBA coefficient
            // against the recorded stand BA.
            var x_o = this.Coeff_Intercept + t.DBH * this.Coeff_DBH + t.BAL * this.Coeff_BAL + t.Stand.BasalArea_AfterCut * this.Coeff_StandBA + predicted * this.Coeff_Predicted;
            return predicted * (1D - this.BlendRatio) + x_o * this.BlendRatio;
        }
        /// <summary>
        /// Writes one line of "KEY=value" pairs joined by "; " with no trailing separator, in the
        /// shape Deserialize expects. The leading "~MODEL=" is also the marker Load scans for.
        /// Numbers use the default double ToString and are read back with double.Parse, so both
        /// follow the current culture.
        /// </summary>
        internal string Serialize()
        {
            return "~MODEL=" + Type.ToString() + "; " +
                "SPECIES=" + this.Species + "; " +
                "INTERCEPT=" + this.Coeff_Intercept + "; " +
                "PREDICTED=" + this.Coeff_Predicted + "; " +
                "STANDBA=" + this.Coeff_StandBA + "; " +
                "DBH=" + this.Coeff_DBH + "; " +
                "BAL=" + this.Coeff_BAL + "; " +
                "MinBAL=" + this.MinBAL + "; " +
                "MaxBAL=" + this.MaxBAL + "; " +
                "MinDBH=" + this.MinDBH + "; " +
                "MaxDBH=" + this.MaxDBH;
        }
        /// <summary>
        /// Parses one serialized line by splitting on ';' and then on '='. Every piece must give
        /// exactly two trimmed parts; for example, a trailing ';' leaves an empty piece and is
        /// rejected. Keys and enum names are matched without regard to case, and a key that never
        /// appears keeps its field default.
        /// </summary>
        internal static CalibratedSpeciesModel Deserialize(string model)
        {
            try
            {
                var speciesModel = new CalibratedSpeciesModel();
                // Each element is a [key, value] pair after trimming, so spaces around ';' and '='
                // are ignored.
                var aryPairs = (from x in model.Split(';') select (from i in x.Split('=') select i.Trim()).ToArray()).ToArray();
                foreach (var arr in aryPairs)
                {
                    if (arr.Length != 2)
                        throw new SOLTAZOException("Unrecognized calibration model format: {0}.", model);
                    switch (arr[0].ToUpper())
                    {
                        case "~MODEL":
                            speciesModel.Type = (CalibratableModels)Enum.Parse(typeof(CalibratableModels), arr[1], true);
                            break;
                        case "SPECIES":
                            speciesModel.Species = (PlantCodes)Enum.Parse(typeof(PlantCodes), arr[1], true);
                            break;
                        case "INTERCEPT":
                            speciesModel.Coeff_Intercept = double.Parse(arr[1]);
                            break;
                        case "PREDICTED":
                            speciesModel.Coeff_Predicted = double.Parse(arr[1]);
                            break;
                        case "STANDBA":
                            speciesModel.Coeff_StandBA = double.Parse(arr[1]);
                            break;
                        case "BAL":
                            speciesModel.Coeff_BAL = double.Parse(arr[1]);
                            break;
                        case "DBH":
                            speciesModel.Coeff_DBH = double.Parse(arr[1]);
                            break;
                        case "MINBAL":
                            speciesModel.MinBAL = double.Parse(arr[1]);
                            break;
                        case "MAXBAL":
                            speciesModel.MaxBAL = double.Parse(arr[1]);
                            break;
                        case "MINDBH":
                            speciesModel.MinDBH = double.Parse(arr[1]);
                            break;
                        case "MAXDBH":
                            speciesModel.MaxDBH = double.Parse(arr[1]);
                            break;
                        default:
                            throw new ModelException("Failed to parse calibration file. Unknown model property '{0}'.", arr[0].ToUpper());
                    }
                }
                return speciesModel;
            }
            catch (SOLTAZOException) { throw; }
            catch (Exception ex)
            {
                // Enum and number parsing errors are wrapped together with the full line, so the
                // caller sees which model line failed.
                throw new SOLTAZOException("Unrecognized calibration model format: {0}.", ex, model);
            }

        }
    }

    #endregion

    #region fields/properties

    /// <summary>
    /// Null until Start runs; AddObservations appends to it and Build reads it.
    /// </summary>
    private List<TreeObservation> Observations;
    /// <summary>
    /// Loaded HT corrections; null when none were loaded or none matched, which IsEnabled and the
    /// Amend methods treat as "no correction".
    /// </summary>
    private CalibratedSpeciesModels _HT = null;
    private CalibratedSpeciesModels _DBHI = null;
    private CalibratedSpeciesModels _HTI = null;

    #endregion

    #region constructors.

    /// <summary>
    /// By default all three model types are calibrated with the MOD refit, and a species needs more
    /// than 10 trees. MinDBH is left at 0, so no tree is filtered by size.
    /// </summary>
    public Calibrator()
    {
        this.Enabled = true;
        this.Mode = CalibrationModes.MOD;
        this.Models = CalibratableModels.DBHI | CalibratableModels.HT | CalibratableModels.HTI;
        this.MinObservations = 10;
        this.MinSignificance = 0.05;
    }
    #endregion

    #region commands

    [Commandable("Models to calibrate. Default = DBHI,HT,HTI")]
    public CalibratableModels Models { get; set; }
    [Commandable("Calibration mode.")]
    public CalibrationModes Mode { get; set; }
    [Commandable("Minimum required tree observations for validation and recalibration. Default = 10.")]
    public int MinObservations { get; set; }
    [Commandable("Minimum required tree observations for validation and recalibration. Default = 10.")]
    public int MinDBH { get; set; }
    [Commandable("Minimum statistical significance level (p-value; default=0.05) for validation and recalibration.")]
    public double MinSignificance { get; set; }
    /// <summary>
    /// Gates IsEnabled and both increment Amend methods, so corrections can be switched off without
    /// unloading them.
    /// </summary>
    public bool Enabled { get; set; }
    /// <summary>
    /// Set true only by Start, and set back to false by Build, LogPredictions, Load and Clear.
    /// </summary>
    public bool Calibrating { get; private set; }
    /// <summary>
    /// Set by Load when at least one model type received species corrections, and cleared by Clear.
    /// </summary>
    public bool Calibrated { get; private set; }

    /// <summary>
    /// Initializes the Calibrator class and enables recording of tree data during simulations.
    /// </summary>
    [Commandable("Resets the Calibrator and begins recording tree observations/predictions during simulations.")]
    public void Start()
    {
        // Clearing first also drops any loaded calibration, so recorded predictions are not
        // already amended by an earlier Load.
        this.Clear();
        this.Observations = new List<TreeObservation>();
        Dispatch.Message("Calibrator is recording tree observations.");
        this.Calibrating = true;
    }

    #region Build()

    /// <summary>
    /// Performs species tree model validation and recalibration and writes the results to 
    /// a file at calibrationFile that can be loaded using the Load command.
    /// </summary>
    /// <param name="calibrationFile">Text file with calibration format extension (.osmcal) OR command format extension (.osmc). 
    ///                          Depending on the extension, different formats are written.</param>
    /// <param name="appendTrees">If true, tree observations used to fit models are appended.</param>
    /// <param name="appendStatistics">If true, model statistics are appended.</param>
    [Commandable("Performs model validation, recalibration, and saves results to calibrationFile")]
    public void Build([AbsolutePath][Description("Text file with calibration format extension (.osmcal) OR command format extension (.osmc). \r\n" +
        "                                       Depending on the extension, different formats are written.")] string calibrationFile, [Description("If true, model statistics are appended.")] bool appendStatistics, [Description("If true, tree observations used to fit models are appended.")] bool appendTrees)
    {
        // Start must have run; an empty list is allowed and produces the "No observations" file
        // text.
        if (this.Observations == null)
            throw new ModelException("Cannot build calibration file. No observations.");

        // Any name not ending in ".osmcal" (case-insensitive) gets the ACTIONS command format
        // instead of serialized model lines.
        var isCommandFormat = !calibrationFile.EndsWith(".osmcal", StringComparison.OrdinalIgnoreCase);
        this.Calibrating = false;

        var heights = new Dictionary<PlantCodes, List<TreeObservation>>();
        var deltaDbhs = new Dictionary<PlantCodes, List<TreeObservation>>();
        var deltaHts = new Dictionary<PlantCodes, List<TreeObservation>>();

        // Top-killed trees are left out of all three groups. A single tree can join up to three
        // groups, one for each model type that has both an enabled flag and an observed value.
        foreach (var tree in this.Observations)
        {
            if (!tree.HasTopKill)
            {
                if (this.Models.HasFlag(CalibratableModels.HT) && tree.HT != null)
                {
                    if (!heights.ContainsKey(tree.Species))
                        heights.Add(tree.Species, new List<TreeObservation>());
                    heights[tree.Species].Add(tree);
                }
                if (this.Models.HasFlag(CalibratableModels.DBHI) && tree.DBHI != null)
                {
                    if (!deltaDbhs.ContainsKey(tree.Species))
                        deltaDbhs.Add(tree.Species, new List<TreeObservation>());
                    deltaDbhs[tree.Species].Add(tree);
                }
                if (this.Models.HasFlag(CalibratableModels.HTI) && tree.HTI != null)
                {
                    if (!deltaHts.ContainsKey(tree.Species))
                        deltaHts.Add(tree.Species, new List<TreeObservation>());
                    deltaHts[tree.Species].Add(tree);
                }
            }
        }
        // Reports the tree count summed over all species, before the MinObservations filter in
        // Calibrate removes any.
        if (heights.Count > 0)
            Dispatch.Message("Calibrator: '{0}' observations compiled for '{1}' model.", heights.Sum(x => x.Value.Count), CalibratableModels.HT);
        else
            Dispatch.Message("Calibrator: no observations available for '{0}' model.", CalibratableModels.HT);

        if (deltaDbhs.Count > 0)
            Dispatch.Message("Calibrator: '{0}' observations compiled for '{1}' model.", deltaDbhs.Sum(x => x.Value.Count), CalibratableModels.DBHI);
        else
            Dispatch.Message("Calibrator: no observations available for '{0}' model.", CalibratableModels.DBHI);

        if (deltaHts.Count > 0)
            Dispatch.Message("Calibrator: '{0}' observations compiled for '{1}' model.", deltaHts.Sum(x => x.Value.Count), CalibratableModels.HTI);
        else
            Dispatch.Message("Calibrator: no observations available for '{0}' model.", CalibratableModels.HTI);

        var modelSb = new StringBuilder();
        var statsSb = new StringBuilder();
        var obsSb = new StringBuilder();

        // Sections are written in the order HT, DBHI, HTI. Each kind of output goes into its own
        // builder, so the file holds all model blocks first, then all statistics, then all tree
        // rows.
        if (this.Models.HasFlag(CalibratableModels.HT) && heights.Count > 0)
        {
            var modifiers = this.Calibrate(CalibratableModels.HT, heights);
            this.WriteModels(modelSb, modifiers, CalibratableModels.HT, isCommandFormat);
            if (appendStatistics)
                this.WriteStatistics(statsSb, modifiers, CalibratableModels.HT);
            if (appendTrees)
                WriteObservations(obsSb, modifiers, CalibratableModels.HT);
        }
        if (this.Models.HasFlag(CalibratableModels.DBHI) && deltaDbhs.Count > 0)
        {
            var modifiers = this.Calibrate(CalibratableModels.DBHI, deltaDbhs);
            this.WriteModels(modelSb, modifiers, CalibratableModels.DBHI, isCommandFormat);
            if (appendStatistics)
                this.WriteStatistics(statsSb, modifiers, CalibratableModels.DBHI);
            if (appendTrees)
                WriteObservations(obsSb, modifiers, CalibratableModels.DBHI);
        }
        if (this.Models.HasFlag(CalibratableModels.HTI) && deltaHts.Count > 0)
        {
            var modifiers = this.Calibrate(CalibratableModels.HTI, deltaHts);
            this.WriteModels(modelSb, modifiers, CalibratableModels.HTI, isCommandFormat);
            if (appendStatistics)
                this.WriteStatistics(statsSb, modifiers, CalibratableModels.HTI);
            if (appendTrees)
                WriteObservations(obsSb, modifiers, CalibratableModels.HTI);
        }
        // Written only when no model type had any grouped trees; a model type whose trees were too
        // few still writes its own header line.
        if (modelSb.Length == 0)
            modelSb.AppendLine("No observations. No modifiers written.");

        try
        {
            // WriteAllText replaces any existing file, and the two appends then add the optional
            // sections.
            File.WriteAllText(calibrationFile, modelSb.ToString());
            File.AppendAllText(calibrationFile, statsSb.ToString());
            File.AppendAllText(calibrationFile, obsSb.ToString());
            Dispatch.Message("Calibration written to: '{0}'.", calibrationFile);
        }
        catch (Exception ex)
        {
            throw new SOLTAZOException("Failed to write calibration to file: '{0}'", ex, calibrationFile);
        }
    }

    #endregion
    #region LogPredictions()

    /// <summary>
    /// Writes tree model predictions to a text file ('outFile') as stands are simulated. 
    /// </summary>
    /// <param name="outFile">Text file.</param>
    [Commandable("Writes tree model predictions to a text file ('outFile') as stands are simulated.")]
    public void LogPredictions([AbsolutePath][Description("Text file.")] string outFile)
    {
        // Needs recorded observations; unlike Build, an empty list is rejected here.
        if (this.Observations == null || this.Observations.Count == 0)
            throw new ModelException("Cannot write predictions to file. No observations.");

        this.Calibrating = false;
        Dispatch.Message("Writing predictions to file...");

        try
        {
            var countHT = 0;
            var countDBHI = 0;
            var countHTI = 0;

            // The StreamWriter replaces any existing file, and the using block closes it before
            // the summary message.
            using (var sw = new StreamWriter(outFile))
            {
                sw.WriteLine("MODEL\tSurveyID\tTreeID\tSpecies\tStandBA\tDBH\tBAL\tObserved\tPredicted");
                foreach (var tree in this.Observations)
                {
                    // Only the HT rows skip top-killed trees here; DBHI and HTI rows include them.
                    if (this.Models.HasFlag(CalibratableModels.HT) && tree.HT != null && !tree.HasTopKill)
                    {
                        countHT++;
                        WriteObservations(sw, tree, CalibratableModels.HT);
                    }
                    if (this.Models.HasFlag(CalibratableModels.DBHI) && tree.DBHI != null)
                    {
                        countDBHI++;
                        WriteObservations(sw, tree, CalibratableModels.DBHI);
                    }
                    if (this.Models.HasFlag(CalibratableModels.HTI) && tree.HTI != null)
                    {
                        countHTI++;
                        WriteObservations(sw, tree, CalibratableModels.HTI);
                    }
                }
            }
            Dispatch.Message("Predictions [HT = {0},DBHI={1},HTI={2}] written to: '{3}'.", countHT, countDBHI, countHTI, outFile);
        }
        catch (Exception ex)
        {
            throw new SOLTAZOException("Failed to write predictions to file: '{0}'", ex, outFile);
        }
    }

    #endregion
    #region Load()

    /// <summary>
    /// Loads calibrated species models from an SOLTAZO file specified as calibrationFile.
    /// These models will amend SOLTAZO base models predictions for modelType starting at simulation cycle startCycle and 
    /// start blending with predictions from base models between cycle=blendCycle and cycle=endCycle.
    /// </summary>
    /// <param name="startCycle">Simulation cycle to activate calibration (inclusive).</param>
    /// <param name="blendCycle">Simulation cycle to start blending calibration with base predictions.</param>
    /// <param name="endCycle">Simulation cycle to stop using calibration.</param>
    /// <param name="model">Model types to load.</param>
    /// <param name="calibrationFile">Text file with calibration format extension (.osmcal).</param>
    [Commandable("Loads species calibration models from an SOLTAZO calibration file.")]
    public void Load([Description("Model types to load.")] CalibratableModels model, [Description("Simulation cycle to activate calibration.")] int startCycle,
        [Description("Simulation cycle to start blending calibration with base predictions.")] int blendCycle,
        [Description("Simulation cycle to stop using calibration.")] int endCycle,
        [AbsolutePath][Description("Text file with calibration format extension (.osmcal).")]string calibrationFile)
    {
        // Checked before any state changes, so a missing file leaves the current calibration
        // loaded.
        if (!File.Exists(calibrationFile))
            throw new ModelException("Calibration file does not exist: '{0}'.", calibrationFile);
        this.Calibrating = false;

        // Loading ends any recording session by discarding the observations.
        if (this.Observations != null)
        {
            this.Observations.Clear();
            this.Observations = null;
        }

        var models = new List<CalibratedSpeciesModel>();
        var line = (string)null;
        try
        {
            using (var sr = new StreamReader(calibrationFile))
            {
                // Only lines starting with "~MODEL=" (case-insensitive) are parsed, so comments,
                // statistics and tree rows in a Build output file are skipped.
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.StartsWith("~MODEL=", StringComparison.OrdinalIgnoreCase))
                    {
                        models.Add(CalibratedSpeciesModel.Deserialize(line));
                    }
                }
            }

            // Each requested model type gets its own species dictionary from the same parsed list,
            // with the same cycle window. A type that is not requested keeps whatever was loaded
            // before.
            if (model.HasFlag(CalibratableModels.HT))
            {
                this._HT = NewModels(models, CalibratableModels.HT, startCycle, blendCycle, endCycle);
            }
            if (model.HasFlag(CalibratableModels.DBHI))
            {
                this._DBHI = NewModels(models, CalibratableModels.DBHI, startCycle, blendCycle, endCycle);
            }
            if (model.HasFlag(CalibratableModels.HTI))
            {
                this._HTI = NewModels(models, CalibratableModels.HTI, startCycle, blendCycle, endCycle);
            }
        }
        catch (Exception ex)
        {
            // Wraps file, parse, cycle-argument and duplicate-species errors alike. Models
            // assigned before the error stay in place, but Calibrated is not updated.
            throw new ModelException("Failed to read calibration file: '{0}'.", ex, calibrationFile);
        }
        // True when any one model type received corrections, including ones loaded by an earlier
        // call.
        this.Calibrated = this._DBHI != null || this._HT != null || _HTI != null;
    }

    #endregion
    [Commandable("Clears calibration, tree observations, and stops recording tree observations.")]
    public void Clear()
    {
        // Returns the object to its constructed state apart from the commandable settings, which
        // are kept.
        this.Calibrating = false;
        this.Calibrated = false;
        if (this.Observations != null)
        {
            this.Observations.Clear();
            this.Observations = null;
        }
        if (this._HT != null)
        {
            this._HT.SpeciesModels.Clear();
            this._HT = null;
        }
        if (this._DBHI != null)
        {
            this._DBHI.SpeciesModels.Clear();
            this._DBHI = null;
        }
        if (this._HTI != null)
        {
            this._HTI.SpeciesModels.Clear();
            this._HTI = null;
        }
    }
    #endregion

    #region IsXEnabled functions

    /// <summary>
    /// Expects a single flag; a combined value such as HT|DBHI matches no case and returns false.
    /// </summary>
    public bool IsEnabled(CalibratableModels model)
    {
        if (!this.Calibrated || !this.Enabled)
            return false;
        switch (model)
        {
            case CalibratableModels.HT: return this._HT != null;
            case CalibratableModels.DBHI: return this._DBHI != null;
            case CalibratableModels.HTI: return this._HTI != null;
            default: return false;
        }
    }

    #endregion
    #region internal functions

    /// <summary>
    /// Pairs each tree across three stands by ID: slot 0 from original, slot 1 from predicted0,
    /// slot 2 from predicted1. Trees below MinDBH in original or predicted0 are skipped, and a slot
    /// stays null for any tree missing from predicted1.
    /// </summary>
    internal void AddObservations(IStand original, IStand predicted0, IStand predicted1)
    {
        // The observation period runs from the survey year to the end year of predicted1's cycle,
        // and the stand BA comes from predicted0.
        var standObservation = new StandObservation()
        {
            SurveyID = original.SurveyID,
            Period = new Cycle(0, original.SurveyYear, predicted1.Cycle.EndYear - original.SurveyYear, true),
            BA = (float)predicted0.BasalArea,
        };

        var set = new Dictionary<long, ITree[]>();
        // A duplicate tree ID in original would make Dictionary.Add throw.
        foreach (var ot in original.GetTrees().Where(t => { return t.DBH >= MinDBH; }))
            set.Add(ot.ID, new[] { ot, null, null });
        foreach (var pt0 in predicted0.GetTrees().Where(t => { return t.DBH >= MinDBH; }))
        {
            // Every tree of predicted0 that passes the DBH filter must also be in original, or the
            // whole call fails.
            try { set[pt0.ID][1] = pt0; }
            catch (KeyNotFoundException ex) { throw new ModelException("Different trees found when comparing same stand during calibration. The error should never occur.", ex); }
        }
        foreach (var pt1 in predicted1.GetTrees())
        {
            // Trees in predicted1 with no match are ignored.
            if (set.ContainsKey(pt1.ID))
                set[pt1.ID][2] = pt1;
        }

        // When the height model supports calibration and is switched on, it is switched off while
        // the observations are built and then switched back on. Otherwise the same loop runs
        // unchanged.
        var hModel = predicted0.Model.HeightModel as ICalibratable;
        if (hModel != null && hModel.Enabled)
        {
            hModel.Enabled = false;
            foreach (var value in set.Values)
            {
                var t = TreeObservation.Construct(value[0], value[1], value[2], standObservation);
                // Trees for which Construct records no observation are dropped, so Observations
                // may grow by fewer entries than set holds.
                if (t.HasObservation())
                    this.Observations.Add(t);
            }
            hModel.Enabled = true;
        }
        else
        {
            foreach (var value in set.Values)
            {
                var t = TreeObservation.Construct(value[0], value[1], value[2], standObservation);
                if (t.HasObservation())
                    this.Observations.Add(t);
            }
        }
    }
    /// <summary>
    /// Refreshes the HT blend ratios for this cycle as a side effect. Returns the amending delegate
    /// only when HT corrections are enabled and the ratio is above zero; otherwise it returns null.
    /// </summary>
    internal Func<ITree, double, double> GetAmendHeightPrediction(Cycle cycle)
    {
        if (this.IsEnabled(CalibratableModels.HT))
        {
            this.UpdateBlendRatios(CalibratableModels.HT, cycle);
            if (this._HT.BlendRatio > 0D)
                return AmendHeightPrediction;
        }
        return null;
    }
    /// <summary>
    /// Unlike IsEnabled, this accepts combined flags and updates every matching loaded model type.
    /// </summary>
    internal void UpdateBlendRatios(CalibratableModels model, Cycle cycle)
    {
        if (this._HT != null && model.HasFlag(CalibratableModels.HT))
            this._HT.UpdateBlendRatios(cycle);
        if (this._DBHI != null && model.HasFlag(CalibratableModels.DBHI))
            this._DBHI.UpdateBlendRatios(cycle);
        if (this._HTI != null && model.HasFlag(CalibratableModels.HTI))
            this._HTI.UpdateBlendRatios(cycle);
    }
    /// <summary>
    /// Assumes _HT is loaded, which holds when the delegate comes from GetAmendHeightPrediction.
    /// Species with no correction keep the base prediction.
    /// </summary>
    internal double AmendHeightPrediction(ITree tree, double basePrediction)
    {
        if (this._HT.SpeciesModels.ContainsKey(tree.Species.Code))
            return this._HT.SpeciesModels[tree.Species.Code].Predict(tree, basePrediction);
        return basePrediction;
    }
    /// <summary>
    /// Reads each tree's current DBHIncrement as the base prediction and overwrites it, so it must
    /// run after the base increments are set. It checks Enabled and _DBHI directly rather than
    /// going through IsEnabled.
    /// </summary>
    internal void AmendDBHIncrements(IStand stand)
    {
        if (!this.Enabled || this._DBHI == null)
            return;

        this.UpdateBlendRatios(CalibratableModels.DBHI, stand.Cycle);
        if (this._DBHI.BlendRatio <= 0)
            return;

        foreach (var tree in stand.GetTrees())
        {
            if (this._DBHI.SpeciesModels.ContainsKey(tree.Species.Code))
            {
                var dbhi = this._DBHI.SpeciesModels[tree.Species.Code].Predict(tree, tree.DBHIncrement);
                // Clamps the blended result to [0, species MaxDBHIncrement] and warns when it
                // does. For example, with a maximum of 1.2 a result of 1.5 becomes 1.2, and -0.1
                // becomes 0.
                if(dbhi < 0D)
                {
                    Dispatch.Warning("Calibrated DBHI", WarningLevel.Medium, 1, "DBHI calibration for '{0}' resulted in a negative increment of '{1:0.####}' (cm/yr). DBHI set to 0.", tree.Species, dbhi);
                    dbhi = 0D;
                }
                else if(dbhi > tree.Species.MaxDBHIncrement)
                {
                    Dispatch.Warning("Calibrated DBHI", WarningLevel.Medium, 1, "DBHI calibration for '{0}' resulted in an increment of '{1:0.###}' (cm/yr),\r\n" +
                        "which is > max '{2:0.###}' (cm/yr) defined by the variant model. DBHI set to maximum.", tree.Species, dbhi, tree.Species.MaxDBHIncrement);
                    dbhi = tree.Species.MaxDBHIncrement;
                }                
                tree.DBHIncrement = dbhi;
            }
        }
    }
    /// <summary>
    /// Same steps as AmendDBHIncrements, applied to HeightIncrement with the species
    /// height-increment maximum.
    /// </summary>
    internal void AmendHTIncrements(IStand stand)
    {
        if (!this.Enabled || this._HTI == null)
            return;

        this.UpdateBlendRatios(CalibratableModels.HTI, stand.Cycle);
        if (this._HTI.BlendRatio <= 0)
            return;

        foreach (var tree in stand.GetTrees())
        {
            if (this._HTI.SpeciesModels.ContainsKey(tree.Species.Code))
            {
                var hti = this._HTI.SpeciesModels[tree.Species.Code].Predict(tree, tree.HeightIncrement);
                // Clamps to [0, species MaxHeightIncrement] with a warning, as for DBHI.
                if (hti < 0D)
                {
                    Dispatch.Warning("Calibrated HTI", WarningLevel.Medium, 1, "HTI calibration for '{0}' resulted in a negative increment of '{1:0.####}' (m/yr). HTI set to zero.", tree.Species, hti);
                    hti = 0D;
                }
                else if (hti > tree.Species.MaxHeightIncrement)
                {
                    Dispatch.Warning("Calibrated HTI", WarningLevel.Medium, 1, "HTI calibration for '{0}' resulted in an increment of '{1:0.###}' (m/yr),\r\n" +
                        "which is > maximum '{2:0.###}' (m/yr) defined by the variant model. HTI set to maximum.", tree.Species, hti, tree.Species.MaxHeightIncrement);
                    hti = tree.Species.MaxHeightIncrement;
                }                
                tree.HeightIncrement = hti;
            }
        }
    }

    #endregion
    #region private functions

    /// <summary>
    /// Validates each species' model and performs recalibration if necessary.
    /// </summary>
    /// <param name="modelType">The model type</param>
    /// <param name="speciesTrees">the model's tree observations by species</param>
    /// <returns></returns>
    private List<Recalibration> Calibrate(CalibratableModels modelType, Dictionary<PlantCodes, List<TreeObservation>> speciesTrees)
    {
        // Species groups are processed independently. An empty or null input returns an empty
        // list.
        var modifiers = new List<Recalibration>();
        if (speciesTrees == null || speciesTrees.Count == 0)
            return modifiers;

        foreach (var measures in speciesTrees)
        {
            // Strictly more than MinObservations: with the default of 10, a species needs at least
            // 11 trees. Smaller species are left out of the model, statistics and tree output.
            if (measures.Value.Count > this.MinObservations)
            {
                // Multivariate arrays.
                var variableNames = new List<string>(new[] { modelType.ToString(), "StandBA", "DBH", "BAL" }); // the X-variable names.
                // The four rows are the base prediction, stand BA, DBH and BAL. Row 0 serves both
                // as the validation regressor and as the only predictor in MOD mode.
                var variableValues = new List<double[]>(new[] { new double[measures.Value.Count], new double[measures.Value.Count], new double[measures.Value.Count], new double[measures.Value.Count] });  // X-variable observations. Row 0 = y-axis.

                for (var i2 = 0; i2 < measures.Value.Count; i2++)
                {
                    variableValues[0][i2] = measures.Value[i2].GetPredicted(modelType);
                    variableValues[1][i2] = measures.Value[i2].Stand.BA;
                    variableValues[2][i2] = measures.Value[i2].DBH;
                    variableValues[3][i2] = measures.Value[i2].BAL;
                }

                // Get the actual heights and DBHs.
                var dbhs = variableValues[2];
                var bals = variableValues[3];
                // The observed values are the response y for validation and for the refit.
                var obs = (from t in measures.Value select (double)t.GetObserved(modelType)).ToArray();

                // The returned score is compared with MinSignificance. A score at or below it
                // marks the species as failing validation, and that is how WriteModels and
                // GetStatsSummary read it too.
                var modelValidated = RegressionModel.Validate(obs, variableValues[0], out var validationModel);
                var residSS = 0D;
                var meanBias = 0D;
                var meanAbsoluteBias = 0D;
                var sumTree = 0D;
                var sumResid = 0D;
                for (var i = 0; i < obs.Length; i++)
                {
                    var resid = obs[i] - variableValues[0][i];
                    // Weight proportional to DBH squared; for example, DBH 20 gives 400 *
                    // 7.854e-05 = 0.031416.
                    var baTree = measures.Value[i].DBH * measures.Value[i].DBH * 7.854e-05;
                    residSS += Math.Pow(resid, 2D);
                    meanBias += resid;
                    meanAbsoluteBias += Math.Abs(resid);
                    sumResid += resid * baTree;
                    sumTree += baTree;
                }
                // Turns the sums into the mean squared error, mean bias and mean absolute bias of
                // the base predictions. mbw is the residual mean weighted by the DBH-squared
                // weights above.
                residSS /= obs.Length;
                meanBias /= obs.Length;
                meanAbsoluteBias /= obs.Length;
                var mbw = sumResid / sumTree;

                RegressionModel recalModel = null;
                // A refit is attempted only for species that failed validation. Otherwise
                // recalModel stays null and IsRecalibrated rejects the entry.
                if (modelValidated <= this.MinSignificance)
                {
                    // species models failed validation, try recalibration:
                    recalModel = new RegressionModel();
                    try
                    {
                        // MLR fits on all four variables; MOD fits on the base prediction alone.
                        if (this.Mode == CalibrationModes.MLR)
                        {
                            // PERFORM HDR :
                            recalModel.Solve(obs, variableValues, variableNames, true, true);
                        }
                        else if (this.Mode == CalibrationModes.MOD)
                        {
                            // PERFORM MOD :
                            recalModel.Solve(obs, variableValues[0], variableNames[0], false);
                        }
                        else
                            throw new ModelException("Unknown calibration model '{0}'.", this.Mode);
                    }
                    catch
                    {
                        // Any refit error, including an unknown Mode, skips the species entirely,
                        // so it has no entry in the model, statistics or tree output.
                        Dispatch.Warning("Calibrator", WarningLevel.Medium, 1, "Failed to recalibrate '{0}' model for species '{1}'.", modelType, measures.Key);
                        continue;
                    }
                }

                // The DBH and BAL ranges of the fitting trees become the bounds used by Predict.
                var dbhBounds = new Tuple<double, double>(dbhs.Min(), dbhs.Max());
                var balBounds = new Tuple<double, double>(bals.Min(), bals.Max());
                modifiers.Add(new Recalibration()
                {
                    Type = modelType,
                    Species = measures.Key,
                    Trees = measures.Value,
                    ValidatedScore = modelValidated,
                    ValidatedModel = validationModel,
                    BaseMSE = residSS,
                    BaseMB = meanBias,
                    BaseMAB = meanAbsoluteBias,
                    BaseMBW = mbw,
                    CalibratedModel = recalModel,
                    DBH_Bounds = dbhBounds,
                    BAL_Bounds = balBounds
                });
            }
        }
        return modifiers;
    }

    private bool IsRecalibrated(Recalibration model)
    {
        // Accepts a refit only when it is itself significant at MinSignificance and its residual
        // MSE is below the base predictions' MSE.
        return model != null && model.CalibratedModel != null && model.CalibratedModel.P <= this.MinSignificance && model.CalibratedModel.ResidualMSE < model.BaseMSE;
    }

    #endregion
    #region private file input/output functions.

    /// <summary>
    /// Writes the calibrated models to a stringbuilder.
    /// </summary>
    /// <param name="sb"></param>
    /// <param name="modifiers"></param>
    /// <param name="asAmendCommands"></param>
    private void WriteModels(StringBuilder sb, List<Recalibration> modifiers, CalibratableModels modelType, bool asAmendCommands)
    {
        // Picks one of three outcomes: every species passed, some failed but no refit was
        // accepted, or the accepted refits are written. The accepted refits go out as commands or
        // as serialized lines, and a blank line always follows the section.
        var numError = modifiers.Where(m => { return m.ValidatedScore <= this.MinSignificance; }).Count();
        var adjusted = modifiers.Where(m => { return IsRecalibrated(m); }).ToArray();
        if (numError == 0)
        {
            sb.AppendLine("#All tested species " + modelType.ToString() + " models passed validation.");
        }
        else if (adjusted.Length == 0)
        {
            sb.AppendLine("#No species recalibrated " + modelType.ToString() + " models were accepted.");
        }
        else if (asAmendCommands)
        {
            // The OPERABLE, AMEND and BLEND lines are fixed example commands that carry their
            // explanation as '#' comments.
            sb.AppendLine("ACTIONS");
            sb.AppendLine(" def FIX_" + modelType.ToString());
            sb.AppendLine("  OPERABLE 0 #Example command: begin action in simulation cycle 0.");
            sb.AppendLine("  AMEND 0..5 #Example command: apply for relative cycle 0 and 5 (relative to absolute cycle activated, which depends on operability).");
            sb.AppendLine("   BLEND 2 5 #Example command: begin blending with base predictions between relative cycle 2 (100% amended) and cycle 5 (100% base).");

            foreach (var mtl in modifiers.Where(m => { return IsRecalibrated(m); }))
            {
                var x = 0;
                sb.Append("   " + modelType.ToString() + " = \"");
                foreach (var b in mtl.CalibratedModel.Parameters)
                {
                    // Inserts "+" before non-negative terms after the first; negative ones carry
                    // their own minus. For example, parameters 0.5, 0.9 (HT) and -0.01 (DBH) give
                    // "0.5+0.9*PREDICTION-0.01*DBH".
                    if (x++ > 0 && b.Coefficient >= 0)
                        sb.Append("+");

                    switch (b.Name.ToUpper())
                    {
                        case "INTERCEPT":
                            sb.Append((float)b.Coefficient);
                            break;
                        // The base-prediction term is written as "*PREDICTION" whether it is named
                        // "PREDICTION" or after the model type.
                        case "PREDICTION":
                        case "DBHI":
                        case "HTI":
                        case "HT":
                            // The float cast shortens each coefficient to single precision in the
                            // command text.
                            sb.Append((float)b.Coefficient + "*PREDICTION");
                            break;
                        default:
                            sb.Append((float)b.Coefficient + "*" + b.Name);
                            break;
                    }
                }
                sb.Append("\""); // close keyword argument.
                sb.Append(" in ");
                sb.Append(mtl.Species);
                sb.Append(" with");
                // The bounds are rounded to two decimals, so the command's window can differ
                // slightly from the fitted range.
                sb.Append(" DBH " + mtl.DBH_Bounds.Item1.ToString("0.##") + " " + mtl.DBH_Bounds.Item2.ToString("0.##")); //  (x) DBH [(n) [(m)]]
                sb.Append(" BAL " + mtl.BAL_Bounds.Item1.ToString("0.##") + " " + mtl.BAL_Bounds.Item2.ToString("0.##")); // (x) BAL [(n) [(m)]]
                sb.AppendLine();
            }
        }
        else
        {
            // SAVE MODELS TO CALIBRATION FILE:
            foreach (var mtl in modifiers.Where(m => { return IsRecalibrated(m); }))
                sb.AppendLine(mtl.ToCalibratedModel().Serialize());
        }
        sb.AppendLine();
    }

    private void WriteStatistics(StringBuilder sb, List<Recalibration> modifiers, CalibratableModels modelType)
    {
        // Lists every species that reached the modifiers list, including those that passed
        // validation, inside a block delimited by triple quotes.
        sb.AppendLine("''' " + modelType.ToString() + " VALIDATION & CALIBRATION STATISTICS\r\n");
        foreach (var model in modifiers)
            sb.AppendLine(GetStatsSummary(model));
        sb.AppendLine(" '''");
        sb.AppendLine();
    }

    /// <summary>
    /// The header is written only when the builder is still empty, so it appears once, ahead of the
    /// first model type that has trees. The rows cover every species in modifiers, whether it
    /// passed or was refitted.
    /// </summary>
    private static void WriteObservations(StringBuilder sb, List<Recalibration> modifiers, CalibratableModels modelType)
    {
        if (sb.Length == 0)
        {
            sb.AppendLine("MODEL\tSurveyID\tTreeID\tSpecies\tStandBA\tDBH\tBAL\tObserved\tPredicted");
        }
        foreach (var mtl in modifiers)
            foreach (var t in mtl.Trees)
            {
                sb.AppendLine(modelType + "\t"
                    + t.Stand.SurveyID + "\t"
                    + t.ID + "\t"
                            + mtl.Species + "\t"
                            + t.Stand.BA.ToString("0.##") + "\t"
                            + t.DBH.ToString("0.##") + "\t"
                            + t.BAL.ToString("0.##") + "\t"
                            + t.GetObserved(modelType).ToString("0.#####") + "\t"
                            + t.GetPredicted(modelType).ToString("0.#####"));
            }
    }
    /// <summary>
    /// Writes one tab-separated row with the same columns as the header in LogPredictions.
    /// </summary>
    private static void WriteObservations(StreamWriter sw, TreeObservation tree, CalibratableModels modelType)
    {
        sw.WriteLine(modelType + "\t"
            + tree.Stand.SurveyID + "\t"
            + tree.ID + "\t"
            + tree.Species + "\t"
            + tree.Stand.BA.ToString("0.##") + "\t"
            + tree.DBH.ToString("0.##") + "\t"
            + tree.BAL.ToString("0.##") + "\t"
            + tree.GetObserved(modelType).ToString("0.#####") + "\t"
            + tree.GetPredicted(modelType).ToString("0.#####")
            );
    }

    private string GetStatsSummary(Recalibration model)
    {
        // r2 is one minus the base predictions' residual sum of squares (MSE * n) over the total
        // sum of squares. For example, MSE 2, n 50 and TotalSS 400 give 1 - 100/400 = 0.75.
        var statsSb = $" {TreeSpecies.GetCommonName(model.Species)}({model.Species}):\r\n";
        var r = 1D - (model.BaseMSE * model.ValidatedModel.Observations / model.ValidatedModel.TotalSS);
        statsSb += $"  Validation    {(model.ValidatedScore <= this.MinSignificance ? "FAILED "
            : "SUCCESS")} r2={r:0.000} MB={model.BaseMB.ToString("0.00##e+00")} BAwMB={model.BaseMBW.ToString("0.00##e+00")} MAB={model.BaseMAB.ToString("0.00##e+00")} n={model.ValidatedModel.Observations}; Simultaneous F-Test {(model.ValidatedScore <= this.MinSignificance ? "FAILED " : "SUCCESS")} P={model.ValidatedScore.ToString("0.00##e+00")}\r\n";

        // Refit details appear only for failed species. Those always have a CalibratedModel here,
        // because a refit that threw removed the species from the list.
        if (model.ValidatedScore <= this.MinSignificance)
        {
            statsSb += IsRecalibrated(model) ? "  Recalibration SUCCESS " : "  Recalibration FAILED  ";
            statsSb += model.CalibratedModel.ToSummary(3).Trim() + "\r\n";
        }
        return statsSb;
    }

    #endregion
    #region private methods for reading from files.

    /// <summary>
    /// Collects the parsed models of one type into a new cycle-windowed set. The cycle arguments
    /// are checked even when no models match, and a second model for the same species throws.
    /// </summary>
    private static CalibratedSpeciesModels NewModels(List<CalibratedSpeciesModel> models, CalibratableModels modelFilter, int start, int blend, int end)
    {
        var calModel = new CalibratedSpeciesModels(start, blend, end);
        foreach (var mtl in models.Where(x => { return x.Type == modelFilter; }))
        {
            if (calModel.SpeciesModels.ContainsKey(mtl.Species))
                throw new ModelException("More than one calibration defined for model '{0}' species '{1}'.", mtl.Type, mtl.Species);
            calModel.SpeciesModels.Add(mtl.Species, mtl);
        }
        // Returning null for an empty set leaves the matching field null, so IsEnabled reports
        // that type as not calibrated.
        if (calModel.SpeciesModels.Count > 0)
        {
            Dispatch.Message("Calibrator: '{0}' recalibration applied for '{1}' species models.", modelFilter, calModel.SpeciesModels.Count);
            return calModel;
        }
        else
        {
            Dispatch.Message("Calibrator: zero species '{0}' models applied.", modelFilter);
            return null;
        }
    }

    #endregion
}
