namespace SOLTAZO.AcadianModels
{
    /// <summary>
    /// An Acadian variant of a <see cref="Tree"/>.
    /// </summary>
    public class AcadianTree : SOLTAZO.CommonModels.Tree<AcadianStandModel, AcadianStand, AcadianTree>
    {
        /// <summary>
        /// Initialize object properties that require some explicit default.
        /// </summary>
        protected override void Initialize()
        {
            // NaN rather than the float default of zero marks these as not yet computed; any
            // arithmetic using them stays NaN and every comparison is false, so a value read
            // before it is set cannot pass as a real zero.
            RDL = float.NaN;
            AC_BAL_SW = float.NaN;
            AC_BAL_HW = float.NaN;
            AC_CCFL_SW = float.NaN;
            AC_CCFL_HW = float.NaN;
        }

        /// <summary>
        /// Gets or sets the RDL (relative density of larger trees) in this stand.
        /// </summary>
        public float RDL
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the AC BAL sw.
        /// </summary>
        public float AC_BAL_SW
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the AC CCFL sw.
        /// </summary>
        public float AC_CCFL_SW
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the AC BAL hw.
        /// </summary>
        public float AC_BAL_HW
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the AC CCFL hw.
        /// </summary>
        public float AC_CCFL_HW
        {
            get;
            set;
        }
    }
}
