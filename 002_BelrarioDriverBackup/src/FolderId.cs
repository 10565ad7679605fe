namespace Belrario.Driver.Backup
{
    /// <summary>
    /// Windows CSIDL folder ids that Util.GetKnownFolderPath passes to SHGetFolderPath.
    /// </summary>
    public enum FolderId
    {
        CommonStartMenu = 0x16,
        CommonPrograms = 0x17,
        CommonStartup = 0x18,
        PublicDesktop = 0x19,
        Favorites = 0x1f,
        ProgramData = 0x23,
        ProgramFiles = 0x26,
        ProgramFilesCommon = 0x2b,
        CommonTemplates = 0x2d,
        PublicDocuments = 0x2e
    }
}
