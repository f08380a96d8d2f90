/*
 * Applies parsed command lines to a live object graph through reflection, and builds help text
 * that describes that graph. Implement looks up the command's key among the current object's
 * members that carry CommandableAttribute. A matched property is set according to its type
 * category, and a nested component property passes each child command down to the component
 * object. A matched method has its overload chosen, its arguments converted to parameter types,
 * and is then invoked. AppendCommandHelp walks the same commandable members into a tree of
 * CommandableProperty and CommandableMethod nodes, which write the help text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using SOLTAZO.CommonModels;
using SOLTAZO.Management.IO;

namespace SOLTAZO.Management.Command
{
    /// <summary>
    /// Executes SOLTAZO command line model. Parses command line and determines 
    /// if model user has given input command that matches some property
    /// or method in SOLTAZO workbook model. If match is found, the 
    /// property is updated or method executed. 
    /// </summary>
    internal sealed class CmdReflector
    {
        /// <summary>
        /// Object that top-level commands are resolved against; nested commands are resolved
        /// against component objects reached from it.
        /// </summary>
        private readonly object RootInstance;
        /// <summary>
        /// Help tree built by AppendCommandHelp. It is rebuilt on every help request, so it
        /// reflects the component values present at that moment.
        /// </summary>
        private List<ICommandableMember> Members;

        public CmdReflector(object reference)
        {
            RootInstance = reference;
        }

        /// <summary>
        /// Entry point for one top-level command line; resolution always starts at RootInstance.
        /// </summary>
        public void Implement(CmdLine cmd)
        {
            Implement(cmd, RootInstance);
        }

        /// <summary>
        /// Resolves one command against one object. It recurses through SetProperty when a
        /// component property forwards child commands to its own object.
        /// </summary>
        private static void Implement(CmdLine cmd, object instance)
        {
            // GetMemberMatch returns only a PropertyInfo or a MethodInfo, or it throws, so the
            // else branch can cast to MethodInfo.
            var memberMatch = GetMemberMatch(cmd, instance);
            if (memberMatch is PropertyInfo)
                SetProperty(cmd, (PropertyInfo) memberMatch, instance);
            else
                CallMethod(cmd, (MethodInfo) memberMatch, instance);
        }

        /// <summary>
        /// Writes all commandable properties first and then all commandable methods, with children
        /// indented one space deeper than offset.
        /// </summary>
        public void AppendCommandHelp(StringBuilder help, string offset = " ")
        {
            // The tree is rebuilt from current object state, so component properties that are null
            // right now do not appear in the help.
            Members = GetCommandTree(RootInstance);

            var childOffset = offset + " ";
            help.AppendLine($"{offset}COMMANDABLE PROPERTIES:\r\n");
            foreach (var childCmd in Members.Where(m => m is CommandableProperty).ToArray())
            {
                childCmd.AppendHelp(help, childOffset);
            }
            help.AppendLine($"{offset}COMMANDABLE METHODS:\r\n");
            foreach (var childCmd in Members.Where(m => m is CommandableMethod).ToArray())
            {
                childCmd.AppendHelp(help, childOffset);
            }
        }

        #region Property Setter Methods


        /// <summary>
        /// Picks the single member a command targets. The name lookup ignores case and includes
        /// non-public members, and the member must carry CommandableAttribute. A property wins
        /// outright; a method must pass IsMethodMatch. Overloads are tried in reflection order, and
        /// the first that accepts the arguments is returned. Every failure throws a CmdException
        /// that lists what the user could have typed.
        /// </summary>
        private static MemberInfo GetMemberMatch(CmdLine cmd, object instance)
        {
            // Test for property or non overloaded method member types using GetMember
            var matches = instance.GetType().GetMember(cmd.Key, BindingFlags.IgnoreCase | BindingFlags.Instance | 
                                                                BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => IsCommandable(m, cmd, false)).ToArray();

            // No commandable member has this name. This branch always ends in an exception; the
            // wider member scan exists only to build the list of valid commands for the message.
            if (matches.Length == 0)
            {
                // Both Method and Property can have Overloaded members and be returned as
                // MemberInfo[] arrays
                matches = instance.GetType().GetMembers(BindingFlags.IgnoreCase | BindingFlags.Instance |
                                                        BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => IsCommandable(m, cmd, false)).ToArray();
            
                // The object has no commandable members at all, so there is nothing to suggest.
                if (matches.Length == 0)
                {
                    //Help on command not recognized - assemble tips with list of possible commands.
                    if (cmd.ParentCmd == null)
                        throw new CmdException($"SOLTAZO command '{cmd.Key}' is not recognized in this command context.", cmd);

                    throw new CmdException($"'{cmd.ParentCmd.Key}' does not contain any properties or methods that can be controled by the SOLTAZO command line.",
                                            cmd.ParentCmd);
                }

                // One line per commandable member, built by GetMemberDescription, for example a
                // padded name followed by "[METHOD - Arguments(Int32 String)]".
                var sb = new StringBuilder();
                foreach (var memberInfo in matches)
                    sb.AppendLine(GetMemberDescription(memberInfo));
                
                // At top level there is no parent key to name, so the message wording differs from
                // the nested case.
                if (cmd.ParentCmd == null)
                    throw new CmdException($"SOLTAZO command '{cmd.Key}' is not recognized in this command context.\r\nCommandable members in this context include:\r\n{sb}", cmd);

                throw new CmdException($"Could not find command '{cmd.Key}' in '{cmd.ParentCmd.Key}'" +
                                       "\r\nCommandable members in '" + cmd.ParentCmd.Key + "' include:\r\n" +
                                       $"{sb}", cmd);
            }

            // if match is property, its only going to have 1 match
            if (matches.Length == 1)
            {
                // One matching member was found; either a property or non overloaded method
                if (matches[0] is PropertyInfo)
                    return matches[0];

                // A lone method still has to accept the given argument count and types. Otherwise
                // its signature is shown as help.
                if (matches[0] is MethodInfo)
                {
                    if (IsMethodMatch((MethodInfo)matches[0], cmd))
                        return matches[0];

                    var methodHelp = new StringBuilder("Help on method:\r\n");
                    foreach (var match in matches)
                    {
                        new CommandableMethod((MethodInfo) match).AppendHelp(methodHelp, " ");
                    }

                    throw new CmdException("Incorrect number or type of arguments passed to command method " +
                                           $"'{cmd.Key}'.\r\n{methodHelp}", cmd);
                }

                throw new CmdException($"Unsupported commandable member type '{matches[0].GetType().Name}'" +
                                       " identified in SOLTAZO application. ", cmd);
            }

            // Several matches can only be method overloads, and child commands are rejected before
            // the overloads are tested.
            cmd.ThrowIfHasChildCmds();

            // Find correct matching overloaded method to invoke
            foreach (var mInfo in matches.Cast<MethodInfo>())
            {
                // IsMethodMatch can throw rather than return false when it finds an unsupported
                // parameter type, and that ends the search at that overload.
                if (IsMethodMatch(mInfo, cmd))
                    return mInfo;
            }

            // Method overload not found
            var sbMethods = new StringBuilder("Help on methods:\r\n");
            // No overload fitted, so the signatures of all of them are listed with a tab indent.
            foreach (var match in matches)
            {
                new CommandableMethod((MethodInfo)match).AppendHelp(sbMethods, "\t");
            }

            throw new CmdException("Incorrect number or type of arguments passed to command method " +
                                   $"'{cmd.Key}'.\r\n{sbMethods}", cmd);
        }

        /// <summary>
        /// A member counts as commandable only when it is a property or a method and has
        /// CommandableAttribute, including an inherited one. Fields, events and nested types are
        /// never commandable.
        /// </summary>
        private static bool IsCommandable(MemberInfo info, CmdLine cmd, bool throwIfNot)
        {
            if (info is PropertyInfo || info is MethodInfo)
            {
                foreach (var attribute in info.GetCustomAttributes(true))
                {
                    if (attribute is CommandableAttribute)
                        return true;
                }
            }

            // Every call shown here passes false, so a non-commandable member is simply filtered
            // out.
            if (throwIfNot)
                throw new CmdException($"Member '{cmd.Key}' in '{cmd.ParentCmd.Key}' is not commandable.", cmd);

            return false;
        }

        /// <summary>
        /// Builds one help line: a tab, the name padded to 30 characters, then a bracketed tag for
        /// the property category or the method's argument types.
        /// </summary>
        private static string GetMemberDescription(MemberInfo m)
        {
            // PadRight only pads, so a name longer than 30 characters is kept whole and pushes the
            // tag to the right.
            var s = "\t" + m.Name.PadRight(30);
            if (m is PropertyInfo info)
            {
                // Same categorization as SetProperty, so the tag describes how a value would
                // actually be applied.
                switch (GetPropertyType(info.PropertyType))
                {
                    case ReflectablePropertyTypes.HeirarchicalComponent:
                        return s += " [PROPERTY - Commandable Component]";
                    case ReflectablePropertyTypes.Value:
                    case ReflectablePropertyTypes.ValueArray:
                        return s + " [PROPERTY - " + info.PropertyType.Name + "]";
                    case ReflectablePropertyTypes.SpeciesParameters:
                        return s + " [PROPERTY - Species Coefficients]";
                    case ReflectablePropertyTypes.Enum:
                        s += " [OPTIONS - ";
                        // Lists every enum name, separated by spaces. Unlike SetEnum, the list is
                        // not capped.
                        foreach (var o in Enum.GetNames(info.PropertyType))
                        {
                            s += " " + o;
                        }

                        return s + "]";
                    default:
                        return s + "[PROPERTY ERROR: Type " + info.PropertyType.Name + " is not commandable via SOLTAZO";
                }
            }

            // Argument types are printed as ReflectableParameterTypes names, so an unsupported
            // parameter shows as NotSupported.
            if (m is MethodInfo)
            {
                var parameters = ((MethodInfo)m).GetParameters();
                if (parameters.Length == 0)
                    return s + " [METHOD - No Arguments]";

                s += " [METHOD - Arguments(";
                for (var i = 0; i < parameters.Length; i++)
                {
                    if (i > 0)
                        s += " ";

                    s += GetParameterType(parameters[i].ParameterType);
                }

                return s + ")]";
            }

            return s;
        }

        /// <summary>
        /// Sends the command to a setter chosen by the property's category. A component property
        /// does not change the property itself; it runs the child commands against the object the
        /// property holds.
        /// </summary>
        private static void SetProperty(CmdLine cmd, PropertyInfo property, object instance)
        {
            var type = GetPropertyType(property.PropertyType);

            switch (type)
            {
                // A component command is a container: it takes no arguments of its own, and its
                // child commands address the component's members.
                case ReflectablePropertyTypes.HeirarchicalComponent:
                    cmd.ThrowIfArgsCountNot(0);

                    // An empty container is harmless, so it gives a low-level warning instead of
                    // an error.
                    if (!cmd.HasChildCmds)
                    {
                        Dispatch.Warning("Command Line", WarningLevel.Low, 1, "Command " +
                            "{0} has no sub commands. This statement was ignored.", cmd);
                        return;
                    }

                    // The existing component instance is reused; it is never replaced.
                    var component = property.GetValue(instance, null);

                    if (component == null)
                        throw new SOLTAZOException($"Commandable property '{property.Name}' is null. This error " +
                                               $"should not occur, contact developer responsible for class '{instance.GetType()}'.");
                      
                    // Each child is resolved against the component, so a nested command tree walks
                    // down the object graph one level per nesting level.
                    foreach (var subCmd in cmd.ChildCmds)
                    {
                        Implement(subCmd, component);
                    }
                 
                    break;

                // Value covers string and the scalar primitives listed in GetPropertyType.
                case ReflectablePropertyTypes.Value:
                    SetValue(cmd, property, instance);
                    break;

                case ReflectablePropertyTypes.Enum:
                    SetEnum(cmd, property, instance);
                    break;

                case ReflectablePropertyTypes.ValueArray:
                    SetValueArray(cmd, property, instance);
                    break;

                case ReflectablePropertyTypes.SpeciesParameters:
                    SetSpeciesParameters(cmd, property, instance);
                    break;

                // Arrays of other element types, and value types outside the supported list such
                // as decimal or nullable types, end up here.
                case ReflectablePropertyTypes.NotSupported:
                    throw new CmdException($"Property '{property.Name}' is not updatable, because its underlying " +
                                           $"type '{property.PropertyType}' is not an updateable type supported by SOLTAZO." , cmd);
                default:

                    throw new SOLTAZOException($"Unknown 'UpdatableParamType' '{type}'. This error should not occur.");
            }
        }

        /// <summary>
        /// Sets a scalar or string property from the first argument, converted to the property
        /// type's TypeCode.
        /// </summary>
        private static void SetValue(CmdLine cmd, PropertyInfo pInfo, object instance)
        {
            cmd.ThrowIfHasChildCmds();
            // Type.GetTypeCode gives TypeCode.String for string and the matching primitive code
            // for bool, int, double and the rest.
            var value = cmd.CastArgument(0, Type.GetTypeCode(pInfo.PropertyType));
            // Path expansion applies only to string values on properties marked with
            // AbsolutePathAttribute.
            if (value != null && value is string)
            {
                // Check if property has path attribute to see if we need to expand relative path
                foreach (var attribute in pInfo.GetCustomAttributes(true))
                {
                    if (attribute is AbsolutePathAttribute)
                    {
                        // A relative path resolves against the directory of the script file the
                        // command came from when that file exists. Otherwise it resolves against
                        // the process's current directory.
                        if (File.Exists(cmd.ParentFile))
                            value = Inputs.ExpandRelativePath((string)value, Path.GetDirectoryName(cmd.ParentFile));
                        else
                            value = Inputs.ExpandRelativePath((string)value, Environment.CurrentDirectory);

                        break;
                    }
                }
            }

            // The value is logged after it is assigned, so the log shows the expanded path rather
            // than what the user typed.
            pInfo.SetValue(instance, value, null);
            Dispatch.Message(cmd.GetCommandAddress() + " = " + value);
        }

        /// <summary>
        /// Parses the first argument as an option name of the property's enum type, ignoring case.
        /// An unknown name produces a list of valid options.
        /// </summary>
        private static void SetEnum(CmdLine cmd, PropertyInfo pInfo, object instance)
        {
            string str = cmd.ValidateArgument(0, ArgType.TextLiteral | ArgType.Variable, false).Value;

            object value;
            try
            {
               // With ignoreCase set to true, "high" and "HIGH" both parse to a member named High.
               // Enum.Parse also accepts numeric strings and comma-separated flag names.
               value = Enum.Parse(pInfo.PropertyType, str, true);
               Dispatch.Message(cmd.GetCommandAddress() + " = " + value);
            }
            catch (Exception exc)
            {
                // At most 20 names are listed. For an enum with 25 members, names 0 through 19 are
                // printed, followed by the documentation hint.
                var counter = 0;

                var sb = new StringBuilder(pInfo.PropertyType.Name + " valid options:\r\n");
                // List up to 20 valid options.
                foreach (var option in Enum.GetNames(pInfo.PropertyType))
                {
                    if (counter == 20)
                    {
                        sb.AppendLine("\t...see documentation for all options.");
                        break;
                    }

                    sb.AppendLine("\t" + option);
                    counter++;
                }

                throw new CmdException("'{0}' is not a valid option for property '{1}'.\r\n{2}", 
                    cmd, exc, str, pInfo.Name, sb.ToString());
            }
            
            // Setter failures are wrapped so that the user sees the property name and the text
            // they gave.
            try
            {
                pInfo.SetValue(instance, value, null);
            }
            catch (Exception exc)
            {
                throw new CmdException("Failed to set property '{0}' to '{1}'.", cmd, exc, pInfo.Name, str);
            }
        }

        /// <summary>
        /// Overwrites the existing array's elements in place rather than assigning a new array, so
        /// the property keeps its current length.
        /// </summary>
        private static void SetValueArray(CmdLine cmd, PropertyInfo pInfo, object instance)
        {
            cmd.ThrowIfHasChildCmds();
            
            // The current array supplies both the storage and the upper bound on how many values
            // are accepted.
            var array = (Array)pInfo.GetValue(instance, null);
            var type = GetPropertyValueTypeCode(pInfo);
            // The element TypeCode comes from the array's type name; for example, "Double[]" maps
            // to TypeCode.Double.
            var castObjects = cmd.CastArguments(type,  0, array.Length);
            
            
            // Copy cast values into existing array
            Array.Copy(castObjects, array, castObjects.Length);
            // The log shows the array type and the raw arguments, for example "= new Double[] [1 2
            // 3]".
            Dispatch.Message(cmd.GetCommandAddress() + " = new " + array.GetType().Name +
                                 " [" + cmd.Arguments.ToLog() + "]");
        }

        /// <summary>
        /// Each child command's key is a species code, and its arguments become that species'
        /// coefficient values.
        /// </summary>
        private static void SetSpeciesParameters(CmdLine cmd, PropertyInfo pInfo, object instance)
        {
            cmd.ThrowIfNoChildCmds();

            // The coefficient collection is updated in place; each lookup by species code returns
            // an array that is written into directly.
            var coefficients = (TreeSpeciesCoefficients)pInfo.GetValue(instance, null);
            // Update the species parameters
            foreach (var child in cmd.ChildCmds)
            {
                try
                {
                    // An unknown species code raises KeyNotFoundException, which is turned into a
                    // command error below.
                    var array = coefficients[child.Key];  // get coefficients by species code
                    // Values are cast as doubles and copied from index 0. If a species has 5
                    // coefficients and 3 values are given, only the first 3 change.
                    var casted = child.CastArguments<double>(0, array.Length);
                    Array.Copy(casted, array, casted.Length);
                    Dispatch.Message(cmd.GetCommandAddress() + " = new SpeciesCoefficients");
                }
                catch (KeyNotFoundException exception)
                {
                    throw new CmdException(
                        "Failed to update species coefficients for '{0}'. This species coefficient " +
                        "collection does not contain tree species '{1}'.", child, exception, child.GetCommandAddress(), child.Key);
                }
            }
        }

        /// <summary>
        /// A property counts as static if any of its accessors, getter or setter, including
        /// non-public ones, is static.
        /// </summary>
        private static bool IsStaticProperty(PropertyInfo info)
        {
            foreach(var method in info.GetAccessors())
            {
                if (method.IsStatic)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Classifies a property type into the category that SetProperty and the help code switch
        /// on. The order of the checks matters: enums first, then reference types, then primitives
        /// by name.
        /// </summary>
        private static ReflectablePropertyTypes GetPropertyType(Type type)
        {
            // Enums are value types, so they must be caught before the primitive name switch
            // below.
            if (type.IsEnum) 
                return ReflectablePropertyTypes.Enum;
            
            // Arrays are classes, so they are handled inside this branch.
            if (type.IsClass || type.IsInterface)
            {
                if (type == typeof(TreeSpeciesCoefficients)) 
                    return ReflectablePropertyTypes.SpeciesParameters;
                
                if (type == typeof(string)) 
                    return ReflectablePropertyTypes.Value;
                
                // Array support is decided by type name. "Int32[]" is accepted, while jagged or
                // multi-dimensional names such as "Int32[][]" or "Int32[,]" are not.
                if (type.IsArray)
                {
                    switch (type.Name)
                    {
                        case nameof(Char) + "[]":
                        case nameof(String) + "[]":
                        case nameof(Byte) + "[]":
                        case nameof(Boolean) + "[]":
                        case nameof(Int16) + "[]":
                        case nameof(Int32) + "[]":
                        case nameof(Int64) + "[]":
                        case nameof(Single) + "[]":
                        case nameof(Double) + "[]":
                            return ReflectablePropertyTypes.ValueArray;
                    }

                    return ReflectablePropertyTypes.NotSupported;
                }

                // Any other class or interface is treated as a nested command target whose own
                // commandable members can be addressed.
                return ReflectablePropertyTypes.HeirarchicalComponent;
            }

            // Only these simple type names count as scalar values. Decimal, UInt32 and Nullable`1
            // fall through to NotSupported.
            switch (type.Name)
            {
                case nameof(Char):
                case nameof(Byte):
                case nameof(Boolean):
                case nameof(Int16):
                case nameof(Int32):
                case nameof(Int64):
                case nameof(Single):
                case nameof(Double):
                    return ReflectablePropertyTypes.Value;
            }

            return ReflectablePropertyTypes.NotSupported;
        }

        /// <summary>
        /// Maps a scalar or one-dimensional array property type name to the TypeCode used to cast
        /// arguments. Decimal is listed here, but GetPropertyType never classifies decimal as
        /// settable.
        /// </summary>
        private static TypeCode GetPropertyValueTypeCode(PropertyInfo info)
        {
            switch (info.PropertyType.Name)
            {
                case nameof(Char):
                case nameof(Char) + "[]":
                    return TypeCode.Char;

                case nameof(String):
                case nameof(String) + "[]":
                    return TypeCode.String;

                case nameof(Byte):
                case nameof(Byte) + "[]":
                    return TypeCode.Byte;

                case nameof(Boolean):
                case nameof(Boolean) + "[]":
                    return TypeCode.Boolean;

                case nameof(Int16):
                case nameof(Int16) + "[]":
                    return TypeCode.Int16;

                case nameof(Int32):
                case nameof(Int32) + "[]":
                    return TypeCode.Int32;

                case nameof(Int64):
                case nameof(Int64) + "[]":
                    return TypeCode.Int64;

                case nameof(Single):
                case nameof(Single) + "[]":
                    return TypeCode.Single;

                case nameof(Double):
                case nameof(Double) + "[]":
                    return TypeCode.Double;

                case nameof(Decimal):
                case nameof(Decimal) + "[]":
                    return TypeCode.Decimal;

                default:
                    throw new SOLTAZOException("Failed to update property '{0}'. The property type " +
                                           "'{1}' is not currently updateable by this SOLTAZO command model. ", info.Name, info.PropertyType);
            }
        }

        #endregion

        #region Method Caller methods

        /// <summary>
        /// Decides whether a method can take this command's arguments. It returns false on a plain
        /// count mismatch and throws when the shape fits but a parameter type, optional or out
        /// parameter, or non-void return rules the method out.
        /// </summary>
        private static bool IsMethodMatch(MethodInfo mInfo, CmdLine cmd)
        {
            var parameters = mInfo.GetParameters();
            // A single array parameter accepts any number of arguments, and all of them are packed
            // into that array by CallMethod.
            if (parameters.Length == 1 && parameters[0].ParameterType.IsArray)
            {
                var arrayType = parameters[0].ParameterType.GetElementType();
                if (GetParameterType(arrayType) == ReflectableParameterTypes.NotSupported)
                    throw new CmdException($"Method '{cmd.Key}' parameter (#{parameters[0].Position + 1}) " +
                                           $"array type ({parameters[0].ParameterType.Name}) is not supported by SOLTAZO. Only " +
                                           "text, number, and boolean types as values or an array can be passed to SOLTAZO 'commandable' methods.", cmd);
                if (mInfo.ReturnType != typeof(void))
                    throw new CmdException($"SOLTAZO does not support command line calls to methods that return a value. Method '{cmd.Key}' returns a value.", cmd);

                return true;
            }
            // A parameterless method matches only when no arguments are given.
            if (parameters.Length == 0 && !cmd.HasArguments)
                return true;

            // Otherwise the argument count must equal the parameter count exactly. Optional
            // parameters are rejected below, so the count check is never relaxed.
            if (parameters.Length != 0 && cmd.HasArguments && parameters.Length == cmd.Arguments.Count)
            {
                if (mInfo.ReturnType != typeof(void))
                    throw new CmdException($"SOLTAZO does not support command line calls to methods that return a value. Command '{cmd.Key}' returns a value.", cmd);

                // Each parameter must be a string, enum or supported primitive; a parameter of any
                // other class type makes the whole call fail.
                foreach (var parameterInfo in parameters)
                {
                    if (GetParameterType(parameterInfo.ParameterType) == ReflectableParameterTypes.NotSupported)
                        throw new CmdException($"Method '{cmd.Key}' parameter (#{parameterInfo.Position + 1}) " +
                                               $"type ({parameterInfo.ParameterType.Name}) is not supported by SOLTAZO. Only " +
                                               "text, number, and boolean types can be passed to SOLTAZO 'commandable' methods.", cmd);
                    if (parameterInfo.IsOptional)
                        throw new CmdException($"Method '{cmd.Key}' parameter (#{parameterInfo.Position + 1}) is optional. " +
                                               "Optional method parameters are not supported by the SOLTAZO command line interface. ", cmd);
                    if (parameterInfo.IsOut)
                        throw new CmdException($"Method '{cmd.Key}' parameter (#{parameterInfo.Position + 1}) is an 'out' parameter. " +
                                               "Out method parameters are not supported by the SOLTAZO command line interface. ", cmd);
                }

                return true;
            }

            // Count mismatch: the caller may try the next overload.
            return false;
        }

        /// <summary>
        /// Converts the command's arguments to the chosen method's parameter types and invokes it
        /// on the current object. Conversion relies on IsMethodMatch having already checked the
        /// parameter count and types.
        /// </summary>
        private static void CallMethod(CmdLine cmd, MethodInfo method, object instance)
        {
            // With no arguments the array stays null, which Invoke accepts for a parameterless
            // method.
            object[] parameters = null;
            if (cmd.HasArguments)
            {
                // Static conversion and copying when neccesary of user args to match parameters
                var pInfo = method.GetParameters();
                // Single-array methods get every argument cast to the element type and passed as
                // one array.
                if (pInfo.Length == 1 && pInfo[0].ParameterType.IsArray)
                {
                    var arrayType = pInfo[0].ParameterType.GetElementType();
                    var array = cmd.CastArguments(Type.GetTypeCode(arrayType));
                    parameters = new object[] { array};
                }
                else
                {
                    // After IsMethodMatch the argument count equals the parameter count, so index
                    // i addresses both.
                    parameters = new object[cmd.Arguments.Count];

                    for (var i = 0; i < pInfo.Length; i++)
                    {
                        var pType = GetParameterType(pInfo[i].ParameterType);

                        switch (pType)
                        {
                            // A string parameter accepts an argument of any kind and takes its
                            // text form, so the number 5 arrives as "5".
                            case ReflectableParameterTypes.String:

                                parameters[i] = cmd.ValidateArgument(i, ArgType.Bool | ArgType.Int | ArgType.Double | ArgType.Character | ArgType.TextLiteral | ArgType.Variable).Text;
                                if (parameters[i] is string)
                                {
                                    // Check if property has path attribute to see if we need to expand relative path
                                    foreach (var attribute in pInfo[i].GetCustomAttributes(typeof(AbsolutePathAttribute), true))
                                    {
                                        // Same relative path rule as SetValue: the script file's
                                        // directory when the file exists, otherwise the current
                                        // directory.
                                        if (File.Exists(cmd.ParentFile))
                                            parameters[i] = Inputs.ExpandRelativePath((string)parameters[i], Path.GetDirectoryName(cmd.ParentFile));
                                        else
                                            parameters[i] = Inputs.ExpandRelativePath((string)parameters[i], Environment.CurrentDirectory);

                                        break;
                                    }
                                }

                                break;

                            case ReflectableParameterTypes.Charater:
                                parameters[i] = cmd.ValidateArgument(i, ArgType.Character).Value;
                                break;

                            case ReflectableParameterTypes.Boolean:
                                parameters[i] = cmd.ValidateArgument(i, ArgType.Bool).Value;
                                break;

                            // An integer argument is also accepted for float parameters; for
                            // example, 3 becomes 3.0 through Convert.ChangeType.
                            case ReflectableParameterTypes.Single:
                            case ReflectableParameterTypes.Double:
                                parameters[i] = Convert.ChangeType(cmd.ValidateArgument(i, ArgType.Int | ArgType.Double).Value, pInfo[i].ParameterType);
                                break;

                            // Enum arguments are parsed ignoring case. A bad name lists every
                            // option joined with " | ".
                            case ReflectableParameterTypes.Enum:

                                string text = cmd.ValidateArgument(i, ArgType.TextLiteral | ArgType.Variable).Value;
                                if (!Enum.TryParse(pInfo[i].ParameterType, text, true, out parameters[i]))
                                    throw new CmdException("'{0}' is not a valid option for argument '{1}'. Valid options: {2}", cmd, text, pInfo[i].Name, string.Join(" | ", Enum.GetNames(pInfo[i].ParameterType)));
                                break;

                            // Byte, Int16, Int32 and Int64 all reach this branch.
                            // Convert.ChangeType throws OverflowException when the value does not
                            // fit, for example an integer 300 converted to Byte.
                            default: // Assume some type of number (probably int . . .
                                parameters[i] = Convert.ChangeType(cmd.ValidateArgument(i, ArgType.Int).Value, pInfo[i].ParameterType);
                                break;
                        }
                    }
                }

                // The call is logged after conversion succeeds and before the method runs, so a
                // call that then fails still appears in the log.
                Dispatch.Message(cmd.GetCommandAddress() + "(" + cmd.Arguments.ToLog().Trim() + ")");
            }

            // Exceptions thrown inside the invoked method come back wrapped in
            // TargetInvocationException, as Invoke always does.
            method.Invoke(instance, parameters);
        }

        /// <summary>
        /// Categories for method parameters. When a value is concatenated into help text, its name
        /// is printed, so these names are what users see.
        /// </summary>
        public enum ReflectableParameterTypes
        {
            NotSupported = 0,
            String = 1,
            Charater = 2,
            Byte = 3,
            Boolean = 4,
            Int16 = 5,
            Int32 = 6,
            Int64 = 7,
            Single = 8,
            Double = 9,
            Enum = 10
        }

        #endregion

        /// <summary>
        /// Categories for properties, returned by GetPropertyType and switched on by the setters
        /// and the help writers.
        /// </summary>
        public enum ReflectablePropertyTypes
        {
            NotSupported = 0,
            HeirarchicalComponent = 1,
            Value = 2,
            Enum = 3,
            ValueArray = 4,
            SpeciesParameters = 5
        }

        /// <summary>
        /// Classifies a parameter type: enums, string, and eight primitives by simple name;
        /// everything else is NotSupported.
        /// </summary>
        private static ReflectableParameterTypes GetParameterType(Type type)
        {
            if (type.IsEnum)
                return ReflectableParameterTypes.Enum;

            // Only string is allowed among reference types, so arrays passed here are
            // NotSupported. IsMethodMatch classifies array parameters by element type instead.
            if (type.IsClass || type.IsInterface)
            {
                if (type == typeof(string))
                    return ReflectableParameterTypes.String;

                return ReflectableParameterTypes.NotSupported;
            }

            // Decimal and unsigned types fall to the default branch.
            ReflectableParameterTypes output;
            switch (type.Name)
            {
                case nameof(Char):
                    output = ReflectableParameterTypes.Charater;
                    break;

                case nameof(Byte):
                    output = ReflectableParameterTypes.Byte;
                    break;

                case nameof(Boolean):
                    output = ReflectableParameterTypes.Boolean;
                    break;

                case nameof(Int16):
                    output = ReflectableParameterTypes.Int16;
                    break;

                case nameof(Int32):
                    output = ReflectableParameterTypes.Int32;
                    break;

                case nameof(Int64):
                    output = ReflectableParameterTypes.Int64;
                    break;

                case nameof(Single):
                    output = ReflectableParameterTypes.Single;
                    break;

                case nameof(Double):
                    output = ReflectableParameterTypes.Double;
                    break;

                default:
                    output = ReflectableParameterTypes.NotSupported;
                    break;
            }

            return output;
        }

        /// <summary>
        /// Recursively builds the help tree of commandable members, sorted by name. Component
        /// properties get child nodes from the object they currently hold.
        /// </summary>
        private static List<ICommandableMember> GetCommandTree(object instance)
        {
            // Name filtering is not involved here, so IgnoreCase has no effect. Non-public members
            // are included, matching what GetMemberMatch can resolve.
            var members = instance.GetType().GetMembers(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            var children = new List<ICommandableMember>();

            // Only members with CommandableAttribute declared directly are listed, since inherit
            // is false here. OrderBy gives stable alphabetical help output.
            foreach (var m in members.Where(m => m.GetCustomAttributes(typeof(CommandableAttribute), false).Length != 0)
                .OrderBy(m => m.Name))
            {
                if (m is PropertyInfo)
                {
                    var o = new CommandableProperty((PropertyInfo)m);
                    // Component nodes read the live property value to reach the next level of the
                    // tree.
                    if (o.InternalType == ReflectablePropertyTypes.HeirarchicalComponent)
                    {
                        var component = o.Info.GetValue(instance, null);
                        // A null component is skipped entirely, so it and its subtree are missing
                        // from the help.
                        if (component == null)
                            continue;
                        o.Members = GetCommandTree(component);
                    }

                    children.Add(o);
                }
                else if (m is MethodInfo)
                    children.Add(new CommandableMethod(((MethodInfo)m)));
            }

            return children;
        }



        /// <summary>
        /// Common shape for help tree nodes, so properties and methods can be listed and printed
        /// together.
        /// </summary>
        internal interface ICommandableMember
        {
            string Description { get; }
            MemberInfo Info { get; }
            void AppendHelp(StringBuilder help, string indent);
        }

        /// <summary>
        /// Base class for tree nodes. It holds the typed reflection object and the member's
        /// description text.
        /// </summary>
        internal abstract class CommandableMember<T> : ICommandableMember where T : MemberInfo
        {
            public abstract void AppendHelp(StringBuilder help, string indent);


            /// <summary>
            /// Initialize needs Info, so Info must be assigned first.
            /// </summary>
            public CommandableMember(T memberInfo)
            {
                Info = memberInfo;
                Initialize();
            }

            /// <summary>
            /// Uses the first DescriptionAttribute found, including inherited ones; without one,
            /// the node shows a placeholder asking for a description.
            /// </summary>
            protected void Initialize()
            {

                var atts = Info.GetCustomAttributes(typeof(DescriptionAttribute), true);
                if (atts.Length == 0)
                {
                    Description = "Missing description - notify developer";
                    return;
                }

                Description = ((DescriptionAttribute)atts[0]).Description;
            }

            public string Description { get; private set; }

            public T Info { get; }

            /// <summary>
            /// Explicit interface implementation: callers holding ICommandableMember get a plain
            /// MemberInfo, while derived classes get the typed T.
            /// </summary>
            MemberInfo ICommandableMember.Info => Info;

            /// <summary>
            /// Formats a description as one or more "#" comment lines for help output. The returned
            /// text has no trailing newline; callers use AppendLine.
            /// </summary>
            protected static string GetDescriptionAsComment(string description, string indent)
            {
                // Text of 75 characters or fewer stays on one line unchanged, including any
                // internal line breaks.
                if (description.Length <= 75)
                    return indent + "#" + description;

                // Collapsing whitespace first keeps the word count honest, so a run of spaces does
                // not count as several empty words.
                description = Regex.Replace(description, @"\s+", " ");
                var txt = description.Split(' ');

                var sb = new StringBuilder();

                for (var i = 0; i < txt.Length; i++)
                {
                    // A new "#" line starts every 10 words, except when the boundary word is the
                    // last one. With 21 words, word 20 stays on the second line, which then holds
                    // 11 words.
                    if (i % 10.0 == 0 && i < txt.Length - 1)
                    {
                        if (i > 0)
                            sb.AppendLine();
                        sb.Append(indent + "#");
                    }

                    sb.Append(txt[i]);
                    sb.Append(' ');
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Help node for a property. Component properties also carry the child nodes of the object
        /// they hold.
        /// </summary>
        internal sealed class CommandableProperty : CommandableMember<PropertyInfo>
        {
            public CommandableProperty(PropertyInfo propertyInfo) : base(propertyInfo)
            {
                // The category is computed once, when the node is built, for the tree builder's
                // component check.
                InternalType = GetPropertyType(propertyInfo.PropertyType);
            }

            public ReflectablePropertyTypes InternalType { get; }

            /// <summary>
            /// Set only for component nodes, by GetCommandTree.
            /// </summary>
            public List<ICommandableMember> Members
            {
                get; internal set;
            }

            /// <summary>
            /// Prints the description, then the property name with a hint about what value to write
            /// after it. Component nodes instead list their children one tab deeper and return
            /// early.
            /// </summary>
            public override void AppendHelp(StringBuilder help, string indent)
            {
                help.AppendLine(GetDescriptionAsComment(Description, indent)); 

                help.Append(indent + Info.Name);

                switch(GetPropertyType(Info.PropertyType))
                {
                    case ReflectablePropertyTypes.Value :

                        // Bool and string get friendlier hints than the raw type name; other
                        // scalars show their type name, such as Int32.
                        if (Info.PropertyType == typeof(bool))
                            help.AppendLine(" True | False");
                        else if (Info.PropertyType == typeof(string))
                            help.AppendLine(" String\t#Surround with double quotes if contains spaces.");
                        else
                            help.AppendLine(" " + Info.PropertyType.Name);
                        break;

                    // Options are printed in declaration order, for example " Low | Medium |
                    // High".
                    case ReflectablePropertyTypes.Enum :
                        // intialize all the names to expand
                        var counter=0;
                        foreach (var name in Enum.GetNames(Info.PropertyType))
                        {
                            if (counter++ == 0) help.Append(" " + name);
                            else help.Append(" | " + name);
                        }

                        help.AppendLine();
                        break;

                    case ReflectablePropertyTypes.ValueArray :
                        help.AppendLine(" " + Info.PropertyType.Name + "\t#Values separated by spaces.");
                        break;
                   
                    case ReflectablePropertyTypes.SpeciesParameters :
                        help.AppendLine(" SpeciesCoefficients\t#See SOLTAZO documentation for details.");
                        break;
                    
                    case ReflectablePropertyTypes.NotSupported :
                        help.AppendLine(" #WARNING: Property Type Not Supported.");
                        break;

                    // Properties come before methods, mirroring AppendCommandHelp. No closing
                    // blank line is written for a component.
                    case ReflectablePropertyTypes.HeirarchicalComponent :
                        help.AppendLine();
                        help.AppendLine();

                        var childOffset = indent + "\t";

                        // Members is never null here, because GetCommandTree sets it on every
                        // component node it adds.
                        var properties = Members.Where(m => m is CommandableProperty).ToArray();
                        if (properties.Length != 0)
                        {
                            foreach (var childProp in properties)
                            {
                                childProp.AppendHelp(help, childOffset);
                            }
                        }
                        var methods = Members.Where(m => m is CommandableMethod).ToArray();
                        if (methods.Length != 0)
                        {
                            foreach (var childMeth in methods)
                            {
                                childMeth.AppendHelp(help, childOffset);
                            }
                        }
                        return;
                }

                help.AppendLine();
            }
        }

        /// <summary>
        /// Help node for a method. It shows each parameter with its index and type, then a usage
        /// line.
        /// </summary>
        internal sealed class CommandableMethod : CommandableMember<MethodInfo>
        {
            public CommandableMethod(MethodInfo methodInfo) : base(methodInfo)
            {
                // Parameters are read once and reused by AppendHelp.
                Parameters = Info.GetParameters();
            }

            public ParameterInfo[] Parameters { get; }

            /// <summary>
            /// Output is the description, an argument table when parameters exist, the method name
            /// followed by its parameter names, and a blank line.
            /// </summary>
            public override void AppendHelp(StringBuilder help, string indent)
            {
                help.AppendLine(GetDescriptionAsComment(Description, indent));

                if (Parameters.Length != 0)
                {
                    var i=0;
                    help.AppendLine(indent + "#");
                    help.AppendLine(indent + "#ARGUMENTS: [#] Name [Type] Description");

                    // Handle single array parameters 
                    foreach (var parameter in Parameters)
                    {
                        // A single array parameter shows its element category with "Array"
                        // appended, for example "[Double Array]".
                        if (Parameters.Length == 1 && Parameters[0].ParameterType.IsArray)
                        {
                            var elemType = Parameters[0].ParameterType.GetElementType();
                            var type = GetParameterType(elemType);

                            help.Append($"{indent}# [{i++}] {parameter.Name} [{type} Array] ");
                        }
                        else
                        {
                            help.Append($"{indent}# [{i++}] {parameter.Name} [{GetParameterType(parameter.ParameterType)}] ");
                        }
                        // Get parameter description
                        var att = parameter.GetCustomAttributes(typeof(DescriptionAttribute), true).FirstOrDefault();
                        // A parameter description has its whitespace collapsed so that it stays on
                        // the same line as its index and name.
                        if (att != null)
                            help.AppendLine(Regex.Replace(((DescriptionAttribute)att).Description, @"\s+", " "));
                        else
                            help.AppendLine(indent + @" #Missing description - notify developer");
                    }
                }
                // write the method and arguments to show how
                // the method can be called
                help.Append(indent + Info.Name);
                // The usage line separates names with two spaces, for example "Run  start  end".
                if (Parameters.Length == 0)
                {
                    help.AppendLine("  #No arguments");
                }
                else
                {
                    var s = string.Empty;
                    foreach (var parameter in Parameters)
                    {
                        s += "  " + parameter.Name;
                    }
                    help.AppendLine(s);
                }
                help.AppendLine();
            }
        }
    }
}
