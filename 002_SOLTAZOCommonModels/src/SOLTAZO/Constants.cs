/*
 * Defines the unit system selector, conversion factors between US and metric measures, and warning
 * severity levels.
 */
namespace SOLTAZO
{
    /// <summary>
    /// Metric vs. US Unit Systems
    /// </summary>
    public enum UnitSystems { Metric, USA, English = USA, ENGLISH = USA, Imperial = USA, METRIC = Metric }

    /// <summary>
    /// Conversion constants
    /// </summary>
    public static class UnitConversions
    {
        /// <summary>
        /// The factors assume 3.28 feet per meter and 2.47 acres per hectare. Each factor in one
        /// direction is the reciprocal of its partner, so 1 / 3.28 = 0.30487…
        /// </summary>
        public const double inch_To_cm = 2.54d;
        public const double ft_To_m = 0.3048780487804878d;
        public const double acre_To_ha = 2.47d;

        /// <summary>
        /// Area and volume factors follow from those two values: 3.28² = 10.7584 square feet per
        /// square meter, and 10.7584 / 2.47 ≈ 4.3556 for per-area basal area.
        /// </summary>
        public const double ft2_To_m2 = 0.0929506246281975;
        public const double ft2ac_To_m2ha = 0.22958804283164785;
        public const double ft3_To_m3 = 0.02833860506957241;
        public const double ft3ac_To_m3ha = 0.06999635452184386;

        public const double cm_To_inch = 0.39370078740157477d;
        public const double m_To_ft = 3.2800000000000002d;
        public const double ha_To_acre = 0.4048582995951417d;

        /// <summary>
        /// 3.28³ = 35.287552 cubic feet per cubic meter, and dividing by 2.47 gives the per-area
        /// volume factor 14.2865.
        /// </summary>
        public const double m2_To_ft2 = 10.7584d;
        public const double m2ha_To_ft2ac = 4.355627530364372d;
        public const double m3_To_ft3 = 35.287552d;
        public const double m3ha_To_ft3ac = 14.286458299595141d;
    }

    /// <summary>
    /// Defines 4 warning severity levels
    /// </summary>
    public enum WarningLevel : byte { Unspecified, Performance, Critical, Fatal, Low, Medium, High, Significant = Critical, Severe = Fatal }
}
