using System;

namespace SOLTAZO.CommonModels.Height
{
    /// <summary>
    /// Represents the foundation for a model that predicts height and, depending on the forest variant, may
    /// do so uncalibrated or calibrated to its current state.
    /// </summary>
    public abstract class HeightModel<ModelT, StandT, TreeT> : HeightGrowthModel<ModelT, StandT, TreeT>, IHeightModel
        where ModelT : StandModel<ModelT, StandT, TreeT>, new()
        where StandT : Stand<ModelT, StandT, TreeT>, new()
        where TreeT : Tree<ModelT, StandT, TreeT>, new()
    {
        /// <summary>
        /// Bisection in PredictDBH stops once the predicted height is within 0.5 of the target, or
        /// after 100 halvings.
        /// </summary>
        private const double htPrecision = 0.5;
        private const int maxIterations = 100;

        public HeightModel(ModelT parent)
            : base(parent)
        { }

        /// <summary>
        /// Gets or sets a method that will recieve the default height prediction as input and return an amended prediction, e.g., for height to d.b.h. conversions.
        /// </summary>
        public Func<ITree, double, double> AmendHeightPrediction { get; set; }
        
        /// <summary>
        /// Predicts the height for the specified tree using the default process.
        /// </summary>
        public virtual double PredictHeight(TreeT tree)
        {
            // AmendHeightPrediction applies only here. PredictIncrement and PredictDBH call
            // Variant_PredictHeight directly, so they never see the amended value.
            double hgt = Variant_PredictHeight(tree);

            if (AmendHeightPrediction != null)
                return AmendHeightPrediction(tree, hgt);

            return hgt;
        }

        double IHeightModel.PredictHeight(ITree tree)
        {
            // Throws InvalidCastException if the tree is not a TreeT.
            return PredictHeight((TreeT)tree);
        }

        /// <summary>
        /// Predicts height increment (cm/yr) for the specified tree using the default process.
        /// </summary>
        public override double PredictIncrement(TreeT tree)
        {
            // Cannot predict height increment if the tree is:
            // 1) taller than its maximum height.
            // 2) is not diameter growing.
            // 3) has a DBH ingrowth that is -0 or NaN.
            if (tree.Height >= tree.Species.MaxHeight || tree.DBHIncrement == 0 || double.IsNaN(tree.DBHIncrement))
                return 0;

            // Get height for the existing size tree.
            var h0 = this.Variant_PredictHeight(tree);
            double h1;
            
            // Height growth isn't well correlated with DBH in the short term, use cycle growth as approximation
            // rather than distorting the tree's DBH growth with an unrealized value.
            if (Math.Abs(tree.Height - h0) < 1)
            {
                h1 = this.Variant_PredictHeight(tree, true);
            }
            else
            {
                // Get the height for the tree at its expected DBH.
                var dbh = this.PredictDBH(tree);

                // Get the height for the tree at its expected DBH and cycle's worth of size increase + estimated mortality.
                var dbh0 = tree.DBH;

                // DBH is set temporarily to the value matching the measured height, so h0 and h1
                // both lie on the model curve. It is restored below.
                tree.DBH = dbh;
                h0 = this.Variant_PredictHeight(tree);

                h1 = this.Variant_PredictHeight(tree, true);

                tree.DBH = dbh0;
            }

            // Converts cycle gain to a yearly rate. For example, h0 20, h1 22 and a 5-year cycle
            // give 0.4 per year.
            var dHt = (h1 - h0) / tree.Stand.Cycle.Years;

            // Cannot predict a non-positive height increment, nor can the model predict a value larger
            // than the tree's species maximum.
            if (dHt > 0.01)
            {
                if (dHt > tree.Species.MaxHeightIncrement)
                    return tree.Species.MaxHeightIncrement;

                return dHt;
            }

            // Any rate not above 0.01, including NaN, yields this floor.
            return 0.01;
        }

        /// <summary>
        /// Approximates the DBH for the specified tree at its current height by adjusting the DBH model prediction.
        /// </summary>
        public virtual double PredictDBH(TreeT tree)
        {
            if(!tree.HasHeight)
                throw new ModelException("Cannot predict tree DBH. Tree does not have a height assigned.");

            var dbh0 = tree.DBH;
            var dbh = 0D;
            var min = 1D;
            // Searches DBH from 1 to the species MaxDBH, and relies on predicted height rising
            // with DBH. A target outside that curve ends at an endpoint after maxIterations.
            double max = tree.Species.MaxDBH;
            var h = 0D;
            var targetHeight = tree.Height;
            var j = 0;
            
            do
            {
                dbh = min + ((max - min) / 2D);
                tree.DBH = dbh;

                h = this.Variant_PredictHeight(tree);
                if (h < targetHeight)
                    min = dbh;
                else
                    max = dbh;
                j++;
            }
            while (!(Math.Abs(h - targetHeight) < htPrecision | j >= maxIterations));

            // Restores the caller's DBH, which the search overwrote.
            tree.DBH = dbh0;

            // Returns the last midpoint, not the narrowed bound.
            return dbh;
        }
        
        public abstract double Variant_PredictHeight(TreeT tree, bool withCycleGrowth = false);
    }
}
