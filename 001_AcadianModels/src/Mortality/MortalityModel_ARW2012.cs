/*
 * Computes each tree's background mortality probability from a logistic equation. The equation
 * joins a shared coefficient set with species offsets for diameter, diameter squared and crown
 * ratio. The constructor builds the per-species table, passes each species of the main model to
 * AssignSurrogateParameters with it, then stores it. SetBackgroundRates runs Predict for every
 * tree of a stand and writes MortalityRate. When the main model is random, that rate first goes
 * through the tree's stochastic adjustment.
 */
using System;
using SOLTAZO.CommonModels;

namespace SOLTAZO.AcadianModels.Mortality
{
  //ARW2012: Weiskittel, A.R., Wagner, R.G. 2012. Relating black spruce and balsam fir basal area increment to climatic indices in Maine, USA. Forestry. 85(3). 381-393.
  /// <summary>
  /// ARW2012: Acadian background mortality based off Weiskittel and Wagner 2012.
  /// </summary>
  /// <seealso cref="AcadianModels.Mortality.BaseMortalityModel" />
  internal sealed class MortalityModel_ARW2012 : BaseMortalityModel
  {
    /// <summary>
    /// Element 0 is the intercept; elements 1 to 3 are summed with the species entries for DBH, DBH
    /// squared and crown ratio; elements 4 to 6 multiply the climate index, the tree CCFL value and
    /// the stand CCF.
    /// </summary>
    readonly double[] Coeff_A;
    /// <summary>
    /// Three entries per species, for DBH, DBH squared and crown ratio, looked up by TreeSpecies in
    /// Predict.
    /// </summary>
    readonly TreeSpeciesCoefficients SpeciesCoeff_B;

    public MortalityModel_ARW2012(AcadianStandModel parent) : base(parent)
    {
      // Seven values are required, since Predict reads indices 0 through 6.
      Coeff_A = new double[] { 3.0536626, -
              0.1262034, 0.0108326, -0.9491197, 0.0208503, -0.0376284, 0.0372049 };

      //Coefficients for B in J'=A_1 + B_1*DBH_J + B_2*DBH_J^2 + B_3*CR_J + A_2*CI + A_3*CCFLoss_J + A_4*CCFLoss_stand

      var SpeciesCoeff = new TreeSpeciesCoefficients(MainModel.Species.Count);

      //Notes      COVID --> covered in A_2
      //         JEZST --> covered in A_2
      //         JEZLA --> covered in A_2
      SpeciesCoeff.Add(AcadianSpecies.AmericanBeech,
          new[] { 0.08802761, -0.010567458, 0.568634485 });
      SpeciesCoeff.Add(AcadianSpecies.AmericanElm,
          new[] { 0.009596332, -0.009133307, 0.843500943 });
      SpeciesCoeff.Add(AcadianSpecies.Apple,
          new[] { 0.157320092, -0.010870984, -1.61415502 });
      SpeciesCoeff.Add(AcadianSpecies.BlackAsh,
          new[] { 0.160272432, -0.012268315, -0.104859669 });
      SpeciesCoeff.Add(AcadianSpecies.BlackCherry,
          new[] { 0.069699234, -0.006879134, -1.284299225 });
      SpeciesCoeff.Add(AcadianSpecies.BalsamFir,
          new[] { 0.065038841, -0.010622429, 0.898499618 });
      SpeciesCoeff.Add(AcadianSpecies.BalsamPoplar,
          new[] { -0.009750623, 0.00043499, -1.002711963 });
      SpeciesCoeff.Add(AcadianSpecies.BlackSpruce,
          new[] { 0.112971424, -0.011618563, 1.806395887 });
      SpeciesCoeff.Add(AcadianSpecies.BigtoothAspen,
          new[] { 0.223128397, -0.01220759, -2.055670745 });
      SpeciesCoeff.Add(AcadianSpecies.AmericanBasswood,
          new[] { -0.188661918, 0.006405374, 1.460547796 });
      SpeciesCoeff.Add(AcadianSpecies.EasternHemlock,
          new[] { -0.60095693, 0.050403512, 4.804796969 });
      SpeciesCoeff.Add(AcadianSpecies.GreenAsh,
          new[] { 0.306312799, -0.01392435, -2.371917976 });
      SpeciesCoeff.Add(AcadianSpecies.GrayBirch,
          new[] { 0.175776042, -0.015147429, -1.271885556 });
      SpeciesCoeff.Add(AcadianSpecies.EasternHophornbeam,
          new[] { 0.318064091, -0.017028625, -1.509328583 });
      SpeciesCoeff.Add(AcadianSpecies.JackPine,
          new[] { -0.060046636, 0.000642809, 1.314957184 });
      SpeciesCoeff.Add(AcadianSpecies.MountainAsh,
          new[] { 0.071303016, -0.008857089, -0.652307976 });
      SpeciesCoeff.Add(AcadianSpecies.NorwaySpruce,
          new[] { -0.532447839, 0.040971673, 2.816334541 });
      SpeciesCoeff.Add(AcadianSpecies.WhiteBirch,
          new[] { 0.167588746, -0.012216381, -0.313819764 });
      SpeciesCoeff.Add(AcadianSpecies.PinCherry,
          new[] { 0.091383365, -0.011864497, -1.531863956 });
      SpeciesCoeff.Add(AcadianSpecies.QuakingAspen,
          new[] { 0.131753473, -0.009552333, -1.859900087 });
      SpeciesCoeff.Add(AcadianSpecies.RedMaple,
          new[] { 0.226756198, -0.0126829, -0.510839597 });
      SpeciesCoeff.Add(AcadianSpecies.RedPine,
          new[] { 0.283724761, -0.011649785, -2.186346928 });
      SpeciesCoeff.Add(AcadianSpecies.RedOak,
          new[] { 0.029705887, 0.000508946, -0.515424042 });
      SpeciesCoeff.Add(AcadianSpecies.RedSpruce,
          new[] { -1.539917106, 0.109162694, 11.42359245 });
      SpeciesCoeff.Add(AcadianSpecies.SugarMaple,
          new[] { 0.236975106, -0.012448616, -0.524140672 });
      SpeciesCoeff.Add(AcadianSpecies.StripedMaple,
          new[] { 0.086924656, -0.013697013, -0.413915546 });
      SpeciesCoeff.Add(AcadianSpecies.SilverMaple,
          new[] { -0.178934485, 0.014268378, 0.582152024 });
      SpeciesCoeff.Add(AcadianSpecies.Tamarack,
          new[] { 0.176525259, -0.012635978, -0.708295769 });
      SpeciesCoeff.Add(AcadianSpecies.WhiteAsh,
          new[] { 0.267390279, -0.01218566, -1.449592891 });
      SpeciesCoeff.Add(AcadianSpecies.WhiteCedar,
          new[] { 0.138118039, -0.011270591, 1.637564514 });
      SpeciesCoeff.Add(AcadianSpecies.Willow,
          new[] { 0.071267643, -0.009564861, -2.173400385 });
      SpeciesCoeff.Add(AcadianSpecies.WhiteOak,
          new[] { -0.031561205, 0.003210687, -0.830978598 });
      SpeciesCoeff.Add(AcadianSpecies.WhitePine,
          new[] { -1.348725458, 0.121922135, 5.137642293 });
      SpeciesCoeff.Add(AcadianSpecies.WhiteSpruce,
          new[] { 0.181537799, -0.0121628, -0.415812696 });
      SpeciesCoeff.Add(AcadianSpecies.YellowBirch,
          new[] { 0.191354263, -0.011809686, -0.258124522 });


      // Runs over the main model's species before the table is stored, so the field receives the
      // table as AssignSurrogateParameters leaves it.
      foreach (var species in MainModel.Species)
      {
        AcadianSpecies.AssignSurrogateParameters((AcadianSpecies)species, SpeciesCoeff);
      }

      SpeciesCoeff_B = SpeciesCoeff;
    }

        #region public functions

        /// <summary>
        ///   Predicts probability of mortality.
        /// </summary>
        /// <param name="stand">model object</param>
        public override void SetBackgroundRates(AcadianStand stand)
    {
      // Predict is evaluated per tree; with IsRandom the deterministic probability is handed to
      // GetStochasticMortalityRate and its result is stored instead.
      foreach (var t in stand.Trees)
      {
        t.MortalityRate = MainModel.IsRandom ? t.GetStochasticMortalityRate(Predict(t)) : Predict(t);
      }
    }

    public double Predict(AcadianTree tree)
    {
      // Gathers the tree's DBH, crown ratio and CCFL after cutting, plus its stand's climate index
      // and CCF after cutting, in the order the full overload expects.
      return
        Predict(tree.Species,
          tree.DBH,
          tree.CrownRatio,
          (double)tree.CCFL_AfterCut,
          tree.Stand.ClimateIndex,
          tree.Stand.CCF_AfterCut);
    }

    /// <summary>
    /// Returns 1 minus the logistic of LHS, so a higher LHS means lower mortality: LHS 0 gives 0.5,
    /// and LHS 2 gives 1 - 7.389/8.389 = 0.119.
    /// </summary>
    public double Predict(TreeSpecies species, double dbh, double crownRatio, double treeAC_CCFL,
        double climateIndex, double standAC_CCF)
    {
      var Coeff_B = SpeciesCoeff_B[species];

      // Species offsets shift the shared slopes; for balsam fir the DBH slope is -0.1262034 +
      // 0.065038841 = -0.061164559.
      var LHS = Coeff_A[0] +
                (Coeff_A[1] + Coeff_B[0]) * dbh +
                (Coeff_A[2] + Coeff_B[1]) * Math.Pow(dbh, 2) +
                (Coeff_A[3] + Coeff_B[2]) * crownRatio +
                Coeff_A[4] * climateIndex +
                Coeff_A[5] * treeAC_CCFL +
                Coeff_A[6] * standAC_CCF;

            double mortalityProbability = 1 -
                (Math.Exp(LHS) /
                 (1 + Math.Exp(LHS)));

            // When LHS is large enough that Math.Exp overflows to infinity, infinity divided by
            // infinity gives NaN. A non-negative LHS there means near-certain survival, so
            // mortality becomes 0; a negative one gives 1.
            if (double.IsNaN(mortalityProbability))
            {
                if (LHS >= 0)
                    mortalityProbability = 0;
                else
                    mortalityProbability = 1.0;
            }

            return mortalityProbability;
    }

    #endregion
  }
}
