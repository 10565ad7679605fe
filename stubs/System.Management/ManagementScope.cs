// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// ManagementScope and ConnectionOptions: the namespace a query runs in. A scope such as "\\localhost"
// names only a server and means its default namespace, root\cimv2; only this machine is answered.
namespace System.Management
{
    public class ManagementScope
    {
        private readonly string path;

        public ManagementScope(string path, ConnectionOptions options)
        {
            this.path = path ?? string.Empty;
        }

        internal string NamespacePath
        {
            get { return WmiNamespaces.Normalize(path); }
        }
    }

    public class ConnectionOptions
    {
        public ConnectionOptions()
        {
        }
    }
}
