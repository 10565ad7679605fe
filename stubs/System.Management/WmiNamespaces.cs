// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// WmiNamespaces: turns scope and path texts into a namespace name, and says which namespaces and
// classes the stand-in knows. It answers root\default (SystemRestore, SystemRestoreConfig); root\cimv2
// exists but none of its classes (Win32_PnPEntity, Win32_Processor, ...) can be answered here.
using System.Collections.Generic;

namespace System.Management
{
    internal static class WmiNamespaces
    {
        internal const string DefaultNamespace = @"root\cimv2";
        internal const string RestoreNamespace = @"root\default";

        /// <summary>
        /// "root\DEFAULT", "\\.\root\default", "\\localhost" (server only: root\cimv2) and forward
        /// slashes all give a lower-case namespace. A server other than this machine throws.
        /// </summary>
        internal static string Normalize(string path)
        {
            string text = (path ?? string.Empty).Replace('/', '\\').Trim();
            if (text.StartsWith(@"\\", StringComparison.Ordinal))
            {
                text = text.Substring(2);
                int slash = text.IndexOf('\\');
                string server = slash >= 0 ? text.Substring(0, slash) : text;
                text = slash >= 0 ? text.Substring(slash + 1) : string.Empty;
                if (!IsThisMachine(server))
                {
                    throw new ManagementException("The WMI stand-in under Mono answers only this machine, not \"" + server + "\".");
                }
            }
            text = text.Trim('\\');
            if (text.Length == 0)
            {
                return DefaultNamespace;
            }
            return text.ToLowerInvariant();
        }

        private static bool IsThisMachine(string server)
        {
            return server.Length == 0
                || server == "."
                || string.Equals(server, "localhost", StringComparison.OrdinalIgnoreCase)
                || server == "127.0.0.1"
                || string.Equals(server, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Throws as WMI does ("Invalid namespace") for a namespace that does not exist here.</summary>
        internal static void CheckExists(string namespacePath)
        {
            if (namespacePath != DefaultNamespace && namespacePath != RestoreNamespace)
            {
                throw new ManagementException("Invalid namespace \"" + namespacePath + "\" (the WMI stand-in under Mono knows root\\default and root\\cimv2).");
            }
        }

        /// <summary>
        /// The schema of a class the stand-in answers, or a ManagementException: "Invalid class" for
        /// a class the namespace does not have, "Not supported" for root\cimv2, whose classes
        /// describe hardware and the OS that this stand-in does not report.
        /// </summary>
        internal static IList<WmiProperty> Schema(string namespacePath, string className)
        {
            CheckExists(namespacePath);
            if (namespacePath == RestoreNamespace)
            {
                if (string.Equals(className, RestorePointStore.PointClass, StringComparison.OrdinalIgnoreCase))
                {
                    return RestorePointStore.PointSchema;
                }
                if (string.Equals(className, RestorePointStore.ConfigClass, StringComparison.OrdinalIgnoreCase))
                {
                    return RestorePointStore.ConfigSchema;
                }
                throw new ManagementException("Invalid class \"" + className + "\" in root\\default (the WMI stand-in under Mono has SystemRestore and SystemRestoreConfig).");
            }
            throw new ManagementException("Not supported: the WMI stand-in under Mono does not answer class \"" + className + "\" in " + namespacePath + ".");
        }
    }

    /// <summary>A property of a class: its name and the CLR type its values take.</summary>
    internal sealed class WmiProperty
    {
        internal WmiProperty(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        internal string Name { get; private set; }
        internal Type Type { get; private set; }
    }
}
