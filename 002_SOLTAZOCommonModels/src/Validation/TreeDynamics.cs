namespace SOLTAZO.CommonModels.Validation
{
    // Observed and Predicted static response variables
    public class TreeDynamics
    {
        #region Properties

        // Number of stems that survived the cycle
        public float SurvivorStems
        {
            get;
            set;
        }

        // annual survivor diameter growth
        public float SurvivorGrowth
        {
            get;
            set;
        }

        // mortality (stems)
        public float Mortality
        {
            get;
            set;
        }

        // ingrowth (stems)
        public float Ingrowth
        {
            get;
            set;
        }

        // new trees already too large to be ingrowth of this cycle
        public float MissedTrees
        {
            get;
            set;
        }

        public float SurvivorVolumeGrowth
        {
            get;
            set;
        }

        /// <summary>
        /// Accumulated as a negative value by the comparer.
        /// </summary>
        public float MortalityVolume
        {
            get;
            set;
        }

        public float IngrowthVolume
        {
            get;
            set;
        }

        /// <summary>
        /// Net change. Mortality volume is already negative, so a plain sum nets it out.
        /// </summary>
        public float VolumeChange
        {
            get
            {
                return SurvivorVolumeGrowth + MortalityVolume + IngrowthVolume;
            }
        }

        #endregion
    }
}
