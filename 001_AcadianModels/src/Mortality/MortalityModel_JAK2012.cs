#region

using System;
using System.Collections.Generic;
using System.Linq;
using SOLTAZO.CommonModels;

#endregion

namespace SOLTAZO.AcadianModels.Mortality
{
  //JAK2012: Kenefic, L.S., Ducey, M.J., Russel, M.B., Weiskittel, A.R. 2012. Development of regional individual-tree probability of mortality models for the Acadian region of North America. Canadian Journal of Forest Research. 42. 2027'2036.

  /// <summary>
  /// JAK2012: Acadian background mortality from Benchmarking project
  /// </summary>
  /// <seealso cref="AcadianModels.Mortality.BaseMortalityModel" />
  internal sealed class MortalityModel_JAK2012 : BaseMortalityModel
  {
    /// <summary>
    /// MinDBH is set before Initialize runs. Every stand measure, the BAG30 sum and the fir and
    /// hardwood sums count only trees with DBH at or above it.
    /// </summary>
    public MortalityModel_JAK2012(AcadianStandModel parent) : base(parent)
    {
      MinDBH = 12.7;
      Initialize();
    }

    #region Public Properties

    public double MinDBH { get; set; }

    private Dictionary<AcadianZones, double[]> StandProbCoeff { get; set; }
    private TreeSpeciesCoefficients SpeciesProbCoeff { get; set; }

    private void Initialize()
    {
      // The table is built in a local of the same name and stored in the property only once it is
      // complete.
      var StandProbCoeff = new Dictionary<AcadianZones, double[]>();

      //intercept, QMD, CCF, BAG30, BA, BF, IH
      StandProbCoeff.Add(AcadianZones.ME, new[] { 0.6906978, 0.149228, -0.001855535, -2.557345, -0.05507579, 0.06414701, 0.0432701 });
      // The four zones differ only in the intercept and the second coefficient; the other five are
      // shared. A stand whose Zone is not one of these four makes the dictionary lookup in
      // PredictStandProbability throw KeyNotFoundException.
      StandProbCoeff.Add(AcadianZones.NB, new[] { 0.699147, 0.1250758, -0.001855535, -2.557345, -0.05507579, 0.06414701, 0.0432701 });
      StandProbCoeff.Add(AcadianZones.NS, new[] { 0.2756542, 0.1499495, -0.001855535, -2.557345, -0.05507579, 0.06414701, 0.0432701 });
      StandProbCoeff.Add(AcadianZones.PQ, new[] { 1.0472726, 0.161746, -0.001855535, -2.557345, -0.05507579, 0.06414701, 0.0432701 });

      this.StandProbCoeff = StandProbCoeff;

      // Species rows differ only in the intercept and the DBH coefficient; the other five are
      // common to all species. PredictTreeProbability reads indices 0 to 6, so each row must keep
      // seven values in the order named above.
      var SpeciesProbCoeff = new TreeSpeciesCoefficients(MainModel.Species.Count);

      //intercept, DBH, DBH2, Loss, BAG30, SBI, BA
      SpeciesProbCoeff.Add(AcadianSpecies.BalsamFir, new[] { 3.2568055, - 0.008390034, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 }); //BF_ME seems random
      SpeciesProbCoeff.Add(AcadianSpecies.StripedMaple, new[] { 2.960927, - 0.049813885, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 }); //MA
      SpeciesProbCoeff.Add(AcadianSpecies.RedMaple, new[] { 3.0145913, 0.088261805, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 }); //MR
      SpeciesProbCoeff.Add(AcadianSpecies.SugarMaple, new[] { 3.0651522, 0.107116534, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 }); //MS
      SpeciesProbCoeff.Add(AcadianSpecies.MountainMaple, new[] { 1.8355216, - 0.003411077, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.YellowBirch, new[] { 3.1872959, 0.075122445, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.WhiteBirch, new[] { 3.0080489, 0.048717527, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.GrayBirch, new[] { 2.0653444, 0.030842541, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.AmericanBeech, new[] { 3.1631768, 0.036174431, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.WhiteAsh, new[] { 2.2194271, 0.155865186, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.BlackAsh, new[] { 3.3298065, 0.02834248, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.Tamarack, new[] { 3.5211132, 0.012630573, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.EasternHophornbeam, new[] { 2.3124351, 0.149428949, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.JackPine, new[] { 2.1108178, 0.114558967, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.WhiteSpruce, new[] { 2.9969766, 0.044192531, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.BlackSpruce, new[] { 3.7870742, 0.017342605, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.RedPine, new[] { 2.3338154, 0.129259498, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.RedSpruce, new[] { 3.1262676, 0.055531579, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 }); //RS_ME seems random
      SpeciesProbCoeff.Add(AcadianSpecies.WhitePine, new[] { 2.4354733, 0.099003277, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.BalsamPoplar, new[] { 0.7235296, 0.17620315, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.BigtoothAspen, new[] { 2.0669927, 0.077050921, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.QuakingAspen, new[] { 1.4682897, 0.096153651, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.PinCherry, new[] { 1.2558156, 0.060619066, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.BlackCherry, new[] { 1.1590956, 0.109137373, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.RedOak, new[] { 1.9885271, 0.158919082, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.WhiteCedar, new[] { 3.8268095, 0.045554015, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 });
      SpeciesProbCoeff.Add(AcadianSpecies.EasternHemlock, new[] { 3.693218, 0.07508272, - 0.0009065866, - 0.02443119, 3.402583, - 0.3117192, 0.01430542 }); //coefficents missing in paper for EH, so we will use IH (Acadian Hemlock)


      // Each modelled species is passed to AssignSurrogateParameters against this table before the
      // table is stored. The lookups by t.Species then use the table as it stands after this pass.
      foreach (var species in MainModel.Species)
      {
        AcadianSpecies.AssignSurrogateParameters((AcadianSpecies)species, SpeciesProbCoeff);
      }
      this.SpeciesProbCoeff = SpeciesProbCoeff;
    }

    #endregion

    #region public functions

    /// <summary>
    /// Predicts probability of mortality.
    /// </summary>
    /// <param name="stand">stand containing trees</param>
    public override void SetBackgroundRates(AcadianStand stand)
    {
      // BAG30 is computed once and shared by the stand equation and every tree equation.
      double standBAG30 = GetBAgRD30(stand, MinDBH);
      double standProb = PredictStandProbability(stand, standBAG30, MinDBH);

      //There is no ticking presumbably because its integrated into this changing mortality models think the point is its integrated w/ ticking 
      int eventYears = -1;
      // In random mode the stand probability becomes a number of event years. Zero means no
      // mortality this cycle, so every tree gets rate 0 and the tree equation is skipped. In
      // deterministic mode eventYears keeps -1 and is never read.
      if (MainModel.IsRandom)
      {
        //calc' the stands prob' of mortality.
        eventYears = stand.GetStochasticEventYears(standProb);

        //This is an answer to a stand level probability of mortality. If its zero, we are done.
        if (eventYears == 0)
        {
          foreach (var pr in stand.Trees)
          {
            pr.MortalityRate = 0;
          }
          return;
        }
      }

      // Both measures come from the after-cut stand and are computed once, outside the tree loop.
      double qmd = stand.Calc(StandMeasure.QmDBH, MinDBH, CycleStage.AfterCut);
      double ba = stand.Calc(StandMeasure.BA, MinDBH, CycleStage.AfterCut);

      foreach (var t in stand.Trees)
      {
        double probability = PredictTreeProbability(t, qmd, ba, standBAG30);

        // Deterministic mode multiplies the tree probability by the stand probability. In random
        // mode the stand level enters only through eventYears.
        if (!MainModel.IsRandom)
        {
          probability *= standProb;
        }

        // Trees at or above 90% of their species' MaxDBH get at least 0.05. The floor is applied
        // after stand scaling and before the stochastic step; for example, MaxDBH 60 brings in the
        // floor from DBH 54.
        if (t.DBH >= t.Species.MaxDBH * 0.9)
        {
          probability = Math.Max(probability, 0.05);
        }

        if (MainModel.IsRandom)
        {
          probability = t.GetStochasticMortalityRate(probability, eventYears);
        }

        t.MortalityRate = probability;
      }
    }

    #endregion

    #region private functions

    /// <summary>
    /// Predicts Stand probability of mortality
    /// </summary>
    /// <param name="stand">Stand containing trees</param>
    /// <param name="standBAG30">The stand ba g30.</param>
    /// <param name="minDBH">The minimum dbh.</param>
    /// <returns></returns>
    public double PredictStandProbability(AcadianStand stand, double standBAG30, double minDBH)
    {
      double standQMD = stand.Calc(StandMeasure.QmDBH, minDBH, CycleStage.AfterCut);
      // Returns 0 when no tree reaches minDBH, which leaves QMD at zero. This happens before the
      // zone lookup.
      if (standQMD == 0) { return 0; }

      //intercept, QMD, CCF, BAG30, BA, BF, IH
      double standBA = stand.Calc(StandMeasure.BA, minDBH, CycleStage.AfterCut);
      GetBA_BF_IH(stand, out double standBAbf, out double standBAih, minDBH);
      var StandProbCoeff = this.StandProbCoeff[stand.Zone];

      // Index 2 multiplies QMD squared. The logistic turns the sum into a probability: eqn 0 gives
      // 0.5, and eqn -2 gives about 0.119.
      double eqn = StandProbCoeff[0] +
                   StandProbCoeff[1] * standQMD +
                   StandProbCoeff[2] * Math.Pow(standQMD, 2) +
                   StandProbCoeff[3] * standBAG30 +
                   StandProbCoeff[4] * standBA +
                   StandProbCoeff[5] * standBAbf +
                   StandProbCoeff[6] * standBAih;
      return Math.Exp(eqn) / (1 + Math.Exp(eqn));
    }

    /// <summary>
    /// Predicts tree probability of mortality
    /// </summary>
    /// <param name="t">Tree to look at.</param>
    /// <param name="standQMD">The stand qmd.</param>
    /// <param name="standBA">The stand ba.</param>
    /// <param name="standBAG30">The stand bag30.</param>
    /// <returns></returns>
    public double PredictTreeProbability(AcadianTree t, double standQMD, double standBA, double standBAG30)
    {
      double[] SpeciesProbCoeff = this.SpeciesProbCoeff[t.Species];

      // eqn is a survival logit, and the method returns one minus its logistic value. For example,
      // eqn 3 gives survival 0.953 and mortality 0.047. The relative-size term divides DBH by the
      // stand QMD passed in.
      double eqn = SpeciesProbCoeff[0] +
        SpeciesProbCoeff[1] * t.DBH +
        SpeciesProbCoeff[2] * t.DBH * t.DBH +
        SpeciesProbCoeff[3] * t.BAL_AfterCut +
        SpeciesProbCoeff[4] * standBAG30 +
        SpeciesProbCoeff[5] * (t.DBH / standQMD) +
        SpeciesProbCoeff[6] * standBA;
      return 1 - (Math.Exp(eqn) / (1 + Math.Exp(eqn)));
    }


    /// <summary>
    /// Gets the b ag r d30.
    /// </summary>
    /// <param name="stand">Stand containing trees</param>
    /// <param name="minDBH">The minimum dbh.</param>
    /// <returns></returns>
    private static double GetBAgRD30(AcadianStand stand, double minDBH)
    {
      // Sums the stem-weighted basal-area increment of the largest trees until their cumulative
      // relative density reaches 0.3. TakeWhile stops at the first tree below minDBH, so Trees
      // must be ordered by descending DBH. A stand that never reaches 0.3 contributes every tree
      // at or above minDBH.
      double baIncrBy30 = 0;
      double stems;
      double relativeDensity;
      double cumDensity = 0;

      //because we are backing into it, we need to walk the trees from largest to smallest.
      foreach (var t in stand.Trees.TakeWhile(t => t.DBH >= minDBH))
      {
        stems = t.StemsAfterCut();
        relativeDensity = GetRelativeDensity_Ducey(t) * stems;
        cumDensity += relativeDensity;

        if (cumDensity < 0.3)
        {
          baIncrBy30 += t.BAIncrement() * stems;
        }
        else if (cumDensity == 0.3)
        {
          baIncrBy30 += (t.BAIncrement() * stems);
          break;
        }
        else
        {
          // The tree that crosses 0.3 counts only for the share of its density that fits under
          // 0.3. With 0.25 before and 0.10 added, 0.5 of its increment counts. relativeDensity is
          // positive here, because the total before this tree was below 0.3.
          var percentInCalc = (0.3 - (cumDensity - relativeDensity)) / relativeDensity;
          baIncrBy30 += (t.BAIncrement() * stems) * percentInCalc;
          break;
        }
      }

      return baIncrBy30;
    }

    /// <summary>
    /// Gets the ba_bf and ba_ih.
    /// </summary>
    /// <param name="baBF">basal area in BF</param>
    /// <param name="baIH">basal area in Intolerant Hardwoods</param>
    /// <param name="minDBH">The minimum dbh.</param>
    private static void GetBA_BF_IH(AcadianStand stand, out double baBF, out double baIH, double minDBH)
    {
      // Balsam fir is the only gymnosperm counted; other gymnosperms never reach the hardwood
      // list. Hardwoods whose code is in the list add to baIH. Both sums weight BA by stems after
      // cut and, like GetBAgRD30, rely on descending DBH order.
      baBF = 0;
      baIH = 0;

      foreach (var t in stand.Trees.TakeWhile(t => t.DBH >= minDBH))
      {
        if (t.Species.IsGymnosperm)
        {
          if (t.Species == AcadianSpecies.BalsamFir) { baBF += t.BA * t.StemsAfterCut(); }
          continue;
        }

        if (t.Species.Code == PlantCodes.AspenSpecies ||    //761
            t.Species.Code == PlantCodes.Paper_White_Birch || //379
            t.Species.Code == PlantCodes.Yellow_Birch ||     //372
            t.Species.Code == PlantCodes.Gray_White_Birch ||  //375
            t.Species.Code == PlantCodes.QAspen ||              //741 
            t.Species.Code == PlantCodes.Cottonwood ||          //742
            t.Species.Code == PlantCodes.BigtoothAspen ||       //743
            t.Species.Code == PlantCodes.BalsamPoplar ||        //746
            t.Species.Code == PlantCodes.BlackCherry ||      //762
            t.Species.Code == PlantCodes.BlackCherry2 ||       //763
            t.Species.Code == PlantCodes.IHCherry ||      //837
            t.Species.Code == PlantCodes.RedMaple ||          //316
            t.Species.Code == PlantCodes.SilverMaple          //317
        )
        {
          baIH += t.BA * t.StemsAfterCut(); continue;
        }
      }
    }

    /// <summary>
    /// Gets the relative density of a tree
    /// </summary>
    /// <param name="t">Tree to look at.</param>
    /// <returns></returns>
    private static double GetRelativeDensity_Ducey(ITree t)
    {
      // Gives the relative density of one stem. Specific gravity 0.5 and DBH 25 give 0.00124, so
      // about 242 such stems make up the 0.3 used by GetBAgRD30.
      return (0.00015 + 0.00218 * t.Species.Wood_SG_Dry) * Math.Pow(t.DBH / 25, 1.6);
    }
    #endregion
  }
}
