using System.Collections.Generic;
using System.Linq;
using SOLTAZO.CommonModels.Snags;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Represents a sapling or tree and provides several convenience properties.  Measurements are only valid for the units they were loaded in (USA or Metric).
    /// <code>
    /// In the USA:
    ///     Diameter = inches
    ///     Height = feet
    ///     Length = feet
    ///     Width = feet
    ///     BasalArea = square feet
    ///     Volume = cubic feet
    /// In Metric:
    ///     Diameter = centimeters
    ///     Height = meters
    ///     Length = meters
    ///     Width = meters
    ///     BasalArea = square meters
    ///     Volume = cubic meters
    /// </code>
    /// </summary>
    public interface ITree
    {
        /// <summary>
        /// Reference to the stand instance object
        /// </summary>
        IStand Stand { get; }
        /// <summary>
        /// The tree id that was supplied at registration for the point of measurement
        /// </summary>
        long ID { get; }
        /// <summary>
        /// Specifies how the relationship between the tree and its members should be interpreted in the simulation. It is available as a differentiator in subclasses. 
        /// </summary>
        TreeListTypeCodes List { get; }
        /// <summary>
        /// Species
        /// </summary>
        TreeSpecies Species { get; }
        /// <summary>
        ///  Diameter at breast height.
        ///  Inches if UnitSystems.USA, else Centimeters.
        ///  Check if HasDBH before referring to this value.
        /// </summary>
        double DBH { get; }
        /// <summary>
        /// Use this to determine if the DBH property has data
        /// </summary>
        bool HasDBH { get; }
        /// <summary>
        /// Height of tree
        /// Feet if UnitSystems.USA, else Meters.
        /// Check if HasHeight before referring to this value.
        /// </summary>
        double Height { get; }
        /// <summary>
        /// Use this to determine if this tree has a Height property value
        /// </summary>
        bool HasHeight { get; }
        /// <summary>
        /// Height of the tree's topkill
        /// </summary>
        double HeightTopKill { get; }
        /// <summary>
        /// True if the tree has a top kill, false otherwise
        /// </summary>
        bool HasTopKill { get; }
        /// <summary>
        /// Crown ratio
        /// </summary>
        double CrownRatio { get; }
        /// <summary>
        /// Use this to determine if this tree has a CrownRatio property value
        /// </summary>
        bool HasCrownRatio { get; }
        /// <summary>
        /// Increment in diameter since the last measurement.
        /// Inches if UnitSystems.USA, else Centimeters.
        /// </summary>
        double DBHIncrement { get; set; }
        /// <summary>
        /// Increment in height since the last measurement.
        /// Feet if UnitSystems.USA, else Meters.
        /// </summary>
        double HeightIncrement { get; set; }
        /// <summary>
        /// Increment in crown height since the last measurement.
        /// Feet if UnitSystems.USA, else Meters.
        /// </summary>
        double CrownHeightIncrement { get; set; }
        /// <summary>
        /// Mortality rate of the tree
        /// </summary>
        double MortalityRate { get; set; }
        /// <summary>
        /// Tree origin
        /// </summary>
        TreeOriginCodes Origin { get; }
        /// <summary>
        /// Cycle when the tree was born.
        /// </summary>
        short Born { get; }
        /// <summary>
        /// Cycle when the tree died.
        /// </summary>
        short Died { get; }
        /// <summary>
        /// Snag model decay class
        /// </summary>
        byte Decay { get; }
        /// <summary>
        /// Grd model code
        /// </summary>
        byte Grade { get; set; }
        /// <summary>
        /// Defined by the user
        /// </summary>
        byte Risk { get; set; }
        /// <summary>
        /// Defined by the user
        /// </summary>
        byte UserDefined1 { get; set; }
        /// <summary>
        /// Basal area of the tree.
        /// Square feet if UnitSystems.USA, else square meters.
        /// </summary>
        double BA { get; }
        /// <summary>
        /// Canopy Cover Factor of the tree
        /// </summary>
        double CCF { get; }
        /// <summary>
        /// Basal area greater than that of this tree
        /// </summary>
        float BAL { get; }
        /// <summary>
        /// Canopy Cover Factor of all trees greater in diameter than this tree
        /// </summary>
        float CCFL { get; }
        /// <summary>
        /// Basal area greater than that of this tree
        /// </summary>
        float BAL_AfterCut { get; }
        /// <summary>
        /// The Canopy Cover Factor of all trees grater in diameter to this tree
        /// </summary>
        float CCFL_AfterCut { get; }
        /// <summary>
        /// Population this tree represents.
        /// </summary>
        double Stems { get; }
        /// <summary>
        /// Amount of stems of this tree to be removed.
        /// </summary>
        double StemsToCut { get; set; }
        /// <summary>
        /// Number of stems from this tree that died since the last measurement
        /// </summary>
        double StemFall { get; }
        /// <summary>
        /// Weight of the tree
        /// </summary>
        float Weight { get; set; }
        
        /// <summary>
        /// Calculates the diameter of the tree at the end of the year.
        /// Inches if UnitSystems.USA, else Centimeters.
        /// </summary>
        double DBH_AtYearEnd();
        /// <summary>
        /// Predicts tree's diameter at the end of the entire cycle. Returns as Inches if UnitSystems.USA, else Centimeters.
        /// </summary>
        /// <returns>diameter at breast height after all years per cycle</returns>
        double DBH_AtCycleEnd();
        /// <summary>
        /// Calculates the basal area growth of the tree.
        /// </summary>
        double BAIncrement();
        /// <summary>
        /// Predicts tree's basal area at cycle end based on the diameter at cycle end.
        /// Square feet if UnitSystems.USA, else square meters.
        /// </summary>
        double BA_AtCycleEnd();
        /// <summary>
        /// Predicts tree's height at cycle end.
        /// Feet if UnitSystems.USA, else Meters.
        /// </summary>
        double HeightAtCycleEnd();
        /// <summary>
        /// Tree's crown length.
        /// Feet if UnitSystems.USA, else Meters.
        /// </summary>
        double CrownLength();
        /// <summary>
        /// Tree's crown height.
        /// Feet if UnitSystems.USA, else Meters.
        /// </summary>
        double CrownHeight();
        /// <summary>
        /// Predicts tree's crown height at cycle end.
        /// Feet if UnitSystems.USA, else Meters.
        /// </summary>
        double CrownHeightAtCycleEnd();
        /// <summary>
        /// Schedules a top kill at the given height.
        /// </summary>
        /// <param name="newHeight">contextually either feet or meters</param>
        void ScheduleTopKill(double newHeight);
        /// <summary>
        /// Calculates the number of stems from the total stems of this tree that will survive cuttting.
        /// </summary>
        /// <returns>double </returns>
        double StemsAfterCut();
        /// <summary>
        /// Calculates the periodic percent mortality rate.  Should not be called before it is needed.
        /// </summary>
        double PeriodicMortalityRate();
        /// <summary>
        /// Calculates the number of stems from this tree that will die this year.
        /// </summary>
        double StemsToDieThisYear();
        /// <summary>
        /// Calculates the number of stems from this tree that will die by the end of the cycle.
        /// </summary>
        double StemsToDieThisCycle();
        /// <summary>
        /// Calculates the number of stems that will be living at the end of the cycle.
        /// </summary>
        double StemsAtCycleEnd();
        /// <summary>
        /// Splits the tree into multiple trees
        /// </summary>
        /// <param name="proportions">an array of proportions to split the tree up into</param>
        /// <returns>an array of tree objects representing the parent tree</returns>
        ITree[] Split(params double[] proportions);
    }
}
