/*
 * Computes stocking as stand density scaled by the ratio of average tree volume to a base tree
 * volume. The line's intercept is derived at construction from the slope, base volume and maximum
 * SDI.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLTAZO.CommonModels.Stocking
{
    /// <summary>
    /// Represents a stocking line that relates stand density to the average tree volume relative to a base tree volume.
    /// </summary>
    internal class VolumeStockingLine : StockingLine
    {
        protected readonly double baseTreeVolume;

        public VolumeStockingLine(double minDBH, double maxSDI, double baseTreeVolume, double slope = -1.5)
            : base(minDBH, maxSDI, slope, StockingLine.FindLogIntercept(slope, baseTreeVolume, maxSDI))
        {
            this.baseTreeVolume = baseTreeVolume;
        }

        public double BaseTreeVolume
        {
            get { return baseTreeVolume; }
        }

        public override double GetStocking(IEnumerable<ITree> trees, CycleStage stage = CycleStage.Start)
        {
            // An empty set returns 0; otherwise the first tree's stand supplies both measures.
            if (trees.Count() == 0)
                return 0;

            var stand = trees.First().Stand;
            // At the end of a cycle, volume is read at the AfterCut stage, while density uses the
            // requested stage.
            var volumeStage = stage == CycleStage.End ? CycleStage.AfterCut : stage;
            double avgTreeVolume = stand.Calc(StandMeasure.AvgTreeVolume, MinDBH, volumeStage);
            double density = stand.Calc(StandMeasure.Density, MinDBH, stage);

            return GetStocking(avgTreeVolume, density);
        }

        public double GetStocking(double avgTreeVolume, double density)
        {
            if (avgTreeVolume == 0)
                return 0;

            // The exponent is the negated LogSlope; if LogSlope is −1.5, a mean volume four times
            // the base gives density × 8.
            return density * Math.Pow(avgTreeVolume / baseTreeVolume, -LogSlope);
        }
    }
}
