/*
 * Provides cached lookups of Windows locations. One map goes from upper-cased file name to full
 * path for files under the Windows directory. The other goes from integer directory ids to system,
 * shell and print folder paths. Both maps are built on first property access, kept in static
 * fields and never rebuilt, so later changes on disk are not seen. FindFile resolves a bare name
 * through the first map, and EmptyFolder leaves a directory recreated empty or throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Belrario.Driver.Core.Tools.Common
{
	public partial class Util
	{
		public static Dictionary<string, string> WinDirFiles
		{
			get
			{
				// The cache is filled once. A failure midway leaves a partial map that later calls
				// return unchanged.
				if (winDirFiles == null)
				{
					winDirFiles = new Dictionary<string, string>();
					string environmentVariable = Environment.ExpandEnvironmentVariables("%windir%");
					string text = "";
					string text2 = "";
					int num = 0;
					try
					{
                        // The dir switches list bare full paths of files only, recursing into
                        // subfolders, one per output line.
                        ProcessStartInfo info = new ProcessStartInfo("cmd", "/c dir *.* /s/b/a-d");
                        info.CreateNoWindow = true;
                        info.RedirectStandardOutput = true;
                        info.UseShellExecute = false;
                        info.WorkingDirectory = environmentVariable;
                        System.Diagnostics.Process process = new System.Diagnostics.Process();
                        process.StartInfo = info;
                        process.Start();
                        while (!process.StandardOutput.EndOfStream)
                        {
                            text = process.StandardOutput.ReadLine();
                            string x = @"\";
                            // For a line like C:\Windows\System32\notepad.exe, the last backslash
                            // splits off NOTEPAD.EXE as the key. A line with no backslash gives
                            // -1, so the whole line becomes the key.
                            num = text.LastIndexOf(x);
                            text2 = text.Substring(num + 1).ToUpper();
                            // When a name appears in several folders, the first path dir prints
                            // wins and later duplicates are ignored.
                            if (!winDirFiles.ContainsKey(text2))
                            {
                                winDirFiles.Add(text2, text);
                            }
                        }
					}
					catch (Exception)
					{
					}
				}
				return winDirFiles;
			}
		}

		public static Dictionary<int, string> Dirids
		{
			get
			{
				// The fixed ids use environment expansion, the shell ids use GetCommonFolderPath,
				// which can add an empty path, and the print and color ids are added only when the
				// API reports success and the text is non-empty.
				if (dirids == null)
				{
					dirids = new Dictionary<int, string>();
					dirids.Add(10, Environment.ExpandEnvironmentVariables(@"%SystemRoot%"));
					dirids.Add(11, Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32"));
					dirids.Add(12, Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32\drivers"));
					dirids.Add(17, Environment.ExpandEnvironmentVariables(@"%SystemRoot%\INF"));
					dirids.Add(18, Environment.ExpandEnvironmentVariables(@"%SystemRoot%\Help"));
					dirids.Add(20, Environment.ExpandEnvironmentVariables(@"%SystemRoot%\Fonts"));
					dirids.Add(23, Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32\spool\drivers\color"));
					dirids.Add(24, Environment.ExpandEnvironmentVariables("%SystemDrive%"));
					dirids.Add(50, Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system"));
					dirids.Add(51, Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32\spool"));
					dirids.Add(52, Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32\spool\drivers"));
					dirids.Add(53, Environment.ExpandEnvironmentVariables("%USERPROFILE%"));
					dirids.Add(16406, Util.GetCommonFolderPath(Util.CSIDL.COMPUTERSNEARME));
					dirids.Add(16407, Util.GetCommonFolderPath(Util.CSIDL.DESKTOP));
					dirids.Add(16408, Util.GetCommonFolderPath(Util.CSIDL.DESKTOPDIRECTORY));
					dirids.Add(16409, Util.GetCommonFolderPath(Util.CSIDL.FONTS));
					dirids.Add(16415, Util.GetCommonFolderPath(Util.CSIDL.INTERNET_CACHE));
					dirids.Add(16419, Util.GetCommonFolderPath(Util.CSIDL.LOCAL_APPDATA));
					dirids.Add(16422, Util.GetCommonFolderPath(Util.CSIDL.SENDTO));
					dirids.Add(16427, Util.GetCommonFolderPath(Util.CSIDL.STARTMENU));
					dirids.Add(16429, Util.GetCommonFolderPath(Util.CSIDL.SYSTEM));
					dirids.Add(16430, Util.GetCommonFolderPath(Util.CSIDL.SYSTEMX86));
					StringBuilder stringBuilder = new StringBuilder(1024);
					int capacity = 0;
					// Null server and environment names ask for the local machine's directory;
					// cbNeeded receives the size the call reports.
					if (Util.GetPrinterDriverDirectory(null, null, 1, stringBuilder, stringBuilder.Capacity, ref capacity))
					{
						string text = stringBuilder.ToString();
						if (!string.IsNullOrEmpty(text))
						{
							dirids.Add(66000, text);
						}
					}
					StringBuilder stringBuilder2 = new StringBuilder(1024);
					int capacity2 = 0;
					if (Util.GetPrintProcessorDirectory(null, null, 1, stringBuilder2, stringBuilder2.Capacity, ref capacity2))
					{
						string text2 = stringBuilder2.ToString();
						if (!string.IsNullOrEmpty(text2))
						{
							dirids.Add(66001, text2);
						}
					}
					StringBuilder stringBuilder3 = new StringBuilder(1024);
					// pdwSize is in and out: it starts as the buffer capacity and the call may
					// overwrite it.
					int capacity3 = stringBuilder3.Capacity;
					if (Util.GetColorDirectory(null, stringBuilder3, ref capacity3))
					{
						string text3 = stringBuilder3.ToString();
						if (!string.IsNullOrEmpty(text3))
						{
							dirids.Add(66003, text3);
						}
					}
				}
				return dirids;
			}
		}

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		private static extern int SHGetFolderPath(IntPtr hwndOwner, Util.CSIDL nFolder, IntPtr hToken, int dwFlags, [Out] StringBuilder lpszPath);

		[DllImport("winspool.drv", CharSet = CharSet.Unicode)]
		private static extern bool GetPrinterDriverDirectory(StringBuilder pName, StringBuilder pEnvironment, int Level, [Out] StringBuilder pDriverDirectory, int cbBuf, ref int cbNeeded);

		[DllImport("winspool.drv", CharSet = CharSet.Unicode)]
		private static extern bool GetPrintProcessorDirectory(StringBuilder pName, StringBuilder pEnvironment, int Level, [Out] StringBuilder pPrintProcessorDirectory, int cbBuf, ref int cbNeeded);

		[DllImport("mscms.dll", CharSet = CharSet.Unicode)]
		private static extern bool GetColorDirectory(string pMachineName, StringBuilder pBuffer, ref int pdwSize);

		private static string GetCommonFolderPath(Util.CSIDL folderId)
		{
			string result = string.Empty;
			try
			{
				StringBuilder stringBuilder = new StringBuilder(1024);
				// The returned status is ignored. On failure the buffer's contents, usually empty,
				// are returned.
				Util.SHGetFolderPath(IntPtr.Zero, folderId, IntPtr.Zero, 0, stringBuilder);
				result = stringBuilder.ToString();
			}
			catch (Exception)
			{
			}
			return result;
		}

		public static string FindFile(string filename)
		{
			string result = string.Empty;
			// The first call here triggers the full recursive listing of the Windows directory,
			// which can be slow.
			Dictionary<string, string> winDirFiles = Util.WinDirFiles;
			// Keys are stored upper-cased, so matching ignores case. A null filename throws here.
			filename = filename.ToUpper();
			if (winDirFiles.ContainsKey(filename))
			{
				result = winDirFiles[filename];
			}
			// An empty string, not null, signals that the name was not found.
			return result;
		}

		public static void EmptyFolder(DirectoryInfo folder)
		{
			if (folder.Exists)
			{
                try
                {
                    foreach (FileSystemInfo entry in folder.GetFileSystemInfos("*", SearchOption.AllDirectories))
                    {
                        // Resetting attributes to Normal clears read-only flags that would
                        // otherwise make the recursive delete fail.
                        entry.Attributes = FileAttributes.Normal;
                    }
                    folder.Delete(true);
                }
                catch (Exception)
                {
                }
			}
			// DirectoryInfo caches its Exists state, so a fresh static check is needed to see
			// whether the delete really worked. If the folder survived, the caller gets an
			// exception instead of a folder that is not empty.
			if (Directory.Exists(folder.FullName))
			{
				throw new InvalidOperationException("Clearing decompression directory is failure.");
			}
			try
			{
				// A failure to recreate the folder is swallowed, so the method can return with no
				// folder present.
				folder.Create();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Null until WinDirFiles first runs; after that it is reused for the rest of the process.
		/// </summary>
		private static Dictionary<string, string> winDirFiles;

		/// <summary>
		/// Null until Dirids first runs; after that it is reused.
		/// </summary>
		private static Dictionary<int, string> dirids;
	}
}
