// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// RestorePointStore: System Restore as WMI shows it in root\default (classes SystemRestore and
// SystemRestoreConfig, method SystemRestore.CreateRestorePoint), kept in one text file.
//
// Where: the path in the environment variable BELRARIO_RESTORE_POINTS; when it is unset or empty,
//   belrario-restore-points.txt in the temp folder (Path.GetTempPath(): $TMPDIR, else /tmp/).
//   A missing file (or folder) is an empty store with the default settings; CreateRestorePoint makes
//   the folder and the file.
// Format (UTF-8, one entry a line; blank lines and lines starting with # are skipped; of two lines
// setting the same NAME the later wins):
//   NAME=number      a SystemRestoreConfig setting (unsigned), e.g. RPSessionInterval=0
//   point<TAB>SequenceNumber<TAB>CreationTime<TAB>RestorePointType<TAB>EventType<TAB>Description
//                    one SystemRestore point; CreationTime is UTC in WMI datetime form,
//                    yyyyMMddHHmmss.ffffff+000; in Description \\ \t \n \r stand for \ tab LF CR.
// SystemRestoreConfig (Name "SR") and its defaults when the file does not set them:
//   RPSessionInterval=1   1 = System Restore on, as RestorePointer.IsSysRestoreEnable reads it;
//                         anything else = off, and CreateRestorePoint then returns 1058
//                         (ERROR_SERVICE_DISABLED), which RestorePointer.Create reports as turned off.
//   DiskPercent=15, RPGlobalInterval=86400 (s), RPLifeInterval=7776000 (s): reported only.
// CreateRestorePoint(Description, RestorePointType, EventType): EventType 100 or 102 (begin a change,
//   or a nested one) adds a point with the type and event type as given, the next sequence number
//   and the current UTC time; 101 and 103 (end of a change) add nothing. ReturnValue 0 on success;
//   when the store cannot be read or written it is the Windows error code (5 access denied, 3 path
//   not found, 161 bad path, 206 name too long, 13 store unreadable, 29 other write failure), which
//   RestorePointer.Create turns into a ManagementException. No creation-frequency limit is applied.
// A query that cannot read the store throws ManagementException.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace System.Management
{
    internal static class RestorePointStore
    {
        internal const string EnvironmentVariable = "BELRARIO_RESTORE_POINTS";
        internal const string DefaultFileName = "belrario-restore-points.txt";
        internal const string PointClass = "SystemRestore";
        internal const string ConfigClass = "SystemRestoreConfig";
        internal const string CreateMethod = "CreateRestorePoint";

        internal const uint Success = 0;
        internal const uint ErrorPathNotFound = 3;
        internal const uint ErrorAccessDenied = 5;
        internal const uint ErrorInvalidData = 13;
        internal const uint ErrorWriteFault = 29;
        internal const uint ErrorBadPathname = 161;
        internal const uint ErrorFilenameTooLong = 206;
        internal const uint ErrorServiceDisabled = 1058;

        internal static readonly WmiProperty[] PointSchema =
        {
            new WmiProperty("CreationTime", typeof(string)),
            new WmiProperty("Description", typeof(string)),
            new WmiProperty("EventType", typeof(uint)),
            new WmiProperty("RestorePointType", typeof(uint)),
            new WmiProperty("SequenceNumber", typeof(uint)),
        };

        internal static readonly WmiProperty[] ConfigSchema =
        {
            new WmiProperty("Name", typeof(string)),
            new WmiProperty("DiskPercent", typeof(uint)),
            new WmiProperty("RPGlobalInterval", typeof(uint)),
            new WmiProperty("RPLifeInterval", typeof(uint)),
            new WmiProperty("RPSessionInterval", typeof(uint)),
        };

        private static readonly string[] SettingNames = { "RPSessionInterval", "DiskPercent", "RPGlobalInterval", "RPLifeInterval" };
        private static readonly uint[] SettingDefaults = { 1, 15, 86400, 7776000 };

        private static readonly object Sync = new object();
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        internal sealed class Point
        {
            internal uint SequenceNumber;
            internal string CreationTime;
            internal uint RestorePointType;
            internal uint EventType;
            internal string Description;
        }

        internal sealed class Contents
        {
            internal readonly Dictionary<string, uint> Settings = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);
            internal readonly List<Point> Points = new List<Point>();

            internal uint Setting(string name)
            {
                uint value;
                if (Settings.TryGetValue(name, out value))
                {
                    return value;
                }
                return SettingDefaults[Array.IndexOf(SettingNames, name)];
            }
        }

        private sealed class BadStoreException : Exception
        {
            internal BadStoreException(string message) : base(message) { }
        }

        internal static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(EnvironmentVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), DefaultFileName);
                }
                return path;
            }
        }

        /// <summary>The store's settings and points; a ManagementException when it cannot be read.</summary>
        internal static Contents Read()
        {
            string path = FilePath;
            lock (Sync)
            {
                try
                {
                    if (!File.Exists(path) && !Directory.Exists(path))
                    {
                        return new Contents();
                    }
                    using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        return Parse(ReadAll(stream));
                    }
                }
                catch (Exception e)
                {
                    if (e is IOException || e is UnauthorizedAccessException || e is ArgumentException
                        || e is NotSupportedException || e is BadStoreException || e is System.Security.SecurityException)
                    {
                        throw new ManagementException("Generic failure: the restore point store " + path + " cannot be read: " + e.Message, e);
                    }
                    throw;
                }
            }
        }

        /// <summary>CreateRestorePoint: the ReturnValue WMI would give (0 on success).</summary>
        internal static uint Create(string description, uint restorePointType, uint eventType)
        {
            string path = FilePath;
            lock (Sync)
            {
                try
                {
                    string folder = Path.GetDirectoryName(Path.GetFullPath(path));
                    if (!string.IsNullOrEmpty(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
                    {
                        string text = ReadAll(stream);
                        Contents contents = Parse(text);
                        if (contents.Setting("RPSessionInterval") != 1)
                        {
                            return ErrorServiceDisabled;
                        }
                        if (eventType == 101 || eventType == 103)
                        {
                            return Success;
                        }

                        uint sequence = 1;
                        foreach (Point point in contents.Points)
                        {
                            if (point.SequenceNumber >= sequence)
                            {
                                sequence = point.SequenceNumber + 1;
                            }
                        }
                        StringBuilder added = new StringBuilder();
                        if (text.Length == 0)
                        {
                            added.Append(Header());
                        }
                        else if (!text.EndsWith("\n", StringComparison.Ordinal))
                        {
                            added.Append('\n');
                        }
                        added.Append("point\t")
                            .Append(sequence.ToString(CultureInfo.InvariantCulture)).Append('\t')
                            .Append(DateTime.UtcNow.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture)).Append("+000\t")
                            .Append(restorePointType.ToString(CultureInfo.InvariantCulture)).Append('\t')
                            .Append(eventType.ToString(CultureInfo.InvariantCulture)).Append('\t')
                            .Append(Escape(description ?? string.Empty)).Append('\n');
                        byte[] bytes = Utf8.GetBytes(added.ToString());
                        stream.Seek(0, SeekOrigin.End);
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Flush(true);
                    }
                    return Success;
                }
                catch (BadStoreException)
                {
                    return ErrorInvalidData;
                }
                catch (UnauthorizedAccessException)
                {
                    return ErrorAccessDenied;
                }
                catch (System.Security.SecurityException)
                {
                    return ErrorAccessDenied;
                }
                catch (DirectoryNotFoundException)
                {
                    return ErrorPathNotFound;
                }
                catch (PathTooLongException)
                {
                    return ErrorFilenameTooLong;
                }
                catch (IOException)
                {
                    return ErrorWriteFault;
                }
                catch (ArgumentException)
                {
                    return ErrorBadPathname;
                }
                catch (NotSupportedException)
                {
                    return ErrorBadPathname;
                }
            }
        }

        private static string Header()
        {
            StringBuilder header = new StringBuilder();
            header.Append("# System Restore points of the WMI stand-in (System.Management under Mono).\n");
            header.Append("# NAME=number: a SystemRestoreConfig setting (RPSessionInterval=1: on).\n");
            header.Append("# point<TAB>SequenceNumber<TAB>CreationTime (UTC)<TAB>RestorePointType<TAB>EventType<TAB>Description\n");
            for (int i = 0; i < SettingNames.Length; i++)
            {
                header.Append(SettingNames[i]).Append('=').Append(SettingDefaults[i].ToString(CultureInfo.InvariantCulture)).Append('\n');
            }
            return header.ToString();
        }

        private static string ReadAll(FileStream stream)
        {
            using (StreamReader reader = new StreamReader(stream, Utf8, true, 4096, true))
            {
                return reader.ReadToEnd();
            }
        }

        private static Contents Parse(string text)
        {
            Contents contents = new Contents();
            string[] lines = text.Split('\n');
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].TrimEnd('\r');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                if (line.StartsWith("point\t", StringComparison.Ordinal))
                {
                    string[] fields = line.Split(new[] { '\t' }, 6);
                    Point point = new Point();
                    if (fields.Length != 6
                        || !uint.TryParse(fields[1], NumberStyles.None, CultureInfo.InvariantCulture, out point.SequenceNumber)
                        || !uint.TryParse(fields[3], NumberStyles.None, CultureInfo.InvariantCulture, out point.RestorePointType)
                        || !uint.TryParse(fields[4], NumberStyles.None, CultureInfo.InvariantCulture, out point.EventType))
                    {
                        throw new BadStoreException("line " + (n + 1) + " is not a point line");
                    }
                    point.CreationTime = fields[2];
                    point.Description = Unescape(fields[5]);
                    contents.Points.Add(point);
                    continue;
                }
                int equals = line.IndexOf('=');
                uint value;
                if (equals <= 0 || !uint.TryParse(line.Substring(equals + 1).Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out value))
                {
                    throw new BadStoreException("line " + (n + 1) + " is neither NAME=number nor a point line");
                }
                contents.Settings[line.Substring(0, equals).Trim()] = value;
            }
            return contents;
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string text)
        {
            StringBuilder result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    result.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        /// <summary>The values of one SystemRestore or SystemRestoreConfig object, by property name.</summary>
        internal static List<Dictionary<string, object>> Rows(string className, Contents contents)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            if (string.Equals(className, PointClass, StringComparison.OrdinalIgnoreCase))
            {
                foreach (Point point in contents.Points)
                {
                    Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    row["CreationTime"] = point.CreationTime;
                    row["Description"] = point.Description;
                    row["EventType"] = point.EventType;
                    row["RestorePointType"] = point.RestorePointType;
                    row["SequenceNumber"] = point.SequenceNumber;
                    rows.Add(row);
                }
            }
            else
            {
                Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                row["Name"] = "SR";
                foreach (string name in SettingNames)
                {
                    row[name] = contents.Setting(name);
                }
                rows.Add(row);
            }
            return rows;
        }
    }
}
