using FolderId = Belrario.Driver.Backup.FolderId;

namespace Belrario.Driver.Core.Tools.Common
{
	public partial class Util
	{
		/// <summary>
		/// The CSIDL folder ids behind the INF dirids 16406 to 16430 (0x4000 plus the CSIDL); 002's FolderId holds their values.
		/// </summary>
		public enum CSIDL
		{
			COMPUTERSNEARME = FolderId.CommonStartMenu,
			DESKTOP = FolderId.CommonPrograms,
			DESKTOPDIRECTORY = FolderId.CommonStartup,
			FONTS = FolderId.PublicDesktop,
			INTERNET_CACHE = FolderId.Favorites,
			LOCAL_APPDATA = FolderId.ProgramData,
			SENDTO = FolderId.ProgramFiles,
			STARTMENU = FolderId.ProgramFilesCommon,
			SYSTEM = FolderId.CommonTemplates,
			SYSTEMX86 = FolderId.PublicDocuments
		}

	}
}
