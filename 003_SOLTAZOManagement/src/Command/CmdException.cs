namespace SOLTAZO.Management.Command
{
    /// <summary>
    /// represents an exception that occurred while parsing a command file
    /// </summary>
    public class CmdException : SOLTAZOException
    {
        #region Constructors

        internal CmdException(int lineNum, string filePath, string line) :
            base($"Malformed command (line #{lineNum} in '{filePath}'):\r\n\t{line}")
        {
        }
        #endregion

        #region Properties

        internal CmdLine Syntax { get; private set; }

        /// <summary>
        /// Gets the path to the file associated with this exception
        /// </summary>
        public string CommandFile => Syntax?.ParentFile ?? null;

        /// <summary>
        /// Gets the line number associated with this exception
        /// </summary>
        public int LineNumber => Syntax?.LineNumber ?? -1;
        #endregion
    }
}
