using System.Collections.Generic;

namespace Belrario.Driver.Core.Tools.Common
{
    /// <summary>
    /// 002's CatalogFileList for the core's InfFile and ToolsDriverFile.
    /// </summary>
    public class CatalogFileList : Belrario.Driver.Backup.CatalogFileList
    {
        public static CatalogFileList Create(InfFile inf)
        {
            return Fill(new CatalogFileList(), inf.Name, inf.CatalogFileName);
        }

        public new List<ToolsDriverFile> ToDriverFile()
        {
            return base.ToDriverFile().ConvertAll(file => new ToolsDriverFile(file.Name, file.Path, file.SourceName));
        }
    }
}
