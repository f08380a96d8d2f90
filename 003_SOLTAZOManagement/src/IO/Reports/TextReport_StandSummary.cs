/*
 * Appends stand-level rows to a comma- or tab-delimited summary file after a cycle, reusing the
 * stand column functions of a tree list report. Light content keeps the columns declared before
 * HT_Thickest, and Full keeps every ReportableStandColumns value. A header is written only when
 * the target file does not yet exist. Each call adds a start-of-cycle row, plus an end-of-cycle
 * row when a harvest is scheduled.
 */
using SOLTAZO.CommonModels;
using System;
using System.Linq;
using System.Text;

namespace SOLTAZO.Management.IO.Reports
{
    public sealed class TextReport_StandSummary : TextReport_CycleEnded
    {
        #region fields
        // the stand column functions of the tree list report, at its default MinDBH and top samples
        readonly TextReport_TreeList standColumns = new TextReport_TreeList(null);
        #endregion

        #region constructor
        internal TextReport_StandSummary(ISimulation simulation) : base(simulation)
        {
            Content   = ReportContentOptions.Light;
            Separator = ReportValueSeparatorOptions.Comma;
        }
        #endregion

        #region Commandable properties

        [CommandableAttribute(@"Report content options. Light = the stand columns from Scenario to CC.
                       Full = adds the top height, top diameter and Gini index columns. Default = Light.")]
        public ReportContentOptions Content { get; set; }

        [CommandableAttribute("Report value separator (delimiter) options. Default = Comma.")]
        public ReportValueSeparatorOptions Separator { get; set; }
        #endregion

        #region methods
        public override void Append(ISimulation simulation, IStand stand, StringBuilder builder)
        {
            var delim = Separator == ReportValueSeparatorOptions.Comma ? "," : "\t";
            // Light relies on enum order: only the values declared before HT_Thickest pass the
            // filter.
            var columns = Enum.GetValues<ReportableStandColumns>()
                              .Where(c => Content == ReportContentOptions.Full || c < ReportableStandColumns.HT_Thickest)
                              .ToArray();
            // Units are copied on every call, so the stand columns follow the report's current
            // unit setting.
            standColumns.Units = Units;

            //first record - write header if new file
            if (!System.IO.File.Exists(FilePath))
                builder.AppendLine(string.Join(delim, columns));

            // a row for the cycle, and one after the cut if the stand is harvested
            builder.AppendLine(string.Join(delim, columns.Select(c => standColumns.GetStandFunction(c, CycleStage.Start)(stand))));
            // The End-stage row shows the stand after the scheduled cut.
            if (stand.HasScheduledHarvest)
                builder.AppendLine(string.Join(delim, columns.Select(c => standColumns.GetStandFunction(c, CycleStage.End)(stand))));
        }
        #endregion
    }
}
