// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// ManagementClass: a class whose methods are called, as RestorePointer calls
// root\DEFAULT:SystemRestore.CreateRestorePoint. The path is bound only when a method is asked for,
// so an unknown class throws ManagementException there, as in WMI.
namespace System.Management
{
    public class ManagementClass : ManagementObject
    {
        private readonly ManagementPath path;

        public ManagementClass(ManagementPath path)
            : base(ClassNameOf(path), new WmiProperty[0])
        {
            this.path = path ?? new ManagementPath(string.Empty);
        }

        /// <summary>An object holding the method's in-parameters, all without value, to be filled and passed to InvokeMethod.</summary>
        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            string namespacePath, className;
            path.Split(out namespacePath, out className);
            return WmiMethods.InParameters(namespacePath, className, methodName);
        }

        /// <summary>Runs the method; its result is in the out-parameters' ReturnValue.</summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            string namespacePath, className;
            path.Split(out namespacePath, out className);
            return WmiMethods.Invoke(namespacePath, className, methodName, inParameters);
        }

        private static string ClassNameOf(ManagementPath path)
        {
            if (path == null)
            {
                return string.Empty;
            }
            try
            {
                string namespacePath, className;
                path.Split(out namespacePath, out className);
                return className;
            }
            catch (ManagementException)
            {
                return string.Empty;
            }
        }
    }

    /// <summary>Options of InvokeMethod; RestorePointer passes null, and the stand-in reads none.</summary>
    public class InvokeMethodOptions
    {
        private InvokeMethodOptions()
        {
        }
    }
}
