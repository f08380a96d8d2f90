using SOLTAZO.AcadianModels;
using System.Collections.Generic;

 namespace SOLTAZO.AcadianModels.Ingrowth
{
    /// <summary>
    /// Base class for Ingrowth models.
    /// </summary>
    public abstract class BaseIngrowthModel
    {
        /// <summary>
        /// Current <see cref="AcadianStandModel"/> instance, used for context.
        /// </summary>
        protected readonly AcadianStandModel MainModel;

        /// <summary>
        /// Computes the amount of ingrowth for the stand.
        /// </summary>
        /// <param name="stand">Current stand.</param>
        /// <returns>List of trees, representing ingrowth for the cycle.</returns>
        public abstract List<AcadianTree> GetIngrowth(AcadianStand stand);

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseIngrowthModel"/> class.
        /// </summary>
        /// <param name="parent">Current <see cref="AcadianStandModel"/> instance, used for context.</param>
        public BaseIngrowthModel(AcadianStandModel parent)
        {
            // Readonly and set only here. It runs before derived constructor bodies, so they may
            // use it; a null parent is not rejected.
            MainModel = parent;
        }
    }
}
