using System;

namespace SOLTAZO.Management.Command
{
    /// <summary>
    /// represents an exception that occurred while parsing a command file
    /// </summary>
    public class CmdException : SOLTAZOException
    {
        #region Constructors

        /// <summary>
        /// The location is folded into the message text here, and Syntax is left null.
        /// </summary>
        internal CmdException(int lineNum, string filePath, string line) :
            base($"Malformed command (line #{lineNum} in '{filePath}'):\r\n\t{line}")
        {
        }

        internal CmdException(string message, CmdLine syntax) : base(message)
        {
            Syntax = syntax;
        }

        /// <summary>
        /// Callers pass a format with placeholders such as '#{0}' and the values that fill them in
        /// args.
        /// </summary>
        internal CmdException(string format, CmdLine syntax, params object[] args) : base(format, args)
        {
            Syntax = syntax;
        }

        internal CmdException(string format, CmdLine syntax, Exception innerException, params object[] args) :
            base(format, innerException, args)
        {
            Syntax = syntax;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Null when there is no parsed line. CommandFile, LineNumber and Message then fall back to
        /// null, -1 and the base message.
        /// </summary>
        internal CmdLine Syntax { get; private set; }

        /// <summary>
        /// Gets the path to the file associated with this exception
        /// </summary>
        public string CommandFile => Syntax?.ParentFile ?? null;

        /// <summary>
        /// Gets the line number associated with this exception
        /// </summary>
        public int LineNumber => Syntax?.LineNumber ?? -1;

        /// <summary>
        /// Gets the error message followed by the command and its line
        /// </summary>
        public override string Message => Syntax == null ? base.Message :
            $"{base.Message}\r\n(line #{LineNumber}{(CommandFile == null ? "" : $" in '{CommandFile}'")}):\r\n\t{Syntax}";
        #endregion
    }
}
