/*
 * Resolves Windows directories and file locations. Dirids lazily builds a map from numeric ids to
 * paths, using environment variables, SHGetFolderPath and the spooler and color-management APIs.
 * WinDirFiles lazily indexes every file under the Windows directory by upper-cased name, and
 * FindFile looks names up in that index. EmptyFolder deletes and recreates a directory. Both
 * caches are built on first access and then kept for the life of the process, without any locking.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Belrario.Driver.Backup
{
    public class Util
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, FolderId nFolder, IntPtr hToken, UInt32 dwFlags, [Out]
        StringBuilder pszPath);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode)]
        private static extern bool GetPrinterDriverDirectory(StringBuilder pName,
            StringBuilder pEnv,
            int Level,
            [Out] StringBuilder pDriverDirectory,
            int bufferSize,
            ref int pcbNeeded);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode)]
        private static extern bool GetPrintProcessorDirectory(StringBuilder pName,
            StringBuilder pEnv, int Level,
            [Out] StringBuilder outPath,
            int bufferSize,  ref int Length);

        [DllImport("mscms.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetColorDirectory(string pMachineName, System.Text.StringBuilder pBuffer, ref Int32 pdwSize);

        /// <summary>
        /// Any exception is swallowed and gives an empty string; the HRESULT from SHGetFolderPath
        /// is not checked, so the result is whatever text the buffer holds.
        /// </summary>
        private static string GetKnownFolderPath(FolderId folderId)
        {
            string result = string.Empty;

            try
            {
                // 1024 characters is more than MAX_PATH (260), the buffer size SHGetFolderPath
                // expects.
                var sb = new StringBuilder(1024);
                SHGetFolderPath(IntPtr.Zero, folderId, IntPtr.Zero, 0, sb);
                result = sb.ToString();
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Cache from bare file name (upper-cased, no directory) to full path; null until
        /// WinDirFiles is first read.
        /// </summary>
        private static Dictionary<string, string> _WinDirFiles;
        public static Dictionary<string, string> WinDirFiles
        {
            get
            {
                if (_WinDirFiles == null)
                {
                    _WinDirFiles = new Dictionary<string, string>();

                    var windir = Environment.ExpandEnvironmentVariables("%windir%");
                    string file, filename;
                    int lastIndex;
                    try
                    {
                        // Lists every file under %windir% recursively (/s) as full paths (/b),
                        // excluding directories (/a-d), one per line on the redirected standard
                        // output.
                        ProcessStartInfo startinfo = new ProcessStartInfo("cmd", "/c dir *.* /s/b/a-d");
                        startinfo.CreateNoWindow = true;
                        startinfo.RedirectStandardOutput = true;
                        startinfo.UseShellExecute = false;
                        startinfo.WorkingDirectory = windir;

                        Process p = new Process();
                        p.StartInfo = startinfo;
                        p.Start();
                        while (!p.StandardOutput.EndOfStream)
                        {
                            file = p.StandardOutput.ReadLine();
                            // Keeps the text after the last backslash; e.g.
                            // "C:\Windows\INF\oem1.inf" gives the key "OEM1.INF".
                            lastIndex = file.LastIndexOf("\\");
                            filename = file.Substring(lastIndex + 1).ToUpper();
                            // When a name occurs in several folders, only the first path that dir
                            // lists is kept.
                            if (!_WinDirFiles.ContainsKey(filename))
                            {
                                _WinDirFiles.Add(filename, file);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // If the listing fails part way, the entries read so far stay cached and are not
                // rebuilt on later calls, since _WinDirFiles is no longer null.
                return _WinDirFiles;
            }
        }

        /// <summary>
        /// Cache from numeric directory id to path, filled once by Dirids.
        /// </summary>
        private static Dictionary<int, string> _dirids;
        public static Dictionary<int, string> Dirids
        {
            get
            {
                if (_dirids == null)
                {
                    _dirids = new Dictionary<int, string>();
                    //基本环境变量
                    _dirids.Add(10, Environment.ExpandEnvironmentVariables("%SystemRoot%"));
                    _dirids.Add(11, Environment.ExpandEnvironmentVariables("%SystemRoot%\\system32"));
                    _dirids.Add(12, Environment.ExpandEnvironmentVariables("%SystemRoot%\\system32\\drivers"));
                    _dirids.Add(17, Environment.ExpandEnvironmentVariables("%SystemRoot%\\INF"));
                    _dirids.Add(18, Environment.ExpandEnvironmentVariables("%SystemRoot%\\Help"));
                    _dirids.Add(20, Environment.ExpandEnvironmentVariables("%SystemRoot%\\Fonts"));
                    _dirids.Add(23, Environment.ExpandEnvironmentVariables("%SystemRoot%\\system32\\spool\\drivers\\color"));
                    _dirids.Add(24, Environment.ExpandEnvironmentVariables("%SystemDrive%"));
                    _dirids.Add(50, Environment.ExpandEnvironmentVariables("%SystemRoot%\\system"));
                    _dirids.Add(51, Environment.ExpandEnvironmentVariables("%SystemRoot%\\system32\\spool"));
                    _dirids.Add(52, Environment.ExpandEnvironmentVariables("%SystemRoot%\\system32\\spool\\drivers"));
                    _dirids.Add(53, Environment.ExpandEnvironmentVariables("%USERPROFILE%"));
                    //高级环境变量
                    _dirids.Add(16406, GetKnownFolderPath(FolderId.CommonStartMenu));
                    // These shell-folder entries, and the one above, store whatever
                    // GetKnownFolderPath returns, so the id is present with an empty string when
                    // the lookup fails.
                    _dirids.Add(16407, GetKnownFolderPath(FolderId.CommonPrograms));
                    _dirids.Add(16408, GetKnownFolderPath(FolderId.CommonStartup));
                    _dirids.Add(16409, GetKnownFolderPath(FolderId.PublicDesktop));
                    _dirids.Add(16415, GetKnownFolderPath(FolderId.Favorites));
                    _dirids.Add(16419, GetKnownFolderPath(FolderId.ProgramData));
                    _dirids.Add(16422, GetKnownFolderPath(FolderId.ProgramFiles));
                    _dirids.Add(16427, GetKnownFolderPath(FolderId.ProgramFilesCommon));
                    _dirids.Add(16429, GetKnownFolderPath(FolderId.CommonTemplates));
                    _dirids.Add(16430, GetKnownFolderPath(FolderId.PublicDocuments));

                    StringBuilder pDriverDirectory = new StringBuilder(1024);
                    int pcbNeeded = 0;
                    // Null server and environment ask for the local machine's printer driver
                    // directory for the current environment; on failure or empty text, id 66000 is
                    // left out instead of being stored empty.
                    bool blnGetDriverDirectory = GetPrinterDriverDirectory(null, null, 1, pDriverDirectory, pDriverDirectory.Capacity, ref pcbNeeded);
                    if (blnGetDriverDirectory)
                    {
                        string prifile = pDriverDirectory.ToString();
                        if (!string.IsNullOrEmpty(prifile))
                        {
                            _dirids.Add(66000, prifile);
                        }
                    }

                    //FolderId.PRINTPROCESSOR
                    StringBuilder outPath = new StringBuilder(1024);
                    int pcbNeded = 0;
                    // Same pattern for the print processor directory: id 66001 is added only when
                    // the call succeeds with non-empty text.
                    bool procdir = GetPrintProcessorDirectory(null, null, 1, outPath, outPath.Capacity, ref pcbNeded);
                    if (procdir)
                    {
                        string prifile = outPath.ToString();
                        if (!string.IsNullOrEmpty(prifile))
                        {
                            _dirids.Add(66001, prifile);
                        }
                    }

                    //FolderId.COLOR
                    StringBuilder pBuffer = new StringBuilder(1024);
                    // GetColorDirectory receives the buffer size through pdwSize; id 66003 is
                    // added only on success with non-empty text.
                    Int32 pdwSize = pBuffer.Capacity;
                    bool blnColor = GetColorDirectory(null, pBuffer, ref pdwSize);
                    if (blnColor)
                    {
                        string prifile = pBuffer.ToString();
                        if (!string.IsNullOrEmpty(prifile))
                        {
                            _dirids.Add(66003, prifile);
                        }
                    }
                }
                return _dirids;
            }
        }

        /// <summary>
        /// 搜索文件
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string FindFile(string filename)
        {
            string result = string.Empty;

            var dict = WinDirFiles;
            // The lookup ignores case because both the keys and the query are upper-cased; the
            // first call triggers the full WinDirFiles scan, and a name that is not found gives an
            // empty string.
            filename = filename.ToUpper();
            if (dict.ContainsKey(filename))
            {
                result = dict[filename];
            }



            return result;
        }

        /// <summary>
        /// 清空目录
        /// </summary>
        /// <param name="folder"></param>
        public static void EmptyFolder(DirectoryInfo folder)
        {
            // Files are set to Normal first so read-only attributes do not block the recursive
            // delete.
            try
            {
                if (folder.Exists)
                {
                    foreach (FileInfo file in folder.GetFiles("*", SearchOption.AllDirectories))
                    {
                        file.Attributes = FileAttributes.Normal;
                    }
                    folder.Delete(true);
                }
            }
            catch (Exception)
            {
            }
            // Errors from deletion are swallowed, and success is judged only by whether the
            // directory still exists; if it does, the method throws instead of recreating it.
            if (Directory.Exists(folder.FullName))
            {
                throw new InvalidOperationException("Clearing decompression directory is failure.");
            }
            //重建
            folder.Create();
        }

    }
}
