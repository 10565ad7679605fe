using System;
using System.Reflection;
using System.Text;
using System.IO;
using Belrario.Driver.Core.Register;
using System.Security.Principal;

namespace Belrario.Driver.Core.Domain
{
    /// <summary>
    /// Static helpers that read the entry assembly's attributes and build product paths and
    /// identification strings.
    /// </summary>
    public class About
    {




        #region Assembly Attribute Accessors

        public static string AssemblyTitle
        {
            // Assembly.GetEntryAssembly is null when called from unmanaged hosts; only Product,
            // Company and Version guard against that here.
            get
            {
                // Get all Title attributes on this assembly
                object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // If there is at least one Title attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    // If it is not an empty string, return it
                    if (titleAttribute.Title != "")
                        return titleAttribute.Title;
                }
                // If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().CodeBase);
            }
        }

        public static string AssemblyVersion
        {
            get
            {
                if (Assembly.GetEntryAssembly() == null)
                    return "";
                return Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Returns an empty string instead of null when the attribute is absent, so callers can
        /// concatenate safely.
        /// </summary>
        public static string AssemblyDescription
        {
            get
            {
                // Get all Description attributes on this assembly
                object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                // If there aren't any Description attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Description attribute, return its value
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public static string AssemblyProduct
        {
            get
            {
                if (Assembly.GetEntryAssembly() == null)
                    return "";
                // Get all Product attributes on this assembly
                object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                // If there aren't any Product attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Product attribute, return its value
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public static string AssemblyCopyright
        {
            get
            {
                // Get all Copyright attributes on this assembly
                object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                // If there aren't any Copyright attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Copyright attribute, return its value
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public static string AssemblyCompany
        {
            get
            {
                if (Assembly.GetEntryAssembly() == null)
                    return "";
                // Get all Company attributes on this assembly
                object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                // If there aren't any Company attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Company attribute, return its value
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }

        public static string AppFullPath
        {
            get
            {
                return Assembly.GetEntryAssembly().Location;
            }
        }

        public static string WorkingDirectory
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            }
        }
        #endregion


        /// <summary>
        /// Builds a folder under the roaming application data, for example
        /// AppData\Roaming\Company\Product; with empty Company or Product the combine collapses to
        /// fewer levels.
        /// </summary>
        public static string GetProductPath()
        {
            string appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string productPath = Path.Combine(About.AssemblyCompany, About.AssemblyProduct);
            return Path.Combine(appdataPath, productPath);
        }

        public static string GetProductType()
        {
            if (License.GetInstance().Valid)
            {
                return "Pro";
            }
            return "Free";
        }

        public static string GetAgentString()
        {
            StringBuilder sbAget = new StringBuilder();
            sbAget.Append(About.AssemblyProduct).Append("/");
            if (License.GetInstance().Valid)
            {
                sbAget.Append("Pro");
            }
            else
            {
                sbAget.Append("Free");
            }
            sbAget.AppendFormat(@" V{0}", About.AssemblyVersion);
            sbAget.AppendFormat(@" snmd{0}", (License.GetInstance().MD5WithLicenseKey()));
            return sbAget.ToString();
        }

        /// <summary>
        /// With UAC enabled this is true only when the process runs elevated, not just when the
        /// user is an administrator.
        /// </summary>
        public static bool IsRunAsAdmin()
        {
            WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return pricipal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
