/*
 * Writes a stand's tree list into a report, one row per tree, combining stand-level values with
 * per-tree values. SetStandColumns and SetTreeColumns turn column names into formatting delegates,
 * built twice: once for the pre-harvest list and once for the after-cut list. Append writes the
 * pre-harvest list and, when CutList is set and a harvest is scheduled, the after-cut list as
 * well. The Computer layout writes a '~' stand line followed by tree-only lines. The other layout
 * repeats the stand values at the start of every tree row under a header. Measures are converted
 * to English units when Units is ENGLISH.
 */
using SOLTAZO.CommonModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace SOLTAZO.Management.IO.Reports
{
    public sealed class TextReport_TreeList : TextReport_CycleEnded
    {
        #region fields
        /// <summary>
        /// Metres-to-feet factor for heights and crown widths in English units; for example, a 20 m
        /// tree is written as 65.6.
        /// </summary>
        const double M2FT = 3.28;

        /// <summary>
        /// Column names in the order given, used as header text; the name at index i belongs to the
        /// delegate at index i in the matching function arrays.
        /// </summary>
        string[] standNames;
        string[] treeNames;

        /// <summary>
        /// Pre-harvest delegates, built with CycleStage.Start.
        /// </summary>
        Func<IStand, string>[] standFuncs;
        Func<ITree, string>[] treeFuncs;
        /// <summary>
        /// After-cut delegates, built with CycleStage.End and used only when the after-cut list is
        /// written.
        /// </summary>
        Func<IStand, string>[] standFuncsAfterCut;
        Func<ITree, string>[] treeFuncsAfterCut;
        #endregion

        #region constructor
        internal TextReport_TreeList(ISimulation simulation) : base(simulation)
        {
            Format     = ReportFormatOptions.Table;
            Separator  = ReportValueSeparatorOptions.Comma;
            // With MinDBH at 1, trees below 1 are left out and seedlings are not listed, since
            // seedlings are written only when MinDBH is zero or below.
            MinDBH     = 1;
            TopDiameterSample = 100;
            TopHeightSample = 100;
            // Called with no names, both setters enable every reportable column, so the report
            // works without further configuration.
            SetStandColumns();
            SetTreeColumns();
        }
        #endregion

        #region Commandable properties

        [CommandableAttribute("Report layout options.")]
        public ReportFormatOptions Format { get; set; }

        [CommandableAttribute("Report value separator (delimiter) options. Default = Comma.")]
        public ReportValueSeparatorOptions Separator { get; set; }

        [CommandableAttribute("Report species code options.")]
        public ReportSpeciesOptions SpeciesCodes { get; set; }

        [CommandableAttribute(@"Minimum DBH limit on trees reported. 
                       This limit also influences some stand summary statistics reported, such as Crown Closure (CC).")]
        public double MinDBH { get; set; }

        [CommandableAttribute("Number of trees included in stand-level top height calculation. Default = 100 trees.")]
        public int TopHeightSample { get; set; }

        [CommandableAttribute("Number of trees included in stand-level top DBH calculation. Default = 100 trees.")]
        public int TopDiameterSample { get; set; }

        [CommandableAttribute("If TRUE and trees have been harvested, the post-harvest tree list (with cut trees removed) is appended after the pre-harvest tree list. Default = false.")]
        public bool CutList { get; set; }

        [CommandableAttribute(@"Sets specific stand properties or measures that should be reported.
                       If not set, the default report will write all available.")]
        public void SetStandColumns([Description("List of stand column variables to include in the report.")]params string[] columns)
        {
            // Null or empty input selects every name in ReportableStandColumns, in the enum's
            // order.
            if (columns == null || columns.Length == 0)
                columns = Enum.GetNames(typeof(ReportableStandColumns));

            // New arrays are filled locally and stored only after every name parses, so an unknown
            // name throws and leaves the previous columns in place.
            var standFuncs = new Func<IStand, string>[columns.Length];
            var standFuncsAfterCut = new Func<IStand, string>[columns.Length];

            for (var i = 0; i < standFuncs.Length; i++)
            {
                ReportableStandColumns col;
                // This TryParse overload is case-sensitive, so "age" fails where "Age" succeeds.
                if (Enum.TryParse(columns[i], out col))
                {
                    standFuncs[i] = GetStandFunction(col, CycleStage.Start);
                    standFuncsAfterCut[i] = GetStandFunction(col, CycleStage.End);
                }
                else
                {
                    throw new SOLTAZOException("Failed to turn on stand column '{0}' in SOLTAZO tree list report. This stand property does not exist or is not reportable.", columns[i]);
                }
                
            }

            standNames = columns;
            this.standFuncs = standFuncs;
            this.standFuncsAfterCut = standFuncsAfterCut;
        }

        [CommandableAttribute(@"Sets specific tree properties or measures that should be reported.
                       If not set, the default report will write all available.")]
        public void SetTreeColumns([Description("List of tree column variables to include in the report.")]params string[] columns)
        {
            // Same rules as SetStandColumns: empty input means all tree columns, and an unknown
            // name throws without changing the current columns.
            if (columns == null || columns.Length == 0)
                columns = Enum.GetNames(typeof(ReportableTreeColumns));

            var treeFuncs = new Func<ITree, string>[columns.Length];
            var treeFuncsAfterCut = new Func<ITree, string>[columns.Length];

            for (var i = 0; i < treeFuncs.Length; i++)
            {
                ReportableTreeColumns col;
                if (Enum.TryParse(columns[i], out col))
                {
                    treeFuncs[i] = GetTreeFunction(col, CycleStage.Start);
                    treeFuncsAfterCut[i] = GetTreeFunction(col, CycleStage.End);
                }
                else
                {
                    throw new SOLTAZOException("Failed to turn on tree column '{0}' in SOLTAZO tree list report. This tree property does not exist or is not reportable.", columns[i]);
                }
                
            }

            treeNames = columns;
            this.treeFuncs = treeFuncs;
            this.treeFuncsAfterCut = treeFuncsAfterCut;
        }
        #endregion

        #region functions
        /// <summary>
        /// Each delegate reads MinDBH, Units and the sample sizes when it runs, not when it is
        /// built, so later changes to those properties still affect the output. The stage decides
        /// whether stand measures are taken at cycle start or after the cut.
        /// </summary>
        internal Func<IStand, string> GetStandFunction(ReportableStandColumns column, CycleStage stage)
        {
            switch (column)
            {
                case ReportableStandColumns.Age:
                    return s => s.Age.ToString();
                case ReportableStandColumns.CC:
                    // Stand measures pass MinDBH and the stage to Calc. "G4" keeps four
                    // significant digits; for example, 0.856321 becomes "0.8563".
                    return s => s.Calc(StandMeasure.CrownClosure, MinDBH, stage).ToString("G4");
                case ReportableStandColumns.Cycle:
                    return s => ((int)s.Cycle).ToString();
                case ReportableStandColumns.Cut:
                    // A constant: "False" on pre-harvest rows and "True" on after-cut rows, which
                    // is how the two lists are told apart. Append requires this column when
                    // CutList is used.
                    if (stage == CycleStage.Start) return s => false.ToString();
                    else return s => true.ToString();
                case ReportableStandColumns.History:
                    return s => s.History.ToString();
                case ReportableStandColumns.RD:
                    return s => s.Calc(StandMeasure.RelativeDensity, MinDBH, stage).ToString("G4");
                case ReportableStandColumns.Scenario:
                    return s => s.Scenario;
                case ReportableStandColumns.STK:
                    return s => s.Calc(StandMeasure.StandTableKey, MinDBH, stage).ToString("G4");
                case ReportableStandColumns.HT_Tallest:
                    return s => {
                        // Only trees at or above MinDBH go to StandMath, with TopHeightSample as
                        // the sample size. For English units the result is converted from metres
                        // to feet.
                        var value = StandMath.MeanHeightOfTallest(s.GetTrees().Where(t => t.DBH >= MinDBH), stage, TopHeightSample);
                        if (Units == UnitSystems.ENGLISH) value = value * M2FT;
                        return value.ToString("G7");
                    };
                case ReportableStandColumns.HT_Thickest:
                    return s => {
                        var value = StandMath.MeanHeightOfThickest(s.GetTrees().Where(t => t.DBH >= MinDBH), stage, TopHeightSample);
                        if (Units == UnitSystems.ENGLISH) value = value * M2FT;
                        return value.ToString("G7");
                    };
                case ReportableStandColumns.DBH_Tallest:
                    return s => {
                        // The diameter variants use TopDiameterSample and convert centimetres to
                        // inches.
                        var value = StandMath.MeanDiameterOfTallest(s.GetTrees().Where(t => t.DBH >= MinDBH), stage, TopDiameterSample);
                        if (Units == UnitSystems.ENGLISH) value = value * UnitConversions.cm_To_inch;
                        return value.ToString("G7");
                    };
                case ReportableStandColumns.DBH_Thickest:
                    return s => {
                        var value = StandMath.MeanDiameterOfThickest(s.GetTrees().Where(t => t.DBH >= MinDBH), stage, TopDiameterSample);
                        if (Units == UnitSystems.ENGLISH) value = value * UnitConversions.cm_To_inch;
                        return value.ToString("G7");
                    };
                case ReportableStandColumns.GI:
                    // Unlike the other stand measures, this ignores MinDBH and uses its own fixed
                    // DBH range, with both bounds inclusive.
                    return s => StandMath.GiniIndex(s.GetTrees().Where(t => t.DBH >= 9.051 & t.DBH <= 40), stage).ToString("G7");
                case ReportableStandColumns.SurveyID:
                    return s => s.SurveyID;
                case ReportableStandColumns.Year:
                    return s => s.Cycle.StartYear.ToString();
                case ReportableStandColumns.YPC:
                    return s => s.Cycle.Years.ToString();
                default:
                    // Reached by an enum value that parses but has no case here.
                    throw new SOLTAZOException("Stand reportable column recognized, but function has not been defined.");
            }
        }

        Func<ITree, string> GetTreeFunction(ReportableTreeColumns column, CycleStage stage)
        {
            switch (column)
            {
                case ReportableTreeColumns.TreeID:
                    return t => t.ID.ToString();
                case ReportableTreeColumns.List:
                    return t => ((int)t.List).ToString();
                case ReportableTreeColumns.Origin:
                    return t => t.Origin.ToString();
                case ReportableTreeColumns.Species:
                    return t => {
                        // FIA gives the numeric FIA id, PLANT looks up the plant code, and any
                        // other option writes the species Key.
                        if (SpeciesCodes == ReportSpeciesOptions.FIA)
                            return t.Species.FIA_ID.ToString();
                        if (SpeciesCodes == ReportSpeciesOptions.PLANT)
                            return TreeSpecies.GetPlantCodeName(t.Species.Code);
                        return t.Species.Key;
                    };
                    
                case ReportableTreeColumns.Born:
                    return t => t.Born.ToString();
                case ReportableTreeColumns.Died:
                    return t => t.Died.ToString();
                case ReportableTreeColumns.Decay:
                    return t => t.Decay.ToString();
                case ReportableTreeColumns.DBH:
                    return t => {
                        // DBH and its increment convert centimetres to inches for English units;
                        // the height columns below convert metres to feet.
                        var value = t.DBH;
                        if (Units == UnitSystems.ENGLISH) value = value * UnitConversions.cm_To_inch;
                        return value.ToString("G7"); };
                case ReportableTreeColumns.DBHI:
                    return t => {
                        var value = t.DBHIncrement;
                        if (Units == UnitSystems.ENGLISH) value = value * UnitConversions.cm_To_inch;
                        return value.ToString("G7"); };
                case ReportableTreeColumns.HCBI:
                    return t => {
                        var value = t.CrownHeightIncrement;
                        if (Units == UnitSystems.ENGLISH) value = value * M2FT;
                        return value.ToString("G7"); };
                case ReportableTreeColumns.HT:
                    return t => {
                        var value = t.Height;
                        if (Units == UnitSystems.ENGLISH) value = value * M2FT;
                        else { if (double.IsNaN(value)) throw new SOLTAZOException("Height not set."); }
                        return value.ToString("G7"); };
                case ReportableTreeColumns.HTI:
                    return t => {
                        var value = t.HeightIncrement;
                        if (Units == UnitSystems.ENGLISH) value = value * M2FT;
                        return value.ToString("G7"); };
                case ReportableTreeColumns.HTK:
                    return t => {
                        var value = t.HeightTopKill;
                        if (Units == UnitSystems.ENGLISH) value = value * M2FT;
                        return value.ToString("G7");
                    };
                case ReportableTreeColumns.CR:
                    return t => t.CrownRatio.ToString("G3");
                case ReportableTreeColumns.CW:
                    return t => {
                        // Crown width is predicted by the stand's model on every call rather than
                        // read from the tree.
                        var value = t.Stand.Model.PredictCrownWidth(t);
                        if (Units == UnitSystems.ENGLISH) value = value * M2FT;
                        return value.ToString("G5");
                    };
                case ReportableTreeColumns.CCF:
                    return t => t.CCF.ToString("G5");
                case ReportableTreeColumns.BAL:
                    return t => {
                        // Both stages write the after-cut BAL value; for English units, m2/ha is
                        // converted to ft2/ac.
                        double value = t.BAL_AfterCut;
                        if (Units == UnitSystems.ENGLISH) value = value * UnitConversions.m2ha_To_ft2ac;
                        return value.ToString("G7");
                    };
                case ReportableTreeColumns.Risk:
                    return t =>  t.Risk.ToString();
                case ReportableTreeColumns.Grade:
                    return t => t.Grade.ToString();
                case ReportableTreeColumns.GMV:
                    return t => {
                        // The flag passed to PredictVolume is the only difference between GMV
                        // (true) and GTV (false). Volumes are converted from m3 to ft3.
                        var value = t.Stand.Model.PredictVolume(t, true);
                        if (Units == UnitSystems.ENGLISH) value = value * UnitConversions.m3_To_ft3;
                        return value.ToString("G7");
                    };
                case ReportableTreeColumns.GTV:
                    return t => {
                        var value = t.Stand.Model.PredictVolume(t, false);
                        if (Units == UnitSystems.ENGLISH) value = value * UnitConversions.m3_To_ft3;
                        return value.ToString("G7");
                    };
                case ReportableTreeColumns.Stems:
                    // Start writes current stems, End writes the stems left after the cut, and any
                    // other stage writes stems at cycle end. Each is converted with ha_To_acre in
                    // English units.
                    if (stage == CycleStage.Start)
                        return t => {
                            var value = t.Stems;
                            if (Units == UnitSystems.ENGLISH) value = value * UnitConversions.ha_To_acre;
                            return value.ToString("G7");
                        };
                    else if (stage == CycleStage.End)
                        return t => {
                            var value = t.StemsAfterCut();
                            if (Units == UnitSystems.ENGLISH) value = value * UnitConversions.ha_To_acre;
                            return value.ToString("G7");
                        };
                    else return t => {
                        var value = t.StemsAtCycleEnd();
                        if (Units == UnitSystems.ENGLISH) value = value * UnitConversions.ha_To_acre;
                        return value.ToString("G7");
                    };
                case ReportableTreeColumns.ToCut:
                        // After-cut rows always write "0"; pre-harvest rows write StemsToCut.
                        if (stage == CycleStage.End) return t => "0";
                        else return t => {
                            var value = t.StemsToCut;
                            if (Units == UnitSystems.ENGLISH) value = value * UnitConversions.ha_To_acre;
                            return value.ToString("G7");
                        };
                case ReportableTreeColumns.ToDie:
                    return t => {
                        double value;
                        // Trees on the Created list report StemFall instead of the stems due to
                        // die this cycle.
                        if (t.List == TreeListTypeCodes.Created) value = t.StemFall;
                        else value = t.StemsToDieThisCycle();
                        if (Units == UnitSystems.ENGLISH) value = value * UnitConversions.ha_To_acre;
                        return value.ToString("G7");
                    };
                case ReportableTreeColumns.UserDefined1:
                    return t => t.UserDefined1.ToString();
                default:
                    throw new SOLTAZOException("Tree reportable column recognized, but function has not been defined.");


            }
        }
        #endregion

        #region methods
        /// <summary>
        /// The pre-harvest list is always written first; the after-cut list follows only when
        /// CutList is true and the stand has a scheduled harvest.
        /// </summary>
        public override void Append(ISimulation simulation, IStand stand, StringBuilder builder)
        {
            // write pre-harvest tree list
            if (Format == ReportFormatOptions.Computer)
                AppendComputerFormat(stand, builder, false);
            else
                AppendCSVFormat(stand, builder, false);

            // is harvest scheduled?
            if (CutList & stand.HasScheduledHarvest)
            {
                // Checked case-insensitively against the reported stand names. When this throws,
                // the pre-harvest rows are already in the builder.
                if (!standNames.Contains(ReportableStandColumns.Cut.ToString(), StringComparer.OrdinalIgnoreCase))
                {
                    throw new SOLTAZOException("Tree List Report property 'CutList' is set to TRUE, but the stand column 'Cut' is not reported.\r\n" +
                                            "If appending the after-cut tree list to the report, you must report stand column 'Cut' in order to identify which tree records belong to the after-cut tree list.");
                }

                // write post-harvest tree list
                if (Format == ReportFormatOptions.Computer)
                    AppendComputerFormat(stand, builder, true);
                else
                    AppendCSVFormat(stand, builder, true);
            }
        }

        private void AppendComputerFormat(IStand stand, StringBuilder sb, bool afterCutList)
        {
            //choose stats depending on start or end of cycle
            var sFuncs = afterCutList ? standFuncsAfterCut : standFuncs;
            var tFuncs = afterCutList ? treeFuncsAfterCut : treeFuncs;
            // Comma selects ','; any other separator option gives a tab.
            var delim = Separator == ReportValueSeparatorOptions.Comma ? ',' : '\t';


            // The stand line is '~' followed by a delimiter before every value; for example,
            // "~,45,0.8563" for two stand columns.
            sb.Append('~');
            foreach (var s in sFuncs)
            {
                sb.Append(delim);
                sb.Append(s(stand));
            }
            sb.AppendLine();

            // Only trees at or above MinDBH get a line.
            foreach (var t in stand.GetTrees())
            {
                if (t.DBH >= MinDBH)
                {
                    // The counter suppresses the delimiter only before the first value, so tree
                    // lines have no leading delimiter; for example, "12,DF,23.4".
                    int i = 0;
                    foreach (var f in tFuncs)
                    {
                        if (i == 0) i++;
                        else sb.Append(delim);
                        sb.Append(f.Invoke(t));
                    }
                    sb.AppendLine();
                }
            }

            // Seedlings are written only when MinDBH is zero or negative, and they are not
            // filtered by DBH.
            if (MinDBH <= 0 || MinDBH == double.NaN)
            {
                // Append Seedlings
                foreach (var t in stand.GetSeedlings())
                {
                    int i = 0;
                    foreach (var f in tFuncs)
                    {
                        if (i == 0) i++;
                        else sb.Append(delim);
                        sb.Append(f.Invoke(t));
                    }
                    sb.AppendLine();
                }
            }

            // Snags are listed only when the model has a snag model whose own MinDBH is below
            // 9999; the report's MinDBH still filters them.
            if (stand.Model.SnagModel != null && stand.Model.SnagModel.MinDBH < 9999)
            {
                // Append Snags
                foreach (var t in stand.GetSnags())
                {
                    if (t.DBH >= MinDBH)
                    {
                        int i = 0;
                        foreach (var f in tFuncs)
                        {
                            if (i == 0) i++;
                            else sb.Append(delim);
                            sb.Append(f.Invoke(t));
                        }
                        sb.AppendLine();
                    }
                }
            }
        }

        private void AppendCSVFormat(IStand stand, StringBuilder sb, bool afterCutList)
        {
            var delim = Separator == ReportValueSeparatorOptions.Comma ? ',' : '\t';
            // i is shared by the header loops and the stand-value loop. It is reset after the
            // header so that stand values also start without a delimiter.
            var i = 0;

            var sFuncs = afterCutList ? standFuncsAfterCut : standFuncs;
            var tFuncs = afterCutList ? treeFuncsAfterCut : treeFuncs;

            //first record - write header if new file
            if (!afterCutList && !System.IO.File.Exists(FilePath))
            {
                // The header is written only on the pre-harvest pass and only when FilePath does
                // not exist at call time, so appending to an existing file does not repeat it.
                // Stand names come first, then tree names, matching the row order.
                foreach (var p in standNames)
                {
                    if (i == 0) i++;
                    else sb.Append(delim);
                    sb.Append(p);
                }
                foreach (var p in treeNames)
                {
                    if (i == 0) i++;
                    else sb.Append(delim);
                    sb.Append(p);
                }
                i = 0;
                sb.AppendLine();
            }

            // stand values
            var s = string.Empty;

            // Stand values are joined once into s and repeated at the front of every row. Each
            // tree value then adds a leading delimiter; for example, s = "45,0.8563" gives
            // "45,0.8563,12,DF".
            foreach (var f in sFuncs)
            {
                if (i == 0) i++;
                else s += delim;
                s += f(stand);
            }

            //then write each tree info
            foreach (var t in stand.GetTrees())
            {
                // Same filters as the Computer layout: trees at or above MinDBH, seedlings only
                // when MinDBH is zero or below, and snags only when the snag model's MinDBH is
                // below 9999.
                if (t.DBH >= MinDBH)
                {
                    sb.Append(s);
                    foreach (var f in tFuncs)
                    {
                        sb.Append(delim);
                        sb.Append(f(t));
                    }

                    sb.AppendLine();
                }
            }

            if (MinDBH <= 0 || MinDBH == double.NaN)
            {
                // Append Seedlings
                foreach (var t in stand.GetSeedlings())
                {
                    // Seedling rows carry the same stand prefix as tree rows, so every row in this
                    // layout has the full column count.
                    sb.Append(s);
                    foreach (var f in tFuncs)
                    {
                        sb.Append(delim);
                        sb.Append(f(t));
                    }

                    sb.AppendLine();
                }
            }

            if (stand.Model.SnagModel != null && stand.Model.SnagModel.MinDBH < 9999)
            {
                // Append Snags
                foreach (var t in stand.GetSnags())
                {
                    if (t.DBH >= MinDBH)
                    {
                        sb.Append(s);
                        foreach (var f in tFuncs)
                        {
                            sb.Append(delim);
                            sb.Append(f(t));
                        }

                        sb.AppendLine();
                    }
                }
            }
        }
        #endregion
    }
}
