namespace SOLTAZO.CommonModels.Validation
{
    /// <summary> Compares observed and predicted tree dynamics </summary>
    public class ComparitiveDynamics
    {
        /// <summary> Constructor for ComparitiveDynamics.cs </summary>
        public ComparitiveDynamics()
        {
            Observed = new TreeDynamics();
            Predicted = new TreeDynamics();
        }

        /// <summary> Number of trees at the start </summary>
        public int InitialTrees { get; set; }
        /// <summary> Number of stems at the start </summary>
        public double InitialStems { get; set; }
        /// <summary> The average years per initial tree </summary>
        public float Years
        {
            get
            {
                // Zero initial trees gives zero years instead of a division by zero.
                if( InitialTrees == 0 )
                    return 0;
                // Weight adds the cycle years once per initial tree, so this is the average cycle
                // length. Example: 10 trees over 5 years gives Weight 50 and Years 5.
                return Weight / InitialTrees;
            }
        }
        /// <summary> Weight used when averaging growth </summary>
        public float Weight { get; set; }

        /// <summary> The observed dynamics </summary>
        public TreeDynamics Observed { get; set; }
        /// <summary> The predicted dynamics </summary>
        public TreeDynamics Predicted { get; set; }
        /// <summary> Multiplier for DBH growth </summary>
        public double DbhGrowthMultiplier { get; set; }
        /// <summary> Additional mortality rate </summary>
        public double AdditionalMortalityRate { get; set; }
        /// <summary> Multiplier for ingrowth </summary>
        public double IngrowthMultiplier { get; set; }

        /// <summary> Sets the multipliers from the observed and predicted dynamics </summary>
        /// <param name="minimumTreesMortality"> Minimum trees needed to set the mortality rate </param>
        /// <param name="minimumTreesGrowth"> Minimum trees needed to set the growth multiplier </param>
        public void SetMultipliers( int minimumTreesMortality, int minimumTreesGrowth )
        {
            // Each multiplier keeps this default when its tree threshold is not met.
            DbhGrowthMultiplier = 1;
            AdditionalMortalityRate = 1;
            IngrowthMultiplier = 1;

            if( InitialTrees >= minimumTreesMortality)
            {
                // Mortality as a fraction of initial stems, annualised over Years. Example: 20 of
                // 100 stems dead gives 0.2 over the cycle.
                var observedAnnualMort = Cycle.GetAnnualRate(Observed.Mortality / InitialStems, Years);
                var predictedAnnualMort = Cycle.GetAnnualRate(Predicted.Mortality / InitialStems, Years);

                // -1 marks zero observed mortality. With zero or NaN predicted mortality the
                // observed rate is used as is. Otherwise the difference is used, which can be
                // negative.
                if (observedAnnualMort == 0)
                    AdditionalMortalityRate = -1;
                else if (predictedAnnualMort == 0 || double.IsNaN(predictedAnnualMort))
                    AdditionalMortalityRate = observedAnnualMort;
                else
                    AdditionalMortalityRate = observedAnnualMort - predictedAnnualMort;
            }
            
            if( InitialTrees >= minimumTreesGrowth)
            {
                // Example: 0.30 observed against 0.25 predicted gives 1.2. Zero predicted growth
                // gives infinity or NaN, and these and non-positive ratios fall back to 1.
                DbhGrowthMultiplier = Observed.SurvivorGrowth / Predicted.SurvivorGrowth;
                if ( DbhGrowthMultiplier <= 0 || double.IsNaN(DbhGrowthMultiplier) || double.IsInfinity(DbhGrowthMultiplier) )
                    DbhGrowthMultiplier = 1;
            }
        }
        /// <summary> Clears the counts and dynamics </summary>
        /// <param name="resetMultipliers"> Whether to reset the multipliers too </param>
        public void Reset( bool resetMultipliers = false )
        {
            InitialTrees = 0;
            InitialStems = 0;
            Weight = 0;

            // New objects are assigned instead of clearing the old ones, so references held
            // elsewhere keep their earlier values.
            Observed = new TreeDynamics();
            Predicted = new TreeDynamics();

            if( resetMultipliers )
            {
                DbhGrowthMultiplier = 1;
                AdditionalMortalityRate = 0;
                IngrowthMultiplier = 1;
            }
        }
        
        /// <summary> Adds another comparison into this one </summary>
        /// <param name="newComp"> The comparison to add </param>
        public void Aggregate(ComparitiveDynamics newComp)
        {
            // Counts and volumes are summed. Survivor growth is averaged, weighted by Weight.
            InitialTrees += newComp.InitialTrees;
            InitialStems += newComp.InitialStems;

            Observed.SurvivorStems += newComp.Observed.SurvivorStems;
            Predicted.SurvivorStems += newComp.Predicted.SurvivorStems;

            // An empty comparison takes the incoming growth and weight as they are. An incoming
            // Weight of zero leaves growth unchanged.
            if (Weight == 0.0)
            {
                Observed.SurvivorGrowth = newComp.Observed.SurvivorGrowth;
                Predicted.SurvivorGrowth = newComp.Predicted.SurvivorGrowth;
                Weight = newComp.Weight;
            }
            else if( newComp.Weight != 0.0 )
            {
                // Example: growth 0.2 with weight 10 merged with 0.4 with weight 30 gives (2 + 12)
                // / 40 = 0.35, weight 40.
                Observed.SurvivorGrowth = (Observed.SurvivorGrowth * Weight +
                    newComp.Observed.SurvivorGrowth * newComp.Weight) / (Weight + newComp.Weight);
                Predicted.SurvivorGrowth = (Predicted.SurvivorGrowth * Weight +
                    newComp.Predicted.SurvivorGrowth * newComp.Weight) / (Weight + newComp.Weight);
                Weight += newComp.Weight;
            }

            Observed.SurvivorVolumeGrowth += newComp.Observed.SurvivorVolumeGrowth;
            Predicted.SurvivorVolumeGrowth += newComp.Predicted.SurvivorVolumeGrowth;

            Observed.Mortality += newComp.Observed.Mortality;
            Predicted.Mortality += newComp.Predicted.Mortality;
            Observed.MortalityVolume += newComp.Observed.MortalityVolume;
            Predicted.MortalityVolume += newComp.Predicted.MortalityVolume;

            Observed.Ingrowth += newComp.Observed.Ingrowth;
            Predicted.Ingrowth += newComp.Predicted.Ingrowth;
            Observed.IngrowthVolume += newComp.Observed.IngrowthVolume;
            Predicted.IngrowthVolume += newComp.Predicted.IngrowthVolume;

            // Only observed missed trees are summed. The comparer never sets a predicted value.
            Observed.MissedTrees += newComp.Observed.MissedTrees;
        }
    }
}
