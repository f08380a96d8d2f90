using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Stocking;
using System.Linq;

namespace SOLTAZO.NewfoundlandModels
{
	/// <summary>NewfoundlandStand combines tree List objects with site, condition, and optional input values to offer
	/// spatial bounds for analysis and simulation of forest dynamics.</summary>
	public sealed class NewfoundlandStand : SOLTAZO.CommonModels.Stand<NewfoundlandStandModel, NewfoundlandStand, NewfoundlandTree>
	{
		/// <summary>Newfoundland model District. Districts = 2,4-26. Default = 4.</summary>
		[Commandable("Newfoundland model District. Districts = 2,4-26. Default = 4.")]
		[DataBind(DefaultValue = 4)]
		public int District { get; set; }

		/// <summary>Gets a value indicating whether this site is in Labrador (else Newfoundland).</summary>
		public bool IsLabrador => District >= 19;
		// Districts 19-26 are Labrador.

		/// <summary>Newfoundland and Labrador mean annual temperature. Ranges from -2 to 7 degrees C. Default = 3.</summary>
		[Commandable("Newfoundland and Labrador mean annual temperature. Ranges from -2 to 7 degrees C. Default = 3.")]
		[DataBind(DefaultValue = 3)]
		public double MAT { get; set; }

		/// <summary>Newfoundland model site index. Ranges from 2-22m. Default = 12.</summary>
		[Commandable("Newfoundland model site index. Ranges from 2-22m. Default = 12.")]
		[DataBind(DefaultValue = 12)]
		public double  SiteIndex { get; set; }

		/// <summary>Newfoundland model 'actual' site group (true[-1] = High,Good, false[0] = Moderate,Poor). Default = true.</summary>
		[Commandable("Newfoundland model 'actual' site group (true[-1] = High,Good, false[0] = Moderate,Poor). Default = true.")]
		[DataBind(DefaultValue = true)]
		public bool IsGoodSite { get; set; }

		/// <summary>Newfoundland model ecoregion is 'barren' indicator. Default = false.</summary>
		[Commandable("Newfoundland model ecoregion is 'barren' indicator. Default = false.")]
		[DataBind(DefaultValue = false)]
		public bool IsBarren { get; set; }

		/// <summary>Management type group. May influence growth and mortality rates.</summary>
		[Commandable("Management type group. May influence growth and mortality rates.")]
		[DataBind(DefaultValue = NewfoundlandManagement.None)]
		public NewfoundlandManagement Management { get; set; }

		/// <summary>Newfoundland model Climate Index. Index ranges from 0-45. <seealso href="http://www.umaine.edu/cfru/publications/AR_2010_web.pdf"/></summary>
		[Commandable("Newfoundland model Climate Index. Index ranges from 0-45. \r\n                       See also: http://www.umaine.edu/cfru/publications/AR_2010_web.pdf")]
		[DataBind(DefaultValue = 13)]
		public double  ClimateIndex { get; set; }

		/// <summary>Biomass Growth Index. <seealso href="http://www.forusresearch.com/bgi.php"/>
		/// Variant default = 2,500 (lowered from 3,500 in Acadian forest).</summary>
		[Commandable("Biomass Growth Index. \r\n                       Variant default = 2,500 (lowered from 3,500 in Acadian forest). \r\n                       See also: http://www.forusresearch.com/bgi.php")]
		[DataBind(DefaultValue = 3000)]
		public double  BGI { get; set; }

		/// <summary>
		/// Only District, SiteIndex, BGI and ClimateIndex are assigned here. The other site
		/// properties keep whatever values they already hold.
		/// </summary>
		protected override void Initialize()
		{
			District = 4;
			SiteIndex = 12.0;
			BGI = 2500;

			ClimateIndex = 10;
		}

		/// <summary>
		/// The 1 cm SDI line comes from the builder with an ALine of 0.85. A positive Model.ALine
		/// replaces it; zero or a negative value leaves 0.85 in place.
		/// </summary>
		protected override IStockingLimit GetStockingRelationship()
		{
			var limit = NewfoundlandStockingLineBuilder.GetMaxStandDensityRelationship_1cm(this);
			if (Model.ALine > 0.0)
			{
				limit.ALine = Model.ALine;
			}
			return limit;
		}

		protected override void SelfThin()
		{
			// Self-thinning is skipped only when both tests hold: at most 10,000 stems and basal
			// area at most 40 × ALine, which is 34 with ALine 0.85. Exceeding either one runs it.
			if ((Density <= 10000.0) && (BasalArea <= 40.0 * Model.ALine))
			{
				// Don't run self thinning if the stand is low density (e.g., exotic plantations).
				return;
			}

			base.SelfThin();

			var sd = NewfoundlandStockingLineBuilder.GetMaxStandDensityRelationship_8p5cm(this);
			var ba = NewfoundlandStockingLineBuilder.GetMaxBasalAreaRelationship(this);
			if (Model.ALine > 0.0)
			{
				sd.ALine = Model.ALine;
				// The basal-area line stays 0.10 above the SDI line. With ALine 0.85 it becomes
				// 0.95, the same value the builder sets by default.
				ba.ALine = Model.ALine + 0.10;
			}

			// The 8.5 cm SDI limit is enforced first, then the basal-area limit.
			sd.Enforce(this);
			ba.Enforce(this);
		}

		/// <summary>
		/// Lorey's height here is the mean of predicted heights for trees of at least 9 cm DBH,
		/// each weighted by BA × Stems. Nothing is computed when those trees have no basal area.
		/// </summary>
		internal void DebugOutput_PredictedLoreysHeight()
		{
			double sumBA = 0.0, sumCrossProduct = 0.0;
			foreach (var tree in Trees.Where(t => t.DBH >= 9.0))
			{
				double ht = Model.HeightModel.PredictHeight(tree);

				sumBA += tree.BA * tree.Stems;
				sumCrossProduct += (ht * tree.BA * tree.Stems);
			}

			if (sumBA > 0.0)
			{
				double output = sumCrossProduct / sumBA;
			}
		}
	}
}
