/*
 * Turns one line of command arguments into typed Argument objects and checks them for command
 * handlers. The public constructor first strips an unquoted '#' comment and keeps the trimmed text
 * in OriginalText. Parse then splits the rest on unquoted whitespace with SplitUnquoted and hands
 * each token to ParseArg, which picks the first kind that matches in a fixed order: character,
 * number, bool, range, operator, percent, quoted literal, then variable. Handlers read items
 * through the indexer or through Validate, which raises CmdException tied to the originating
 * CmdLine when an item is missing or of the wrong kind; ToLog rebuilds a space-joined echo from
 * the parsed values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SOLTAZO.Management.Command
{
    /// <summary>
    /// represents an array of arguments parsed through a command expression
    /// </summary>
    internal class Arguments : IEnumerable<Argument>
    {
        #region Constructors

        /// <summary>
        /// creates a new instance of Arguments
        /// </summary>
        /// <param name="args">args - i.e. \Sounds\Accomodate\acc_easy.mp3</param>
        public Arguments(string args)
        {
            // Comment stripping runs before OriginalText is set, so both the stored text and the
            // parsed items exclude the comment.
            if (!string.IsNullOrWhiteSpace(args) && args.Contains('#'))
            {
                args = RemoveComment(args);
            }
            // OriginalText is trimmed, but Parse receives the untrimmed text; SplitUnquoted skips
            // leading and trailing whitespace on its own.
            OriginalText = string.IsNullOrWhiteSpace(args) ? string.Empty : args.Trim();
            Items = Parse(args);
        }

        /// <summary>
        /// removes comments from the args string
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private static string RemoveComment(string args)
        {
            // Walks left to right, and a double quote jumps i to the matching closing quote, so a
            // '#' inside quotes is kept: for a "b#c" # note the cut happens at the second '#',
            // giving a "b#c" with its trailing space.
            for (int i = 0; i < args.Length; i++)
            {
                // Account for quoted characters
                if (args[i] == '"')
                {
                    // A quote as the very last character can never be closed, so it is rejected
                    // before scanning.
                    if (i + 1 == args.Length)
                    {
                        throw new ArgumentException($"Missing closing double quote in argument(s): {args}");
                    }
                    // Escape remaining quote characters
                    do
                    {
                        i++;
                    }
                    while (i < args.Length && args[i] != '"');
                    // Verify the string has a closing quote
                    if (i == args.Length && args[i - 1] != '"')
                    {
                        throw new ArgumentException($"Missing closing double quote in argument(s): {args}");
                    }
                    // Verify string has text after the closing quote                        
                    if (i == args.Length)
                    {
                        return args;
                    }
                }
                else if (args[i] == '#')
                {
                    // A '#' at position 0 makes the whole line a comment; the empty result leads
                    // Parse to return one Empty argument.
                    if (i == 0)
                    {
                        return string.Empty;
                    }
                    // The range excludes the '#' itself; any spaces before it are left for the
                    // constructor's Trim and the splitter.
                    return args[0..i];
                }
            }
            return args;
        }

        /// <summary>
        /// creates a new instance of Arguments
        /// </summary>
        /// <param name="originalText"></param>
        /// <param name="argArray"></param>
        private Arguments(string originalText, Argument[] argArray)
        {
            // Wraps already parsed items without parsing; a null text becomes empty so
            // OriginalText.Contains in Validate can still be called.
            OriginalText = originalText ?? string.Empty;
            Items = argArray;
        }

        /// <summary>
        /// returns an argument at the specified index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Argument this[int index]
        {
            get
            {
                return Items[index];
            }
            set
            {
                // The setter replaces the slot in the Items array with no type check, so later
                // Validate calls see the new item.
                Items[index] = value;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// gets the argument items
        /// </summary>
        public Argument[] Items { get; set; }

        /// <summary>
        /// gets the number of arguments
        /// </summary>
        public int Count => Items == null ? 0 : Items.Length;

        /// <summary>
        /// gets the original text entered
        /// </summary>
        public string OriginalText { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// parses multiple arguments to array
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private static Argument[] Parse(string args)
        {
            if (string.IsNullOrWhiteSpace(args))
            {
                // Empty or whitespace input still yields one Empty argument, so Count is 1, not 0,
                // and Validate(0, ...) fails on type rather than on a missing argument.
                return new Argument[] { new Argument() };
            }
            // Split the arguments on un-quoted spaces
            var split = SplitUnquoted(args);

            // Parse arguments
            Argument[] parsed = new Argument[split.Count];
            // Each token is parsed on its own; an exception from ParseArg for any token aborts the
            // whole constructor.
            for (int i = 0; i < parsed.Length; i++)
            {
                parsed[i] = ParseArg(split[i]);
            }
            return parsed;
        }

        /// <summary>
        /// returns a list of the raw arguments split at the un-quoted spaces
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        private static List<string> SplitUnquoted(string args)
        {
            var split = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (char.IsWhiteSpace(args[i]))
                {
                    // Consume the whitespace in the case where there are multiple consecutive whitespaces
                    do
                    {
                        i++;
                    }
                    while (i < args.Length && char.IsWhiteSpace(args[i]));
                    // The inner loop stops on the first non-whitespace character; stepping back
                    // one lets the for loop's own i++ land on it instead of skipping it.
                    i--;
                }
                else if (args[i] == '"')
                {
                    int startIndex = i;
                    if (i + 1 == args.Length)
                    {
                        throw new ArgumentException($"Missing closing double quote in argument(s): {args}");
                    }
                    // Escape quoted strings
                    do
                    {
                        i++;
                    }
                    while (i < args.Length && args[i] != '"');
                    // Verify the string has a closing quote
                    if (i == args.Length && args[i - 1] != '"')
                    {
                        // Reached when the scan hits the end of the text without finding a closing
                        // quote.
                        throw new ArgumentException($"Missing closing double quote in argument(s): {args}");
                    }
                    // The token runs from the opening quote up to but not including the closing
                    // quote, so "ab c" becomes the token "ab c with only its leading quote, which
                    // ParseArg trims off; the for loop's i++ then steps past the closing quote.
                    split.Add(args[startIndex..i]);
                }
                else
                {
                    int startIndex = i;
                    do
                    {
                        i++;
                    }
                    while (i < args.Length && !char.IsWhiteSpace(args[i]));
                    // An unquoted token runs to the next whitespace and may contain quote
                    // characters, so ab"c stays one token.
                    split.Add(args[startIndex..i]);
                }
            }
            return split;
        }
        /// <summary>
        /// parses individual argument strings
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private static Argument ParseArg(string arg)
        {
            if (string.IsNullOrWhiteSpace(arg))
            {
                return new Argument();
            }

            // Quoted Literal characters always have 3 characters in the string. 'x'
            if ((arg.Length == 3) && arg.StartsWith("'") && arg.EndsWith("'") && char.TryParse(arg.Trim('\''), out char cResult))
            {
                // A three-character token such as 'x' becomes a Character holding x; longer
                // single-quoted text falls through to the later checks.
                return new Argument(cResult, ArgType.Character);
            }

            // Numbers are tested before ranges, so 1.5 becomes a Double, while 1..5 fails the
            // number pattern and later becomes an IntRange.
            if (Regex_Number.IsMatch(arg))
            {
                // Parse a numeric value
                if (arg.Contains('.'))
                {
                    return new Argument(double.Parse(arg), ArgType.Double);
                }
                else if (int.TryParse(arg, out int iValue))
                {
                    return new Argument(iValue, ArgType.Int);
                }
                else if (long.TryParse(arg, out long lValue))
                {
                    // Integers try int first, then long: 3000000000 exceeds int but fits Int64,
                    // while a value beyond the long range reaches the throw below.
                    return new Argument(lValue, ArgType.Int64);
                }
                else
                {
                    throw new ArgumentException($"Unsupported numerical value {arg.Trim()}");
                }
            }
            //  Parse bool
            else if (bool.TryParse(arg, out bool bResult))
            {
                // bool.TryParse accepts true and false in any letter case, so TRUE becomes a Bool
                // rather than a Variable.
                return new Argument(bResult, ArgType.Bool);
            }
            // Character arrays
            else if (!arg.Contains('"'))
            {
                // Parse Int range
                if (arg.Contains(".."))
                {
                    // Any unquoted token containing '..' goes to IntRangeArg, whose constructor
                    // throws on forms such as a..b or 5..2 instead of falling back to a variable.
                    return new Argument(new IntRangeArg(arg), ArgType.IntRange);
                }

                // Parse operator and percentage
                var op = ParseOperator(arg);
                // Only an exact whole-token match counts as an operator; a lone '-' is Subtract
                // because the number pattern needs at least one digit.
                if (op != OperatorArgs.NotSupported)
                {
                    return new Argument(op, ArgType.Operator);
                }
                else if (arg.Last() == '%')
                {
                    string percent = arg.Remove(arg.Length - 1);
                    // Verify the percent is a number
                    if (double.TryParse(percent, out double pValue))
                    {
                        // The percent is stored as a fraction: 50% becomes 0.5 and 150% becomes
                        // 1.5.
                        return new Argument(pValue / 100, ArgType.Percent);
                    }
                    else if (string.IsNullOrWhiteSpace(percent))
                    {
                        // A bare % reaches here because its number part is empty.
                        throw new ArgumentException($"Missing the number value in the percent argument '{arg}'. A value must immediately preceed a % sign.", arg);
                    }
                    throw new ArgumentException($"Failed to parse percent value from {arg}", arg);
                }
            }
            // Literal
            if (arg.Contains('"'))
            {
                // Drop quote characters
                return new Argument(arg.Trim('"'), ArgType.TextLiteral);
            }
            // Some other text value
            return new Argument(arg, ArgType.Variable);
        }

        /// <summary>
        /// parses the arg for operator arguments
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static OperatorArgs ParseOperator(string text)
        {
            switch (text)
            {
                case "=": return OperatorArgs.Assignment;
                case "+": return OperatorArgs.Add;
                case "-": return OperatorArgs.Subtract;
                case "*": return OperatorArgs.Multiply;
                case "/": return OperatorArgs.Divide;
                case "==": return OperatorArgs.EqualTo;
                case ">": return OperatorArgs.GreaterThan;
                case "<": return OperatorArgs.LessThan;
                case ">=": return OperatorArgs.GreaterOrEqualTo;
                case "<=": return OperatorArgs.LessOrEqualTo;
                // Anything else, including an operator with text attached such as =5, returns
                // NotSupported so ParseArg goes on to the percent and variable checks.
                default: return OperatorArgs.NotSupported;
            }
        }

        IEnumerator<Argument> IEnumerable<Argument>.GetEnumerator()
        {
            // Enumerates through Count and the indexer, so a null Items yields no elements.
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        /// <summary>
        /// Prepare a REPL write
        /// </summary>
        /// <returns></returns>
        internal string ToLog()
        {
            var sb = new StringBuilder();
            sb.Append(" ");
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(" ");
                }
                // Output starts with one space and joins values with single spaces using each
                // Argument's Value text, so the input "a b" 50% logs as " a b 0.5", without quotes
                // or percent sign.
                sb.Append(this[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Verifies an argument exists at the specified index
        /// </summary>
        /// <param name="index"></param>
        /// <param name="validTypes"></param>
        /// <param name="origin"></param>
        /// <returns></returns>
        /// <exception cref="CmdException"></exception>
        public Argument Validate(int index, ArgType? validTypes, CmdLine origin)
        {
            if (index >= Count)
            {
                // The index is zero-based but is reported one-based, so a missing index 2 reads
                // "Missing argument #3.". A negative index passes this check and reaches the array
                // indexer.
                throw new CmdException("Missing argument #{0}.", origin, index + 1);
            }

            // A null validTypes skips type checking; otherwise the item's type must be one of the
            // flags combined in validTypes.
            if (validTypes.HasValue && !validTypes.Value.HasFlag(this[index].Type))
            {
                // When the last of several items is Empty and the original text contains ';', this
                // dedicated message is raised instead of the list of expected types.
                if (Count > 1 && index == Count - 1 && this[index].Type == ArgType.Empty && OriginalText.Contains(";"))
                {
                    throw new CmdException("Isolated an orphaned void array argument. Remove trailing ';' from {0}.", origin, OriginalText);
                }
                string message = $"Array argument #{index + 1}: {this[index].ToString()} compiled to an unexpected data type of '{Enum.GetName(typeof(ArgType), this[index].Type)}'; expected: ";
                var values = Enum.GetValues(typeof(ArgType))
                                 .Cast<ArgType>()
                                 .Where(a => validTypes.Value.HasFlag(a))
                                 .ToArray();
                for (int i = 0; i < values.Length; i++)
                {
                    message += Enum.GetName(typeof(ArgType), values[i]);
                    // Names are joined with ", or " before the last one, so three allowed names
                    // read "X, Y, or Z" and two read "X, or Y".
                    if (i == values.Length - 2)
                    {
                        message += ", or ";
                    }
                    else if (i != values.Length - 1)
                    {
                        message += ", ";
                    }
                }
                throw new CmdException(message, origin);
            }
            return this[index];
        }
        #endregion

        #region Fields

        private static char[] trimmer = new char[] { '"' };

        /// <summary>
        /// Accepts optional surrounding whitespace, an optional sign and digits with at most one
        /// dot and at least one digit: 3, -.5 and 2. match, while 1..2, 1e3 and a lone - do not.
        /// </summary>
        private static readonly Regex Regex_Number = new Regex("^\\s*[+-]?(?:\\d+\\.?\\d*|\\d*\\.?\\d+)\\s*$",
                                                               RegexOptions.Compiled);
        #endregion
    }
}
