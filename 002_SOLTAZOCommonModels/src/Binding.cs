namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Stand adapter interface
    /// </summary>
    public interface IBindableStand
    {
        /// <summary>
        /// The survey Id. This gets passed down to any product records produced 
        /// during the simulation.
        /// </summary>
        string SurveyID{  get; }
        /// <summary>
        /// The survey year. This gets passed down to any product records produced 
        /// during the simulation.
        /// </summary>
        int SurveyYear { get; }
        /// <summary>
        /// The breast height age of the stand at the time of the survey.
        /// This gets passed down to any product records produced during the simulation.
        /// </summary>
        int SurveyAge { get; }
        /// <summary>
        /// Plot population represented by the stand
        /// </summary>
        int Plots { get; }
        /// <summary>
        /// The area that is capable of tree growth or regeneration (measured in the same units as plot size).
        /// </summary>
        double Stockable { get; }
        /// <summary>
        /// Property for caching a reference to the IStand object that is built from this adapter
        /// </summary>
        IStand StandSOLTAZO { get; set; }
    }

    /// <summary>
    /// Tree adapter interface
    /// </summary>
    public interface IBindableTree
    {
        /// <summary>
        /// The unique integer ID of the tree
        /// </summary>
        long ID { get; }
        /// <summary>
        /// Text representation of the species of the tree
        /// </summary>
        string Species { get; }
        /// <summary>
        /// Diameter at breast height. Inches if USA, centimeters if Metric
        /// </summary>
        double DBH { get; }
        /// <summary>
        /// Height to the tip of the tree. Feet if USA, meters if Metric
        /// </summary>
        double Height { get; }
        /// <summary>
        /// Height from the ground to the top kill of the tree (the broken off top where the bole is normally not tapered to a narrow point)
        /// </summary>
        double HeightTopKill { get; }
        /// <summary>
        /// Ratio of crown length to the total height of the tree
        /// </summary>
        double CrownRatio { get; }
        /// <summary>
        /// Historic growth measurement for DBH. Inches if USA, centimeters if Metric
        /// </summary>
        double DBHIncrement { get; }
        /// <summary>
        /// Historic growth measurement for Height. Feet if USA, meters if Metric
        /// </summary>
        double HeightIncrement { get; }
        /// <summary>
        /// Tree origin
        /// </summary>
        TreeOriginCodes Origin { get; }
        /// <summary>
        /// Measurement cycle when the tree took on the value as a sapling
        /// </summary>
        short Born { get; }
        /// <summary>
        /// Measurement cycle when the tree ended in a mortality state
        /// </summary>
        short Died { get; }
        /// <summary>
        /// Tree factor multiplier. Determines the population the tree represents
        /// </summary>
        double Stems { get; }
        /// <summary>
        /// Property for caching a reference to the ITree object that is built from this adapter
        /// </summary>
        ITree TreeRef { get; set; }
    }
}
