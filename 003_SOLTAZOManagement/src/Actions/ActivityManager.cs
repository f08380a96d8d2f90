/*
 * Holds the script-defined actions by name and adds, replaces or deletes them as ACTIONS blocks
 * are processed. It drives each action from simulation events. On start every action is reset.
 * While preparing at cycle 0, height amendments are set. At harvest each action tries its stand
 * update and then its cut. At amend each action tries amendment and then recruitment. Actions run
 * in collection order, and all share activation and lock state through the Manager reference each
 * Activity holds.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.Management.Command;
using System;
using System.Collections.Generic;
using SOLTAZO.Management.SpeciesControl;

namespace SOLTAZO.Management.Actions
{
    /// <summary>
    /// Class for managing the collection of actions resulting from script processing.
    /// </summary>
    internal sealed class ActivityManager
    {
        /// <summary>
        /// Lowercase keys for the child commands under an ACTIONS block: define and delete.
        /// </summary>
        public enum ActionsCmdKeys { def, del }

        public Activities Actions { get; set; }

        internal readonly ISimulation Simulation;
        internal readonly SpeciesManager SpeciesManager;

        /// <summary>
        /// The handlers stay subscribed for the life of the simulation. Nothing here unsubscribes
        /// them.
        /// </summary>
        public ActivityManager(ISimulation simulation, SpeciesManager speciesManager)
        {
            Simulation = simulation;
            SpeciesManager = speciesManager;
            Actions = new Activities();
            Simulation.SimulationStarted += HandelSimulationStarted;
            Simulation.Preparing += HandlePreparing;
            Simulation.Harvesting += HandleHarvest;
            Simulation.Amending += HandleAmendments;

        }

        /// <summary>
        /// Updates and adds any defined actions from the script.
        /// </summary>
        /// <param name="actionsCmd"></param>
        public void Update(CmdLine actionsCmd)
        {
            // The ACTIONS block itself takes no arguments and must contain at least one def or del
            // command.
            actionsCmd.ThrowIfArgsCountNot(0);
            actionsCmd.ThrowIfNoChildCmds();
         
            foreach (CmdLine cmd in actionsCmd.ChildCmds)
            {
                ActionsCmdKeys key = cmd.ParseKey<ActionsCmdKeys>();
                // The third argument makes the name required for def but optional for del.
                string actionNAme = cmd.ValidateArgument(0, ArgType.Variable, key == ActionsCmdKeys.def).Value;
                switch (key)
                {
                    case ActionsCmdKeys.def:
                        // The action is fully parsed before the collection is touched, so a parse
                        // error leaves any existing action of the same name in place.
                        Activity ap = new Activity(actionNAme, this, cmd);
                        if (Actions.Contains(ap.Name))
                        {
                            Dispatch.Message("Replacing ACTION '{0}'.", ap.Name);
                            // Remove followed by Add moves the replacement to the end of the
                            // collection, which changes the order in which handlers visit actions.
                            Actions.Remove(ap.Name);
                            Actions.Add(ap);
                        }
                        else
                        {
                            Dispatch.Message("Adding ACTION '{0}'.", ap.Name);
                            Actions.Add(ap);
                        }
                        break;
                    case ActionsCmdKeys.del:
                        // Deleting an unknown name does nothing and does not raise an error.
                        if (Actions.Contains(actionNAme))
                        {
                            Dispatch.Message("Deleting ACTION '{0}'.", actionNAme);
                            Actions.Remove(actionNAme);
                        }
                        break;
                    default:
                        throw new CmdException("Command '{0}' is recognized, but not implemented. This error should not occur, contact developement team.", cmd, key);
                }
            }
        }

        public void ResetActions()
        {
            foreach(Activity activity in Actions)
            {
                activity.Reset();
            }
        }

        #region Event handlers
        /// <summary>
        /// Every simulation start clears activation, lock and amend-count state, so runs do not
        /// affect each other.
        /// </summary>
        private void HandelSimulationStarted(object sender, SimulationEventArgs e)
        {
            ResetActions();
        }

        private void HandlePreparing(object sender, SimulationEventArgs e)
        {
            // Applies only at cycle 0, and only when the cycle stage is not RegenEstablished.
            if (e.Stand.Cycle == 0 && e.Stand.Cycle.Stage != CycleStage.RegenEstablished)
            {
                foreach(Activity activity in Actions)
                {
                    activity.TryAmendHeightPredictions(e.Stand);
                }
            }
        }

        private void HandleHarvest(object sender, HarvestingEventArgs e)
        {
            foreach (Activity activity in Actions)
            {
                // The stand-update result is ignored. Only a cut marks the stand as harvested.
                activity.TryStandUpdate(e.Stand);
                if (activity.TryCut(e.Stand))
                {
                    e.Harvested = true;
                }
            }
        }

        private void HandleAmendments(object sender, SimulationEventArgs e)
        {
            foreach (Activity activity in Actions)
            {
                // Amend runs before recruit for each action, and both share the activation set by
                // whichever call activates first.
                activity.TryAmend(e.Stand);
                activity.TryRecruit(e.Stand);
            }
        }
        #endregion Event handlers
    }
}
