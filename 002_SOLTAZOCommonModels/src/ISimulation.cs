using System;
using System.Data;
using System.Collections.Generic;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Load builds the IStand that Simulate takes. The DataRow overload gets its unit system from
    /// the caller. The bindable overload uses adapters that have StandSOLTAZO and TreeRef
    /// properties, where references to the built objects can be cached. The events, as documented,
    /// mark points in a run: loading a stand, the start of a simulation, the start of each cycle,
    /// harvesting, amending predictions, and the end of each cycle and of the simulation.
    /// CompareForecast simulates with 5 years per cycle unless told otherwise. Its key type K must
    /// implement ITreeGroupKey&lt;K&gt; and have a parameterless constructor, because the comparer
    /// creates keys itself. CurrentYear, Years and YPC can be set, so callers can change the run
    /// length and cycle size before calling Simulate.
    /// </summary>
    public interface ISimulation
    {
        /// <summary>
        /// Event occurs anytime a stand is about to be loaded
        /// </summary>
        event EventHandler<SimulationEventArgs> Preparing;
        /// <summary>
        /// Event occurs anytime the engine is about to begin simulating
        /// </summary>
        event EventHandler<SimulationEventArgs> SimulationStarted;
        /// <summary>
        /// Event occurs anytime the engine is about to begin a cycle
        /// </summary>
        event EventHandler<SimulationEventArgs> CycleStarted;
        /// <summary>
        /// Event occurs as the engine is about to cut the stand
        /// </summary>
        event EventHandler<HarvestingEventArgs> Harvesting;
        /// <summary>
        /// Event occurs as the engine is about to amend the standard predictions
        /// </summary>
        event EventHandler<SimulationEventArgs> Amending;
        /// <summary>
        /// Event occurs anytime after the engine as ended a cycle
        /// </summary>
        event EventHandler<SimulationEventArgs> CycleEnded;
        /// <summary>
        /// Event occurs anytime after the engine as ended a simulation
        /// </summary>
        event EventHandler<SimulationEventArgs> SimulationEnded;
        /// <summary>
        /// The name of the scenario
        /// </summary>
        string Scenario { get; set; }
        /// <summary>
        /// The year that the engine is currently simulating
        /// </summary>
        int CurrentYear { get; set; }
        /// <summary>
        /// The number of years to simulate
        /// </summary>
        int Years { get; set; }
        /// <summary>
        /// Years per cycle
        /// </summary>
        int YPC { get; set; }
        /// <summary>
        /// The growth model in use so that the engine can call on the functions
        /// </summary>
        IStandModel Model { get; }
        /// <summary>
        /// This is the method that is called to load a stand. Use an bindable tree to 
        /// adapt a DataRow from a stand table and DataRows from a tree table into the 
        /// object format that the engine requires
        /// </summary>
        /// <param name="stand">row from a stand table, has a method to create a tree object</param>
        /// <param name="trees">rows from a tree table</param>
        /// <param name="units">system of measure</param>
        /// <returns></returns>
        IStand Load(DataRow stand, DataTable trees, UnitSystems units);
        /// <summary>
        /// This is the method that is called to load a stand. Use an bindable tree to 
        /// adapt a DataRow from a stand table and DataRows from a tree table into the 
        /// object format that the engine requires
        /// </summary>
        /// <param name="stand">row from a stand table, has a method to create a tree object</param>
        /// <param name="trees">rows from a tree table</param>
        /// <returns></returns>
        IStand Load(IBindableStand stand, IEnumerable<IBindableTree> trees);
        /// <summary>
        /// Simulate over a stand using parameters defined at design time and run time
        /// </summary>
        /// <param name="stand">stand object. The result of the Load() method.</param>
        void Simulate(IStand stand);
        /// <summary>
        /// Compare the observed changes in a stand over a period of years to the growth and 
        /// mortality that would be predicted by the simulator
        /// </summary>
        /// <typeparam name="K">class that keys individual trees for matching them to their parent cell</typeparam>
        /// <param name="observed0">stand at the beginning</param>
        /// <param name="observed1">stand at the end</param>
        /// <param name="ypc">years per cycle to simulate</param>
        /// <returns>blank object that tracks the changes in the stand</returns>
        Validation.StandChangeComparer<K> CompareForecast<K>(IStand observed0, IStand observed1, int ypc = 5) where K : Validation.ITreeGroupKey<K>, new();
        /// <summary>
        /// Returns a type of legacy tree to be used when creating an instance of T
        /// </summary>
        /// <returns>Type of ITree</returns>
        Type GetTreeType();
        /// <summary>
        /// Returns a type of legacy stand that supports seedlings, recruits, and snags
        /// </summary>
        /// <returns>Type of IStand</returns>
        Type GetStandType();
    }
}
