/*
 * Models one installed INF file in %SystemRoot%\INF for a chosen install section, and reads its
 * sections through an InfParser built in the constructor. Most properties parse their section on
 * first access and keep the result in a backing field, so later reads return the same collection
 * even if the file changes on disk. Directory entries are resolved from dirid[,subdir] pairs by
 * the nested InstallDirInfo, and file-list sections become InstallFile pairs. CatalogList exists
 * only when the file existed at construction, and SetSourceName must run after that before
 * CatalogFiles or SourceName hold anything.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Belrario.Driver.Core.Tools.Common
{
    public class InfFile
    {
        /// <summary>
        /// Built once from Path in the constructor, even when the file is missing; every section
        /// read below goes through it.
        /// </summary>
        private InfParser infParser;
        /// <summary>
        /// Null when the file did not exist at construction; SetSourceName uses it without a check.
        /// </summary>
        public CatalogFileList CatalogList;
        public string Name;
        public string Path;
        /// <summary>
        /// Set only by SetSourceName and null until then.
        /// </summary>
        public string SourceName;
        /// <summary>
        /// Section used for CopyFiles, Include and the printer keys; the same name with
        /// ".CoInstallers" appended is read as a second source.
        /// </summary>
        public string InstallSection;

        private string defaultDestDir;
        public string DefaultDestDir
        {
            get
            {
                // Only a non-empty result is cached, so when the INF gives no usable
                // DefaultDestDir the [DestinationDirs] lookup is repeated on every read.
                if (!string.IsNullOrEmpty(defaultDestDir))
                    return defaultDestDir;
                defaultDestDir = null;
                string destinationDirs = infParser.GetValue("DestinationDirs", "DefaultDestDir");
                // Null when the key is missing or empty; a value such as "12,drivers" yields DirID
                // 12 and SubDir "drivers", and GetPath maps the ID through Util.Dirids.
                InstallDirInfo info = InstallDirInfo.GetInstallDirInfo(destinationDirs);
                if (info != null)
                    defaultDestDir = info.GetPath();
                return defaultDestDir;
            }
        }

        public bool HasDefaultDestDir
        {
            get { return !string.IsNullOrEmpty(DefaultDestDir); }
        }

        private Dictionary<string, string> destinationDirs;
        public Dictionary<string, string> DestinationDirs
        {
            get
            {
                if (destinationDirs != null)
                    return destinationDirs;
                // Maps each file-list section name to its resolved directory, e.g. "MyCopy =
                // 12,drivers" gives key "MyCopy"; the DefaultDestDir line is left to the
                // DefaultDestDir property.
                destinationDirs = new Dictionary<string, string>();
                using (StringReader sr = new StringReader(infParser.GetSection("[DestinationDirs]")))
                {
                    string line = sr.ReadLine();
                    while (line != null)
                    {
                        line = infParser.DelComment(line).Trim();
                        line = infParser.DelExtAttr(line);
                        // Blank lines and the DefaultDestDir entry are skipped; both branches
                        // advance the reader, so the loop ends after the section's last line.
                        if (!string.IsNullOrEmpty(line) && !line.StartsWith("DefaultDestDir"))
                        {
                            string[] dest = line.Split('=');
                            if (dest.Length > 1)
                            {
                                InstallDirInfo info = InstallDirInfo.GetInstallDirInfo(dest[1].Trim());
                                // The first entry for a section name wins. An entry with an empty
                                // value is dropped, but one whose DirID is not in Util.Dirids is
                                // still stored with a null path.
                                if (info != null && !destinationDirs.ContainsKey(dest[0].Trim()))
                                    destinationDirs.Add(dest[0].Trim(), info.GetPath());
                            }
                            line = sr.ReadLine();
                        }
                        else
                            line = sr.ReadLine();
                    }
                }
                return destinationDirs;
            }
        }

        public bool HasDestinationDir(string fileListSection)
        {
            // True only for a section whose entry resolved to a non-empty path, so unknown DirIDs
            // report false.
            return DestinationDirs.ContainsKey(fileListSection) && !string.IsNullOrEmpty(DestinationDirs[fileListSection]);
        }

        private List<string> sourceDisksFiles;
        public List<string> SourceDisksFiles
        {
            get
            {
                if (sourceDisksFiles != null)
                    return sourceDisksFiles;
                sourceDisksFiles = new List<string>();
                using (StringReader sr = new StringReader(infParser.GetSection("[SourceDisksFiles]")))
                {
                    string line = sr.ReadLine();
                    while (line != null)
                    {
                        line = infParser.DelComment(line).Trim();
                        if (string.IsNullOrEmpty(line))
                            line = sr.ReadLine();
                        else
                        {
                            // Only the name left of '=' is kept, e.g. "mydrv.sys = 1,," adds
                            // "mydrv.sys"; a line without '=' is kept whole.
                            string[] s = line.Split('=');
                            AddFileName(sourceDisksFiles, s[0].Trim());
                            line = sr.ReadLine();
                        }
                    }
                }
                return sourceDisksFiles;
            }
        }

        private Dictionary<string, string> catalogFileName;
        public Dictionary<string, string> CatalogFileName
        {
            get
            {
                if (catalogFileName != null)
                    return catalogFileName;
                catalogFileName = new Dictionary<string, string>();
                foreach (string platformExt in CatalogFile.PlatformExtensionList)
                {
                    // Key names per platform come from CatalogFile.GetKeyInINF and are read from
                    // [Version]; platforms with no value get no entry, so the dictionary can be
                    // empty.
                    string filename = CatalogFile.GetKeyInINF(platformExt);
                    string value = infParser.GetValue("Version", filename);
                    if(!string.IsNullOrEmpty(value))
                        catalogFileName.Add(platformExt, value);
                }
                return catalogFileName;
            }
        }

        private List<string> layoutFileName;
        public List<string> LayoutFileName
        {
            get
            {
                if (layoutFileName != null)
                    return layoutFileName;
                layoutFileName = new List<string>();
                string files = infParser.GetValue("Version", "LayoutFile");
                if (!string.IsNullOrEmpty(files))
                    layoutFileName.AddRange(Array.ConvertAll(files.Split(','), f => f.Trim()));
                return layoutFileName;
            }
        }

        private List<string> includeFileName;
        public List<string> IncludeFileName
        {
            get
            {
                if (includeFileName != null)
                    return includeFileName;
                includeFileName = new List<string>();
                // Read from the install section itself only; the .CoInstallers section is not
                // consulted here.
                string files = infParser.GetValue(InstallSection, "Include");
                if (!string.IsNullOrEmpty(files))
                    includeFileName.AddRange(Array.ConvertAll(files.Split(','), f => f.Trim()));
                return includeFileName;
            }
        }

        private List<string> copyFileName;
        public List<string> CopyFileName
        {
            get
            {
                if (copyFileName != null)
                    return copyFileName;
                copyFileName = new List<string>();
                string files = infParser.GetFullValue(InstallSection, "CopyFiles");
                if (!string.IsNullOrEmpty(files))
                {
                    foreach (string file in files.Split(','))
                    {
                        // An entry starting with '@' names a single file, and the text after '@'
                        // is kept: "@mydrv.sys, MyCopy" yields only "mydrv.sys". Other entries are
                        // file-list sections, handled by CopyFileListSection.
                        if (file.Trim().StartsWith("@"))
                            AddFileName(copyFileName, file.Trim().Substring(1));
                    }
                }
                // Entries from the .CoInstallers section go into the same list, with AddFileName
                // dropping names already present.
                string coInstallerFile = infParser.GetFullValue(InstallSection + ".CoInstallers", "CopyFiles");
                if (!string.IsNullOrEmpty(coInstallerFile))
                {
                    foreach (string file in coInstallerFile.Split(','))
                    {
                        if (file.Trim().StartsWith("@"))
                            AddFileName(copyFileName, file.Trim().Substring(1));
                    }
                }
                return copyFileName;
            }
        }

        private Dictionary<string, List<InstallFile>> copyFileListSection;
        public Dictionary<string, List<InstallFile>> CopyFileListSection
        {
            get
            {
                if (copyFileListSection != null)
                    return copyFileListSection;
                // Maps each file-list section named in CopyFiles (entries without '@') to the
                // InstallFile pairs read from it; the install section is read before
                // .CoInstallers, and a name already present is not parsed again.
                copyFileListSection = new Dictionary<string, List<InstallFile>>();
                string list = infParser.GetFullValue(InstallSection, "CopyFiles");
                if (!string.IsNullOrEmpty(list))
                {
                    foreach (string file in list.Split(','))
                    {
                        if (string.IsNullOrEmpty(file) || file.Trim().StartsWith("@"))
                            continue;
                        if (!copyFileListSection.ContainsKey(file.Trim()))
                            copyFileListSection.Add(file.Trim(), GetListSectionFiles(file.Trim()));
                    }
                }
                string coInstallerList = infParser.GetFullValue(InstallSection + ".CoInstallers", "CopyFiles");
                if (!string.IsNullOrEmpty(coInstallerList))
                {
                    foreach (string file in coInstallerList.Split(','))
                    {
                        if (string.IsNullOrEmpty(file) || file.Trim().StartsWith("@"))
                            continue;
                        if (!copyFileListSection.ContainsKey(file.Trim()))
                            copyFileListSection.Add(file.Trim(), GetListSectionFiles(file.Trim()));
                    }
                }
                return copyFileListSection;
            }
        }

        /// <summary>
        /// Turns each non-blank line of the named section into an InstallFile; an empty section
        /// gives an empty list.
        /// </summary>
        private List<InstallFile> GetListSectionFiles(string listSection)
        {
            List<InstallFile> list = new List<InstallFile>();
            using (StringReader sr = new StringReader(infParser.GetSection("[" + listSection + "]")))
            {
                string line = sr.ReadLine();
                while (line != null)
                {
                    line = infParser.DelComment(line).Trim();
                    if (string.IsNullOrEmpty(line))
                        line = sr.ReadLine();
                    else
                    {
                        // Comment removal runs before the blank-line test, so comment-only lines
                        // are skipped rather than added as empty entries.
                        line = infParser.DelExtAttr(line);
                        list.Add(InstallFile.GetInstance(line));
                        line = sr.ReadLine();
                    }
                }
            }
            return list;
        }

        private List<string> printerFileName;
        public List<string> PrinterFileName
        {
            get
            {
                if (printerFileName != null)
                    return printerFileName;
                printerFileName = new List<string>();
                // Collects ConfigFile, DataFile, DriverFile and HelpFile, first from the install
                // section and then from its .CoInstallers section; missing keys and repeats are
                // dropped, leaving at most eight names.
                AddFileName(printerFileName, infParser.GetValue(InstallSection, "ConfigFile"));
                AddFileName(printerFileName, infParser.GetValue(InstallSection, "DataFile"));
                AddFileName(printerFileName, infParser.GetValue(InstallSection, "DriverFile"));
                AddFileName(printerFileName, infParser.GetValue(InstallSection, "HelpFile"));

                AddFileName(printerFileName, infParser.GetValue(InstallSection + ".CoInstallers", "ConfigFile"));
                AddFileName(printerFileName, infParser.GetValue(InstallSection + ".CoInstallers", "DataFile"));
                AddFileName(printerFileName, infParser.GetValue(InstallSection + ".CoInstallers", "DriverFile"));
                AddFileName(printerFileName, infParser.GetValue(InstallSection + ".CoInstallers", "HelpFile"));
       
                return printerFileName;
            }
        }

        private void AddFileName(List<string> list, string filename)
        {
            // Keeps first-seen order and ignores null, empty and exactly equal names; the check is
            // case-sensitive, so "A.sys" and "a.sys" both stay.
            if(!string.IsNullOrEmpty(filename) && !list.Contains(filename))
                list.Add(filename);
        }
        
        /// <summary>
        /// The following files are catalog files for the INF file.
        /// If the INF file references catalog files, 
        /// this member lists the paths the referenced catalog files on the local computer that contains the INF file. 
        /// </summary>
        private List<ToolsDriverFile> catalogFiles;
        public List<ToolsDriverFile> CatalogFiles
        {
            // Null until SetSourceName has run.
            get { return catalogFiles; } 
        }
        
        public InfFile(string fileName, string installSection)
        {
            Name = fileName;
            // The INF is looked up by name in the Windows INF folder; Path.Combine returns
            // fileName unchanged if it is already a rooted path.
            Path = System.IO.Path.Combine(Environment.ExpandEnvironmentVariables("%SystemRoot%\\INF"), Name);
            InstallSection = installSection;
            this.infParser = new InfParser(Path);
            // CatalogList stays null for a missing file.
            if (Exists())
                CatalogList = CatalogFileList.Create(this);
        }

        public bool Exists()
        {
            if(string.IsNullOrEmpty(Path))
                return false;
            return File.Exists(Path);
        }

        public void SetSourceName()
        {
            // Needs CatalogList, so it may only be called when Exists() was true at construction;
            // it also fills the list returned by CatalogFiles.
            catalogFiles = CatalogList.ToDriverFile();
            foreach (ToolsDriverFile cat in catalogFiles)
            {
                if (!string.IsNullOrEmpty(cat.Path)) 
                {
                    // The first catalog with a local path decides the name: a SourceName of
                    // "mydrv.cat" gives "mydrv.inf".
                    SourceName = System.IO.Path.GetFileNameWithoutExtension(cat.SourceName) + ".inf";
                    break;
                }
            }
            // With no such catalog, the installed file name is used.
            if (string.IsNullOrEmpty(SourceName))   
            {
                SourceName = Name;
            }
        }

        public ToolsDriverFile ToDriverFile()
        {
            // SourceName is null here unless SetSourceName ran first.
            return new ToolsDriverFile(Name, Path, SourceName);
        }

        #region Install File
        /// <summary>
        /// One line of a file-list section: destination name first, then an optional source name.
        /// </summary>
        public class InstallFile
        {
            public string DestinationFileName;

            public string SourceFileName;

            /// <summary>
            /// Private, so instances come only from GetInstance.
            /// </summary>
            private InstallFile()
            {

            }

            internal static InstallFile GetInstance(string installFile)
            {
                string[] files=installFile.Split(',');
                InstallFile inf = new InstallFile();
                inf.DestinationFileName = files[0].Trim();
                // Fields after the second are ignored; a line without a comma, such as
                // "mydrv.sys", sets only DestinationFileName and leaves SourceFileName null.
                if(files.Length>1)
                    inf.SourceFileName = files[1].Trim();
                return inf;
            }
        }
        #endregion

        #region InstallDirs

        private class InstallDirInfo
        {
            internal int DirID;
            internal string SubDir;

            internal static InstallDirInfo GetInstallDirInfo(string dir)
            {
                InstallDirInfo dirinfo = null;
                if (!string.IsNullOrEmpty(dir))
                {
                    dirinfo = new InstallDirInfo();
                    string[] infos = dir.Split(',');
                    // Convert.ToInt32 accepts surrounding spaces but throws FormatException for a
                    // non-numeric DirID, and that exception reaches the property reading the INF.
                    dirinfo.DirID = Convert.ToInt32(infos[0]);
                    if (infos.Length > 1)
                        dirinfo.SubDir = infos[1];
                }
                return dirinfo;
            }

            internal string GetPath()
            {
                string path;
                // An unknown DirID leaves path null; a SubDir is appended only when the DirID
                // resolved.
                Util.Dirids.TryGetValue(DirID, out path);
                if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(SubDir))
                {
                    // Overwrites SubDir with its cleaned form, so repeated calls give the same
                    // result.
                    SubDir = GetValidDir(SubDir);
                    path = System.IO.Path.Combine(path, SubDir);
                }
                return path;
            }

            public string GetValidDir(string dir)
            {
                char[] cs = System.IO.Path.GetInvalidFileNameChars(); 
                StringBuilder sb = new StringBuilder(dir);
                foreach (char c in cs)
                {
                    // Every character invalid in a file name is removed except the backslash, so
                    // nested paths like "a\b" survive while quotes and slashes are stripped: a
                    // quoted "drivers" becomes drivers.
                    if (!c.ToString().Equals("\\"))
                        sb.Replace(c.ToString(), string.Empty);  
                }
                return sb.ToString();
            }
        }

        #endregion
    }
}
