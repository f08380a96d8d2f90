/*
 * Maps properties marked with DataBindAttribute on a single type to the columns of a DataRow or
 * DataTable, in both directions. DataBinder gathers one PropertyDataLink per marked property when
 * it is built, checks each one, and orders them by an optional priority list. Download then sets
 * every linked property from one row. Upload builds a table with one column per link and fills
 * rows from instance values. When records are in USA units, values with a metric multiplier are
 * multiplied on the way in and divided on the way out.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SOLTAZO;
using SOLTAZO.CommonModels;
using System.Data;
using System;

namespace SOLTAZO.CommonModels
{
    internal sealed class DataBinder
    {
        /// <summary>
        /// Holds the reflection data, the compiled accessors and the resolved column name and
        /// default value for one bound property; the constructor throws ModelException if the
        /// property or attribute settings cannot be bound.
        /// </summary>
        private class PropertyDataLink
        {
            private readonly DataBindAttribute Attribute;
            private readonly PropertyInfo Property;
            private readonly Type propertyType;
            /// <summary>
            /// Stays null when the property has no setter at all, including a private one.
            /// </summary>
            private readonly Action<object, object> setPropertyValue;
            private readonly Func<object, object> getPropertyValue;

            public PropertyDataLink(PropertyInfo prpInfo, DataBindAttribute loadAttr)
            {
                this.Property = prpInfo;
                this.propertyType = prpInfo.PropertyType;
                // Passing true also finds non-public setters, so private or internal setters can
                // still be bound.
                var setMethod = prpInfo.GetSetMethod(true);
                this.setPropertyValue = setMethod != null ? BuildSetAccessor(setMethod) : null;
                this.getPropertyValue = BuildGetAccessor(prpInfo.GetGetMethod(true));
                this.Attribute = loadAttr;
                // Runs after Property and Attribute are assigned, because every check reads them.
                this.Intialize();
            }

            public string ColumnName { get; private set; }
            public bool Required { get { return !this.Attribute.Optional; } }
            public Type PropertyType { get { return this.propertyType; } }
            public object DefaultValue { get; private set; }
            public bool HasDefaultValue { get { return this.DefaultValue != null; } }
            public double MetricConversion { get { return this.Attribute.MetricMultiplier; } }
            public bool MetricConvertible { get { return !double.IsNaN(MetricConversion); } }

            private void Intialize()
            {
                // Enum and string properties pass even though they are not primitive; any other
                // type stops construction here.
                if (!propertyType.IsPrimitive && !propertyType.IsEnum && propertyType != typeof(string))
                    throw new ModelException($"Attribute '{Attribute.GetType().Name}' can only be used on properties of type primitive or string. " +
                        $"Property '{Property.Name}' has a type of '{Property.PropertyType.Name}'. This error should not occur, contact developer.");

                // A property passes only if it has at least one instance accessor, so static
                // properties returned by DataBinder.Initialize are rejected here.
                if (!Property.GetAccessors(true).Any(x => x.IsStatic == false))
                {
                    throw new ModelException($"Attribute '{Attribute.GetType().Name}' cannot be used on property '{Property.Name}' because it is static.");
                }

                if (string.IsNullOrWhiteSpace(Attribute.ColumnName))
                {
                    ColumnName = Property.Name;
                }
                else ColumnName = Attribute.ColumnName;

                if (Attribute.DefaultValue == null)
                {
                    DefaultValue = null;
                }
                else if (Attribute.DefaultValue.GetType() == Property.PropertyType)
                {
                    DefaultValue = Attribute.DefaultValue;
                }
                else if (Attribute.DefaultValue is IConvertible)
                    try
                    {
                        DefaultValue = Convert.ChangeType(Attribute.DefaultValue, Property.PropertyType);
                    }
                    catch (InvalidCastException e)
                    {
                        throw new ModelException("Default value specified in '{0}' for property '{1}' in class '{2}' must match the property's type.",
                            e, Attribute.GetType().Name, Property.Name, Property.ReflectedType);
                    }
                else
                {
                    throw new ModelException("Default value attribute specified with declaring '{0}' for property '{1}' in class '{2}' must match the property's type.",
                        Attribute.GetType().Name, Property.Name, Property.ReflectedType);
                }

                // NaN is the attribute's "not set" marker, so any real multiplier is allowed only
                // on float, double or decimal properties.
                if (!double.IsNaN(Attribute.MetricMultiplier))
                {
                    switch (Type.GetTypeCode(Property.PropertyType))
                    {
                        case TypeCode.Single:
                        case TypeCode.Double:
                        case TypeCode.Decimal:
                            break;
                        default:
                            throw new ModelException($"Use of the metric conversion property in '{Attribute.GetType().Name}' is only valid on floating-point properties. " +
                                $"The property '{Property.Name}' within type '{Property.ReflectedType}' has a type of '{Property.PropertyType.Name}'.");
                    }
                }
            }

            /// <summary>
            /// Reads the converted row value, writes it through the compiled setter, and can also
            /// report the assigned value through Dispatch.
            /// </summary>
            public void SetProperty(object instance, DataRow row, UnitSystems recordUnits, bool message)
            {
                var value = this.GetRowValue(row, recordUnits);
                if (this.Property.CanWrite)
                {
                    setPropertyValue(instance, value);
                }
                else
                {
                    // When the reflected type shows no writable property, the setter is looked up
                    // by name on its base type, with non-public members included.
                    Property.ReflectedType.BaseType.InvokeMember(Property.Name,
                      BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.Static
                      | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy,
                      null, instance, new object[] { value });
                }

                if (message)
                {
                    if (value == null) Dispatch.Message(this.ColumnName + " set to 'NULL'");
                    else Dispatch.Message(this.ColumnName + " set to '" + value.ToString() + "'");
                }
            }

            public void SetPropertyFast(object instance, object value)
            {
                setPropertyValue(instance, value);
            }

            /// <summary>
            /// Gets the row value in the property's type; a missing column or a DBNull cell yields
            /// DefaultValue for optional links and throws for required ones.
            /// </summary>
            private object GetRowValue(DataRow row, UnitSystems recordUnits)
            {
                if (!row.Table.Columns.Contains(this.ColumnName))
                {
                    if (this.Required)
                        throw new ModelException("Failed to locate required column '{0}' in table '{1}'.", ColumnName, row.Table.TableName);
                    else return this.DefaultValue;
                }

                if (row.IsNull(this.ColumnName))
                {
                    if (this.Required)
                        throw new ModelException("Values in column '{0}' in table '{1}' must not be null.", ColumnName, row.Table.TableName);
                    else return this.DefaultValue;
                }

                object value;
                try
                {
                    if (this.propertyType.IsEnum)
                    {
                        // Enums are parsed from the cell's text, ignoring case, so "north" and
                        // "NORTH" both match a member named North.
                        value = Enum.Parse(this.propertyType, row[this.ColumnName].ToString(), true);
                    }
                    else value = Convert.ChangeType(row[this.ColumnName], this.propertyType);
                }
                catch (Exception e)
                {
                    throw new ModelException("Failed to convert data value '{0}' in column '{1}' of table '{2}' to the required data type of '{3}'. " +
                        "Check to ensure values in this column are all valid.", e, row[this.ColumnName], ColumnName, row.Table.TableName, this.propertyType.Name);
                }

                // USA records are multiplied into metric: with a multiplier of 2.54, a cell value
                // of 10 becomes 25.4.
                if (recordUnits == UnitSystems.USA && MetricConvertible)
                {
                    if (value is float)
                        return (float)value * (float)MetricConversion;
                    else if (value is double)
                        return (double)(float)((double)value * MetricConversion);
                    else if (value is decimal)
                        return (decimal)value * (decimal)MetricConversion;
                    else throw new ModelException($"Metric conversion of column '{ColumnName}' in table '{row.Table.TableName}' failed. This error should not occur, contact SOLTAZO developer(s).");
                }
                else return value;
            }

            /// <summary>
            /// Does the reverse of GetRowValue for uploads: the value is read through reflection,
            /// not the compiled getter, and divided by the multiplier for USA output, so 25.4
            /// becomes 10 again.
            /// </summary>
            internal object GetPropertyValue(object instance, UnitSystems recordUnits)
            {
                object value = Property.GetValue(instance, null);

                if (recordUnits == UnitSystems.USA && MetricConvertible)
                {
                    if (value is float)
                        return (float)value / (float)MetricConversion;
                    else if (value is double)
                        return (double)value / MetricConversion;
                    else if (value is decimal)
                        return (decimal)value / (decimal)MetricConversion;
                    else throw new ModelException($"USA unit conversion of property '{Property.Name}' value failed. This error should not occur, contact SOLTAZO developer(s).");
                }
                else return value;
            }

            /// <summary>
            /// Compiles a delegate that casts the object argument to the declaring type, calls the
            /// getter, and boxes the result.
            /// </summary>
            private static Func<object, object> BuildGetAccessor(MethodInfo method)
            {
                var obj = Expression.Parameter(typeof(object), "property value");

                var expr = Expression.Lambda<Func<object, object>>(
                    Expression.Convert(Expression.Call(Expression.Convert(obj, method.DeclaringType), method), typeof(object)),
                    obj);

                return expr.Compile();
            }

            /// <summary>
            /// Compiles a delegate that casts the instance to the declaring type and the value to
            /// the setter's parameter type before calling the setter; a value of the wrong type
            /// fails at that cast.
            /// </summary>
            private static Action<object, object> BuildSetAccessor(MethodInfo method)
            {
                var obj = Expression.Parameter(typeof(object), "property value");
                var value = Expression.Parameter(typeof(object));

                var expr = Expression.Lambda<Action<object, object>>(
                    Expression.Call(Expression.Convert(obj, method.DeclaringType),
                     method, Expression.Convert(value, method.GetParameters()[0].ParameterType)), obj, value);

                return expr.Compile();
            }
        }

        private readonly Type RecipientType;
        private readonly string[] SetPriority;
        /// <summary>
        /// Built once in the constructor; this order is the order in which Download sets properties
        /// and Upload adds columns.
        /// </summary>
        private List<PropertyDataLink> LoadableProperties;

        /// <summary>
        /// The priority names are column names and are compared without regard to case.
        /// </summary>
        public DataBinder(Type type, params string[] priority)
        {
            this.RecipientType = type;
            this.SetPriority = priority;
            this.LoadableProperties = Initialize();
        }

        private List<PropertyDataLink> Initialize()
        {
            List<PropertyDataLink> propertyDataLinks = new List<PropertyDataLink>();

            // Static properties are listed as well, but a DataBindAttribute on one makes
            // PropertyDataLink throw.
            foreach (PropertyInfo prpInfo in RecipientType.GetProperties(
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static))
            {
                foreach (object attr in prpInfo.GetCustomAttributes(true))
                {
                    DataBindAttribute loadAttr;
                    // Only the first DataBindAttribute found on a property is used.
                    if ((loadAttr = attr as DataBindAttribute) != null)
                    {
                        PropertyDataLink propLink = new PropertyDataLink(prpInfo, loadAttr);
                        propertyDataLinks.Add(propLink);
                        break;
                    }
                }
            }

            if (this.SetPriority != null && this.SetPriority.Length > 0)
            {
                // Walking the priority list backwards and moving each match to the front leaves
                // the links in list order: with priority A, B and links X, B, A, moving B gives B,
                // X, A, then moving A gives A, B, X. Names that match no column are skipped.
                foreach (string name in this.SetPriority.Reverse())
                {
                    foreach (PropertyDataLink link in propertyDataLinks)
                    {
                        if (link.ColumnName.Equals(name, StringComparison.OrdinalIgnoreCase))
                        {
                            propertyDataLinks.Remove(link);
                            propertyDataLinks.Insert(0, link);
                            // Breaking right after Remove and Insert ends the enumeration before
                            // the changed list is read again.
                            break;
                        }
                    }
                }
            }

            return propertyDataLinks;
        }

        /// <summary>
        /// Downloads a records values into the properties of a instance.
        /// </summary>
        /// <param name="instance">The instance of the type to download the data to.</param>
        /// <param name="record">The data record to download from.</param>
        /// <param name="recordUnits">The unit system in which the values are in within the record that will be converted (if necessary).</param>
        /// <param name="message">True to display the property set value message; otherwise false.</param>
        public void Download(object instance, DataRow record, UnitSystems recordUnits, bool message)
        {
            // The type must match exactly, so an instance of a derived type is rejected.
            if (instance.GetType() != RecipientType)
                throw new ModelException("Failed to link to property value due to a instance type missmatch.");

            foreach (PropertyDataLink propLink in this.LoadableProperties)
            {
                propLink.SetProperty(instance, record, recordUnits, message);
            }
        }

        /// <summary>
        /// Creates a database table from the specified instance.
        /// </summary>
        /// <param name="instance">The instance that the table will be created from.</param>
        /// <param name="recordUnits">The units in which the table data will be returned in.</param>
        /// <param name="newTableName">The name to assign to the result table.</param>
        /// <returns>A table filled with the instance data from a generated table.</returns>
        public DataTable Upload(object instance, UnitSystems recordUnits, string newTableName)
        {
            // Each column takes the property type, so an enum property gets an enum-typed column.
            DataTable table = GetTableToUpload(newTableName);
            DataRow row = table.NewRow();
            foreach (PropertyDataLink propLink in this.LoadableProperties)
            {
                row[propLink.ColumnName] = propLink.GetPropertyValue(instance, recordUnits);
            }
            table.Rows.Add(row);

            return table;
        }

        /// <summary>
        /// Produces the same columns as the single-instance Upload, with one row per instance in
        /// enumeration order.
        /// </summary>
        public DataTable Upload(IEnumerable<object> instances, UnitSystems recordUnits, string newTableName)
        {
            DataTable table = GetTableToUpload(newTableName);

            foreach (var instance in instances)
            {
                var row = table.NewRow();
                foreach (PropertyDataLink propLink in this.LoadableProperties)
                {
                    row[propLink.ColumnName] = propLink.GetPropertyValue(instance, recordUnits);
                }
                table.Rows.Add(row);
            }

            return table;
        }

        private DataTable GetTableToUpload(string newTableName)
        {
            DataTable table = new DataTable(newTableName);
            foreach (PropertyDataLink propLink in this.LoadableProperties)
            {
                table.Columns.Add(propLink.ColumnName, propLink.PropertyType);
            }

            return table;
        }
    }
}
