using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SOLTAZO.Management.Command
{
    /// <summary>
    /// represents one command of a command file: its key, its arguments and the child commands indented under it
    /// </summary>
    internal class CmdLine
    {
        #region Constructors

        /// <summary>
        /// creates a new instance of CmdLine
        /// </summary>
        /// <param name="text">command text without indentation, i.e. FilePath "report.txt"</param>
        /// <param name="indent">indentation width of the line</param>
        /// <param name="lineNumber">line number in the parent file</param>
        /// <param name="parentFile">command file path, or null</param>
        /// <param name="parentCmd">parent command, or null at the top level</param>
        private CmdLine(string text, int indent, int lineNumber, string parentFile, CmdLine parentCmd)
        {
            int keyEnd = text.IndexOfAny(KeyEnd);
            Key = keyEnd < 0 ? text : text[..keyEnd];
            Arguments = new Arguments(keyEnd < 0 ? null : text[keyEnd..]);
            this.indent = indent;
            LineNumber = lineNumber;
            ParentFile = parentFile;
            ParentCmd = parentCmd;
            ChildCmds = new List<CmdLine>();
        }
        #endregion

        #region Properties

        /// <summary>
        /// gets the command key, the first word of the line
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// gets the arguments following the key
        /// </summary>
        public Arguments Arguments { get; }

        /// <summary>
        /// gets a value indicating whether the command has arguments
        /// </summary>
        public bool HasArguments => Arguments[0].Type != ArgType.Empty;

        /// <summary>
        /// gets the commands indented under this command
        /// </summary>
        public List<CmdLine> ChildCmds { get; }

        /// <summary>
        /// gets a value indicating whether the command has child commands
        /// </summary>
        public bool HasChildCmds => ChildCmds.Count != 0;

        /// <summary>
        /// gets the command this command is indented under, or null at the top level
        /// </summary>
        public CmdLine ParentCmd { get; }

        /// <summary>
        /// gets the path of the command file that holds the command, or null
        /// </summary>
        public string ParentFile { get; }

        /// <summary>
        /// gets the line number of the command in its file
        /// </summary>
        public int LineNumber { get; }

        private int ArgumentCount => HasArguments ? Arguments.Count : 0;
        #endregion

        #region Methods

        /// <summary>
        /// parses the commands of a command file
        /// </summary>
        /// <param name="path">command file path</param>
        /// <returns>the top level commands</returns>
        /// <exception cref="CmdException"></exception>
        public static List<CmdLine> ParseCommandFile(string path)
        {
            return Parse(File.ReadAllLines(path), path);
        }

        /// <summary>
        /// parses commands written one a line
        /// </summary>
        /// <param name="text">command text</param>
        /// <returns>the top level commands</returns>
        /// <exception cref="CmdException"></exception>
        public static List<CmdLine> ParseCommands(string text)
        {
            return Parse(text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None), null);
        }

        /// <summary>
        /// parses lines to commands: a line indented deeper than the line before it is its child command
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        /// <exception cref="CmdException"></exception>
        private static List<CmdLine> Parse(string[] lines, string filePath)
        {
            var commands = new List<CmdLine>();
            CmdLine previous = null;
            for (int i = 0; i < lines.Length; i++)
            {
                string text = lines[i].Trim();
                if (text.Length == 0 || text[0] == '#')
                {
                    continue;
                }
                int indent = GetIndent(lines[i]);
                CmdLine parent = previous;
                while (parent != null && parent.indent >= indent)
                {
                    parent = parent.ParentCmd;
                }
                try
                {
                    previous = new CmdLine(text, indent, i + 1, filePath, parent);
                }
                catch (ArgumentException)
                {
                    throw new CmdException(i + 1, filePath, lines[i]);
                }
                (parent?.ChildCmds ?? commands).Add(previous);
            }
            return commands;
        }

        /// <summary>
        /// returns the indentation width of a line, a tab reaching the next multiple of four columns
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private static int GetIndent(string line)
        {
            int column = 0;
            for (int i = 0; i < line.Length && (line[i] == ' ' || line[i] == '\t'); i++)
            {
                column = line[i] == '\t' ? column + TabWidth - column % TabWidth : column + 1;
            }
            return column;
        }

        /// <summary>
        /// returns true if the key matches, ignoring case
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool KeyEquals(string key)
        {
            return Key.Equals(key, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// returns the keys from the top level command down to this one, i.e. Outputs.TreeList.FilePath
        /// </summary>
        /// <returns></returns>
        public string GetCommandAddress()
        {
            return ParentCmd == null ? Key : ParentCmd.GetCommandAddress() + "." + Key;
        }

        /// <summary>
        /// parses the key to an enum value
        /// </summary>
        /// <typeparam name="TEnum"></typeparam>
        /// <returns></returns>
        /// <exception cref="CmdException"></exception>
        public TEnum ParseKey<TEnum>() where TEnum : struct
        {
            return ParseEnum<TEnum>(Key);
        }

        /// <summary>
        /// parses the argument at the specified index to an enum value
        /// </summary>
        /// <typeparam name="TEnum"></typeparam>
        /// <param name="index"></param>
        /// <returns></returns>
        /// <exception cref="CmdException"></exception>
        public TEnum ValidateArgumentKey<TEnum>(int index) where TEnum : struct
        {
            return ParseEnum<TEnum>(ValidateArgument(index, ArgType.Variable).Text);
        }

        private TEnum ParseEnum<TEnum>(string text) where TEnum : struct
        {
            if (Enum.TryParse(text, true, out TEnum value) && Enum.IsDefined(typeof(TEnum), value))
            {
                return value;
            }
            throw new CmdException("'{0}' is not recognized here. Expected: {1}.", this, text, string.Join(", ", Enum.GetNames(typeof(TEnum))));
        }

        /// <summary>
        /// verifies an argument of a valid type exists at the specified index
        /// </summary>
        /// <param name="index"></param>
        /// <param name="validTypes"></param>
        /// <returns></returns>
        /// <exception cref="CmdException"></exception>
        public Argument ValidateArgument(int index, ArgType validTypes)
        {
            return Arguments.Validate(index, validTypes, this);
        }

        /// <summary>
        /// verifies an argument of a valid type exists at the specified index
        /// </summary>
        /// <param name="index"></param>
        /// <param name="validTypes"></param>
        /// <param name="allowChildCmds">false if the command takes no child commands</param>
        /// <returns></returns>
        /// <exception cref="CmdException"></exception>
        public Argument ValidateArgument(int index, ArgType validTypes, bool allowChildCmds)
        {
            return ValidateArgument(index, false, validTypes, allowChildCmds);
        }

        /// <summary>
        /// verifies an argument at the specified index is of a valid type; returns null if an optional argument is absent
        /// </summary>
        /// <param name="index"></param>
        /// <param name="optional"></param>
        /// <param name="validTypes"></param>
        /// <returns></returns>
        /// <exception cref="CmdException"></exception>
        public Argument ValidateArgument(int index, bool optional, ArgType validTypes)
        {
            return optional && index >= ArgumentCount ? null : ValidateArgument(index, validTypes);
        }

        /// <summary>
        /// verifies an argument at the specified index is of a valid type; returns null if an optional argument is absent
        /// </summary>
        /// <param name="index"></param>
        /// <param name="optional"></param>
        /// <param name="validTypes"></param>
        /// <param name="allowChildCmds">false if the command takes no child commands</param>
        /// <returns></returns>
        /// <exception cref="CmdException"></exception>
        public Argument ValidateArgument(int index, bool optional, ArgType validTypes, bool allowChildCmds)
        {
            if (!allowChildCmds)
            {
                ThrowIfHasChildCmds();
            }
            return ValidateArgument(index, optional, validTypes);
        }

        /// <summary>
        /// converts the argument at the specified index to a value of the type code
        /// </summary>
        /// <param name="index"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        /// <exception cref="CmdException"></exception>
        public object CastArgument(int index, TypeCode code)
        {
            switch (code)
            {
                case TypeCode.String:
                    return ValidateArgument(index, ArgType.Bool | ArgType.Int | ArgType.Int64 | ArgType.Double | ArgType.Character | ArgType.TextLiteral | ArgType.Variable).Text;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return Convert.ChangeType((object)ValidateArgument(index, ArgType.Number).Value, code);
                case TypeCode.Int64:
                    return Convert.ChangeType((object)ValidateArgument(index, ArgType.Int | ArgType.Int64).Value, code);
                default:
                    return Convert.ChangeType((object)ValidateArgument(index, Argument.ConvertToArgType(code)).Value, code);
            }
        }

        /// <summary>
        /// converts every argument to an array of the type code
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        /// <exception cref="CmdException"></exception>
        public Array CastArguments(TypeCode code)
        {
            return CastArguments(code, 0, ArgumentCount);
        }

        /// <summary>
        /// converts up to count arguments from the start index to an array of the type code
        /// </summary>
        /// <param name="code"></param>
        /// <param name="start"></param>
        /// <param name="count">most arguments expected from the start index</param>
        /// <returns></returns>
        /// <exception cref="CmdException"></exception>
        public Array CastArguments(TypeCode code, int start, int count)
        {
            ThrowIfArgsCountGT(start + count);
            Array values = Array.CreateInstance(Type.GetType("System." + code), Math.Max(0, ArgumentCount - start));
            for (int i = 0; i < values.Length; i++)
            {
                values.SetValue(CastArgument(start + i, code), i);
            }
            return values;
        }

        /// <summary>
        /// converts every argument to an array of T
        /// </summary>
        public T[] CastArguments<T>()
        {
            return CastArguments<T>(0);
        }

        /// <summary>
        /// converts the arguments from the start index to an array of T
        /// </summary>
        public T[] CastArguments<T>(int start)
        {
            return CastArguments<T>(start, ArgumentCount - start);
        }

        /// <summary>
        /// converts up to count arguments from the start index to an array of T
        /// </summary>
        public T[] CastArguments<T>(int start, int count)
        {
            return (T[])CastArguments(Type.GetTypeCode(typeof(T)), start, count);
        }

        /// <summary>
        /// converts integer and integer range arguments, i.e. 1 3 5..8, to an array of T
        /// </summary>
        /// <typeparam name="T">an integer type</typeparam>
        /// <returns></returns>
        /// <exception cref="CmdException"></exception>
        public T[] CastArgumentsToInt<T>()
        {
            var values = new List<int>();
            for (int i = 0; i < ArgumentCount; i++)
            {
                Argument arg = ValidateArgument(i, ArgType.Int | ArgType.IntRange);
                if (arg.Type == ArgType.IntRange)
                {
                    values.AddRange(((IntRangeArg)arg.Value).Expand());
                }
                else
                {
                    values.Add((int)arg.Value);
                }
            }
            return values.Select(v => (T)Convert.ChangeType(v, typeof(T))).ToArray();
        }

        /// <summary>
        /// throws if the number of arguments is not count
        /// </summary>
        /// <exception cref="CmdException"></exception>
        public void ThrowIfArgsCountNot(int count)
        {
            if (ArgumentCount != count)
            {
                throw new CmdException("'{0}' expects {1} argument(s) but has {2}.", this, Key, count, ArgumentCount);
            }
        }

        /// <summary>
        /// throws if the number of arguments is greater than count
        /// </summary>
        /// <exception cref="CmdException"></exception>
        public void ThrowIfArgsCountGT(int count)
        {
            if (ArgumentCount > count)
            {
                throw new CmdException("'{0}' expects at most {1} argument(s) but has {2}.", this, Key, count, ArgumentCount);
            }
        }

        /// <summary>
        /// throws if the command has no arguments
        /// </summary>
        /// <exception cref="CmdException"></exception>
        public void ThrowIfNoArgs()
        {
            if (!HasArguments)
            {
                throw new CmdException("'{0}' expects one or more arguments.", this, Key);
            }
        }

        /// <summary>
        /// throws if no command is indented under this command
        /// </summary>
        /// <exception cref="CmdException"></exception>
        public void ThrowIfNoChildCmds()
        {
            if (!HasChildCmds)
            {
                throw new CmdException("'{0}' expects one or more child commands indented under it.", this, Key);
            }
        }

        /// <summary>
        /// throws if a command is indented under this command
        /// </summary>
        /// <exception cref="CmdException"></exception>
        public void ThrowIfHasChildCmds()
        {
            if (HasChildCmds)
            {
                throw new CmdException("'{0}' takes no child commands; '{1}' is indented under it.", ChildCmds[0], Key, ChildCmds[0].Key);
            }
        }

        /// <summary>
        /// returns the command as written, without indentation or comment
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return (Key + " " + Arguments.OriginalText).Trim();
        }
        #endregion

        #region Fields

        private const int TabWidth = 4;

        private static readonly char[] KeyEnd = new char[] { ' ', '\t', '#' };

        private readonly int indent;
        #endregion
    }
}
