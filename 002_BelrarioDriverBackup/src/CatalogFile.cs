using System;
using System.Collections.Generic;
using System.IO;

namespace Belrario.Driver.Backup
{
    /// <summary>
    /// A catalog (.cat) named in an INF's [Version] section by CatalogFile or CatalogFile.&lt;platform&gt;.
    /// </summary>
    public class CatalogFile
    {
        public const string None = "";
        public const string NT = "NT";

        /// <summary>
        /// Platform extensions of the CatalogFile key, "" standing for the plain key.
        /// </summary>
        public static readonly string[] PlatformExtensionList = { None, NT, "NTx86", "NTamd64", "NTia64", "NTarm", "NTarm64" };

        public string PlatformExtension;
        public string FileName;

        public CatalogFile(string platformExtension, string fileName)
        {
            PlatformExtension = platformExtension;
            FileName = fileName;
        }

        /// <summary>
        /// The [Version] key for a platform extension: "CatalogFile" or "CatalogFile.NTamd64".
        /// </summary>
        public static string GetKeyInINF(string platformExtension)
        {
            return string.IsNullOrEmpty(platformExtension) ? "CatalogFile" : "CatalogFile." + platformExtension;
        }
    }

    /// <summary>
    /// The catalogs of an installed INF. Windows keeps the catalog of %SystemRoot%\INF\oemN.inf as oemN.cat in CatRoot.
    /// </summary>
    public class CatalogFileList : List<CatalogFile>
    {
        private string installedPath;

        public static CatalogFileList Create(InfFile inf)
        {
            return Fill(new CatalogFileList(), inf.Name, inf.CatalogFileName);
        }

        /// <summary>
        /// Adds the catalogs that the INF names, by platform extension, to the list.
        /// </summary>
        protected static T Fill<T>(T list, string infName, Dictionary<string, string> catalogFileName) where T : CatalogFileList
        {
            list.installedPath = System.IO.Path.Combine(Environment.ExpandEnvironmentVariables("%SystemRoot%\\System32\\CatRoot\\{F750E6C3-38EE-11D1-85E5-00C04FC295EE}"),
                System.IO.Path.GetFileNameWithoutExtension(infName) + ".cat");
            foreach (KeyValuePair<string, string> pair in catalogFileName)
            {
                list.Add(new CatalogFile(pair.Key, pair.Value));
            }
            return list;
        }

        /// <summary>
        /// One DriverFile a catalog: the name from the INF as Name and SourceName, the installed catalog as Path where it exists.
        /// </summary>
        public List<DriverFile> ToDriverFile()
        {
            List<DriverFile> files = new List<DriverFile>();
            foreach (CatalogFile catalog in this)
            {
                files.Add(new DriverFile(catalog.FileName, File.Exists(installedPath) ? installedPath : string.Empty, catalog.FileName));
            }
            return files;
        }
    }
}
