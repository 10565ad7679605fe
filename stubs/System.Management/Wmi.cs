// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// It holds only what 003's files call. root\default is System Restore: SystemRestore (the restore points),
// SystemRestoreConfig (RPSessionInterval, 1 = on) and SystemRestore.CreateRestorePoint, kept in the file named by
// BELRARIO_RESTORE_POINTS (default belrario-restore-points.txt in the temp folder). Any other query, such as the
// hardware and OS classes of root\cimv2, throws ManagementException, as a failed WMI query does.
// The store has a line a setting or a point: "RPSessionInterval=N" (1 when absent), or SequenceNumber TAB
// CreationTime (UTC, WMI datetime form) TAB RestorePointType TAB EventType TAB Description.
// The version matches the framework's System.Management (4.0.0.0), so that the SDK, which meets both this assembly
// and the reference assemblies' copy, does not drop this one for having a lower version.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get { object value; properties.TryGetValue(propertyName, out value); return value; }
            set { properties[propertyName] = value; }
        }
    }

    public class ManagementObject : ManagementBaseObject { }

    public class ManagementPath
    {
        internal readonly string Path;
        public ManagementPath(string path) { Path = path; }
    }

    public class InvokeMethodOptions { }

    public class ManagementClass
    {
        private readonly string path;
        public ManagementClass(ManagementPath path) { this.path = path.Path; }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            if (!string.Equals(path + "." + methodName, @"root\default:SystemRestore.CreateRestorePoint", StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Not found: " + path + "." + methodName);
            return new ManagementBaseObject();
        }

        /// <summary>CreateRestorePoint; its ReturnValue is 0, or the Windows error code.</summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            GetMethodParameters(methodName);
            ManagementBaseObject result = new ManagementBaseObject();
            result["ReturnValue"] = RestorePoints.Create(Convert.ToString(inParameters["Description"]),
                Convert.ToUInt32(inParameters["RestorePointType"]), Convert.ToUInt32(inParameters["EventType"]));
            return result;
        }
    }

    public class ConnectionOptions { }

    public class ManagementScope
    {
        internal readonly string Path;
        public ManagementScope(string path, ConnectionOptions options) { Path = path; }
    }

    public class ObjectQuery
    {
        internal readonly string QueryString;
        public ObjectQuery(string query) { QueryString = query; }
    }

    public class ManagementObjectSearcher
    {
        private readonly string scope, query;
        public ManagementObjectSearcher(string queryString) : this(@"root\cimv2", queryString) { }
        public ManagementObjectSearcher(string scope, string queryString) { this.scope = scope; query = queryString; }
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) : this(scope.Path, query.QueryString) { }

        public ManagementObjectCollection Get() { return new ManagementObjectCollection(RestorePoints.Query(scope, query)); }
    }

    public class ManagementObjectCollection
    {
        private readonly List<ManagementObject> items;
        internal ManagementObjectCollection(List<ManagementObject> items) { this.items = items; }
        public ManagementObjectEnumerator GetEnumerator() { return new ManagementObjectEnumerator(items); }

        public class ManagementObjectEnumerator : IDisposable
        {
            private readonly List<ManagementObject> items;
            private int index = -1;
            internal ManagementObjectEnumerator(List<ManagementObject> items) { this.items = items; }
            public ManagementBaseObject Current { get { return items[index]; } }
            public bool MoveNext() { return ++index < items.Count; }
            public void Dispose() { }
        }
    }

    public static class ManagementDateTimeConverter
    {
        /// <summary>yyyyMMddHHmmss.ffffff, then the sign and minutes of the offset from UTC, in local time.</summary>
        public static DateTime ToDateTime(string dmtfDate)
        {
            DateTime time = DateTime.ParseExact(dmtfDate.Substring(0, 21), "yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture);
            int offset = int.Parse(dmtfDate.Substring(21), CultureInfo.InvariantCulture);
            return DateTime.SpecifyKind(time.AddMinutes(-offset), DateTimeKind.Utc).ToLocalTime();
        }
    }

    internal static class RestorePoints
    {
        private const string Condition = @"(?<property>\w+)\s*(?<op>LIKE|>=|=|<)\s*(?<value>""(?:[^""\\]|\\.)*""|[-+.\w]+)";
        private static readonly Regex Wql = new Regex(@"^\s*SELECT\s+\*\s+FROM\s+(?<class>\w+)(?:\s+WHERE\s+" + Condition
            + @"(?:\s+AND\s+" + Condition + @")*)?\s*$", RegexOptions.IgnoreCase);

        private static string StorePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("BELRARIO_RESTORE_POINTS");
                return string.IsNullOrEmpty(path) ? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "belrario-restore-points.txt") : path;
            }
        }

        private static string[] Lines() { return File.Exists(StorePath) ? File.ReadAllLines(StorePath) : new string[0]; }

        private static uint SessionInterval(string[] lines)
        {
            string setting = lines.LastOrDefault(line => line.StartsWith("RPSessionInterval=", StringComparison.OrdinalIgnoreCase));
            return setting == null ? 1 : uint.Parse(setting.Substring(18), CultureInfo.InvariantCulture);
        }

        private static List<ManagementObject> Points(string[] lines)
        {
            List<ManagementObject> points = new List<ManagementObject>();
            foreach (string[] field in lines.Select(line => line.Split(new[] { '\t' }, 5)).Where(field => field.Length == 5))
            {
                ManagementObject point = new ManagementObject();
                point["SequenceNumber"] = uint.Parse(field[0], CultureInfo.InvariantCulture);
                point["CreationTime"] = field[1];
                point["RestorePointType"] = uint.Parse(field[2], CultureInfo.InvariantCulture);
                point["EventType"] = uint.Parse(field[3], CultureInfo.InvariantCulture);
                point["Description"] = field[4];
                points.Add(point);
            }
            return points;
        }

        /// <summary>Adds a point: 0, or 1058 (ERROR_SERVICE_DISABLED) when System Restore is off, or the Windows error code of a store that can't be read or written.</summary>
        internal static uint Create(string description, uint restorePointType, uint eventType)
        {
            try
            {
                string[] lines = Lines();
                if (SessionInterval(lines) != 1)
                    return 1058;
                uint sequence = Points(lines).Select(point => (uint)point["SequenceNumber"]).DefaultIfEmpty(0u).Max() + 1;
                string time = DateTime.UtcNow.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture) + "+000";
                File.AppendAllText(StorePath, string.Join("\t", sequence, time, restorePointType, eventType, description) + "\n");
                return 0;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return (uint)e.HResult & 0xFFFF;
            }
        }

        /// <summary>The objects of a WQL query SELECT * FROM class [WHERE property op value [AND ...]] in root\default.</summary>
        internal static List<ManagementObject> Query(string scope, string query)
        {
            Match match = Wql.Match(query);
            if (!string.Equals(scope, @"root\default", StringComparison.OrdinalIgnoreCase) || !match.Success)
                throw new ManagementException("Not supported by the WMI stand-in under Mono: " + scope + " " + query);
            string[] lines;
            try
            {
                lines = Lines();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new ManagementException("The restore point store " + StorePath + " can't be read: " + e.Message);
            }
            List<ManagementObject> objects;
            string className = match.Groups["class"].Value;
            if (className.Equals("SystemRestore", StringComparison.OrdinalIgnoreCase))
            {
                objects = Points(lines);
            }
            else if (className.Equals("SystemRestoreConfig", StringComparison.OrdinalIgnoreCase))
            {
                ManagementObject config = new ManagementObject();
                config["RPSessionInterval"] = SessionInterval(lines);
                objects = new List<ManagementObject> { config };
            }
            else
            {
                throw new ManagementException("Invalid class " + className);
            }
            CaptureCollection properties = match.Groups["property"].Captures, ops = match.Groups["op"].Captures, values = match.Groups["value"].Captures;
            return objects.Where(o => Enumerable.Range(0, properties.Count).All(i => Holds(o[properties[i].Value], ops[i].Value, values[i].Value))).ToList();
        }

        /// <summary>A string literal compares as text, ignoring case; a bare one as a number. LIKE takes % and _.</summary>
        private static bool Holds(object actual, string op, string literal)
        {
            if (actual == null)
                return false;
            string text = literal[0] == '"' ? Regex.Replace(literal.Substring(1, literal.Length - 2), @"\\(.)", "$1") : literal;
            if (op.Equals("LIKE", StringComparison.OrdinalIgnoreCase))
                return Regex.IsMatch(Convert.ToString(actual, CultureInfo.InvariantCulture),
                    "^" + Regex.Escape(text).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            int order = actual is string
                ? string.Compare((string)actual, text, StringComparison.OrdinalIgnoreCase)
                : Convert.ToDecimal(actual).CompareTo(decimal.Parse(text, CultureInfo.InvariantCulture));
            switch (op)
            {
                case "=": return order == 0;
                case "<": return order < 0;
                default: return order >= 0;
            }
        }
    }
}
