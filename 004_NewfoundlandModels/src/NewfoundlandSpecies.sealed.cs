/*
 * Defines the fixed set of tree species for the Newfoundland variant as static singletons. Each
 * one carries upper limits on diameter, height and their annual increments, plus an ordered list
 * of surrogate plant codes. The static constructor builds all eighteen instances and wraps them in
 * one TreeSpeciesList exposed as List, which NewfoundlandStandModel returns as the variant's
 * species. It then registers six named groups in that list by species key. Two delegate properties
 * let other code attach per-species predictors for diameter increment and mortality rate.
 */
using SOLTAZO.CommonModels;
using System.Collections.Generic;

namespace SOLTAZO.NewfoundlandModels
{
	public sealed class NewfoundlandSpecies : TreeSpecies
	{
		public static NewfoundlandSpecies BalsamFir { get; private set; }
		public static NewfoundlandSpecies Tamarack { get; private set; }
		public static NewfoundlandSpecies NorwaySpruce { get; private set; }
		public static NewfoundlandSpecies WhiteSpruce { get; private set; }
		public static NewfoundlandSpecies BlackSpruce { get; private set; }
		public static NewfoundlandSpecies RedSpruce { get; private set; }
		public static NewfoundlandSpecies JackPine { get; private set; }
		public static NewfoundlandSpecies RedPine { get; private set; }
		public static NewfoundlandSpecies WhitePine { get; private set; }
		public static NewfoundlandSpecies OtherSoftwood { get; private set; }
		public static NewfoundlandSpecies RedMaple { get; private set; }
		public static NewfoundlandSpecies YellowBirch { get; private set; }
		public static NewfoundlandSpecies WhiteBirch { get; private set; }
		public static NewfoundlandSpecies BalsamPoplar { get; private set; }
		public static NewfoundlandSpecies QuakingAspen { get; private set; }
		public static NewfoundlandSpecies OtherHardwood { get; private set; }
		public static NewfoundlandSpecies Alder { get; private set; }
		public static NewfoundlandSpecies Unknown { get; private set; }
		public static TreeSpeciesList List { get; private set; }

		/// <summary>
		/// Applies one shared set of default limits to any species. It also sets stump height and
		/// top diameter, which the surrogate-aware constructor below does not assign.
		/// </summary>
		internal NewfoundlandSpecies(string key, PlantCodes plantCode) : base(key, plantCode)
		{
			MaxDBH = 83f;
			MaxHeight = 32f;
			MaxDBHIncrement = 1f;
			MaxHeightIncrement = 1f;
			StumpHeight = 0.1524f;
			TopDiameter = 7.62f;
		}

		/// <summary>
		/// Each double limit is narrowed to float. Surrogates are appended in the given order to
		/// the base Surrogates list; a null list adds none.
		/// </summary>
		internal NewfoundlandSpecies(string key, PlantCodes plantCode, double maxDBH, double maxHT, double maxDBHI, double maxHTI,
			IList<PlantCodes> surrogates) : base(key, plantCode)
		{
			MaxDBH = (float)maxDBH;
			MaxHeight = (float)maxHT;
			MaxDBHIncrement = (float)maxDBHI;
			MaxHeightIncrement = (float)maxHTI;
			if (surrogates != null) { Surrogates.AddRange(surrogates); }
		}

		/// <summary>
		/// Per-tree diameter-increment predictor. Nothing in this class assigns it, so it stays
		/// null until other code sets it, and invoking it while null throws.
		/// </summary>
		internal System.Func<NewfoundlandTree, double> PredictDBHI { get; set; }

		/// <summary>
		/// Per-tree mortality-rate predictor with the same rule: it is null until set elsewhere.
		/// </summary>
		internal System.Func<NewfoundlandTree, double> PredictMortalityRate { get; set; }

		/// <summary>
		/// Construction order matters here. A species whose surrogates read another instance's
		/// Code, as WhiteSpruce reads BlackSpruce.Code, must be built after that instance.
		/// Otherwise the static property is still null and the access throws. Species built later
		/// are named by raw PlantCodes instead, as NorwaySpruce does with PICRUB before RedSpruce
		/// exists.
		/// </summary>
		static NewfoundlandSpecies()
		{
			BalsamFir = new NewfoundlandSpecies(key:"BF", plantCode:PlantCodes.ABIBAL, maxDBH:70, maxHT:28, maxDBHI:1.3f, maxHTI:1, surrogates:null);
			BlackSpruce = new NewfoundlandSpecies(key:"BS", plantCode:PlantCodes.PICMAR, maxDBH:70, maxHT:30, maxDBHI:1.3f, maxHTI:1, surrogates:null);
			// Surrogate lists keep their order. NorwaySpruce, for example, lists white spruce,
			// then red spruce, then black spruce.
			WhiteSpruce = new NewfoundlandSpecies(key:"WS", plantCode:PlantCodes.PICGLA, maxDBH:75, maxHT:35, maxDBHI:1.3f, maxHTI:1, surrogates: new List<PlantCodes>() { BlackSpruce.Code });
			NorwaySpruce = new NewfoundlandSpecies(key:"NS", plantCode:PlantCodes.PICABI, maxDBH:75, maxHT:35, maxDBHI:1.3f, maxHTI:1, surrogates: new List<PlantCodes>() { WhiteSpruce.Code, PlantCodes.PICRUB, BlackSpruce.Code });
			RedSpruce = new NewfoundlandSpecies(key:"RS", plantCode:PlantCodes.PICRUB, maxDBH:85, maxHT:35, maxDBHI:1.3f, maxHTI:1, surrogates: new List<PlantCodes>() { BlackSpruce.Code });
			JackPine = new NewfoundlandSpecies(key:"JP", plantCode:PlantCodes.PINBAN, maxDBH:56, maxHT:30, maxDBHI:1.3f, maxHTI:1.2f, surrogates: new List<PlantCodes>() { PlantCodes.PINRES, PlantCodes.PINSTR });
			RedPine = new NewfoundlandSpecies(key:"RP", plantCode:PlantCodes.PINRES, maxDBH:100, maxHT:35, maxDBHI:1.75f, maxHTI:1.2f, surrogates: new List<PlantCodes>() { JackPine.Code, PlantCodes.PINSTR });
			WhitePine = new NewfoundlandSpecies(key:"WP", plantCode:PlantCodes.PINSTR, maxDBH:150, maxHT:40, maxDBHI:1.75f, maxHTI:1.2f, surrogates: null);
			Tamarack = new NewfoundlandSpecies(key:"TL", plantCode:PlantCodes.LARLAR, maxDBH:75, maxHT:35, maxDBHI:1.3f, maxHTI:1.2f, surrogates: new List<PlantCodes>() { JackPine.Code });
			OtherSoftwood = new NewfoundlandSpecies(key:"OS", plantCode:PlantCodes.CONIFER, maxDBH:75, maxHT:30, maxDBHI:1.3f, maxHTI:1, surrogates: new List<PlantCodes>() { BlackSpruce.Code });
			WhiteBirch = new NewfoundlandSpecies(key:"WB", plantCode:PlantCodes.BETPAP, maxDBH:100, maxHT:28, maxDBHI:1.3f, maxHTI:1, surrogates: null);
			YellowBirch = new NewfoundlandSpecies(key:"YB", plantCode:PlantCodes.BETALL, maxDBH:150, maxHT:30, maxDBHI:1.3f, maxHTI:1.0f, surrogates: new List<PlantCodes>() { WhiteBirch.Code });
			BalsamPoplar = new NewfoundlandSpecies(key:"BP", plantCode:PlantCodes.POPBAL, maxDBH:85, maxHT:35, maxDBHI:1.3f, maxHTI:1.2f, surrogates: new List<PlantCodes>() { PlantCodes.POPSPP, PlantCodes.POPTRE });
			QuakingAspen = new NewfoundlandSpecies(key:"TA", plantCode:PlantCodes.POPTRE, maxDBH:85, maxHT:35, maxDBHI:1.3f, maxHTI:1.2f, surrogates: new List<PlantCodes>() { PlantCodes.POPSPP });
			RedMaple = new NewfoundlandSpecies(key:"RM", plantCode:PlantCodes.ACERUB, maxDBH:94, maxHT:30, maxDBHI:1.3f, maxHTI:1.0f, surrogates: new List<PlantCodes>() { WhiteBirch.Code });
			OtherHardwood = new NewfoundlandSpecies(key:"OH", plantCode:PlantCodes.DECIDU, maxDBH:100, maxHT:30, maxDBHI:1.3f, maxHTI:1.0f, surrogates: new List<PlantCodes>() { WhiteBirch.Code });
			Alder = new NewfoundlandSpecies(key:"AL", plantCode:PlantCodes.ALDEX, maxDBH:25, maxHT:15, maxDBHI:0.5f, maxHTI:1.0f, surrogates: new List<PlantCodes>() { WhiteBirch.Code });
			// Unknown is built last because its surrogates read both Alder.Code and
			// WhiteBirch.Code.
			Unknown = new NewfoundlandSpecies(key:"XX", plantCode:PlantCodes.UNDPCD, maxDBH:50, maxHT:18, maxDBHI:1.3f, maxHTI:1.0f, surrogates: new List<PlantCodes>() { Alder.Code, WhiteBirch.Code });

			// All eighteen instances are listed here. BalsamFir, OtherSoftwood, OtherHardwood,
			// Alder and Unknown end up in no group below.
			List = new TreeSpeciesList(new List<TreeSpecies>()
				{
					BalsamFir,
					NorwaySpruce, WhiteSpruce, BlackSpruce, RedSpruce, JackPine, RedPine, WhitePine,
					Tamarack, OtherSoftwood, RedMaple, YellowBirch, WhiteBirch, BalsamPoplar, QuakingAspen, OtherHardwood,
					Alder, Unknown
				});

			// Groups store species Key strings rather than instances; SpruceSpecies, for example,
			// receives "RS", "BS", "WS" and "NS".
			List.Groups.Update("SpruceSpecies", RedSpruce.Key, BlackSpruce.Key, WhiteSpruce.Key, NorwaySpruce.Key);
			List.Groups.Update("LarchSpecies", Tamarack.Key);
			List.Groups.Update("PineSpecies", JackPine.Key, RedPine.Key, WhitePine.Key);
			List.Groups.Update("MapleSpecies", RedMaple.Key);
			List.Groups.Update("BirchSpecies", YellowBirch.Key, WhiteBirch.Key);
			List.Groups.Update("PoplarSpecies", BalsamPoplar.Key, QuakingAspen.Key);
		}
	}
}
