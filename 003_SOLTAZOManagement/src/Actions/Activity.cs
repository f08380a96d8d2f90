/*
 * Parses one prescription block from the script into per-offset schedules of stand updates, cuts,
 * amendments and recruitment, then applies them to a stand as the simulation calls its Try
 * methods. Each Try method follows the same path: deactivate if the scheduled duration has passed,
 * stop if a lock applies, activate if the stand is operable, then run whatever group is scheduled
 * at stand.Cycle minus PeriodActivated. IsActive and PeriodActivated are shared by all Try
 * methods, so whichever one activates first fixes the offset the others use. Only the
 * three-argument constructor builds schedules; without it every Try method returns false.
 * Activities keys actions by name, ignoring case.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.Management.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SOLTAZO.Management.SpeciesControl;

namespace SOLTAZO.Management.Actions
{
    /// <summary>
    /// Internal class for handling script activities.
    /// </summary>
    internal class Activities : KeyedCollection<string, Activity> { public Activities() : base(StringComparer.OrdinalIgnoreCase, 10) { } protected override string GetKeyForItem(Activity item) => item.Name; }

    /// <summary>
    /// Internal class for handling a single activity defined in the script.
    /// </summary>
    internal class Activity : IActivity
    {

        #region Fields and variables

        /// <summary>
        ///     Variables that hold references to the groups.
        /// </summary>
        private List<CutGroup> CutStatements;
        /// <summary>
        /// Amend groups in script order; kept beside AmendSchedule so Reset and TryDeactivate can
        /// reset each group once, and so TryAmendHeightPredictions can ask whether any group
        /// carries a height amendment.
        /// </summary>
        private List<AmendStatementGroup> AmendStatements;
        /// <summary>
        /// Recruit groups in script order; only read while RecruitSchedule is built.
        /// </summary>
        private List<RecruitGroup> RecruitStatements;

        /// <summary>
        /// Gives IsLocked access to every sibling action, so that locks set by other actions can be
        /// checked.
        /// </summary>
        internal readonly ActivityManager Manager;

        #endregion Fields and variables

        #region Constructor
        /// <summary>
        ///     Activity class constructor.
        /// </summary>
        /// <param name="name">
        ///    Name of the prescription (action).
        /// </param>
        /// <param name="manager">
        ///    Activity manager.
        /// </param>
        public Activity(string name, ActivityManager manager) { Manager = manager; Name = name; LockDuration = 1; PeriodActivated = -1; }

        /// <summary>
        ///     Activity class constructor
        /// </summary>
        /// <param name="name">
        ///    Name of the prescription (action).
        /// </param>
        /// <param name="manager">
        ///    Activity manager.
        /// </param>
        /// <param name="prescriptionCmd">
        ///     Represents the activity being stated in the script.
        /// </param>
        public Activity(string name, ActivityManager manager, CmdLine prescriptionCmd) : this(name, manager) { Initialize(prescriptionCmd); }
        #endregion Constructor

        /// <summary>
        /// Parsed from each child command name under the prescription; the switch in Initialize
        /// handles each value.
        /// </summary>
        public enum ActivityCmdKeys { Units, Operable, Stand, Cut, Amend, Recruit, Lock }

        #region IActivity implementation
        public string Name { get; private set; }
        public UnitSystems UserUnits { get; private set; }
        public int LockDuration { get; private set; }
        /// <summary>
        /// Stays -1 until activation, so the test LockReleasePeriod &gt; period is false for any
        /// non-negative period. Example: activated at cycle 2 with LockDuration 3 gives 5, so the
        /// lock holds through cycle 4.
        /// </summary>
        public int LockReleasePeriod { get { if (PeriodActivated == -1) { return -1; } return PeriodActivated + LockDuration; } }
        /// <summary>
        /// -1 means not activated since construction or Reset. TryDeactivate leaves this value in
        /// place, so after deactivation the lock window still counts from the old activation cycle.
        /// </summary>
        public int PeriodActivated { get; private set; }
        /// <summary>
        /// The largest scheduled offset plus one, as set by GetActivityDuration at the end of
        /// Initialize.
        /// </summary>
        public int ActivityDuration { get; private set; }
        public HashSet<string> LockedActions { get; private set; }
        /// <summary>
        /// Has no -1 guard, unlike LockReleasePeriod; it is read only by TryDeactivate while the
        /// action is active. Example: activated at 2 with duration 4 gives 6.
        /// </summary>
        public int ScheduledDeactivationPeriod
        {
            get
            {
                return PeriodActivated + ActivityDuration;
            }
        }
        public bool IsActive { get; private set; }

        public OperableStatementGroup Operability { get; private set; }
        /// <summary>
        /// Keys are offsets from the activation cycle. Each value is the STAND command whose child
        /// commands TryStandUpdate replays.
        /// </summary>
        public SortedDictionary<int, CmdLine> StandUpdateSchedule { get; private set; }
        /// <summary>
        /// Keyed by offset from activation. One group appears under each of its periods, so several
        /// keys can share a group.
        /// </summary>
        public SortedDictionary<int, CutGroup> CutSchedule {get; private set; }
        public SortedDictionary<int, AmendStatementGroup> AmendSchedule { get; private set; }
        public SortedDictionary<int, RecruitGroup> RecruitSchedule { get; private set; }
        #endregion IActivity implementation



        #region Methods
        /// <summary>
        ///     Initializes the prescription object from input from the script processor.
        /// </summary>
        /// <param name="prescriptionCmd">
        ///     Prescription command line.
        /// </param>
        private void Initialize(CmdLine prescriptionCmd)
        {
            // A prescription with no child commands fails here, before any state is set.
            prescriptionCmd.ThrowIfNoChildCmds();

            foreach (CmdLine cmd in prescriptionCmd.ChildCmds)
            {
                ActivityCmdKeys key = cmd.ParseKey<ActivityCmdKeys>();
                switch (key)
                {
                    case ActivityCmdKeys.Units:
                        // The test compares references with the first child, so Units is accepted
                        // only as the first statement.
                        if (prescriptionCmd.ChildCmds[0] != cmd)
                        {
                            throw new CmdException("The '{0}' command, when used, must be stated before all other commands under prescription '{1}'.", cmd, ActivityCmdKeys.Units, Name);
                        }
                        // Only "USA", in any case, selects USA units; any other word selects
                        // metric.
                        if (cmd.ValidateArgument(0, ArgType.Variable, false).Text.Equals("USA", StringComparison.OrdinalIgnoreCase))
                        {
                            UserUnits = UnitSystems.USA;
                        }
                        else
                        {
                            UserUnits = UnitSystems.Metric;
                        }
                        break;
                    case ActivityCmdKeys.Operable:
                        // At most one Operable block is allowed; a second one throws rather than
                        // replacing the first.
                        if (Operability != null)
                        {
                            throw new CmdException("'{0}' has already been defined for prescription '{1}'.", cmd, ActivityCmdKeys.Operable, Name);
                        }
                        Operability = new OperableStatementGroup(cmd, this);
                        break;
                    case ActivityCmdKeys.Stand:
                        // Created lazily, so a null schedule means no STAND statements, and
                        // TryStandUpdate then returns at once.
                        if (StandUpdateSchedule == null) { StandUpdateSchedule = new SortedDictionary<int, CmdLine>(); }
                        cmd.ThrowIfNoChildCmds();
                        // With no arguments the update runs at offset 0. Arguments are cast to
                        // byte, so offsets are byte values.
                        byte[] cycles = new byte[] { 0 };
                        if (cmd.HasArguments)
                        {
                            cycles = cmd.CastArgumentsToInt<byte>();
                        }
                        foreach (byte cycle in cycles)
                        {
                            // The same offset in two STAND statements throws. For example, "STAND
                            // 0 2" followed by "STAND 2" fails on 2.
                            if (StandUpdateSchedule.ContainsKey(cycle))
                            {
                                throw new CmdException("Stand update period '{0}' has already been scheduled in a previous statement.", cmd, cycle);
                            }
                            else
                            {
                                StandUpdateSchedule.Add(cycle, cmd);
                            }
                        }
                        break;
                    case ActivityCmdKeys.Cut:
                        // Groups are only collected here. They are placed into CutSchedule after
                        // the loop, once every child has been parsed.
                        if (CutStatements == null) { CutStatements = new List<CutGroup>(); }
                        CutGroup newCutGroup = new CutGroup(cmd, this);
                        CutStatements.Add(newCutGroup);
                        break;
                    case ActivityCmdKeys.Amend:
                        if (AmendStatements == null) { AmendStatements = new List<AmendStatementGroup>(); }
                        AmendStatementGroup newAmendGroup = new AmendStatementGroup(cmd, this);
                        AmendStatements.Add(newAmendGroup);
                        break;
                    case ActivityCmdKeys.Recruit:
                        if (RecruitStatements == null) { RecruitStatements = new List<RecruitGroup>(); }
                        RecruitGroup newRecruitGroup = new RecruitGroup(cmd, this);
                        RecruitStatements.Add(newRecruitGroup);
                        break;
                    case ActivityCmdKeys.Lock:
                        // The duration argument is required. Any further arguments name the
                        // actions this one locks out.
                        LockDuration = cmd.ValidateArgument(0, ArgType.Int, false).Value;
                        if(cmd.Arguments.Count > 1)
                        {
                            // Each LOCK with names builds a new set. A LOCK that gives only a
                            // duration keeps the set from an earlier LOCK.
                            LockedActions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                            for(int i = 1; i < cmd.Arguments.Count; i++)
                            {
                                string actionName = cmd.ValidateArgument(i, ArgType.Variable).Value;
                                if (LockedActions.Contains(actionName))
                                {
                                    // A repeated name within one LOCK throws SOLTAZOException, not
                                    // CmdException, so it carries no command context.
                                    throw new SOLTAZOException("Duplicate action stated in LOCK command for Action '{0}'.", Name);
                                }
                                LockedActions.Add(actionName);
                            }
                        }
                        break;
                    default:
                        throw new CmdException("Command '{0}' is recognized, but not implemented. This error should not occur, contact developement team.", cmd, key);
                }
            }
            // A group with null Periods is placed at offset 0, and otherwise at each of its
            // periods. SortedDictionary.Add throws ArgumentException when two cut groups claim the
            // same offset.
            if (CutStatements != null)
            {
                foreach (CutGroup cutGroup in CutStatements)
                {
                    if (CutSchedule == null)
                    {
                        CutSchedule = new SortedDictionary<int, CutGroup>();
                    }
                    if (cutGroup.Periods == null)
                    {
                        CutSchedule.Add(0, cutGroup);
                    }
                    else
                    {
                        foreach (int period in cutGroup.Periods)
                        {
                            CutSchedule.Add(period, cutGroup);
                        }
                    }
                }
            }
            // Built the same way as the cut schedule. A duplicate offset across amend groups also
            // throws from Add.
            if (AmendStatements != null)
            {
                foreach (AmendStatementGroup amendGroup in AmendStatements)
                {
                    if (AmendSchedule == null)
                    {
                        AmendSchedule = new SortedDictionary<int, AmendStatementGroup>();
                    }
                    if (amendGroup.Periods == null)
                    {
                        AmendSchedule.Add(0, amendGroup);
                    }
                    else
                    {
                        foreach (int period in amendGroup.Periods)
                        {
                            AmendSchedule.Add(period, amendGroup);
                        }
                    }
                }
            }
            // Built the same way as the cut schedule. A duplicate offset across recruit groups
            // throws from Add.
            if(RecruitStatements != null)
            {
                foreach(RecruitGroup recruitGroup in RecruitStatements)
                {
                    if (RecruitSchedule == null)
                    {
                        RecruitSchedule = new SortedDictionary<int, RecruitGroup>();
                    }
                    if (recruitGroup.Periods == null)
                    {
                        RecruitSchedule.Add(0, recruitGroup);
                    }
                    else
                    {
                        foreach (int period in recruitGroup.Periods)
                        {
                            RecruitSchedule.Add(period, recruitGroup);
                        }
                    }
                }
            }
            // Must run after all four schedules exist, because it reads their largest keys.
            ActivityDuration = GetActivityDuration();
        }

        /// <summary>
        /// Resets the action. All statements are rest, including locks.
        /// </summary>
        public void Reset()
        {
            // Clears activation so that LockReleasePeriod returns -1 and no lock carries into the
            // next run. LockDuration and LockedActions parsed from the script are kept.
            IsActive = false;
            PeriodActivated = -1;
            // Cut and amend groups are reset. Recruit groups are not touched here.
            if (CutStatements != null)
            {
                foreach (var statement in CutStatements)
                {
                    statement.Reset();
                }
            }
            // For amend groups this sets Calls back to 0, so blend ratios restart from the first
            // entry.
            if(AmendStatements != null)
            {
                foreach(var statement in AmendStatements)
                {
                    statement.Reset();
                }
            }
        }

        /// <summary>
        /// Determines whether this action is locked by another action.
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public bool IsLocked(int period)
        {
            // The loop includes this action itself. So an action blocks its own reactivation while
            // active or inside its own lock window, as well as being blocked by any sibling that
            // names it.
            foreach(Activity activity in Manager.Actions)
            {
                if (activity.IsLocked(this, period))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether, or bot, the action is locked out from being applied this period.
        /// </summary>
        /// <param name="action">The action to check if this action is locking out.</param>
        /// <returns>true, if the action is locked out (i.e., it cant happen); otherwise, false (it can occur this period).</returns>
        public bool IsLocked(Activity action, int period)
        {
            if (action == this)
            {
                // Self case: any LockDuration still blocks until PeriodActivated + LockDuration.
                // Example: LockDuration 10 and activated at 2 means no reactivation before cycle
                // 12, even if the action deactivated at 6.
                return IsActive || LockReleasePeriod > period;
            }
            // Another action is blocked only if LOCK named it, and only while this action is
            // active or before its release period.
            return (LockedActions != null && LockedActions.Contains(action.Name) && (IsActive || LockReleasePeriod > period));
        }

        /// <summary>
        /// Tests whether the action is operationally allowed for the provided stand.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public bool IsOperable(IStand s)
        {
            // With no Operable block every stand qualifies.
            if(Operability == null)
            {
                return true;
            }
            return Operability.IsOperable(s);
        }
        /// <summary>
        /// If a hegith amendment exists for the action, returns true. Otherwise, false.
        /// </summary>
        /// <param name="stand"></param>
        /// <returns></returns>
        public bool TryAmendHeightPredictions(IStand stand)
        {
            // The manager calls this only at cycle 0 before regeneration is established. It
            // activates the action only when some amend group has a height rule, so that the
            // height delegate can be set before growth is predicted.
            if (AmendSchedule == null)
            {
                return false;
            }
            if (IsActive)
            {
                TryDeactivate(stand.Cycle);
            }
            // The lock is checked only when inactive, so a running action is never stopped by a
            // lock.
            if (!IsActive && IsLocked(stand.Cycle))
            {
                return false;
            }
            if(!IsActive)
            {
                if (AmendStatements.Any(x => x.HasHeightAmendment))
                {
                    if (IsOperable(stand))
                    {
                        Activate(stand.Cycle);
                    }
                }
            }
            // Example: activated at 0 with an amend group at offset 0, so the lookup at 0 - 0
            // finds it and sets the height-prediction delegate.
            if (IsActive && AmendSchedule.ContainsKey(stand.Cycle - PeriodActivated))
            {
                AmendSchedule[stand.Cycle - PeriodActivated].TryAssignHeightModel_AmendHeightPrediction(stand);
                return true;
            }
            return false;
        }

        /// <summary>
        /// If a scheduled stand update (STAND) exists for the current period,
        /// the script commands for the update are pushed to the command server
        /// and true is returned. Otherwise, false is returned.
        /// </summary>
        /// <param name="stand"></param>
        /// <returns></returns>
        public bool TryStandUpdate(IStand stand)
        {
            // Same flow as TryCut. The action activates on an operable stand even when nothing is
            // scheduled at the current offset, and that activation sets the offset the other Try
            // methods use.
            if (StandUpdateSchedule == null)
            {
                return false;
            }            
            if(IsActive)
            {
                TryDeactivate(stand.Cycle);
            }
            if (!IsActive && IsLocked(stand.Cycle))
            {
                return false;
            }
            if (!IsActive)
            {
                if (IsOperable(stand))
                {
                    Activate(stand.Cycle);                    
                }
            }
            if (IsActive && StandUpdateSchedule.ContainsKey(stand.Cycle - PeriodActivated))
            {
                // Each child command under the scheduled STAND statement is applied to this stand
                // through the reflector, in script order.
                CmdReflector cmdr = new CmdReflector(stand);                
                foreach (CmdLine cmd in StandUpdateSchedule[stand.Cycle - PeriodActivated].ChildCmds)
                {
                    cmdr.Implement(cmd);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// If a scheduled Cut (CUT) exists for the current period, the script commands
        /// for the cut are pushed to the command server and true is returned. Otherewise,
        /// false is returned.
        /// </summary>
        /// <param name="stand"></param>
        /// <returns></returns>
        public bool TryCut(IStand stand)
        {
            // Returns true only when a cut group ran. The manager uses that result to mark the
            // stand harvested.
            if (CutSchedule == null)
            {
                return false;
            }
            if (IsActive)
            {
                TryDeactivate(stand.Cycle);
            }
            if (!IsActive && IsLocked(stand.Cycle))
            {
                return false;
            }
            if (!IsActive)
            {
                if (IsOperable(stand))
                {
                    Activate(stand.Cycle);
                }
            }
            // Example: activated at 3 with cuts at offsets 0 and 2, so cuts run at cycles 3 and 5.
            if (IsActive && CutSchedule.ContainsKey(stand.Cycle - PeriodActivated))
            {
                CutSchedule[stand.Cycle - PeriodActivated].Cut(stand);
                return true;
            }
            return false;
        }

        /// <summary>
        /// If a scheduled AMEND (AMEND) exists for the current period, the script commands
        /// for the cut are pushed to the command server and true is returned. Otherewise,
        /// false is returned.
        /// </summary>
        /// <param name="stand"></param>
        /// <returns></returns>
        public bool TryAmend(IStand stand)
        {
            if (AmendSchedule == null)
            {
                return false;
            }
            if (IsActive)
            {
                // When this call ends the action, the stand's height amendment delegate is
                // cleared, so later predictions are no longer adjusted.
                TryDeactivate(stand.Cycle);
                if (!IsActive)
                {
                    stand.Model.HeightModel.AmendHeightPrediction = null;
                }
            }
            if (!IsActive && IsLocked(stand.Cycle))
            {
                return false;
            }
            if (!IsActive)
            {
                if (IsOperable(stand))
                {
                    Activate(stand.Cycle);
                }
            }
            if (IsActive && AmendSchedule.ContainsKey(stand.Cycle - PeriodActivated))
            {
                // At cycles 0 and 1 the height delegate is not reassigned here. Both calls update
                // the group's cycle count, but the group skips a cycle it has already seen, so a
                // cycle after 0 is counted once.
                if (stand.Cycle > 1)
                {
                    AmendSchedule[stand.Cycle - PeriodActivated].TryAssignHeightModel_AmendHeightPrediction(stand);
                }
                AmendSchedule[stand.Cycle - PeriodActivated].Amend(stand);
                return true;
            }
            // Reached whenever no amend group is scheduled for this stand and offset, including
            // when locked out is not the case. It clears the height amendment delegate on the
            // stand's model.
            stand.Model.HeightModel.AmendHeightPrediction = null;
            return false;
        }

        /// <summary>
        /// If a scheduled RECRUIT (RECRUIT) exists for the current period, the script commands
        /// for the cut are pushed to the command server and true is returned. Otherewise,
        /// false is returned.
        /// </summary>
        /// <param name="stand"></param>
        /// <returns></returns>
        public bool TryRecruit(IStand stand)
        {
            if (RecruitSchedule == null)
            {
                return false;
            }
            if (IsActive)
            {
                TryDeactivate(stand.Cycle);
            }
            if (!IsActive && IsLocked(stand.Cycle))
            {
                return false;
            }
            if (!IsActive)
            {
                if (IsOperable(stand))
                {
                    Activate(stand.Cycle);
                }
            }
            if (IsActive && RecruitSchedule.ContainsKey(stand.Cycle - PeriodActivated))
            {
                RecruitSchedule[stand.Cycle - PeriodActivated].Recruit(stand);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Performs action activation operations.
        /// </summary>
        /// <param name="currentPeriod"></param>
        private void Activate(int currentPeriod)
        {
            // A repeat call while active changes nothing, so PeriodActivated keeps the first
            // activation cycle.
            if (!IsActive)
            {
                IsActive = true;
                PeriodActivated = currentPeriod;
                Dispatch.Message("Action '{0}' activated in cycle '{1}'.", Name, currentPeriod);
            }
        }

        /// <summary>
        /// Performs action deactivation operations if the action is in the deactivation period.
        /// </summary>
        /// <param name="currentPeriod"></param>
        public void TryDeactivate(int currentPeriod)
        {
            if(IsActive)
            {
                // Example: activated at 2 with ActivityDuration 4 gives deactivation at cycle 6 or
                // any later call. Offsets 0 to 3 therefore run at cycles 2 to 5.
                if(currentPeriod >= ScheduledDeactivationPeriod)
                {
                    IsActive = false;
                    // Amend groups are reset so blend-ratio counting starts over on the next
                    // activation.
                    if (AmendStatements != null)
                    {
                        foreach (var statement in AmendStatements)
                        {
                            statement.Reset();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the maximum period in any of the internal time-dependent commands.
        /// </summary>
        /// <returns></returns>
        private int GetActivityDuration()
        {
            // Example: STAND at 0 and CUT at 3 give 4. With no schedules at all the result is 1,
            // so an activation lasts one cycle.
            int length = 0;
            if(StandUpdateSchedule != null && StandUpdateSchedule.Count > 0)
            {
                length = StandUpdateSchedule.Keys.Max();
            }
            if(CutSchedule != null && CutSchedule.Count > 0)
            {
                length = Math.Max(CutSchedule.Keys.Max(), length);
            }
            if(AmendSchedule != null && AmendSchedule.Count > 0)
            {
                length = Math.Max(AmendSchedule.Keys.Max(), length);
            }
            if (RecruitSchedule != null && RecruitSchedule.Count > 0)
            {
                length = Math.Max(RecruitSchedule.Keys.Max(), length);
            }
            return length + 1;
        }
        #endregion Methods

        /// <summary>
        /// Returns the name of an action.
        /// </summary>
        /// <returns></returns>
        public override string ToString() => Name;
    }
}
