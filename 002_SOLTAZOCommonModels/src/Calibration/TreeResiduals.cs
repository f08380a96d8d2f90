/*
 * Pairs observed tree measurements with model predictions over a period, so that residuals and
 * annual increments can be compared. Each Construct overload reads ITree objects for the start and
 * end of the period. It asks the start tree's stand model for predicted height and crown ratio,
 * and stores every value as an _ObservedPredictedPair of floats. Missing measurements are stored
 * as NaN and missing stem counts as 0, so any residual or increment that involves a NaN also comes
 * out NaN.
 */
namespace SOLTAZO.CommonModels.Calibration
{
    /// <summary>
    /// Observed and predicted values of a single tree over a period of years
    /// </summary>
    [System.Obsolete("Depreciated", true)]
    internal sealed class _TreeResiduals
    {
        /// <summary>
        /// Length of the period in years, used as the divisor in GetDBHIncrement and
        /// GetHeightIncrement. Only the first Construct overload sets it; otherwise it stays at its
        /// default of 0.
        /// </summary>
        public int Years { get; internal set; }
        public long ID { get; internal set; }
        public PlantCodes Species { get; internal set; }
        /// <summary>
        /// Taken from the predicted start tree, not from the observed one.
        /// </summary>
        public float BAL { get; internal set; }
        public float DBH { get; internal set; }
        public _ObservedPredictedPair DBHEnd { get; internal set; }
        public _ObservedPredictedPair Height { get; internal set; }
        public _ObservedPredictedPair HeightEnd { get; internal set; }
        public bool HasTopKill { get; internal set; }
        public _ObservedPredictedPair CrownRatio { get; internal set; }
        public _ObservedPredictedPair CrownRatioEnd { get; internal set; }
        public float Stems { get; internal set; }
        public _ObservedPredictedPair StemsEnd { get; internal set; }

        /// <summary>
        /// Builds residuals from an observed tree and its predicted states at the start and end of the period
        /// </summary>
        internal static _TreeResiduals Construct(ITree original, ITree predicted0, ITree predicted1, int years)
        {
            // Only original is checked here. predicted0 is read for BAL and for its stand's model,
            // so it must also be non-null.
            if (original == null)
                throw new System.NullReferenceException("Tree object is null!");

            bool hasEnd = predicted1 != null;
            // Observed end values are projected from the recorded increments: DBH 10 with
            // DBHIncrement 0.2 over 5 years gives 11. Crown ratio has no observed end, so that
            // side is NaN. Without predicted1, the predicted end values are NaN and predicted end
            // stems are 0.
            return new _TreeResiduals
            {
                Years = years,
                ID = original.ID,
                Species = original.Species.Code,
                BAL = predicted0.BAL,
                HasTopKill = original.HasTopKill,
                DBH = (float)original.DBH,
                DBHEnd = new _ObservedPredictedPair(original.DBH + original.DBHIncrement * years, hasEnd ? predicted1.DBH : double.NaN),
                Height = new _ObservedPredictedPair(original.Height, predicted0.Stand.Model.PredictHeight(predicted0)),
                HeightEnd = new _ObservedPredictedPair(original.Height + original.HeightIncrement * years, hasEnd ? predicted1.Height : double.NaN),
                CrownRatio = new _ObservedPredictedPair(original.CrownRatio, predicted0.Stand.Model.PredictCrownRatio(predicted0)),
                CrownRatioEnd = new _ObservedPredictedPair(double.NaN, hasEnd ? predicted1.CrownRatio : double.NaN),
                Stems = (float)original.Stems,
                StemsEnd = new _ObservedPredictedPair(double.NaN, hasEnd ? predicted1.Stems : 0d)
            };
        }

        /// <summary>
        /// Builds residuals from observed and predicted trees at the start and end of the period
        /// </summary>
        internal static _TreeResiduals Construct(ITree obs0, ITree prd0, ITree obs1, ITree prd1)
        {
            // With a start observation, start values come from obs0 and from predictions on prd0,
            // which must then be non-null. A missing end tree gives NaN values and 0 stems on its
            // side.
            if (obs0 != null)
            {
                IStandModel model = prd0.Stand.Model;
                return new _TreeResiduals
                {
                    ID = obs0.ID,
                    Species = obs0.Species.Code,
                    DBH = (float)obs0.DBH,
                    DBHEnd = new _ObservedPredictedPair(obs1 != null ? obs1.DBH : double.NaN, prd1 != null ? prd1.DBH : double.NaN),
                    Height = new _ObservedPredictedPair(obs0.Height, model.PredictHeight(prd0)),
                    HeightEnd = new _ObservedPredictedPair(obs1 != null ? obs1.Height : double.NaN, prd1 != null ? prd1.Height : double.NaN),
                    CrownRatio = new _ObservedPredictedPair(obs0.CrownRatio, model.PredictCrownRatio(prd0)),
                    CrownRatioEnd = new _ObservedPredictedPair(obs1 != null ? obs1.CrownRatio : double.NaN, prd1 != null ? prd1.CrownRatio : double.NaN),
                    Stems = (float)obs0.Stems,
                    StemsEnd = new _ObservedPredictedPair(obs1 != null ? obs1.Stems : 0d, prd1 != null ? prd1.Stems : 0d)
                };
            }

            // only the end of the period is known
            ITree endTree = obs1 ?? prd1;
            // Only reached when obs0 is null, so the residuals can be built only from an end tree.
            if (endTree == null)
                throw new System.NullReferenceException("All observed and predicted tree objects are null!");

            // With no start record, the start fields are NaN and start stems are 0. The flag picks
            // which side of each end pair holds the end tree's value, with obs1 preferred over
            // prd1.
            bool observed = obs1 != null;
            return new _TreeResiduals
            {
                ID = endTree.ID,
                Species = endTree.Species.Code,
                DBH = float.NaN,
                Height = new _ObservedPredictedPair(float.NaN, float.NaN),
                CrownRatio = new _ObservedPredictedPair(float.NaN, float.NaN),
                Stems = 0f,
                DBHEnd = EndPair(endTree.DBH, observed),
                HeightEnd = EndPair(endTree.Height, observed),
                CrownRatioEnd = EndPair(endTree.CrownRatio, observed),
                StemsEnd = EndPair(endTree.Stems, observed)
            };
        }

        /// <summary>
        /// Puts the value on the observed or predicted side and NaN on the other side.
        /// </summary>
        private static _ObservedPredictedPair EndPair(double value, bool observed)
        {
            return observed
                ? new _ObservedPredictedPair(value, double.NaN)
                : new _ObservedPredictedPair(double.NaN, value);
        }

        /// <summary>
        /// Annual DBH growth is (end − start) / Years. Start DBH 10 with observed end 11 and
        /// predicted end 10.5 over 5 years gives 0.2 observed and 0.1 predicted.
        /// </summary>
        public _ObservedPredictedPair GetDBHIncrement()
        {
            double years = Years;
            return new _ObservedPredictedPair((DBHEnd.Observed - DBH) / years, (DBHEnd.Predicted - DBH) / years);
        }

        /// <summary>
        /// Both sides are measured from the observed start height, so the predicted increment does
        /// not use any predicted start height.
        /// </summary>
        public _ObservedPredictedPair GetHeightIncrement()
        {
            double years = Years;
            float start = Height.Observed;
            return new _ObservedPredictedPair((HeightEnd.Observed - start) / years, (HeightEnd.Predicted - start) / years);
        }
    }

    /// <summary>
    /// An observed value and its prediction
    /// </summary>
    [System.Obsolete("Depreciated", true)]
    internal sealed class _ObservedPredictedPair
    {
        /// <summary>
        /// Stored as float. The double constructor narrows its arguments, and NaN markers survive
        /// the cast.
        /// </summary>
        public readonly float Observed;
        public readonly float Predicted;

        public _ObservedPredictedPair(float observedValue, float predictedValue)
        {
            Observed = observedValue;
            Predicted = predictedValue;
        }

        public _ObservedPredictedPair(double observedValue, double predictedValue)
            : this((float)observedValue, (float)predictedValue)
        {
        }

        /// <summary>
        /// Observed minus predicted
        /// </summary>
        public float Residual
        {
            // NaN when either side is NaN, such as a missing end measurement. Observed 11 and
            // predicted 10.5 give 0.5.
            get { return Observed - Predicted; }
        }
    }
}
