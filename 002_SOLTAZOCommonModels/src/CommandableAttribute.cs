using System;
using System.Runtime;
using System.ComponentModel;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Signifies that the property is a parameter that is able to be modified by the command file. 
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class CommandableAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Because this derives from DescriptionAttribute, DataBindInfo reads its text as the
        /// property's Description when a bound property also carries this attribute.
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public CommandableAttribute(string description) : base(description) { }
    }

    /// <summary>
    /// Signifies that a string parameter in a command must be a full valid file path.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class AbsolutePathAttribute : Attribute { }
}
