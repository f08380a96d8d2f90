using SOLTAZO.CommonModels.Grade;
using System;
using SOLTAZO.CommonModels.Snags;
using SOLTAZO.CommonModels.Calibration;
using SOLTAZO.CommonModels.Height;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Stand Dynamics Models
    /// </summary>
    public interface IStandModel
    {
        /// <summary>
        /// List of species supported by the variant.
        /// </summary>
        TreeSpeciesList Species { get; }
        /// <summary>
        /// Height above the ground at which the diameter of a tree is measured
        /// </summary>
        double BreastHeight { get; }
        /// <summary>
        /// Minimum diameter for a tree to be tracked as a tree rather than a seedling
        /// </summary>
        double MinDBH { get; }
        /// <summary>
        /// Checks if the lower limit of size exists
        /// </summary>
        bool HasMinDBHLimit { get; }
        /// <summary>
        /// Minimum height for a seedling to be tracked
        /// </summary>
        double MinSeedlingHeight { get; }
        /// <summary>
        /// Checks if the lower limit of size exists
        /// </summary>
        bool HasMinSeedlingHeightLimit { get; }
        /// <summary>
        /// Checks if the variant even uses seedlings
        /// </summary>
        bool SupportsSeedlings { get; }
        /// <summary>
        /// Decides if a tree object is a seedling or not depending on the variant's regeneration rules
        /// </summary>
        /// <param name="tree">input tree object</param>
        /// <param name="includeHeightGrowth">check if it can grow higher than the limit this cycle or not</param>
        /// <returns>true if the tree object is a seedling</returns>
        bool IsSeedling(ITree tree, bool includeHeightGrowth = false);
        /// <summary>
        /// Maximum number of years that can be simulated for each simulation cycle
        /// </summary>
        int MaxYearsPerCycle { get; }
        /// <summary>
        /// Allows the variant to recruit new tallies to the stand (if the variant supports trees per unit area)
        /// </summary>
        bool IngrowthOn { get; set; }
        /// <summary>
        /// Reference to the routines for building a tally of snags within a stand
        /// </summary>
        ISnagModel SnagModel { get; set; }
        /// <summary>
        /// Allows for the model to be limited to a value of trees per unit area (such as a metric hectare or a US acre)
        /// </summary>
        bool LimitStocking { get; set; }
        /// <summary>
        /// Represents the maximum tree density using the Reineke parameters for the species composition present on the land
        /// </summary>
        double ALine { get; set; }
        /// <summary>
        /// Specifies if the engine's calls on random number generation produced deterministic or stochastic results
        /// </summary>
        bool IsRandom { get; }
        /// <summary>
        /// Pseudo-random number generator reference so that the engine can easily share state
        /// </summary>
        Random Random { get; }
        /// <summary>
        /// Integer used to seed the pseudo-random number generator so that results can be duplicated
        /// </summary>
        int? RandomSeed { get; }
        /// <summary>
        /// Can attach a height model to the growth model
        /// </summary>
        IHeightModel HeightModel { get; }
        /// <summary>
        /// Tree agitation settings of the model
        /// </summary>
        TreeAgitation TreeAgitation { get; }
        /// <summary>
        /// Tree grade models of the model
        /// </summary>
        GradeModels GradeModels { get; }
        /// <summary>
        /// Calibrator used to fine tune the results of the growth model
        /// </summary>
        Calibrator Calibrator { get; }
        /// <summary>
        /// Sets the values for the pseudo random number generator
        /// </summary>
        /// <param name="seed">any integer</param>
        void SetRandomSeed(int seed);
        /// <summary>
        /// Call on the regression coefficients to predict the DBH of a tree
        /// </summary>
        /// <param name="tree">DBH in either US customary inches or metric centimeters</param>
        /// <returns></returns>
        double PredictDBH(ITree tree);
        /// <summary>
        /// Call on the regression coefficients to predict the Height of a tree
        /// </summary>
        /// <param name="tree">Height in either feet or meters depending on the measurement system's units</param>
        /// <returns></returns>
        double PredictHeight(ITree tree);
        /// <summary>
        /// Call on the regression coefficients to predict the crown width of a tree
        /// </summary>
        /// <param name="tree">tree</param>
        /// <returns></returns>
        double PredictCrownWidth(ITree tree);
        /// <summary>
        /// Predicts the volume of a tree
        /// </summary>
        /// <param name="tree">tree</param>
        /// <param name="merchantable">true for merchantable volume only</param>
        /// <returns></returns>
        double PredictVolume(ITree tree, bool merchantable = false);
        /// <summary>
        /// Same thing, just predicts what it would be at the end of the simulation cycle instead of before the cut
        /// </summary>
        double PredictVolume_AtCycleEnd(ITree tree, bool merchantable = false);
        /// <summary>
        /// Predicts the crown width of a tree at the end of the cycle
        /// </summary>
        /// <param name="tree">tree</param>
        /// <returns></returns>
        double PredictCrownWidth_AtCycleEnd(ITree tree);
        /// <summary>
        /// Represents the total area of the umbrella of crowns (in mapping, viewing the stand as a satellite image)
        /// </summary>
        /// <param name="trees">collection of trees</param>
        /// <param name="stage">start or end of the cycle</param>
        /// <returns></returns>
        double PredictCanopyCover(System.Collections.Generic.IEnumerable<ITree> trees, CycleStage stage);
        /// <summary>
        /// Predicts the CrownRatio based on the properties of the tree
        /// </summary>
        /// <param name="tree">crown ratio is a percentage of the total height of the tree and has no unit</param>
        /// <returns></returns>
        double PredictCrownRatio(ITree tree);
    }
}
