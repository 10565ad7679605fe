using System;
using System.Collections.Generic;
using System.IO;

namespace Belrario.Driver.Core.Tools.Common
{
    /// <summary>
    /// The catalogs of an installed INF. Windows keeps the catalog of %SystemRoot%\INF\oemN.inf as oemN.cat in CatRoot.
    /// </summary>
    public class CatalogFileList : List<CatalogFile>
    {
        private string installedPath;

        public static CatalogFileList Create(InfFile inf)
        {
            CatalogFileList list = new CatalogFileList();
            list.installedPath = System.IO.Path.Combine(Environment.ExpandEnvironmentVariables("%SystemRoot%\\System32\\CatRoot\\{F750E6C3-38EE-11D1-85E5-00C04FC295EE}"),
                System.IO.Path.GetFileNameWithoutExtension(inf.Name) + ".cat");
            foreach (KeyValuePair<string, string> pair in inf.CatalogFileName)
            {
                list.Add(new CatalogFile(pair.Key, pair.Value));
            }
            return list;
        }

        /// <summary>
        /// One file a catalog: the name from the INF as Name and SourceName, the installed catalog as Path where it exists.
        /// </summary>
        public List<ToolsDriverFile> ToDriverFile()
        {
            List<ToolsDriverFile> files = new List<ToolsDriverFile>();
            foreach (CatalogFile catalog in this)
            {
                files.Add(new ToolsDriverFile(catalog.FileName, File.Exists(installedPath) ? installedPath : string.Empty, catalog.FileName));
            }
            return files;
        }
    }
}
