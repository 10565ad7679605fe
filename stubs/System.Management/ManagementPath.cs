// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// ManagementPath: a class path such as root\DEFAULT:SystemRestore (namespace, colon, class), as
// RestorePointer passes to ManagementClass. Optionally led by \\server\ (only this machine is answered).
namespace System.Management
{
    public class ManagementPath
    {
        private readonly string path;

        public ManagementPath(string path)
        {
            this.path = path ?? string.Empty;
        }

        internal string Text
        {
            get { return path; }
        }

        /// <summary>
        /// Splits the path into namespace and class. With no colon the text is a bare class name in
        /// the default namespace root\cimv2, or (if it holds a backslash) a namespace with no class.
        /// </summary>
        internal void Split(out string namespacePath, out string className)
        {
            string text = path.Replace('/', '\\');
            int colon = text.LastIndexOf(':');
            if (colon >= 0)
            {
                namespacePath = WmiNamespaces.Normalize(text.Substring(0, colon));
                className = text.Substring(colon + 1).Trim();
            }
            else if (text.IndexOf('\\') >= 0)
            {
                namespacePath = WmiNamespaces.Normalize(text);
                className = string.Empty;
            }
            else
            {
                namespacePath = WmiNamespaces.DefaultNamespace;
                className = text.Trim();
            }

            // An instance path (Class.Key="value") names its class before the dot.
            int dot = className.IndexOf('.');
            if (dot >= 0)
            {
                className = className.Substring(0, dot);
            }
        }
    }
}
