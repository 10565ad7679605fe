// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// WmiQueries and WmiMethods: what ManagementObjectSearcher.Get and ManagementClass's methods reach.
// Queries on SystemRestore / SystemRestoreConfig (root\default) are answered from RestorePointStore;
// the one method is SystemRestore.CreateRestorePoint. Anything else throws ManagementException.
using System.Collections.Generic;

namespace System.Management
{
    internal static class WmiQueries
    {
        internal static ManagementObjectCollection Run(string namespacePath, WqlQuery query)
        {
            IList<WmiProperty> schema = WmiNamespaces.Schema(namespacePath, query.ClassName);
            List<string> names = new List<string>();
            foreach (WmiProperty property in schema)
            {
                names.Add(property.Name);
            }
            string unknown = query.FirstUnknownProperty(names);
            if (unknown != null)
            {
                throw new ManagementException("Invalid query: " + query.ClassName + " has no property \"" + unknown + "\".");
            }

            // The result objects carry the selected properties only (all of them for SELECT *).
            List<WmiProperty> shown = new List<WmiProperty>();
            foreach (WmiProperty property in schema)
            {
                if (query.Selected == null || query.Selected.Exists(s => string.Equals(s, property.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    shown.Add(property);
                }
            }

            string className = schema == RestorePointStore.PointSchema ? RestorePointStore.PointClass : RestorePointStore.ConfigClass;
            List<ManagementBaseObject> results = new List<ManagementBaseObject>();
            foreach (Dictionary<string, object> row in RestorePointStore.Rows(className, RestorePointStore.Read()))
            {
                Dictionary<string, object> values = row;
                if (query.Where != null && !query.Where.Holds(name => values[name]))
                {
                    continue;
                }
                ManagementObject result = new ManagementObject(className, shown);
                foreach (WmiProperty property in shown)
                {
                    result.SetRaw(property.Name, row[property.Name]);
                }
                results.Add(result);
            }
            return new ManagementObjectCollection(results);
        }
    }

    internal static class WmiMethods
    {
        private static readonly WmiProperty[] CreateInSchema =
        {
            new WmiProperty("Description", typeof(string)),
            new WmiProperty("EventType", typeof(uint)),
            new WmiProperty("RestorePointType", typeof(uint)),
        };

        private static readonly WmiProperty[] OutSchema =
        {
            new WmiProperty("ReturnValue", typeof(uint)),
        };

        private static void Check(string namespacePath, string className, string methodName)
        {
            IList<WmiProperty> schema = WmiNamespaces.Schema(namespacePath, className);
            if (schema != RestorePointStore.PointSchema
                || !string.Equals(methodName, RestorePointStore.CreateMethod, StringComparison.OrdinalIgnoreCase))
            {
                throw new ManagementException("Not found: class " + className + " has no method \"" + methodName + "\" in the WMI stand-in under Mono.");
            }
        }

        internal static ManagementBaseObject InParameters(string namespacePath, string className, string methodName)
        {
            Check(namespacePath, className, methodName);
            return new ManagementBaseObject("__PARAMETERS", CreateInSchema);
        }

        internal static ManagementBaseObject Invoke(string namespacePath, string className, string methodName, ManagementBaseObject inParameters)
        {
            Check(namespacePath, className, methodName);
            if (inParameters == null)
            {
                throw new ManagementException("Invalid method Parameter(s): CreateRestorePoint needs Description, RestorePointType and EventType.");
            }
            object description, restorePointType, eventType;
            try
            {
                description = inParameters["Description"];
                restorePointType = inParameters["RestorePointType"];
                eventType = inParameters["EventType"];
            }
            catch (ManagementException e)
            {
                throw new ManagementException("Invalid method Parameter(s): " + e.Message, e);
            }
            if (restorePointType == null || eventType == null)
            {
                throw new ManagementException("Invalid method Parameter(s): CreateRestorePoint needs RestorePointType and EventType.");
            }

            uint returnValue;
            try
            {
                returnValue = RestorePointStore.Create(
                    description == null ? string.Empty : Convert.ToString(description, System.Globalization.CultureInfo.InvariantCulture),
                    Convert.ToUInt32(restorePointType, System.Globalization.CultureInfo.InvariantCulture),
                    Convert.ToUInt32(eventType, System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                if (e is InvalidCastException || e is FormatException || e is OverflowException)
                {
                    throw new ManagementException("Invalid method Parameter(s): " + e.Message, e);
                }
                throw;
            }

            ManagementBaseObject outParameters = new ManagementBaseObject("__PARAMETERS", OutSchema);
            outParameters.SetRaw("ReturnValue", returnValue);
            return outParameters;
        }
    }
}
