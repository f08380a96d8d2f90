using System;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Represents a definition of a single simulation cycle.
    /// </summary>
    public sealed class Cycle
    {
        private readonly int period;
        private readonly int startYr;
        private readonly int yrs;
        private readonly bool last;

        /// <summary>
        /// Only GetIterations creates cycles in this code. Each new cycle starts as ReadyToSimulate
        /// at the Start stage.
        /// </summary>
        internal Cycle(int period, int startYear, int years, bool isLast)
        {
            this.period = period;
            this.startYr = startYear;
            this.yrs = years;
            this.last = isLast;

            this.Status = CycleStatus.ReadyToSimulate;
            this.Stage = CycleStage.Start;
        }

        /// <summary>
        /// The starting year of the cycle.
        /// </summary>
        public int StartYear
        {
            get { return startYr; }
        }

        /// <summary>
        /// The number of years the cycle lasts.
        /// </summary>
        public int Years
        {
            get { return yrs; }
        }

        /// <summary>
        /// The end year (starting year + years) of the cycle.
        /// </summary>
        public int EndYear
        {
            // The end year equals the next cycle's start year, because GetIterations chains cycles
            // this way. For example, 1900 plus 10 years gives 1910, which is where the following
            // cycle starts.
            get { return startYr + yrs; }
        }

        /// <summary>
        /// The middle year of the cycle (half the years past the starting year, plus one).
        /// </summary>
        public int MidYear
        {
            // Integer division truncates. With 5 years from 1900: 5 / 2 = 2, so the result is
            // 1903. With 10 years: 1906.
            get { return ((yrs / 2) + this.StartYear) + 1; }
        }

        /// <summary>
        /// Identifies if this is the last simulation cycle for the stand. 
        /// The last cycle can occur before or after projection horizon is reached.
        /// </summary>
        public bool IsLast
        {
            get { return last; }
        }

        /// <summary>
        /// Identifies the current stage of the cycle for model processing.
        /// </summary>
        public CycleStage Stage { get; internal set; }

        /// <summary>
        /// Identifies the status of the cycle.
        /// </summary>
        public CycleStatus Status { get; internal set; }

        /// <summary>
        /// Implicit convert method to covert this cycle to its cycle number.
        /// </summary>
        /// <param name="i">The cycle.</param>
        /// <returns>The cycle number.</returns>
        public static implicit operator int(Cycle i)
        {
            // This is the cycle's index in the array from GetIterations, starting at 0. A null
            // cycle throws here.
            return i.period;
        }

        /// <summary>
        /// Standard override.
        /// </summary>
        /// <param name="obj">The object to be compared.</param>
        /// <returns>true if equal otherwise false.</returns>
        public override bool Equals(object obj)
        {
            // This is reference equality, so two separate cycles with the same number and years
            // are not equal.
            return base.Equals(obj);
        }

        /// <summary>
        /// Standard override.
        /// </summary>
        /// <returns>Standard return.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns a simulated period rate based on the yearly rate.
        /// </summary>
        /// <param name="annualRate">Yearly rate.</param>
        /// <returns>Periodic (simulation cycle) rate.</returns>
        public double GetPeriodicRate(double annualRate)
        {
            // Compounds the survival fraction over the cycle. For example, 0.1 over 5 years gives
            // 1 - 0.9^5 = 0.40951. Rates of zero or below always return 0.
            if (annualRate > 0.0)
            {
                return 1.0 - Math.Pow(1.0 - annualRate, this.Years);
            }
            else return 0.0;
        }

        /// <summary>
        /// Returns a simulated period rate based on the yearly rate and years.
        /// </summary>
        /// <param name="annualRate">Yearly rate.</param>
        /// <param name="years">Years to calculate rate over.</param>
        /// <returns>Periodic (simulation cycle) rate.</returns>
        public static double GetPeriodicRate(double annualRate, double years)
        {
            if (annualRate > 0.0)
            {
                return 1.0 - Math.Pow(1.0 - annualRate, years);
            }
            else return 0.0;
        }

        /// <summary>
        /// Returns a yearly rate based on the periodic rate.
        /// </summary>
        /// <param name="periodicRate">Periodic (simulation cycle) rate.</param>
        /// <returns>Yearly rate.</returns>
        public double GetAnnualRate(double periodicRate)
        {
            // This is the inverse of GetPeriodicRate: 0.40951 over 5 years gives back 0.1. Unlike
            // that method, rates at or below zero are not mapped to 0.
            return 1.0 - Math.Pow(1.0 - periodicRate, 1.0 / this.Years);
        }

        /// <summary>
        /// Returns a yearly rate based on the periodic rate over the years.
        /// </summary>
        /// <param name="periodicRate">Periodic (simulation cycle) rate.</param>
        /// <param name="years">Years to calculate rate over.</param>
        /// <returns>Yearly rate.</returns>
        public static double GetAnnualRate(double periodicRate, double years)
        {
            return 1.0 - Math.Pow(1.0 - periodicRate, 1.0 / years);
        }

        /// <summary>
        /// Displays the cycle number, start year, and end year in the form: 0[1900-1910].
        /// </summary>
        /// <returns>0[1900-1910]</returns>
        public override string ToString()
        {
            return string.Format("{0}[{1}-{2}]", period, this.StartYear, this.EndYear);
        }

        /// <summary>
        /// Returns an array of simulation years within a simulation.
        /// </summary>
        /// <param name="surveyYear">100 percent survey year.</param>
        /// <param name="ypi">Years per cycle.</param>
        /// <param name="horizon">Projection horizon (years).</param>
        /// <param name="currentYear">Current simulation year (optional).</param>
        /// <returns>An array of simulation years between the 'startYear' and horizon.</returns>
        public static Cycle[] GetIterations(int surveyYear, int ypi, int horizon, int currentYear = -1)
        {
            // The current year is used only when it is 1900 or later. The default of -1, or any
            // earlier value, falls back to the survey year.
            int year = currentYear >= 1900 ? currentYear : surveyYear;
            if (surveyYear > year)
                throw new ModelException("Simulation Current Year is set to '{0}'. " +
                    "Current Year must be >= Stand Survey Year '{1}'.", currentYear, surveyYear);

            // Math.DivRem throws DivideByZeroException when ypi is 0. It is rethrown as a
            // ModelException.
            try
            {
                // find the number of iterations from current year to start year
                int rem; // get the remainder to determine if we need to account for partial cycle
                // For example, survey 2000, current 2013 and ypi 5 give 2 with remainder 3. That
                // rounds up to 3 prediction cycles.
                int predictionCycles = Math.DivRem(year - surveyYear, ypi, out rem);
                if (rem > 0) predictionCycles++;

                // calculate the number of projection cycles
                int horizonRem;
                // A partial horizon rounds up to a whole cycle. Horizon 20 with ypi 5 gives 4
                // cycles; horizon 22 gives 5.
                int simulationCycles = Math.DivRem(horizon, ypi, out horizonRem);
                if (horizonRem > 0) simulationCycles++;

                // The leftover years are placed in the first cycle so later boundaries land on the
                // current year. With the example above: 2000-2003, 2003-2008, 2008-2013.
                Cycle[] cycles = new Cycle[predictionCycles + simulationCycles];

                if (cycles.Length == 0) // a 0 length stand will occur if math results from a stand age > horizon (i.e. rollover with no survey year adjustment)
                    return cycles;
                else if (rem > 0) // first interation is partial cycle
                    cycles[0] = new Cycle(0, surveyYear, rem, cycles.Length == 1);
                else // first interation is complete
                    cycles[0] = new Cycle(0, surveyYear, ypi, cycles.Length == 1);

                // Each cycle starts at the previous EndYear, so the cycles are contiguous. Only
                // the final element has IsLast set.
                for (int i = 1; i < cycles.Length; i++)
                    cycles[i] = new Cycle(i, cycles[i - 1].EndYear, ypi, cycles.Length == i + 1);

                return cycles;
            }
            catch (DivideByZeroException e)
            {
                throw new ModelException("Simulation years per cycle must not evaluate to 0, and should be >= 1.", e);
            }
        }
    }
}
