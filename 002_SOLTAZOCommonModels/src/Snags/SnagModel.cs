using System.Collections.Generic;

namespace SOLTAZO.CommonModels.Snags
{
    /// <summary>
    /// Represents the foundation for a model that predicts snag inventories, recruitment, fall rates, etc.
    /// </summary>
    public abstract class SnagModel : ISnagModel
    {
        public SnagModel()
        {
            // With the 9999 threshold no snag is tracked until MinDBH is lowered. Impute is left
            // at the bool default of false.
            this.MinDBH = 9999;
            this.MaxAge = 50;
            this.Compress = true;            
        }

        [Commandable("Any snags thinner than this DBH threshold will be ignored on record loading and during simulation; default = 9999 (i.e., do not track snags)")]
        public virtual short MinDBH { get; set; }

        [Commandable("Snags older than this limit will be removed from the Snag List; default = 50.")]
        public virtual short MaxAge { get; set; }

        [Commandable("If true, similar snag records will be combined and averaged to improve performance during simulation; default = TRUE.")]
        public virtual bool Compress { get; set; }

        [Commandable("If true, the stand snag list is predicted by this model before simualtion begins; default = FALSE.")]
        public bool Impute { get; set; }        

        /// <summary>
        /// Predicts the average fall rate (0-1) for the specified snag.
        /// </summary>
        public abstract double PredictFallRate(ITree tree);

        /// <summary>
        /// Predicts the decay class for the specified snag in successive sample years. Used by models that cannot
        /// otherwise predict average fall rates, e.g., SN FVS-NE. The return value includes the expected year of fall (yy) and decay class (cc).
        /// </summary>
        /// <returns>A byte mask [yy:cc] for SAMPLE_HWE_FALL_RATE[yy,cc] where yy = year(0 = first 5-year period, 1 = second...) and cc = decay class (0 = 1, 1 = 2...)</returns>
        public virtual byte PredictNextDecayClass(ITree tree)
        {
            // Under the [yy:cc] mask, 0 means the first 5-year period and decay class 1.
            return 0;
        }
        
        public abstract List<ITree> PredictInventory(IStand stand);
    }
}
