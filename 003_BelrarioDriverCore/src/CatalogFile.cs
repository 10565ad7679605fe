namespace Belrario.Driver.Core
{
    /// <summary>
    /// 002's CatalogFile in the core's namespace.
    /// </summary>
    public class CatalogFile : Belrario.Driver.Backup.CatalogFile
    {
        public CatalogFile(string platformExtension, string fileName)
            : base(platformExtension, fileName)
        {
        }
    }
}
