using SOLTAZO.CommonModels;
using System;

namespace SOLTAZO.Management.Actions
{
    /// <summary>
    /// Encapsulates a linear function used to amend a tree's growth.
    /// </summary>
    internal sealed class AmendFunction
    {
        /// <summary>
        /// Coefficients left out of the expression stay zero, so their variables add nothing.
        /// </summary>
        private double Coeff_Intercept;
        private double Coeff_DBH;
        private double Coeff_BAL;
        private double Coeff_StandBA;
        private double Coeff_Pred;

        /// <summary>
        /// Amends an estimate of a tree's height growth using a linear function.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="prediction"></param>
        /// <returns></returns>
        public double Amend(ITree t, double prediction)
        {
            // With intercept 0.5, DBH coefficient 0.1 and prediction coefficient 1, a tree with
            // DBH 20 and a prediction of 10 gives 0.5 + 2 + 10 = 12.5.
            return Coeff_Intercept +
                   t.DBH * Coeff_DBH +
                   t.BAL * Coeff_BAL +
                   t.Stand.BasalArea_AfterCut * Coeff_StandBA +
                   prediction * Coeff_Pred;
        }

        /// <summary>
        /// Parses a string encapsulating a growth amendment expression.
        /// </summary>
        /// <param name="expression">
        ///   Formulates of form coefficent*variable where variable can be
        ///   DBH, BAL, StandBA (stand basal area), or Prediction.
        /// </param>
        /// <returns></returns>
        public static AmendFunction Parse(string expression)
        {
            AmendFunction amend = new AmendFunction();
            // Plus signs only separate terms; after this step ';' is the sole separator.
            expression = expression.Replace('+', ';'); // get rid of these
            // The minus stays on the term it starts, so "2-0.3*BAL" yields the terms "2" and
            // "-0.3*BAL".
            expression = expression.Replace("-", ";-");
            // Splitting on '-' also splits exponents, so "1.5e-3" would become "1.5e;-3"; this
            // puts it back together before the split.
            expression = expression.Replace("e;-", "e-").Replace("E;-", "E-"); // keep exponent signs
            string[] items = expression.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 0)
            {
                throw new ArgumentException("Amend model expression is blank.");
            }
            bool hasIntercept = false;
            foreach (string parameter in items)
            {
                Tuple<String, double> coef = ParseCoeff(parameter);
                // Variable names match regardless of case. A bare number is the intercept, and so
                // is a number multiplied by "Intercept".
                switch (coef.Item1.ToUpper())
                {
                    case "INTERCEPT":
                        // Only the intercept is guarded against repeats; a repeated variable term
                        // overwrites the earlier coefficient.
                        if (hasIntercept)
                        {
                            throw new ArgumentException("Failed to parse model expression. Two intercepts coefficients were apparent. Check value " + coef.Item2.ToString());
                        }
                        amend.Coeff_Intercept = coef.Item2;
                        hasIntercept = true;
                        break;
                    case "DBH":
                        amend.Coeff_DBH = coef.Item2;
                        break;
                    case "BAL":
                        amend.Coeff_BAL = coef.Item2;
                        break;
                    case "STANDBA":
                        amend.Coeff_StandBA = coef.Item2;
                        break;
                    case "PREDICTION":
                        amend.Coeff_Pred = coef.Item2;
                        break;
                    default:
                        throw new ArgumentException("Unknown model variable '" + coef.Item1 + "'.");
                }
            }

            return amend;
        }

        /// <summary>
        /// Returns a tuple describing a coefficient parsed from a linear function
        /// given by coefficient * variable or simply coefficient (an intercept).
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private static Tuple<String, double> ParseCoeff(string param)
        {
            string[] split = param.Split(new[] { '*' });
            string variable = null;
            double value;
            if (split.Length == 1)
            {                
                // TryParse reads the number using the current culture's number format.
                if (!double.TryParse(param, out value))
                {
                    throw new ArgumentException("Failed to parse coefficient value '{0}'.");
                }
                variable = "INTERCEPT";
            }
            else if (split.Length == 2)
            {
                // The coefficient may stand on either side of '*'. The left side is tried first,
                // so with two numbers the right one is taken as the variable name and is rejected
                // in Parse.
                if (double.TryParse(split[0], out value))
                {
                    // The name is kept as written, untrimmed, and must equal one of the variable
                    // names apart from case.
                    variable = split[1];
                }
                else if (double.TryParse(split[1], out value))
                {
                    variable = split[0];
                }
                else
                {
                    throw new ArgumentException("Failed to parse coefficient value from '{0}'.", param);
                }
            }
            else
            {
                throw new ArgumentException("Expected coefficient OR coefficient * variable in expression text '{0}'.", param);
            }
            // Catches forms such as "0.2*", whose variable side is empty.
            if (String.IsNullOrWhiteSpace(variable))
            {
                throw new ArgumentException("Expected variable name in expression text '{0}'.", param);
            }
            return new Tuple<string, double>(variable, value);
        }
    }
}
