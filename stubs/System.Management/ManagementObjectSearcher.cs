// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// ManagementObjectSearcher: runs a WQL query in a namespace (root\cimv2 when none is given). Get()
// answers SystemRestore and SystemRestoreConfig in root\default from the restore point store
// (RestorePointStore.cs); any other class makes Get() throw ManagementException, as a failed WMI query does.
namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly ManagementScope scope;
        private readonly string scopePath;
        private readonly string queryText;

        public ManagementObjectSearcher(string queryString)
        {
            scopePath = WmiNamespaces.DefaultNamespace;
            queryText = queryString ?? string.Empty;
        }

        public ManagementObjectSearcher(string scope, string queryString)
        {
            scopePath = scope ?? string.Empty;
            queryText = queryString ?? string.Empty;
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.scope = scope;
            queryText = query == null ? string.Empty : query.Text;
        }

        public ManagementObjectCollection Get()
        {
            string namespacePath = scope != null ? scope.NamespacePath : WmiNamespaces.Normalize(scopePath);
            WqlQuery query = WqlQuery.Parse(queryText);
            return WmiQueries.Run(namespacePath, query);
        }
    }
}
