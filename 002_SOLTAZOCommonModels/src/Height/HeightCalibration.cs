/*
 * Fits one height multiplier per species by weighted least squares through the origin, comparing
 * measured tree heights with the stand model's predictions. Calibrate filters the measured trees
 * and groups them by species. For each group with enough distinct trees it stores the multiplier
 * and a DBH range in Modifiers, or issues a warning when the multiplier is out of bounds.
 */
using SOLTAZO.CommonModels.Calibration;
using System;
using System.Linq;

namespace SOLTAZO.CommonModels.Height
{
    /// <summary>
    /// Represents a height prediction calibration method that uses re-measured site index (modifiers) to localize predictions.
    /// </summary>
    public class HeightCalibration : SpeciesCalibration
    {
        public HeightCalibration(TreeSpeciesList modelSpecies)
            : base(modelSpecies)
        {

        }

        public override void Calibrate(IStand stand)
        {
            // When disabled, this returns before RemoveCalibration, so earlier results are left as
            // they are.
            if (!this.Enabled)
                return;

            this.RemoveCalibration();

            // Exit if no trees with heights - nothing to calibrate on.
            var heightedTrees = stand.GetTrees().Where(t => t.HasHeight).ToList();
            if (heightedTrees.Count == 0)
                return;

            // If trees are weighted, select only those with weights.
            bool hasWeights = heightedTrees.Count(x => x.Weight > 0) > 0;
            // If any measured tree has a positive Weight, zero-weight trees are dropped and Weight
            // replaces the Stems or BA weighting below; e.g. weights {0, 2, 1} keep two trees.
            if (hasWeights)            
                heightedTrees = heightedTrees.Where(x => x.Weight > 0).ToList();

            foreach (var group in heightedTrees.GroupBy(t => t.Species))
            {
                double prediction = 0;
                double prediction_sq = 0;
                // The MinObservations threshold counts distinct tree IDs in the species group, not
                // records.
                int observations = group.GroupBy(x => x.ID).Count();
                double min = Double.MaxValue, max = Double.MinValue;

                if (observations >= this.MinObservations)
                {
                    if (hasWeights)
                    {
                        foreach (var t in group)
                        {
                            // Filter out zero weights, but do not exclude them from 'Observations'.
                            if (t.Weight > 0)
                            {
                                var pred = stand.Model.PredictHeight(t);
                                // Accumulates Σ h·p·w and Σ p²·w for the through-origin slope of
                                // measured on predicted height. Here w is Weight; in BA mode it is
                                // Stems·BA, and otherwise it is Stems.
                                prediction += t.Height * pred * t.Weight;
                                prediction_sq += pred * pred * t.Weight;
                                observations++;
                                min = Math.Min(min, t.DBH);
                                max = Math.Max(max, t.DBH);
                            }
                        }
                    }
                    else if (this.WeightMode == TreeWeightModes.BA)
                    {
                        foreach (var t in group)
                        {
                            var pred = stand.Model.PredictHeight(t);
                            prediction += t.Height * pred * t.Stems * t.BA;
                            prediction_sq += pred * pred * t.Stems * t.BA;
                            observations++;
                            min = Math.Min(min, t.DBH);
                            max = Math.Max(max, t.DBH);
                        }
                    }
                    else
                    {
                        foreach (var t in group)
                        {
                            var pred = stand.Model.PredictHeight(t);
                            prediction += t.Height * pred * t.Stems;
                            prediction_sq += pred * pred * t.Stems;
                            observations++;
                            min = Math.Min(min, t.DBH);
                            max = Math.Max(max, t.DBH);
                        }
                    }

                    // m = Σ h·p·w / Σ p²·w; e.g. one tree measured at 22 and predicted at 20 with
                    // weight 1 gives 440/400 = 1.1.
                    var m = (float)(prediction / prediction_sq);

                    // The multiplier is accepted only within 1 ± MaxAbsoluteModifier; with 0.2, m
                    // must lie in 0.8–1.2. Otherwise no value is written for the species and a
                    // warning is issued.
                    if (m  < 1 - this.MaxAbsoluteModifier || m > this.MaxAbsoluteModifier + 1)
                    {
                        Dispatch.Warning("Height modifier", WarningLevel.Low, 9186, "Height model modifier '{0:0.####}' was ignored for species '{1}' for survey ID '{2}' because it was greater than the maximum prediction modification tolerated of '{3}%'."
                            , m, group.Key, heightedTrees[0].Stand.SurveyID, (int)(this.MaxAbsoluteModifier *100));
                    }
                    else
                    {                        
                        var sm = this.Modifiers[group.Key.Code];
                        sm.Modifier = m;
                        // The DBH range of the fitting trees is widened by 5 on each side and
                        // truncated to integers, and the lower bound never falls below the model's
                        // MinDBH. E.g. DBH 12.3–40.7 with MinDBH 2.5 gives 7–45.
                        sm.MinDBH = (int)Math.Max(stand.Model.MinDBH, min - 5);
                        sm.MaxDBH = (int)max + 5;                        
                        Dispatch.Message("Tree missing height prediction modifier '{0:0.####}' set for '{1}' within DBH {2}-{3} cm for survey ID '{4}'.", m, group.Key, sm.MinDBH, sm.MaxDBH, heightedTrees[0].Stand.SurveyID);
                    }
                }            
            }
        }

    }
}
