/*
 * Internal integer grade scale where 0 is unknown and 1 to 3 run from poor to good.
 */
namespace SOLTAZO.AcadianModels.Grade
{
    internal enum GradeCodes_NHRI : int
    {
        Unknown = 0, Poor = 1, Acceptable = 2, Good = 3
    }
}
