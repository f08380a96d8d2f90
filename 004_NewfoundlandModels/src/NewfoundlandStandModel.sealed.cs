/*
 * Wires the Newfoundland variant into the generic stand-model framework. It supplies the species
 * list, constructs the height, crown, diameter-growth, height-growth, mortality, ingrowth, volume
 * and budworm sub-models, and answers the framework's per-tree predictions by delegating to them.
 * Crown ratio and crown widths are computed here from the crown sub-model's height-to-base
 * prediction and its per-species power-curve parameters. PredictStandDynamics runs one cycle in a
 * fixed order: increments, then background mortality rates, then optional ingrowth, then optional
 * budworm disturbance.
 */
using SOLTAZO.AcadianModels.Disturbance;
using SOLTAZO.CommonModels;
using SOLTAZO.NewfoundlandModels.Crown;
using SOLTAZO.NewfoundlandModels.DiameterGrowth;
using SOLTAZO.NewfoundlandModels.Height;
using SOLTAZO.NewfoundlandModels.HeightGrowth;
using SOLTAZO.NewfoundlandModels.Ingrowth;
using SOLTAZO.NewfoundlandModels.Mortality;
using SOLTAZO.NewfoundlandModels.Volume;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SOLTAZO.NewfoundlandModels
{
	/// <summary>
	/// StandModel(s) are the building blocks of production models in the SOLTAZO.Core framework.
	/// They specify which models will be used for some part of an analysis.
	/// They perform the necessary operations to bind the model to each tree and call the
	/// model-specific methods.
	/// A polymorphic interface would not suffice - our implementation requires 'double dispatch'
	/// and two levels of type specificity.
	/// </summary>
	public sealed class NewfoundlandStandModel : StandModel<NewfoundlandStandModel, NewfoundlandStand, NewfoundlandTree>
	{
		protected override TreeSpeciesList InitializeVariantSpecies()
		{
			return NewfoundlandSpecies.List;
		}

		/// <summary>
		/// Sub-models are built after the disclaimer is printed and receive this instance. Switch
		/// and PredictStandDynamics dereference them, so they need this method to have run first.
		/// </summary>
		protected override void InitializeVariantModels()
		{
			Console.WriteLine("-----------------NL Variant Disclaimer and Additional License Terms of Use-----------------------------------------------------");
			Console.WriteLine(" The Newfoundland & Labrador (NL) Variant is in it's testing stage and should not be used for management planning or decision making.");
			Console.WriteLine(" The NL Variant software and calibration has not been tested for accuracy by the Newfoundland and Labrador government to date.");
			Console.WriteLine(" This calibration has not been endorsed by DORVETEC Research or the NL governement for use in forest management planning.");
			Console.WriteLine(" The NL Variant is to be used for software and calibration testing only.");
			Console.WriteLine(" Those developing publications about or referencing the Newfoundland & Labrador Variant must at this time get permission from the Newfoundland and Labrador government.");
			Console.WriteLine("----------------------------------------------------------------------------------------------------------------------------");

			IsRandom = false;
			LimitStocking = true;
			IngrowthOn = true;
			// NewfoundlandStand copies this value onto its stocking lines whenever it is above
			// zero. It also scales the basal-area threshold below which self-thinning is skipped:
			// 40 × 0.85 = 34.
			ALine = 0.85; // max stocking

			HeightModel = new NewfoundlandHeightModel(this);
			Crown = new NewfoundlandCrownModel(this);
			DiameterGrowth = new NewfoundlandDBHGrowthModel(this);
			HeightGrowth = new NewfoundlandHeightGrowthModel(this);
			Mortality = new NewfoundlandMortalityModel(this);
			Ingrowth = new NewfoundlandIngrowthModel(this);
			Volume = new HonerVolume_N_X_242_122();

			/*.Disturbance ----------------------------------------------------------------*/
			SBW = new SbwDisturbance();
		}

		#region settings or features
		/// <summary>
		/// Smallest diameter this variant works with; it matches the 1 cm threshold of the stand's
		/// main stocking line.
		/// </summary>
		public override double MinDBH => 1.0;

		#endregion settings or features

		#region calibration sets
		public enum NewfoundlandCalibrationSets
		{
			Default
		}

		/// <summary>Switches all available tree models, where possible, to an alternate calibration.</summary>
		[Commandable("Switches all available tree models, where possible, to an alternate calibration.")]
		public void Switch([Description("Calibration set name: 0) DEFAULT, 1) Newfoundland, 2) STAMAN")] NewfoundlandCalibrationSets calibrationSet)
		{
			// VariantException is rethrown unchanged so the unknown-set error is not wrapped
			// twice. Any other exception, such as the NullReferenceException that follows if
			// HeightModel is not a NewfoundlandHeightModel, is wrapped with the set name.
			try
			{
				switch (calibrationSet)
				{
					// Only Default is handled. Any other value, such as an integer cast to the
					// enum, falls to the default branch and throws.
					case NewfoundlandCalibrationSets.Default:
						Mortality.ModelType = NewfoundlandMortalityModel.MortalityModelTypes.NL_CRH2024;
						DiameterGrowth.ModelType = NewfoundlandDBHGrowthModel.DBHIModelTypes.CRH2024;
						HeightGrowth.ModelType = NewfoundlandHeightGrowthModel.HeightGrowthModelTypes.StaticCRH2024;
						(HeightModel as NewfoundlandHeightModel).ModelType = NewfoundlandHeightModel.HeightModelTypes.CRH2024;
						break;

					default:
						throw new VariantException("Unknown model calibration set: '{0}'.", calibrationSet);
				}
			}
			catch (VariantException) { throw; }
			catch (Exception ex)
			{
				throw new VariantException("Failed to initialize a model within calibration set '{0}'.", ex, calibrationSet);
			}
		}
		#endregion calibration sets

		#region sub-models
		/// <summary>Newfoundland Crown model(s).</summary>
		[Commandable("Newfoundland Crown model(s).")]
		public NewfoundlandCrownModel Crown { get; private set; }

		/// <summary>Newfoundland diameter growth model(s).</summary>
		[Commandable("Newfoundland diameter growth model(s).")]
		public NewfoundlandDBHGrowthModel DiameterGrowth { get; private set; }

		/// <summary>Newfoundland height growth model(s).</summary>
		[Commandable("Newfoundland height growth model(s).")]
		public NewfoundlandHeightGrowthModel HeightGrowth { get; private set; }

		/// <summary>Newfoundland mortality model(s).</summary>
		[Commandable("Newfoundland mortality model(s).")]
		public NewfoundlandMortalityModel Mortality { get; private set; }

		/// <summary>Newfoundland ingrowth model(s).</summary>
		[Commandable("Newfoundland ingrowth model(s).")]
		public NewfoundlandIngrowthModel Ingrowth { get; private set; }

		/// <summary>Newfoundland volume model.</summary>
		[Commandable("Newfoundland volume model.")]
		public HonerVolume_N_X_242_122 Volume { get; private set; }

		/// <summary>Acadian variant spruce budworm disturbance model interface.</summary>
		[Commandable("Acadian variant spruce budworm disturbance model interface.")]
		public SbwDisturbance SBW { get; private set; }
		#endregion sub-models

		#region public methods

		/// <summary>
		/// This variant always throws here instead of estimating a missing diameter, so input trees
		/// need measured DBH.
		/// </summary>
		public override double PredictDBH(NewfoundlandTree tree) => throw new NotImplementedException("Missing DBHs cannot be predicted by SOLTAZO.NewfoundlandModel");

		/// <summary>
		/// Ratio is 1 minus height to crown base over total height. For example, height 20 with
		/// base 8 gives 0.6. A zero height yields an infinite or NaN result from the double
		/// division, not an exception.
		/// </summary>
		public override double PredictCrownRatio(NewfoundlandTree tree)
		{
			// since crownbase is modeled... and crownration calculates crownbase again...
			return 1.0 - Crown.PredictHeightToBase(tree) / tree.Height;
		}

		/// <summary>
		/// Open-grown width is a power curve a·dbh^b with per-species parameters. For example, a =
		/// 1.5, b = 0.5 and dbh 16 give 1.5 × 4 = 6. The site argument is not read.
		/// </summary>
		public override double PredictOpenCrownWidth(TreeSpecies species, double dbh, NewfoundlandStand site)
		{
			double[] values = Crown.OpenGrownWidth_SpeciesParams[species];
			return values[0] * Math.Pow(dbh, values[1]);
		}

		/// <summary>
		/// Returns the quotient of the open-grown width over the forest-grown width, both taken at
		/// the current DBH. For example, 6 over 4 gives 1.5.
		/// </summary>
		public override double PredictCrownWidth(NewfoundlandTree tree)
		{
			double[] params_ = Crown.ForestGrownWidth_SpeciesParams[tree.Species];
			double openCrownWidth = PredictOpenCrownWidth(species: tree.Species, dbh: tree.DBH, site: tree.Stand);
			double forestCrownWidth = params_[0] * Math.Pow(tree.DBH, params_[1]);
			return openCrownWidth / forestCrownWidth;
		}

		/// <summary>
		/// Same quotient as PredictCrownWidth, but both curves use the diameter projected to the
		/// end of the cycle.
		/// </summary>
		public override double PredictCrownWidth_AtCycleEnd(NewfoundlandTree tree)
		{
			double[] params_ = Crown.ForestGrownWidth_SpeciesParams[tree.Species];
			// By dbh.
			double dbhEnd = tree.DBH_AtCycleEnd();
			double openCrownWidth = PredictOpenCrownWidth(species: tree.Species, dbh: dbhEnd, site: tree.Stand);
			double forestCrownWidth = params_[0] * Math.Pow(dbhEnd, params_[1]);
			return openCrownWidth / forestCrownWidth;
		}

		/// <summary>
		/// Any failure in the volume model is rethrown as VariantException carrying the tree in its
		/// message.
		/// </summary>
		public override double PredictVolume(NewfoundlandTree tree, bool merchantable)
		{
			try { return Volume.GetVolume(tree: tree, merchantable: merchantable, atCycleEnd: false); }
			catch (Exception ex) { throw new VariantException("Failed to predict volume for tree:\r\n\t{0}", ex, tree); }
		}

		/// <summary>
		/// Differs from PredictVolume only by asking the volume model for end-of-cycle values.
		/// </summary>
		public override double PredictVolume_AtCycleEnd(NewfoundlandTree tree, bool merchantable)
		{
			try { return Volume.GetVolume(tree: tree, merchantable: merchantable, atCycleEnd: true); }
			catch (Exception ex) { throw new VariantException("Failed to predict volume for tree:\r\n\t{0}", ex, tree); }
		}

		/// <summary>
		/// Recruits are added only after increments and mortality rates have been set for the trees
		/// already present when this call starts. Budworm disturbance runs last, after recruitment.
		/// </summary>
		public override void PredictStandDynamics(NewfoundlandStand stand)
		{
			DiameterGrowth.SetIncrements(stand);
			HeightGrowth.SetIncrements(stand);
			foreach (var tree in stand.Trees) { tree.CrownHeightIncrement = Crown.PredictAnnualIncrement(tree); }

			Mortality.SetBackgroundRates(stand);

			if (IngrowthOn)
			{
				List<NewfoundlandTree> ingrowth = Ingrowth.GetIngrowth(stand);
				stand.AddRecruit(ingrowth);
			}

			if (SBW.Active)
			{
				// The notice is sent only on cycle 0, while disturbance is applied on every cycle
				// that SBW is active.
				if (stand.Cycle == 0) { Dispatch.Message(string.Format("Spruce budworm disturbance is active.")); }
				SBW.Disturb(stand);
			}
		}
		#endregion methods
	}
}
