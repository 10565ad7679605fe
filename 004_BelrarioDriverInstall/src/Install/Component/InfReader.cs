/*
 * Reads values from a Windows INF file: single key lookups go through the Win32
 * GetPrivateProfileString, while section scans read the file line by line. Values lose a trailing
 * ';' comment, have one %token% replaced from the [Strings] section, and lose enclosing quotes.
 * GetInstallSectionCopyFiles ties these together. It gathers the CopyFiles entries of an install
 * section and its .CoInstallers section and expands file-list sections. It then fills each
 * InstallFile's disk id, subfolder, tag or cab name and disk path from SourceDisksFiles and
 * SourceDisksNames, preferring the architecture-specific sections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Belrario.Driver.Core.Install;

namespace Belrario.DriverInstall.Install.Component
{
    internal class InfReader
    {
        private string path;

        public InfReader(string infFilePath)
        {
            this.path = infFilePath;
        }

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filapath);
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Reads at most 254 characters, since the 255-character buffer includes the terminator,
        /// and a missing key yields an empty string. The comment is cut before % substitution, and
        /// quotes are removed last. For example, 'Desc = %DevName% ; note' with DevName = "Pad"
        /// under [Strings] returns Pad.
        /// </summary>
        public string GetValue(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", temp, 255, path);
            string value = temp.ToString();
            value = RemoveComment(value);
            value = GetStringVariantValue(value);
            value = RemoveQuotes(value.Trim());
            return value;
        }
		
		/// <summary>
		/// Returns the trimmed, non-comment lines of the first section whose header starts with
		/// [name], ignoring case and leading spaces, one per line. It stops at the next line
		/// starting with '[', and returns an empty string if the section is absent.
		/// </summary>
		public string GetSectionValue(string sectionName)
		{
			sectionName= "[" + sectionName + "]";
			StringBuilder sb=new StringBuilder();	
			using (StreamReader sr = new StreamReader(new FileStream(this.path, FileMode.Open, FileAccess.Read, FileShare.Read)))
			{
            	string line = sr.ReadLine();
                while (line != null)
                {
                    if (line.Trim().StartsWith(sectionName, StringComparison.OrdinalIgnoreCase))
                    {
                        line = sr.ReadLine();
                        while (line!=null&&!line.Trim().StartsWith("["))
						{
                            if (!string.IsNullOrEmpty(line)&&!line.Trim().StartsWith(";"))
                            {
                                sb.AppendLine(line.Trim());
                            }
							line = sr.ReadLine();  
						}
						break;
                    }
                    line = sr.ReadLine();
                }
			}
			return sb.ToString();
		}

        
        public bool IsDeviceInf()
        {
            // A file counts as a device INF when it has a [Manufacturer] section.
            return this.ExistSection("Manufacturer");
        }
        
        /// <summary>
        /// Substitutes only when there are exactly two '%' signs: 'a %X% b' becomes 'a' + the
        /// [Strings] value of X + 'b', with the outer parts trimmed. Other strings come back
        /// unchanged. Because the lookup goes through GetValue, a token inside the looked-up value
        /// is substituted as well.
        /// </summary>
        public string GetStringVariantValue(string str)
        {
            if (str.Contains("%"))
            {
                string[] strs = str.Split('%');
                if (strs.Length == 3)
                {
                    return strs[0].Trim() + this.GetValue("Strings", strs[1]) + strs[2].Trim();
                }
            }
            return str;
        }
		
		public string RemoveQuotes(string val)
        {
            // Removes a single pair of enclosing quotes and trims the text inside them.
            if (val.StartsWith("\"")&&val.EndsWith("\""))
            {
                val = val.Substring(1, val.Length-2).Trim();
            }
            return val;
        }

        /// <summary>
        /// Cuts at the first ';' wherever it appears and trims the result in either case.
        /// </summary>
        public string RemoveComment(string str)
        {
            if (str.Contains(";"))
            {
                return str.Substring(0, str.IndexOf(";")).Trim();
            }
            return str.Trim();
        }

        public bool ExistSection(string sectionName)
        {
			bool exist=false;
            sectionName= "[" + sectionName + "]";
        	using (StreamReader sr = new StreamReader(new FileStream(this.path, FileMode.Open, FileAccess.Read, FileShare.Read)))
			{
            	string line = sr.ReadLine();
                while (line != null)
                {
                    // Unlike GetSectionValue, this check does not trim, so the header must start
                    // at the very beginning of the line to be found.
                    if (line.StartsWith(sectionName, StringComparison.OrdinalIgnoreCase))
                    {
                        exist=true;
                        break;
                    }
                    line = sr.ReadLine();
                }
			}
			return exist;
        }

        /// <summary>
        /// Collects every value whose key matches ignoring case, since INF sections can repeat a
        /// key, and joins them with commas. For example, 'CopyFiles=A,B' and 'CopyFiles=C' give
        /// 'A,B,C'. Only the text between the first and second '=' is kept.
        /// </summary>
        private string GetAllValueSameKey(string sectionName, string key)
        {
			string sectionNameInFile="[" + sectionName + "]";
        	List<string> values=new List<string>();
        	using(StreamReader sr = new StreamReader(new FileStream(this.path, FileMode.Open, FileAccess.Read, FileShare.Read)))
			{
            	string line = sr.ReadLine();
                while (line != null)
                {
					if (line.StartsWith(sectionNameInFile, StringComparison.OrdinalIgnoreCase))
					{
						line = sr.ReadLine();
						while (line != null && !line.Trim().StartsWith("["))
						{
							if(!string.IsNullOrEmpty(line.Trim())&&!line.Trim().StartsWith(";")&&line.Contains("="))
							{
								string tmpLine=RemoveComment(line);
                                string[] tmp = tmpLine.Split('=');
                                if (tmp.Length > 1 && tmp[0].Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                                {
                                    values.Add(tmp[1].Trim());
                                }
							}
							line = sr.ReadLine();
						}
                        break;
					}
                    line = sr.ReadLine();
                }
			}

            return string.Join(",",values.ToArray());
        }

        /// <summary>
        /// Prefers the most specific decorated section: for Install and osArchi x86 it checks
        /// [Install.ntx86], then [Install.nt], and otherwise falls back to the bare name.
        /// </summary>
        public string GetActualInstallSectionName(string installSection,string osArchi)
        {
            if (this.ExistSection(installSection + ".nt" + osArchi))
            {
                return installSection + ".nt" + osArchi;
            }
            else if (this.ExistSection(installSection + ".nt"))
            {
                return installSection + ".nt";
            }
            else
            {
                return installSection;
            }
        }

		public IList<InstallFile> GetInstallSectionCopyFiles(string installSection,string osArchi)
		{
            List<InstallFile> installFileList = new List<InstallFile>();

            string copyfiles = this.GetAllValueSameKey(installSection, "CopyFiles");
			AddInstallFile(installFileList,copyfiles);
			
			//CoInstaller
			copyfiles=this.GetAllValueSameKey(installSection + @".CoInstallers" , "CopyFiles");
			AddInstallFile(installFileList,copyfiles);

			// GetSourceFilePath must run first, because GetSourceDiskPath looks up the DiskId it
			// sets.
			foreach (InstallFile installFile in installFileList)
			{
				GetSourceFilePath(installFile,osArchi);
				GetSourceDiskPath(installFile,osArchi);
			}
			
			return installFileList;
		}


		private void AddInstallFile(List<InstallFile> installFileList,string copyfiles)
		{
			if(!string.IsNullOrEmpty(copyfiles))
			{
				foreach (string fileOrFilelist in copyfiles.Split(','))
				{
	                if (fileOrFilelist.Trim().StartsWith(@"@"))
	                {
	                    installFileList.Add(new InstallFile(fileOrFilelist.Trim().Substring(1)));
	                }
	                else
	                {
                    	List<InstallFile> files = GetFileListSectionFiles(fileOrFilelist.Trim());
	                    installFileList.AddRange(files);
	                }
            	}
			}
        }
		
		/// <summary>
		/// Every line that is not blank after comment removal becomes one InstallFile after %token%
		/// substitution. The whole line, including any comma-separated fields, goes to the
		/// InstallFile constructor.
		/// </summary>
		private List<InstallFile> GetFileListSectionFiles( string fileListSection)
        {
            List<InstallFile> fileNames = new List<InstallFile>();

			string fileListSectionValue=GetSectionValue(fileListSection);

			using (StringReader sr = new StringReader(fileListSectionValue))
			{
            	string file = sr.ReadLine();
                while (file != null)
                {
					file = RemoveComment(file).Trim();
					
                    if(string.IsNullOrEmpty(file))
					{
						file = sr.ReadLine();
					}
					else
					{
						file=GetStringVariantValue(file);
	                    fileNames.Add(new InstallFile(file));
						file = sr.ReadLine();
					}
                }
			}
			
            return fileNames;
        }
		
        /// <summary>
        /// Looks the file up in SourceDisksFiles.&lt;arch&gt; first and then in the plain section.
        /// In a value of the form 'diskid,subdir,...', field 0 becomes DiskId and field 1 becomes
        /// SubDir, which is empty when absent. A file missing from both sections leaves DiskId
        /// empty.
        /// </summary>
        private void GetSourceFilePath(InstallFile installFile, string osArchi)
        {
        	string sourceFileAttrVal=this.GetValue("SourceDisksFiles." + osArchi, installFile.SourceFileName);
        	if(string.IsNullOrEmpty(sourceFileAttrVal))
        	{
        		sourceFileAttrVal=this.GetValue("SourceDisksFiles", installFile.SourceFileName);
        	}
        	string[] sourceFilePathStructs=sourceFileAttrVal.Split(',');
        	installFile.DiskId=sourceFilePathStructs[0].Trim();
        	installFile.SubDir=string.Empty;
        	if(sourceFilePathStructs.Length>1)
        	{
        		installFile.SubDir=sourceFilePathStructs[1].Trim();
        	}
        }
        
        /// <summary>
        /// A SourceDisksNames value has the form 'description,tag-or-cab,unused,path'. Field 1
        /// becomes TagOrCabFile and field 3 the disk path, and each stays empty when its field is
        /// missing.
        /// </summary>
        private void GetSourceDiskPath(InstallFile installFile,string osArchi)
        {
        	string sourceDiskAttrVal = this.GetValue("SourceDisksNames." +osArchi, installFile.DiskId);
        	if(string.IsNullOrEmpty(sourceDiskAttrVal))
        	{
        		sourceDiskAttrVal=this.GetValue("SourceDisksNames", installFile.DiskId);
        	}
        	string[] sourceDiskPathStructs=sourceDiskAttrVal.Split(',');
        	string tagOrCabFile=string.Empty;
        	string diskPath=string.Empty;
        	
        	if(sourceDiskPathStructs.Length>1)
        	{
        		tagOrCabFile=sourceDiskPathStructs[1].Trim();
        	}
        	if(sourceDiskPathStructs.Length>3)
        	{
	        	diskPath= sourceDiskPathStructs[3].Trim();
        	}
        	if(diskPath.StartsWith("\""))
        	{
	        	diskPath=RemoveQuotes(diskPath);
        	}
        	// A path starting with '.' keeps only the part from the first backslash on, so '.\x86'
        	// becomes '\x86' and a bare '.' becomes empty.
        	if(!string.IsNullOrEmpty(diskPath)&&diskPath.StartsWith(@"."))
        	{
        		diskPath=diskPath.IndexOf('\\')>=0?diskPath.Substring(diskPath.IndexOf('\\')):string.Empty;
        	}
        	
        	installFile.TagOrCabFile=tagOrCabFile;
        	installFile.SourceDiskPath=diskPath;
        }
    }
}
