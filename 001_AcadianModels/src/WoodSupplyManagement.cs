/*
 * Public integer enums for management actions and zones; zero means unset, and Clearcut through
 * PartialCut take the implicit values 1 to 4.
 */
namespace SOLTAZO.AcadianModels
{
    public enum AcadianManagement : int
    {
        None = 0,
        Clearcut,
        Plant,
        PCT,
        PartialCut
    }

    public enum AcadianZones : int
    {
        NotSpecified = 0,
        ME = 1,
        NB = 2,
        NS = 3,
        PE = 4,
        PQ = 5
    }
}
