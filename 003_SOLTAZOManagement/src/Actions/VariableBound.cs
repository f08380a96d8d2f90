/*
 * Turns two arguments of a parsed command into an inclusive numeric range, or into a compiled
 * per-tree function, for one named variable. The public InitializeBounds reads the first argument
 * as a number or an operator. It reads the second as a number, or as quoted text when functions
 * are enabled, and then passes them to the private overloads. An operator with a number gives a
 * one-sided or single-point range, and two numbers give a Between range. The last overload
 * converts USA input by the subclass's MetricConversionFactor and checks the operator against
 * ValidOperators; InBounds then tests values against the stored limits.
 */
namespace SOLTAZO.Management.Actions
{
    using System;
    using Management.Command;
    using CommonModels;

    internal abstract class VariableBound
    {
        /// <summary>
        /// Initializes a new instance of the 'VariableBound' class.
        /// </summary>
        public VariableBound(string variableName, UnitSystems userUnits, bool ratioEnabled, bool funcEnabled = false)
        {
            this.VariableName = variableName;
            this.UserUnits = userUnits;
            // NaN marks that no single operand was given, as in the two-number form, so the later
            // unit conversion skips Value.
            this.Value = double.NaN;
            this.RatioEnabled = ratioEnabled;
            this.FunctionEnabled = funcEnabled;
        }

        public string VariableName { get; private set; }

        public UnitSystems UserUnits { get; private set; }

        public OperatorArgs Operator { get; private set; }

        public double Value { get; private set; }

        public double LowerBound { get; private set; }

        public double UpperBound { get; private set; }

        protected string ValueExpression { get; private set; }
        protected Func<ITree, double, double> ValueFunction { get; private set; }

        public bool FunctionEnabled { get; private set; }

        public bool IsFunction { get; protected set; }

        public bool RatioEnabled { get; private set; }

        public bool IsRatio { get; protected set; }

        /// <summary>
        /// Throws CmdException when the arguments fit none of the accepted forms; a text function
        /// returns early and leaves LowerBound and UpperBound unset.
        /// </summary>
        internal void InitializeBounds(CmdLine c, int argPos1, int argPos2)
        {
            var a = c.ValidateArgument(argPos1, ArgType.Number | ArgType.Operator);

            Argument b;
            if (FunctionEnabled)
            {
                try
                {
                    // When functions are enabled the second argument may be a number or quoted
                    // text, so the error names all three accepted forms.
                    b = c.ValidateArgument(argPos2, ArgType.Number | ArgType.TextLiteral);
                }
                catch (CmdException e)
                {
                    throw new CmdException("Expected 1) upper and lower bounds," +
                        " OR 2) an operator and number, OR 3) = \"Text Function\" following '{0}'.\r\n",
                        c, e, c.Key);
                }

                if (b.Type == ArgType.TextLiteral)
                {
                    // Text is only accepted as "= text"; any other operator, or a plain number
                    // first, is rejected.
                    if (a.Type != ArgType.Operator || (OperatorArgs)a.Value != OperatorArgs.Assignment)
                        throw new CmdException("Expected an '=' operator between '{0}' and '{1}'.", c, c.Key, b.Value);
                    Operator = OperatorArgs.Assignment;
                    IsFunction = true;
                    IsRatio = false;
                    // Turning off RatioEnabled stops this bound from being read as a percentage
                    // later on.
                    RatioEnabled = false;

                    try
                    {
                        ValueFunction = ParseFunction(b.Value);
                    }
                    catch (Exception e)
                    {
                        throw new CmdException("Failed to compile expression '{0}'.\r\n", c, e, b.Value);
                    }
                    // Returning here skips the range and unit logic entirely, because the function
                    // supplies the values.
                    return;
                }
            }
            else if (ValidOperators == OperatorArgs.Assignment)
            {
                // For assignment-only bounds the first argument must be the '=' operator and the
                // second a plain number.
                if (a != ArgType.Operator)
                    throw new CmdException("Expected '{0}' = Number.", c, c.Key);
                try
                {
                    b = c.ValidateArgument(argPos2, ArgType.Number);
                }
                catch (CmdException e)
                {
                    throw new CmdException("Expected '{0}' = Number.", c, e, c.Key);
                }
            }
            else
            {
                try
                {
                    b = c.ValidateArgument(argPos2, ArgType.Number);
                }
                catch (CmdException e)
                {
                    throw new CmdException("Expected 1) upper and lower bounds OR 2) an operator and number following '{0}'.\r\n", c, e, c.Key);
                }
            }

            // validate properly formed bounds
            if (a == ArgType.Number)
            {
                // Both bounds must be percentages, or neither may be.
                if ((a == ArgType.Percent && b != ArgType.Percent) ||
                    (a != ArgType.Percent && b == ArgType.Percent))
                    throw new CmdException("When specifying lower and upper bounds as percentages, both bound values must be immediately followed by the % symbol.", c);
            }

            // if we're specifying a percentage...
            if (b == ArgType.Percent)
            {
                // A percent value is allowed only where the subclass enabled ratios; it then marks
                // the bound as a ratio.
                if (!RatioEnabled)
                    throw new CmdException("'{0}' cannot be expressed as a percentage in this context.", c, VariableName);
                IsRatio = true;
            }

            // Two numbers are taken directly as lower and upper; an operator and a number derive
            // the limits in the next overload.
            if (a == ArgType.Number)
                InitializeBounds((double)a.Value, (double)b.Value);
            else
            {
                OperatorArgs o = (OperatorArgs)a.Value;
                InitializeBounds(o, (double)b.Value);
            }
        }

        /// <summary>
        /// Records the operator and operand, then maps them to limits; for example, '&gt;= 5' gives
        /// [5, MaxValue].
        /// </summary>
        private void InitializeBounds(OperatorArgs operArg, double value)
        {
            this.Operator = operArg;
            this.Value = value;
            switch (operArg)
            {
                case OperatorArgs.GreaterOrEqualTo:
                    InitializeBounds(value, double.MaxValue);
                    break;
                case OperatorArgs.LessOrEqualTo:
                    InitializeBounds(double.MinValue, value);
                    break;
                case OperatorArgs.GreaterThan:
                    // BitIncrement makes the lower limit the next double above value, so '> 5'
                    // excludes 5 itself under the inclusive InBounds test.
                    InitializeBounds(Math.BitIncrement(value), double.MaxValue);
                    break;
                case OperatorArgs.LessThan:
                    InitializeBounds(double.MinValue, Math.BitDecrement(value));
                    break;
                // Assignment, EqualTo and any other operator collapse to the single point [value,
                // value].
                default:
                    InitializeBounds(value, value);
                    break;
            }
        }

        private void InitializeBounds(double lower, double upper)
        {
            // USA input is scaled by the subclass factor; for example, with a factor of 2.0 a
            // lower bound of 3 is stored as 6. MaxValue times a factor above 1 becomes infinity,
            // which still admits every finite value.
            this.LowerBound = (this.UserUnits == UnitSystems.USA) ? lower * this.MetricConversionFactor : lower;
            this.UpperBound = (this.UserUnits == UnitSystems.USA) ? upper * this.MetricConversionFactor : upper;
            // Value is converted only in the operator form, because it stays NaN when two numbers
            // are given.
            if (!double.IsNaN(this.Value) &&
                this.UserUnits == UnitSystems.USA
                ) this.Value = this.Value * this.MetricConversionFactor;

            // No operator means two numbers were given, which is recorded as a Between range.
            if (Operator == OperatorArgs.NotSupported)
                Operator = OperatorArgs.Between;

            // The check runs only after the limits are stored, so an unsupported operator throws
            // SOLTAZOException with the fields already changed.
            ValidateOperator();
        }

        protected abstract double MetricConversionFactor { get; }

        /// <summary>
        /// Both ends are inclusive.
        /// </summary>
        public bool InBounds(double value) => LowerBound <= value && value <= UpperBound;

        protected abstract OperatorArgs ValidOperators { get; }

        protected virtual void ValidateOperator()
        {
            // ValidOperators is a flag set, so a subclass allows several operators by combining
            // their bits.
            if (ValidOperators.HasFlag(Operator) == false)
                throw new SOLTAZOException("Operator '{0}' following variable '{1}' is not supported in current statement context.",
                    Operator, VariableName);
        }

        /// <summary>
        /// Subclasses that pass funcEnabled must override this, or any text argument fails as a
        /// compile error.
        /// </summary>
        protected virtual Func<ITree, double, double> ParseFunction(string expression)
        {
            throw new NotImplementedException("ParseFunction(string) is not implemented for this class.");
        }
    } // end 'VariableBound' class
} // end SOLTAZO.Management.Actions
