/*
 * Models one installed INF file under %SystemRoot%\INF and answers which files a given install
 * section copies and to which directories. The constructor builds the path, opens an InfReader on
 * it and, when the file exists, builds the catalog list. Most properties parse lazily through that
 * reader on first access and cache the result in a backing field, so later reads return the same
 * object without rereading the file. SetSourceName needs CatalogList to be set, since it derives
 * SourceName from the catalog's driver files and fills CatalogFiles as it goes. DirConfig and
 * InstallFile parse single destination-directory and copy-list entries.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Belrario.Driver.Backup
{
    /// <summary>
    /// inf文件
    /// </summary>
    public class InfFile
    {
        /// <summary>
        /// inf文件解释器（InfReader InfFile）
        /// </summary>
        private InfReader infReader;

        /// <summary>
        /// inf文件对应的cat文件对象
        /// </summary>
        public CatalogFileList CatalogList;

        /// <summary>
        /// inf文件名，含扩展名
        /// 示例： "pnpcdhel.inf", "pnpcddrv.inf"
        /// </summary>
        public string Name;

        /// <summary>
        /// inf文件绝对路径
        /// 示例： "C:/WINDOWS/System32/DriverStore/oem/pnpcddrv.inf"
        /// </summary>
        public string Path;

        /// <summary>
        /// 对应文件在驱动光盘所在目录中的名称
        /// 示例： "Win7x64/pnpcddrv/pnpcddrv.inf"
        /// </summary>
        public string SourceName;

        /// <summary>
        /// [Install.Services] section 中安装参数含义
        /// 示例：v86partpnpcdex.Install
        /// </summary>
        public string InstallSection;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fileName">inf文件名</param>
        /// <param name="installSection">安装Section</param>
        public InfFile(string fileName, string installSection)
        {
            Name = fileName;
            // The path is always built under the expanded INF folder, whatever the file's other
            // locations; with SystemRoot C:\Windows and name oem12.inf it is
            // C:\Windows\INF\oem12.inf.
            Path = System.IO.Path.Combine(Environment.ExpandEnvironmentVariables("%SystemRoot%\\INF"), Name);
            InstallSection = installSection;
            infReader = new InfReader(Path);
            // CatalogList stays null when the INF is absent, so SetSourceName and other users of
            // CatalogList need the file to exist.
            if (Exists())
            {
                CatalogList = CatalogFileList.Create(this);
            }
        }

        /// <summary>
        /// inf文件是否存在
        /// </summary>
        /// <returns></returns>
        public bool Exists()
        {
            if (string.IsNullOrEmpty(Path)) return false;
            return File.Exists(Path);
        }

        /// <summary>
        /// 根据cat文件设置SourceName
        /// </summary>
        public void SetSourceName()
        {
            // Replaces CatalogFiles with the catalog's driver files. The first one with a
            // non-empty Path supplies the name: the stem of its SourceName plus .inf. For example,
            // Win7x64\pnpcddrv\pnpcddrv.cat gives pnpcddrv.inf, with the folder part dropped.
            _catalogFiles = CatalogList.ToDriverFile();
            foreach (DriverFile file in _catalogFiles)
            {
                if (!string.IsNullOrEmpty(file.Path))
                {
                    SourceName = System.IO.Path.GetFileNameWithoutExtension(file.SourceName) + ".inf";
                    break;
                }
            }

            // Falls back to the bare INF name only when no name was found and none was kept from
            // an earlier call.
            if (string.IsNullOrEmpty(SourceName))
            {
                SourceName = Name;
            }
        }

        /// <summary>
        /// 转换为DriverFile
        /// </summary>
        /// <returns></returns>
        public DriverFile ToDriverFile()
        {
            return new DriverFile(Name, Path, SourceName);
        }

        #region 目录

        /// <summary>
        /// 默认文件目录,格式为“ntamd64”，“ntamd64winxppro”等
        /// 如果为空，可在DestinationDirs指定文件所在目录。
        /// 如：[DestinationDirs] section指定
        /// Pnpcdhel.Copy=10,ntamd64winxppro
        /// </summary>
        private string _defaultDir;

        /// <summary>
        /// 默认文件目录
        /// </summary>
        public string DefaultDestDir
        {
            get
            {
                // A non-empty cached directory is returned at once. An empty result is not cached,
                // so a missing DefaultDestDir entry is looked up again on each read.
                if (!string.IsNullOrEmpty(_defaultDir)) return _defaultDir;

                _defaultDir = null;
                // A raw entry such as 12 or 10,ntamd64 is parsed by DirConfig and mapped to a real
                // folder through Util.Dirids. An id that table lacks gives null, and
                // HasDefaultDestDir then reports false.
                DirConfig config = DirConfig.Create(infReader.GetValue("DestinationDirs", "DefaultDestDir"));
                if (config != null)
                {
                    _defaultDir = config.ToPath();
                }
                return _defaultDir;
            }
        }

        /// <summary>
        /// 文件是否有默认文件目录
        /// </summary>
        public bool HasDefaultDestDir
        {
            get
            {
                return !string.IsNullOrEmpty(DefaultDestDir);
            }
        }

        /// <summary>
        /// 文件目录[DestinationDirs] section
        /// </summary>
        private Dictionary<string, string> _destinationDirs;

        /// <summary>
        /// 文件目录[DestinationDirs] section
        /// 键:driver files;值:driver files目录
        /// 示例：("pnpcdhel.Copy","ntamd64winxppro")
        /// </summary>
        public Dictionary<string, string> DestinationDirs
        {
            get
            {
                // Built once and cached even when empty, so a later change to the file is not
                // seen.
                if (_destinationDirs != null) return _destinationDirs;

                _destinationDirs = new Dictionary<string, string>();

                string value = infReader.GetSectionValue("[DestinationDirs]");
                using (StringReader sr = new StringReader(value))
                {
                    string str = sr.ReadLine();
                    while (str != null)
                    {
                        // Comments are stripped and one %token% is replaced from [Strings] before
                        // splitting, so a key written as a string variable resolves first. A line
                        // with three or more % signs makes GetStringVariantValue throw out of this
                        // getter.
                        str = infReader.RemoveComment(str).Trim();
                        str = infReader.GetStringVariantValue(str);

                        // DefaultDestDir is served by its own property, so it is left out of this
                        // dictionary.
                        if (string.IsNullOrEmpty(str) || str.StartsWith("DefaultDestDir"))
                        {
                            str = sr.ReadLine();
                            continue;
                        }

                        //设置[DestinationDirs]
                        //ex. pnpcdhel.Copy=10,ntamd64winxppro
                        string[] strs = str.Split('=');
                        // Only key=value lines count, and the first occurrence of a key wins. For
                        // example, pnpcdhel.Copy=10,ntamd64winxppro maps pnpcdhel.Copy to the
                        // folder for id 10 joined with ntamd64winxppro.
                        if (strs.Length > 1)
                        {
                            DirConfig config = DirConfig.Create(strs[1].Trim());
                            if (config != null && !_destinationDirs.ContainsKey(strs[0].Trim()))
                            {
                                // The value may be null when the id has no Dirids entry.
                                // HasDestinationDir treats that the same as a missing key.
                                _destinationDirs.Add(strs[0].Trim(), config.ToPath());
                            }
                        }

                        str = sr.ReadLine();
                    }
                }

                return _destinationDirs;
            }
        }

        /// <summary>
        /// 文件列表是否有驱动文件目录信息,如无使用[Version] 下的DefaultDestDir
        /// </summary>
        /// <param name="fileListSection"></param>
        /// <returns></returns>
        public bool HasDestinationDir(string fileListSection)
        {
            // Reading DestinationDirs here triggers the one-time parse of [DestinationDirs] on
            // first use.
            return DestinationDirs.ContainsKey(fileListSection) && !string.IsNullOrEmpty(DestinationDirs[fileListSection]);
        }


        /// <summary>
        /// 文件列表[SourceDisksFiles]
        /// </summary>
        private List<string> _sourceDisksFiles;

        /// <summary>
        /// 文件列表[SourceDisksFiles]
        /// </summary>
        public List<string> SourceDisksFiles
        {
            get
            {
                if (_sourceDisksFiles != null) return _sourceDisksFiles;

                _sourceDisksFiles = new List<string>();
                string value = infReader.GetSectionValue("[SourceDisksFiles]");
                using (StringReader sr = new StringReader(value))
                {
                    string str = sr.ReadLine();
                    while (str != null)
                    {
                        // Unlike DestinationDirs, no [Strings] substitution is applied to these
                        // lines.
                        str = infReader.RemoveComment(str).Trim();

                        if (string.IsNullOrEmpty(str))
                        {
                            str = sr.ReadLine();
                            continue;
                        }

                        // Only the text before '=' is kept, so ios86.dll=1,, gives ios86.dll.
                        // SaftAdd drops empty names and repeats.
                        string[] strs = str.Split('=');

                        //ios86.dll 为安装文件名
                        SaftAdd(_sourceDisksFiles, strs[0].Trim());

                        str = sr.ReadLine();
                    }
                }

                return _sourceDisksFiles;
            }
        }

        #endregion

        #region [Version]参数

        /// <summary>
        /// CatalogFileName对象
        /// </summary>
        private Dictionary<string, string> _catalogFileName;

        /// <summary>
        /// 获取CatalogFileName对象
        /// </summary>
        public Dictionary<string, string> CatalogFileName
        {
            get
            {
                if (_catalogFileName != null) return _catalogFileName;

                _catalogFileName = new Dictionary<string, string>();

                string fileName;
                // One [Version] key is read per platform suffix in
                // CatalogFile.PlatformExtensionList, with the key name produced by
                // CatalogFile.GetKeyInINF. Platforms without an entry are left out, so the
                // dictionary may be empty.
                foreach (string key in CatalogFile.PlatformExtensionList)
                {
                    fileName = infReader.GetValue("Version", CatalogFile.GetKeyInINF(key));
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        _catalogFileName.Add(key, fileName);
                    }
                }

                return _catalogFileName;
            }
        }

        /// <summary>
        /// LayoutFile对象
        /// </summary>
        private List<string> _layoutFileName;

        /// <summary>
        /// 获取LayoutFile对象
        /// </summary>
        public List<string> LayoutFileName
        {
            get
            {
                if (_layoutFileName != null) return _layoutFileName;

                _layoutFileName = new List<string>();

                string fileName = infReader.GetValue("Version", "LayoutFile");
                if (!string.IsNullOrEmpty(fileName))
                {
                    // A comma list such as layout.inf, layout1.inf becomes two trimmed entries.
                    _layoutFileName.AddRange(Array.ConvertAll(fileName.Split(','), f => f.Trim()));
                }

                return _layoutFileName;
            }
        }


        /// <summary>
        /// IncludeFile对象
        /// </summary>
        private List<string> _includeFileName;

        /// <summary>
        /// 获取IncludeFile对象
        /// </summary>
        public List<string> IncludeFileName
        {
            get
            {
                if (_includeFileName != null) return _includeFileName;

                _includeFileName = new List<string>();

                // Include is read from the install section rather than [Version], and split the
                // same way as LayoutFile.
                string fileName = infReader.GetValue(InstallSection, "Include");
                if (!string.IsNullOrEmpty(fileName))
                {
                    _includeFileName.AddRange(Array.ConvertAll(fileName.Split(','), f => f.Trim()));
                }

                return _includeFileName;
            }
        }

       
        /// <summary>
        /// CopyFileName[@filename]
        /// </summary>
        private List<string> _copyFileName;

        /// <summary>
        /// CopyFileName[@filename]
        /// </summary>
        public List<string> CopyFileName
        {
            get
            {
                if (_copyFileName != null) return _copyFileName;

                _copyFileName = new List<string>();

                // GetValueEx joins all CopyFiles lines of the section with commas, so several
                // CopyFiles directives form one list. Only @ entries name a single file directly;
                // the @ is stripped, so @pnpcddrv.sys gives pnpcddrv.sys. Section-name entries are
                // handled by CopyFileListSection.
                string copyfiles = infReader.GetValueEx(InstallSection, "CopyFiles");
                if (!string.IsNullOrEmpty(copyfiles))
                { 
                    foreach (string str in copyfiles.Split(','))
                    {
                        if (str.Trim().StartsWith("@"))
                        {
                            SaftAdd(_copyFileName, str.Trim().Substring(1));
                        }
                    }
                }

                // The matching .CoInstallers section is scanned the same way, and SaftAdd keeps
                // each name only once across both sections.
                copyfiles = infReader.GetValueEx(InstallSection + ".CoInstallers", "CopyFiles");
                if (!string.IsNullOrEmpty(copyfiles))
                {
                    foreach (string str in copyfiles.Split(','))
                    {
                        if (str.Trim().StartsWith("@"))
                        {
                            SaftAdd(_copyFileName, str.Trim().Substring(1));
                        }
                    }
                }

                return _copyFileName;
            }
        }

        /// <summary>
        /// CopyFileName[fileListSection] Dictionary索引
        /// </summary>
        private Dictionary<string, List<InstallFile>> _copyFileListSection;

        /// <summary>
        /// CopyFileName[fileListSection] Dictionary索引
        /// </summary>
        public Dictionary<string, List<InstallFile>> CopyFileListSection
        {
            get
            {
                if (_copyFileListSection != null) return _copyFileListSection;

                _copyFileListSection = new Dictionary<string, List<InstallFile>>();

                // Entries without @ name file-list sections. Each is parsed once by GetFileList
                // and keyed by its trimmed name, so a section named in both the install and
                // .CoInstallers sections appears once.
                string copyfiles = infReader.GetValueEx(InstallSection, "CopyFiles");
                if (!string.IsNullOrEmpty(copyfiles))
                {
                    foreach (string str in copyfiles.Split(','))
                    {
                        if (!string.IsNullOrEmpty(str) && !str.Trim().StartsWith("@") && !_copyFileListSection.ContainsKey(str.Trim()))
                        {
                            _copyFileListSection.Add(str.Trim(), GetFileList(str.Trim()));
                        }
                    }
                }

                copyfiles = infReader.GetValueEx(InstallSection + ".CoInstallers", "CopyFiles");
                if (!string.IsNullOrEmpty(copyfiles))
                {
                    foreach (string str in copyfiles.Split(','))
                    {
                        if (!string.IsNullOrEmpty(str) && !str.Trim().StartsWith("@") && !_copyFileListSection.ContainsKey(str.Trim()))
                        {
                            _copyFileListSection.Add(str.Trim(), GetFileList(str.Trim()));
                        }
                    }
                }

                return _copyFileListSection;
            }
        }

        /// <summary>
        /// 获取指定Section的文件列表
        /// </summary>
        /// <param name="fileListSection"></param>
        /// <returns></returns>
        private List<InstallFile> GetFileList(string fileListSection)
        {
            List<InstallFile> list = new List<InstallFile>();

            // For pnpcdhel.Copy this reads [pnpcdhel.Copy]. A missing section gives empty text and
            // an empty list, and each remaining non-comment line becomes one InstallFile.
            string value = infReader.GetSectionValue("[" + fileListSection + "]");
            using (StringReader sr = new StringReader(value))
            {
                string str = sr.ReadLine();
                while (str != null)
                {
                    str = infReader.RemoveComment(str).Trim();
                    if (string.IsNullOrEmpty(str))
                    {
                        str = sr.ReadLine();
                        continue;
                    }

                    // Substitution runs after comment removal, so a ; inside a [Strings] value is
                    // not cut off here.
                    str = infReader.GetStringVariantValue(str);

                    list.Add(InstallFile.Create(str));

                    str = sr.ReadLine();
                }
            }

            return list;
        }

        #endregion

        #region [Install.Services] Section , [Install]下参数(ConfigFile、DataFile、DriverFile、HelpFile等)
            
        /// <summary>
        /// PrinterFileName
        /// </summary>
        private List<string> _printerFileName;

        /// <summary>
        /// 获取PrinterFileName
        /// </summary>
        public List<string> PrinterFileName
        {
            get
            {
                if (_printerFileName != null) return _printerFileName;

                _printerFileName = new List<string>();

                // GetValue returns only the first occurrence of each key and an empty string when
                // the key is absent. SaftAdd skips empties and repeats, so the list holds at most
                // eight distinct names from the install section and its .CoInstallers section.
                SaftAdd(_printerFileName, infReader.GetValue(InstallSection, "ConfigFile"));
                SaftAdd(_printerFileName, infReader.GetValue(InstallSection, "DataFile"));
                SaftAdd(_printerFileName, infReader.GetValue(InstallSection, "DriverFile"));
                SaftAdd(_printerFileName, infReader.GetValue(InstallSection, "HelpFile"));

                SaftAdd(_printerFileName, infReader.GetValue(InstallSection + ".CoInstallers", "ConfigFile"));
                SaftAdd(_printerFileName, infReader.GetValue(InstallSection + ".CoInstallers", "DataFile"));
                SaftAdd(_printerFileName, infReader.GetValue(InstallSection + ".CoInstallers", "DriverFile"));
                SaftAdd(_printerFileName, infReader.GetValue(InstallSection + ".CoInstallers", "HelpFile"));

                return _printerFileName;
            }
        }

        #endregion

        /// <summary>
        /// 将file加入list
        /// </summary>
        /// <param name="list"></param>
        /// <param name="value"></param>
        private void SaftAdd(List<string> list, string value)
        {
            // Rejects empty names and exact repeats. The comparison is case-sensitive, so Foo.sys
            // and foo.sys are both kept.
            if (!string.IsNullOrEmpty(value) && !list.Contains(value))
            {
                list.Add(value);
            }
        }


        /// <summary>
        /// DriverFile文件列表
        /// </summary>
        private List<DriverFile> _catalogFiles;

        /// <summary>
        /// DriverFile文件列表
        /// </summary>
        public List<DriverFile> CatalogFiles
        {
            // Null until SetSourceName has run.
            get { return _catalogFiles; }
        }

        #region structure

        /// <summary>
        /// 目录
        /// </summary>
        private class DirConfig
        {
            internal int DirId;
            internal string SubDir;

            /// <summary>
            /// 创建目录对象
            /// </summary>
            /// <param name="dirCfg">示例：17 或者 10,ntamd64winxppro</param>
            /// <returns></returns>
            internal static DirConfig Create(string dirCfg)
            {
                // Returns null for empty input. Otherwise the field before the first comma must
                // parse as an integer, or Convert.ToInt32 throws. For example, 10,ntamd64winxppro
                // gives DirId 10 and SubDir ntamd64winxppro, while 12 gives DirId 12 and a null
                // SubDir.
                DirConfig dir = null;
                if (!string.IsNullOrEmpty(dirCfg))
                {
                    dir = new DirConfig();
                    string[] strs = dirCfg.Split(',');
                    dir.DirId = Convert.ToInt32(strs[0]);
                    if (strs.Length > 1)
                    {
                        dir.SubDir = strs[1];
                    }
                }
                return dir;
            }

            internal string ToPath()
            {
                string root;
                // An id missing from Util.Dirids leaves root null, so the subdirectory is not
                // appended and ToPath returns null.
                Util.Dirids.TryGetValue(DirId, out root);
                if (!string.IsNullOrEmpty(root) && !string.IsNullOrEmpty(SubDir))
                {
                    root = System.IO.Path.Combine(root, SubDir);
                }
                return root;
            }
        }

        /// <summary>
        /// 文件列表
        /// </summary>
        public class InstallFile
        {
            /// <summary>
            /// copy files复制到目的位置的文件名
            /// 格式：
            /// &lt;destinationfilename&gt;[,&lt;sourcefilename&gt;][,&lt;filecopyflags&gt;[,&lt;asyncflags&gt;]]
            /// &lt;destinationfilename&gt;[=&lt;sourcefilename&gt;]
            /// 
            /// ex 1:这种格式仅对WDM驱动有效，文件会被复制到目标系统填充到根目录中。
            /// filewithdestinationfilename
            /// 
            /// ex 2:如果除文件名外是确定的，那么可以使用这种格式在任何环境下复制文件
            /// destphysfilename=srcphysfilename
            /// </summary>
            public string DestinationFileName;

            /// <summary>
            /// copy files源文件名
            /// </summary>
            public string SourceFileName;

            /// <summary>
            /// Instances come only from Create.
            /// </summary>
            private InstallFile() { }

            /// <summary>
            /// Splits one copy-list line at commas: the first field is the destination name and the
            /// second, if present, the source name; later flag fields are ignored. For example,
            /// pnpcddrv.sys,pnpcddrv.sy_,0x2 gives destination pnpcddrv.sys and source
            /// pnpcddrv.sy_. A line written as dest=src is not split at '=' and is kept whole as
            /// the destination.
            /// </summary>
            internal static InstallFile Create(string fileItem)
            {
                string[] facts = fileItem.Split(',');
                InstallFile file = new InstallFile();
                file.DestinationFileName = facts[0].Trim();
                if (facts.Length > 1)
                {
                    file.SourceFileName = facts[1].Trim();
                }
                return file;
            }
        }
        #endregion
    }
}
