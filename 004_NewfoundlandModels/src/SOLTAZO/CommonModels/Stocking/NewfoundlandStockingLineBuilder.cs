namespace SOLTAZO.CommonModels.Stocking
{
	/// <summary>Stocking lines for Newfoundland model(s).</summary>
	public static class NewfoundlandStockingLineBuilder
	{
		/// <summary>Gets the relationship for stocking a stand to some maximum.</summary>
		/// <param name="stand">A stand instance.</param>
		/// <returns>A new IStockingLimit instance.</returns>
		public static AdditiveStandDensityIndex GetMaxStandDensityRelationship_1cm(IStand stand)
		{
			// With no basal area at or above 1 cm, the mean is NaN, the test fails and maxSDI
			// falls back to 1000. A mean SG of 0.4 gives 702.1 − 2558.4 + 3107.6 ≈ 1251.3.
			double ssg = GetMeanSpecificGravity(stand, minDBH: 1.0);

			double r = ssg > 0.0 ?

				// SDImax regression = m + c(A) + c(A)^2
				+ 4388.4 * System.Math.Pow(ssg, 2.0) - 6396.0 * ssg + 3107.6 : 1000.0;

			var line = new AdditiveStandDensityIndex(minDBH: 1.0, maxSDI: r, baseQMD: 25.0, slope: -1.6) { ALine = 0.85 };

			return line;
		}

		/// <summary>Gets the relationship for stocking a stand to some maximum.</summary>
		/// <param name="stand">A stand instance.</param>
		/// <returns>A new IStockingLimit instance.</returns>
		public static AdditiveStandDensityIndex GetMaxStandDensityRelationship_8p5cm(IStand stand)
		{
			double ssg = GetMeanSpecificGravity(stand, minDBH: 8.5);

			// A mean SG of 0.4 gives 995.7 − 3134.1 + 3238.0 ≈ 1099.6; NaN gives 1000.
			double r = ssg > 0.0 ?

				// SDImax regression = m + c(A) + c(A)^2
				+ 6223.1 * System.Math.Pow(ssg, 2.0) - 7835.2 * ssg + 3238.0 : 1000.0;

			var line = new AdditiveStandDensityIndex(minDBH: 8.5, maxSDI: r, baseQMD: 25.0, slope: -1.6) { ALine = 0.85 };

			return line;
		}

		/// <summary>Gets the relationship for stocking a stand to some maximum.</summary>
		/// <param name="stand">A stand instance.</param>
		/// <returns>A new IStockingLimit instance.</returns>
		public static BasalAreaStockingLine GetMaxBasalAreaRelationship(IStand stand)
		{
			double ssg = GetMeanSpecificGravity(stand, minDBH: 1.0);

			// A mean SG of 0.4 gives 58.7 − 176.1 + 171.0 ≈ 53.6; NaN gives 50.
			double r = ssg > 0.0 ?

				// BAmax = m + c(A) + c(A)^2
				+ 367.04 * System.Math.Pow(ssg, 2) - 440.17 * ssg + 170.99 : 50.0;

			var line = new BasalAreaStockingLine(minDBH: 1.0, maxBA: r) { ALine = 0.95 };

			return line;
		}

		/// <summary>Gets the basal-area-weighted mean stand specific gravity (from each species' Wood_SG_Dry).</summary>
		/// <param name="stand">A stand instance.</param>
		/// <param name="minDBH">Minimum diameter (at breast height) for a tree to be considered in the calculation.</param>
		/// <returns>Mean specific gravity for the stand.</returns>
		private static double GetMeanSpecificGravity(IStand stand, double minDBH)
		{
			double sumSG = 0.0, sumBA = 0.0;

			foreach (var tree in stand.GetTrees())
			{
				if (!(tree.DBH >= minDBH)) { break; } // the trees are ordered by DBH, so this is valid.

				// PINRES always contributes a specific gravity of 0.30 in place of its species
				// value.
				if (tree.Species == PlantCodes.PINRES) { sumSG += tree.BA * tree.Stems * 0.30; }
				else
				{
					sumSG += tree.BA * tree.Stems * tree.Species.Wood_SG_Dry;
				}
				sumBA += tree.BA * tree.Stems;
			}

			// Returns NaN, not zero, when no tree qualifies. Callers treat any mean that is not
			// above zero as missing.
			return sumBA > 0.0 ? sumSG / sumBA : double.NaN;
		}
	}
}
