/*
 * Derives stocking lines for a stand from its mean dry wood specific gravity, weighted by basal
 * area. Each public method takes that mean over trees at or above a DBH threshold and turns it
 * into an intercept with a quadratic. When the mean is not positive or not defined, the intercept
 * falls back to a constant. The result is a line object with fixed settings.
 */
using System;

namespace SOLTAZO.CommonModels.Stocking {
    public static class AcadianStockingLineBuilder {
        public static AdditiveStandDensityIndex GetMaxStandDensityRelationship_1cm(IStand stand) {
            #region Implementation
            double spg = GetMeanSpecificGravity(stand, 1.0);
            double intercept;
            // A NaN mean fails this test, so the constant below is used. Example: spg 0.5 gives
            // 1097.1 - 3198.0 + 3107.6 = 1006.7.
            if (spg > 0) {
                intercept = 4388.4 * Math.Pow(spg, 2) - 6396.0 * spg + 3107.6;
            }
            else {
                intercept = 1000;
            }
            AdditiveStandDensityIndex stockingLine = new AdditiveStandDensityIndex(
                minDBH: 1,
                maxSDI: intercept,
                baseQMD: 25,
                slope: -1.6) {
                ALine = 0.85,
            };
            #endregion
            return stockingLine;
        }
        public static AdditiveStandDensityIndex GetMaxStandDensityRelationship_8p5cm(IStand stand) {
            #region Implementation
            double spg = GetMeanSpecificGravity(stand, 8.5);
            double intercept;
            if (spg > 0) {
                // Example: spg 0.5 gives 1555.775 - 3917.6 + 3238.0 = 876.175.
                intercept = 6223.1 * Math.Pow(spg, 2) - 7835.2 * spg + 3238.0;
            }
            else {
                intercept = 1000;
            }
            AdditiveStandDensityIndex stockingLine = new AdditiveStandDensityIndex(
                minDBH: 8.5,
                maxSDI: intercept,
                baseQMD: 25,
                slope: -1.6) {
                ALine = 0.85,
            };
            #endregion
            return stockingLine;
        }
        public static BasalAreaStockingLine GetMaxBasalAreaRelationship(IStand stand) {
            #region Implementation
            double spg = GetMeanSpecificGravity(stand, 1.0);
            double intercept;
            if (spg > 0) {
                // Example: spg 0.5 gives 91.76 - 220.085 + 170.99 = 42.665.
                intercept = 367.04 * Math.Pow(spg, 2) - 440.17 * spg + 170.99;
            }
            else {
                intercept = 50;
            }
            BasalAreaStockingLine stockingLine = new BasalAreaStockingLine(
                minDBH: 1.0,
                maxBA: intercept) {
                ALine = 0.95
            };
            #endregion
            return stockingLine;
        }
        static double GetMeanSpecificGravity(IStand stand, double minDBH) {
            #region Implementation
            double totalWeightedSG = 0;
            double totalBasalArea = 0;
            #region Foreach tree
            foreach (var tree in stand.GetTrees()) {
                #region DBH decending
                // The loop stops at the first tree below minDBH, so it relies on GetTrees yielding
                // trees in descending DBH order. Because the comparison is negated, a NaN DBH also
                // ends it.
                if (!(tree.DBH >= minDBH)) break;
                #endregion
                #region SW
                // Trees with this code get a fixed specific gravity of 0.3 in place of their
                // species value.
                if (tree.Species == PlantCodes.HemlockHardwood) {
                    totalWeightedSG += (tree.BA * tree.Stems) * 0.3;
                }
                #endregion
                #region Other
                else {
                    totalWeightedSG += (tree.BA * tree.Stems) * tree.Species.Wood_SG_Dry;
                }
                #endregion
                // Basal area is multiplied by stem count, so each record is weighted by the stems
                // it stands for.
                totalBasalArea += (tree.BA * tree.Stems);
            }
            #endregion
            #region Divide by zero
            // The negated test also catches a NaN total, and the NaN result sends callers to their
            // fallback intercept.
            if (!(totalBasalArea > 0)) {
                return double.NaN;
            }
            #endregion
            return totalWeightedSG / totalBasalArea;
            #endregion
        }
    }
}
