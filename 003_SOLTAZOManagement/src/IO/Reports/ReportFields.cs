/*
 * Lists the option sets for report output, which are species naming, value separator, layout and
 * detail level, and the stand and tree columns a report can include.
 */
namespace SOLTAZO.Management.IO.Reports
{
    using CommonModels;

    public enum ReportSpeciesOptions
    {
        VARIANT,
        PLANT,
        FIA
    }

    public enum ReportValueSeparatorOptions
    {
        Comma,
        TAB,
    }

    public enum ReportFormatOptions
    {
        Table,
        Computer,
    }

    public enum ReportContentOptions
    {
        Light,
        Full,
    }

    internal enum ReportableStandColumns
    {
        Scenario, SurveyID, Cycle, Year, YPC, Age, Cut, History, RD, STK, CC, HT_Thickest, HT_Tallest, DBH_Thickest, DBH_Tallest, GI,
    }

    internal enum ReportableTreeColumns
    {
        /// <summary>
        /// DBH, HT, BAL, Risk and Grade also appear among the tree property keys used for bounds.
        /// </summary>
        TreeID, List, Species, Born, Died, Decay, Origin, DBH, DBHI, HT, HTI, HTK, BAL, Risk, Grade, CR, CW, HCBI, CCF, GMV, GTV, Stems,
        ToCut, ToDie, UserDefined1,
    }
} // end namespace SOLTAZO.Management.IO.Reports
