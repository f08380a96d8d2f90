/*
 * Evaluates the normal probability density at x for the given mean and standard deviation.
 */
using System;

namespace SOLTAZO.Management.Actions
{
  internal static class NormalDistribution
  {
    public static double GetProbability(double SD, double mean, double x)
    {
      return 1.0 / (SD * Math.Sqrt(2.0 * Math.PI)) * Math.Exp(-Math.Pow(x - mean, 2.0) / (2.0 * Math.Pow(SD, 2.0)));
    }
  }
}
