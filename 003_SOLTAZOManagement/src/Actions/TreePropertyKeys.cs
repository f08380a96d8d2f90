/*
 * Numbers the tree properties whose names serve as variable keys for bounds.
 */
namespace SOLTAZO.Management.Actions
{
    using CommonModels;
    using IO.Reports;

    internal enum TreePropertyKeys
    {
        DBH = 1,
        HT = 2,
        BAL = 3,
        Grade = 4,
        Risk = 5,
    }
} // end SOLTAZO.Management.Actions
