/*
 * Fits linear least-squares regressions with MathNet.Numerics and reports their fit statistics.
 * The public Solve overloads turn arrays into a design matrix and a vector and pass them to the
 * private Solve. That method factors the matrix by QR, fills Parameters, then calls SetError and
 * SetSignificance; F, P, r2 and ResidualMSE read the state those steps leave. The stepwise option
 * repeatedly drops the highest-P column and re-solves. The static methods fit single-variable or
 * through-origin lines in closed form, or test predicted against observed values, each returning a
 * new model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace SOLTAZO.CommonModels.Statistics
{
    internal sealed class RegressionModel
    {
        /// <summary>
        /// Looks up column statuses by parameter name, ignoring case, so stepwise fitting can map a
        /// fitted parameter back to its data column. Adding two names that differ only in case
        /// throws.
        /// </summary>
        private sealed class RegressionParameterStatusCollection : KeyedCollection<string, RegressionParameterStatus>
        {
            public RegressionParameterStatusCollection()
                : base(StringComparer.OrdinalIgnoreCase)
            { }

            /// <summary>
            /// Pairs names[i] with data[i] in order, so data needs at least as many entries as
            /// names.
            /// </summary>
            public RegressionParameterStatusCollection(IList<string> names, IList<double[]> data)
                : this()
            {
                for (int i = 0; i < names.Count; i++)
                    Add(new RegressionParameterStatus(names[i], data[i]));
            }

            protected override string GetKeyForItem(RegressionParameterStatus item)
            {
                return item.Name;
            }
        }

        /// <summary>
        /// Dropped marks a column left out of the current stepwise fit; Data stays attached so the
        /// column can be restored.
        /// </summary>
        private sealed class RegressionParameterStatus
        {
            public string Name;
            public double[] Data;
            public bool Dropped;

            public RegressionParameterStatus(string name, double[] data)
            {
                this.Name = name;
                this.Data = data;
            }
        }

        public RegressionParameter[] Parameters { get; private set; }

        public int Observations { get; private set; }

        /// <summary>
        /// Residual degrees of freedom: observations minus fitted coefficients, including any
        /// intercept; e.g. 20 observations and 3 parameters give 17.
        /// </summary>
        public double DegreesOfFreedom { get { return this.Observations - this.Parameters.Length; } }
        

        /// <summary>
        /// Sum of squared deviations of the observed values from their mean, set by SetError.
        /// </summary>
        public double TotalSS { get; private set; }
        

        public double ResidualSSE { get; private set; }

        /// <summary>
        /// Residual mean square; e.g. an SSE of 34 over 17 degrees of freedom gives 2.
        /// </summary>
        public double ResidualMSE
        {
            get { return this.ResidualSSE / this.DegreesOfFreedom; }
        }

        /// <summary>
        /// Mean of observed minus predicted, so a positive value means predictions run low on
        /// average.
        /// </summary>
        public double ResidualMB { get; private set; }

        /// <summary>
        /// Mean absolute difference between observed and predicted values.
        /// </summary>
        public double ResidualMAB { get; private set; }

        public double SE { get; private set; }

        /// <summary>
        /// With one parameter, F is the squared t statistic of that coefficient. Otherwise it is
        /// the regression mean square over k−1 degrees of freedom divided by the residual mean
        /// square; e.g. TotalSS 100, SSE 20, 3 parameters and 17 df give (80/2)/(20/17) = 34.
        /// </summary>
        public double F
        {
            get
            {
                if (this.Parameters.Length == 1)
                    return Math.Pow(this.Parameters[0].T, 2);
                else
                    return ((this.TotalSS - this.ResidualSSE) / (double)(this.Parameters.Length - 1)) / (this.ResidualSSE / this.DegreesOfFreedom);
            }
        }

        public double P { get; private set; }

        /// <summary>
        /// Returns 0 when the observed values have no spread, which avoids dividing by a zero
        /// TotalSS.
        /// </summary>
        public double r2
        {
            get
            {
                if (this.TotalSS <= 0)
                    return 0;
                else
                    return (1 - (this.ResidualSSE / this.TotalSS));
            }
        }

        /// <summary>
        /// Single-variable overload that wraps the column and optional name in lists and fits
        /// without stepwise selection.
        /// </summary>
        public void Solve(double[] yArray, double[] xVariableData, string xVariableName = null, bool addIntercept = true)
        {
            Solve(yArray, new List<double[]>() { xVariableData }, xVariableName == null ? null : new List<string>() { xVariableName }, addIntercept, stepwise: false);
        }

        public void Solve(IEnumerable<double> yArray, List<double[]> xVariableData, List<string> xVariableNames = null,
            bool addIntercept = true, bool stepwise = false)
        {
            if (xVariableData.Count == 0)
                throw new ArgumentException(">=1 variable required to solve regression model.");

            // Requires more rows than variables plus one; e.g. with 3 variables, at least 5
            // observations.
            if (xVariableData[0].Length <= xVariableData.Count + 1)
                throw new ArgumentException("# of observations must be larger than the number of variables to solve regression model.");


            int vars = xVariableData.Count;
            int n = xVariableData[0].Length;
            MathNet.Numerics.LinearAlgebra.Double.Matrix xMatrix;
            MathNet.Numerics.LinearAlgebra.Double.DenseVector yVector;

            // Without names, the columns are labelled x0, x1, … in input order.
            if (xVariableNames == null)
            {
                xVariableNames = new List<string>(vars + 1);
                for (int i = 0; i < vars; i++)
                    xVariableNames.Add("x" + i.ToString());
            }
            else if (xVariableNames.Count != vars)
                throw new ArgumentException("# of variables != # of names.");

            // The column of ones goes first. The caller's xVariableData list, and any names list
            // passed in, gain this column and the name Intercept.
            if (addIntercept)
            {
                var intercept = new double[xVariableData[0].Length];
                for (int i = 0; i < intercept.Length; i++)
                    intercept[i] = 1.0;

                vars++;
                xVariableData.Insert(0, intercept);
                xVariableNames.Insert(0, "Intercept");
            }

            // Columns enter the matrix in list order, so parameter i matches xVariableNames[i].
            xMatrix = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfColumns(xVariableData[0].Length, xVariableData.Count, xVariableData);
            yVector = MathNet.Numerics.LinearAlgebra.Double.DenseVector.OfEnumerable(yArray);

            Solve(yVector, xMatrix);

            // Give parameters real names, e.g., 'Intercept' instead of 'b0'
            for (int i = 0; i < this.Parameters.Length; i++)
                this.Parameters[i].Name = xVariableNames[i];

            // Backward elimination: each pass drops the column whose parameter has the highest P
            // and refits. It stops when two columns remain or when a drop is undone.
            if (stepwise)
            {
                bool acceptedChange = false;
                var statuses = new RegressionParameterStatusCollection(xVariableNames, xVariableData);
                RegressionParameterStatus toDrop = null;
                // This is a deferred query, re-evaluated on each OfColumns call, so toggling
                // Dropped changes which columns go into the next matrix.
                var data = statuses.Where(x => !x.Dropped).Select(x => x.Data);

                while (vars > 2 && acceptedChange == false)
                {
                    var startP = this.P;
                    // Sorting ascending and taking Last picks the parameter with the largest P;
                    // the intercept can be picked too.
                    var worstParam = this.Parameters.OrderBy(x => x.P).Last();

                    toDrop = statuses[worstParam.Name];
                    toDrop.Dropped = true;
                    vars--;

                    xMatrix = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfColumns(n, vars, data);
                    Solve(yVector, xMatrix);

                    // A drop is undone, and the loop ends, only when the removed parameter was
                    // significant at 0.05 and the overall model P rose after its removal;
                    // otherwise elimination continues.
                    if (worstParam.P < 0.05 && this.P > startP)
                    {
                        toDrop.Dropped = false;
                        vars++;
                        // Refits with the restored column so Parameters again cover the full
                        // remaining set in original order.
                        xMatrix = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfColumns(n, vars, data);
                        Solve(yVector, xMatrix);
                        acceptedChange = true;
                    }

                    // Fix parameter labels.
                    var parameters = statuses.Where(x => !x.Dropped).ToArray();
                    // Each refit names parameters b0, b1, …, so this copies the names of the
                    // still-included columns in their original order.
                    for (int i = 0; i < parameters.Length; i++)
                        this.Parameters[i].Name = parameters[i].Name;
                }
               
                // Set performed, acceptable min/max.
                foreach (var column in xMatrix.EnumerateColumnsIndexed())
                {
                    // Records each final column's range; the intercept column gives 1 for both.
                    // These ranges are set only when stepwise is true.
                    this.Parameters[column.Item1].Maximum = column.Item2.Maximum();
                    this.Parameters[column.Item1].Minimum = column.Item2.Minimum();                    
                }
            }
        }

        /// <summary>
        /// Fits directly on a caller-built design matrix, with no intercept added and default names
        /// b0, b1, ….
        /// </summary>
        public void Solve(double[] yArray, double[,] xArray)
        {
            MathNet.Numerics.LinearAlgebra.Double.Matrix xMatrix = MathNet.Numerics.LinearAlgebra.Double.DenseMatrix.OfArray(xArray);
            MathNet.Numerics.LinearAlgebra.Double.DenseVector yVector = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(yArray);
            
            Solve(yVector, xMatrix);
        }

        /// <summary>
        /// Solves the specified linear regression model using the specified vectors y and matrix x.
        /// </summary>
        private void Solve(MathNet.Numerics.LinearAlgebra.Double.DenseVector yVector, MathNet.Numerics.LinearAlgebra.Double.Matrix xMatrix)
        {
            // Parameters is sized before Observations is set because DegreesOfFreedom reads both
            // for the check below.
            this.Parameters = new RegressionParameter[xMatrix.ColumnCount];
            this.Observations = yVector.Count;

            if (this.DegreesOfFreedom <= 0)
                throw new ArgumentException("Too few records to solve regression model; zero degrees of freedom.");

            // Thin QR solves the least-squares system without forming XᵀX directly.
            var qr = xMatrix.QR(MathNet.Numerics.LinearAlgebra.Factorization.QRMethod.Thin);
            var bVector = qr.Solve(yVector.ToColumnMatrix());
            var yhat = xMatrix * bVector;

            // SetError takes yhat's single column as a vector, and it also resets Observations and
            // TotalSS.
            this.SetError(yVector, yhat.Column(0));

            var r = qr.R;
            // RᵀR equals XᵀX, so its inverse gives the coefficient covariance up to the MSE
            // factor; each SE is sqrt(MSE) times the square root of its diagonal entry.
            var sqrtm = r.TransposeThisAndMultiply(r).Inverse().ToArray();
            // Student t with location 0, scale 1 and the residual degrees of freedom, used for
            // two-sided coefficient tests.
            MathNet.Numerics.Distributions.StudentT t = new MathNet.Numerics.Distributions.StudentT(0, 1, DegreesOfFreedom);
            double sqrtMSE = Math.Sqrt(this.ResidualMSE);

            for (int i = 0; i < this.Parameters.Length; i++)
            {
                this.Parameters[i] = new RegressionParameter("b" + i.ToString());
                this.Parameters[i].Coefficient = bVector[i, 0];
                this.Parameters[i].SE = sqrtMSE * Math.Pow(sqrtm[i, i], 0.5);

                try
                {
                    // Two-sided p-value: the upper tail above |T| plus the lower tail below −|T|;
                    // for |T| = 2 with many degrees of freedom this is about 0.046. If it fails, P
                    // stays at its default 0 and only a warning is issued.
                    this.Parameters[i].P = (1 - t.CumulativeDistribution(Math.Abs(Parameters[i].T))) + t.CumulativeDistribution(-Math.Abs(Parameters[i].T));
                }
                catch(Exception ex)
                {
                    Dispatch.Warning("P-value", WarningLevel.Low, 1, "Error calculating P-value for '{0}'.\r\n{1}", Parameters[i].Name, ex.Message);
                }
            }

            // Runs last because it reads F, which needs Parameters and ResidualSSE.
            this.SetSignificance();
        }
        
        private void SetError(IEnumerable<double> observed, IEnumerable<double> predicted)
        {
            var o = MathNet.Numerics.LinearAlgebra.Double.DenseVector.OfEnumerable(observed);
            var p = MathNet.Numerics.LinearAlgebra.Double.DenseVector.OfEnumerable(predicted);
            SetError(o, p);
        }

        /// <summary>
        /// Population variance times n equals the sum of squared deviations from the mean.
        /// </summary>
        private void SetError(MathNet.Numerics.LinearAlgebra.Vector<double> observed, MathNet.Numerics.LinearAlgebra.Vector<double>  predicted)
        {
            this.Observations = observed.Count;
            this.TotalSS = MathNet.Numerics.Statistics.Statistics.PopulationVariance(observed) * observed.Count;

            double SSE = 0, SDiff = 0, ABSDiff = 0;
            // Residuals are observed minus predicted; predicted must be at least as long as
            // observed.
            for (int i = 0; i < observed.Count; i++)
            {
                double diff = observed[i] - predicted[i];
                SSE += Math.Pow(diff, 2);
                SDiff += diff;
                ABSDiff += Math.Abs(diff);
            }

            this.ResidualSSE = SSE;
            this.ResidualMB = SDiff / (double)this.Observations;
            this.ResidualMAB = ABSDiff / (double)this.Observations;
        }

        private void SetSignificance()
        {
            
            // An infinite F, as from a zero residual error, is treated as certain significance.
            if(double.IsInfinity(F))
            {
                P = 0;
                return;
            }

            // The numerator df is 1 for a single-parameter model, matching F = T², and k−1
            // otherwise; e.g. 3 parameters and 20 observations give F(2, 17).
            int df1 =  Parameters.Length == 1 ? 1 : Parameters.Length - 1;  
            int df2 = this.Observations - this.Parameters.Length;
            MathNet.Numerics.Distributions.FisherSnedecor f = new MathNet.Numerics.Distributions.FisherSnedecor(df1, df2);

            try
            {
                // Upper-tail probability of F; if this call throws, P is set to 0.
                this.P = 1 - f.CumulativeDistribution(Math.Abs(this.F));
            }
            catch
            {
                P = 0;
            }
        }

        /// <summary>
        /// Builds a fixed-width text table: one line of fit statistics, one model line with MSE, F
        /// and P, then one line per parameter. Stars mark P at or below 0.001, 0.01 and 0.05.
        /// </summary>
        public string ToSummary(int indent = 0)
        {
            var sb = new StringBuilder();
            sb.Append("".PadLeft(indent));
            sb.Append(string.Format("r2={0,-5:0.000} ", this.r2));
            sb.Append(string.Format("MB={0,-10} ",this.ResidualMB.ToString("0.####e+00")));
            sb.Append(string.Format("MAB={0,-10} ",this.ResidualMAB.ToString("0.####e+00")));
            sb.Append(string.Format("n={0} ", this.Observations));
            sb.AppendLine(string.Format("df={0} ", this.DegreesOfFreedom));

            sb.Append("".PadLeft(indent));
            sb.Append("Model".PadRight(12));
            sb.Append(string.Format("MSE={0,-12}", (float)this.ResidualMSE).PadLeft(15));
            sb.Append(string.Format("F={0,-12}", (float)this.F).PadLeft(15));
            sb.Append(string.Format("P={0,-12}", this.P.ToString("0.00##e+00")).PadLeft(12));
            sb.Append(this.P <= 0.001 ? "***" : (this.P <= 0.01 ? "**" : (this.P <= 0.05 ? "*" : "")));
            sb.AppendLine();

            foreach (var col in this.Parameters)
            {
                sb.Append("".PadLeft(indent));
                sb.Append(col.Name.PadRight(12));
                sb.Append(string.Format(" SE={0,-12}", (float)col.SE).PadLeft(15));
                sb.Append(string.Format("T={0,-12}", (float)col.T).PadLeft(15));
                sb.Append(string.Format("P={0,-12}", col.P.ToString("0.00##e+00")).PadLeft(12));
                sb.Append(col.P <= 0.001 ? "***" : (col.P <= 0.01 ? "**" : (col.P <= 0.05 ? "*" : "")));
                sb.AppendLine();
            }

            return sb.ToString();
            
        }

        /// <summary>
        /// Regresses observed on predicted, then jointly tests intercept 0 and slope 1 with an F
        /// statistic on 2 and n−2 degrees of freedom. It returns the p-value, so a low value means
        /// the predictions deviate from the observations.
        /// </summary>
        public static double Validate(double[] observed, double[] predicted, out RegressionModel model)
        {
            double n = (double)observed.Length;

            model = Solve(predicted, observed);

            double b0 = model.Parameters[0].Coefficient;
            double b1 = model.Parameters[1].Coefficient;

            double xi;
            double yi;
            double yiPrime;
            double SSq = 0;
            double PRESS = 0;
            double PRESSi = 0;
            double F;

            for (int i = 0; i < n; i++)
            {
                xi = predicted[i];
                yi = observed[i];

                yiPrime = b0 + b1 * xi;
                // These sums build the numerator n·b0² + 2·b0·(b1−1)·Σx + (b1−1)²·Σx², while
                // PRESSi accumulates the residual variance SSE/(n−2).
                SSq += xi * b0 * (b1 - 1);
                PRESS += xi * xi * Math.Pow(b1 - 1, 2);
                PRESSi += Math.Pow(yi - yiPrime, 2) / (n - 2);
            }

            F = (n * Math.Pow(b0, 2) + (2 * SSq) + PRESS) / (2 * PRESSi);

            // NaN arises e.g. when the fit is perfect with b0 = 0 and b1 = 1, giving 0/0; that
            // case returns 1, meaning no evidence of deviation.
            if (double.IsNaN(F))
                return 1;

            MathNet.Numerics.Distributions.FisherSnedecor f = new MathNet.Numerics.Distributions.FisherSnedecor(2, n - 2);
            return 1 - f.CumulativeDistribution(Math.Abs(F));
        }

        /// <summary>
        /// Closed-form simple regression of y on x; r is the Pearson correlation.
        /// </summary>
        public static void Solve(double[] xArray, double[] yArray, out double rsquared, out double yintercept, out double slope)
        {
            double sumXY = 0, sumX = 0, sumY = 0, sumXX = 0, sumYY = 0;
            double SSxx, SSxy;

            double n = xArray.Length;

            for (int i = 0; i < xArray.Length; i++)
            {
                double x = xArray[i];
                double y = yArray[i];

                sumXY += x * y;
                sumX += x;
                sumY += y;
                sumXX += x * x;
                sumYY += y * y;
            }

            SSxx = sumXX - ((sumX * sumX) / n);
            double up = (n * sumXY) - (sumX * sumY);
            double down = Math.Sqrt((((n * sumXX) - (sumX * sumX)) * ((n * sumYY) - (sumY * sumY))));
            SSxy = sumXY - ((sumX * sumY) / n);

            double xBar = sumX / n;
            double yBar = sumY / n;
            double r = up / down;

            // r is NaN when its denominator is 0, as when x or y is constant; the outputs then
            // default to r² 1, intercept 0 and slope 1.
            if(double.IsNaN(r))
            {
                rsquared = 1;
                yintercept = 0;
                slope = 1;
                return;
            }

            rsquared = r * r;
            yintercept = yBar - ((SSxy / SSxx) * xBar);
            slope = SSxy / SSxx;
        }

        /// <summary>
        /// Same closed-form fit as the overload above, but it returns a RegressionModel with b0, b1
        /// and fit statistics; each coefficient's SE and P stay at their default 0. E.g. x {1,2,3}
        /// and y {2,4,6} give SSxx 2, SSxy 4, b1 2 and b0 0.
        /// </summary>
        public static RegressionModel Solve(double[] xArray, double[] yArray)
        {
            double sumXY = 0, sumX = 0, sumY = 0, sumXX = 0, sumYY = 0;
            double SSxx, SSxy;

            double n = xArray.Length;

            for (int i = 0; i < xArray.Length; i++)
            {
                double x = xArray[i];
                double y = yArray[i];

                sumXY += x * y;
                sumX += x;
                sumY += y;
                sumXX += x * x;
                sumYY += y * y;
            }

            SSxx = sumXX - ((sumX * sumX) / n);
            SSxy = sumXY - ((sumX * sumY) / n);

            double xBar = sumX / n;
            double yBar = sumY / n;

            var m = new RegressionModel();            
            m.Parameters = new RegressionParameter[2] { new RegressionParameter("b0"), new RegressionParameter("b1") };
            double b0 = m.Parameters[0].Coefficient = yBar - ((SSxy / SSxx) * xBar);
            double b1 = m.Parameters[1].Coefficient = SSxy / SSxx;
            // The predictions b0 + b1·x are needed by SetError before SetSignificance can compute
            // F.
            var pred = b0 + (b1 * new MathNet.Numerics.LinearAlgebra.Double.DenseVector(xArray));

            m.SetError(new MathNet.Numerics.LinearAlgebra.Double.DenseVector(yArray), pred);
            m.SetSignificance();

            return m;
        }

        /// <summary>
        /// Fits a line through the origin with slope Σxy/Σxx; e.g. x {1,2} and y {2,4} give 10/5 =
        /// 2.
        /// </summary>
        public static RegressionModel Solve_SlopeOnly(double[] xArray, double[] yArray)
        {
            double sumXY = 0, sumXX = 0;

            for (int i = 0; i < xArray.Length; i++)
            {
                double x = xArray[i];
                double y = yArray[i];

                sumXY += x * y;
                sumXX += x * x;
            }

            var slope = sumXY / sumXX;

            var m = new RegressionModel();
            m.Parameters = new RegressionParameter[] { new RegressionParameter("b1") { Coefficient = slope } };
            MathNet.Numerics.LinearAlgebra.Double.DenseVector pred = slope * new MathNet.Numerics.LinearAlgebra.Double.DenseVector(xArray);
            
            m.SetError(new MathNet.Numerics.LinearAlgebra.Double.DenseVector(yArray), pred);
            // SE is set after SetError because it uses ResidualMSE, with one degree of freedom
            // lost. It is set before SetSignificance because F here is T², which needs SE.
            m.Parameters[0].SE = Math.Sqrt(m.ResidualMSE / sumXX);
            m.SetSignificance();

            return m;
        }
    }
}
