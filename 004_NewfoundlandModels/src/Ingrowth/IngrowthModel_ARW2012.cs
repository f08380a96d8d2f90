/*
 * Predicts the annual number of new trees that reach a DBH boundary in a stand, splits that count
 * among species, and turns it into recruits for the whole growth cycle. GetIngrowth runs the
 * chain: a logistic probability of ingrowth, a log-linear annual abundance, management and
 * competition adjustments, logistic composition ratios per species group, and then expansion over
 * the cycle's event years. In random mode the probability picks the event years and abundance is
 * left unscaled; otherwise every year of the cycle is an event year and abundance is multiplied by
 * the probability. Coefficient arrays are filled once by Initialize in the constructor and read by
 * position in each equation.
 */
using SOLTAZO.CommonModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.NewfoundlandModels.Ingrowth
{
  public sealed class IngrowthModel_ARW2012 : BaseIngrowthModel
  {
    /// <summary>
    /// Besides setting the DBH given to every new recruit, this value enters the probability,
    /// abundance and composition equations as a term of its own.
    /// </summary>
    [Commandable("Defines the DBH boundary where ingrowth occurs and enters the tree list.\r\n                       This property also influences prediction of ingrowth probability and abundance.\r\n                       Default = 1 cm.")]
    public float IngrowthBoundary { get; set; }

    [Commandable("Gets or sets a constant probability of annual ingrowth to be used in the model.\r\n                       If set less than zero [Defualt = -1], then the model predicts the amount of ingrowth.")]
    public float IngrowthProbabilityConstant { get; set; }

    [Commandable("Gets or sets an ingrowth probability multiplier of annual ingrowth to be used in the model \r\n                       [Default = 1, no change].\r\n                       If set less than zero, then no modifier is used. \r\n                       If set to 1.5 or 0.5, 50% more or 50% less ingrowth will occur, respectively.\r\n                       If ingrowth is predicted to be zero by the model, then the multipier will have no effect.")]
    public float IngrowthProbabilityMultiplier { get; set; }

    [Commandable("Gets or sets an ingrowth abundance multiplier of annual ingrowth to be used in the model \r\n                       [Default = 1, no change].\r\n                       If set less than zero, then no modifier is used. \r\n                       If ingrowth is predicted to be zero by the model, then the modifier will have no effect.")]
    public float IngrowthAbundanceMultiplier { get; set; }

    public IngrowthModel_ARW2012(NewfoundlandStandModel parent) : base(parent)
    {
      IngrowthBoundary = 1.0f;
      IngrowthProbabilityConstant = -1.0f;
      IngrowthProbabilityMultiplier = 1.0f;
      IngrowthAbundanceMultiplier = 1.0f;
      // Must run before GetIngrowth, since every prediction indexes the coefficient arrays set
      // here.
      Initialize();
    }

    /// <summary>
    /// Seven coefficients, used in order as intercept, basal area, hardwood basal-area share,
    /// density per thousand, climate index, ingrowth boundary and QMD.
    /// </summary>
    private double[] Params_Probability { get; set; }

    /// <summary>
    /// Six coefficients in the same order as the probability set, without the QMD term; the sum is
    /// exponentiated.
    /// </summary>
    private double[] Params_Abundance { get; set; }

    /// <summary>
    /// Each composition array holds five coefficients: intercept, stand basal area, the group's
    /// share of basal area, climate index and ingrowth boundary.
    /// </summary>
    private double[] Params_Composition_BF { get; set; }

    private double[] Params_Composition_SP { get; set; }

    private double[] Params_Composition_WP { get; set; }

    private double[] Params_Composition_OSW { get; set; }

    private double[] Params_Composition_RM { get; set; }

    private double[] Params_Composition_Birch { get; set; }

    private double[] Params_Composition_OHW { get; set; }

    private void Initialize()
    {
      Params_Probability = new double[]
      {
        -0.08217,
        0.1113,
        -1.2405,
        -0.2319,
        0.03673,
        -0.7745,
        -0.1301
      };
      Params_Abundance = new double[]
      {
        4.5826,
        -0.03999,
        -0.3081,
        0.08342,
        0.08006,
        -0.1584
      };
      Params_Composition_BF = new double[]
      {
        -3.0291,
        0.0027,
        2.7779,
        0.0211,
        0.0221
      };
      Params_Composition_SP = new double[]
      {
        -1.25,
        -0.0132,
        2.047,
        -0.0514,
        0.0351
      };
      Params_Composition_WP = new double[]
      {
        -5.1074,
        -0.0117,
        3.8817,
        0.0501,
        0.0726
      };
      Params_Composition_OSW = new double[]
      {
        -4.7182,
        0.007,
        3.2269,
        0.1,
        0.0188
      };
      Params_Composition_RM = new double[]
      {
        -0.6566,
        0.0123,
        1.7669,
        -0.0421,
        -0.0283
      };
      Params_Composition_Birch = new double[]
      {
        -2.5645,
        0.002,
        2.6624,
        -0.001,
        -0.0127
      };
      Params_Composition_OHW = new double[]
      {
        -2.9832,
        -0.002,
        2.4837,
        0.0673,
        -0.0167
      };
    }

    public override List<NewfoundlandTree> GetIngrowth(NewfoundlandStand stand)
    {
      // A null return means no ingrowth; ExpandToPeriodicIngrowth instead returns an empty list
      // when it has nothing.
      if (!MainModel.IngrowthOn)
        return null;
      // Both later steps need living trees: the hardwood share divides by basal area and expansion
      // reads the stand's last tree.
      if (stand.Trees.Count == 0 || stand.Density <= 0.0)
        return null;
      // Hardwood share of basal area, taken from trees whose species is not a gymnosperm, each
      // tree's BA weighted by its stem count.
      double ratioHwBA = stand.Trees.AsParallel<NewfoundlandTree>().Where<NewfoundlandTree>(t => !t.Species.IsGymnosperm).Sum<NewfoundlandTree>(t => t.BA * (double) t.Stems) / stand.BasalArea;
      double probability = 0.0;
      // A non-negative constant replaces the predicted probability outright, and then the
      // probability multiplier is not applied.
      if ((double) IngrowthProbabilityConstant >= 0.0)
        probability = (double) IngrowthProbabilityConstant;
      else
      {
        probability = Probability(stand, ratioHwBA);
        if ((double) IngrowthProbabilityMultiplier >= 0.0)
          probability *= (double) IngrowthProbabilityMultiplier;
      }
      List<int> eventYears = null;
      // In random mode the probability is used only to draw event years; if none are drawn, no
      // ingrowth occurs this cycle.
      if (MainModel.IsRandom && stand.GetStochasticEventYears(probability, out eventYears) == 0)
        return null;
      double annualAbundance = PredictAnnualAbundance(stand, ratioHwBA);
      if (annualAbundance == 0.0)
        return null;
      // After precommercial thinning or planting, young stands (QMD 3 to 15 cm, up to 4000 stems)
      // get less ingrowth the denser they are: 2000 or more keeps 10%, 1750 to 2000 keeps 30%,
      // 1350 to 1750 keeps 50%, and below 1350 nothing changes.
      if (stand.Management == NewfoundlandManagement.PCT || stand.Management == NewfoundlandManagement.Plant)
      {
        if (stand.QMD >= 3.0 && stand.QMD < 15.0 && stand.Density <= 4000.0)
        {
          if (stand.Density >= 2000.0)
            annualAbundance *= 0.1;
          else if (stand.Density >= 1750.0)
            annualAbundance *= 0.3;
          else if (stand.Density >= 1350.0)
            annualAbundance *= 0.5;
        }
      }
      else if (stand.Management == NewfoundlandManagement.Clearcut && stand.QMD < 3.0 && stand.Density <= 10000.0)
      {
        // A freshly clearcut stand with QMD under 3 cm gets four times the abundance, and
        // probability is forced to 1; in random mode the event years have already been drawn, so
        // only the abundance factor matters there.
        annualAbundance *= 4.0;
        probability = 1.0;
      }
      // Deterministic runs use the expected value: with abundance 200 and probability 0.25, 50
      // stems per year.
      if (!MainModel.IsRandom)
        annualAbundance *= probability;
      annualAbundance = ModifyAnnualAbundance(annualAbundance, stand);
      if ((double) IngrowthAbundanceMultiplier >= 0.0)
        annualAbundance *= (double) IngrowthAbundanceMultiplier;
      if (annualAbundance == 0.0)
        return null;
      double BAR_bF;
      double spruce;
      double wP;
      double OS;
      double rM;
      double birch;
      double OH;
      // Group basal areas are taken from the current tree list and then replaced in place by
      // normalized composition ratios.
      GetSpeciesBA(stand, out BAR_bF, out spruce, out wP, out OS, out rM, out birch, out OH);
      PredictCompositionRatios(stand, ref BAR_bF, ref spruce, ref wP, ref OS, ref rM, ref birch, ref OH);
      List<NewfoundlandTree> ingrowth = GenerateAnnualIngrowth(stand, IngrowthBoundary, annualAbundance, BAR_bF, spruce, wP, OS, rM, birch, OH);
      // eventYears is still null in deterministic mode, which tells the expansion to use every
      // year of the cycle.
      return ExpandToPeriodicIngrowth(ingrowth, eventYears);
    }

    internal double Probability(NewfoundlandStand stand, double ratioHwBA)
    {
      // Thresholds use initial-stage measures, while the logistic equation below uses the stand's
      // current values.
      if (stand.Calc(StandMeasure.Density, CycleStage.Initial) > 10000.0)
        return 0.0;
      // Open stands below 400 stems or with initial survival under 0.4 are treated as certain to
      // receive ingrowth.
      if (stand.Calc(StandMeasure.Density, CycleStage.Initial) < 400.0 || stand.Calc(StandMeasure.Survival, CycleStage.Initial) < 0.4)
        return 1.0;
      double logisticEstimate = Params_Probability[0] + Params_Probability[1] * stand.BasalArea + Params_Probability[2] * ratioHwBA + Params_Probability[3] * stand.Density / 1000.0 + Params_Probability[4] * stand.ClimateIndex + Params_Probability[5] * IngrowthBoundary + Params_Probability[6] * stand.QMD;
      return 1.0 / (1.0 + Math.Exp(-logisticEstimate));
    }

    internal double PredictAnnualAbundance(NewfoundlandStand stand, double ratioHwBA)
    {
      double[] paramsAbundance = Params_Abundance;
      return Math.Exp(paramsAbundance[0] + paramsAbundance[1] * stand.BasalArea + paramsAbundance[2] * ratioHwBA + paramsAbundance[3] * (stand.Density / 1000.0) + paramsAbundance[4] * stand.ClimateIndex + paramsAbundance[5] * IngrowthBoundary);
    }

    private double ModifyAnnualAbundance(double annualAbundance, NewfoundlandStand stand)
    {
      // Scales abundance by the share of stems left after cutting; for example 1200 remaining of
      // 1500 gives 0.8. A zero ratio ends ingrowth.
      double ratio = stand.Density == 0.0 ? 0.0 : stand.Density_AfterCut / stand.Density;
      if (ratio <= 0.0)
        return 0.0;
      annualAbundance *= ratio;
      double anticipatedIngrowthRate = 0.0;
      // Recruits that the stand already expects are turned into a yearly rate (stems at cycle end
      // divided by cycle length) and subtracted so they are not counted twice.
      foreach (ITree anticipatedIngrowth in stand.GetAnticipatedIngrowth((double) IngrowthBoundary))
        anticipatedIngrowthRate += anticipatedIngrowth.StemsAtCycleEnd() / (double) stand.Cycle.Years;
      annualAbundance -= anticipatedIngrowthRate;
      // Written as a negated comparison so a NaN result also returns zero.
      if (!(annualAbundance > 0.0))
        return 0.0;
      double competition = stand.Calc(StandMeasure.Survival, CycleStage.Initial);
      if (competition >= 0.8)
        return 0.0;
      // Between survival 0.6 and 0.8 abundance tapers with log10((0.81 − s)·50): s = 0.61 gives a
      // factor of 1, s = 0.7 about 0.74, and s = 0.79 gives 0.
      return competition > 0.6 ? Math.Log10((0.81 - competition) * 100.0 / 2.0) * annualAbundance : annualAbundance;
    }

    private static void GetSpeciesBA(
      NewfoundlandStand stand,
      out double bF,
      out double spruce,
      out double wP,
      out double OS,
      out double rM,
      out double birch,
      out double OH)
    {
      bF = 0.0;
      spruce = 0.0;
      wP = 0.0;
      OS = 0.0;
      rM = 0.0;
      birch = 0.0;
      OH = 0.0;
      // Balsam fir and white pine are checked before the spruce genus, and red maple before birch,
      // so each tree falls into exactly one of the seven groups.
      foreach (NewfoundlandTree tree in stand.Trees)
      {
        if (tree.Species.IsGymnosperm)
        {
          if (tree.Species == NewfoundlandSpecies.BalsamFir)
            bF += tree.BA * (double) tree.Stems;
          else if (tree.Species == NewfoundlandSpecies.WhitePine)
            wP += tree.BA * (double) tree.Stems;
          else if (tree.Species.Genus == Genera.Picea)
            spruce += tree.BA * (double) tree.Stems;
          else
            OS += tree.BA * (double) tree.Stems;
        }
        else if (tree.Species == NewfoundlandSpecies.RedMaple)
          rM += tree.BA * (double) tree.Stems;
        else if (tree.Species.Genus == Genera.Betula)
          birch += tree.BA * (double) tree.Stems;
        else
          OH += tree.BA * (double) tree.Stems;
      }
    }

    private void PredictCompositionRatios(
      NewfoundlandStand stand,
      ref double bF,
      ref double spruce,
      ref double wP,
      ref double OSW,
      ref double rM,
      ref double birch,
      ref double OHW)
    {
      // With no basal area in any group the values stay zero, and GenerateAnnualIngrowth then adds
      // nothing.
      double domCompDenominator = bF + spruce + wP + OSW + rM + birch + OHW;
      if (domCompDenominator == 0.0)
        return;
      // Each group's basal-area share feeds its own logistic equation; the seven results are then
      // divided by their sum so the ratios add to 1.
      bF = PredictCompostionRatio(stand, IngrowthBoundary, bF / domCompDenominator, Params_Composition_BF);
      spruce = PredictCompostionRatio(stand, IngrowthBoundary, spruce / domCompDenominator, Params_Composition_SP);
      wP = PredictCompostionRatio(stand, IngrowthBoundary, wP / domCompDenominator, Params_Composition_WP);
      OSW = PredictCompostionRatio(stand, IngrowthBoundary, OSW / domCompDenominator, Params_Composition_OSW);
      rM = PredictCompostionRatio(stand, IngrowthBoundary, rM / domCompDenominator, Params_Composition_RM);
      birch = PredictCompostionRatio(stand, IngrowthBoundary, birch / domCompDenominator, Params_Composition_Birch);
      OHW = PredictCompostionRatio(stand, IngrowthBoundary, OHW / domCompDenominator, Params_Composition_OHW);
      double compstionSum = bF + spruce + wP + OSW + rM + birch + OHW;
      bF /= compstionSum;
      spruce /= compstionSum;
      wP /= compstionSum;
      OSW /= compstionSum;
      rM /= compstionSum;
      birch /= compstionSum;
      OHW /= compstionSum;
    }

    private static double PredictCompostionRatio(
      NewfoundlandStand stand,
      float ingrowthBoundary,
      double speciesBAR,
      double[] compParams)
    {
      // A group absent from the stand gets no ingrowth, since the logistic equation would
      // otherwise give it a positive share.
      if (speciesBAR == 0.0)
        return 0.0;
      double flogit = compParams[0] + compParams[1] * stand.BasalArea + compParams[2] * speciesBAR + compParams[3] * stand.ClimateIndex + compParams[4] * (double) ingrowthBoundary;
      return 1.0 / (1.0 + Math.Exp(-flogit));
    }

    private static List<NewfoundlandTree> GenerateAnnualIngrowth(
      NewfoundlandStand stand,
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
      List<NewfoundlandTree> annualIngrowth = new List<NewfoundlandTree>();
      // Shares at or below this tolerance are not turned into recruits, so tiny fractions do not
      // add near-empty records.
      double iota = 1E-05;
      if (stems <= iota)
        return annualIngrowth;
      // Balsam fir, red maple and white pine each map to a single species and receive their share
      // directly.
      if (bfR * stems > iota)
        annualIngrowth.Add(stand.NewRecruit((TreeSpecies) NewfoundlandSpecies.BalsamFir, (double) ingrowthBoundary, double.NaN, double.NaN, bfR * stems, 1));
      if (rmR * stems > iota)
        annualIngrowth.Add(stand.NewRecruit((TreeSpecies) NewfoundlandSpecies.RedMaple, (double) ingrowthBoundary, double.NaN, double.NaN, rmR * stems, 1));
      if (wpR * stems > iota)
        annualIngrowth.Add(stand.NewRecruit((TreeSpecies) NewfoundlandSpecies.WhitePine, (double) ingrowthBoundary, double.NaN, double.NaN, wpR * stems, 1));
      // Spruce, birch and the two "other" groups are split among the species of that group already
      // present in the stand, weighted by their basal area; a group with no such species yields no
      // recruits.
      List<IngrowthModel_ARW2012.SpeciesWeightPair> weights = IngrowthModel_ARW2012.SpeciesWeightPair.GetWeights_BA_Survival(stand, ingrowthBoundary);
      if (spruceR * stems > iota)
        annualIngrowth.AddRange(IngrowthModel_ARW2012.SpeciesWeightPair.PartitionSpeciesIngrowth(stand, weights.Where<IngrowthModel_ARW2012.SpeciesWeightPair>(x => x.Species.Genus == Genera.Picea), ingrowthBoundary, spruceR * stems));
      if (birchR * stems > iota)
        annualIngrowth.AddRange(IngrowthModel_ARW2012.SpeciesWeightPair.PartitionSpeciesIngrowth(stand, weights.Where<IngrowthModel_ARW2012.SpeciesWeightPair>(x => x.Species.Genus == Genera.Betula), ingrowthBoundary, birchR * stems));
      if (OSR * stems > iota)
        annualIngrowth.AddRange(IngrowthModel_ARW2012.SpeciesWeightPair.PartitionSpeciesIngrowth(stand, weights.Where<IngrowthModel_ARW2012.SpeciesWeightPair>(x => x.Species.IsGymnosperm && x.Species.Genus != Genera.Picea && x.Species != NewfoundlandSpecies.BalsamFir && x.Species != NewfoundlandSpecies.WhitePine), ingrowthBoundary, OSR * stems));
      if (OHR * stems > iota)
        annualIngrowth.AddRange(IngrowthModel_ARW2012.SpeciesWeightPair.PartitionSpeciesIngrowth(stand, weights.Where<IngrowthModel_ARW2012.SpeciesWeightPair>(x => !x.Species.IsGymnosperm && x.Species.Genus != Genera.Betula && x.Species != NewfoundlandSpecies.RedMaple), ingrowthBoundary, OHR * stems));
      return annualIngrowth;
    }

    private List<NewfoundlandTree> ExpandToPeriodicIngrowth(
      List<NewfoundlandTree> annualIngrowth,
      IList<int> eventYears)
    {
      if (annualIngrowth == null || annualIngrowth.Count == 0)
        return new List<NewfoundlandTree>();
      // Every recruit belongs to the same stand, so the first one supplies it.
      NewfoundlandStand stand = annualIngrowth[0].Stand;
      if (eventYears == null)
      {
        eventYears = new List<int>();
        for (int startYear = stand.Cycle.StartYear; startYear < stand.Cycle.EndYear; ++startYear)
          eventYears.Add(startYear);
      }
      // A single event year needs no expansion; the annual recruits already stand for it.
      if (eventYears.Count <= 1)
        return annualIngrowth;
      NewfoundlandTree lastTree = stand.Trees.Last<NewfoundlandTree>();
      foreach (NewfoundlandTree tree in annualIngrowth)
      {
        // New recruits take BAL and CCFL from the stand's last listed tree, which the diameter
        // growth prediction below may read.
        tree.BAL = lastTree.BAL;
        tree.CCFL = lastTree.CCFL;
      }
      // The annual recruits cover the first event year; each later event year adds one copy of
      // every recruit.
      List<NewfoundlandTree> ingrowth = new List<NewfoundlandTree>(annualIngrowth.Count * eventYears.Count);
      ingrowth.AddRange(annualIngrowth);
      foreach (NewfoundlandTree recruit in annualIngrowth)
      {
        // Growth is predicted once per recruit and applied linearly by year offset.
        double growth = MainModel.DiameterGrowth.PredictIncrement(recruit);
        for (short index = 1; (int) index < eventYears.Count; ++index)
        {
          int yearOffset = eventYears[(int) index] - recruit.Stand.Cycle.StartYear;
          // For an event three years after the cycle start with boundary 1 cm and growth 0.2 cm,
          // the copy gets DBH 1.6 cm, the same stems, and 4 as its integer argument.
          NewfoundlandTree expandedTree = recruit.Stand.NewRecruit(recruit.Species, (double) recruit.DBH + growth * (double) yearOffset, double.NaN, double.NaN, recruit.Stems, (int) ((short) (yearOffset + 1)), recruit.Origin);
          ingrowth.Add(expandedTree);
        }
      }
      return ingrowth;
    }

    /// <summary>
    /// Pairs a species with two weights whose product sets its share of a group's ingrowth.
    /// </summary>
    private class SpeciesWeightPair
    {
      internal TreeSpecies Species;
      internal double Weight1;
      internal double Weight2;

      internal static List<SpeciesWeightPair> GetWeights_BA_Survival(
        NewfoundlandStand stand,
        double ingrowthBoundary)
      {
        // Weight1 is the species' total basal area (BA times stems) across the stand; Weight2 is
        // set to 1 here.
        return stand.Trees.GroupBy<NewfoundlandTree, TreeSpecies>(t => t.Species).Select<IGrouping<TreeSpecies, NewfoundlandTree>, SpeciesWeightPair>(t => new SpeciesWeightPair()
        {
          Species = t.Key,
          Weight1 = t.Sum<NewfoundlandTree>(x => x.BA * (double) x.Stems),
          Weight2 = 1.0
        }).ToList<SpeciesWeightPair>();
      }

      /// <summary>
      /// Iterator: recruits are created only when the caller enumerates the result, as AddRange
      /// does.
      /// </summary>
      internal static IEnumerable<NewfoundlandTree> PartitionSpeciesIngrowth(
        NewfoundlandStand stand,
        IEnumerable<SpeciesWeightPair> speciesWeights,
        float ingrowthBoundary,
        double stems)
      {
        double annualStemsPerSpecies = 0.0;
        List<SpeciesWeightPair> speciesWeightPairList = speciesWeights.ToList<SpeciesWeightPair>();
        if (speciesWeightPairList.Count > 0)
        {
          double weightDenominator = speciesWeightPairList.Sum<SpeciesWeightPair>(t => t.Weight1 * t.Weight2);
          if (weightDenominator > 0.0)
          {
            foreach (SpeciesWeightPair speciesWeightPair in speciesWeightPairList)
            {
              // For example, 10 group stems over two species with basal areas 3 and 1 give 7.5 and
              // 2.5 stems; shares under 1E-05 are dropped.
              annualStemsPerSpecies = stems * (speciesWeightPair.Weight1 * speciesWeightPair.Weight2 / weightDenominator);
              if (!(annualStemsPerSpecies < 1E-05))
                yield return stand.NewRecruit(speciesWeightPair.Species, (double) ingrowthBoundary, double.NaN, double.NaN, annualStemsPerSpecies, 1);
            }
          }
        }
      }
    }
  }
}
