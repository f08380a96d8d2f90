/*
 * Turns either a yearly L2 population series or a yearly stand-level aerial defoliation series
 * into per-host yearly defoliation for four host groups. Each host series is then smoothed into
 * cumulative defoliation over a six-year weighting window, and the results are applied to trees
 * each simulation cycle. The setters store one input series and clear everything derived from it.
 * Disturb derives the host arrays once, at cycle zero, from that stand's species makeup. Later
 * cycles read the cumulative arrays by years since the survey, average them over the cycle, shrink
 * diameter and height increments and raise tree mortality rates.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using SOLTAZO.CommonModels;

namespace SOLTAZO.AcadianModels.Disturbance
{
  /// <summary>
  /// Host arrays are indexed 0 to 3 in the order GetHostComposition fills them:
  /// PlantCodes.BalsamFir, WhiteSpruce together with WhiteBirch, RedSpruce, then BlackSpruce.
  /// </summary>
  public sealed class SbwDisturbance
  {
    /// <summary>
    /// True after SetPopulation (and so after construction), false after SetDefoliation; it decides
    /// which host routine Disturb runs at cycle zero.
    /// </summary>
    public bool IsPopulationDriven { get; private set; }
    public ReadOnlyCollection<double> Population { get; private set; }

    #region outbreak patterns

    /// <summary>
    /// Sixteen yearly L2 values used by the Moderate pattern; index 0 is the first outbreak year
    /// before OutbreakOffset shifts it.
    /// </summary>
    static readonly double[] moderateL2Pattern = new double[]
                                                  {
                                                    20.00, 20.51, 21.05, 21.62, 22.22, 80.00, 105.88, 225.00,
                                                    112.50, 103.23, 106.67, 96.55, 57.14, 14.81, 15.38, 16
                                                  }; // assuming 10 L2/m2 = 60% defoliation

    /// <summary>
    /// Eighteen yearly L2 values used by the Severe pattern; UnitTest_AnnualL2toDefolaition's
    /// expected tables depend on this exact sequence.
    /// </summary>
    static readonly double[] severeL2Pattern = new double[]
                                                {
                                                  20, 20.51, 21.05, 21.62, 22.22, 80, 105.88, 279, 322, 225,
                                                  120, 110.34, 114.29, 103.7, 61.54, 16, 16.67, 16.67
                                                };

    #endregion

    #region SBW impact on host attributes

    public ReadOnlyCollection<double> AerialDefoliation { get; private set; }

    /// <summary>
    /// Aerial input in percent (0 to 100), set only by SetDefoliation and null whenever a
    /// population series is in use.
    /// </summary>
    double[] standAnnualDefoliation;

    /// <summary>
    /// Population input copied by SetPopulation; null in aerial mode or when there is no outbreak.
    /// </summary>
    double[] forecastAnnualL2;

    /// <summary>
    /// Per-host yearly defoliation derived at cycle zero; the four arrays share one length and are
    /// nulled together by ClearHostDefoliation.
    /// </summary>
    double[] bfAnnualDefoliation;
    double[] wsAnnualDefoliation;
    double[] rsAnnualDefoliation;
    double[] bsAnnualDefoliation;

    /// <summary>
    /// Per-host cumulative defoliation indexed by years since the stand survey; Disturb treats a
    /// null fir array as no outbreak, so all four are built together.
    /// </summary>
    double[] bfAnnualCumulativeDefoliation;
    double[] wsAnnualCumulativeDefoliation;
    double[] rsAnnualCumulativeDefoliation;
    double[] bsAnnualCumulativeDefoliation;

    /// <summary>
    /// Length of every per-host row, including those returned by GetHostCumulativeDefoliation.
    /// </summary>
    const int HostCount = 4;

    /// <summary>
    /// Susceptibility by host index; the population path uses the same 0.72, 0.43 and 0.28 as
    /// linear slopes, and DeduceHostDefoliation keeps host values in these proportions.
    /// </summary>
    static readonly double[] hostSusceptibilityRatios = new double[] { 1, 0.72, 0.43, 0.28 };

    /// <summary>
    /// True when either input series is stored; it does not show whether host arrays have been
    /// derived yet.
    /// </summary>
    public bool Active => standAnnualDefoliation != null || forecastAnnualL2 != null;

    /// <summary>
    /// Applied when cumulative arrays are built at cycle zero; its range is checked there, and only
    /// when nonzero, so a bad value throws from Disturb rather than from this setter.
    /// </summary>
    [Commandable("Number of years to offset the start of the outbreak; must be between -5 and 100; default = 0, where outbreak starts in year one of the simualtion")]
    public int OutbreakOffset { get; set; }

    /// <summary>
    /// Limits enforced by GetCumulativeDefoliation: a negative offset drops leading years, a
    /// positive one prepends zero years.
    /// </summary>
    const int Min_StartYearOffset = -5;
    const int Max_StartYearOffset = 100;

    #endregion

    #region foliage protection from insecticide

    /// <summary>
    /// Read only in population mode, inside SetPopulation_HostDefoliation.
    /// </summary>
    [Commandable("Protect folaige; default = false")]
    public bool ProtectFoliage { get; set; }

    /// <summary>
    /// Fraction removed from the adjusted L2 value of each treated year; 0.5 halves it.
    /// </summary>
    [Commandable("Protection efficacy; default = 50%")]
    public float ProtectionEfficacy { get; set; }

    /// <summary>
    /// Compared with each year's raw forecast L2 value, before the hardwood and decline
    /// adjustments, to decide whether that year is eligible.
    /// </summary>
    [Commandable("Protection application threshold; default = all years when forecast L2 or fir defoliation > 40%")]
    public float ProtectionThreshold { get; set; }

    /// <summary>
    /// The skip counter is not reset between separate runs of eligible years, so only the first
    /// eligible years of the whole series are skipped.
    /// </summary>
    [Commandable("Number of years to delay protection once eligible; default = 1 (skip first eligible year); if = 0, protection will occur in first eligible year.")]
    public byte ProtectionDelay { get; set; }

    /// <summary>
    /// After each treated year the loop index jumps ahead by this amount, so those years go
    /// untreated even when eligible.
    /// </summary>
    [Commandable("Number of years to skip between treatments; default = 0 (all years); if = 1, protection will occur every second year.")]
    public byte ProtectionLock { get; set; }

    #endregion

    #region foliage protection from endophytes

    /// <summary>
    /// Scales only the white-spruce input in population mode; a value above 1 makes the product
    /// negative, which is then clamped to zero.
    /// </summary>
    [Commandable("Protect white spruce foliage with inoculation of endophytes; default efficacy = 0; must be between 0 and 1.")]
    public float EndophyteEfficacy_WS { get; set; }

    #endregion

    #region instantiation

    /// <summary>
    /// Starts in population mode with no outbreak, so Active is false until a series is set;
    /// ProtectionDelay, ProtectionLock, OutbreakOffset and EndophyteEfficacy_WS keep their zero
    /// defaults.
    /// </summary>
    public SbwDisturbance()
    {
      SetPopulation(null);
      ProtectFoliage = false;
      ProtectionEfficacy = 0.5f;
      ProtectionThreshold = 40; // DFP Number
    }

    #endregion

    #region annual L2 [population]

    /// <summary>
    /// Enters aerial mode and drops the population series and any derived host arrays, so Disturb
    /// must rederive them at cycle zero; a null, empty or non-positive-sum array means no outbreak.
    /// </summary>
    [Commandable("Set aerial stand-level (average host) annual defoliation over time; must be between 0 and 100, where 100 = 100% stand host defolaition.")]
    public void SetDefoliation(double[] levels)
    {
      IsPopulationDriven = false;
      ClearHostDefoliation();
      forecastAnnualL2 = null;

      // The sum test runs before the range test, so an array totalling zero or less is stored as
      // no outbreak without per-value validation.
      if (levels == null || levels.Length == 0 || levels.Sum() <= 0)
      {
        standAnnualDefoliation = null;
        return;
      }

      standAnnualDefoliation = new double[levels.Length];

      // Values are copied one by one, so later changes to the caller's array do not alter the
      // stored series.
      for (var i = 0; i < levels.Length; i++)
      {
        if (levels[i] < 0 || levels[i] > 100)
        {
          throw new ArgumentException("Stand annual defoliation levels must be between 0-100.");
        }

        standAnnualDefoliation[i] = levels[i];
      }
    }

    /// <summary>
    /// Counterpart of SetDefoliation for L2 values: enters population mode and drops the aerial
    /// series and derived host arrays; only negative values are rejected, with no upper bound.
    /// </summary>
    [Commandable("Sets an annual population (L2/m2) sequence for an outbreak.L2 values must be >= 0.")]
    public void SetPopulation(double[] levels)
    {
      IsPopulationDriven = true;
      ClearHostDefoliation();
      standAnnualDefoliation = null;

      if (levels == null || levels.Length == 0 || levels.Sum() <= 0)
      {
        forecastAnnualL2 = null;
        return;
      }

      forecastAnnualL2 = new double[levels.Length];

      for (var i = 0; i < levels.Length; i++)
      {
        if (levels[i] < 0) { throw new ArgumentException("Annual SBW population level must be >= 0."); }

        forecastAnnualL2[i] = levels[i];
      }
    }

    /// <summary>
    /// Feeds a stored pattern through SetPopulation, which copies it, so the static pattern arrays
    /// are never modified; None clears the outbreak.
    /// </summary>
    [Commandable("Set a predefined outbreak population pattern (annual L2/m2 over time); options include: Moderate | Severe | None.")]
    public void SetPopulationPattern(SbwOutbreakPatterns outbreakPattern)
    {
      switch (outbreakPattern)
      {
        case SbwOutbreakPatterns.None:
          SetPopulation(null);
          return;
        case SbwOutbreakPatterns.Moderate:
          SetPopulation(moderateL2Pattern);
          return;
        case SbwOutbreakPatterns.Severe:
          SetPopulation(severeL2Pattern);
          return;
        default:
          // Reached for enum values outside the three handled cases, such as an undefined integer
          // cast to the enum.
          throw new ArgumentException($"Outbreak pattern not defined for '{outbreakPattern}'");
      }
    }

    #endregion

    #region *** operations ***

    /// <summary>
    /// Nulls all eight per-host arrays; both setters and both host routines call it, so arrays from
    /// an earlier mode never survive.
    /// </summary>
    void ClearHostDefoliation()
    {
      bfAnnualDefoliation = null;
      wsAnnualDefoliation = null;
      rsAnnualDefoliation = null;
      bsAnnualDefoliation = null;

      bfAnnualCumulativeDefoliation = null;
      wsAnnualCumulativeDefoliation = null;
      rsAnnualCumulativeDefoliation = null;
      bsAnnualCumulativeDefoliation = null;
    }

    /// <summary>
    /// Population mode needs only the stand's hardwood share, while aerial mode needs its full host
    /// makeup.
    /// </summary>
    void SetStandDefoliationPatterns(IStand stand)
    {
      if (IsPopulationDriven)
      {
        SetPopulation_HostDefoliation(CalculateHardwoodRatio(stand));
      }
      else
      {
        SetAerialDefoliation_HostDefoliation(stand);
      }
    }

    /// <summary>
    /// Builds host defoliation in three passes: scale L2 by softwood share and a declining
    /// multiplier, optionally reduce protected years, then map each value to the four hosts and
    /// build the cumulative arrays. The adjusted L2 value is used directly as the fir defoliation
    /// percent.
    /// </summary>
    void SetPopulation_HostDefoliation(double standHardwoodBasalAreaRatio)
    {
      ClearHostDefoliation();

      if (forecastAnnualL2 == null) { return; }

      Dispatch.Message("Setting stand population-protection level effects on SBW host defoliation.");

      // Removes the hardwood share; with a ratio of 0.33, an L2 of 20 becomes 13.4.
      var l2PopulationLevels = forecastAnnualL2.Select(x => x * (1.0 - standHardwoodBasalAreaRatio)).ToArray();
      var percentDefoliation = 1d; // do not apply reduction to first L2/m2 value
      // Each year takes the multiplier left by the year before, then lowers it by 0.025 while it
      // exceeds 0.6 and the value exceeds 1; a value of exactly zero resets it to 1. Severe
      // pattern with no hardwood: 20 stays 20, 20.51 × 0.975 ≈ 20.00, 21.05 × 0.95 ≈ 20.00.
      for (int i = 0; i < l2PopulationLevels.Length; i++)
      {
        l2PopulationLevels[i] = l2PopulationLevels[i] * percentDefoliation;

        if (l2PopulationLevels[i] == 0) { percentDefoliation = 1.0; }
        if (percentDefoliation > .6 && l2PopulationLevels[i] > 1)
        {
          percentDefoliation -= 0.025;
        }
      }

      if (ProtectFoliage)
      {
        var activeDelay = 0;
        var activeLock = 0;

        // With threshold 40 and the Severe pattern, indices 5 to 14 are eligible; delay 0 and lock
        // 0 treat all ten, while lock 1 treats 5, 7, 9, 11 and 13.
        for (var i = 0; i < forecastAnnualL2.Length; i++)
        {
          if (forecastAnnualL2[i] > ProtectionThreshold)
          {
            if (activeDelay < ProtectionDelay) // number of years to DELAY application of protection
            {
              activeDelay++;
            }
            else
            {
              l2PopulationLevels[i] = l2PopulationLevels[i] * (1 - ProtectionEfficacy);
              activeLock++;
              i += ProtectionLock;
            }
          }
        }
      }

      // These match the L2 series length; the cumulative arrays built from them are five years
      // longer, plus OutbreakOffset.
      bfAnnualDefoliation = new double[l2PopulationLevels.Length];
      wsAnnualDefoliation = new double[l2PopulationLevels.Length];
      rsAnnualDefoliation = new double[l2PopulationLevels.Length];
      bsAnnualDefoliation = new double[l2PopulationLevels.Length];

      for (var i = 0; i < l2PopulationLevels.Length; i++)
      {
        var d = l2PopulationLevels[i];
        // Endophyte efficacy lowers only the white-spruce input; the other hosts use the unreduced
        // value.
        var dWS = EndophyteEfficacy_WS > 0 ? d * (1 - EndophyteEfficacy_WS) : d;
        if (dWS < 0) { dWS = 0; }

        // Fir takes the value capped at 100. Below 69.9 the others scale by their susceptibility
        // ratio; from 69.9 up, logistic curves with ceilings of 100, 90 and 80 take over. At 70
        // they give white spruce ≈ 54.98, red ≈ 33.45 and black ≈ 20.74, against 50.26, 30.01 and
        // 19.54 at 69.8.
        bfAnnualDefoliation[i] = Math.Min(100, d);
        wsAnnualDefoliation[i] = dWS < 69.9 ? (dWS * 0.72) : 100.0 / (1.0 + Math.Exp(-0.04 * (dWS - 65)));
        rsAnnualDefoliation[i] = d < 69.9 ? (d * 0.43) : 90.0 / (1.0 + Math.Exp(-0.035 * (d - 85)));
        bsAnnualDefoliation[i] = d < 69.9 ? (d * 0.28) : 80.0 / (1.0 + Math.Exp(-0.035 * (d - 100)));
      }

      // All hosts use the same offset, so the four cumulative arrays stay equal in length and
      // year-aligned.
      bfAnnualCumulativeDefoliation = GetCumulativeDefoliation(bfAnnualDefoliation, OutbreakOffset);
      wsAnnualCumulativeDefoliation = GetCumulativeDefoliation(wsAnnualDefoliation, OutbreakOffset);
      rsAnnualCumulativeDefoliation = GetCumulativeDefoliation(rsAnnualDefoliation, OutbreakOffset);
      bsAnnualCumulativeDefoliation = GetCumulativeDefoliation(bsAnnualDefoliation, OutbreakOffset);
    }

    /// <summary>
    /// Splits each year's stand percent among hosts through DeduceHostDefoliation, weighted by host
    /// basal-area shares. A stand with no host trees leaves the host arrays at zero and the
    /// cumulative arrays null, so Disturb applies nothing.
    /// </summary>
    void SetAerialDefoliation_HostDefoliation(IStand stand)
    {
      ClearHostDefoliation();

      if (standAnnualDefoliation == null) { return; }

      Dispatch.Message("Partitioning stand aerial defoliation-protection level to SBW host-specific defoliation.");

      bfAnnualDefoliation = new double[standAnnualDefoliation.Length];
      wsAnnualDefoliation = new double[standAnnualDefoliation.Length];
      rsAnnualDefoliation = new double[standAnnualDefoliation.Length];
      bsAnnualDefoliation = new double[standAnnualDefoliation.Length];

      var hostComposition = GetHostComposition(stand);
      if (hostComposition.Sum() == 0) { return; }

      for (var i = 0; i < standAnnualDefoliation.Length; i++)
      {
        var hostDefoliation = DeduceHostDefoliation(standAnnualDefoliation[i], hostComposition);

        bfAnnualDefoliation[i] = hostDefoliation[0];
        wsAnnualDefoliation[i] = hostDefoliation[1];
        rsAnnualDefoliation[i] = hostDefoliation[2];
        bsAnnualDefoliation[i] = hostDefoliation[3];
      }

      bfAnnualCumulativeDefoliation = GetCumulativeDefoliation(bfAnnualDefoliation, OutbreakOffset);
      wsAnnualCumulativeDefoliation = GetCumulativeDefoliation(wsAnnualDefoliation, OutbreakOffset);
      rsAnnualCumulativeDefoliation = GetCumulativeDefoliation(rsAnnualDefoliation, OutbreakOffset);
      bsAnnualCumulativeDefoliation = GetCumulativeDefoliation(bsAnnualDefoliation, OutbreakOffset);
    }

    /// <summary>
    /// Sums BA × Stems over non-gymnosperm trees and divides by stand basal area; returns 0 when
    /// the stand has no basal area.
    /// </summary>
    double CalculateHardwoodRatio(IStand stand)
    {
      double hardwoodBasalArea = 0;

      foreach (var tree in stand.GetTrees().Where(t => !t.Species.IsGymnosperm))
      {
        hardwoodBasalArea += tree.BA * tree.Stems;
      }

      return stand.BasalArea > 0 ? hardwoodBasalArea / stand.BasalArea : 0;
    }

    /// <summary>
    /// Each host's share of summed BA × Stems across the four groups, so the shares total 1, or all
    /// four are zero when no host is present; other species are ignored.
    /// </summary>
    static double[] GetHostComposition(IStand stand)
    {
      var host = new double[HostCount];

      foreach (var tree in stand.GetTrees())
      {
        switch (tree.Species.Code)
        {
          case PlantCodes.BalsamFir:
            host[0] += tree.BA * tree.Stems;
            break;
          case PlantCodes.WhiteSpruce:
          case PlantCodes.WhiteBirch:
            host[1] += tree.BA * tree.Stems;
            break;
          case PlantCodes.RedSpruce:
            host[2] += tree.BA * tree.Stems;
            break;
          case PlantCodes.BlackSpruce:
            host[3] += tree.BA * tree.Stems;
            break;
        }
      }
      var sumHost = host.Sum();
      if (sumHost == 0) { return host; }

      for (var i = 0; i < host.Length; i++)
      {
        host[i] = host[i] / sumHost;
      }
      return host;
    }

    /// <summary>
    /// Finds host values proportional to hostSusceptibilityRatios, each capped at 100, whose
    /// composition-weighted mean matches the aerial value within 0.01. Scale x = 1 already matches
    /// exactly when no cap applies; caps lower the mean, and bisection between 1 and 2 then raises
    /// x.
    /// </summary>
    static double[] DeduceHostDefoliation(double aerialDefoliation, double[] hostComposition)
    {
      var defoliation = new double[hostComposition.Length];

      // test for composition with no pj
      var divisor = 0d;
      for (var i = 0; i < hostComposition.Length; i++)
      {
        divisor += hostComposition[i] * hostSusceptibilityRatios[i];
      }
      // The divisor is zero only when every share is zero; each host then receives the aerial
      // value unchanged.
      if (divisor == 0)
      {
        for (var i = 0; i < hostComposition.Length; i++)
        {
          defoliation[i] = aerialDefoliation;
        }
        return defoliation;
      }

      //initial X: start from the basic calculation
      var x = 1f;

      //intialize inferior boundary of X
      var a = 0f;
      //intialize superior boundary of X
      var b = 2f;

      // Example: pure white spruce [0,1,0,0] with aerial 50 gives divisor 0.72, and x = 1 yields
      // fir 69.4, white spruce 50, red 29.9 and black 19.4. The weighted mean is 50, so the first
      // pass returns, and hosts with zero share still receive values.
      var counter = 0;
      double[] defoliationLevels;
      do {
        defoliationLevels = new double[hostComposition.Length];
        for (var i = 0; i < defoliationLevels.Length; i++) // Increment in X at the basic level, then the calculation is performed a second time where the initial defoliation levels by host are all multiplied by X
        {
          defoliationLevels[i] = aerialDefoliation / divisor * x * hostSusceptibilityRatios[i];
          defoliation[i] = defoliationLevels[i] > 100 ? 100 : defoliationLevels[i];
        }

        var e = 0d;
        for (var i = 0; i < defoliation.Length; i++) // deduce aerial defoliation from host defoliation; to test the fit with the input data set
        {
          e += defoliation[i] * hostComposition[i];
        }
        var errorTest = e - aerialDefoliation; // residual error between computed defolitaion and annual data 

        if (Math.Abs(errorTest) < 0.01) { return defoliation; }

        // shift X by half to determine next one
        if (errorTest < 0)
        {
          // A low mean moves the lower bound up to x and a high one moves the upper bound down;
          // the interval only shrinks.
          a = x;
          x = (a + b) / 2f;
        }
        else // errorTest > 0
        {
          b = x;
          x = (a + b) / 2f;
        }
      }
      while (++counter <= 1000);

      // Reached after 1001 passes without a match.
      throw new ApplicationException("Failed to converge on host defoliation levels that satisfy the mean stand level estimate subject to stand % host composition levels and host relative defoliation differences. This error should not occur; please contact the development team for assistance.");
    }

    #endregion

    #region *** disturb ***

    /// <summary>
    /// Must be called first for the cycle whose integer value is zero, which builds host arrays
    /// from the stand at that time. A setter call afterwards nulls them, and Disturb then does
    /// nothing.
    /// </summary>
    public void Disturb(IStand stand)
    {
      if ((int)stand.Cycle == 0) { SetStandDefoliationPatterns(stand); }

      if (bfAnnualCumulativeDefoliation == null || bfAnnualCumulativeDefoliation.Length == 0) { return; }

      // Checked only once an outbreak is known to exist, so longer cycles pass when there is none.
      if (stand.Cycle.Years > 5) { throw new ArgumentException("SBW tree impact models have NOT been calibrated for use with simulation cycles >5 years."); }

      // Indices are years since the survey: if EndYear is 10 years after SurveyYear in a 5-year
      // cycle, rows 5 to 9 are read. A cycle that starts before the survey reads from row 0 and
      // leaves the later slots null.
      var yearAfterCycle = stand.Cycle.EndYear - stand.SurveyYear;
      var yearInsideCycle = yearAfterCycle - stand.Cycle.Years;

      var periodicAnnualDefoliationCumulative = new double[stand.Cycle.Years][];
      var index = 0;
      for (var i = Math.Max(0, yearInsideCycle); i < yearAfterCycle; i++)
      {
        // Years past the end of the cumulative arrays come back null and stay null here.
        periodicAnnualDefoliationCumulative[index++] = GetHostCumulativeDefoliation(i);
      }

      // Cycle mean per host; null years add nothing but still count in the Cycle.Years divisor.
      var hostDefolationForCycle = new double[HostCount];

      for (var i = 0; i < stand.Cycle.Years; i++)
      {
        if (periodicAnnualDefoliationCumulative[i] != null)
        {
          for (var j = 0; j < HostCount; j++)
          {
            hostDefolationForCycle[j] += periodicAnnualDefoliationCumulative[i][j] / stand.Cycle.Years;
          }
        }
      }

      var defoliation_BF = hostDefolationForCycle[0];
      var defoliation_WS = hostDefolationForCycle[1];
      var defoliation_RS = hostDefolationForCycle[2];
      var defoliation_BS = hostDefolationForCycle[3];

      // With no fir defoliation in the cycle, every host is skipped.
      if (defoliation_BF == 0) { return; }

      const double lppGrowthReductionFactor = 0.94; // "In Storaunet" 0.94 = - 6% * 4.4y/yr (avg interval between LPP projects and stand survey)
      // Scales only the per-year rows used for mortality; the cycle means used for growth stay
      // unscaled. The rows are fresh arrays, so the stored cumulative values are untouched.
      for (var i = 0; i < stand.Cycle.Years; i++)
      {
        if (periodicAnnualDefoliationCumulative[i] != null)
        {
          for (var j = 0; j < HostCount; j++)
          {
            periodicAnnualDefoliationCumulative[i][j] *= lppGrowthReductionFactor;
          }
        }
      }

      // Each host tree's increments are multiplied by its host's growth modifier, and its per-year
      // mortality rates for the cycle are summed; WhiteBirch uses the white-spruce index.
      foreach (var tree in stand.GetTrees())
      {
        var dailyMortalityRate = 0.0;
        var growthModifier = 1.0;

        switch (tree.Species.Code)
        {
          case PlantCodes.BalsamFir:
            growthModifier = GetGrowthModifier(defoliation_BF);
            tree.DBHIncrement = tree.DBHIncrement * growthModifier;
            tree.HeightIncrement = tree.HeightIncrement * growthModifier;

            for (var i = 0; i < stand.Cycle.Years; i++)
            {
              if (periodicAnnualDefoliationCumulative[i] != null)
              {
                dailyMortalityRate += GetMortalityRate_DBH(SbwHosts.BF, periodicAnnualDefoliationCumulative[i][0], tree.DBH);
              }
            }
            break;
          case PlantCodes.WhiteBirch:
          case PlantCodes.WhiteSpruce:
            growthModifier = GetGrowthModifier(defoliation_WS);
            tree.DBHIncrement = tree.DBHIncrement * growthModifier;
            tree.HeightIncrement = tree.HeightIncrement * growthModifier;

            for (var i = 0; i < stand.Cycle.Years; i++)
            {
              if (periodicAnnualDefoliationCumulative[i] != null)
              {
                dailyMortalityRate += GetMortalityRate_DBH(SbwHosts.WS, periodicAnnualDefoliationCumulative[i][1], tree.DBH);
              }
            }
            break;
          case PlantCodes.RedSpruce:
            growthModifier = GetGrowthModifier(defoliation_RS);
            tree.DBHIncrement = tree.DBHIncrement * growthModifier;
            tree.HeightIncrement = tree.HeightIncrement * growthModifier;

            for (var i = 0; i < stand.Cycle.Years; i++)
            {
              if (periodicAnnualDefoliationCumulative[i] != null)
              {
                dailyMortalityRate += GetMortalityRate_DBH(SbwHosts.RS, periodicAnnualDefoliationCumulative[i][2], tree.DBH);
              }
            }
            break;
          case PlantCodes.BlackSpruce:
            growthModifier = GetGrowthModifier(defoliation_BS);
            tree.DBHIncrement = tree.DBHIncrement * growthModifier;
            tree.HeightIncrement = tree.HeightIncrement * growthModifier;

            for (var i = 0; i < stand.Cycle.Years; i++)
            {
              if (periodicAnnualDefoliationCumulative[i] != null)
              {
                dailyMortalityRate += GetMortalityRate_DBH(SbwHosts.BS, periodicAnnualDefoliationCumulative[i][3], tree.DBH);
              }
            }
            break;
        }

        // The sum is divided by Cycle.Years, null years included, and added to the tree's existing
        // rate, capped at 1.
        if (dailyMortalityRate > 0)
        {
          dailyMortalityRate = dailyMortalityRate / stand.Cycle.Years;

          if (tree.MortalityRate + dailyMortalityRate > 1)
          {
            tree.MortalityRate = 1;
          }
          else
          {
            tree.MortalityRate += dailyMortalityRate;
          }
        }
      }
    }

    /// <summary>
    /// Uses the same window and averaging as Disturb's cycle means, returned as one four-host
    /// array, or null when all four means are zero.
    /// </summary>
    double[] GetHostPeriodicCumulativeDefoliation(IStand stand)
    {
      if (stand.Cycle.Years > 5) { throw new ArgumentException("SBW tree impact models have not been calibrated for use with simulation cycles >5 years."); }

      var yearAfterCycle = stand.Cycle.EndYear - stand.SurveyYear;
      var periodicDefoliationCumulative = new double[HostCount];

      for (var i = Math.Max(0, yearAfterCycle - stand.Cycle.Years); i < yearAfterCycle; i++)
      {
        var cumulativeDefoliation = GetHostCumulativeDefoliation(i);
        if (cumulativeDefoliation != null)
        {
          for (var j = 0; j < cumulativeDefoliation.Length; j++)
          {
            periodicDefoliationCumulative[j] += cumulativeDefoliation[j] / stand.Cycle.Years;
          }
        }
      }

      return periodicDefoliationCumulative.Sum() == 0 ? null : periodicDefoliationCumulative;
    }

    /// <summary>
    /// Returns a new four-value row for one year since the survey, or null at or past the array
    /// end; the cumulative arrays must be non-null.
    /// </summary>
    double[] GetHostCumulativeDefoliation(int simulationYear)
    {
      if (simulationYear >= bfAnnualCumulativeDefoliation.Length) { return null; }

      return new[]
        {
          bfAnnualCumulativeDefoliation[simulationYear],
          wsAnnualCumulativeDefoliation[simulationYear],
          rsAnnualCumulativeDefoliation[simulationYear],
          bsAnnualCumulativeDefoliation[simulationYear]
        };
    }

    /// <summary>
    /// Output year i is the weighted sum of input years i back to i − 5, so the result is five
    /// years longer than the input and a single year spreads over six. The weights total 1, so a
    /// steady input of 20 gives 5.6, 10.8, 15.2, 17.8, 19.4, then 20.
    /// </summary>
    public static double[] GetCumulativeDefoliation(double[] annualValues, int startYearOffset)
    {
      // The impact of a year of spruce budworm defoliation on fir foliage biomass decreases over a five-yr+ timeframe (MacLean & Ostaff, 1989).
      // Outbreak start year is an option that allows users to offset outbreak timing.

      var cumulativeDefoliation = new double[annualValues.Length + FirFoliageWeights.Length - 1];
      for (var i = 0; i < cumulativeDefoliation.Length; i++)
      {
        var weightedValue = 0.0;
        for (var j = 0; j < FirFoliageWeights.Length; j++)
        {
          var previousYear = i - j;
          if (previousYear >= 0 && previousYear < annualValues.Length)
          {
            weightedValue += (annualValues[previousYear] * FirFoliageWeights[j]);
          }
        }
        cumulativeDefoliation[i] = weightedValue;
      }

      // A zero offset returns before the range checks.
      if (startYearOffset == 0) { return cumulativeDefoliation; }

      if (startYearOffset < Min_StartYearOffset) { throw new ArgumentException($"Outbreak start year offset cannot be < {Min_StartYearOffset}."); }
      if (startYearOffset > Max_StartYearOffset) { throw new ArgumentException($"Outbreak start year offset cannot > {Max_StartYearOffset}."); }

      // Offset 2 prepends two zero years; offset −3 shortens the array by three and drops the
      // first three years, whose targets fall below zero.
      var cumulativeDefoliationOffset = new double[cumulativeDefoliation.Length + startYearOffset];
      for (var i = 0; i < cumulativeDefoliation.Length; i++)
      {
        var offsetrecord = i + startYearOffset;
        if (offsetrecord >= 0 && offsetrecord < cumulativeDefoliationOffset.Length) // protect in case outbreak start year is later than end of search
        {
          cumulativeDefoliationOffset[offsetrecord] = cumulativeDefoliation[i];
        }
      }

      return cumulativeDefoliationOffset;
    }

    /// <summary>
    /// Cumulative values below this give zero mortality.
    /// </summary>
    const double mortalityCdPercentLowerLimit = 0.35;

    /// <summary>
    /// Evaluates a polynomial in capped DBH and cumulative defoliation and clamps it to 0–1,
    /// returning 1 directly at the top. Otherwise it returns the rate r for which 1 − (1 − r)^5
    /// equals that value. Fir at DBH 10 and 50 gives about 0.040, then about 0.008.
    /// </summary>
    static double GetMortalityRate_DBH(SbwHosts host, double cumulativeDefoliationPercent, double dbh)
    {
      if (cumulativeDefoliationPercent < mortalityCdPercentLowerLimit) { return 0; }
      double[] p;
      switch (host)
      {
        case SbwHosts.BF:
          p = params_MR_DBH_BF;
          if (dbh > 25) { dbh = 25; }
          break;
        case SbwHosts.BS:
          p = params_MR_DBH_BS;
          if (dbh > 30) { dbh = 30; }
          break;
        case SbwHosts.RS:
          p = params_MR_DBH_RS;
          if (dbh > 40) { dbh = 40; }
          break;
        case SbwHosts.WS:
          p = params_MR_DBH_WS;
          if (dbh > 40) { dbh = 40; }
          break;
        default:
          throw new ArgumentException("Unknown host species.");
      }
      var mortalityRate = p[0] + p[1] * dbh + p[2] * dbh * cumulativeDefoliationPercent + p[3] * cumulativeDefoliationPercent * cumulativeDefoliationPercent + p[4] * cumulativeDefoliationPercent * cumulativeDefoliationPercent * cumulativeDefoliationPercent;
      if (mortalityRate < 0) { return 0; }
      if (mortalityRate > 1) { return 1; }
      mortalityRate = 1 - Math.Pow(1 - mortalityRate, 0.2); // daily
      return mortalityRate;
    }

    /// <summary>
    /// Same form as GetMortalityRate_DBH, with age in place of DBH and age caps of 90 for fir and
    /// 125 otherwise; red and black spruce share one coefficient set.
    /// </summary>
    static double GetMortalityRate_AGE(SbwHosts host, double cumulativeDefoliationPercent, int age)
    {
      if (cumulativeDefoliationPercent < mortalityCdPercentLowerLimit) { return 0; }
      double[] p;
      switch (host)
      {
        case SbwHosts.BF:
          p = params_MR_AGE_BF;
          if (age > 90) { age = 90; }
          break;
        case SbwHosts.BS:
          p = params_MR_AGE_BS;
          if (age > 125) { age = 125; }
          break;
        case SbwHosts.RS:
          p = params_MR_AGE_RS;
          if (age > 125) { age = 125; }
          break;
        case SbwHosts.WS:
          p = params_MR_AGE_WS;
          if (age > 125) { age = 125; }
          break;
        default:
          throw new ArgumentException("Unknown host species.");
      }
      var mortalityRate = p[0] + p[1] * age + p[2] * age * cumulativeDefoliationPercent + p[3] * cumulativeDefoliationPercent * cumulativeDefoliationPercent + p[4] * cumulativeDefoliationPercent * cumulativeDefoliationPercent * cumulativeDefoliationPercent;
      if (mortalityRate < 0) { return 0; }
      if (mortalityRate > 1) { return 1; }
      mortalityRate = 1 - Math.Pow(1 - mortalityRate, 0.2); // daily
      return mortalityRate;
    }

    /// <summary>
    /// Linear multiplier clamped to 0–1: it stays 1 up to about 1.8, is about 0.52 at 50 and
    /// reaches 0 near 102.8.
    /// </summary>
    static double GetGrowthModifier(double cumulativeDefoliation)
    {
      var dbhIncrementAdjustment = -0.0099 * cumulativeDefoliation + 1.0182;
      if (dbhIncrementAdjustment > 1) { return 1; }
      if (dbhIncrementAdjustment < 0) { return 0; }
      return dbhIncrementAdjustment;
    }

    /// <summary>
    /// Weights for the current year back to five years before; they sum to 1.
    /// </summary>
    static readonly double[] FirFoliageWeights = new double[] { 0.28, 0.26, 0.22, 0.13, 0.08, 0.03 };

    /// <summary>
    /// Coefficients p0 to p4 of the DBH mortality polynomial, one set per host.
    /// </summary>
    static readonly double[] params_MR_DBH_BF = new double[] { 1.339e-01, -1.345e-02, 4.103e-04, -1.740e-04, 2.160e-06 };
    static readonly double[] params_MR_DBH_BS = new double[] { 1.938e-01, -1.514e-02, 4.305e-04, -2.292e-04, 2.425e-06 };
    static readonly double[] params_MR_DBH_RS = new double[] { 1.760e-01, -1.102e-02, 3.135e-04, -2.116e-04, 2.329e-06 };
    static readonly double[] params_MR_DBH_WS = new double[] { 1.239e-01, -8.747e-03, 2.586e-04, -1.619e-04, 2.024e-06 };

    /// <summary>
    /// Age-model coefficients in the same order.
    /// </summary>
    static readonly double[] params_MR_AGE_BF = new double[] { 1.182e-01, -3.634e-03, 1.112e-04, -1.563e-04, 2.064e-06 };
    static readonly double[] params_MR_AGE_BS = new double[] { 1.509e-01, -2.707e-03, 7.719e-05, -1.869e-04, 2.194e-06 };
    static readonly double[] params_MR_AGE_RS = new double[] { 1.509e-01, -2.707e-03, 7.719e-05, -1.869e-04, 2.194e-06 };
    static readonly double[] params_MR_AGE_WS = new double[] { 1.005e-01, -2.187e-03, 6.505e-05, -1.375e-04, 1.891e-06 };

    #endregion

    #region testing

    /// <summary>
    /// Throws on the first mismatch and returns normally when every check passes.
    /// </summary>
    public static void Test()
    {
      UnitTest_CumulativeDefolaition();
      UnitTest_AnnualL2toDefolaition();
    }

    /// <summary>
    /// Checks GetCumulativeDefoliation with no offset: 18 inputs give 23 outputs, each rounded to 4
    /// decimals and compared by exact equality.
    /// </summary>
    static void UnitTest_CumulativeDefolaition()
    {
      var inputArray = new double[] { 20, 20, 20, 20, 20, 70, 90, 100, 100, 90, 80, 80, 70, 40, 10, 10, 10, 10 };
      var expectedOutputArray = new double[] { 5.6, 10.8, 15.2, 17.8, 19.4, 34, 52.6, 71.6, 85.1, 91.1, 90.1, 86.7, 80.7, 67.6, 48.1, 32.1, 20.8, 14.2, 8.1, 4.6, 2.4, 1.1, 0.3 };
      var testCumulativeDefoliation = GetCumulativeDefoliation(inputArray, 0);

      if (testCumulativeDefoliation.Length != expectedOutputArray.Length)
        throw new Exception("Unit Test Failed: length of cumulative defoliation array is wrong.");

      for (var i = 0; i < testCumulativeDefoliation.Length; i++)
        if (Math.Round(testCumulativeDefoliation[i], 4) != expectedOutputArray[i])
          throw new Exception("Unit Test Failed: cumulative defoliation values are wrong.");
    }

    /// <summary>
    /// Runs the Severe pattern with offset 1 directly through SetPopulation_HostDefoliation,
    /// bypassing Disturb. The first run uses no hardwood and no protection; the second uses a
    /// hardwood share of 0.33 and halves every year whose raw L2 exceeds 40. Offset 1 puts a
    /// leading 0 in each expected array and gives length 18 + 5 + 1 = 24.
    /// </summary>
    static void UnitTest_AnnualL2toDefolaition()
    {
      var expectedCumulativeDefoliation = new double[HostCount][]
      {
        new double[] { 0, 5.6, 10.8, 15.2, 17.8, 19.4, 34, 52.6, 71.6, 85.1, 93.9, 95.5, 91.5, 87, 80.7, 67.6, 48.1, 32.1, 20.8, 11.4, 5.5, 2.4, 1.1, 0.3 },
        new double[] { 0, 4.03, 7.78, 10.94, 12.82, 13.97, 25.76, 41.39, 62.52, 78.77, 89.94, 88.62, 81.99, 74.78, 66.79, 53.77, 37.35, 24.47, 15.55, 8.35, 3.96, 1.73, 0.79, 0.22 },
        new double[] { 0, 2.41, 4.64, 6.54, 7.65, 8.34, 15.56, 26.35, 47.19, 64.45, 76.46, 72.42, 63.49, 54.02, 45.03, 34.39, 23.13, 14.97, 9.41, 5, 2.37, 1.03, 0.47, 0.13 },
        new double[] { 0, 1.57, 3.02, 4.26, 4.98, 5.43, 9.84, 17.23, 36.67, 53.48, 65.12, 59.72, 50.1, 40.04, 31.2, 22.7, 14.82, 9.59, 6.04, 3.23, 1.54, 0.67, 0.31, 0.08 }
      };

      var bio = new SbwDisturbance();
      bio.SetPopulationPattern(SbwOutbreakPatterns.Severe);
      bio.OutbreakOffset = 1;
      bio.SetPopulation_HostDefoliation(0);

      var testCumulativeDefoliation = new double[][]
        {
          bio.bfAnnualCumulativeDefoliation,
          bio.wsAnnualCumulativeDefoliation,
          bio.rsAnnualCumulativeDefoliation,
          bio.bsAnnualCumulativeDefoliation
        };

      for (var i = 0; i < HostCount; i++)
      {
        Test_CompareArrays("L2->Cum.Defol", testCumulativeDefoliation[i], expectedCumulativeDefoliation[i]);
      }

      // Second-run fir check: its first nonzero value is 20 × 0.67 × 0.28 ≈ 3.75.
      expectedCumulativeDefoliation[0] = new double[] { 0, 3.75, 7.24, 10.18, 11.93, 13, 16.21, 20.7, 37.8, 55.37, 61.95, 55.75, 46.49, 37.92, 30.61, 23.39, 17.05, 12.56, 9.51, 5.86, 3.28, 1.61, 0.74, 0.2 };
      expectedCumulativeDefoliation[1] = new double[] { 0, 2.7, 5.21, 7.33, 8.59, 9.36, 11.67, 14.91, 29, 43.75, 48.08, 42.72, 35.01, 28.13, 22.28, 16.84, 12.28, 9.05, 6.85, 4.22, 2.36, 1.16, 0.53, 0.14 };
      expectedCumulativeDefoliation[2] = new double[] { 0, 1.61, 3.11, 4.38, 5.13, 5.59, 6.97, 8.9, 17.84, 27.78, 30.2, 26.67, 21.6, 17.19, 13.43, 10.06, 7.33, 5.4, 4.09, 2.52, 1.41, 0.69, 0.32, 0.09 };
      expectedCumulativeDefoliation[3] = new double[] { 0, 1.05, 2.03, 2.85, 3.34, 3.64, 4.54, 5.8, 11.48, 18.13, 19.72, 17.44, 14.11, 11.23, 8.76, 6.55, 4.77, 3.52, 2.66, 1.64, 0.92, 0.45, 0.21, 0.06 };

      bio.ProtectFoliage = true;
      bio.ProtectionEfficacy = 0.5f;
      bio.ProtectionThreshold = 40;
      bio.ProtectionDelay = 0;
      bio.ProtectionLock = 0;

      bio.SetPopulation_HostDefoliation(0.33);

      testCumulativeDefoliation = new double[][]
        {
          bio.bfAnnualCumulativeDefoliation,
          bio.wsAnnualCumulativeDefoliation,
          bio.rsAnnualCumulativeDefoliation,
          bio.bsAnnualCumulativeDefoliation
        };

      for (var i = 0; i < HostCount; i++)
      {
        Test_CompareArrays("L2->Cum.Defol", testCumulativeDefoliation[i], expectedCumulativeDefoliation[i]);
      }
    }

    /// <summary>
    /// Fails on a length difference or on any element more than 0.01 from its expected value.
    /// </summary>
    static void Test_CompareArrays(string testName, double[] computed, double[] expected)
    {
      if (computed.Length != expected.Length)
        throw new Exception($"{testName} test failed: length of array is wrong.");

      for (var i = 0; i < expected.Length; i++)
        if (Math.Abs(computed[i] - expected[i]) > 0.01)
          throw new Exception($"{testName} test failed: computed array values are wrong.");
    }

    #endregion
  }
}
