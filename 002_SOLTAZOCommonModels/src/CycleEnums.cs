namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Stage within a simulation cycle
    /// </summary>
    public enum CycleStage
    {
        Start = 0,
        AfterCut = 1,
        End = 2,

        /// <summary>
        /// Aliases share values with the base members, so Current and RegenEstablished cannot be
        /// told apart from End in a comparison or switch.
        /// </summary>
        Initial = Start,
        PostCut = AfterCut,
        Current = End,
        RegenEstablished = End
    }

    /// <summary>
    /// Status of the engine within a simulation cycle
    /// </summary>
    public enum CycleStatus
    {
        Initilized = 0,
        LoadingStand = 1,
        PreparingStand = 2,
        ReadyToSimulate = 3,
        CuttingStand = 4,
        UpdatingAfterCutEnvironment = 5,
        PredictingStandDynamics = 6,
        SelfThinning = 7,
        AmendingPredictions = 8,
        Reporting = 9,
        CommittingChanges = 10,

        /// <summary>
        /// Future and Completed both equal PreparingStand (2), so each compares equal to it and to
        /// the other.
        /// </summary>
        Future = PreparingStand,
        Completed = PreparingStand
    }
}
