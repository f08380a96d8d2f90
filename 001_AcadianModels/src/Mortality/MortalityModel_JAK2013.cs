/*
 * Mortality rates for each tree come from two logistic models that SetBackgroundRates combines: a
 * stand-level model driven by zone coefficients and stand totals, and a tree-level model driven by
 * species coefficients, diameter and competition. Both share BAG30, the basal-area growth of the
 * trees making up the first 0.3 of cumulative relative density, which GetBAgRD30 computes once per
 * call. In deterministic mode the tree probability is multiplied by the stand probability. In
 * random mode the stand probability instead sets a number of event years, and zero event years
 * clears mortality for the whole stand. Initialize fills both coefficient tables from the
 * constructor, before any prediction can run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLTAZO.CommonModels;

namespace SOLTAZO.AcadianModels.Mortality
{
    /// <summary>
    ///  Base-rate mortality model for ensemble
    /// </summary>
    internal sealed class MortalityModel_JAK2013 : BaseMortalityModel
    {
        /// <summary>
        /// Stand totals and the two helper sums count only trees whose DBH is at least this value,
        /// while the tree-level prediction is applied to every tree.
        /// </summary>
        private readonly double MinDBH = 10.0;

        /// <summary>
        /// Initialize reads MainModel.Species, so it runs here, after base(parent) has completed.
        /// </summary>
        public MortalityModel_JAK2013(AcadianStandModel parent) : base(parent)
        {
            Initialize();
        }

        /// <summary>
        /// Each zone maps to seven coefficients, used by PredictStandProbability in this order:
        /// intercept, total basal area, its square, BAG30, QMD, balsam fir basal area and the basal
        /// area of the listed hardwoods; a zone missing from the table throws on lookup.
        /// </summary>
        private Dictionary<AcadianZones, double[]> StandProbCoeff { get; set; }

        /// <summary>
        /// Per species, indices 0 to 4 are the logistic intercept and the DBH, DBH squared,
        /// BAL_AfterCut and BAG30 terms; index 5 is the diameter where the large-tree decline
        /// starts, 6 its scale and 7 its shape.
        /// </summary>
        private TreeSpeciesCoefficients SpeciesProbCoeff { get; set; }

        private void Initialize()
        {
            StandProbCoeff = new Dictionary<AcadianZones, double[]>();
            StandProbCoeff.Add(AcadianZones.ME, new double[] { 0.6906978, 0.149228, -0.001855535, -2.557345, -0.05507579, 0.06414701, 0.0432701 });
            StandProbCoeff.Add(AcadianZones.NB, new double[] { 0.699147, 0.1250758, -0.001855535, -2.557345, -0.05507579, 0.06414701, 0.0432701 });
            StandProbCoeff.Add(AcadianZones.NS, new double[] { 0.2756542, 0.1499495, -0.001855535, -2.557345, -0.05507579, 0.06414701, 0.0432701 });
            StandProbCoeff.Add(AcadianZones.PQ, new double[] { 1.0472726, 0.161746, -0.001855535, -2.557345, -0.05507579, 0.06414701, 0.0432701 });

            TreeSpeciesCoefficients nc = new TreeSpeciesCoefficients(MainModel.Species.Count);
            nc.Add(AcadianSpecies.BalsamFir, new double[] { 2.61761018231187, -0.0117349025927794, 0.000312611950815633, -0.000385023131048002, 4.13022507875091, 48, 40, 2.25 });
            nc.Add(AcadianSpecies.StripedMaple, new double[] { 3.3834220133374, -0.0784254964055356, 0.000312611950815633, -0.00230609594116811, 0.708855986723021, 24, 40, 4.5 });
            nc.Add(AcadianSpecies.RedMaple, new double[] { 2.30046686149565, 0.0554673821094903, 0.000312611950815633, 0.00253152148139814, 6.74917596082302, 30, 40, 3.5 });
            nc.Add(AcadianSpecies.SugarMaple, new double[] { 2.11282870681689, 0.133539416495373, 0.000312611950815633, -0.000596064111577361, 4.32868484461877, 50, 40, 1.75 });
            nc.Add(AcadianSpecies.MountainMaple, new double[] { 2.11422237148666, 0.0578708029127572, 0.000312611950815633, -0.00623412127490187, 0.050964676930199, 10, 18, 1.5 });
            nc.Add(AcadianSpecies.YellowBirch, new double[] { 2.21871308497133, 0.0393317294258666, 0.000312611950815633, 0.0245231185452959, 7.30049430432649, 48, 60, 2.0 });
            nc.Add(AcadianSpecies.SweetBirch, new double[] { 2.07147095353494, 0.0797235793248269, 0.000312611950815633, 0.00342619852516851, 3.75646456582233, 20, 40, 4.5 });
            nc.Add(AcadianSpecies.WhiteBirch, new double[] { 2.8709552196157, 0.0343384254422028, 0.000312611950815633, -0.00688167045933452, 3.34270476849475, 22, 40, 2.5 });
            nc.Add(AcadianSpecies.GrayBirch, new double[] { 2.94606808739459, -0.00194450840799908, 0.000312611950815633, -0.0251243224125981, 1.55650302630028, 30, 10, 3.75 });
            nc.Add(AcadianSpecies.AmericanBeech, new double[] { 3.54331663436302, -0.0260622447115119, 0.000312611950815633, -0.00519827395769352, 1.18329433292181, 41, 20, 4.4 });
            nc.Add(AcadianSpecies.WhiteAsh, new double[] { 3.11605602182196, 0.0691566925351774, 0.000312611950815633, -0.00960340911146205, 3.1045540750315, 31, 40, 4.0 });
            nc.Add(AcadianSpecies.BlackAsh, new double[] { 3.33325200423571, -0.0521291332661915, 0.000312611950815633, 0.0020114620201665, 4.4824736895144, 39, 37, 4.25 });
            nc.Add(AcadianSpecies.GreenAsh, new double[] { 2.30210674144178, 0.0901097191853182, 0.000312611950815633, -0.0039746524325402, 4.05704282154249, 36, 38, 3.0 });
            nc.Add(AcadianSpecies.Butternut, new double[] { 2.32133840790373, 0.0763998493002141, 0.000312611950815633, -0.00663201762643727, 1.90477074435995, 15, 27.5, 1.5 });
            nc.Add(AcadianSpecies.Tamarack, new double[] { 4.00997934972971, -0.0781241889204367, 0.000312611950815633, -0.0471505763038943, 9.78862442834582, 30, 34, 4.5 });
            nc.Add(AcadianSpecies.Apple, new double[] { 1.93765655479528, 0.0202916482370941, 0.000312611950815633, 0.0018260775768488, 3.27188492116879, 20, 40, 4.5 });
            nc.Add(AcadianSpecies.EasternHophornbeam, new double[] { 1.10164155698393, 0.151375509554975, 0.000312611950815633, 0.0340136566482701, 3.54631234100455, 18, 24, 2.0 });
            nc.Add(AcadianSpecies.NorwaySpruce, new double[] { 2.3220718421181, 0.080972358943191, 0.000312611950815633, -0.0108746057020551, 2.77818569803096, 15, 35, 2.0 });
            nc.Add(AcadianSpecies.JackPine, new double[] { 3.00029523551219, 0.084437777595599, 0.000312611950815633, -0.0511048498532353, 1.52465371115041, 30, 20, 3.0 });
            nc.Add(AcadianSpecies.WhiteSpruce, new double[] { 3.39474530165539, 0.11751773686969, 0.000312611950815633, -0.0494181664393565, 0.566540596825673, 18, 55, 2.0 });
            nc.Add(AcadianSpecies.BlackSpruce, new double[] { 3.32943446519668, -0.00101836614988588, 0.000312611950815633, -0.0145558745766485, 5.34416711328271, 34, 24, 3.5 });
            nc.Add(AcadianSpecies.RedPine, new double[] { 2.08481099338299, 0.156458909866155, 0.000312611950815633, -0.0124893014664192, 2.10797747004206, 30, 30, 3.0 });
            nc.Add(AcadianSpecies.PitchPine, new double[] { 4.02898695688777, 0.0119622243351513, 0.000312611950815633, -0.0614920049774752, -0.449238706885882, 26, 40, 4.5 });
            nc.Add(AcadianSpecies.RedSpruce, new double[] { 1.20824284774428, 0.0359334173135324, 0.000312611950815633, 0.0404539904229126, 7.39195715185185, 41, 32, 4.8 });
            nc.Add(AcadianSpecies.WhitePine, new double[] { 4.01872731166722, 0.045505781327403, 0.000312611950815633, -0.0324928916871608, 0.586931534148053, 60, 40, 2.75 });
            nc.Add(AcadianSpecies.ScotchPine, new double[] { 2.39869771176691, 0.0935000638862468, 0.000312611950815633, -0.0170267263239119, 2.4284238055385, 20, 40, 3.0 });
            nc.Add(AcadianSpecies.BalsamPoplar, new double[] { 1.40195939590329, 0.117980438206694, 0.000312611950815633, -0.00363347336037676, 0.52345246576127, 30, 38, 4.5 });
            nc.Add(AcadianSpecies.BigtoothAspen, new double[] { 3.35205483073438, -0.023277809254469, 0.000312611950815633, -0.0300997160427581, 4.37943252598933, 40, 30, 3.0 });
            nc.Add(AcadianSpecies.QuakingAspen, new double[] { 3.35205483073438, -0.023277809254469, 0.000312611950815633, -0.0300997160427581, 4.37943252598933, 40, 30, 3.0 });
            nc.Add(AcadianSpecies.PinCherry, new double[] { 1.87017027267714, 0.132329913988827, 0.000312611950815633, -0.0330718392952747, 0.660744138031103, 10, 24, 2.0 });
            nc.Add(AcadianSpecies.BlackCherry, new double[] { 3.19311692795942, 0.0340782189839877, 0.000312611950815633, -0.0206564283349256, -0.139140153649437, 20, 40, 3.0 });
            nc.Add(AcadianSpecies.WhiteOak, new double[] { 2.20143048064374, 0.107691039230448, 0.000312611950815633, -0.00960992140899047, 2.0358413454535, 18, 40, 4.0 });
            nc.Add(AcadianSpecies.RedOak, new double[] { 2.47699426968364, 0.0953774585380888, 0.000312611950815633, -0.00766323218117487, 2.65218206137459, 40, 40, 4.5 });
            nc.Add(AcadianSpecies.BlackOak, new double[] { 1.42797982949315, 0.140350126111165, 0.000312611950815633, 0.00682414818657998, -0.0394523091673062, 40, 40, 2.0 });
            nc.Add(AcadianSpecies.Willow, new double[] { 0.447656410290067, 0.185357267659519, 0.000312611950815633, -0.00279813803270714, -0.392694859813384, 10, 10, 2.0 });
            nc.Add(AcadianSpecies.MountainAsh, new double[] { 3.18684614582265, 0.00387913029157636, 0.000312611950815633, -0.00946045230954568, -0.075671658470414, 20, 40, 4.5 });
            nc.Add(AcadianSpecies.WhiteCedar, new double[] { 1.9873654319572, -0.00729906000832115, 0.000312611950815633, 0.0198574432652387, 16.3955274516826, 40, 45, 5 });
            nc.Add(AcadianSpecies.AmericanBasswood, new double[] { 1.85983877235539, 0.101211147305036, 0.000312611950815633, 0.00602183376936465, 4.27406472271313, 15, 30, 3.0 });
            nc.Add(AcadianSpecies.EasternHemlock, new double[] { 1.16913713793706, 0.0456665392745554, 0.000312611950815633, 0.0596506896041949, 9.42829011480653, 50, 40, 3.5 });
            nc.Add(AcadianSpecies.AmericanElm, new double[] { 3.22397515497833, -0.0138011223431369, 0.000312611950815633, -0.0164099607619586, 0.968163490429611, 22.5, 38.8, 2 });
            // Every species the main model uses is passed to AssignSurrogateParameters together
            // with the table, after all explicit rows are added and before the table is stored.
            foreach (var species in MainModel.Species)
            {
                AcadianSpecies.AssignSurrogateParameters((AcadianSpecies)species, nc);
            }
            SpeciesProbCoeff = nc;
        }
        public override void SetBackgroundRates(AcadianStand stand)
        {
            // BAG30 is computed once and shared by the stand model and every tree prediction.
            double standBAG30 = GetBAgRD30(stand, MinDBH);
            double _sp = PredictStandProbability(stand, standBAG30, MinDBH);
            // Stays -1 in deterministic mode, where it is never read.
            Int32 eventYears = -1;
            double standQMD, standBA;
            if (MainModel.IsRandom)
            {
                eventYears = stand.GetStochasticEventYears(_sp);
                // Zero event years means no mortality event this cycle, so every tree gets a rate
                // of zero and the tree model is skipped.
                if (eventYears == 0)
                {
                    foreach (var tree in stand.Trees)
                    {
                        tree.MortalityRate = 0.0;
                    }
                    return;
                }
            }
            standQMD = stand.Calc(StandMeasure.QMD, MinDBH, CycleStage.Start);
            standBA = stand.Calc(StandMeasure.BasalArea, MinDBH, CycleStage.Start);

            foreach (var tree in stand.Trees)
            {
                double _tp = PredictTreeProbability(tree, standQMD, standBA, standBAG30);

                if (!MainModel.IsRandom)
                {
                    // Deterministic mode combines the two models by multiplication; for example, a
                    // tree probability of 0.2 in a stand with probability 0.5 yields 0.1.
                    _tp *= _sp;
                }
                // Trees at or above 90% of the species maximum DBH get a floor of 0.05, applied
                // after the stand scaling so the stand model cannot lower it; with a MaxDBH of 50
                // this covers DBH 45 and above.
                if (tree.DBH >= tree.Species.MaxDBH * 0.9)
                {
                    _tp = Math.Max(_tp, 0.05);
                }

                if (MainModel.IsRandom)
                {
                    // In random mode the stand model enters only through eventYears, so the tree
                    // probability is passed on unscaled.
                    _tp = tree.GetStochasticMortalityRate(_tp, eventYears);
                }
                tree.MortalityRate = _tp;
            }
        }

        public double PredictStandProbability(AcadianStand stand, double standBAG30, double minDBH)
        {
            double tba = stand.Calc(StandMeasure.BasalArea, minDBH, CycleStage.Start);
            // A stand with no basal area above minDBH returns zero instead of evaluating the
            // logistic, which in deterministic mode zeroes every tree's rate except where the
            // large-tree floor applies.
            if (tba == 0.0)
            {
                return 0.0;
            }
            double qmd = stand.Calc(StandMeasure.QMD, minDBH, CycleStage.Start);
            double baBF, baIH;
            GetBA_BF_IH(stand, out baBF, out baIH, minDBH);
            var coef = StandProbCoeff[stand.Zone];
            double b = coef[0] + coef[1] * tba + coef[2] * Math.Pow(tba, 2.0) + coef[3] * standBAG30 +
              coef[4] * qmd + coef[5] * baBF + coef[6] * baIH;
            // The logistic transform maps b onto the range 0 to 1; b = 0 gives 0.5.
            return Math.Exp(b) / (1.0 + Math.Exp(b));
        }

        public double PredictTreeProbability(AcadianTree t, double standQMD, double standBA, double standBAG30)
        {
            var coef = SpeciesProbCoeff[t.Species];
            double b = coef[0] + coef[1] * t.DBH + coef[2] * t.DBH * t.DBH + coef[3] * t.BAL_AfterCut + coef[4] * standBAG30;
            // g stays 1 up to the threshold diameter in coef[5] and then decays along a
            // Weibull-type curve; for balsam fir (48, 40, 2.25), a DBH of 88 gives ((88 - 48) /
            // 40)^2.25 = 1 and g = exp(-1), about 0.37.
            double g = t.DBH <= coef[5] ? 1.0 : Math.Exp(-Math.Pow((t.DBH - coef[5]) / coef[6], coef[7]));
            // The logistic of b times g acts as a survival probability and the result is its
            // complement, so g below 1 raises mortality for trees beyond the threshold diameter.
            return 1.0 - Math.Exp(b) / (1.0 + Math.Exp(b)) * g;
        }

        /// <summary>
        /// Sums the basal-area increment times stems of trees, taken in list order, until their
        /// cumulative relative density reaches 0.3; the tree that crosses 0.3 counts only in part.
        /// </summary>
        private static double GetBAgRD30(AcadianStand stand, double minDBH)
        {
            double res = 0, rdSum = 0, stems, rdi;
            // TakeWhile stops at the first tree below minDBH, so the loop covers all trees at or
            // above it only when the list is ordered by descending DBH, and that same order makes
            // the 0.3 cutoff select the largest trees.
            foreach (AcadianTree t in stand.Trees.TakeWhile(t => t.DBH >= minDBH))
            {
                stems = t.StemsAfterCut();
                rdi = GetRelativeDensity_Ducey(t) * stems;
                rdSum += rdi;
                // Below 0.3 the whole tree record counts and the loop continues.
                if (rdSum < 0.3)
                {
                    res += t.BAIncrement() * stems;
                }
                else if (rdSum == 0.3)
                {
                    // Reaching exactly 0.3 counts this tree fully and ends the sum.
                    res += t.BAIncrement() * stems;
                    break;
                }
                else
                {
                    // f is the share of this tree's density that fits under 0.3; for example, with
                    // 0.25 already summed and rdi of 0.1, rdSum is 0.35 and f = (0.3 - 0.25) / 0.1
                    // = 0.5, so half of its increment is added.
                    double f = (0.3 - (rdSum - rdi)) / rdi;
                    res += t.BAIncrement() * stems * f;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Sums per-stem basal area times stems after cut into two totals: balsam fir among
        /// gymnosperms, and a fixed set of hardwoods chosen by plant code; all other species add
        /// nothing. The same TakeWhile ordering rule as in GetBAgRD30 applies.
        /// </summary>
        private static void GetBA_BF_IH(AcadianStand stand, out double baBF, out double baIH, double minDBH)
        {
            baBF = 0;
            baIH = 0;
            foreach (AcadianTree t in stand.Trees.TakeWhile(t => t.DBH >= minDBH))
            {
                if (t.Species.IsGymnosperm)
                {
                    if (t.Species == AcadianSpecies.BalsamFir)
                    {
                        baBF += t.BA * t.StemsAfterCut();
                    }
                }
                else
                {
                    switch (t.Species.Code)
                    {
                        case PlantCodes.RedMaple:
                        case PlantCodes.SilverMaple:
                        case PlantCodes.SweetBirch:
                        case PlantCodes.PaperBirch:
                        case PlantCodes.GrayBirch:
                        case PlantCodes.BalsamPoplar:
                        case PlantCodes.EasternCottonwood:
                        case PlantCodes.BigtoothAspen:
                        case PlantCodes.QuakingAspen:
                        case PlantCodes.PinCherry:
                        case PlantCodes.BlackCherry:
                        case PlantCodes.Chokecherry:
                        case PlantCodes.BlackOak:
                            baIH = baIH + t.BA * t.StemsAfterCut();
                            break;
                    }
                }
            }
        }

        private static double GetRelativeDensity_Ducey(ITree t)
        {
            // Per-stem relative density rises with dry specific gravity and with DBH to the power
            // 1.6, relative to a DBH of 25; at DBH 25 and specific gravity 0.4 it is 0.00015 +
            // 0.00218 × 0.4 = 0.001022.
            return (0.00015 + 0.00218 * t.Species.Wood_SG_Dry) * Math.Pow(t.DBH / 25, 1.6);
        }
    }
}
