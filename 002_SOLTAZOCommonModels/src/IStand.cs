using SOLTAZO.CommonModels.Calibration;
using SOLTAZO.CommonModels.Stocking;
using System.Collections.Generic;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Source of information about a stand being simulated. Contains tree lists and meta data.
    /// </summary>
    public interface IStand
    {
        /// <summary>
        /// Reference to the model being used for simulation
        /// </summary>
        IStandModel Model { get; }
        /// <summary>
        /// Reference to the current management cycle
        /// </summary>
        Cycle Cycle { get; }
        /// <summary>
        /// Reference to the history of cut and yield per cycle
        /// </summary>
        StandHistory History { get; }
        /// <summary>
        /// Rules to guide the simulation in achieving and maintaining a specific inventory level
        /// </summary>
        IStockingLimit Stocking { get; }
        /// <summary>
        /// User defined scenario name to compare simulations to each other
        /// </summary>
        string Scenario { get; }
        /// <summary>
        /// Unique identifier assigned to the survey or population from which the stand
        /// has its origin
        /// </summary>
        string SurveyID { get; }
        /// <summary>
        /// Year of the survey
        /// </summary>
        int SurveyYear { get; }
        /// <summary>
        /// Breast height age at the time of the survey
        /// </summary>
        int SurveyAge { get; }
        /// <summary>
        /// Breast height age since bud break
        /// </summary>
        int Age { get; set; }
        /// <summary>
        /// Number of field plots represented by the stand
        /// </summary>
        int Plots { get; }
        /// <summary>
        /// Area capable of being stocked
        /// </summary>
        double Stockable { get; }
        /// <summary>
        /// Trees per Size Unit
        /// </summary>
        double Density { get;}
        /// <summary>
        /// Basal Area per Size Unit
        /// </summary>
        double BasalArea { get; }
        /// <summary>
        /// Quadratic Mean Diameter
        /// (Units = DBH)
        /// </summary>
        double QMD { get; }
        /// <summary>
        /// Canopy Cover Factor
        /// </summary>
        double CCF { get; }
        /// <summary>
        /// Checks if cutting has begun 
        /// </summary>
        bool HasScheduledHarvest { get; }
        /// <summary>
        /// Trees per Size Unit
        /// </summary>
        double Density_AfterCut { get; }
        /// <summary>
        /// Basal Area per Size Unit
        /// </summary>
        double BasalArea_AfterCut { get; }
        /// <summary>
        /// Quadratic Mean Diameter
        /// (Units = DBH)
        /// </summary>
        double QMD_AfterCut { get; }
        /// <summary>
        /// Canopy Cover Factor
        /// </summary>
        double CCF_AfterCut { get; }

        /// <summary>
        /// Returns all trees, no saplings or snags
        /// </summary>
        /// <returns></returns>
        IEnumerable<ITree> GetTrees();
        /// <summary>
        /// Returns all saplings, no trees or snags
        /// </summary>
        /// <returns></returns>
        IEnumerable<ITree> GetSeedlings();
        /// <summary>
        /// Returns all trees and saplings, no snags
        /// </summary>
        /// <returns></returns>
        IEnumerable<ITree> GetTreesAndSeedlings();
        /// <summary>
        /// Returns all living and dead trees which were planted (not born)
        /// </summary>
        /// <returns>Enumerable list of ITrees</returns>
        IEnumerable<ITree> GetRecruits();
        /// <summary>
        /// Returns all living and dead trees which were born (not planted)
        /// </summary>
        /// <returns>Enumerable list of ITrees</returns>
        IEnumerable<ITree> GetAnticipatedIngrowth();
        /// <summary>
        /// Returns all snags
        /// </summary>
        /// <returns></returns>
        IEnumerable<ITree> GetSnags();
        /// <summary>
        /// Creates a new tree object from the defaults of the model.
        /// </summary>
        /// <param name="species">tree species</param>
        /// <param name="dbh">diameter at breast height</param>
        /// <param name="height">total height</param>
        /// <param name="crownRatio">crown ratio</param>
        /// <param name="treeFactor">tree factor</param>
        /// <param name="age">age at the time of event</param>
        /// <param name="origin"></param>
        /// <returns>Reference to a tree object</returns>
        ITree NewRecruit(TreeSpecies species, double dbh, double height, double crownRatio, double treeFactor, int age, TreeOriginCodes origin = TreeOriginCodes.Seed);
        /// <summary>
        /// Adds a tree to the tree list and raises an event to inform the stand history collector
        /// </summary>
        /// <param name="recruit">Reference to a tree object</param>
        void AddRecruit(ITree recruit);
        /// <summary>
        /// Adds a collection of trees to the tree list and raises an event to inform the stand history collector
        /// </summary>
        /// <param name="recruits">Collection of ITree objects</param>
        void AddRecruit(IList<ITree> recruits);
        /// <summary>
        /// Create a snag, but doesn't add it to the tree list
        /// </summary>
        /// <param name="dbh">Dbh at death</param>
        /// <param name="treeFactor">Tree factor</param>
        /// <param name="species">Species</param>
        /// <param name="height">Height at death</param>
        /// <param name="yearsDead">Years dead since mortality occurred</param>
        /// <param name="decayClass">Interpretation depends on tree list</param>
        /// <returns></returns>
        ITree NewSnag(TreeSpecies species, double dbh, double height, double treeFactor, int yearsDead, byte decayClass);
        /// <summary>
        /// Creates a new instance of an IStand that includes copies of all recruits, seedalings, and snags.
        /// The tree object container type is copied with new instances over old instances of those trees.
        /// The new stand represents a copy of the state of the old stand at the time that this method was called.
        /// </summary>
        /// <param name="seedlings">True to include seedlings</param>
        /// <param name="recruits">True to include recruits</param>
        /// <param name="snags">True to include snags</param>
        /// <returns>IStand</returns>
        IStand Copy(bool seedlings, bool recruits, bool snags);
        /// <summary>
        /// Calculates a StandMeasure from the responsible tree group and all trees in the stand.
        /// </summary>
        /// <param name="measure">StandMeasure</param>
        /// <returns>double</returns>
        double Calc(StandMeasure measure, CycleStage stage = CycleStage.Start);
        /// <summary>
        /// Calculates a StandMeasure from all trees in the stand with dbh greater than the specified dbh.
        /// </summary>
        /// <param name="measure"></param>
        /// <param name="minDBH"></param>
        /// <returns></returns>
        double Calc(StandMeasure measure, double minDBH, CycleStage stage = CycleStage.Start);
        /// <summary>
        /// Calculates a StandMeasure from the specified species and all trees in the stand.
        /// </summary>
        /// <param name="measure"></param>
        /// <param name="species"></param>
        /// <returns></returns>
        double Calc(StandMeasure measure, TreeSpecies species, CycleStage stage = CycleStage.Start);
        /// <summary>
        /// Calculates a StandMeasure from the specified species with dbh greater than the specified dbh.
        /// </summary>
        /// <param name="measure"></param>
        /// <param name="minDBH"></param>
        /// <param name="species"></param>
        /// <returns></returns>
        double Calc(StandMeasure measure, double minDBH, TreeSpecies species, CycleStage stage = CycleStage.Start);
    }
}
