/*
 * Predicts each tree's yearly DBH increment by giving every Acadian species a delegate. Most
 * species share one equation, each with its own coefficient array. Alder and Norway spruce have
 * their own equations, and the remaining species borrow the delegate of a closer species or a
 * surrogate. Constructing any instance rewires the delegates on the shared species objects.
 * SetContext must run for a stand before PredictIncrement is called for its trees, because the
 * equations read the static basal area that SetContext stores.
 */
using SOLTAZO.CommonModels;
using System;

namespace SOLTAZO.AcadianModels.DiameterGrowth
{
    /// <summary>
    /// Acadian (CRH2016) DBH growth: species equations of the DBH increment (cm/yr) driven by the stand's
    /// biomass growth index (BGI), tree size, competition and management. Species without an equation take
    /// a surrogate's.
    /// </summary>
    internal sealed class DBHGrowthModel_CRH2016 : BaseDBHGrowthModel
    {
        /// <summary>
        /// Static, so every instance shares it: the last SetContext call decides the stand basal
        /// area that GetDBHI and GetDBHI_PIAB use.
        /// </summary>
        private static double standBA;

        // k, a, b, c, d (adjusted), e, f, g, i, j, and the DBH (cm) from which the management effect fades out
        // and the DBH where it is gone.
        private static readonly double[] ABBA = { -0.0542170096178474, -0.231411726145784, 0.72054617659541, 1.18596369183606, 0.858555764533648 - 0.0230932297079555, 0.0127337064222897, -0.00203521283465097, -0.10272792689595, -0.165845694147052, -0.000612088260427553, 20, 30 };
        private static readonly double[] PIRU = { -0.118289808983121, -0.170925406281447, 1.09951869258947, 1.27554059335378, 0.728915665738077 - 0.00180676161564261, 0.00402357589330582, -0.000731223592214336, -0.097415767968803, -0.120217015000832, -0.00156884148931165, 25, 50 };
        private static readonly double[] PIGL = { -0.0212986669460998, -0.0626771538675681, 0.607844132033535, 0.582899316041572, 0.985223190353078 - 0.0198482564704549, 0.0154398283386147, -0.00551974661637179, -0.182111501983697, -0.173616947838759, -0.00256509243471114, 25, 50 };
        private static readonly double[] PIMA = { -0.288047336404245, -0.22211394141256, 3.22720734980987, 2.60391212182335, 0.42379786062991 - 0.0188722095904565, 0.0044928331816122, -0.00236563940479161, -0.0438646054272451, -0.0697612651453818, -0.000924293136260967, 25, 50 };
        private static readonly double[] PIST = { -0.120284033795131, -0.127393523647006, 0.689814380637814, 0.34514585474865, 1.3619355271672 - 0.0187287612047071, 0.0120973223183761, -0.00446346611976524, -0.19592786446425, -0.227012033933518, -0.00433070299128571, 25, 50 };
        private static readonly double[] PIBA2 = { -0.0958817669532974, -0.08751131233438, 1.07381110932993, 0.784070921519239, 0.914381952314847 - 0.0254146309458365, 0.0119602252549247, -0.00562260215588498, -0.13872068372179, -0.188292640475307, -0.000999496901423289, 20, 30 };
        private static readonly double[] PIRE = { -0.199609720868355, -0.223573160245605, 1.67714725810909, 1.69115118912497, 0.995403922329421 - 0.00226240431846567, 0.015449862962739, -0.00580820779668961, -0.0599417542707064, -0.204569341429498, -0.00106062668396471, 20, 30 };
        private static readonly double[] LALA = { -0.367003638573283, -0.268569608188997, 2.21185880411145, 1.70950713765606, 0.51557675587961 - 0.0317537666731217, 0.0010130911801315, -0.00606299648555919, -0.109412330422387, -0.02067316273554, -0.00495640993518108, 25, 50 };
        private static readonly double[] ACRU = { 0.0907668224688317, 0.00931685296419151, 0.0699863715459994, 0.577944791659035, 0.437997924888379 - 0.0178266892470023, 0.00766010409530375, -0.00184968914101671, -0.0945959827008463, -0.0615376631033007, -0.00036085756204358, 25, 50 };
        private static readonly double[] BEAL2 = { 0.0345442841961962, -0.451562151775193, 0.527657928829011, 1.96908359515964, 0.769561565058344 - 0.0239139516641289, 0.00814248174192011, -0.00280470490210841, -0.190892264981811, -0.134021444520703, 0.00246948681315415, 25, 50 };
        private static readonly double[] BEPA = { 0.0171098675019982, -0.0884245153496534, 0.773917806560532, 1.02401832693507, 0.375083843540051 - 0.0110776380752184, 0.0136684894225329, -0.00715885392638172, -0.130970575129671, -0.0355624509879674, -0.00126845745918082, 25, 50 };
        private static readonly double[] BEPO = { -0.039029860030029, -0.0600969147624847, 1.22221684030064, 1.01190070928327, 0.413855789560065 - 0.0265381663555664, 0.00431200512042265, -0.00642809528992687, -0.110675665272834, -0.0356955994187432, -0.00121263385180565, 25, 50 };
        /// <summary>
        /// Quaking aspen and balsam poplar both use this one array.
        /// </summary>
        private static readonly double[] Poplar = { 0.224485720071945, -0.0377357958214405, 0.224417217762449, 0.630849417968421, 0.515627803840004 - 0.0180348083813906, 0.0131520692026541, -0.00422775435629097, -0.238883959214439, -0.0318688517358215, -0.00185049962401011, 25, 50 };

        /// <summary>
        /// AssignModels runs after the base constructor and overwrites the delegates of the species
        /// objects, which all instances share.
        /// </summary>
        public DBHGrowthModel_CRH2016(AcadianStandModel parent) : base(parent)
        {
            AssignModels();
        }

        /// <summary>
        /// The base context is set first, then the basal area is cached for the static equations.
        /// </summary>
        internal override void SetContext(AcadianStand stand)
        {
            base.SetContext(stand);
            standBA = stand.BasalArea;
        }

        internal override double PredictIncrement(AcadianTree tree)
        {
            // AssignModels has given every species in AcadianSpecies.List a delegate or thrown, so
            // the cast species' PredictDBHI is set here.
            return ((AcadianSpecies)tree.Species).PredictDBHI(tree);
        }

        /// <summary>
        /// The four steps must keep this order: step 3 copies delegates that step 2 assigned, and
        /// step 4 only accepts surrogates whose delegate is already non-null.
        /// </summary>
        private static void AssignModels()
        {
            //1. Reset all to NULL
            foreach (AcadianSpecies spp in AcadianSpecies.List)
            {
                // Clearing first means that step 4 fills only the species this call leaves
                // unassigned, and no delegate from an earlier assignment is kept.
                spp.PredictDBHI = null;
            }

            //2. Assign the species equations
            AcadianSpecies.BalsamFir.PredictDBHI = tree => GetDBHI(tree, ABBA);
            AcadianSpecies.RedSpruce.PredictDBHI = tree => GetDBHI(tree, PIRU);
            AcadianSpecies.WhiteSpruce.PredictDBHI = tree => GetDBHI(tree, PIGL);
            AcadianSpecies.BlackSpruce.PredictDBHI = tree => GetDBHI(tree, PIMA);
            AcadianSpecies.WhitePine.PredictDBHI = tree => GetDBHI(tree, PIST);
            AcadianSpecies.JackPine.PredictDBHI = tree => GetDBHI(tree, PIBA2);
            AcadianSpecies.RedPine.PredictDBHI = tree => GetDBHI(tree, PIRE);
            AcadianSpecies.Tamarack.PredictDBHI = tree => GetDBHI(tree, LALA);
            AcadianSpecies.RedMaple.PredictDBHI = tree => GetDBHI(tree, ACRU);
            AcadianSpecies.YellowBirch.PredictDBHI = tree => GetDBHI(tree, BEAL2);
            AcadianSpecies.WhiteBirch.PredictDBHI = tree => GetDBHI(tree, BEPA);
            AcadianSpecies.GrayBirch.PredictDBHI = tree => GetDBHI(tree, BEPO);
            AcadianSpecies.QuakingAspen.PredictDBHI = tree => GetDBHI(tree, Poplar);
            AcadianSpecies.BalsamPoplar.PredictDBHI = tree => GetDBHI(tree, Poplar);
            // Alder and Norway spruce take dedicated methods rather than a coefficient array.
            AcadianSpecies.Alder.PredictDBHI = GetDBHI_ALNUS;
            AcadianSpecies.NorwaySpruce.PredictDBHI = GetDBHI_PIAB;

            //3. Species that have no surrogates take the equation of the closest species
            AcadianSpecies.SugarMaple.PredictDBHI = AcadianSpecies.RedMaple.PredictDBHI;
            AcadianSpecies.WhiteCedar.PredictDBHI = AcadianSpecies.RedSpruce.PredictDBHI;

            //4. Assign PROXY variables for species that still have no model
            foreach (AcadianSpecies spp in AcadianSpecies.List)
            {
                if (spp.PredictDBHI == null)
                {
                    // A species that received its delegate earlier in this same loop also counts
                    // as a surrogate, since only a non-null delegate is checked.
                    var surrogate = AcadianSpecies.GetSurrogate(spp, x => x.PredictDBHI != null);
                    if (surrogate != null) spp.PredictDBHI = surrogate.PredictDBHI;
                    else throw new VariantException("Failed to assign DBHI function for species '{0}'", spp);
                }
            }
        }

        private static double GetDBHI(AcadianTree tree, double[] c)
        {
            // DBH is floored at 1 cm before it enters the logarithm, square root and linear terms.
            var dbh = tree.DBH; if (dbh < 1) dbh = 1;

            // p and q are 0/1 flags for planted and precommercially thinned stands. At most one of
            // them is 1.
            double p = tree.Stand.Management == AcadianManagement.Plant ? 1 : 0;
            double q = tree.Stand.Management == AcadianManagement.PCT ? 1 : 0;

            // The management effect tapers linearly between c[10] and c[11]. For ABBA (20, 30), a
            // planted tree of 25 cm gets p = (30 − 25)/(30 − 20) = 0.5. At 30 cm or more it gets
            // 0, and at 20 cm or less it keeps the full 1.
            if (dbh >= c[11]) p = q = 0;
            else if (dbh > c[10]) { p *= (c[11] - dbh) / (c[11] - c[10]); q *= (c[11] - dbh) / (c[11] - c[10]); }

            // Management acts twice: it adds c0·p + c1·q, and it scales the base growth by (1 +
            // c2·p + c3·q). BGI is divided by 1000. BAL enters both as log(BAL+1)/√(1+dbh) and
            // linearly. Stand basal area enters as log(BA+10). The result is not bounded here.
            return c[0] * p + c[1] * q + ((1 + c[2] * p + c[3] * q) * (c[4] + c[5] * (tree.Stand.BGI / 1000) * Math.Log(1 + dbh) + c[6] * dbh + c[7] * (Math.Log(tree.BAL + 1) / Math.Sqrt(1 + dbh)) + c[8] * Math.Log(standBA + 10) + c[9] * tree.BAL));
        }

        private static double GetDBHI_ALNUS(AcadianTree tree)
        {
            // Alder is floored at 3 cm and ignores management, BGI and stand basal area.
            var dbh = tree.DBH; if (dbh < 3) dbh = 3;

            return 1.80570751164088 + 0.148134097216255 * Math.Log(1 + dbh) + -0.0978746620950283 * dbh + -0.425947271702697 * Math.Log(tree.BAL + 10);
        }

        private static double GetDBHI_PIAB(AcadianTree tree)
        {
            // Norway spruce scales the white spruce prediction, floored at 0.01. For example, with
            // white spruce 0.3, BAL 0 and stand BA 0, the result is 0.14291344 + 0.3·e^0.05793548
            // ≈ 0.1429 + 0.3179 = 0.4608.
            double whiteSpruceDbhi = GetDBHI(tree, PIGL); if (whiteSpruceDbhi < 0.01) whiteSpruceDbhi = 0.01;

            var r = 0.14291344 + whiteSpruceDbhi * Math.Exp(0.05793548 + -0.00975494 * tree.BAL + -0.00857093 * standBA);
            // The final increment is also floored at 0.01, so this equation never returns less.
            if (r < 0.01) r = 0.01;

            return r;
        }
    }
}
