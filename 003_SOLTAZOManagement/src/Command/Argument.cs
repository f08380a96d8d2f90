using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SOLTAZO.Management.Command
{
    /// <summary>
    /// represents an argument for a command
    /// </summary>
    internal class Argument
    {
        #region Constructors

        /// <summary>
        /// creates a new instance of Argument
        /// </summary>
        public Argument()
        {
            Text = string.Empty;
            Type = ArgType.Empty;
        }

        /// <summary>
        /// creates a new instance of Argument
        /// </summary>
        /// <param name="value">Argument value</param>
        /// <param name="type">Argument type</param>
        public Argument(object value, ArgType type)
        {
            Value = value;
            Type = type;
            // HasFlag is true when every bit of type lies inside this mask, so a type made only of
            // these flags also marks the argument as a value type.
            if ((ArgType.Bool | ArgType.Int | ArgType.Int64 | ArgType.Double | ArgType.Percent | ArgType.Character).HasFlag(type))
            {
                IsValueType = true;
            }
            // A null value leaves Text empty rather than null.
            Text = value?.ToString() ?? string.Empty;
        }
        #endregion

        #region Properties

        /// <summary>
        /// returns the original value
        /// </summary>
        public dynamic Value { get; private set; }

        /// <summary>
        /// returns the argument type
        /// </summary>
        public ArgType Type { get; private set; }

        /// <summary>
        /// returns text that may have been edited by the command dispatcher
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// gets a value indicating whether the Argument is a value type
        /// </summary>
        public bool IsValueType { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// returns true if the argument is a directory path
        /// </summary>
        /// <returns></returns>
        public bool IsDirectory()
        {
            if (Type == ArgType.TextLiteral)
            {
                // TextLiteral arguments are expected to hold a string; the cast throws for any
                // other Value.
                return IsDirectory((string)Value);
            }
            return false;
        }

        /// <summary>
        /// returns true is the argument is a file path
        /// </summary>
        /// <returns></returns>
        public bool IsFilePath()
        {
            if (Type == ArgType.TextLiteral)
            {
                return IsFilePath((string)Value);
            }
            return false;
        }

        /// <summary>
        /// converts to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (Value == null)
            {
                return string.Empty;
            }
            return Value.ToString();
        }

        /// <summary>
        /// returns true if the path is a directory path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsDirectory(string path)
        {
            // Syntax: (A-Z):\\
            if (IsValidPath(path))
            {
                // IsValidPath only passes non-empty text, so Last() cannot throw here. Accepted
                // forms start with a drive such as 'C:' or a backslash, as in '\\server\share'.
                // 'C:\' and 'C:\logs\' count as directories; 'C:\logs' does not.
                if (path.Last() == '\\')
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// returns true if the path is a file path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsFilePath(string path)
        {
            /*
                Syntax:
                    C:\Test.txt

                Notes
                    Files must have an extension
            */
            if (IsValidPath(path))
            {
                if (path.Last() != '\\')
                {
                    // Only the final segment is tested, so 'C:\a.b\file' is not a file path while
                    // 'C:\a\.cfg' is. Any dot counts as an extension.
                    var split = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    var filename = split.Last();
                    if (filename.Contains('.'))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// returns true if the path is a valid file or directory path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsValidPath(string path)
        {
            /*
                Syntax
                    A-Z:\
                    or
                    \\

                Notes
                    Directory paths must end in a backslash; paths cannot contain: / : * ? " < > |
            */
            return Regex.IsMatch(path, "^(([a-zA-Z]\\:)|(\\\\))(\\\\{1}|((\\\\{1})[^\\\\]([^/:*?<>\"|]*))+)$");
        }

        /// <summary>
        /// converts a system TypeCode to a argument type
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static ArgType ConvertToArgType(TypeCode code)
        {
            // Signed and unsigned types up to 16 bits widen to Int. UInt32, UInt64, Decimal,
            // DateTime, Object and DBNull have no mapping and throw ArgumentException.
            switch (code)
            {
                case TypeCode.Empty:
                    {
                        return ArgType.Empty;
                    }
                case TypeCode.Boolean:
                    {
                        return ArgType.Bool;
                    }
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                    {
                        return ArgType.Int;
                    }
                case TypeCode.Int64:
                    {
                        return ArgType.Int64;
                    }
                case TypeCode.Single:
                case TypeCode.Double:
                    {
                        return ArgType.Double;
                    }
                case TypeCode.Char:
                    {
                        return ArgType.Character;
                    }
                case TypeCode.String:
                    {
                        return ArgType.TextLiteral;
                    }
                default:
                    throw new ArgumentException($"Unknown argument type '{code}'.");
            }
        }
        #endregion

        #region Operators

        /// <summary>
        /// Matches when all of the argument's type bits lie within t, so t may be a combined mask
        /// such as ArgType.Int | ArgType.Double. A null argument never matches, so != is true for
        /// it. x != null compares references because null cannot convert to ArgType, so it does not
        /// call this operator again.
        /// </summary>
        public static bool operator ==(Argument x, ArgType t)
        {
            return x != null && t.HasFlag(x.Type);
        }

        public static bool operator !=(Argument x, ArgType t)
        {
            return !(x == t);
        }

        /// <summary>
        /// Equality between two Arguments stays by reference; only comparison against an ArgType is
        /// overloaded.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
