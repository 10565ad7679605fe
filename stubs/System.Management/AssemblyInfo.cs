// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// The version matches the framework's System.Management (4.0.0.0), so that the SDK, which meets both
// this assembly and the reference assemblies' copy, does not drop this one for having a lower version.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyTitle("System.Management stand-in for Mono (WMI)")]
