/*
 * Builds the Acadian variant's catalogue of tree species and the site-index arithmetic that goes
 * with it. The static constructor creates one shared instance per species. Each instance gets
 * diameter and height limits and an ordered list of surrogate plant codes. The constructor then
 * registers every instance in List and names species groups by two-letter key. GetSurrogates
 * resolves those codes through List, and AssignSurrogateParameters and GetSurrogate use it to
 * borrow coefficients from the first related species that has them. GetSiteIndex sends five
 * conifers to a bisection on Kershaw height curves and all other species to closed-form Carmean
 * equations, with NaN marking any species or age that cannot be handled.
 */
using SOLTAZO.CommonModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.AcadianModels
{
	/// <summary>
	/// Class that represents each tree species.
	/// </summary>
	public sealed class AcadianSpecies : TreeSpecies
	{
		/// <summary>
		/// Gives a species the default limits (maximum diameter 150, height 40, diameter increment
		/// 1.36, height increment 1.0) and adds no surrogates. The static constructor does not use
		/// this overload; every species there passes its own limits through the seven-argument one.
		/// </summary>
		internal AcadianSpecies(string key, PlantCodes plantCode) :
			base(key, plantCode)
		{
			this.MaxDBH = 150.0F;
			this.MaxHeight = 40.0F;
			this.MaxDBHIncrement = 1.36F;
			this.MaxHeightIncrement = 1.0F;
		}

		/// <summary>
		/// Narrows each double limit to float and appends the surrogate codes in the order given.
		/// That order is the fallback priority later used by AssignSurrogateParameters and
		/// GetSurrogate. A null list adds nothing, so species such as balsam fir, white pine, red
		/// maple and sugar maple are never given a fallback here.
		/// </summary>
		internal AcadianSpecies(string key, PlantCodes plantCode, double maxDBH,
			double maxHT, double maxDBHI, double maxHTI, IList<PlantCodes> surrogates)
			: base(key, plantCode)
		{
			this.MaxDBH = (float)maxDBH;
			this.MaxHeight = (float)maxHT;
			this.MaxDBHIncrement = (float)maxDBHI;
			this.MaxHeightIncrement = (float)maxHTI;
			if (surrogates != null)
			{
				this.Surrogates.AddRange(surrogates);
			}
		}

		/// <summary>
		/// Diameter-increment predictor for a tree of this species. The static constructor does not
		/// assign it, so as a Func property it stays null until set elsewhere, and invoking it
		/// while null throws NullReferenceException.
		/// </summary>
		internal Func<AcadianTree, double> PredictDBHI { get; set; }

		/// <summary>
		/// Mortality-rate predictor, with the same null default as PredictDBHI: it must be assigned
		/// before any tree of this species is evaluated.
		/// </summary>
		internal Func<AcadianTree, double> PredictMortalityRate { get; set; }

		/// <summary>
		/// Registry holding every instance the static constructor builds. It is assigned once,
		/// after all species exist, and GetSurrogates relies on it to turn stored plant codes back
		/// into instances.
		/// </summary>
		public static TreeSpeciesList List { get; private set; }

		/// <summary>
		/// Each static species property holds the single shared instance made in the static
		/// constructor; the private setters leave that constructor as the only place they are
		/// assigned.
		/// </summary>
		public static AcadianSpecies BalsamFir { get; private set; }

		public static AcadianSpecies Larch { get; private set; }

		public static AcadianSpecies Tamarack { get; private set; }

		public static AcadianSpecies Spruce { get; private set; }

		public static AcadianSpecies NorwaySpruce { get; private set; }

		public static AcadianSpecies WhiteSpruce { get; private set; }

		public static AcadianSpecies BlackSpruce { get; private set; }

		public static AcadianSpecies RedSpruce { get; private set; }

		public static AcadianSpecies JackPine { get; private set; }

		public static AcadianSpecies RedPine { get; private set; }

		public static AcadianSpecies PitchPine { get; private set; }

		public static AcadianSpecies WhitePine { get; private set; }

		public static AcadianSpecies ScotchPine { get; private set; }

		public static AcadianSpecies WhiteCedar { get; private set; }

		public static AcadianSpecies EasternHemlock { get; private set; }

		public static AcadianSpecies OtherSoftwood { get; private set; }

		public static AcadianSpecies Boxelder { get; private set; }

		public static AcadianSpecies StripedMaple { get; private set; }

		public static AcadianSpecies RedMaple { get; private set; }

		public static AcadianSpecies SilverMaple { get; private set; }

		public static AcadianSpecies SugarMaple { get; private set; }

		public static AcadianSpecies MountainMaple { get; private set; }

		public static AcadianSpecies NorwayMaple { get; private set; }

		public static AcadianSpecies Alder { get; private set; }

		public static AcadianSpecies Serviceberry { get; private set; }

		public static AcadianSpecies YellowBirch { get; private set; }

		public static AcadianSpecies SweetBirch { get; private set; }

		public static AcadianSpecies WhiteBirch { get; private set; }

		public static AcadianSpecies GrayBirch { get; private set; }

		public static AcadianSpecies AmericanHornbeam { get; private set; }

		public static AcadianSpecies Hickory { get; private set; }

		public static AcadianSpecies ShagbarkHickory { get; private set; }

		public static AcadianSpecies Dogwood { get; private set; }

		public static AcadianSpecies Hawthorn { get; private set; }

		public static AcadianSpecies CommonPersimmon { get; private set; }

		public static AcadianSpecies AmericanBeech { get; private set; }

		public static AcadianSpecies Ash { get; private set; }

		public static AcadianSpecies WhiteAsh { get; private set; }

		public static AcadianSpecies BlackAsh { get; private set; }
		public static AcadianSpecies GreenAsh { get; private set; }

		public static AcadianSpecies Butternut { get; private set; }

		public static AcadianSpecies Apple { get; private set; }

		public static AcadianSpecies EasternHophornbeam { get; private set; }

		public static AcadianSpecies Poplar { get; private set; }

		public static AcadianSpecies BalsamPoplar { get; private set; }

		public static AcadianSpecies EasternCottonwood { get; private set; }

		public static AcadianSpecies BigtoothAspen { get; private set; }

		public static AcadianSpecies QuakingAspen { get; private set; }

		public static AcadianSpecies PinCherry { get; private set; }

		public static AcadianSpecies BlackCherry { get; private set; }

		public static AcadianSpecies ChokeCherry { get; private set; }

		public static AcadianSpecies Oak { get; private set; }

		public static AcadianSpecies WhiteOak { get; private set; }

		public static AcadianSpecies BurOak { get; private set; }

		public static AcadianSpecies RedOak { get; private set; }

		public static AcadianSpecies BlackOak { get; private set; }

		public static AcadianSpecies Willow { get; private set; }

		public static AcadianSpecies BlackWillow { get; private set; }

		public static AcadianSpecies MountainAsh { get; private set; }

		public static AcadianSpecies AmericanBasswood { get; private set; }

		public static AcadianSpecies Elm { get; private set; }

		public static AcadianSpecies AmericanElm { get; private set; }

		public static AcadianSpecies OtherHardwood { get; private set; }

		/// <summary>
		/// Catch-all entry keyed "XX" under PlantCodes._TREE. It has small-tree limits and a
		/// fallback chain of shrubby hardwoods that ends in red maple.
		/// </summary>
		public static AcadianSpecies Unknown { get; private set; }
        
		/// <summary>
		/// Runs once before any static member is first used, so List and every species property are
		/// ready before GetSurrogates or the site-index methods run. Surrogates are stored as
		/// PlantCodes rather than instances, so a species can name one that is built later in this
		/// block (Larch names Tamarack) without picking up a null reference.
		/// </summary>
		static AcadianSpecies()
		{
			// After the key and plant code, the arguments are MaxDBH, MaxHeight, MaxDBHIncrement
			// and MaxHeightIncrement, then the ordered surrogate list or null.
			BalsamFir = new AcadianSpecies("BF", PlantCodes.BalsamFir, 70.0, 28.0, 1.3, 1.0, null);
			Larch = new AcadianSpecies("LX", PlantCodes.Larch, 75.0, 35.0, 1.3, 1.2,
				new List<PlantCodes> { PlantCodes.Tamarack });
			Tamarack = new AcadianSpecies("TL", PlantCodes.Tamarack, 75.0, 35.0, 1.3, 1.2,
				new List<PlantCodes> { PlantCodes.Larch });
			Spruce = new AcadianSpecies("PI", PlantCodes.Spruce, 75.0, 35.0, 1.3, 1.0,
				new List<PlantCodes> { PlantCodes.RedSpruce, PlantCodes.WhiteSpruce, PlantCodes.BlackSpruce });
			NorwaySpruce = new AcadianSpecies("NS", PlantCodes.NorwaySpruce, 75.0, 35.0, 1.3, 1.0,
				new List<PlantCodes> { PlantCodes.WhiteSpruce, PlantCodes.Spruce, PlantCodes.RedSpruce });
			WhiteSpruce = new AcadianSpecies("WS", PlantCodes.WhiteSpruce, 75.0, 35.0, 1.3, 1.0,
				new List<PlantCodes> { PlantCodes.Spruce, PlantCodes.RedSpruce });
			BlackSpruce = new AcadianSpecies("BS", PlantCodes.BlackSpruce, 70.0, 30.0, 1.3, 1.0,
				new List<PlantCodes> { PlantCodes.Spruce, PlantCodes.RedSpruce });
			RedSpruce = new AcadianSpecies("RS", PlantCodes.RedSpruce, 85.0, 35.0, 1.3, 1.0,
				new List<PlantCodes> { PlantCodes.Spruce, PlantCodes.BlackSpruce });
			JackPine = new AcadianSpecies("JP", PlantCodes.JackPine, 56.0, 30.0, 1.3, 1.2,
				new List<PlantCodes> { PlantCodes.RedPine, PlantCodes.WhitePine });
			RedPine = new AcadianSpecies("RP", PlantCodes.RedPine, 100.0, 35.0, 1.75, 1.2,
				new List<PlantCodes> { PlantCodes.JackPine, PlantCodes.WhitePine });
			PitchPine = new AcadianSpecies("PP", PlantCodes.PitchPine, 100.0, 35.0, 1.75, 1.2,
				new List<PlantCodes> { PlantCodes.JackPine, PlantCodes.RedPine });
			WhitePine = new AcadianSpecies("WP", PlantCodes.WhitePine, 150.0, 40.0, 1.75, 1.2, null);
			ScotchPine = new AcadianSpecies("SP", PlantCodes.ScotchPine, 100.0, 35.0, 1.75, 1.2,
				new List<PlantCodes> { PlantCodes.RedPine, PlantCodes.JackPine });
			WhiteCedar = new AcadianSpecies("WC", PlantCodes.WhiteCedar, 100.0, 26.0, 1.3, 1.0, null);
			EasternHemlock = new AcadianSpecies("EH", PlantCodes.EasternHemlock, 101.0, 31.0, 1.3, 1.0,
				new List<PlantCodes> { PlantCodes.RedSpruce });
			OtherSoftwood = new AcadianSpecies("OS", PlantCodes.OtherSoftwood, 75.0, 30.0, 1.3, 1.0,
				new List<PlantCodes> { PlantCodes.WhiteCedar });
			// The small maples and shrubs share limits of 25 diameter and 18 height. Their
			// surrogate chains list other small species first and end in red maple, which has its
			// own parameters.
			Boxelder = new AcadianSpecies("BE", PlantCodes.Boxelder, 25.0, 18.0, 1.0, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.StripedMaple, PlantCodes.Alder, PlantCodes.ChokeCherry,
					PlantCodes.MountainMaple, PlantCodes.Serviceberry, PlantCodes.RedMaple
				});
			StripedMaple = new AcadianSpecies("ST", PlantCodes.StripedMaple, 25.0, 18.0, 1.0, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Alder, PlantCodes.MountainMaple, PlantCodes.ChokeCherry,
					PlantCodes.Serviceberry, PlantCodes.RedMaple
				});
			RedMaple = new AcadianSpecies("RM", PlantCodes.RedMaple, 94.0, 30.0, 1.3, 1.0, null);
			SilverMaple = new AcadianSpecies("SV", PlantCodes.SilverMaple, 94.0, 30.0, 1.3, 1.0,
				new List<PlantCodes> { PlantCodes.RedMaple });
			SugarMaple = new AcadianSpecies("SM", PlantCodes.SugarMaple, 150.0, 34.0, 1.3, 1.0, null);
			MountainMaple = new AcadianSpecies("MM", PlantCodes.MountainMaple, 25.0, 18.0, 1.0, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Alder, PlantCodes.ChokeCherry, PlantCodes.Serviceberry,
					PlantCodes.StripedMaple, PlantCodes.RedMaple
				});
			NorwayMaple = new AcadianSpecies("NM", PlantCodes.NorwayMaple, 94.0, 30.0, 1.3, 1.0,
				new List<PlantCodes> { PlantCodes.RedMaple });
			YellowBirch = new AcadianSpecies("YB", PlantCodes.YellowBirch, 150.0, 30.0, 1.3, 1.0, null);
			SweetBirch = new AcadianSpecies("SB", PlantCodes.SweetBirch, 150.0, 28.0, 1.3, 1.0,
				new List<PlantCodes> { PlantCodes.WhiteBirch });
			WhiteBirch = new AcadianSpecies("WB", PlantCodes.WhiteBirch, 100.0, 28.0, 1.3, 1.0, null);
			GrayBirch = new AcadianSpecies("GB", PlantCodes.GrayBirch, 37.0, 22.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.StripedMaple, PlantCodes.PinCherry, PlantCodes.WhiteBirch
				});
			AmericanHornbeam = new AcadianSpecies("AH", PlantCodes.AmericanHornbeam, 50.0, 23.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.EasternHophornbeam, PlantCodes.Oak, PlantCodes.RedOak,
					PlantCodes.SugarMaple, PlantCodes.RedMaple
				});
			EasternHophornbeam = new AcadianSpecies("HH", PlantCodes.EasternHophornbeam, 50.0, 23.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.AmericanHornbeam, PlantCodes.Oak, PlantCodes.RedOak,
					PlantCodes.SugarMaple, PlantCodes.RedMaple
				});
			Hickory = new AcadianSpecies("HI", PlantCodes.Hickory, 150.0, 30.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.ShagbarkHickory, PlantCodes.Oak, PlantCodes.RedOak,
					PlantCodes.SugarMaple, PlantCodes.RedMaple
				});
			ShagbarkHickory = new AcadianSpecies("SH", PlantCodes.ShagbarkHickory, 150.0, 30.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Hickory, PlantCodes.Oak, PlantCodes.RedOak,
					PlantCodes.SugarMaple, PlantCodes.RedMaple
				});
			// Shrub-sized species from here to CommonPersimmon get the smallest diameter increment
			// in the table, 0.5.
			Alder = new AcadianSpecies("AL", PlantCodes.Alder, 25.0, 15.0, 0.5, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Serviceberry, PlantCodes.MountainMaple, PlantCodes.ChokeCherry,
					PlantCodes.StripedMaple, PlantCodes.RedMaple
				});
			Serviceberry = new AcadianSpecies("SE", PlantCodes.Serviceberry, 25.0, 20.0, 0.5, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Hawthorn, PlantCodes.MountainMaple, PlantCodes.Alder, PlantCodes.ChokeCherry,
					PlantCodes.StripedMaple, PlantCodes.RedMaple
				});
			Dogwood = new AcadianSpecies("DW", PlantCodes.Dogwood, 15.0, 8.0, 0.5, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Hawthorn, PlantCodes.Serviceberry, PlantCodes.MountainMaple,
					PlantCodes.Alder, PlantCodes.ChokeCherry,
					PlantCodes.StripedMaple, PlantCodes.RedMaple
				});
			Hawthorn = new AcadianSpecies("HT", PlantCodes.Hawthorn, 25.0, 15.0, 0.5, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.MountainMaple, PlantCodes.Alder, PlantCodes.ChokeCherry,
					PlantCodes.StripedMaple, PlantCodes.RedMaple
				});
			CommonPersimmon = new AcadianSpecies("CP", PlantCodes.CommonPersimmon, 25.0, 18.0, 0.5, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Hawthorn, PlantCodes.Serviceberry, PlantCodes.MountainMaple,
					PlantCodes.Alder, PlantCodes.ChokeCherry,
					PlantCodes.StripedMaple, PlantCodes.RedMaple
				});
			Apple = new AcadianSpecies("AP", PlantCodes.Apple, 70.0, 15.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.MountainAsh, PlantCodes.Alder, PlantCodes.BlackAsh,
					PlantCodes.StripedMaple, PlantCodes.MountainMaple, PlantCodes.RedMaple
				});
			Butternut = new AcadianSpecies("BN", PlantCodes.Butternut, 100.0, 25.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Elm, PlantCodes.WhiteAsh, PlantCodes.Ash, PlantCodes.Poplar, PlantCodes.QuakingAspen
				});
			AmericanBeech = new AcadianSpecies("AB", PlantCodes.AmericanBeech, 150.0, 30.0, 1.3, 1.0,
				new List<PlantCodes> { PlantCodes.Oak, PlantCodes.RedOak, PlantCodes.SugarMaple, PlantCodes.RedMaple });
			Ash = new AcadianSpecies("AS", PlantCodes.Ash, 150.0, 30.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.WhiteAsh, PlantCodes.Poplar, PlantCodes.QuakingAspen
				});
			WhiteAsh = new AcadianSpecies("WA", PlantCodes.WhiteAsh, 150.0, 30.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Ash, PlantCodes.WhiteAsh, PlantCodes.Poplar, PlantCodes.QuakingAspen
				});
			BlackAsh = new AcadianSpecies("BA", PlantCodes.BlackAsh, 44.0, 25.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.PinCherry, PlantCodes.Ash, PlantCodes.WhiteAsh, PlantCodes.Poplar, PlantCodes.QuakingAspen
				});
			GreenAsh = new AcadianSpecies("GA", PlantCodes.GreenAsh, 150.0, 30.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Ash, PlantCodes.WhiteAsh, PlantCodes.Poplar, PlantCodes.QuakingAspen
				});
			Poplar = new AcadianSpecies("PO", PlantCodes.Poplar, 85.0, 35.0, 1.3, 1.2,
				new List<PlantCodes> { PlantCodes.Poplar, PlantCodes.QuakingAspen });
			// Balsam poplar, eastern cottonwood and bigtooth aspen fall back on Poplar first and
			// then QuakingAspen; all of them share the 85 by 35 limits and a 1.2 height increment.
			BalsamPoplar = new AcadianSpecies("BP", PlantCodes.BalsamPoplar, 85.0, 35.0, 1.3, 1.2,
				new List<PlantCodes> { PlantCodes.Poplar, PlantCodes.QuakingAspen });
			EasternCottonwood = new AcadianSpecies("EC", PlantCodes.EasternCottonwood, 85.0, 35.0, 1.3, 1.2,
				new List<PlantCodes> { PlantCodes.Poplar, PlantCodes.QuakingAspen });
			BigtoothAspen = new AcadianSpecies("BT", PlantCodes.BigtoothAspen, 85.0, 35.0, 1.3, 1.2,
				new List<PlantCodes> { PlantCodes.Poplar, PlantCodes.QuakingAspen });
			QuakingAspen = new AcadianSpecies("QA", PlantCodes.QuakingAspen, 85.0, 35.0, 1.3, 1.2,
				new List<PlantCodes> { PlantCodes.Poplar });
			// Surrogate order is a priority list, so for pin cherry black cherry is tried before
			// any maple or ash.
			PinCherry = new AcadianSpecies("PR", PlantCodes.PinCherry, 32.0, 20.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.BlackCherry, PlantCodes.StripedMaple, PlantCodes.Alder,
					PlantCodes.BlackAsh, PlantCodes.StripedMaple, PlantCodes.MountainMaple, PlantCodes.RedMaple
				});
			BlackCherry = new AcadianSpecies("BC", PlantCodes.BlackCherry, 60.0, 30.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.PinCherry, PlantCodes.WhiteAsh, PlantCodes.Ash,
					PlantCodes.Poplar, PlantCodes.QuakingAspen
				});
			ChokeCherry = new AcadianSpecies("CC", PlantCodes.ChokeCherry, 30.0, 20.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Alder, PlantCodes.MountainMaple, PlantCodes.BlackAsh,
					PlantCodes.StripedMaple, PlantCodes.GrayBirch, PlantCodes.RedMaple
				});
			Oak = new AcadianSpecies("OK", PlantCodes.Oak, 125.0, 30.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Oak, PlantCodes.RedOak, PlantCodes.SugarMaple, PlantCodes.RedMaple
				});
			WhiteOak = new AcadianSpecies("WO", PlantCodes.WhiteOak, 125.0, 30.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Oak, PlantCodes.RedOak, PlantCodes.SugarMaple, PlantCodes.RedMaple
				});
			BurOak = new AcadianSpecies("BR", PlantCodes.BurOak, 125.0, 30.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Oak, PlantCodes.RedOak, PlantCodes.SugarMaple, PlantCodes.RedMaple
				});
			RedOak = new AcadianSpecies("RO", PlantCodes.RedOak, 125.0, 30.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Oak, PlantCodes.SugarMaple, PlantCodes.RedMaple
				});
			BlackOak = new AcadianSpecies("BO", PlantCodes.BlackOak, 125.0, 30.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Oak, PlantCodes.RedOak, PlantCodes.SugarMaple, PlantCodes.RedMaple
				});
			Willow = new AcadianSpecies("WL", PlantCodes.Willow, 100.0, 20.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.BlackWillow, PlantCodes.Elm, PlantCodes.WhiteAsh,
					PlantCodes.Ash, PlantCodes.Poplar, PlantCodes.QuakingAspen
				});
			BlackWillow = new AcadianSpecies("BL", PlantCodes.BlackWillow, 100.0, 20.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Willow, PlantCodes.Elm, PlantCodes.WhiteAsh,
					PlantCodes.Ash, PlantCodes.Poplar, PlantCodes.QuakingAspen
				});
			MountainAsh = new AcadianSpecies("MA", PlantCodes.MountainAsh, 50.0, 18.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Apple, PlantCodes.BlackAsh, PlantCodes.StripedMaple, PlantCodes.RedMaple
				});
			AmericanBasswood = new AcadianSpecies("BW", PlantCodes.AmericanBasswood, 150.0, 30.0, 1.3, 1.0,
				new List<PlantCodes> { PlantCodes.RedOak, PlantCodes.Oak, PlantCodes.RedMaple });
			Elm = new AcadianSpecies("EL", PlantCodes.Elm, 150.0, 35.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.AmericanElm, PlantCodes.WhiteAsh, PlantCodes.Ash, PlantCodes.Poplar, PlantCodes.QuakingAspen
				});
			AmericanElm = new AcadianSpecies("AE", PlantCodes.AmericanElm, 150.0, 35.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.Elm, PlantCodes.WhiteAsh, PlantCodes.Ash, PlantCodes.Poplar, PlantCodes.QuakingAspen
				});
			OtherHardwood = new AcadianSpecies("OH", PlantCodes.OtherHardwood, 100.0, 30.0, 1.3, 1.0,
				new List<PlantCodes>
				{
					PlantCodes.RedOak, PlantCodes.Oak,
					PlantCodes.EasternHophornbeam, PlantCodes.RedMaple
				});
			// Key "XX" is the entry for trees whose species is not known, mapped to
			// PlantCodes._TREE.
			Unknown = new AcadianSpecies("XX", PlantCodes._TREE, 50.0, 18.0, 1.3, 1.0,
				new List<PlantCodes> {
					PlantCodes.MountainMaple, PlantCodes.Alder, PlantCodes.Serviceberry, PlantCodes.StripedMaple,
					PlantCodes.ChokeCherry, PlantCodes.GrayBirch, PlantCodes.RedMaple
				});

            // Every instance built above is listed here. GetSurrogates returns only codes that
            // List contains, so a species left out of this list could never serve as anyone's
            // surrogate.
            List = new TreeSpeciesList(new List<TreeSpecies>
            {
                BalsamFir, Larch, Tamarack, Spruce, NorwaySpruce, WhiteSpruce, BlackSpruce,
                RedSpruce, JackPine, RedPine, PitchPine, WhitePine, ScotchPine, WhiteCedar,
                EasternHemlock, OtherSoftwood, Boxelder, StripedMaple, RedMaple, SilverMaple,
                SugarMaple, MountainMaple, NorwayMaple, Alder, Serviceberry, YellowBirch,
                SweetBirch, WhiteBirch, GrayBirch, AmericanHornbeam, Hickory, ShagbarkHickory,
                Dogwood, Hawthorn, CommonPersimmon, AmericanBeech, Ash, WhiteAsh, BlackAsh,
                GreenAsh, Butternut, Apple, EasternHophornbeam, Poplar, BalsamPoplar,
                EasternCottonwood, BigtoothAspen, QuakingAspen, PinCherry, BlackCherry,
                ChokeCherry, Oak, WhiteOak, BurOak, RedOak, BlackOak, Willow, BlackWillow,
                MountainAsh, AmericanBasswood, Elm, AmericanElm, OtherHardwood, Unknown
            });

            // Groups are filled with the two-letter keys passed as the first constructor argument,
            // not with instances or plant codes.
            List.Groups.Update("SpruceSpecies", "PI", "RS", "BS", "WS", "NS");
            List.Groups.Update("LarchSpecies", "LX", "TL");
            List.Groups.Update("PineSpecies", "PI", "JP", "RP", "PP", "WP", "SP");
            List.Groups.Update("MapleSpecies", "BE", "ST", "RM", "MM", "SV", "SM", "RM", "NM");
            List.Groups.Update("BirchSpecies", "YB", "SB", "WB", "GB");
            List.Groups.Update("IronwoodSpecies", "AH", "HH");
            List.Groups.Update("HickorySpecies", "HI", "SH");
            List.Groups.Update("AshSpecies", "AS", "WA", "BA", "GA");
            List.Groups.Update("PoplarSpecies", "PO", "BP", "BT", "EC", "QA");
            List.Groups.Update("CherrySpecies", "PR", "BC", "CC");
            List.Groups.Update("OakSpecies", "OK", "WO", "BR", "RO", "BO");
            List.Groups.Update("WillowSpecies", "WL", "BL");
            List.Groups.Update("ElmSpecies", "EL", "AE");
        }

		/// <summary>
		/// Computes site index from height and age, using Kershaw equations for balsam fir, white, black
		/// and red spruce and jack pine, and Carmean equations for all other species.
		/// </summary>
		/// <param name="plantCode">
		/// Specifies the species for which site index will be computed.
		/// </param>
		/// <param name="height">
		/// A single predictor from which site index will be returned.  The units are meters.
		/// </param>
		/// <param name="age">
		/// A single predictor from which site index will be returned.  The units are years of total age,
		/// except if ageIsBreastHeight is set then units are breast-height age.
		/// </param>
		/// <param name="ageIsBreastHeight">
		/// Represents whether the age parameter represents total age or breast-height age.
		/// </param>
		/// <returns>
		/// A floating point value representing the site index.  If it could not be computed,
		/// the return value will be NaN.
		/// </returns>
		public static double GetSiteIndex(string plantCode, double height, double age, bool ageIsBreastHeight = false)
		{
			PlantCodes species;
			// An unrecognized code string yields NaN instead of throwing, the same NaN convention
			// the equations below use for unsupported input.
			if (!TryParsePlantCode(plantCode, out species))
			{
				return double.NaN;
			}
			// Only these five species take the Kershaw bisection. Every other code goes to the
			// Carmean table, which returns NaN itself for species without a coefficient row, such
			// as Spruce, Larch or Boxelder.
			switch (species)
			{
				case PlantCodes.BalsamFir:
				case PlantCodes.WhiteSpruce:
				case PlantCodes.BlackSpruce:
				case PlantCodes.RedSpruce:
				case PlantCodes.JackPine:
					return GetSiteIndex_Ker(species, height, age, ageIsBreastHeight);
				default:
					return GetSiteIndex_Carmean(species, height, age, ageIsBreastHeight);
			}
		}

		/// <summary>
		/// Computes site index from height and age using Kershaw equations.
		/// </summary>
		/// <param name="species">
		/// Specifies the species for which site index will be computed.
		/// </param>
		/// <param name="height">
		/// A single predictor from which site index will be returned.  The units are meters.
		/// </param>
		/// <param name="age">
		/// A single predictor from which site index will be returned.  The units are years of total age,
		/// except if ageIsBreastHeight is set then units are breast-height age.
		/// </param>
		/// <param name="ageIsBreastHeight">
		/// Represents whether the age parameter represents total age or breast-height age.
		/// </param>
		/// <returns>
		/// A floating point value representing the site index.  If it could not be computed,
		/// the return value will be NaN.
		/// </returns>
		public static double GetSiteIndex_Ker(PlantCodes species, double height,
			double age, bool ageIsBreastHeight = false)
		{
			// Kershaw coefficients: bhAge is the years from total age to breast-height age, and A,
			// P, K, L and P1 shape the height curve.
			double bhAge, A, P, L, K, P1, P2;
			bool heightIsLog = false;
			switch (species)
			{
				case PlantCodes.BalsamFir:
					bhAge = 6.245;
					A = 17.8623;
					P = 0.8524;
					K = 0.01373;
					L = 6.1299;
					P1 = -0.6157;
					break;
				case PlantCodes.WhiteSpruce:
					bhAge = 4.5;
					A = 13.4578;
					P = 0.8301;
					K = 0.02081;
					L = 11.1515;
					P1 = -0.7518;
					break;
				case PlantCodes.BlackSpruce:
					bhAge = 10.0;
					A = 12.3072;
					P = 0.9223;
					K = 0.01741;
					L = 8.7428;
					P1 = -0.7346;
					break;
				// Red spruce reuses black spruce's curve coefficients and differs only in its
				// 4.5-year offset to breast height.
				case PlantCodes.RedSpruce:
					bhAge = 4.5;
					A = 12.3072;
					P = 0.9223;
					K = 0.01741;
					L = 8.7428;
					P1 = -0.7346;
					break;
				case PlantCodes.JackPine:
					bhAge = 6.0;
					A = 4.2491;
					P = 1.0578;
					K = 0.02862;
					L = 5.5393;
					P1 = -0.5102;
					break;
				default:
					return double.NaN;
			}

			// Total age becomes breast-height age by subtracting the species offset; for example,
			// balsam fir at total age 56.245 gives 50.
			double bhTotal = age;
			if (!ageIsBreastHeight)
			{
				bhTotal = age - bhAge;
			}
			// Breast-height ages below 10 or above 200 are rejected with NaN before the equation
			// is tried.
			if (bhTotal < 10.0 || bhTotal > 200.0)
			{
				return double.NaN;
			}

			// Bisection bracket for site index in meters; the first candidate is its midpoint, 20.
			double MAX_SI = 40.0;
			double MIN_SI = 0.0;
			double targetHeight = height;
			double test;
			// Each pass predicts the height that a tree of candidate site index siPrime would
			// reach at bhTotal, then halves the bracket toward the target height.
			for (double siPrime = 20.0; ; )
			{
				// heightIsLog starts false in this method and nothing here changes it, so the
				// second formula is the one evaluated.
				if (heightIsLog)
				{
					test = 1.3 + (A + P*siPrime)*Math.Pow(1.0 - Math.Exp(-K*bhTotal), L*Math.Pow(siPrime, P1));
				}
				else
				{
					// The two power terms share a base and, at bhTotal 50, have opposite
					// exponents, so they cancel and test equals siPrime. Site index is therefore
					// the height at breast-height age 50. Trace for a 15 m target at bhTotal 50:
					// test 20 gives diff -5 and max 20, test 10 gives diff 5 and min 10, and test
					// 15 is returned.
					test = 1.3 + (siPrime - 1.3)*Math.Pow(1.0 - Math.Exp(-K*50.0), -L*Math.Pow(siPrime, P1))*
						Math.Pow(1.0 - Math.Exp(-K*bhTotal), L*Math.Pow(siPrime, P1));
				}
				double diff = targetHeight - test;
				// A NaN prediction ends the search with NaN. Without this check every comparison
				// with it would be false and the bracket would never move.
				if (double.IsNaN(diff))
				{
					return double.NaN;
				}
				// The search has converged once the predicted height is within 0.0001 m of the
				// target; the candidate site index is returned, not the height.
				if (Math.Abs(diff) <= 0.0001)
				{
					return siPrime;
				}
				// A target taller than the prediction needs a higher site index, so the lower
				// bound rises; otherwise the upper bound falls.
				if (diff > 0.0)
				{
					MIN_SI = siPrime;
				}
				else
				{
					MAX_SI = siPrime;
				}
				siPrime = ((MAX_SI - MIN_SI)/2.0) + MIN_SI;
				// Since MAX_SI starts at 40, a target taller than any curve pushes the candidates
				// toward 40. Past 39.9 the search stops with NaN, so 39.9 is the largest site
				// index this method can report.
				if (siPrime > 39.9)
				{
					return double.NaN;
				}
			}
		}

		/// <summary>
		/// Computes site index from height and age using Carmean equations.
		/// </summary>
		/// <param name="species">
		/// Specifies the species for which site index will be computed.
		/// </param>
		/// <param name="height">
		/// A single predictor from which site index will be returned.  The units are meters.
		/// </param>
		/// <param name="age">
		/// A single predictor from which site index will be returned.  The units are years of total age,
		/// except if ageIsBreastHeight is set then units are breast-height age.
		/// </param>
		/// <param name="ageIsBreastHeight">
		/// Represents whether the age parameter represents total age or breast-height age.
		/// </param>
		/// <returns>
		/// A floating point value representing the site index in meters.  If it could not be computed,
		/// the return value will be NaN.
		/// </returns>
		public static double GetSiteIndex_Carmean(PlantCodes species, double height,
			double age, bool ageIsBreastHeight = false)
		{
			// In this method A is the years between total and breast-height age, and bhAge is a
			// small correction added to both ages. K, P, L, P1 and P2 are the curve coefficients.
			// heightIsLog chooses which age enters the curve and is set only for balsam fir, white
			// spruce and red spruce.
			double bhAge, A, P, L, K, P1, P2;
			bool heightIsLog = false;
			switch (species)
			{
				case PlantCodes.BalsamFir:
					bhAge = 0.0;
					heightIsLog = true;
					A = 6.245;
					K = 0.0061;
					P = 1.3539;
					L = -0.00019;
					P1 = -1.0286;
					P2 = -0.0723;
					break;
				case PlantCodes.Tamarack:
					bhAge = 0.037;
					A = 8.0;
					K = 0.6464;
					P = 1.0;
					L = -0.0225;
					P1 = -1.1129;
					P2 = 0.0;
					break;
				case PlantCodes.NorwaySpruce:
					bhAge = -0.846;
					A = 15.0;
					K = 0.0259;
					P = 1.2496;
					L = -0.0021;
					P1 = -1.7641;
					P2 = -0.1088;
					break;
				case PlantCodes.WhiteSpruce:
					bhAge = -0.844;
					heightIsLog = true;
					A = 4.5;
					K = 0.0816;
					P = 1.3801;
					L = -0.0119;
					P1 = -3.5884;
					P2 = -0.2906;
					break;
				case PlantCodes.BlackSpruce:
					bhAge = -0.385;
					A = 10.0;
					K = 0.5675;
					P = 1.0;
					L = -0.0201;
					P1 = -1.2307;
					P2 = 0.0;
					break;
				case PlantCodes.RedSpruce:
					bhAge = -2.247;
					heightIsLog = true;
					A = 4.5;
					K = 0.0063;
					P = 1.3985;
					L = -0.00024;
					P1 = -1.1102;
					P2 = -0.0944;
					break;
				case PlantCodes.JackPine:
					bhAge = 0.228;
					A = 6.0;
					K = 0.6124;
					P = 1.0;
					L = -0.0223;
					P1 = -1.2419;
					P2 = 0.0;
					break;
				case PlantCodes.RedPine:
					bhAge = 0.54;
					A = 6.0;
					K = 0.5291;
					P = 1.0;
					L = -0.0198;
					P1 = -1.3892;
					P2 = 0.0;
					break;
				case PlantCodes.WhitePine:
					bhAge = 0.138;
					A = 9.0;
					K = 0.5086;
					P = 1.0;
					L = -0.024;
					P1 = -1.8942;
					P2 = 0.0;
					break;
				case PlantCodes.WhiteCedar:
					bhAge = -0.148;
					A = 10.0;
					K = 0.5068;
					P = 1.0;
					L = -0.0154;
					P1 = -1.0895;
					P2 = 0.0;
					break;
				case PlantCodes.EasternHemlock:
					bhAge = 0.224;
					A = 6.0;
					K = 0.2172;
					P = 1.1309;
					L = -0.0105;
					P1 = -1.912;
					P2 = -0.1327;
					break;
				case PlantCodes.RedMaple:
					bhAge = -0.31;
					A = 4.0;
					K = 0.3263;
					P = 1.0634;
					L = -0.0106;
					P1 = -1.2573;
					P2 = -0.0646;
					break;
				case PlantCodes.SilverMaple:
					bhAge = -2.577;
					A = 3.0;
					K = 0.8972;
					P = 1.0183;
					L = -0.0769;
					P1 = -4.8154;
					P2 = -0.3162;
					break;
				// Cases sharing a block share every coefficient: Norway maple uses sugar maple's,
				// shagbark hickory uses hickory's, and three poplars share one set further down.
				case PlantCodes.SugarMaple:
				case PlantCodes.NorwayMaple:
					bhAge = -0.035;
					A = 4.0;
					K = 0.1984;
					P = 1.2089;
					L = -0.011;
					P1 = -2.4917;
					P2 = -0.252;
					break;
				case PlantCodes.YellowBirch:
					bhAge = -0.038;
					A = 4.0;
					K = 0.1817;
					P = 1.243;
					L = -0.011;
					P1 = -3.0184;
					P2 = -0.316;
					break;
				case PlantCodes.WhiteBirch:
					bhAge = -0.486;
					A = 4.0;
					K = 0.5119;
					P = 1.0229;
					L = -0.0167;
					P1 = -1.0284;
					P2 = -0.0049;
					break;
				case PlantCodes.Hickory:
				case PlantCodes.ShagbarkHickory:
					bhAge = 0.266;
					A = 7.0;
					K = 0.5243;
					P = 1.0126;
					L = -0.0216;
					P1 = -1.5897;
					P2 = -0.0239;
					break;
				case PlantCodes.AmericanBeech:
					bhAge = -0.281;
					A = 4.0;
					K = 0.2376;
					P = 1.1312;
					L = -0.0109;
					P1 = -1.855;
					P2 = -0.143;
					break;
				case PlantCodes.WhiteAsh:
					bhAge = -0.372;
					A = 4.0;
					K = 0.1728;
					P = 1.256;
					L = -0.011;
					P1 = -3.3605;
					P2 = -0.3452;
					break;
				case PlantCodes.BlackAsh:
					bhAge = -0.166;
					A = 4.0;
					K = 0.2388;
					P = 1.1583;
					L = -0.0102;
					P1 = -1.8455;
					P2 = -0.1883;
					break;
				case PlantCodes.GreenAsh:
					bhAge = 0.935;
					A = 2.0;
					K = 0.5672;
					P = 1.099;
					L = -0.0482;
					P1 = -38.2659;
					P2 = -0.7549;
					break;
				case PlantCodes.BalsamPoplar:
				case PlantCodes.EasternCottonwood:
				case PlantCodes.BigtoothAspen:
					bhAge = -0.035;
					A = 4.0;
					K = 0.0612;
					P = 1.439;
					L = -0.005;
					P1 = -3.908;
					P2 = -0.435;
					break;
				case PlantCodes.QuakingAspen:
					bhAge = 0.314;
					A = 4.0;
					K = 0.6755;
					P = 1.0;
					L = -0.0213;
					P1 = -0.9367;
					P2 = -0.0002;
					break;
				case PlantCodes.BlackCherry:
					bhAge = -0.323;
					A = 4.0;
					K = 0.1073;
					P = 1.3455;
					L = -0.007;
					P1 = -3.3034;
					P2 = -0.3899;
					break;
				case PlantCodes.WhiteOak:
					bhAge = 0.467;
					A = 3.0;
					K = 0.3387;
					P = 1.0135;
					L = -0.0076;
					P1 = -0.9644;
					P2 = -0.0176;
					break;
				case PlantCodes.BurOak:
					bhAge = 0.405;
					A = 3.0;
					K = 0.2598;
					P = 1.1721;
					L = -0.0107;
					P1 = -2.3272;
					P2 = -0.2825;
					break;
				case PlantCodes.RedOak:
					bhAge = -0.477;
					A = 4.0;
					K = 0.1692;
					P = 1.2648;
					L = -0.011;
					P1 = -3.4334;
					P2 = -0.3557;
					break;
				case PlantCodes.AmericanBasswood:
					bhAge = -0.077;
					A = 4.0;
					K = 0.1921;
					P = 1.201;
					L = -0.01;
					P1 = -2.3009;
					P2 = -0.2331;
					break;
				case PlantCodes.AmericanElm:
					bhAge = -0.582;
					A = 4.0;
					K = 0.1898;
					P = 1.2186;
					L = -0.011;
					P1 = -2.6865;
					P2 = -0.2717;
					break;
				// Species without a row, including Larch, Spruce and most small hardwoods, get
				// NaN.
				default:
					return double.NaN;
			}

			// The 3.28 factor here and the closing 0.30487… factor (1/3.28) cancel, so height goes
			// in as meters and site index comes out as meters.
			height = height*3.28;  // Carmean works in feet
			double bh, total;
			// Whichever kind of age is passed, after this branch bh holds total age and total
			// holds breast-height age. For red maple (A = 4), total age 50 gives bh 50 and total
			// 46, and breast-height age 46 gives the same pair.
			if (ageIsBreastHeight)
			{
				bh = age + A;
				total = age;
			}
			else
			{
				bh = age;
				total = age - A;
			}
			// Total ages under 10 years return NaN; this check runs before the bhAge correction is
			// added.
			if (bh < 10.0)
			{
				return double.NaN;
			}
			// The correction shifts both ages equally; red maple's -0.31 turns total age 50 into
			// 49.69.
			bh += bhAge;
			total += bhAge;
			double siPrime;
			// Carmean's form is SI = K·H^P·(1 − e^(L·age))^(P1·H^P2), with H in feet. L is
			// negative, so the bracket stays between 0 and 1 for positive ages. The three
			// heightIsLog species use breast-height age and the rest use total age.
			if (heightIsLog)
			{
				siPrime = (K*Math.Pow(height, P))*Math.Pow(1.0 - Math.Exp(L*total), P1*Math.Pow(height, P2));
			}
			else
			{
				siPrime = (K*Math.Pow(height, P))*Math.Pow(1.0 - Math.Exp(L*bh), P1*Math.Pow(height, P2));
			}
			return siPrime*0.3048780487804878;          // Return site in metric
		}

		/// <summary>
		/// Subtracts the species' years to breast height from total age. The offsets equal the A
		/// values in the Carmean table and the Kershaw bhAge of the five shared conifers, so sugar
		/// maple at 50 gives 46. Unlisted species give NaN, and small ages are not clamped, so red
		/// maple at age 3 returns -1.
		/// </summary>
		public static double GetBreastHeightAge(PlantCodes species, double age)
		{
			double bhAge;
			switch (species)
			{
				case PlantCodes.BalsamFir:
					bhAge = 6.245;
					break;
				case PlantCodes.Tamarack:
					bhAge = 8.0;
					break;
				case PlantCodes.NorwaySpruce:
					bhAge = 15.0;
					break;
				case PlantCodes.WhiteSpruce:
					bhAge = 4.5;
					break;
				case PlantCodes.BlackSpruce:
					bhAge = 10.0;
					break;
				case PlantCodes.RedSpruce:
					bhAge = 4.5;
					break;
				case PlantCodes.JackPine:
					bhAge = 6.0;
					break;
				case PlantCodes.RedPine:
					bhAge = 6.0;
					break;
				case PlantCodes.WhitePine:
					bhAge = 9.0;
					break;
				case PlantCodes.WhiteCedar:
					bhAge = 10.0;
					break;
				case PlantCodes.EasternHemlock:
					bhAge = 6.0;
					break;
				case PlantCodes.RedMaple:
					bhAge = 4.0;
					break;
				case PlantCodes.SilverMaple:
					bhAge = 3.0;
					break;
				case PlantCodes.SugarMaple:
				case PlantCodes.NorwayMaple:
					bhAge = 4.0;
					break;
				case PlantCodes.YellowBirch:
					bhAge = 4.0;
					break;
				case PlantCodes.WhiteBirch:
					bhAge = 4.0;
					break;
				case PlantCodes.Hickory:
				case PlantCodes.ShagbarkHickory:
					bhAge = 7.0;
					break;
				case PlantCodes.AmericanBeech:
					bhAge = 4.0;
					break;
				case PlantCodes.WhiteAsh:
					bhAge = 4.0;
					break;
				case PlantCodes.BlackAsh:
					bhAge = 4.0;
					break;
				case PlantCodes.GreenAsh:
					bhAge = 2.0;
					break;
				case PlantCodes.BalsamPoplar:
				case PlantCodes.EasternCottonwood:
				case PlantCodes.BigtoothAspen:
					bhAge = 4.0;
					break;
				case PlantCodes.QuakingAspen:
					bhAge = 4.0;
					break;
				case PlantCodes.BlackCherry:
					bhAge = 4.0;
					break;
				case PlantCodes.WhiteOak:
					bhAge = 3.0;
					break;
				case PlantCodes.BurOak:
					bhAge = 3.0;
					break;
				case PlantCodes.RedOak:
					bhAge = 4.0;
					break;
				case PlantCodes.AmericanBasswood:
					bhAge = 4.0;
					break;
				case PlantCodes.AmericanElm:
					bhAge = 4.0;
					break;
				default:
					return double.NaN;
			}
			return age - bhAge;
		}

		/// <summary>
		/// Makes sure parameters holds an entry for species by borrowing the entry of the first
		/// surrogate, in list order, that has one; an existing entry is left untouched. Only direct
		/// surrogates are checked, not their own fallbacks. A surrogate that itself needs a
		/// borrowed entry must therefore be assigned earlier, or this throws VariantException.
		/// </summary>
		internal static void AssignSurrogateParameters(AcadianSpecies species,
			TreeSpeciesCoefficients parameters)
		{
			if (!parameters.ContainsKey(species))
			{
				foreach (AcadianSpecies surrogate in GetSurrogates(species))
				{
					if (parameters.ContainsKey(surrogate))
					{
						// The surrogate's entry is added under this species' key, and break keeps
						// the highest-priority match.
						parameters.Add(species, parameters[surrogate]);
						break;
					}
				}
				if (!parameters.ContainsKey(species))
				{
					throw new VariantException("Failed to assign surrogate parameters for species '{0}'.",
						species);
				}
			}
		}

		/// <summary>
		/// Returns the first surrogate, in list order, that satisfies predicate, or null when none
		/// does or none of the stored codes are found in List.
		/// </summary>
		internal static AcadianSpecies GetSurrogate(AcadianSpecies species,
			Func<AcadianSpecies, bool> predicate)
		{
			return GetSurrogates(species).FirstOrDefault(x => predicate(x));
		}

		/// <summary>
		/// Lazily maps stored plant codes to the shared instances in List, keeping their stored
		/// order. Codes missing from List are skipped silently, so the sequence can be shorter than
		/// Surrogates. The cast holds because the static constructor fills List only with
		/// AcadianSpecies.
		/// </summary>
		public static IEnumerable<AcadianSpecies> GetSurrogates(AcadianSpecies species)
		{
			if (species.Surrogates == null) yield break;
			foreach (PlantCodes code in species.Surrogates)
			{
				if (List.Contains(code))
				{
					yield return (AcadianSpecies)List[code];
				}
			}
		}

		/// <summary>
		/// For each species, searches for the age offset that makes the Carmean equation give site
		/// index 15 for a 15 m tree at age 50. It does this first with total age and then with
		/// breast-height age from GetBreastHeightAge. The offsets found stay in local variables,
		/// and an exception is thrown if any species needs more than 40 years of shift.
		/// </summary>
		private static void CalibrateSiteIndex_AdjAge()
		{
			var speciesList = List;
			foreach (var species in speciesList)
			{
				double test = 0.0;
				double adjBH = 0.0;
				// The age moves in steps of 0.001 years, and the direction assumes a younger age
				// gives a higher site index for the same height. Species without a Carmean row
				// return NaN; because any comparison with NaN is false, the loop exits at once for
				// them.
				while (Math.Abs((test = GetSiteIndex_Carmean(species.Code, 15.0,
					50.0 + adjBH, false)) - (15.0)) > 0.001)
				{
					if (test < 15.0) adjBH -= 0.001;
					else adjBH += 0.001;
					// The 40-year bound keeps the loop from running forever when no offset meets
					// the 0.001 tolerance.
					if (Math.Abs(adjBH) > 40.0)
					{
						throw new Exception("Problem with site index equation.");
					}
				}
			}
			foreach (var species in speciesList)
			{
				double test = 0.0;
				double adj = 0.0;
				// Breast-height age for total age 50. It is NaN for species outside that table,
				// which also lack a Carmean row, so the loop below exits at once as above.
				double bh = GetBreastHeightAge(species.Code, 50.0);
				while (Math.Abs((test = GetSiteIndex_Carmean(species.Code, 15.0,
					bh + adj, true)) - (15.0)) > 0.001)
				{
					if (test < 15.0) adj -= 0.001;
					else adj += 0.001;
					if (Math.Abs(adj) > 40.0)
					{
						throw new Exception("Problem with site index equation.");
					}
				}
			}

			// Site index for balsam fir at height 15 and age 50, read once as total age and once
			// as breast-height age.
			var siAge1 = GetSiteIndex_Carmean(PlantCodes.BalsamFir, 15.0, 50.0, ageIsBreastHeight: false);
			var siAge2 = GetSiteIndex_Carmean(PlantCodes.BalsamFir, 15.0, 50.0, ageIsBreastHeight: true);
		}
	}
}
