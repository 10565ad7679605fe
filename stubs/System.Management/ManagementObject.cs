// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// ManagementObject: an instance that a query returns (a SystemRestore point, the SystemRestoreConfig).
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(string className, IEnumerable<WmiProperty> schema)
            : base(className, schema)
        {
        }
    }
}
