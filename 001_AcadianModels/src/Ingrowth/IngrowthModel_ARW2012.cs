/*
 * Predicts one cycle of ingrowth for a stand as a list of new recruit trees. GetIngrowth first
 * checks the stand model's switch and the stand's contents, then works out a probability (fixed or
 * logistic) and an annual abundance (exponential). It adjusts that abundance for management, cut
 * density, anticipated ingrowth and crown competition. It then splits the abundance across seven
 * species groups by predicted composition ratios and copies the annual recruits over the cycle's
 * event years. Initialize runs once from the constructor and fills the private coefficient arrays
 * that the prediction methods read by position, while the commandable properties are read again on
 * every call.
 */
using SOLTAZO.AcadianModels;
using SOLTAZO.CommonModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.AcadianModels.Ingrowth
{
    /// <summary>
    /// Acadian ARW 2012 ingrowth model.
    /// </summary>
    public sealed class IngrowthModel_ARW2012 : BaseIngrowthModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IngrowthModel_ARW2012"/> class.
        /// </summary>
        /// <param name="parent"><see cref="AcadianStandModel"/> to use for context.</param>
        public IngrowthModel_ARW2012(AcadianStandModel parent)
            : base(parent)
        {
            // These defaults are set before Initialize runs. The boundary, in cm, is both the DBH
            // given to every annual recruit and a predictor in the probability, abundance and
            // composition equations, so changing it shifts all three.
            IngrowthBoundary = 1.0f; // cm
            // A negative value makes GetIngrowth predict the probability. Zero or more replaces
            // the prediction outright, and then IngrowthProbabilityMultiplier is not applied at
            // all.
            IngrowthProbabilityConstant = -1; // annual constant probability of ingrowth
            // Both multipliers default to 1, which leaves results unchanged; a negative value
            // makes GetIngrowth skip the multiplication.
            IngrowthProbabilityMultiplier = 1; // annual ingrowth probability modifier
            IngrowthAbundanceMultiplier = 1; // annual ingrowth abundance modifier
            Initialize();
        }

        #region Commandable Properties

        /// <summary>
        /// Gets or sets the ingrowth boundary.
        /// </summary>
        /// <value>Size in cm.</value>
        [Commandable("Defines the DBH boundary where ingrowth occurs and enters the tree list.\r\n                       This property also influences prediction of ingrowth probability and abundance.\r\n                       Default = 1 cm.")]
        public float IngrowthBoundary { get; set; }

        /// <summary>
        /// Gets or sets a constant probability of annual ingrowth to be used in the model.
        /// </summary>
        /// <value>If less than zero, then the model predicts the amount of ingrowth.
        /// Default = -1.</value>
        [Commandable("Gets or sets a constant probability of annual ingrowth to be used in the model.\r\n                       If set less than zero [Defualt = -1], then the model predicts the amount of ingrowth.")]
        public float IngrowthProbabilityConstant { get; set; }

        /// <summary>
        /// Gets or sets an ingrowth probability multiplier of annual ingrowth to be used in the model.
        /// </summary>
        /// <value>If less than zero, then no modifier is used.
        /// If set to 1.5 or 0.5, 50% more or 50% less ingrowth will occur, respectively.
        /// If ingrowth is predicted to be zero by the model, then the multipier will have no effect.</value>
        [Commandable("Gets or sets an ingrowth probability multiplier of annual ingrowth to be used in the model \r\n                       [Default = 1, no change].\r\n                       If set less than zero, then no modifier is used. \r\n                       If set to 1.5 or 0.5, 50% more or 50% less ingrowth will occur, respectively.\r\n                       If ingrowth is predicted to be zero by the model, then the multipier will have no effect.")]
        public float IngrowthProbabilityMultiplier { get; set; }

        /// <summary>
        /// Gets or sets an ingrowth abundance multiplier of annual ingrowth to be used in the model.
        /// </summary>
        /// <value>If less than zero, then no modifier is used.
        /// If ingrowth is predicted to be zero by the model, then the modifier will have no effect.</value>
        [Commandable("Gets or sets an ingrowth abundance multiplier of annual ingrowth to be used in the model \r\n                       [Default = 1, no change].\r\n                       If set less than zero, then no modifier is used. \r\n                       If ingrowth is predicted to be zero by the model, then the modifier will have no effect.")]
        public float IngrowthAbundanceMultiplier { get; set; }

        #endregion Commandable Properties

        #region Private Propeties

        /// <summary>
        /// Seven coefficients read by index in Probability: intercept, basal area, hardwood share,
        /// density/1000, climate index, boundary and QMD.
        /// </summary>
        private double[] Params_Probability { get; set; }

        /// <summary>
        /// Six coefficients read by index in PredictAnnualAbundance; this is the same order as
        /// Probability, but without the QMD term.
        /// </summary>
        private double[] Params_Abundance { get; set; }

        /// <summary>
        /// Each composition array holds five coefficients that PredictCompostionRatio reads in this
        /// order: intercept, stand basal area, group share of basal area, climate index, boundary.
        /// </summary>
        private double[] Params_Composition_BF { get; set; }

        private double[] Params_Composition_SP { get; set; }

        private double[] Params_Composition_WP { get; set; }

        private double[] Params_Composition_OSW { get; set; }

        private double[] Params_Composition_RM { get; set; }

        private double[] Params_Composition_Birch { get; set; }

        private double[] Params_Composition_OHW { get; set; }

        #endregion Private Propeties

        #region BaseIngrowthModel Members

        /// <summary>
        /// Computes the amount of ingrowth for the stand.
        /// </summary>
        /// <param name="stand">Current stand.</param>
        /// <returns>List of trees representing ingrowth for the cycle.</returns>
        public override List<AcadianTree> GetIngrowth(AcadianStand stand)
        {
            // Early exits return null rather than an empty list, so callers must handle null.
            if (MainModel.IngrowthOn == false)
                return null;

            // An empty stand or a non-positive density stops here, before any ratio to stand
            // totals is taken.
            if (stand.Trees.Count == 0 || stand.Density <= 0)
                return null;

            // Share of stand basal area held by non-gymnosperms, with each tree weighted by its
            // stems; for example, 6 of 20 units of basal area gives 0.3. Parallel LINQ is used, so
            // the summation order is not fixed.
            double ratioHwBA = stand.Trees.AsParallel()
                .Where(t => !t.Species.IsGymnosperm)
                .Sum(t => t.BA * t.Stems) / stand.BasalArea;

            double probability = 0.0;
            // The multiplier scales only a predicted probability; for example, a predicted 0.4
            // with multiplier 1.5 becomes 0.6.
            if (IngrowthProbabilityConstant >= 0.0f)
                probability = IngrowthProbabilityConstant;
            else
            {
                probability = Probability(stand, ratioHwBA);
                if (IngrowthProbabilityMultiplier >= 0.0f)
                    probability *= IngrowthProbabilityMultiplier;
            }

            List<int> eventYears = null;
            // In random mode GetStochasticEventYears receives the probability and returns a count
            // plus the event years. A count of zero ends the call, and the list is kept for
            // ExpandToPeriodicIngrowth. In deterministic mode eventYears stays null.
            if (MainModel.IsRandom && stand.GetStochasticEventYears(probability, out eventYears) == 0)
                return null;

            // Calculate the Annual Ingrowth Rate
            double annualAbundance = PredictAnnualAbundance(stand, ratioHwBA);
            // Math.Exp is positive unless it underflows, so this guard catches an abundance that
            // underflowed to zero.
            if (annualAbundance == 0)
                return null;

            // Precommercially thinned and planted stands are reduced only when QMD is in [3, 15)
            // and density is at most 4000.
            if (stand.Management == AcadianManagement.PCT
                || stand.Management == AcadianManagement.Plant)
            {
                if (stand.QMD >= 3 && stand.QMD < 15 && stand.Density <= 4000)
                {
                    // The bands are checked from the top down: density 2000 or more keeps 10%,
                    // 1750–1999 keeps 30%, 1350–1749 keeps 50%, and anything lower is unchanged.
                    // For example, density 1800 turns an abundance of 200 into 60.
                    if (stand.Density >= 2000)
                        annualAbundance *= 0.1;
                    else if (stand.Density >= 1750)
                        annualAbundance *= 0.3;
                    else if (stand.Density >= 1350)
                        annualAbundance *= 0.5;
                }
            }

            // Apply periodic clearcut ingrowth after cycle length 1.
            if (stand.Management == AcadianManagement.Clearcut
                && stand.QMD < 3 && stand.Density <= 10000)
            {
                // Young clearcuts get four times the abundance and a probability of 1. Random mode
                // has already drawn its event years above, so the forced probability only matters
                // in the deterministic multiplication below, where it leaves the abundance
                // unchanged.
                annualAbundance *= 4;
                probability = 1;
            }

            // Deterministic runs turn abundance into an expected value, for example 100 × 0.25 =
            // 25. Random runs instead express the probability through the drawn event years.
            if (!MainModel.IsRandom)
                annualAbundance *= probability;

            // Modify Annual Ingrowth by Cut Density Ratio.
            annualAbundance = ModifyAnnualAbundance(annualAbundance, stand);

            // This is applied after the cut and competition adjustments, so a multiplier of 2
            // doubles the already reduced value.
            if (IngrowthAbundanceMultiplier >= 0.0f)
                annualAbundance *= IngrowthAbundanceMultiplier;

            // ModifyAnnualAbundance returns 0 in several cases (no cut ratio, anticipated ingrowth
            // covers the whole rate, or high competition), and each of them ends the call here.
            if (annualAbundance == 0)
                return null;

            // Get Species Proportions as Ratio of Basal Area.
            double bF;
            double spruce;
            double wP;
            double OSW;
            double rM;
            double birch;
            double OHW;
            // These are basal-area totals per group at first. PredictCompositionRatios then
            // overwrites them in place with composition shares that sum to 1.
            GetSpeciesBA(stand, out bF, out spruce, out wP, out OSW, out rM, out birch, out OHW);

            // Fit Conditional Composition Ratio for each Species Group
            PredictCompositionRatios(stand, ref bF, ref spruce, ref wP, ref OSW, ref rM, ref birch, ref OHW);

            // Generate Annual Ingrowth List
            List<AcadianTree> ingrowth = GenerateAnnualIngrowth(stand, IngrowthBoundary, annualAbundance, bF, spruce, wP, OSW, rM, birch, OHW);

            // Calculate Periodic Ingrowth
            ingrowth = ExpandToPeriodicIngrowth(ingrowth, eventYears);

            // A non-null but empty list can still come back when no group's stems pass the
            // threshold in GenerateAnnualIngrowth.
            return ingrowth;
        }

        #endregion BaseIngrowthModel Members

        #region Private Methods

        /// <summary>
        /// Density above 10000 gives 0. Density below 400 or crown competition below 0.4 gives 1,
        /// and the density check comes first. Only stands between those limits use the logistic
        /// equation.
        /// </summary>
        internal double Probability(AcadianStand stand, double ratioHwBA)
        {
            if (stand.Calc(StandMeasure.Density) > 10000)
                return 0;
            if (stand.Calc(StandMeasure.Density) < 400 || stand.Calc(StandMeasure.CrownCompetitionFactor) < 0.4)
                return 1;

            // Density is divided by 1000 before it enters the equation; for example, 2500
            // contributes 2.5 times its coefficient.
            double logisticEstimate = Params_Probability[0]
                + Params_Probability[1] * stand.BasalArea
                + Params_Probability[2] * ratioHwBA
                + Params_Probability[3] * stand.Density / 1000.0
                + Params_Probability[4] * stand.ClimateIndex
                + Params_Probability[5] * IngrowthBoundary
                + Params_Probability[6] * stand.QMD;

            // The logistic transform maps any real estimate into (0, 1); an estimate of 0 gives
            // 0.5 and an estimate of 2 gives about 0.88.
            double probability = 1 / (1 + Math.Exp(-logisticEstimate));

            return probability;
        }

        /// <summary>
        /// Abundance is exp of a linear predictor, so it is positive unless it underflows; for
        /// example, a predictor of 2 gives about 7.39. Unlike Probability, this equation has no QMD
        /// term.
        /// </summary>
        internal double PredictAnnualAbundance(AcadianStand stand, double ratioHwBA)
        {
            double[] p = Params_Abundance;

            double abundance = Math.Exp(p[0]
                + p[1] * stand.BasalArea
                + p[2] * ratioHwBA
                + p[3] * (stand.Density / 1000.0)
                + p[4] * stand.ClimateIndex
                + p[5] * IngrowthBoundary);

            return abundance;
        }

        private double ModifyAnnualAbundance(double annualAbundance, AcadianStand stand)
        {
            // Scales the abundance by the share of density left after cutting. A zero density
            // gives a ratio of 0, and any non-positive ratio ends with 0. For example, 1200 left
            // of 1500 gives 0.8, which turns 50 into 40.
            double ratio = stand.Density == 0 ? 0 : stand.Density_AfterCut / stand.Density;
            if (ratio <= 0)
                return 0;
            annualAbundance *= ratio;

            double anticipatedIngrowthRate = 0;
            // Trees already expected to reach the boundary count against the rate; each one adds
            // its cycle-end stems divided by the cycle length, for example 30 stems over a 5-year
            // cycle adds 6 per year.
            foreach (ITree t in stand.GetAnticipatedIngrowth(IngrowthBoundary))
                anticipatedIngrowthRate += t.StemsAtCycleEnd() / stand.Cycle.Years;
            annualAbundance -= anticipatedIngrowthRate;

            // The negated comparison also returns 0 when the result is NaN, not only when it is
            // zero or negative.
            if (!(annualAbundance > 0))
                return 0;

            // Crown competition of 0.8 or more gives no ingrowth. Above 0.6 the abundance is
            // scaled by log10((0.81 − c)·100/2); for example, c = 0.7 gives log10(5.5) ≈ 0.74 and
            // c = 0.61 gives log10(10) = 1. A value of exactly 0.6 is left unscaled.
            double competition = stand.Calc(StandMeasure.CrownCompetitionFactor);
            if (competition >= 0.8)
            {
                return 0;
            }
            else if (competition > 0.6)
            {
                return Math.Log10(((0.81 - competition) * 100) / 2.0) * annualAbundance;
            }

            return annualAbundance;
        }

        /// <summary>
        /// Puts each tree's basal area × stems into one of seven groups. Balsam fir and white pine
        /// are tested before the Picea genus, and red maple before Betula, so each tree lands in
        /// exactly one group. Despite the indentation, the outer else belongs to the gymnosperm
        /// test because every inner if already has its own else.
        /// </summary>
        private static void GetSpeciesBA(AcadianStand stand, out double bF, out double spruce, out double wP, out double OS, out double rM, out double birch, out double OH)
        {
            // Get Species Proportions as Ratio of Basal Area.
            bF = 0;
            spruce = 0;
            wP = 0;
            OS = 0;
            rM = 0;
            birch = 0;
            OH = 0;

            foreach (AcadianTree t in stand.Trees)
            {
                if (t.Species.IsGymnosperm)
                    if (t.Species == AcadianSpecies.BalsamFir)
                        bF += t.BA * t.Stems;
                    else if (t.Species == AcadianSpecies.WhitePine)
                        wP += t.BA * t.Stems;
                    else if (t.Species.Genus == Genera.Picea)
                        spruce += t.BA * t.Stems;
                    else
                        OS += t.BA * t.Stems;
                else
                    if (t.Species == AcadianSpecies.RedMaple)
                    rM += t.BA * t.Stems;
                else if (t.Species.Genus == Genera.Betula)
                    birch += t.BA * t.Stems;
                else
                    OH += t.BA * t.Stems;
            }
        }

        /// <summary>
        /// Turns the totals into shares of stand basal area, runs each share through its group's
        /// logistic model, then rescales the seven results so they sum to 1. When the total is zero
        /// the seven values are all zero and are left as they are.
        /// </summary>
        private void PredictCompositionRatios(
            AcadianStand stand,
            ref double bF,
            ref double spruce,
            ref double wP,
            ref double OSW,
            ref double rM,
            ref double birch,
            ref double OHW)
        {
            // Ratio Speceis BA.
            double domCompDenominator = bF + spruce + wP + OSW + rM + birch + OHW;
            if (domCompDenominator == 0)
                return;
            bF = PredictCompostionRatio(stand, IngrowthBoundary, bF / domCompDenominator, Params_Composition_BF);
            spruce = PredictCompostionRatio(stand, IngrowthBoundary, spruce / domCompDenominator, Params_Composition_SP);
            wP = PredictCompostionRatio(stand, IngrowthBoundary, wP / domCompDenominator, Params_Composition_WP);
            OSW = PredictCompostionRatio(stand, IngrowthBoundary, OSW / domCompDenominator, Params_Composition_OSW);
            rM = PredictCompostionRatio(stand, IngrowthBoundary, rM / domCompDenominator, Params_Composition_RM);
            birch = PredictCompostionRatio(stand, IngrowthBoundary, birch / domCompDenominator, Params_Composition_Birch);
            OHW = PredictCompostionRatio(stand, IngrowthBoundary, OHW / domCompDenominator, Params_Composition_OHW);
            // For example, raw predictions of 0.6 and 0.2 with every other group at 0 rescale to
            // 0.75 and 0.25.
            double compstionSum = bF + spruce + wP + OSW + rM + birch + OHW;
            bF /= compstionSum;
            spruce /= compstionSum;
            wP /= compstionSum;
            OSW /= compstionSum;
            rM /= compstionSum;
            birch /= compstionSum;
            OHW /= compstionSum;
        }

        /// <summary>
        /// A group with no basal area returns 0, so a group absent from the stand never gets
        /// ingrowth. Any other group gets a logistic value in (0, 1) that is rescaled afterwards.
        /// </summary>
        private static double PredictCompostionRatio(
            AcadianStand stand,
            float ingrowthBoundary,
            double speciesBAR,
            double[] compParams)
        {
            if (speciesBAR == 0)
                return 0;

            double flogit = compParams[0]
                + compParams[1] * stand.BasalArea
                + compParams[2] * speciesBAR
                + compParams[3] * stand.ClimateIndex
                + compParams[4] * ingrowthBoundary;
            return 1.0 / (1 + Math.Exp(-flogit));
        }

        /// <summary>
        /// Generates the annual ingrowth given the predicted ingrowth abundance and probability.
        /// </summary>
        /// <param name="stand">Current <see cref="AcadianStand"/> instance.</param>
        /// <param name="ingrowthBoundary">Lower limit of ingrowth for the stand.</param>
        /// <param name="stems">Number of ingrowth trees.</param>
        /// <param name="bfR"><see cref="AcadianSpecies.BalsamFir"/> ratio.</param>
        /// <param name="spruceR"><see cref="Genera.Picea"/> species group ratio.</param>
        /// <param name="wpR"><see cref="AcadianSpecies.WhitePine"/> ratio.</param>
        /// <param name="OSR">Other Softwood species group ratio.</param>
        /// <param name="rmR"><see cref="AcadianSpecies.RedMaple"/> ratio.</param>
        /// <param name="birchR"><see cref="Genera.Betula"/> species group ratio.</param>
        /// <param name="OHR">Other hardwood species group ratio.</param>
        /// <returns>List of <see cref="AcadianTree"/> representing annual ingrowth.</returns>
        private static List<AcadianTree> GenerateAnnualIngrowth(
            AcadianStand stand,
            float ingrowthBoundary,
            double stems,
            double bfR,
            double spruceR,
            double wpR,
            double OSR,
            double rmR,
            double birchR,
            double OHR)
        {
            var ingrowth = new List<AcadianTree>();
            // Group stems at or below this threshold are skipped, which avoids recruit records
            // with negligible stem counts.
            var iota = 0.00001;
            if (stems <= iota)
                return ingrowth;

            // Single-species groups each add one recruit at the boundary DBH, with stems equal to
            // group share × total; for example, 0.25 × 40 gives 10. The NaN values, the 1 and the
            // origin code are passed to NewRecruit as given.
            if (bfR * stems > iota)
                ingrowth.Add(stand.NewRecruit(AcadianSpecies.BalsamFir,
                    ingrowthBoundary, double.NaN, double.NaN,
                    bfR * stems, 1, TreeOriginCodes.Ingrowth));

            if (rmR * stems > iota)
                ingrowth.Add(stand.NewRecruit(AcadianSpecies.RedMaple,
                    ingrowthBoundary, double.NaN, double.NaN,
                    rmR * stems, 1, TreeOriginCodes.Ingrowth));

            if (wpR * stems > iota)
                ingrowth.Add(stand.NewRecruit(AcadianSpecies.WhitePine,
                    ingrowthBoundary, double.NaN, double.NaN,
                    wpR * stems, 1, TreeOriginCodes.Ingrowth));

            // The per-species weights are built once and filtered again for each multi-species
            // group.
            var speciesWeights = SpeciesWeightPair.GetWeights_BA_Survival(stand, ingrowthBoundary);

            // Multi-species groups are split by basal area within the group. For example, 20 stems
            // across two Picea species with basal areas of 3 and 1 become 15 and 5.
            if (spruceR * stems > iota)
                ingrowth.AddRange(SpeciesWeightPair.PartitionSpeciesIngrowth(stand, speciesWeights.Where((SpeciesWeightPair x) => x.Species.Genus == Genera.Picea),
                    ingrowthBoundary, spruceR * stems));

            if (birchR * stems > iota)
                ingrowth.AddRange(SpeciesWeightPair.PartitionSpeciesIngrowth(stand, speciesWeights.Where((SpeciesWeightPair x) => x.Species.Genus == Genera.Betula),
                    ingrowthBoundary, birchR * stems));

            // This filter leaves out exactly the species taken by the fir, pine and Picea groups,
            // matching the buckets in GetSpeciesBA.
            if (OSR * stems > iota)
                ingrowth.AddRange(SpeciesWeightPair.PartitionSpeciesIngrowth(stand,
                    speciesWeights.Where((SpeciesWeightPair x) =>
                            x.Species.IsGymnosperm
                            && x.Species.Genus != Genera.Picea
                            && x.Species != AcadianSpecies.BalsamFir
                            && x.Species != AcadianSpecies.WhitePine)
                    ,
                    ingrowthBoundary, OSR * stems));

            // This filter likewise leaves out red maple and Betula, matching the other-hardwood
            // bucket in GetSpeciesBA.
            if (OHR * stems > iota)
                ingrowth.AddRange(SpeciesWeightPair.PartitionSpeciesIngrowth(stand,
                    speciesWeights.Where((SpeciesWeightPair x) =>
                            !x.Species.IsGymnosperm
                            && x.Species.Genus != Genera.Betula
                            && x.Species != AcadianSpecies.RedMaple)
                    ,
                    ingrowthBoundary, OHR * stems));
            return ingrowth;
        }

        /// <summary>
        /// The stand is taken from the first recruit, which is safe because an empty list returns
        /// earlier. With a null list, as in deterministic mode, every year from StartYear up to but
        /// not including EndYear is an event year. One event year or none returns the annual list
        /// unchanged.
        /// </summary>
        private List<AcadianTree> ExpandToPeriodicIngrowth(List<AcadianTree> annualIngrowth, IList<int> eventYears)
        {
            if (annualIngrowth == null || annualIngrowth.Count == 0)
                return new List<AcadianTree>();

            var stand = (AcadianStand)annualIngrowth[0].Stand;
            if (eventYears == null)
            {
                eventYears = new List<int>();
                for (int y = stand.Cycle.StartYear; y < stand.Cycle.EndYear; ++y)
                    eventYears.Add(y);
            }
            if (eventYears.Count <= 1)
                return annualIngrowth;

            // Set BAL for seedlings before expanding to event years
            var lastTree = stand.Trees.Last();
            // Each recruit gets the competition values of the last tree in the stand's list, so
            // that the diameter increment predicted below has them set.
            foreach (var tree in annualIngrowth)
            {
                tree.BAL = lastTree.BAL;
                tree.CCFL = lastTree.CCFL;
                tree.RDL = lastTree.RDL;
                tree.AC_BAL_SW = lastTree.AC_BAL_SW;
                tree.AC_BAL_HW = lastTree.AC_BAL_HW;
            }

            // The annual recruits themselves stand for the first event year, which is why the loop
            // below starts at index 1.
            var ingrowth = new List<AcadianTree>(annualIngrowth.Count * eventYears.Count);
            ingrowth.AddRange(annualIngrowth);
            foreach (AcadianTree annual in annualIngrowth)
            {
                // The increment is predicted once per recruit and applied linearly over the years
                // since the cycle start.
                var growth = MainModel.DiameterGrowth.PredictIncrement(annual);
                for (short d = 1; d < eventYears.Count; ++d)
                {
                    // For example, with a start year of 2020, an event year of 2023 and growth of
                    // 0.3, DBH rises by 0.9. The sixth argument becomes 2023 + 1 − 2020 = 4, where
                    // the annual recruits use 1.
                    var expandedTreeDBH = annual.DBH + growth * (eventYears[d] - annual.Stand.Cycle.StartYear);
                    var expandedTree = annual.Stand.NewRecruit(annual.Species,
                        expandedTreeDBH, double.NaN, double.NaN, annual.Stems, (eventYears[d] + 1) - annual.Stand.Cycle.StartYear, annual.Origin);
                    ingrowth.Add(expandedTree);
                }
            }
            return ingrowth;
        }

        #endregion Private Methods

        #region Helper Classes

        /// <summary>
        /// Pairs a species with two weights; the product of the two weights is that species' share
        /// weight within a group.
        /// </summary>
        private class SpeciesWeightPair
        {
            internal TreeSpecies Species;
            internal double Weight1;
            internal double Weight2;

            /// <summary>
            /// Groups trees by species. Weight1 is the summed basal area × stems and Weight2 is 1,
            /// so the product is just the basal area.
            /// </summary>
            internal static List<SpeciesWeightPair> GetWeights_BA_Survival(AcadianStand stand, double ingrowthBoundary)
            {
                return stand.Trees.GroupBy(t => t.Species)
                    .Select(t =>
                    new SpeciesWeightPair
                    {
                        Species = t.Key,
                        Weight1 = t.Sum(x => x.BA * x.Stems),
                        Weight2 = 1
                    }).ToList();
            }

            /// <summary>
            /// This is an iterator, so it runs only when AddRange enumerates it. An empty group or
            /// a zero total weight yields no trees for that group.
            /// </summary>
            internal static IEnumerable<AcadianTree> PartitionSpeciesIngrowth(AcadianStand stand, IEnumerable<SpeciesWeightPair> speciesWeights, float ingrowthBoundary, double stems)
            {
                double expandedStems = 0;
                var weights = speciesWeights.ToList();
                if (weights.Count > 0)
                {
                    double weightDenominator = weights.Sum(t => t.Weight1 * t.Weight2);
                    if (weightDenominator > 0)
                    {
                        foreach (var s in weights)
                        {
                            expandedStems = stems * ((s.Weight1 * s.Weight2) / weightDenominator);
                            // The negated test skips shares below the same 1e-5 threshold that
                            // GenerateAnnualIngrowth uses.
                            if (!(expandedStems < 0.00001))
                                yield return stand.NewRecruit(s.Species,
                                ingrowthBoundary, double.NaN, double.NaN,
                                expandedStems, 1, TreeOriginCodes.Ingrowth);
                        }
                    }
                }
            }
        }

        #endregion Helper Classes

        /// <summary>
        /// Sets the ARW 2012 model parameters.
        /// </summary>
        private void Initialize()
        {
            // Ingrowth probability (logistic regression).
            Params_Probability = new double[]{ -0.08217,
				 0.1113, -1.2405, -0.2319,
				 0.03673, -0.7745, -0.1301 };

            // Annual ingrowth abundance.
            Params_Abundance = new double[]{ 4.5826,  //B0
				-0.03999, // TotalBA
				-0.3081, // PropHardwood_BA
				0.08342, // Density / 1000
				0.08006, // Climate Index
				-0.1584  // Ingrowth boundary
			};

            // Composition models per species group.
            Params_Composition_BF = new double[]{
				-3.0291,
				0.0027,
				2.7779,
				0.0211,
				0.0221 };

            // The remaining composition arrays use the same five-entry layout as the fir array,
            // read by position.
            Params_Composition_SP = new double[]{
				-1.25,
				-0.0132,
				2.047,
				-0.0514,
				0.0351 };

            Params_Composition_WP = new double[]{
				-5.1074,
				-0.0117,
				3.8817,
				0.0501,
				0.0726 };

            Params_Composition_OSW = new double[]{
				-4.7182,
				0.007,
				3.2269,
				0.1,
				0.0188 };

            Params_Composition_RM = new double[]{
				-0.6566,
				0.0123,
				1.7669,
				-0.0421,
				-0.0283 };

            Params_Composition_Birch = new double[]{
				-2.5645,
				0.002,
				2.6624,
				-0.001,
				-0.0127 };

            Params_Composition_OHW = new double[]{
				-2.9832,
				-0.002,
				2.4837,
				0.0673,
				-0.0167 };
        }
    }
}
