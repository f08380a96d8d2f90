/*
 * Amendment statements that rewrite one numeric tree value, built from a parsed command line. The
 * base constructor parses the bounds and then calls Initialize, which reads the optional PROB and
 * ERROR child commands. At run time, InBounds admits a tree only if a random draw falls below
 * Probability and the base species and property conditions hold. Subclasses then call
 * GetAmendedValue, which combines the current value with the operator and Value and adds normal
 * noise scaled by Error. The noise comes from a polar-method extension on Random that makes values
 * in pairs and hands out the second one on the next call.
 */
using System;

namespace SOLTAZO.Management.Actions
{
    /// <summary>
    /// Standard-normal samplers added to Random. The pending second value lives in static fields,
    /// so it is shared by every Random passed in.
    /// </summary>
    internal static class RandomExtensions
    {
        static bool haveNextNextGaussian = false;

        static double nextNextGaussian=0;

        public static double NextGaussian(this Random r)
        {
            double v1, v2, s;
            // A value cached from the previous pair is returned without drawing, so every second
            // call uses no random numbers.
            if (haveNextNextGaussian)
            {
                haveNextNextGaussian = false;
                return nextNextGaussian;
            }
            // Draws a point in the square [-1,1)² and keeps it only if it lies strictly inside the
            // unit circle. s == 0 is rejected because Log(0) is infinite.
            do
            {
                v1 = 2 * r.NextDouble() - 1;
                v2 = 2 * r.NextDouble() - 1;
                s = v1 * v1 + v2 * v2;
            }
            while (s >= 1 || s == 0);
            // For v1 = 0.3 and v2 = 0.4: s = 0.25 and multiplier = sqrt(-2·ln 0.25 / 0.25) ≈ 3.33.
            // This call returns ≈ 1.0, and ≈ 1.33 is cached for the next call.
            double multiplier = Math.Sqrt(-2 * Math.Log(s) / s);

            nextNextGaussian = v2 * multiplier;
            haveNextNextGaussian = true;

            return v1 * multiplier;
        }

        private static double NextGaussian2(this Random r)
        {
            double u1 = r.NextDouble();
            double u2 = r.NextDouble();

            return Math.Sqrt(-2 * Math.Log(u1)) * Math.Sin(2 * Math.PI * u2);
        }
    }

    internal abstract class AmendStatement : BoundedStatement
    {


        public AmendStatement(AmendStatementGroup amendGroup, SOLTAZO.Management.Command.CmdLine c, UnitSystems units, 
            SOLTAZO.CommonModels.TreeSpeciesList species, bool ratioEnabled = true, bool conditionsEnabled = true)
            : base(c, units, species, ratioEnabled, true, conditionsEnabled)
        {
            // This is assigned only after the base constructor has already run Initialize, so
            // Initialize and anything it calls must not read AmendGroup.
            AmendGroup = amendGroup;
        }

        internal readonly AmendStatementGroup AmendGroup;

        public double Probability { get; set; }

        /// <summary>
        /// Standard deviation of the normal noise added to amended values; zero or a negative value
        /// turns the noise off.
        /// </summary>
        public double Error { get; set; }

        private AmendFunction ModelExpression;


        /* **** C M D  E N U M S *******/
        private const SOLTAZO.Management.Command.OperatorArgs ValidFlags = (SOLTAZO.Management.Command.OperatorArgs.Assignment | 
            SOLTAZO.Management.Command.OperatorArgs.Add | SOLTAZO.Management.Command.OperatorArgs.Subtract | 
                                                       SOLTAZO.Management.Command.OperatorArgs.Multiply | SOLTAZO.Management.Command.OperatorArgs.GreaterOrEqualTo | 
                                                       SOLTAZO.Management.Command.OperatorArgs.LessOrEqualTo | SOLTAZO.Management.Command.OperatorArgs.Between);
        /* ********* C M D  K E Y S ***********/
        private const string CmdKey_PROB = "PROB";
        private const string CmdKey_ERROR = "ERROR";


        protected override SOLTAZO.Management.Command.OperatorArgs ValidOperators
        {
            get { return SOLTAZO.Management.Command.OperatorArgs.Assignment | SOLTAZO.Management.Command.OperatorArgs.Add | SOLTAZO.Management.Command.OperatorArgs.Subtract | 
                    SOLTAZO.Management.Command.OperatorArgs.Multiply | SOLTAZO.Management.Command.OperatorArgs.GreaterOrEqualTo | SOLTAZO.Management.Command.OperatorArgs.LessOrEqualTo 
                    | SOLTAZO.Management.Command.OperatorArgs.Between; }
        }






        protected override void Initialize(SOLTAZO.Management.Command.CmdLine c)
        {
            // Set before base parsing so that a statement without PROB amends every tree that
            // meets its conditions.
            Probability = 1;
            base.Initialize(c);


            // check child commands
            if (c.HasChildCmds)
            {
                foreach (SOLTAZO.Management.Command.CmdLine childCmd in c.ChildCmds)
                {
                    if (childCmd.KeyEquals(CmdKey_PROB))
                    {
                        Probability = childCmd.ValidateArgument(0, SOLTAZO.Management.Command.ArgType.Number, false).Value;
                    }
                    else if (childCmd.KeyEquals(CmdKey_ERROR))
                    {
                        Error = childCmd.ValidateArgument(0, SOLTAZO.Management.Command.ArgType.Number, false).Value;
                    }
                    else{
                        throw new SOLTAZO.Management.Command.CmdException("Unrecognized command key '{0}'. Expeced '{1}' or '{2}'.", childCmd, childCmd.Key, CmdKey_PROB, CmdKey_ERROR);
                    }
                }
            }


        }

        public override bool InBounds(SOLTAZO.CommonModels.ITree t)
        {
            // The exact comparison with 1 skips the random draw for the default probability.
            if (Probability == 1) return base.InBounds(t);
            else
            {
                // The draw comes before the base conditions, so every call uses one number from
                // the stand model's generator. With Probability 0.3, about 30% of matching trees
                // pass.
                return Probability > t.Stand.Model.Random.NextDouble() && base.InBounds(t);
            }
        }

        protected virtual double GetAmendedValue(double value)
        {
            // The noise uses the class-wide Rand, not the stand model's generator. With Error 0.2
            // it is 0.2 times a standard normal draw.
            double error =  Error <= 0 ? 0 : (this.Error * AmendStatement.Rand.NextGaussian());

            switch (this.Operator)
            {
                case SOLTAZO.Management.Command.OperatorArgs.Multiply:
                    return value * (this.Value + error);
                case SOLTAZO.Management.Command.OperatorArgs.Add:
                    return value + this.Value + error;
                case SOLTAZO.Management.Command.OperatorArgs.Subtract:
                    return value - this.Value + error;
                case SOLTAZO.Management.Command.OperatorArgs.Assignment:
                    return this.Value + error;
                case SOLTAZO.Management.Command.OperatorArgs.LessOrEqualTo:
                    // LessOrEqualTo and GreaterOrEqualTo leave a value that already meets the
                    // limit unchanged; any other value becomes the limit plus noise.
                    return (value <= this.Value) ? value : this.Value + error;
                case SOLTAZO.Management.Command.OperatorArgs.GreaterOrEqualTo:
                    return (value >= this.Value) ? value : this.Value + error;
                // Between clamps to the bounds. With bounds 2 to 5, a value of 7 becomes 5 plus
                // noise and a value of 1 becomes 2 plus noise.
                case SOLTAZO.Management.Command.OperatorArgs.Between:
                    if (InBounds(value)) return value;
                    if (value < this.LowerBound) return this.LowerBound + error;
                    return this.UpperBound + error;
                default:
                    throw new SOLTAZO.Management.Command.CmdException("Unrecognized amendment statement operator argument '{0}'. This error shoud have been isolated earlier, please notify development team.", this.Command, this.Operator);
            }
        }

        /// <summary>
        /// Keeps the parsed expression and returns its Amend method as the per-tree delegate, which
        /// takes the tree and the current value.
        /// </summary>
        protected override Func<SOLTAZO.CommonModels.ITree, double, double> ParseFunction(string expression)
        {
            ModelExpression = AmendFunction.Parse(expression);
           return ModelExpression.Amend;
        }



        public abstract void Apply(SOLTAZO.CommonModels.ITree tree);


        /// <summary>
        /// One generator shared by all amendment statements for the Error noise, separate from the
        /// stand model's generator used for Probability.
        /// </summary>
        protected static Random Rand = new Random();
    }
}
