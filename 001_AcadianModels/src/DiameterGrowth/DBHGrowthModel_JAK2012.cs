using System;

namespace SOLTAZO.AcadianModels.DiameterGrowth
{
    /// <summary>
    /// Predicts diameter increment indirectly: it first predicts basal-area increment, then
    /// converts the new basal area back to a diameter.
    /// </summary>
    internal sealed class DBHGrowthModel_JAK2012 : BaseDBHGrowthModel
    {
        /// <summary>
        /// Coefficients shared by all species. The species row in SpeciesCoeff_B adds offsets to
        /// A[0], A[1] and A[3].
        /// </summary>
        private readonly double[] Coeff_A;
        private readonly CommonModels.TreeSpeciesCoefficients SpeciesCoeff_B;

        public DBHGrowthModel_JAK2012(AcadianStandModel parent) : base(parent)
        {
            /**** Coefficients for BA increment ***/
            Coeff_A = new double[6]
            {
                /*B0*/0.0413607,
                /*B1*/0.7185669,
                /*B2*/-1.31e-05,
                /*B3*/-1.8972591,
                /*B4*/-0.2036994,
                /*B5*/-0.1413207
            };

            // Three species offsets per row, used as B[0], B[1] and B[2] in PredictIncrement.
            var parms = new CommonModels.TreeSpeciesCoefficients(MainModel.Species.Count);
            parms.Add(AcadianSpecies.AmericanBeech,         new double[] { /*B0*/-0.032155056,       /*B1*/-0.075831535,          /*B2*/-2.505002885 });
            parms.Add(AcadianSpecies.AmericanElm,           new double[] { /*B0*/-0.002895737,       /*B1*/0.164454907,           /*B2*/-6.021592812 });
            parms.Add(AcadianSpecies.Apple,                 new double[] { /*B0*/-0.040414279,       /*B1*/-0.417150783,          /*B2*/12.2287533 });
            parms.Add(AcadianSpecies.BlackAsh,              new double[] { /*B0*/-0.040671846,       /*B1*/-0.448802153,          /*B2*/13.5274116 });
            parms.Add(AcadianSpecies.BlackCherry,           new double[] { /*B0*/-0.039535519,       /*B1*/-0.394351598,          /*B2*/10.1996803 });
            parms.Add(AcadianSpecies.BalsamFir,             new double[] { /*B0*/-0.023859979,       /*B1*/0.059918141,           /*B2*/-1.967171738 });
            parms.Add(AcadianSpecies.BlackOak,              new double[] { /*B0*/-0.037960268,       /*B1*/-0.410744374,          /*B2*/9.136278599 });
            parms.Add(AcadianSpecies.BalsamPoplar,          new double[] { /*B0*/-0.020854796,       /*B1*/0.000958604,           /*B2*/-7.827200524 });
            parms.Add(AcadianSpecies.BlackSpruce,           new double[] { /*B0*/-0.037626849,       /*B1*/-0.134883331,          /*B2*/3.17628561 });
            parms.Add(AcadianSpecies.BigtoothAspen,         new double[] { /*B0*/-0.035447854,       /*B1*/-0.239043702,          /*B2*/3.995366597 });
            parms.Add(AcadianSpecies.AmericanBasswood,      new double[] { /*B0*/-0.009471708,       /*B1*/0.325441763,           /*B2*/-3.998720215 });
            parms.Add(AcadianSpecies.EasternHemlock,        new double[] { /*B0*/-0.021294044,       /*B1*/0.086307146,           /*B2*/-0.671821932 });
            parms.Add(AcadianSpecies.GreenAsh,              new double[] { /*B0*/0.180801022,        /*B1*/0.737159163,           /*B2*/-12.10950976 });
            parms.Add(AcadianSpecies.GrayBirch,             new double[] { /*B0*/-0.040599349,       /*B1*/-0.479578794,          /*B2*/12.76020008 });
            parms.Add(AcadianSpecies.EasternHophornbeam,    new double[] { /*B0*/-0.038153487,       /*B1*/-0.147981828,          /*B2*/1.195104369 });
            parms.Add(AcadianSpecies.JackPine,              new double[] { /*B0*/-0.0096267,         /*B1*/0.315133581,           /*B2*/-10.05824024 });
            parms.Add(AcadianSpecies.MountainAsh,           new double[] { /*B0*/-0.018153353,       /*B1*/0.155653255,           /*B2*/-11.99086756 });
            parms.Add(AcadianSpecies.NorwaySpruce,          new double[] { /*B0*/0.587651474,        /*B1*/0.766068464,           /*B2*/-15.40554992 });
            parms.Add(AcadianSpecies.WhiteBirch,            new double[] { /*B0*/-0.035755592,       /*B1*/-0.080391211,          /*B2*/-1.666477703 });
            parms.Add(AcadianSpecies.PinCherry,             new double[] { /*B0*/-0.034670134,       /*B1*/-0.109128264,          /*B2*/-2.015423628 });
            parms.Add(AcadianSpecies.QuakingAspen,          new double[] { /*B0*/-0.031138704,       /*B1*/-0.099872355,          /*B2*/1.41747311 });
            parms.Add(AcadianSpecies.RedMaple,              new double[] { /*B0*/-0.031202022,       /*B1*/0.007209031,           /*B2*/0.101816615 });
            parms.Add(AcadianSpecies.RedPine,               new double[] { /*B0*/-0.009434793,       /*B1*/-0.039681728,          /*B2*/-10.1183219 });
            parms.Add(AcadianSpecies.RedOak,                new double[] { /*B0*/-0.014144739,       /*B1*/0.152148606,           /*B2*/-1.170460785 });
            parms.Add(AcadianSpecies.RedSpruce,             new double[] { /*B0*/-0.030119655,       /*B1*/0.015229797,           /*B2*/0.389315448 });
            parms.Add(AcadianSpecies.SugarMaple,            new double[] { /*B0*/-0.026741076,       /*B1*/0.072611263,           /*B2*/-0.602423639 });
            parms.Add(AcadianSpecies.StripedMaple,          new double[] { /*B0*/-0.02425693,        /*B1*/0.039603449,           /*B2*/-27.27774848 });
            parms.Add(AcadianSpecies.SilverMaple,           new double[] { /*B0*/-0.038577304,       /*B1*/-0.433046129,          /*B2*/2.33236188 });
            parms.Add(AcadianSpecies.Tamarack,              new double[] { /*B0*/-0.009155819,       /*B1*/0.286151134,           /*B2*/-3.571061008 });
            parms.Add(AcadianSpecies.WhiteAsh,              new double[] { /*B0*/-0.030953098,       /*B1*/-0.040356678,          /*B2*/1.320356738 });
            parms.Add(AcadianSpecies.WhiteCedar,            new double[] { /*B0*/-0.032409729,       /*B1*/0.024302641,           /*B2*/0.430381604 });
            parms.Add(AcadianSpecies.Willow,                new double[] { /*B0*/-0.033895662,       /*B1*/-0.029569374,          /*B2*/-1.632001237 });
            parms.Add(AcadianSpecies.WhiteOak,              new double[] { /*B0*/-0.038816253,       /*B1*/-0.254244901,          /*B2*/7.83872934 });
            parms.Add(AcadianSpecies.WhitePine,             new double[] { /*B0*/-0.015881422,       /*B1*/0.107642128,           /*B2*/0.049526513 });
            parms.Add(AcadianSpecies.WhiteSpruce,           new double[] { /*B0*/-0.022692781,       /*B1*/0.072532663,           /*B2*/-2.892540368 });
            parms.Add(AcadianSpecies.YellowBirch,           new double[] { /*B0*/-0.032423574,       /*B1*/-0.080052679,          /*B2*/-0.788476908 });

            // Each species in the stand list must be an AcadianSpecies, or the loop cast throws.
            // This runs after all listed rows are added.
            foreach (AcadianSpecies sp in MainModel.Species)
                AcadianSpecies.AssignSurrogateParameters(sp, parms);

            SpeciesCoeff_B = parms;
        }

        internal override double PredictIncrement(AcadianTree tree)
        {
            double[] A = this.Coeff_A;
            double[] B = this.SpeciesCoeff_B[tree.Species];

            //Calculate BA increment
            double pred_ba = (A[0] + B[0]) * Math.Pow(tree.BA, A[1] + B[1] + A[2] * tree.Stand.ClimateIndex) *
                                    Math.Exp((A[3] + B[2] + A[4] * tree.AC_BAL_SW + A[5] * tree.AC_BAL_HW) * tree.BA);

            //Add BA to BA of tree of interest
            pred_ba = pred_ba + tree.BA;

            //convert BA to diameter
            double pred_dbh = Math.Sqrt(pred_ba / 7.854e-05);

            //subract DBH now
            pred_dbh = pred_dbh - tree.DBH;

            return pred_dbh;
        }
    }
}
