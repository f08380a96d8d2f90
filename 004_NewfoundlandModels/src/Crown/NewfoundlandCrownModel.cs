/*
 * Predicts, for Newfoundland trees, the height to the crown base and a yearly crown change, using
 * per-species coefficient tables. The constructor stores the stand model and builds all tables at
 * once from the stand's species list, so that list must already be set. Height to base and
 * recession both use exponential regressions of tree size and competition (CCF, BAL), and
 * recession also uses shade tolerance. The width tables hold an intercept and a square-root-of-DBH
 * coefficient per species. Stand species missing from a width table get a conifer or broadleaf
 * default, chosen by IsGymnosperm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLTAZO.CommonModels;

namespace SOLTAZO.NewfoundlandModels.Crown
{
	public sealed class NewfoundlandCrownModel
	{
		/// <summary>
		/// Stand model whose species list sizes and fills the coefficient tables; it is read during
		/// construction.
		/// </summary>
		private readonly IStandModel ParentModel;

		public NewfoundlandCrownModel(IStandModel parent)
		{
			this.ParentModel = parent;
			// Must come after the assignment above, because every table builder reads
			// ParentModel.Species.
			InitializeParams();
		}

		internal TreeSpeciesCoefficients HeightToBase_SpeciesParams { get; set; }
		internal TreeSpeciesCoefficients OpenGrownWidth_SpeciesParams { get; set; }
		internal TreeSpeciesCoefficients ForestGrownWidth_SpeciesParams { get; set; }
		/// <summary>
		/// One coefficient set for all species; species differences enter only through
		/// ShadeTolerance.
		/// </summary>
		internal double[] Recession_Params { get; private set; }


		#region Regression Parameters

		private void InitializeParams()
		{
			HeightToBase_SpeciesParams = GetParams_HeightToBase(ParentModel.Species);
			OpenGrownWidth_SpeciesParams = GetParams_OpenCrownWidth(ParentModel.Species);
			ForestGrownWidth_SpeciesParams = GetParams_CrownWidth(ParentModel.Species);
			Recession_Params = GetParams_CrownRecession();
		}
		private static TreeSpeciesCoefficients GetParams_HeightToBase(TreeSpeciesList species)
		{
			// Rows differ only in the intercept, and the five slope terms are the same for every
			// species.
			var result = new TreeSpeciesCoefficients(species.Count)
			{ //each species: index, intercept, DBH, Height, DBH/Height, log(CCF + 1), log(BAL + 1)
				{NewfoundlandSpecies.BalsamFir, new double[] {  0.384285699, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
				{NewfoundlandSpecies.BalsamPoplar, new double[] {  0.153977579, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
				{NewfoundlandSpecies.BlackSpruce, new double[] {  0.062928555, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
				{NewfoundlandSpecies.JackPine, new double[] {  0.019917083, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
				{NewfoundlandSpecies.NorwaySpruce, new double[] {  1.246252766, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
				{NewfoundlandSpecies.WhiteBirch, new double[] {  0.109753923, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
				{NewfoundlandSpecies.QuakingAspen, new double[] {  0.351533757, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
				{NewfoundlandSpecies.RedMaple, new double[] {  0.088221799, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
				{NewfoundlandSpecies.RedPine, new double[] {  0.140181262, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
				{NewfoundlandSpecies.RedSpruce, new double[] {  0.169391735, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
				{NewfoundlandSpecies.Tamarack, new double[] {  -0.013307105, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
				{NewfoundlandSpecies.WhitePine, new double[] {  0.144014883, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
				{NewfoundlandSpecies.WhiteSpruce, new double[] {  0.390975538, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
				{NewfoundlandSpecies.YellowBirch, new double[] {  0.293935064, 0.00636, -0.02288,  0.08232, -0.01701, -0.01701 } },
			};			//use "Acadian" parameters of similar species
			// After the fourteen explicit rows are in place, each species in the stand list is
			// passed with the table to AssignSurrogateParameters.
			foreach (var item in species)
			{
				NewfoundlandSpecies.List.AssignSurrogateParameters(item, result);
			}
			return result;
		}
		private static TreeSpeciesCoefficients GetParams_OpenCrownWidth(TreeSpeciesList species)
		{
			var result = new TreeSpeciesCoefficients(species.Count)
			{ //each species: index, intercept, SQRT(DBH)
			  { NewfoundlandSpecies.BalsamFir, new double[] {  1.37,  0.572 } },
			  { NewfoundlandSpecies.BlackSpruce, new double[] {   0.535, 0.742 } },
			  { NewfoundlandSpecies.WhiteBirch, new double[] {   1.48, 0.623 } },
			  { NewfoundlandSpecies.QuakingAspen, new double[] {   1.31, 0.586 } },
			  { NewfoundlandSpecies.RedMaple, new double[] {   2.17, 0.491 } },
			  { NewfoundlandSpecies.RedSpruce, new double[] {    1.8,  0.461 } },
			  { NewfoundlandSpecies.WhitePine, new double[] {    1.24,  0.585 } },
			  { NewfoundlandSpecies.WhiteSpruce, new double[] {   1.5, 0.496 } },
			  { NewfoundlandSpecies.YellowBirch, new double[] {   4.04, 0.308 } },
			};			//use "Acadian" parameters of similar species
			foreach (var item in species)
			{
				// Species already in the table keep their own row. Any other stand species gets a
				// generic pair chosen by IsGymnosperm, so lookups for the stand's species find a
				// row.
				if (!result.ContainsKey(item))
				{
					if (item.IsGymnosperm)
						result.Add(item, new double[] { 1.597128571, 0.513957143 });
					else
						result.Add(item, new double[] { 2.24262, 0.462653333 });
				}
			}
			return result;
		}
		private static TreeSpeciesCoefficients GetParams_CrownWidth(TreeSpeciesList species)
		{
			var result = new TreeSpeciesCoefficients(species.Count)
			{ //each species: index, intercept, SQRT(DBH)
			  { NewfoundlandSpecies.BalsamFir, new double[] {   1.49,	0.105 } },
			  { NewfoundlandSpecies.BlackSpruce, new double[] {   1, 0.174 } },
			  { NewfoundlandSpecies.WhiteBirch, new double[] {    2.1,-0.035 } },
			  { NewfoundlandSpecies.QuakingAspen, new double[] {   2.65,-0.157 } },
			  { NewfoundlandSpecies.RedMaple, new double[] {   2.63, -0.132 } },
			  { NewfoundlandSpecies.RedSpruce, new double[] {  4.33, -0.264 } },
			  { NewfoundlandSpecies.WhitePine, new double[] {     1,  0.147 } },
			  { NewfoundlandSpecies.WhiteSpruce, new double[] {   2.09, -0.069 } },
			  { NewfoundlandSpecies.YellowBirch, new double[] {   4.23, -0.294 } },
			};			//use "Acadian" parameters of similar species
			foreach (var item in species)
			{
				// Same fallback rule as the open-grown table, but with defaults for forest-grown
				// width.
				if (!result.ContainsKey(item))
				{
					if (item.IsGymnosperm)
						result.Add(item, new double[] { 2.3276, 0.027842857 });
					else
						result.Add(item, new double[] { 2.79282, -0.090113333 });
				}
			}
			return result;
		}
		private static double[] GetParams_CrownRecession()
		{
			// Order matters, because PredictAnnualIncrement reads index 0 as the intercept, then
			// log(CrownRatio + 0.01), log(CCF_AfterCut + 1), ShadeTolerance squared,
			// ShadeTolerance × CrownRatio and log(1.01 − CrownRatio).
			return new double[] { 2.862601, -2.29777, -0.27199, -0.01976, 0.245808, -0.5015956 };
		}
		#endregion

		#region Predict Crown Features

		public double PredictHeightToBase(NewfoundlandTree tree)
		{
			var B = HeightToBase_SpeciesParams[tree.Species];
			// CR is the exponential of a linear predictor, so it is always positive. The terms
			// follow the table's coefficient order, and Height must be nonzero for the DBH/Height
			// term.
			double CR = Math.Exp(B[0] + B[1] * tree.DBH + B[2] * tree.Height + B[3] * (tree.DBH / tree.Height) + B[4] * Math.Log(tree.Stand.CCF + 1.0) + B[5] * Math.Log(tree.BAL + 1));
			// Dividing by 1 + CR keeps the result between 0 and Height; for example, Height 10 and
			// CR 1 give a base at 5.
			return tree.Height / (1.0 + CR); //regression predicts relative height to base
		}
		public double PredictAnnualIncrement(NewfoundlandTree tree)
		{
			var B = Recession_Params;
			// Crown length (Height × CrownRatio) extended by this period's height increment.
			double CR_t = tree.Height * tree.CrownRatio + tree.HeightIncrement;
			// The result is always above 1, and CrownRatio must stay above -0.01 and below 1.01
			// for both logarithms to be defined.
			double CR_t1 = 1 + Math.Exp(B[0] + B[1] * Math.Log(tree.CrownRatio + 0.01) + B[2] * Math.Log(tree.Stand.CCF_AfterCut + 1) + B[3] * Math.Pow(tree.Species.ShadeTolerance, 2) + B[4] * tree.Species.ShadeTolerance * tree.CrownRatio + B[5] * Math.Log(1.01 - tree.CrownRatio));
			double crownDelta = CR_t / CR_t1; //predicts the effect of height increment on crown.  Negative values mean it's getting longer
			// Positive results are capped at a tenth of the crown length; for example, CrownLength
			// 5 and crownDelta 0.7 give 7 > 5, so 0.5 is returned.
			if (crownDelta > 0 && 10 * crownDelta > tree.CrownLength()) return tree.CrownLength() / 10.0;
			return crownDelta;
		}
		#endregion
	}
}
