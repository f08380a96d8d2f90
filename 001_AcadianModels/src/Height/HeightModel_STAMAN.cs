/*
 * Predicts a tree's total height from its diameter with a species-specific curve whose
 * coefficients depend on the stand's climate class and site class. The constructor runs
 * Initialize, which fills two 3-by-4 grids of per-species coefficient sets. The grid read by the
 * three-parameter equation is for stands with any management other than PCT or Plant, and the grid
 * read by the four-parameter, age-dependent equation is for those two. Each grid is passed through
 * AcadianSpecies.AssignSurrogateParameters for every species of the stand model before it is
 * stored in a field. Variant_PredictHeight then chooses the grid from the stand's management,
 * indexes it by climate and site, looks up the tree's species and evaluates the matching equation,
 * optionally using diameter and age projected to the end of the current cycle.
 */
using SOLTAZO.CommonModels;
using SOLTAZO.CommonModels.Height;
using System;

namespace SOLTAZO.AcadianModels.Height
{
    /// <summary>
    /// Height-diameter model using species coefficients by climate and site class,
    /// with separate equations for natural and managed (planted or thinned) stands.
    /// </summary>
    internal sealed class HeightModel_STAMAN : HeightModel<AcadianStandModel, AcadianStand, AcadianTree>
    {       
        /// <summary>
        /// Coefficients for stands that are neither PCT nor Plant, indexed as [NbClimate - 1,
        /// NbSite - 1]. Each species entry holds three values: the curve's height gain above 1.3,
        /// the rate on diameter, and the shape exponent. It is assigned only once, at the end of
        /// the first region of Initialize.
        /// </summary>
        private TreeSpeciesCoefficients[,] ClimateSiteCoeff;
        /// <summary>
        /// Coefficients for PCT and Plant stands, indexed the same way as ClimateSiteCoeff. Each
        /// species entry holds four values: the first three play the same roles as in the other
        /// grid, and the fourth is a per-year slope that adds stand age to the height gain. It is
        /// assigned only at the end of Initialize.
        /// </summary>
        private TreeSpeciesCoefficients[,] ClimateSiteCoeff_Managed;

        /// <summary>
        /// The base constructor runs before this body, as C# requires, and Initialize reads
        /// StandModel.Species. Both grids are therefore built from the species list that is in
        /// place at construction time.
        /// </summary>
        public HeightModel_STAMAN(AcadianStandModel parent) : base(parent)
        {
            // Both grids are built eagerly, once per instance. If any step of Initialize throws,
            // the constructor fails and no usable model exists.
            Initialize();            
        }

        /// <summary>
        /// Builds the first grid, hands it to the surrogate step and stores it in ClimateSiteCoeff.
        /// It then does the same for the second grid and ClimateSiteCoeff_Managed. Each grid has 12
        /// cells with the same 20 species, but the grids store arrays of different lengths: three
        /// values in the first and four in the second. The prediction code reads exactly that many
        /// elements from each.
        /// </summary>
        private void Initialize()
        {
            #region Equation 1
            // Rows correspond to climate classes 1 to 3 and columns to site classes 1 to 4,
            // because the prediction indexes with NbClimate - 1 and NbSite - 1. Changing either
            // dimension also changes which class values can be looked up without an
            // IndexOutOfRangeException.
            TreeSpeciesCoefficients[,] ClimateSiteCoeff_Natural = new TreeSpeciesCoefficients[3, 4];
            // GetUpperBound(0) returns 2 for a length of 3, so the inclusive comparison visits
            // rows 0, 1 and 2.
            for (int i = 0; i <= ClimateSiteCoeff_Natural.GetUpperBound(0); i++)
            {
                // GetUpperBound(1) returns 3, so columns 0 to 3 are visited. Together with the
                // outer loop this allocates all 12 cells before any Add call, which would
                // otherwise fail on a null cell.
                for(int j = 0; j <= ClimateSiteCoeff_Natural.GetUpperBound(1); j++)
                {
                    // Each cell gets its own TreeSpeciesCoefficients instance, built with the
                    // stand model's species count. Cells that hold identical numbers are still
                    // separate objects, so editing one cell never changes another.
                    ClimateSiteCoeff_Natural[i, j] = new TreeSpeciesCoefficients(StandModel.Species.Count);
                }
            }
            // Cell [0, 0] is climate 1 and site 1. Every natural-table array is {gain, rate,
            // shape} for h = 1.3 + gain * (1 - e^(-rate * dbh))^shape. Larger diameters push the
            // bracket toward 1, so height levels off near 1.3 + gain.
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.BlackSpruce, new double[] { 23.18601, 0.05757271, 1.355341 });
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.RedSpruce, new double[] { 24.32606, 0.04655375, 1.158957 });
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.WhiteSpruce, new double[] { 28.95772, 0.03378544, 1.158964 });
            // Worked example with BalsamFir in this cell at dbh 20: rate * dbh = 1.3263, e^-1.3263
            // = 0.2655, 1 - 0.2655 = 0.7345, and 0.7345^1.289873 = 0.6717. Then 21.25253 * 0.6717
            // = 14.275, and adding 1.3 gives about 15.58.
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.BalsamFir, new double[] { 21.25253, 0.06631383, 1.289873 });
            // WhitePine carries these same three values in cell [1, 0]. In each site column, rows
            // 0 and 1 match for this species, while row 2 has its own values.
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.WhitePine, new double[] { 44.47033, 0.01195002, 0.8315555 });
            // JackPine has one triple per site column, repeated unchanged in all three climate
            // rows. This one reappears in cells [1, 0] and [2, 0].
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.JackPine, new double[] { 24.2083, 0.04902009, 1.32961 });
            // RedPine has this exact triple in all 12 natural cells, so for this species neither
            // climate nor site changes the prediction.
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.RedPine, new double[] { 18.87751, 0.106697, 2.482051 });
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.WhiteCedar, new double[] { 17.14479, 0.04367275, 0.8793679 });
            // EasternHemlock also uses a single triple in every natural cell. Its large gain and
            // very small rate make height rise slowly with diameter: at dbh 30, e^-0.05715 =
            // 0.9445, 1 - 0.9445 = 0.0555, 0.0555^0.5686096 = 0.1933, and 68.96454 * 0.1933 + 1.3
            // is about 14.63.
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.EasternHemlock, new double[] { 68.96454, 0.001904985, 0.5686096 });
            // Tamarack, like JackPine, depends only on the site column. The same triple is
            // repeated in cells [1, 0] and [2, 0].
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.Tamarack, new double[] { 25.66693, 0.04109199, 0.8310075 });
            // AmericanBeech follows the same site-only pattern, with one triple per column in all
            // three climate rows.
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.AmericanBeech, new double[] { 17.65027, 0.08080921, 1.065282 });
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.SugarMaple, new double[] { 19.33382, 0.05878014, 0.7588981 });
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.RedMaple, new double[] { 16.51852, 0.1024882, 1.072432 });
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.YellowBirch, new double[] { 19.38775, 0.03746209, 0.644488 });
            // RedOak is identical in all 12 natural cells.
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.RedOak, new double[] { 19.45204, 0.06996959, 1.132598 });
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.WhiteBirch, new double[] { 16.53259, 0.07108832, 0.8696823 });
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.QuakingAspen, new double[] { 23.61382, 0.06482993, 1.2924 });
            // NorwaySpruce repeats WhiteSpruce's triple in this cell and in every other natural
            // cell. To keep the two species in step, both rows must be edited together.
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.NorwaySpruce, new double[] { 28.95772, 0.03378544, 1.158964 });
            // GrayBirch has the same triple in every natural cell.
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.GrayBirch, new double[] { 13.79168, 0.1394093, 1.223613 });
            // WhiteAsh is likewise constant over all 12 natural cells. It is the last of the 20
            // species added to each cell, before the next cell begins.
            ClimateSiteCoeff_Natural[0, 0].Add(AcadianSpecies.WhiteAsh, new double[] { 23.16683, 0.04222165, 0.763251 });

            // Cell [0, 1] is climate 1 and site 2. The species order and count match cell [0, 0],
            // so each cell resolves the same 20 species.
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.BlackSpruce, new double[] { 20.7713, 0.06650202, 1.422605 });
            // RedSpruce differs from cell to cell in both climate and site, so it has no shared
            // pattern to preserve when editing.
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.RedSpruce, new double[] { 31.12315, 0.0189178, 0.7655125 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.WhiteSpruce, new double[] { 28.12597, 0.03216511, 1.088927 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.BalsamFir, new double[] { 20.77042, 0.06151107, 1.25647 });
            // This WhitePine triple has a gain of 78.08277 and a rate of 0.002489834, so the curve
            // stays far below its plateau at typical diameters. The same values appear in cell [1,
            // 1].
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.WhitePine, new double[] { 78.08277, 0.002489834, 0.5808924 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.JackPine, new double[] { 22.86631, 0.04464429, 1.046821 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.RedPine, new double[] { 18.87751, 0.106697, 2.482051 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.WhiteCedar, new double[] { 23.47775, 0.01987497, 0.8128192 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.EasternHemlock, new double[] { 68.96454, 0.001904985, 0.5686096 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.Tamarack, new double[] { 22.65515, 0.06072739, 1.268512 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.AmericanBeech, new double[] { 17.78148, 0.06486545, 0.9516201 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.SugarMaple, new double[] { 18.83499, 0.06522068, 0.8397804 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.RedMaple, new double[] { 16.43244, 0.08212718, 0.9011797 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.YellowBirch, new double[] { 22.56324, 0.01648797, 0.4956574 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.RedOak, new double[] { 19.45204, 0.06996959, 1.132598 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.WhiteBirch, new double[] { 17.40919, 0.05335435, 0.7858469 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.QuakingAspen, new double[] { 26.5439, 0.05870415, 1.19964 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.NorwaySpruce, new double[] { 28.12597, 0.03216511, 1.088927 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.GrayBirch, new double[] { 13.79168, 0.1394093, 1.223613 });
            ClimateSiteCoeff_Natural[0, 1].Add(AcadianSpecies.WhiteAsh, new double[] { 23.16683, 0.04222165, 0.763251 });

            // Cell [0, 2] is climate 1 and site 3.
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.BlackSpruce, new double[] { 20.31891, 0.07373289, 1.57128 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.RedSpruce, new double[] { 26.56893, 0.03587938, 1.082636 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.WhiteSpruce, new double[] { 27.8592, 0.03151324, 1.036475 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.BalsamFir, new double[] { 21.48151, 0.06785569, 1.470737 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.WhitePine, new double[] { 45.05784, 0.01108631, 0.8766709 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.JackPine, new double[] { 20.31051, 0.06742117, 1.290467 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.RedPine, new double[] { 18.87751, 0.106697, 2.482051 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.WhiteCedar, new double[] { 22.611, 0.02464668, 0.895115 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.EasternHemlock, new double[] { 68.96454, 0.001904985, 0.5686096 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.Tamarack, new double[] { 22.41921, 0.05840703, 1.180528 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.AmericanBeech, new double[] { 17.28634, 0.04670273, 0.7497827 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.SugarMaple, new double[] { 19.48122, 0.05931553, 0.7975903 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.RedMaple, new double[] { 17.9243, 0.05872665, 0.8198724 });
            // In this cell YellowBirch has a larger gain (30.34748) and a smaller rate than in its
            // neighbouring cells, which spreads its height gain over a wider diameter range.
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.YellowBirch, new double[] { 30.34748, 0.01034551, 0.5210697 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.RedOak, new double[] { 19.45204, 0.06996959, 1.132598 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.WhiteBirch, new double[] { 16.876, 0.06212417, 0.8005754 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.QuakingAspen, new double[] { 28.37922, 0.03071663, 0.7413825 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.NorwaySpruce, new double[] { 27.8592, 0.03151324, 1.036475 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.GrayBirch, new double[] { 13.79168, 0.1394093, 1.223613 });
            ClimateSiteCoeff_Natural[0, 2].Add(AcadianSpecies.WhiteAsh, new double[] { 23.16683, 0.04222165, 0.763251 });

            // Cell [0, 3] is climate 1 and site 4, the last column of the first climate row.
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.BlackSpruce, new double[] { 19.36061, 0.07028423, 1.455994 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.RedSpruce, new double[] { 24.26933, 0.0358931, 0.9830787 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.WhiteSpruce, new double[] { 27.14851, 0.03402037, 1.210725 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.BalsamFir, new double[] { 20.96898, 0.0639302, 1.383432 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.WhitePine, new double[] { 25.82964, 0.03632252, 1.116887 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.JackPine, new double[] { 23.36828, 0.04199237, 0.9641156 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.RedPine, new double[] { 18.87751, 0.106697, 2.482051 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.WhiteCedar, new double[] { 17.17555, 0.04380433, 1.103937 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.EasternHemlock, new double[] { 68.96454, 0.001904985, 0.5686096 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.Tamarack, new double[] { 20.2511, 0.06787911, 1.261584 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.AmericanBeech, new double[] { 15.05287, 0.06080845, 0.7338178 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.SugarMaple, new double[] { 23.27883, 0.04343594, 0.8760922 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.RedMaple, new double[] { 17.36035, 0.0625318, 0.7880905 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.YellowBirch, new double[] { 20.82939, 0.03339595, 0.6154428 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.RedOak, new double[] { 19.45204, 0.06996959, 1.132598 });
            // WhiteBirch here has a gain near 31 with a low rate. In the other cells it has a gain
            // near 16 to 20 with higher rates.
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.WhiteBirch, new double[] { 30.98186, 0.01249196, 0.5873846 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.QuakingAspen, new double[] { 23.83985, 0.06146866, 1.327727 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.NorwaySpruce, new double[] { 27.14851, 0.03402037, 1.210725 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.GrayBirch, new double[] { 13.79168, 0.1394093, 1.223613 });
            ClimateSiteCoeff_Natural[0, 3].Add(AcadianSpecies.WhiteAsh, new double[] { 23.16683, 0.04222165, 0.763251 });

            // Cell [1, 0] is climate 2 and site 1. Its WhiteSpruce, WhitePine, JackPine, Tamarack
            // and AmericanBeech rows repeat those of cell [0, 0].
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.BlackSpruce, new double[] { 22.96841, 0.04825086, 1.153797 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.RedSpruce, new double[] { 21.0191, 0.05493705, 1.280879 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.WhiteSpruce, new double[] { 28.95772, 0.03378544, 1.158964 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.BalsamFir, new double[] { 23.23594, 0.05598385, 1.307375 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.WhitePine, new double[] { 44.47033, 0.01195002, 0.8315555 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.JackPine, new double[] { 24.2083, 0.04902009, 1.32961 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.RedPine, new double[] { 18.87751, 0.106697, 2.482051 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.WhiteCedar, new double[] { 21.21189, 0.02837738, 0.8516414 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.EasternHemlock, new double[] { 68.96454, 0.001904985, 0.5686096 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.Tamarack, new double[] { 25.66693, 0.04109199, 0.8310075 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.AmericanBeech, new double[] { 17.65027, 0.08080921, 1.065282 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.SugarMaple, new double[] { 20.42555, 0.05385308, 0.7449343 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.RedMaple, new double[] { 17.80015, 0.08109261, 0.9669525 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.YellowBirch, new double[] { 18.94104, 0.06015917, 0.8806982 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.RedOak, new double[] { 19.45204, 0.06996959, 1.132598 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.WhiteBirch, new double[] { 17.92487, 0.08871626, 1.226286 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.QuakingAspen, new double[] { 28.2392, 0.03776242, 0.8611863 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.NorwaySpruce, new double[] { 28.95772, 0.03378544, 1.158964 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.GrayBirch, new double[] { 13.79168, 0.1394093, 1.223613 });
            ClimateSiteCoeff_Natural[1, 0].Add(AcadianSpecies.WhiteAsh, new double[] { 23.16683, 0.04222165, 0.763251 });

            // Cell [1, 1] is climate 2 and site 2.
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.BlackSpruce, new double[] { 20.54796, 0.06489233, 1.375486 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.RedSpruce, new double[] { 20.26532, 0.06284204, 1.399145 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.WhiteSpruce, new double[] { 28.12597, 0.03216511, 1.088927 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.BalsamFir, new double[] { 23.4076, 0.05381377, 1.291696 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.WhitePine, new double[] { 78.08277, 0.002489834, 0.5808924 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.JackPine, new double[] { 22.86631, 0.04464429, 1.046821 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.RedPine, new double[] { 18.87751, 0.106697, 2.482051 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.WhiteCedar, new double[] { 21.52283, 0.02545865, 0.8201972 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.EasternHemlock, new double[] { 68.96454, 0.001904985, 0.5686096 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.Tamarack, new double[] { 22.65515, 0.06072739, 1.268512 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.AmericanBeech, new double[] { 17.78148, 0.06486545, 0.9516201 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.SugarMaple, new double[] { 19.36454, 0.06209012, 0.7816182 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.RedMaple, new double[] { 19.79957, 0.05017252, 0.7499671 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.YellowBirch, new double[] { 19.43853, 0.04679411, 0.7214299 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.RedOak, new double[] { 19.45204, 0.06996959, 1.132598 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.WhiteBirch, new double[] { 18.27587, 0.06417542, 0.8676997 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.QuakingAspen, new double[] { 31.6335, 0.02357585, 0.6909334 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.NorwaySpruce, new double[] { 28.12597, 0.03216511, 1.088927 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.GrayBirch, new double[] { 13.79168, 0.1394093, 1.223613 });
            ClimateSiteCoeff_Natural[1, 1].Add(AcadianSpecies.WhiteAsh, new double[] { 23.16683, 0.04222165, 0.763251 });

            // Cell [1, 2] is climate 2 and site 3.
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.BlackSpruce, new double[] { 20.39758, 0.06133135, 1.289917 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.RedSpruce, new double[] { 20.45485, 0.05725246, 1.377995 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.WhiteSpruce, new double[] { 27.8592, 0.03151324, 1.036475 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.BalsamFir, new double[] { 20.70114, 0.07336792, 1.639223 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.WhitePine, new double[] { 45.05784, 0.01108631, 0.8766709 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.JackPine, new double[] { 20.31051, 0.06742117, 1.290467 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.RedPine, new double[] { 18.87751, 0.106697, 2.482051 });
            // WhiteCedar in this cell has a gain of 39.21914 with a rate of 0.005330809. The other
            // cells use gains of about 15 to 24 with higher rates.
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.WhiteCedar, new double[] { 39.21914, 0.005330809, 0.5907257 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.EasternHemlock, new double[] { 68.96454, 0.001904985, 0.5686096 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.Tamarack, new double[] { 22.41921, 0.05840703, 1.180528 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.AmericanBeech, new double[] { 17.28634, 0.04670273, 0.7497827 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.SugarMaple, new double[] { 18.62923, 0.06081783, 0.7502177 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.RedMaple, new double[] { 18.7772, 0.06039929, 0.89377 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.YellowBirch, new double[] { 17.35413, 0.06331383, 0.9003065 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.RedOak, new double[] { 19.45204, 0.06996959, 1.132598 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.WhiteBirch, new double[] { 17.64736, 0.07511485, 1.138982 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.QuakingAspen, new double[] { 25.87434, 0.04404626, 0.890977 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.NorwaySpruce, new double[] { 27.8592, 0.03151324, 1.036475 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.GrayBirch, new double[] { 13.79168, 0.1394093, 1.223613 });
            ClimateSiteCoeff_Natural[1, 2].Add(AcadianSpecies.WhiteAsh, new double[] { 23.16683, 0.04222165, 0.763251 });

            // Cell [1, 3] is climate 2 and site 4.
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.BlackSpruce, new double[] { 20.44248, 0.05950474, 1.233163 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.RedSpruce, new double[] { 19.06626, 0.07327585, 1.530123 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.WhiteSpruce, new double[] { 27.14851, 0.03402037, 1.210725 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.BalsamFir, new double[] { 18.22231, 0.08327907, 1.528248 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.WhitePine, new double[] { 25.82964, 0.03632252, 1.116887 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.JackPine, new double[] { 23.36828, 0.04199237, 0.9641156 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.RedPine, new double[] { 18.87751, 0.106697, 2.482051 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.WhiteCedar, new double[] { 15.82233, 0.04779032, 0.9401646 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.EasternHemlock, new double[] { 68.96454, 0.001904985, 0.5686096 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.Tamarack, new double[] { 20.2511, 0.06787911, 1.261584 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.AmericanBeech, new double[] { 15.05287, 0.06080845, 0.7338178 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.SugarMaple, new double[] { 17.71899, 0.0761317, 0.8133441 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.RedMaple, new double[] { 14.61144, 0.1237608, 1.181431 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.YellowBirch, new double[] { 18.54686, 0.04918307, 0.8447353 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.RedOak, new double[] { 19.45204, 0.06996959, 1.132598 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.WhiteBirch, new double[] { 17.68674, 0.07120106, 1.066163 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.QuakingAspen, new double[] { 22.57762, 0.05292549, 0.7641625 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.NorwaySpruce, new double[] { 27.14851, 0.03402037, 1.210725 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.GrayBirch, new double[] { 13.79168, 0.1394093, 1.223613 });
            ClimateSiteCoeff_Natural[1, 3].Add(AcadianSpecies.WhiteAsh, new double[] { 23.16683, 0.04222165, 0.763251 });
                     
            // Cell [2, 0] is climate 3 and site 1. Here WhiteSpruce and WhitePine switch to their
            // own values, unlike rows 0 and 1, which share them.
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.BlackSpruce, new double[] { 20.90777, 0.06231932, 1.267034 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.RedSpruce, new double[] { 25.98326, 0.03063362, 0.8902882 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.WhiteSpruce, new double[] { 22.8268, 0.04681751, 1.274476 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.BalsamFir, new double[] { 23.33172, 0.05256545, 1.25694 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.WhitePine, new double[] { 27.94406, 0.02356439, 0.8213237 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.JackPine, new double[] { 24.2083, 0.04902009, 1.32961 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.RedPine, new double[] { 18.87751, 0.106697, 2.482051 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.WhiteCedar, new double[] { 19.60809, 0.03034666, 0.7589042 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.EasternHemlock, new double[] { 68.96454, 0.001904985, 0.5686096 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.Tamarack, new double[] { 25.66693, 0.04109199, 0.8310075 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.AmericanBeech, new double[] { 17.65027, 0.08080921, 1.065282 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.SugarMaple, new double[] { 22.58756, 0.04078817, 0.6155772 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.RedMaple, new double[] { 18.43955, 0.07233617, 0.8396673 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.YellowBirch, new double[] { 19.99115, 0.05236375, 0.7756588 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.RedOak, new double[] { 19.45204, 0.06996959, 1.132598 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.WhiteBirch, new double[] { 19.66292, 0.06912768, 0.9407783 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.QuakingAspen, new double[] { 25.61623, 0.03876316, 0.7366493 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.NorwaySpruce, new double[] { 22.8268, 0.04681751, 1.274476 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.GrayBirch, new double[] { 13.79168, 0.1394093, 1.223613 });
            ClimateSiteCoeff_Natural[2, 0].Add(AcadianSpecies.WhiteAsh, new double[] { 23.16683, 0.04222165, 0.763251 });

            // Cell [2, 1] is climate 3 and site 2.
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.BlackSpruce, new double[] { 20.08564, 0.07060641, 1.461607 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.RedSpruce, new double[] { 22.7063, 0.04379992, 1.056626 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.WhiteSpruce, new double[] { 26.37076, 0.03339405, 1.113409 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.BalsamFir, new double[] { 24.37549, 0.04521478, 1.17249 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.WhitePine, new double[] { 29.54768, 0.02778064, 1.092936 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.JackPine, new double[] { 22.86631, 0.04464429, 1.046821 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.RedPine, new double[] { 18.87751, 0.106697, 2.482051 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.WhiteCedar, new double[] { 21.06364, 0.02350114, 0.7051958 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.EasternHemlock, new double[] { 68.96454, 0.001904985, 0.5686096 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.Tamarack, new double[] { 22.65515, 0.06072739, 1.268512 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.AmericanBeech, new double[] { 17.78148, 0.06486545, 0.9516201 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.SugarMaple, new double[] { 22.99713, 0.03445381, 0.5887272 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.RedMaple, new double[] { 20.01044, 0.04574029, 0.6860201 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.YellowBirch, new double[] { 18.42188, 0.06397115, 0.840517 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.RedOak, new double[] { 19.45204, 0.06996959, 1.132598 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.WhiteBirch, new double[] { 20.34619, 0.05658223, 0.8548666 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.QuakingAspen, new double[] { 23.82618, 0.04874026, 0.8582438 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.NorwaySpruce, new double[] { 26.37076, 0.03339405, 1.113409 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.GrayBirch, new double[] { 13.79168, 0.1394093, 1.223613 });
            ClimateSiteCoeff_Natural[2, 1].Add(AcadianSpecies.WhiteAsh, new double[] { 23.16683, 0.04222165, 0.763251 });

            // Cell [2, 2] is climate 3 and site 3.
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.BlackSpruce, new double[] { 19.69519, 0.07370471, 1.492339 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.RedSpruce, new double[] { 21.39196, 0.05467645, 1.280621 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.WhiteSpruce, new double[] { 24.20894, 0.03823271, 1.151941 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.BalsamFir, new double[] { 22.98732, 0.04817079, 1.216018 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.WhitePine, new double[] { 27.13071, 0.03387954, 1.160404 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.JackPine, new double[] { 20.31051, 0.06742117, 1.290467 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.RedPine, new double[] { 18.87751, 0.106697, 2.482051 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.WhiteCedar, new double[] { 17.17307, 0.04419405, 0.9554381 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.EasternHemlock, new double[] { 68.96454, 0.001904985, 0.5686096 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.Tamarack, new double[] { 22.41921, 0.05840703, 1.180528 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.AmericanBeech, new double[] { 17.28634, 0.04670273, 0.7497827 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.SugarMaple, new double[] { 22.35391, 0.03826205, 0.666351 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.RedMaple, new double[] { 19.52007, 0.04737289, 0.7282683 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.YellowBirch, new double[] { 18.98238, 0.05589584, 0.859966 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.RedOak, new double[] { 19.45204, 0.06996959, 1.132598 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.WhiteBirch, new double[] { 19.46954, 0.07079544, 1.063817 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.QuakingAspen, new double[] { 21.54816, 0.06381627, 0.9855174 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.NorwaySpruce, new double[] { 24.20894, 0.03823271, 1.151941 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.GrayBirch, new double[] { 13.79168, 0.1394093, 1.223613 });
            ClimateSiteCoeff_Natural[2, 2].Add(AcadianSpecies.WhiteAsh, new double[] { 23.16683, 0.04222165, 0.763251 });

            // Cell [2, 3] is climate 3 and site 4, the last natural cell. After this row every
            // cell has all 20 species entries.
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.BlackSpruce, new double[] { 19.53178, 0.0779606, 1.576895 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.RedSpruce, new double[] { 21.29919, 0.05451364, 1.237663 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.WhiteSpruce, new double[] { 25.38997, 0.03228748, 1.035556 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.BalsamFir, new double[] { 23.29963, 0.04656271, 1.210155 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.WhitePine, new double[] { 29.83459, 0.02669868, 1.029348 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.JackPine, new double[] { 23.36828, 0.04199237, 0.9641156 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.RedPine, new double[] { 18.87751, 0.106697, 2.482051 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.WhiteCedar, new double[] { 17.77704, 0.03760774, 0.9318231 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.EasternHemlock, new double[] { 68.96454, 0.001904985, 0.5686096 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.Tamarack, new double[] { 20.2511, 0.06787911, 1.261584 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.AmericanBeech, new double[] { 15.05287, 0.06080845, 0.7338178 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.SugarMaple, new double[] { 20.98889, 0.04675372, 0.7179698 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.RedMaple, new double[] { 19.30146, 0.04564311, 0.7243815 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.YellowBirch, new double[] { 20.36533, 0.04307524, 0.7886229 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.RedOak, new double[] { 19.45204, 0.06996959, 1.132598 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.WhiteBirch, new double[] { 19.76983, 0.07061478, 1.098681 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.QuakingAspen, new double[] { 22.30758, 0.05302214, 0.8887181 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.NorwaySpruce, new double[] { 25.38997, 0.03228748, 1.035556 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.GrayBirch, new double[] { 13.79168, 0.1394093, 1.223613 });
            ClimateSiteCoeff_Natural[2, 3].Add(AcadianSpecies.WhiteAsh, new double[] { 23.16683, 0.04222165, 0.763251 });
            // Iterating over a rectangular array visits all 12 cells in row-major order. The
            // surrogate step therefore runs on each cell only after every Add call for the whole
            // grid has finished.
            foreach (var cnat in ClimateSiteCoeff_Natural)
            {
                // Each species of the stand model is paired with the cell, so each cell receives
                // one call per model species, including species that have no row of their own in
                // the table.
                foreach(var species in this.StandModel.Species)
                {
                    // The explicit cast throws InvalidCastException if the stand model lists a
                    // species that is not an AcadianSpecies. The cell object itself is passed, so
                    // any change made by this call lands in the grid that is stored next.
                    AcadianSpecies.AssignSurrogateParameters((AcadianSpecies)species, cnat);
                }
            }                                   
            // The field is set only after the surrogate pass, so Variant_PredictHeight always
            // reads the processed grid.
            ClimateSiteCoeff = ClimateSiteCoeff_Natural;
            #endregion

            #region Equation 2
            // Same 3-by-4 layout and the same [NbClimate - 1, NbSite - 1] indexing as the natural
            // grid, but with four values per species.
            TreeSpeciesCoefficients[,] ClimateSiteCoeff_Plantation = new TreeSpeciesCoefficients[3, 4];
            // Rows 0 to 2 are allocated here, exactly as for the natural grid.
            for (int i = 0; i <= ClimateSiteCoeff_Plantation.GetUpperBound(0); i++)
            {
                // Columns 0 to 3. Every cell must exist before the Add calls below.
                for (int j = 0; j <= ClimateSiteCoeff_Plantation.GetUpperBound(1); j++)
                {
                    // Fresh instances again, so the managed grid shares no cell objects with the
                    // natural grid.
                    ClimateSiteCoeff_Plantation[i, j] = new TreeSpeciesCoefficients(StandModel.Species.Count);
                }
            }
            // Cell [0, 0]. Each array is {gain, rate, shape, ageSlope} for h = 1.3 + (gain +
            // ageSlope * age) * (1 - e^(-rate * dbh))^shape, with age capped at 80 in the
            // prediction. In this grid, row 0 of each site column is repeated unchanged in rows 1
            // and 2, so climate has no effect on the managed prediction.
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.BlackSpruce, new double[] { 5.591575, 0.1226053, 1.296378, 0.1755692 });
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.RedSpruce, new double[] { 9.977399, 0.109819, 1.689351, 0.1179598 });
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.WhiteSpruce, new double[] { 9.80105, 0.1094386, 1.834048, 0.1367239 });
            // Worked example with BalsamFir, age 30 and dbh 15. The gain becomes 10.24581 +
            // 0.1477679 * 30 = 14.679. Then e^-1.7907 = 0.1668, 1 - 0.1668 = 0.8332, and
            // 0.8332^1.718741 = 0.7307. So h = 1.3 + 14.679 * 0.7307, which is about 12.03.
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.BalsamFir, new double[] { 10.24581, 0.119383, 1.718741, 0.1477679 });
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.WhitePine, new double[] { 16.45543, 0.04102032, 1.207966, 0.09318255 });
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.JackPine, new double[] { 3.42579, 0.2875402, 2.727892, 0.2340238 });
            // RedPine's four values are the same in all 12 managed cells.
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.RedPine, new double[] { 7.951632, 0.09693676, 1.507799, 0.1247167 });
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.WhiteCedar, new double[] { 16.96231, 0.03486945, 0.8130071, 0.01902864 });
            // EasternHemlock is constant across the managed grid. Its ageSlope of 0.001801507
            // changes the gain by only about 0.14 between age 0 and the age-80 cap.
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.EasternHemlock, new double[] { 38.58981, 0.006709019, 0.6464552, 0.001801507 });
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.Tamarack, new double[] { 17.92963, 0.111569, 2.417981, 0.05906425 });
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.AmericanBeech, new double[] { 7.832202, 0.1526543, 1.016557, 0.1207498 });
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.SugarMaple, new double[] { 15.39687, 0.08654654, 0.9473224, 0.04900945 });
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.RedMaple, new double[] { 13.53609, 0.09535312, 0.9604728, 0.05447634 });
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.YellowBirch, new double[] { 12.76732, 0.1107292, 1.021716, 0.05192365 });
            // RedOak has a negative ageSlope and is identical in every managed cell. Its gain
            // falls with age, from 32.83238 at age 0 to 32.83238 - 0.105961 * 80 = 24.356 at the
            // cap.
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.RedOak, new double[] { 32.83238, 0.03297012, 0.9748634, -0.105961 });
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.WhiteBirch, new double[] { 15.51807, 0.06112596, 0.9118561, 0.05284777 });
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.QuakingAspen, new double[] { 18.22184, 0.06325039, 0.9927683, 0.0834647 });
            // NorwaySpruce mirrors WhiteSpruce here and in every managed cell, as it does in the
            // natural grid.
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.NorwaySpruce, new double[] { 9.80105, 0.1094386, 1.834048, 0.1367239 });
            // GrayBirch is constant over the managed grid.
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.GrayBirch, new double[] { 7.535648, 0.1762775, 1.150721, 0.1395007 });
            // WhiteAsh is constant over the managed grid.
            ClimateSiteCoeff_Plantation[0, 0].Add(AcadianSpecies.WhiteAsh, new double[] { 17.93244, 0.05515604, 0.7315392, 0.0550205 });

            // Cell [0, 1], site 2. Its rows are copied verbatim into cells [1, 1] and [2, 1].
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.BlackSpruce, new double[] { 6.622521, 0.1119029, 1.327856, 0.1426232 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.RedSpruce, new double[] { 12.4359, 0.07986564, 1.508909, 0.08135457 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.WhiteSpruce, new double[] { 10.36722, 0.07531206, 1.400221, 0.133357 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.BalsamFir, new double[] { 10.41241, 0.07898636, 1.300223, 0.1388189 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.WhitePine, new double[] { 19.37401, 0.0367089, 1.191741, 0.07537075 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.JackPine, new double[] { 4.221835, 0.2267796, 2.260214, 0.2116505 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.RedPine, new double[] { 7.951632, 0.09693676, 1.507799, 0.1247167 });
            // WhiteCedar in site 2 has a negative ageSlope, so its gain drops slightly with age:
            // 24.13357 - 0.02512732 * 80 = 22.123 at the cap.
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.WhiteCedar, new double[] { 24.13357, 0.02946589, 1.072451, -0.02512732 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.EasternHemlock, new double[] { 38.58981, 0.006709019, 0.6464552, 0.001801507 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.Tamarack, new double[] { 16.57071, 0.06466748, 1.157732, 0.0866098 });
            // AmericanBeech uses one four-value set in every managed cell.
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.AmericanBeech, new double[] { 7.832202, 0.1526543, 1.016557, 0.1207498 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.SugarMaple, new double[] { 18.80392, 0.06654756, 1.01986, 0.01670033 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.RedMaple, new double[] { 12.19238, 0.07871409, 0.8373172, 0.08213779 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.YellowBirch, new double[] { 15.50534, 0.07760294, 1.201599, 0.02730984 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.RedOak, new double[] { 32.83238, 0.03297012, 0.9748634, -0.105961 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.WhiteBirch, new double[] { 10.31211, 0.08487222, 0.9140871, 0.1087081 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.QuakingAspen, new double[] { 19.65418, 0.06822252, 1.10813, 0.0440181 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.NorwaySpruce, new double[] { 10.36722, 0.07531206, 1.400221, 0.133357 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.GrayBirch, new double[] { 7.535648, 0.1762775, 1.150721, 0.1395007 });
            ClimateSiteCoeff_Plantation[0, 1].Add(AcadianSpecies.WhiteAsh, new double[] { 17.93244, 0.05515604, 0.7315392, 0.0550205 });

            // Cell [0, 2], site 3, copied into cells [1, 2] and [2, 2].
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.BlackSpruce, new double[] { 8.940273, 0.08247261, 1.194974, 0.1224403 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.RedSpruce, new double[] { 12.11147, 0.07336694, 1.314327, 0.08581365 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.WhiteSpruce, new double[] { 9.873483, 0.07121078, 1.236771, 0.1328947 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.BalsamFir, new double[] { 11.27351, 0.07246497, 1.252038, 0.124791 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.WhitePine, new double[] { 14.54675, 0.04374331, 1.068603, 0.1059453 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.JackPine, new double[] { 5.320333, 0.1919487, 1.980029, 0.1827287 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.RedPine, new double[] { 7.951632, 0.09693676, 1.507799, 0.1247167 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.WhiteCedar, new double[] { 14.50315, 0.08352793, 2.16559, 0.006754386 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.EasternHemlock, new double[] { 38.58981, 0.006709019, 0.6464552, 0.001801507 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.Tamarack, new double[] { 14.90272, 0.06855065, 1.199803, 0.1008332 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.AmericanBeech, new double[] { 7.832202, 0.1526543, 1.016557, 0.1207498 });
            // SugarMaple in site 3 has a small negative ageSlope, so its gain drops from 24.33077
            // to about 23.39 by age 80.
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.SugarMaple, new double[] { 24.33077, 0.03688584, 0.8618536, -0.01176357 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.RedMaple, new double[] { 11.7703, 0.08562857, 0.8142291, 0.07621729 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.YellowBirch, new double[] { 12.64821, 0.09088211, 1.054553, 0.05420719 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.RedOak, new double[] { 32.83238, 0.03297012, 0.9748634, -0.105961 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.WhiteBirch, new double[] { 12.31947, 0.06076942, 0.7749622, 0.09433651 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.QuakingAspen, new double[] { 19.14888, 0.07639375, 1.207454, 0.03239742 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.NorwaySpruce, new double[] { 9.873483, 0.07121078, 1.236771, 0.1328947 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.GrayBirch, new double[] { 7.535648, 0.1762775, 1.150721, 0.1395007 });
            ClimateSiteCoeff_Plantation[0, 2].Add(AcadianSpecies.WhiteAsh, new double[] { 17.93244, 0.05515604, 0.7315392, 0.0550205 });

            // Cell [0, 3], site 4, copied into cells [1, 3] and [2, 3]. Editing a managed
            // coefficient for one site means changing all three climate rows to keep them equal.
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.BlackSpruce, new double[] { 11.03817, 0.07553084, 1.267675, 0.09999404 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.RedSpruce, new double[] { 13.44604, 0.07655718, 1.485662, 0.06999193 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.WhiteSpruce, new double[] { 9.651412, 0.06479732, 1.130887, 0.1342799 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.BalsamFir, new double[] { 11.08811, 0.07532368, 1.259724, 0.1193556 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.WhitePine, new double[] { 16.57771, 0.04364006, 1.227473, 0.08702248 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.JackPine, new double[] { 6.853594, 0.1672712, 1.739507, 0.1507176 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.RedPine, new double[] { 7.951632, 0.09693676, 1.507799, 0.1247167 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.WhiteCedar, new double[] { 21.47937, 0.03657735, 1.252794, -0.02305627 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.EasternHemlock, new double[] { 38.58981, 0.006709019, 0.6464552, 0.001801507 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.Tamarack, new double[] { 17.16371, 0.07035864, 1.382712, 0.0354428 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.AmericanBeech, new double[] { 7.832202, 0.1526543, 1.016557, 0.1207498 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.SugarMaple, new double[] { 20.45729, 0.05928807, 1.143241, 0.02212068 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.RedMaple, new double[] { 20.25013, 0.02951633, 0.6648185, 0.02615319 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.YellowBirch, new double[] { 12.93259, 0.09298967, 1.259437, 0.06103658 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.RedOak, new double[] { 32.83238, 0.03297012, 0.9748634, -0.105961 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.WhiteBirch, new double[] { 12.42231, 0.08050768, 0.9434467, 0.08546422 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.QuakingAspen, new double[] { 16.87659, 0.08536536, 1.210289, 0.05163346 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.NorwaySpruce, new double[] { 9.651412, 0.06479732, 1.130887, 0.1342799 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.GrayBirch, new double[] { 7.535648, 0.1762775, 1.150721, 0.1395007 });
            ClimateSiteCoeff_Plantation[0, 3].Add(AcadianSpecies.WhiteAsh, new double[] { 17.93244, 0.05515604, 0.7315392, 0.0550205 });

            // Cell [1, 0]. Its values are identical to cell [0, 0].
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.BlackSpruce, new double[] { 5.591575, 0.1226053, 1.296378, 0.1755692 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.RedSpruce, new double[] { 9.977399, 0.109819, 1.689351, 0.1179598 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.WhiteSpruce, new double[] { 9.80105, 0.1094386, 1.834048, 0.1367239 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.BalsamFir, new double[] { 10.24581, 0.119383, 1.718741, 0.1477679 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.WhitePine, new double[] { 16.45543, 0.04102032, 1.207966, 0.09318255 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.JackPine, new double[] { 3.42579, 0.2875402, 2.727892, 0.2340238 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.RedPine, new double[] { 7.951632, 0.09693676, 1.507799, 0.1247167 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.WhiteCedar, new double[] { 16.96231, 0.03486945, 0.8130071, 0.01902864 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.EasternHemlock, new double[] { 38.58981, 0.006709019, 0.6464552, 0.001801507 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.Tamarack, new double[] { 17.92963, 0.111569, 2.417981, 0.05906425 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.AmericanBeech, new double[] { 7.832202, 0.1526543, 1.016557, 0.1207498 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.SugarMaple, new double[] { 15.39687, 0.08654654, 0.9473224, 0.04900945 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.RedMaple, new double[] { 13.53609, 0.09535312, 0.9604728, 0.05447634 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.YellowBirch, new double[] { 12.76732, 0.1107292, 1.021716, 0.05192365 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.RedOak, new double[] { 32.83238, 0.03297012, 0.9748634, -0.105961 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.WhiteBirch, new double[] { 15.51807, 0.06112596, 0.9118561, 0.05284777 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.QuakingAspen, new double[] { 18.22184, 0.06325039, 0.9927683, 0.0834647 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.NorwaySpruce, new double[] { 9.80105, 0.1094386, 1.834048, 0.1367239 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.GrayBirch, new double[] { 7.535648, 0.1762775, 1.150721, 0.1395007 });
            ClimateSiteCoeff_Plantation[1, 0].Add(AcadianSpecies.WhiteAsh, new double[] { 17.93244, 0.05515604, 0.7315392, 0.0550205 });

            // Cell [1, 1]. Its values are identical to cell [0, 1].
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.BlackSpruce, new double[] { 6.622521, 0.1119029, 1.327856, 0.1426232 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.RedSpruce, new double[] { 12.4359, 0.07986564, 1.508909, 0.08135457 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.WhiteSpruce, new double[] { 10.36722, 0.07531206, 1.400221, 0.133357 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.BalsamFir, new double[] { 10.41241, 0.07898636, 1.300223, 0.1388189 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.WhitePine, new double[] { 19.37401, 0.0367089, 1.191741, 0.07537075 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.JackPine, new double[] { 4.221835, 0.2267796, 2.260214, 0.2116505 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.RedPine, new double[] { 7.951632, 0.09693676, 1.507799, 0.1247167 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.WhiteCedar, new double[] { 24.13357, 0.02946589, 1.072451, -0.02512732 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.EasternHemlock, new double[] { 38.58981, 0.006709019, 0.6464552, 0.001801507 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.Tamarack, new double[] { 16.57071, 0.06466748, 1.157732, 0.0866098 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.AmericanBeech, new double[] { 7.832202, 0.1526543, 1.016557, 0.1207498 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.SugarMaple, new double[] { 18.80392, 0.06654756, 1.01986, 0.01670033 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.RedMaple, new double[] { 12.19238, 0.07871409, 0.8373172, 0.08213779 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.YellowBirch, new double[] { 15.50534, 0.07760294, 1.201599, 0.02730984 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.RedOak, new double[] { 32.83238, 0.03297012, 0.9748634, -0.105961 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.WhiteBirch, new double[] { 10.31211, 0.08487222, 0.9140871, 0.1087081 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.QuakingAspen, new double[] { 19.65418, 0.06822252, 1.10813, 0.0440181 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.NorwaySpruce, new double[] { 10.36722, 0.07531206, 1.400221, 0.133357 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.GrayBirch, new double[] { 7.535648, 0.1762775, 1.150721, 0.1395007 });
            ClimateSiteCoeff_Plantation[1, 1].Add(AcadianSpecies.WhiteAsh, new double[] { 17.93244, 0.05515604, 0.7315392, 0.0550205 });

            // Cell [1, 2]. Its values are identical to cell [0, 2].
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.BlackSpruce, new double[] { 8.940273, 0.08247261, 1.194974, 0.1224403 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.RedSpruce, new double[] { 12.11147, 0.07336694, 1.314327, 0.08581365 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.WhiteSpruce, new double[] { 9.873483, 0.07121078, 1.236771, 0.1328947 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.BalsamFir, new double[] { 11.27351, 0.07246497, 1.252038, 0.124791 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.WhitePine, new double[] { 14.54675, 0.04374331, 1.068603, 0.1059453 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.JackPine, new double[] { 5.320333, 0.1919487, 1.980029, 0.1827287 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.RedPine, new double[] { 7.951632, 0.09693676, 1.507799, 0.1247167 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.WhiteCedar, new double[] { 14.50315, 0.08352793, 2.16559, 0.006754386 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.EasternHemlock, new double[] { 38.58981, 0.006709019, 0.6464552, 0.001801507 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.Tamarack, new double[] { 14.90272, 0.06855065, 1.199803, 0.1008332 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.AmericanBeech, new double[] { 7.832202, 0.1526543, 1.016557, 0.1207498 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.SugarMaple, new double[] { 24.33077, 0.03688584, 0.8618536, -0.01176357 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.RedMaple, new double[] { 11.7703, 0.08562857, 0.8142291, 0.07621729 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.YellowBirch, new double[] { 12.64821, 0.09088211, 1.054553, 0.05420719 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.RedOak, new double[] { 32.83238, 0.03297012, 0.9748634, -0.105961 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.WhiteBirch, new double[] { 12.31947, 0.06076942, 0.7749622, 0.09433651 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.QuakingAspen, new double[] { 19.14888, 0.07639375, 1.207454, 0.03239742 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.NorwaySpruce, new double[] { 9.873483, 0.07121078, 1.236771, 0.1328947 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.GrayBirch, new double[] { 7.535648, 0.1762775, 1.150721, 0.1395007 });
            ClimateSiteCoeff_Plantation[1, 2].Add(AcadianSpecies.WhiteAsh, new double[] { 17.93244, 0.05515604, 0.7315392, 0.0550205 });

            // Cell [1, 3]. Its values are identical to cell [0, 3].
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.BlackSpruce, new double[] { 11.03817, 0.07553084, 1.267675, 0.09999404 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.RedSpruce, new double[] { 13.44604, 0.07655718, 1.485662, 0.06999193 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.WhiteSpruce, new double[] { 9.651412, 0.06479732, 1.130887, 0.1342799 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.BalsamFir, new double[] { 11.08811, 0.07532368, 1.259724, 0.1193556 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.WhitePine, new double[] { 16.57771, 0.04364006, 1.227473, 0.08702248 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.JackPine, new double[] { 6.853594, 0.1672712, 1.739507, 0.1507176 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.RedPine, new double[] { 7.951632, 0.09693676, 1.507799, 0.1247167 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.WhiteCedar, new double[] { 21.47937, 0.03657735, 1.252794, -0.02305627 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.EasternHemlock, new double[] { 38.58981, 0.006709019, 0.6464552, 0.001801507 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.Tamarack, new double[] { 17.16371, 0.07035864, 1.382712, 0.0354428 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.AmericanBeech, new double[] { 7.832202, 0.1526543, 1.016557, 0.1207498 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.SugarMaple, new double[] { 20.45729, 0.05928807, 1.143241, 0.02212068 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.RedMaple, new double[] { 20.25013, 0.02951633, 0.6648185, 0.02615319 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.YellowBirch, new double[] { 12.93259, 0.09298967, 1.259437, 0.06103658 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.RedOak, new double[] { 32.83238, 0.03297012, 0.9748634, -0.105961 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.WhiteBirch, new double[] { 12.42231, 0.08050768, 0.9434467, 0.08546422 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.QuakingAspen, new double[] { 16.87659, 0.08536536, 1.210289, 0.05163346 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.NorwaySpruce, new double[] { 9.651412, 0.06479732, 1.130887, 0.1342799 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.GrayBirch, new double[] { 7.535648, 0.1762775, 1.150721, 0.1395007 });
            ClimateSiteCoeff_Plantation[1, 3].Add(AcadianSpecies.WhiteAsh, new double[] { 17.93244, 0.05515604, 0.7315392, 0.0550205 });

            // Cell [2, 0]. Its values are identical to cells [0, 0] and [1, 0].
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.BlackSpruce, new double[] { 5.591575, 0.1226053, 1.296378, 0.1755692 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.RedSpruce, new double[] { 9.977399, 0.109819, 1.689351, 0.1179598 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.WhiteSpruce, new double[] { 9.80105, 0.1094386, 1.834048, 0.1367239 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.BalsamFir, new double[] { 10.24581, 0.119383, 1.718741, 0.1477679 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.WhitePine, new double[] { 16.45543, 0.04102032, 1.207966, 0.09318255 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.JackPine, new double[] { 3.42579, 0.2875402, 2.727892, 0.2340238 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.RedPine, new double[] { 7.951632, 0.09693676, 1.507799, 0.1247167 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.WhiteCedar, new double[] { 16.96231, 0.03486945, 0.8130071, 0.01902864 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.EasternHemlock, new double[] { 38.58981, 0.006709019, 0.6464552, 0.001801507 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.Tamarack, new double[] { 17.92963, 0.111569, 2.417981, 0.05906425 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.AmericanBeech, new double[] { 7.832202, 0.1526543, 1.016557, 0.1207498 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.SugarMaple, new double[] { 15.39687, 0.08654654, 0.9473224, 0.04900945 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.RedMaple, new double[] { 13.53609, 0.09535312, 0.9604728, 0.05447634 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.YellowBirch, new double[] { 12.76732, 0.1107292, 1.021716, 0.05192365 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.RedOak, new double[] { 32.83238, 0.03297012, 0.9748634, -0.105961 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.WhiteBirch, new double[] { 15.51807, 0.06112596, 0.9118561, 0.05284777 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.QuakingAspen, new double[] { 18.22184, 0.06325039, 0.9927683, 0.0834647 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.NorwaySpruce, new double[] { 9.80105, 0.1094386, 1.834048, 0.1367239 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.GrayBirch, new double[] { 7.535648, 0.1762775, 1.150721, 0.1395007 });
            ClimateSiteCoeff_Plantation[2, 0].Add(AcadianSpecies.WhiteAsh, new double[] { 17.93244, 0.05515604, 0.7315392, 0.0550205 });

            // Cell [2, 1]. Its values are identical to cells [0, 1] and [1, 1].
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.BlackSpruce, new double[] { 6.622521, 0.1119029, 1.327856, 0.1426232 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.RedSpruce, new double[] { 12.4359, 0.07986564, 1.508909, 0.08135457 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.WhiteSpruce, new double[] { 10.36722, 0.07531206, 1.400221, 0.133357 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.BalsamFir, new double[] { 10.41241, 0.07898636, 1.300223, 0.1388189 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.WhitePine, new double[] { 19.37401, 0.0367089, 1.191741, 0.07537075 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.JackPine, new double[] { 4.221835, 0.2267796, 2.260214, 0.2116505 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.RedPine, new double[] { 7.951632, 0.09693676, 1.507799, 0.1247167 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.WhiteCedar, new double[] { 24.13357, 0.02946589, 1.072451, -0.02512732 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.EasternHemlock, new double[] { 38.58981, 0.006709019, 0.6464552, 0.001801507 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.Tamarack, new double[] { 16.57071, 0.06466748, 1.157732, 0.0866098 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.AmericanBeech, new double[] { 7.832202, 0.1526543, 1.016557, 0.1207498 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.SugarMaple, new double[] { 18.80392, 0.06654756, 1.01986, 0.01670033 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.RedMaple, new double[] { 12.19238, 0.07871409, 0.8373172, 0.08213779 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.YellowBirch, new double[] { 15.50534, 0.07760294, 1.201599, 0.02730984 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.RedOak, new double[] { 32.83238, 0.03297012, 0.9748634, -0.105961 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.WhiteBirch, new double[] { 10.31211, 0.08487222, 0.9140871, 0.1087081 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.QuakingAspen, new double[] { 19.65418, 0.06822252, 1.10813, 0.0440181 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.NorwaySpruce, new double[] { 10.36722, 0.07531206, 1.400221, 0.133357 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.GrayBirch, new double[] { 7.535648, 0.1762775, 1.150721, 0.1395007 });
            ClimateSiteCoeff_Plantation[2, 1].Add(AcadianSpecies.WhiteAsh, new double[] { 17.93244, 0.05515604, 0.7315392, 0.0550205 });

            // Cell [2, 2]. Its values are identical to cells [0, 2] and [1, 2].
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.BlackSpruce, new double[] { 8.940273, 0.08247261, 1.194974, 0.1224403 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.RedSpruce, new double[] { 12.11147, 0.07336694, 1.314327, 0.08581365 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.WhiteSpruce, new double[] { 9.873483, 0.07121078, 1.236771, 0.1328947 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.BalsamFir, new double[] { 11.27351, 0.07246497, 1.252038, 0.124791 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.WhitePine, new double[] { 14.54675, 0.04374331, 1.068603, 0.1059453 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.JackPine, new double[] { 5.320333, 0.1919487, 1.980029, 0.1827287 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.RedPine, new double[] { 7.951632, 0.09693676, 1.507799, 0.1247167 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.WhiteCedar, new double[] { 14.50315, 0.08352793, 2.16559, 0.006754386 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.EasternHemlock, new double[] { 38.58981, 0.006709019, 0.6464552, 0.001801507 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.Tamarack, new double[] { 14.90272, 0.06855065, 1.199803, 0.1008332 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.AmericanBeech, new double[] { 7.832202, 0.1526543, 1.016557, 0.1207498 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.SugarMaple, new double[] { 24.33077, 0.03688584, 0.8618536, -0.01176357 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.RedMaple, new double[] { 11.7703, 0.08562857, 0.8142291, 0.07621729 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.YellowBirch, new double[] { 12.64821, 0.09088211, 1.054553, 0.05420719 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.RedOak, new double[] { 32.83238, 0.03297012, 0.9748634, -0.105961 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.WhiteBirch, new double[] { 12.31947, 0.06076942, 0.7749622, 0.09433651 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.QuakingAspen, new double[] { 19.14888, 0.07639375, 1.207454, 0.03239742 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.NorwaySpruce, new double[] { 9.873483, 0.07121078, 1.236771, 0.1328947 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.GrayBirch, new double[] { 7.535648, 0.1762775, 1.150721, 0.1395007 });
            ClimateSiteCoeff_Plantation[2, 2].Add(AcadianSpecies.WhiteAsh, new double[] { 17.93244, 0.05515604, 0.7315392, 0.0550205 });

            // Cell [2, 3], the last managed cell. Its values are identical to cells [0, 3] and [1,
            // 3].
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.BlackSpruce, new double[] { 11.03817, 0.07553084, 1.267675, 0.09999404 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.RedSpruce, new double[] { 13.44604, 0.07655718, 1.485662, 0.06999193 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.WhiteSpruce, new double[] { 9.651412, 0.06479732, 1.130887, 0.1342799 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.BalsamFir, new double[] { 11.08811, 0.07532368, 1.259724, 0.1193556 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.WhitePine, new double[] { 16.57771, 0.04364006, 1.227473, 0.08702248 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.JackPine, new double[] { 6.853594, 0.1672712, 1.739507, 0.1507176 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.RedPine, new double[] { 7.951632, 0.09693676, 1.507799, 0.1247167 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.WhiteCedar, new double[] { 21.47937, 0.03657735, 1.252794, -0.02305627 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.EasternHemlock, new double[] { 38.58981, 0.006709019, 0.6464552, 0.001801507 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.Tamarack, new double[] { 17.16371, 0.07035864, 1.382712, 0.0354428 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.AmericanBeech, new double[] { 7.832202, 0.1526543, 1.016557, 0.1207498 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.SugarMaple, new double[] { 20.45729, 0.05928807, 1.143241, 0.02212068 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.RedMaple, new double[] { 20.25013, 0.02951633, 0.6648185, 0.02615319 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.YellowBirch, new double[] { 12.93259, 0.09298967, 1.259437, 0.06103658 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.RedOak, new double[] { 32.83238, 0.03297012, 0.9748634, -0.105961 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.WhiteBirch, new double[] { 12.42231, 0.08050768, 0.9434467, 0.08546422 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.QuakingAspen, new double[] { 16.87659, 0.08536536, 1.210289, 0.05163346 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.NorwaySpruce, new double[] { 9.651412, 0.06479732, 1.130887, 0.1342799 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.GrayBirch, new double[] { 7.535648, 0.1762775, 1.150721, 0.1395007 });
            ClimateSiteCoeff_Plantation[2, 3].Add(AcadianSpecies.WhiteAsh, new double[] { 17.93244, 0.05515604, 0.7315392, 0.0550205 });

            // Same row-major pass over all 12 managed cells, running only after every cell has
            // been filled.
            foreach (var plan in ClimateSiteCoeff_Plantation)
            {
                // Again each model species is paired with each cell, regardless of which species
                // have rows in the table.
                foreach (var species in this.StandModel.Species)
                {
                    // The cast and its failure mode are the same as in the natural pass. The cell
                    // passed in is the object that ends up in ClimateSiteCoeff_Managed.
                    AcadianSpecies.AssignSurrogateParameters((AcadianSpecies)species, plan);
                }
            }
            // Stored only after the surrogate pass, like the natural grid.
            ClimateSiteCoeff_Managed = ClimateSiteCoeff_Plantation;
            #endregion
        }



        #region Predict Height

        /// <summary>
        /// Returns a height for the tree from one of two curves. With withCycleGrowth false it uses
        /// the current DBH and stand age. With true it uses the diameter and age expected at the
        /// end of the stand's cycle. Neither grid is modified here, so repeated calls with
        /// unchanged tree and stand data give the same result.
        /// </summary>
        public override double Variant_PredictHeight(AcadianTree tree, bool withCycleGrowth = false)
        {
            //Note: Equation requires PredictedDBH_Variant_DBHGrowth to be run first. 
            double expected_dbh = withCycleGrowth ? tree.DBH_AtCycleEnd() : tree.DBH;            
            // Every branch below assigns h before it is returned.
            double h;
            // Only PCT and Plant select the managed curve. Every other management value, including
            // any added later, falls through to the natural curve.
            if (tree.Stand.Management != AcadianManagement.PCT && tree.Stand.Management != AcadianManagement.Plant) //use unmanaged equation
            {
                // The climate and site class values are shifted down by one to become zero-based
                // indexes, so valid inputs are NbClimate 1 to 3 and NbSite 1 to 4. A class value
                // of 0 gives index -1, and anything above those limits runs past the bounds. Both
                // cases raise IndexOutOfRangeException. The returned array has three elements.
                double[] bhg = ClimateSiteCoeff[(byte)tree.Stand.NbClimate - 1, (byte)tree.Stand.NbSite - 1][tree.Species];
                // At dbh 0 the bracket is 1 - e^0 = 0, so h is exactly 1.3. As dbh grows the
                // bracket tends to 1 and h approaches 1.3 + bhg[0]. A negative diameter makes the
                // bracket negative, and Math.Pow with a fractional exponent then returns NaN.
                h = 1.3 + bhg[0] * (Math.Pow(1 - Math.Exp(-bhg[1] * expected_dbh), bhg[2]));
            }
            else //use managed equation
            {
                // The projected age adds the cycle length in whole years, which matches the
                // end-of-cycle diameter used above. Age is not bounded below here.
                int expected_age = withCycleGrowth ? tree.Stand.Age + tree.Stand.Cycle.Years : tree.Stand.Age;
                // Same index rules and exceptions as the natural lookup, but this array has four
                // elements and bhg[3] is the per-year slope.
                double[] bhg = ClimateSiteCoeff_Managed[(byte)tree.Stand.NbClimate - 1, (byte)tree.Stand.NbSite - 1][tree.Species];
                // Ages up to and including 80 enter the gain as they are. Beyond 80 the gain is
                // held at its age-80 value, so older stands stop gaining height from age alone.
                if (expected_age <= 80)
                {
                    // The gain is bhg[0] plus bhg[3] times age, then scaled by the same diameter
                    // bracket as the natural curve. Using the BalsamFir values of cell [0, 0] with
                    // age 30 and dbh 15 gives about 12.03.
                    h = 1.3 + ((bhg[0] + bhg[3] * (expected_age)) * (Math.Pow(1 - Math.Exp(-bhg[1] * expected_dbh), bhg[2])));
                }
                else
                {
                    // The same formula with age fixed at 80. For BalsamFir in cell [0, 0] at age
                    // 100 and dbh 15, the gain is 10.24581 + 0.1477679 * 80 = 22.067, giving h =
                    // 1.3 + 22.067 * 0.7307, which is about 17.43. That is the same as at age 80.
                    h = 1.3 + ((bhg[0] + bhg[3] * (80)) * (Math.Pow(1 - Math.Exp(-bhg[1] * expected_dbh), bhg[2])));
                }
            }         
            // The height is returned as computed, with no rounding and no clamping.
            return h;
        }
        #endregion
    }
}
