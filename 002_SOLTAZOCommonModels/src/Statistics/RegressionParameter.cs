/*
 * Holds one fitted coefficient with its standard error and p-value. T is derived as Coefficient /
 * SE, so SE must be set before T is read, and a zero SE makes T infinite or NaN.
 */
namespace SOLTAZO.CommonModels.Statistics
{
    internal sealed class RegressionParameter
    {
        public RegressionParameter(string name)
        {
            this.Name = name;
        }

        public string Name { get; set; }

        internal double Maximum { get; set; }

        internal double Minimum { get; set; }

        public double Coefficient { get; set; }

        public double SE { get; set; }

        public double T
        {
            get { return this.Coefficient / this.SE; }
        }

        public double P { get; set; }
    }
}
