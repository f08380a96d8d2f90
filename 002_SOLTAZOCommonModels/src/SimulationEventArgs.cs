using System;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Encapsulates a event that is triggered from a simulation.
    /// </summary>
    public class SimulationEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor is internal, so only this assembly can create these event arguments.
        /// </summary>
        internal SimulationEventArgs(IStand stand)
        {
            this.Stand = stand;
        }

        /// <summary>
        /// Gets the stand that triggered the event.
        /// </summary>
        public IStand Stand { get; private set; }
    }

    /// <summary>
    /// Encapsulates a event that is triggered from a harvesting method occuring within a simulation.
    /// </summary>
    public class HarvestingEventArgs : SimulationEventArgs
    {
        private bool harvested;

        internal HarvestingEventArgs(IStand stand) : base(stand) { }

        /// <summary>
        /// Gets or sets whether any harvesting occured as a result of this event being triggered.
        /// This can only be set to true.
        /// </summary>
        public bool Harvested
        {
            get { return harvested; }
            set
            {
                // This acts as a one-way latch. Once any handler sets it to true, later handlers
                // cannot clear it. Assigning false always throws, even while the value is still
                // false.
                if (value) harvested = value;
                else throw new ModelException("Harvested property of '{0}' can only be set to true.", this.GetType().Name);
            }
        }
    }
}
