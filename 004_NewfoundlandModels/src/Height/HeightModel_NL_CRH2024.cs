/*
 * Predicts tree heights for Newfoundland stands by choosing a height equation for each species, or
 * a calibrated matrix model when one has been loaded. The constructor fills a per-species table of
 * equations: Nova Scotia (NS) equations first, then the Newfoundland (NL) equations for balsam fir
 * and black spruce, then surrogate species for any slot still empty. SetContext must run before
 * prediction; it caches the end-of-cycle basal area and, only in a completed first cycle, a
 * Lorey's height estimate. Variant_PredictHeight reads both cached values, sends them with DBH
 * into the species equation and caps the result at the species maximum height.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Height;
using SOLTAZO.CommonModels.Calibration;
using System;
using System.Linq;
using System.Collections.Generic;
using Math = System.Math;

namespace SOLTAZO.NewfoundlandModels.Height
{
  internal sealed class HeightModel_NL_CRH2024 : HeightModel<NewfoundlandStandModel, NewfoundlandStand, NewfoundlandTree>
  {
    /// <summary>
    /// Stand basal area at the end of the current cycle. Variant_PredictHeight divides it by the
    /// current basal area to scale competition terms when predicting with cycle growth.
    /// </summary>
    private double BasalAreaAtEnd;
    /// <summary>
    /// Stand Lorey's height passed to every equation as LHT. It is NaN except in a completed cycle
    /// 0, and NaN tells the equations to skip their Lorey's height adjustment.
    /// </summary>
    private double LoreysHeight;
    /// <summary>
    /// Height equations indexed by species ListIndex, each called as (tree, dbh, baExp, LHT). After
    /// construction every slot is filled, or the constructor has thrown.
    /// </summary>
    private Func<NewfoundlandTree, double, double, double, double>[] CurrentSpeciesHeightModels { get; set; }
    /// <summary>
    /// Stays null until LoadMatrixModelCalibration runs. While it is null, predictions come only
    /// from the species equations.
    /// </summary>
    private MatrixModel MatrixModel { get; set; }

    /// <summary>
    /// The species table is built once, here, and not rebuilt by SetContext.
    /// </summary>
    public HeightModel_NL_CRH2024(NewfoundlandStandModel parent) : base(parent)
    {
      AssignModels();
    }
    /// <summary>
    /// Refreshes the cached stand values, so it must be called for each stand before its trees are
    /// predicted.
    /// </summary>
    public override void SetContext(NewfoundlandStand stand)
    {
      base.SetContext(stand);

      // A completed cycle already holds its end state, so the live basal area is used. Otherwise
      // the end-of-cycle basal area is computed from the stand.
      if (stand.Cycle.Status == CycleStatus.Completed)
        BasalAreaAtEnd = stand.BasalArea;
      else
        BasalAreaAtEnd = stand.Calc(StandMeasure.BasalArea, CycleStage.End);

      // Lorey's height is estimated only when cycle 0 is complete. In every other case it is
      // cleared to NaN, so no value carries over from an earlier stand.
      if (stand.Cycle == 0 && stand.Cycle.Status == CycleStatus.Completed)
      {
        LoreysHeight = EstimateLoreysHeight(stand);
      }
      else
      {
        LoreysHeight = double.NaN;
      }
    }

    /// <summary>
    /// Creates the matrix model on first use and calibrates it from the given text file. Once it
    /// exists, it takes precedence over the species equations in Variant_PredictHeight.
    /// </summary>
    private void LoadMatrixModelCalibration(string textfile)
    {
      if (MatrixModel == null)
        MatrixModel = new MatrixModel();

      // Maps predictor names to per-tree values, matched case-insensitively. Booleans become 1 or
      // 0, and IsManaged is 1 only for PCT or Plant management. Each lambda casts tree.Stand to
      // NewfoundlandStand, so a tree on any other stand type throws InvalidCastException.
      Dictionary<string, Func<ITree, double>> xpredictors = new Dictionary<string, Func<ITree, double>>(StringComparer.OrdinalIgnoreCase)
      {
        {"MAT", (tree) => ((NewfoundlandStand) tree.Stand).MAT},
        {"SiteIndex", (tree) => ((NewfoundlandStand) tree.Stand).SiteIndex},
        {"IsGoodSite", (tree) => ((NewfoundlandStand) tree.Stand).IsGoodSite ? 1 : 0},
        {"IsBarren", (tree) => ((NewfoundlandStand) tree.Stand).IsBarren ? 1 : 0},
        {"IsManaged", (tree) => ((NewfoundlandStand) tree.Stand).Management == NewfoundlandManagement.PCT || ((NewfoundlandStand) tree.Stand).Management == NewfoundlandManagement.Plant ? 1 : 0},
      };

      // Calibration runs over the full Newfoundland species list, using the predictors above.
      MatrixModel.Calibrate(textfile, NewfoundlandSpecies.List, xpredictors);
    }

    /// <summary>
    /// The order matters. NS equations go in first, the two NL equations then overwrite their
    /// slots, and only after that are surrogates used for whatever is still empty.
    /// </summary>
    private void AssignModels(bool assignSurrogates = true)
    {
      // Sized by the stand model's species count and indexed by ListIndex, so every species
      // ListIndex must be below that count.
      CurrentSpeciesHeightModels = new Func<NewfoundlandTree, double, double, double, double>[StandModel.Species.Count];

      // If this ran after the two NL assignments below, the NS fir and black spruce equations
      // would replace the NL ones.
      AssignModels_NS();
      CurrentSpeciesHeightModels[NewfoundlandSpecies.BalsamFir.ListIndex] = HeightEquationsNL.PredictHeight_BalsamFir;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.BlackSpruce.ListIndex] = HeightEquationsNL.PredictHeight_BlackSpruce;

      // With assignSurrogates false, unassigned slots stay null, and Variant_PredictHeight would
      // then call a null delegate for those species.
      if (assignSurrogates)
        AssignSurrogateModels();
    }
    /// <summary>
    /// Gives every species with an empty slot the equation of a surrogate species. Surrogates are
    /// picked only from species whose slots are already filled.
    /// </summary>
    private void AssignSurrogateModels()
    {
      foreach (var sp in NewfoundlandSpecies.List)
      {
        if (CurrentSpeciesHeightModels[sp.ListIndex] == null)
        {
          // The predicate limits candidates to species that already hold an equation. The null
          // check below still guards against GetSurrogate returning null.
          var surrogateSpecies = NewfoundlandSpecies.List.GetSurrogate(sp, x => CurrentSpeciesHeightModels[x.ListIndex] != null);
          if (surrogateSpecies != null && CurrentSpeciesHeightModels[surrogateSpecies.ListIndex] != null)
          {
            CurrentSpeciesHeightModels[sp.ListIndex] = CurrentSpeciesHeightModels[surrogateSpecies.ListIndex];
          }
          else
          {
            // Construction fails outright when a species cannot be covered, rather than leaving a
            // null slot for prediction to hit later.
            throw new VariantException("Failed to assign Height imputation function for species '{0}'", sp);
          }
        }
      }
    }
    /// <summary>
    /// Assigns NS equations to seventeen species. Several NS equations are mapped under other
    /// names, for example Tamarack to EasternLarch, WhiteBirch to PaperBirch and Alder to ALNUS.
    /// </summary>
    private void AssignModels_NS()
    {
      CurrentSpeciesHeightModels[NewfoundlandSpecies.BalsamFir.ListIndex] = HeightEquationsNS.PredictHeight_Fir;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.WhiteSpruce.ListIndex] = HeightEquationsNS.PredictHeight_WhiteSpruce;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.RedSpruce.ListIndex] = HeightEquationsNS.PredictHeight_RedSpruce;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.BlackSpruce.ListIndex] = HeightEquationsNS.PredictHeight_BlackSpruce;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.NorwaySpruce.ListIndex] = HeightEquationsNS.PredictHeight_NorwaySpruce;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.WhitePine.ListIndex] = HeightEquationsNS.PredictHeight_WhitePine;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.RedPine.ListIndex] = HeightEquationsNS.PredictHeight_RedPine;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.JackPine.ListIndex] = HeightEquationsNS.PredictHeight_JackPine;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.Tamarack.ListIndex] = HeightEquationsNS.PredictHeight_EasternLarch;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.RedMaple.ListIndex] = HeightEquationsNS.PredictHeight_RedMaple;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.YellowBirch.ListIndex] = HeightEquationsNS.PredictHeight_YellowBirch;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.WhiteBirch.ListIndex] = HeightEquationsNS.PredictHeight_PaperBirch;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.QuakingAspen.ListIndex] = HeightEquationsNS.PredictHeight_QuakingAspen;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.BalsamPoplar.ListIndex] = HeightEquationsNS.PredictHeight_Poplar;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.OtherHardwood.ListIndex] = HeightEquationsNS.PredictHeight_OH;
      CurrentSpeciesHeightModels[NewfoundlandSpecies.Alder.ListIndex] = HeightEquationsNS.PredictHeight_ALNUS;
      // Unknown species use the SmallTree equation.
      CurrentSpeciesHeightModels[NewfoundlandSpecies.Unknown.ListIndex] = HeightEquationsNS.PredictHeight_SmallTree;
    }

    /// <summary>
    /// Returns a Lorey's height from measured heights, or NaN when the data are too sparse or the
    /// result falls outside 4 to 20. With all trees measured it uses the stand's own Lorey's height
    /// calculation. With only some measured it averages measured heights, weighted by Weight when
    /// any measured tree has a positive weight.
    /// </summary>
    private double EstimateLoreysHeight(NewfoundlandStand stand)
    {
      double N = 0;
      double Z = 0;

      var measuredTrees = stand.Trees.Where(t => t.HasHeight).ToList();

      // With no measured heights there is nothing to estimate from.
      if (measuredTrees.Count == 0) return double.NaN;

      // When every tree has a height, the stand's LoreysHeight calculation is used directly. It
      // still has to pass the 4 to 20 range check.
      if (measuredTrees.Count == stand.Trees.Count)
      {
        var LH = stand.Calc(StandMeasure.LoreysHeight);
        if (LH < 4 || LH > 20) return double.NaN;
        return LH;
      }
      else if (measuredTrees.Select(t => t.ID).Distinct().Count() < 5)
      {
        // In this partial case fewer than five distinct measured tree IDs is treated as too few.
        // Duplicate IDs count once.
        return double.NaN;
      }
      else
      {
        // Weighted averaging is chosen as soon as any measured tree has a positive weight.
        var hasWeights = measuredTrees.Where(t => t.Weight > 0).Select(t => t.ID).Distinct().Count() > 0;

        // Once weights are used, at least five distinct positively weighted IDs are required.
        // Measured trees with zero or negative weight are then ignored.
        if (hasWeights && measuredTrees.Where(t => t.Weight > 0).Select(t => t.ID).Distinct().Count() < 5)
        {
          return double.NaN;
        }

        // Unweighted path: a plain mean of the measured heights, each record counting once.
        if (!hasWeights)
        {
          foreach (var tree in measuredTrees)
          {
            N++;
            Z += tree.Height;
          }
        }
        else
        {
          // Weighted mean. For example, weights 1, 1, 2, 2, 4 with heights 8, 10, 12, 14, 16 give
          // Z = 8 + 10 + 24 + 28 + 64 = 134 and N = 10, so LHT = 13.4.
          foreach (var tree in measuredTrees.Where(t => t.Weight > 0))
          {
            N += tree.Weight;
            Z += (tree.Height * tree.Weight);
          }

        }

        // Guards the division below. In the unweighted path N is positive whenever this line is
        // reached.
        if (N <= 0) return double.NaN;

        var LHT = Z / N;
        // An estimate below 4 or above 20 is discarded as NaN instead of being clamped.
        if (LHT < 4 || LHT > 20) return double.NaN;
        return LHT;
      }
    }
    /// <summary>
    /// Returns one tree's height, capped at its species MaxHeight. With withCycleGrowth, DBH is
    /// taken at cycle end and the competition terms are scaled to end-of-cycle basal area. Throws
    /// when the species equation yields NaN.
    /// </summary>
    public override double Variant_PredictHeight(NewfoundlandTree tree, bool withCycleGrowth = false)
    {
      var dbh = tree.DBH;
      var BA = tree.Stand.BasalArea;
      var BAExp = 1.0;
      var height = double.NaN;

      // Without cycle growth, BAExp stays 1, so the equations see the current BAL and stand basal
      // area unchanged.
      if (withCycleGrowth)
      {
        dbh = tree.DBH_AtCycleEnd();
        // Ratio of end to current basal area. Each equation multiplies BAL and stand basal area by
        // it; for example, current BA 20 and end BA 25 give 1.25, turning a BAL of 8 into 10.
        BAExp = BasalAreaAtEnd / BA;
      }

      // The matrix model gets the tree alone. It does not see the cycle-end DBH or BAExp computed
      // above.
      if (MatrixModel != null)
        height = MatrixModel.Predict(tree);

      // A non-NaN matrix prediction is returned directly, so the species equations run only when
      // the matrix model is absent or returns NaN.
      if (double.IsNaN(height) == false)
        return Math.Min(height, tree.Species.MaxHeight);


      // The equation is looked up by the species ListIndex. LoreysHeight is NaN outside a
      // completed cycle 0, and that disables the equation's adjustment step.
      height = CurrentSpeciesHeightModels[((NewfoundlandSpecies) tree.Species).ListIndex](tree, dbh, BAExp, LoreysHeight);

      // A NaN height from an equation is treated as an error, unlike the NaN from the matrix
      // model, which only triggers the fallback.
      if (double.IsNaN(height))
        throw new VariantException("Variant tree height model returned NaN for tree: {0}", tree);

      return Math.Min(height, tree.Species.MaxHeight);
    }

    /// <summary>
    /// Newfoundland equations. The asymptote depends on stand MAT, and the Lorey's height
    /// adjustment applies at every DBH.
    /// </summary>
    private static class HeightEquationsNL
    {
      /// <summary>
      /// The base curve is 1.3 + A(1 − exp(−k·dbh^c)). It equals 1.3 at DBH 0 and rises toward 1.3
      /// + A. Here A = 14.47 + 0.363·MAT, so MAT 5 gives A ≈ 16.29. The rate k grows with
      /// log(scaled BAL + 1) and with scaled stand basal area.
      /// </summary>
      public static double PredictHeight_BlackSpruce(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (14.4723420214163 + 0.362944731349062 * tree.Stand.MAT) * (1 - Math.Exp(-(0.0145470383972131 + 0.00295069877205622 * Math.Log(tree.BAL * baExp + 1) + 0.000260267848687263 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.22775072460294)));

        // There is no DBH window here, unlike the NS equations. The final height mixes the base
        // prediction, LHT and their product.
        if (!double.IsNaN(LHT))
          HT_pred = 0.828743255596556 + 0.568912310566418 * HT_pred + -0.0195956043665522 * LHT + 0.0368290554096479 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Same form as the NL black spruce equation, with fir coefficients. A = 13.18 + 0.216·MAT,
      /// and the DBH exponent is 1.359.
      /// </summary>
      public static double PredictHeight_BalsamFir(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (13.1833991900173 + 0.215564220181497 * tree.Stand.MAT) * (1 - Math.Exp(-(0.0105706141458787 + 0.00159521498556281 * Math.Log(tree.BAL * baExp + 1) + 0.000390135061331456 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.35899265864123)));

        if (!double.IsNaN(LHT))
          HT_pred = 0.621091652134194 + 0.598228454147571 * HT_pred + 0.0150113816041501 * LHT + 0.0297460308771116 * HT_pred * LHT;

        return HT_pred;
      }


    }
    /// <summary>
    /// Nova Scotia equations. Most use an asymptote of a + b·BGI/1000. Each applies the Lorey's
    /// height adjustment only for DBH strictly between 5 and 50, so trees at exactly 5 or 50 keep
    /// the base curve.
    /// </summary>
    private static class HeightEquationsNS
    {
      /// <summary>
      /// The BAL coefficient is negative here, so higher BAL slightly lowers the rate k instead of
      /// raising it.
      /// </summary>
      public static double PredictHeight_ALNUS(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (6.37328892856902 + 0.997357091359737 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0381218426456576 + -0.00295781337606721 * Math.Log(tree.BAL * baExp + 1.0) + 0.000597299027620857 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.20165634918682)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 1.90450083916889 + 0.436796636808668 * HT_pred + -0.187868023217406 * LHT + 0.0550967453055806 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Same structure as the others, but the DBH exponent is below 1 (0.904), so height
      /// approaches the asymptote more gradually at large DBH.
      /// </summary>
      public static double PredictHeight_BigAspen(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (10.5569125225773 + 2.61233779600688 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0413422450134635 + 0.000750880862445848 * Math.Log(tree.BAL * baExp + 1.0) + 0.00117665045704138 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 0.903829158149263)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 2.01060534664844 + 0.579821761888715 * HT_pred + -0.0357701688811922 * LHT + 0.0244073537868852 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// The NS black spruce curve. Its slot is overwritten by the NL black spruce equation in
      /// AssignModels.
      /// </summary>
      public static double PredictHeight_BlackSpruce(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (11.1684835197568 + 1.11914338907668 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0118178204221105 + 0.00185445838067115 * Math.Log(tree.BAL * baExp + 1.0) + 0.000118857309750694 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.45837889571765)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 2.32684475170292 + 0.444345451969584 * HT_pred + -0.139449844134747 * LHT + 0.0465194728237795 * HT_pred * LHT;

        return HT_pred;
      }


      /// <summary>
      /// This is the equation Tamarack is mapped to in AssignModels_NS.
      /// </summary>
      public static double PredictHeight_EasternLarch(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 +
(14.7118540285603 + 1.3806126329438 * tree.Stand.BGI / 1000.0) *
(1.0 - Math.Exp(-(0.0221695891721924 + 0.00270076039466575 * Math.Log(tree.BAL * baExp + 1.0) + 0.000609176563976774 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.06226449739727)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 1.41970538129709 + 0.498535989599928 * HT_pred + 0.0548135760385315 * LHT + 0.0302834123690357 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Worked example: with BGI 1500, BAL 0, stand BA 20, baExp 1 and dbh 10, A ≈ 10.20, k ≈
      /// 0.02382 and dbh^1.278 ≈ 18.97, giving about 5.01. With LHT 12 the adjustment then gives
      /// about 5.16.
      /// </summary>
      public static double PredictHeight_Fir(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (7.71582175426238 + 1.65613451148092 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0144994969465527 + 0.00118407871144417 * Math.Log(tree.BAL * baExp + 1.0) + 0.000466169895767175 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.27810032801927)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 2.68812724519602 + 0.512304864551533 * HT_pred + -0.20953419422093 * LHT + 0.0402574806242744 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Follows the common NS form, with an asymptote of 8.12 + 1.37·BGI/1000 and a DBH exponent
      /// of 1.288.
      /// </summary>
      public static double PredictHeight_GreyBirch(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (8.12164719197482 + 1.36990923692168 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0327744046889793 + 0.00144649603215836 * Math.Log(tree.BAL * baExp + 1.0) + 0.000636886656436514 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.28788664878059)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 1.49077608841701 + 0.687821904669296 * HT_pred + -0.0995784707526839 * LHT + 0.0240841649361943 * HT_pred * LHT;

        return HT_pred;
      }

      public static double PredictHeight_JackPine(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        // The asymptote is fixed at 28 with no BGI term. The rate still uses scaled BAL and stand
        // basal area.
        var HT_pred = 1.3 + 28.0 * (1.0 - Math.Exp(-(0.0132103451720332 + 0.00268520556877137 * Math.Log(baExp * tree.BAL + 1.0) + 0.000648528388933079 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 0.907984363606299)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 1.58562557927975 + 0.360213607408972 * HT_pred + 0.143040654393069 * LHT + 0.029833572897585 * HT_pred * LHT;

        return HT_pred;
      }

      public static double PredictHeight_NorwaySpruce(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        // Also uses a fixed asymptote of 28. The DBH exponent is close to 1 (0.998).
        var HT_pred = 1.3 + 28.0 * (1.0 - Math.Exp(-(0.0153867626241293 + 0.000618689597823498 * Math.Log(baExp * tree.BAL + 1.0) + 0.000288012894550336 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 0.997624023810901)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 1.15643552014557 + 0.327991027907872 * HT_pred + 0.255284553445113 * LHT + 0.0256662225091787 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// This is the equation WhiteBirch is mapped to. It has the largest BGI coefficient among
      /// these equations (3.56).
      /// </summary>
      public static double PredictHeight_PaperBirch(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (5.35806652660898 + 3.55874900362487 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0229301991792238 + 0.00564067718654734 * Math.Log(tree.BAL * baExp + 1.0) + 0.000253627688122978 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.12445112146008)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 1.67476902806234 + 0.464078581937046 * HT_pred + 0.0239925540063364 * LHT + 0.0312804671001942 * HT_pred * LHT;

        return HT_pred;
      }


      /// <summary>
      /// Follows the common NS form, with an asymptote of 11.43 + 2.27·BGI/1000.
      /// </summary>
      public static double PredictHeight_QuakingAspen(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (11.4269347848708 + 2.26680331982726 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0308436354025659 + 0.00411862180756393 * Math.Log(tree.BAL * baExp + 1.0) + 0.000452808254702486 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.06125138929057)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 2.49198980826961 + 0.550571268652639 * HT_pred + -0.080433729851501 * LHT + 0.0273696290543916 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Follows the common NS form, with an asymptote of 8.54 + 2.41·BGI/1000 and a DBH exponent
      /// of 1.081.
      /// </summary>
      public static double PredictHeight_RedMaple(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (8.5350267366862 + 2.40505269406803 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0273168797230079 + 0.00648389634058354 * Math.Log(tree.BAL * baExp + 1.0) + 0.000379444565139733 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.08073468063587)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 2.85438070395265 + 0.428687480696312 * HT_pred + -0.116315262096388 * LHT + 0.0363842887322195 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Fixed asymptote of 23.40. The rate uses log(scaled BAL + 10) minus a constant and has no
      /// stand basal area term; with BAL 0 it gives k ≈ 0.00652.
      /// </summary>
      public static double PredictHeight_RedPine(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + 23.4046012528401 * (1.0 - Math.Exp(-(0.00590327920525567 * Math.Log(tree.BAL * baExp + 10.0) - 0.00707219628370331) * Math.Pow(dbh, 1.37085780392884)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 0.495818817937689 + 0.253641292991486 * HT_pred + 0.523587958985996 * LHT + 0.0126835912977591 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Follows the common NS form. It has the largest intercept asymptote here (18.51) and a
      /// small BGI effect.
      /// </summary>
      public static double PredictHeight_RedSpruce(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (18.513961580581 + 0.404826803479826 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0128518789963963 + 0.00223219359038305 * Math.Log(tree.BAL * baExp + 1.0) + 0.000167456152335541 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.2122292795357)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 1.98258539851939 + 0.596231731302488 * HT_pred + -0.0839835141018681 * LHT + 0.025643949157871 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Follows the common NS form, with an asymptote of 22.56 + 0.545·BGI/1000.
      /// </summary>
      public static double PredictHeight_WhitePine(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (22.5567706264357 + 0.544775109700965 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.00945701851962562 + 0.00243522416249805 * Math.Log(tree.BAL * baExp + 1.0) + 0.000271622546826072 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.09367262071583)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 0.563080258969201 + 0.616558759005417 * HT_pred + 0.12331938422725 * LHT + 0.0158699295954584 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Follows the common NS form, with an asymptote of 15.33 + 1.56·BGI/1000 and a DBH exponent
      /// of 1.198.
      /// </summary>
      public static double PredictHeight_WhiteSpruce(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (15.3309961350046 + 1.56188303095875 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.01069775667566 + 0.00151395953192611 * Math.Log(tree.BAL * baExp + 1.0) + 0.000205387766025524 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.19777508749825)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 2.10481202542765 + 0.491901313695354 * HT_pred + -0.0861525174193061 * LHT + 0.0340193366743053 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Its adjustment has the largest intercept (4.15) and the smallest weight on the base
      /// prediction (0.279).
      /// </summary>
      public static double PredictHeight_YellowBirch(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (10.4540477502637 + 1.94090260576395 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0307869089757456 + 0.0069806562182871 * Math.Log(tree.BAL * baExp + 1.0) + 0.00013178593957839 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.0338297401322)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 4.15189846201259 + 0.279074740682694 * HT_pred + -0.253250312685226 * LHT + 0.0503548318892365 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Follows the common NS form, with an asymptote of 9.68 + 2.39·BGI/1000.
      /// </summary>
      public static double PredictHeight_Acer(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (9.68174713865161 + 2.38984423109172 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0260142320122251 + 0.00693260975289943 * Math.Log(tree.BAL * baExp + 1.0) + 0.000265535025469968 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.06928284605159)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 3.34590651650234 + 0.370831003804893 * HT_pred + -0.142977450189604 * LHT + 0.0394199040989063 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Follows the common NS form, with an asymptote of 6.79 + 2.67·BGI/1000.
      /// </summary>
      public static double PredictHeight_Birch(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (6.78521700885938 + 2.67089089483413 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0269146520608564 + 0.00587744955439527 * Math.Log(tree.BAL * baExp + 1.0) + 0.000261598005080587 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.1325836315076)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 2.95002965928233 + 0.384064030499599 * HT_pred + -0.137112213053453 * LHT + 0.0414507166332582 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Close to the EasternLarch coefficients, but its adjustment has a positive LHT term
      /// (0.120).
      /// </summary>
      public static double PredictHeight_Larch(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (14.5561678460267 + 1.42397032550637 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0224816179118613 + 0.00277238391529696 * Math.Log(tree.BAL * baExp + 1.0) + 0.000599497306865962 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.05922880872684)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 0.840197455221826 + 0.570431081144317 * HT_pred + 0.119522397507335 * LHT + 0.0226051256144858 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Fixed asymptote of 19.96. The rate comes only from log(scaled BAL + 10), with no stand
      /// basal area term.
      /// </summary>
      public static double PredictHeight_OH(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + 19.9620364831378 * (1.0 - Math.Exp(-(0.00350292611976215 + 0.00962023637270297 * Math.Log(tree.BAL * baExp + 10.0)) * Math.Pow(dbh, 1.06587919496459)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 2.86582207369908 + 0.45971612425083 * HT_pred + -0.222208259202078 * LHT + 0.041507047762107 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Follows the common NS form, with an asymptote of 21.71 + 1.08·BGI/1000.
      /// </summary>
      public static double PredictHeight_Pine(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (21.7067822737963 + 1.07622211887779 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.00908728166503809 + 0.00244572727230162 * Math.Log(tree.BAL * baExp + 1.0) + 0.000259642077900905 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.08427472133222)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 0.5018512152527 + 0.572843306786317 * HT_pred + 0.177199410714327 * LHT + 0.0155463185499778 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// This is the equation BalsamPoplar is mapped to. Its DBH exponent is about 1.008.
      /// </summary>
      public static double PredictHeight_Poplar(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (10.5424712364803 + 2.54975711872619 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0339927621523287 + 0.00332341425583549 * Math.Log(tree.BAL * baExp + 1.0) + 0.000642297458915912 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.00761469664748)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 2.28892741998899 + 0.558504206208751 * HT_pred + -0.0574898346840211 * LHT + 0.0261986134975612 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// The equation used for Unknown species. It has a steep DBH exponent of 1.429.
      /// </summary>
      public static double PredictHeight_SmallTree(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (7.19851280023555 + 1.93743115117389 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0151357219724285 + 0.00240111136734888 * Math.Log(tree.BAL * baExp + 1.0) + 0.000276831460826161 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.4288885187982)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 1.90630304513733 + 0.455252803282721 * HT_pred + -0.129799571353086 * LHT + 0.0395938950834634 * HT_pred * LHT;

        return HT_pred;
      }

      /// <summary>
      /// Follows the common NS form, with an asymptote of 17.92 + 0.402·BGI/1000 and a DBH exponent
      /// of 1.231.
      /// </summary>
      public static double PredictHeight_Spruce(NewfoundlandTree tree, double dbh, double baExp, double LHT)
      {
        var HT_pred = 1.3 + (17.9201212799652 + 0.402214465849763 * tree.Stand.BGI / 1000.0) * (1.0 - Math.Exp(-(0.0132892713817874 + 0.00195259717703464 * Math.Log(tree.BAL * baExp + 1.0) + 0.000161750966073483 * tree.Stand.BasalArea * baExp) * Math.Pow(dbh, 1.23111961181929)));

        if (!double.IsNaN(LHT) && (dbh > 5) && (dbh < 50))
          HT_pred = 1.98729703195444 + 0.558879724159216 * HT_pred + -0.0733111326912467 * LHT + 0.0283920708120874 * HT_pred * LHT;

        return HT_pred;
      }
    }
  }
}
