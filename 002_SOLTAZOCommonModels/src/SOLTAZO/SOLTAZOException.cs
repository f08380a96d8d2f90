/*
 * Defines the exception hierarchy used by the models: SOLTAZOException is the base, ModelException
 * sits under it, and VariantException and TreeException derive from ModelException. Every overload
 * that takes an IStand puts a line naming the stand's SurveyID and Cycle in front of the message.
 * Every overload that takes arguments formats the message through Dispatch.FormatMessage, so a bad
 * format string raises a warning and keeps the raw text instead of throwing.
 */
using System;
using SOLTAZO;
using SOLTAZO.CommonModels;

namespace SOLTAZO
{
    /// <summary>
    /// Base exception for most, not all, SOLTAZO defined exceptions.
    /// </summary>
    public class SOLTAZOException : System.ApplicationException
    {
        #region Constructors

        public SOLTAZOException(string message) : base(message) { }

        internal SOLTAZOException(IStand stand, string message)
            : base(GetStandErrorInfo(stand) + message)
        { }

        public SOLTAZOException(string message, Exception innerException) : base(message, innerException) { }

        internal SOLTAZOException(IStand stand, string message, Exception innerException)
            : base(GetStandErrorInfo(stand) + message, innerException)
        { }

        /// <summary>
        /// The arguments are formatted before the base constructor runs; if formatting fails,
        /// Dispatch sends a warning and the exception keeps the raw template as its message.
        /// </summary>
        public SOLTAZOException(string message, params object[] args) : base(Dispatch.FormatMessage(message, args)) { }

        /// <summary>
        /// The stand prefix is joined to the message before formatting, so it becomes part of the
        /// format string passed to string.Format.
        /// </summary>
        internal SOLTAZOException(IStand stand, string message, params object[] args)
            : base(Dispatch.FormatMessage(GetStandErrorInfo(stand) + message, args))
        { }

        public SOLTAZOException(string message, Exception innerException, params object[] args)
            : base(Dispatch.FormatMessage(message, args), innerException)
        { }

        internal SOLTAZOException(IStand stand, string message, Exception innerException, params object[] args)
            : base(Dispatch.FormatMessage(GetStandErrorInfo(stand) + message, args), innerException)
        { }

        #endregion

        /// <summary>
        /// A null stand gives an empty prefix, so the stand overloads then give the same message as
        /// the plain ones.
        /// </summary>
        private static string GetStandErrorInfo(IStand stand)
        {
            if (stand != null)
            {
                // For survey S1 in cycle 3 this gives "Error: Stand 'S1' Cycle '3'" and a line
                // break; the cycle is written with the stand's own ToString.
                return $"Error: Stand '{stand.SurveyID}' Cycle '{stand.Cycle}'\r\n";
            }
            else return string.Empty;
        }
    }
}

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Exception raised when an error is encountered while performing a model calculation or task.
    /// </summary>
    public class ModelException : SOLTAZOException
    {
        /// <summary>
        /// Every ModelException constructor is internal, so only this assembly can create one
        /// directly; outside code uses the public VariantException or TreeException constructors.
        /// </summary>
        internal ModelException(string message) : base(message) { }
        internal ModelException(IStand stand, string message) : base(stand, message) { }
        internal ModelException(string message, Exception innerException) : base(message, innerException) { }
        internal ModelException(IStand stand, string message, Exception innerException) : base(stand, message, innerException) { }
        internal ModelException(string message, params object[] args) : base(message, args) { }
        internal ModelException(IStand stand, string message, params object[] args) : base(stand, message, args) { }
        internal ModelException (string message, Exception innerException, params object[] args) : base(message, innerException, args) { }
        internal ModelException (IStand stand, string message, Exception innerException, params object[] args) : base(stand, message, innerException, args) { }
    }

    /// <summary>
    /// Exception raised when an error is encountered relating to a variant.
    /// </summary>
    public class VariantException : ModelException
    {
        public VariantException(string message) : base(message) { }
        internal VariantException(IStand stand, string message) : base(stand, message) { }
        public VariantException(string message, Exception innerException) : base(message, innerException) { }
        internal VariantException(IStand stand, string message, Exception innerException) : base(stand, message, innerException) { }
        public VariantException(string message, params object[] args) : base(message, args) { }
        internal VariantException(IStand stand, string message, params object[] args) : base(stand, message, args) { }
        public VariantException(string message, Exception innerException, params object[] args) : base(message, innerException, args) { }
        internal VariantException(IStand stand, string message, Exception innerException, params object[] args) : base(stand, message, innerException, args) { }
    }

    /// <summary>
    /// Exception raised when an error is encountered relating individual trees.
    /// </summary>
    public class TreeException : ModelException
    {
        /// <summary>
        /// Keeps the tree that caused the error so handlers can inspect it; these constructors take
        /// no stand, so no stand prefix is added.
        /// </summary>
        public TreeException(string message, ITree tree) : base(message) { this.Tree = tree; }
        public TreeException(string message, ITree tree, params object[] args) : base(message, args) { this.Tree = tree; }

        public ITree Tree { get; private set; }
    }
}
