using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System;
using System.ComponentModel;
using SOLTAZO.CommonModels;

namespace SOLTAZO.CommonModels
{
    /// <summary>
    /// Provides an attribute definition for loading data for a specified property within a type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class DataBindAttribute : Attribute
    {
        private object defaultValue;

        /// <summary>
        /// Initializes a new instance of the attribute definition.
        /// </summary>
        public DataBindAttribute()
        {
            // NaN marks that no multiplier was set. MetricConvertible treats any non-NaN value as
            // set, including 0 and negative values.
            this.MetricMultiplier = double.NaN;
        }

        /// <summary>
        /// Gets or sets the column name to bind to.
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// Gets or sets the default value of the property for the model to use.
        /// </summary>
        public object DefaultValue
        {
            get { return this.defaultValue; }
            // Assigning any value, even null, makes the column optional. A null default still
            // leaves HasDefaultValue false.
            set { this.defaultValue = value; Optional = true; }
        }

        /// <summary>
        /// Gets if this property is an optional parameter for the input database table.
        /// </summary>
        public bool Optional { get; private set; }

        /// <summary>
        /// Gets or sets a metric bind multiplier value. If this value is set to a value greater than
        /// or equal to 0.0, a multiplication occur when the declaring entity class data binding is enabled.
        /// </summary>
        public double MetricMultiplier { get; set; }

        /// <summary>
        /// Gets binding properties for a type to generate a database table using the Upload method.
        /// </summary>
        /// <param name="bindableType">The type to retrieve binding properties from.</param>
        /// <returns>An array of DataBindInfo.</returns>
        public static DataBindInfo[] GetBindInfo(Type bindableType)
        {
            List<DataBindInfo> bindInfo = new List<DataBindInfo>();
            // Static properties are excluded, but non-public instance properties are bound too.
            PropertyInfo[] properties = bindableType.GetProperties(
                       BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);

            foreach (PropertyInfo prpInfo in properties)
            {
                // The attribute is also found on inherited declarations. Only the first match is
                // used.
                var loadAttr = prpInfo.GetCustomAttributes(typeof(DataBindAttribute), true).Cast<DataBindAttribute>().FirstOrDefault();
                if (loadAttr != null)
                {
                    bindInfo.Add(new DataBindInfo(prpInfo, loadAttr));
                }
            }

            // Required columns come first, because false sorts before true. Within each group,
            // columns are ordered by name.
            return bindInfo.OrderBy(x => x.Optional).ThenBy(x => x.ColumnName).ToArray();
        }

        public sealed class DataBindInfo
        {
            internal DataBindInfo(PropertyInfo propertyInfo, DataBindAttribute dataBindAttribute)
            {
                // Any DescriptionAttribute matches, including CommandableAttribute.
                var desAttr = propertyInfo.GetCustomAttributes(typeof(DescriptionAttribute), true).Cast<DescriptionAttribute>().FirstOrDefault();
                if (desAttr != null)
                    this.Description = desAttr.Description;
                // A null or whitespace column name falls back to the property name.
                this.ColumnName = string.IsNullOrWhiteSpace(dataBindAttribute.ColumnName) ? propertyInfo.Name : dataBindAttribute.ColumnName;
                this.PropertyType = propertyInfo.PropertyType;
                // Enum values are stored in a string column.
                if (this.PropertyType.IsEnum || this.PropertyType == typeof(string))
                    this.ColumnType = typeof(string);
                else this.ColumnType = this.PropertyType;
                this.DefaultValue = dataBindAttribute.defaultValue;
                this.Optional = dataBindAttribute.Optional;
                this.MetricMultiplier = dataBindAttribute.MetricMultiplier;
            }

            public string Description { get; private set; }
            public string ColumnName { get; private set; }
            public Type ColumnType { get; private set; }
            public bool Optional { get; private set; }
            public Type PropertyType { get; private set; }
            public object DefaultValue { get; private set; }
            public bool HasDefaultValue { get { return this.DefaultValue != null; } }
            public double MetricMultiplier { get; private set; }
            public bool MetricConvertible { get { return !double.IsNaN(MetricMultiplier); } }
        }
    }
}
