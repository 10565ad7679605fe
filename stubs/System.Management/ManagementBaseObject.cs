// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// ManagementBaseObject: a WMI object (query result, method in- or out-parameters) read and written by
// property name. As in WMI, a name the class does not have throws ManagementException ("Not found"),
// a property with no value reads null, and a value set is converted to the property's type.
using System.Collections.Generic;
using System.Globalization;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly string className;
        private readonly Dictionary<string, WmiProperty> properties =
            new Dictionary<string, WmiProperty>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object> values =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject(string className, IEnumerable<WmiProperty> schema)
        {
            this.className = className;
            foreach (WmiProperty property in schema)
            {
                properties[property.Name] = property;
                values[property.Name] = null;
            }
        }

        public object this[string propertyName]
        {
            get
            {
                return values[Find(propertyName).Name];
            }
            set
            {
                WmiProperty property = Find(propertyName);
                values[property.Name] = Convert(property, value);
            }
        }

        internal string ClassName
        {
            get { return className; }
        }

        /// <summary>Sets a value the stand-in itself supplies, already of the right type.</summary>
        internal void SetRaw(string propertyName, object value)
        {
            values[Find(propertyName).Name] = value;
        }

        private WmiProperty Find(string propertyName)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            WmiProperty property;
            if (!properties.TryGetValue(propertyName, out property))
            {
                throw new ManagementException("Not found: " + className + " has no property \"" + propertyName + "\".");
            }
            return property;
        }

        private static object Convert(WmiProperty property, object value)
        {
            if (value == null || property.Type.IsInstanceOfType(value))
            {
                return value;
            }
            try
            {
                return System.Convert.ChangeType(value, property.Type, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                if (e is InvalidCastException || e is FormatException || e is OverflowException)
                {
                    throw new ManagementException("Type mismatch: property \"" + property.Name + "\" cannot take " + value.GetType().Name + " " + value + ".", e);
                }
                throw;
            }
        }
    }
}
