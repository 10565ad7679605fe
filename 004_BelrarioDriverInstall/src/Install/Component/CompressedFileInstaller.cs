/*
 * Installs a driver delivered as an archive: the constructor picks a CompressedFile for the
 * downloaded path, and Install decompresses it and then tries three routes in order. A setup
 * executable found in the extracted tree is run and waited on. Failing that, INF files matched to
 * this driver file's devices for this machine's OS go to the install progress dialog, and its
 * restart flag is copied to NeedRestart. If neither is found, the extract folder is opened in
 * Explorer so the user can handle it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Install;

namespace Belrario.DriverInstall.Install.Component
{
    public class CompressedFileInstaller : Installer
    {
        private CompressedFile compressFile;

        public CompressedFileInstaller(DriverFile driverFile)
            : base(driverFile)
        {
            compressFile = CompressedFile.Create(driverFile.LocalFilePath);
        }

        public override void Install()
        {
            compressFile.Decompress();
			
			FileInfo setupFile=FindSetup();
			if(setupFile!=null)
			{
				RunSetup(setupFile);
			}
			else
			{
				IDictionary<string,Inf> mathcInfs=FindBestMatchInf();
				if(mathcInfs.Count>0)
				{
					InstallInf(mathcInfs);
				}
				else
				{
					Process.Start("explorer.exe",compressFile.ExtractDir.FullName);
				}
			}
        }
		
		/// <summary>
		/// Looks for setup.exe anywhere in the tree. One match is taken as is, and several are
		/// narrowed by GetTopOne to a single shallowest one. With no match, a lone .exe whose name
		/// contains "setup" in any letter case is used. A null result sends Install on to the INF
		/// route.
		/// </summary>
		private FileInfo FindSetup()
		{
			FileInfo[] setupList=compressFile.ExtractDir.GetFiles("setup.exe",SearchOption.AllDirectories);
			if(setupList.Length==1)
			{
				return setupList[0];
			}
			else if(setupList.Length>1)
			{
				//Only one setup file in top dir level
				FileInfo setupFile=GetTopOne(setupList);
				if(setupFile!=null)
				{
					return setupFile;
				}
		    }
			else
			{
				FileInfo[] exeFileList=compressFile.ExtractDir.GetFiles("*.exe",SearchOption.AllDirectories);
				if(exeFileList.Length==1&&exeFileList[0].Name.ToLower().Contains("setup"))
				{
					return exeFileList[0];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Groups files by how many parts their full path splits into, and SortedList puts the
		/// smallest count first, so Values[0] is the shallowest level. For example, ...\a\setup.exe
		/// beats ...\a\b\setup.exe, but two files at the same top level give null.
		/// </summary>
		private FileInfo GetTopOne(FileInfo[] setupList)
		{
			//Sort by path level
			SortedList<int,List<FileInfo>> list=new SortedList<int,List<FileInfo>>();
			foreach (FileInfo setupFile in setupList)
			{
				string[] paths=setupFile.FullName.Split(Path.DirectorySeparatorChar);
				if(list.ContainsKey(paths.Length))
				{
					list[paths.Length].Add(setupFile);
				}
				else
				{
					list.Add(paths.Length,new List<FileInfo>(){setupFile});
				}
			}
			
			if(list.Values[0].Count==1)
			{
				return list.Values[0][0];
			}
			
			return null;
		}
		
		/// <summary>
		/// Runs the setup through cmd /c with no console window, using its own folder as the
		/// working directory so relative paths inside the installer resolve. It blocks until cmd
		/// exits.
		/// </summary>
		private void RunSetup(FileInfo setupFile)
		{
	        Process process=new Process();
	        process.StartInfo.FileName = "cmd";
	        process.StartInfo.Arguments = "/c \"" + setupFile.FullName+"\"";
	        process.StartInfo.UseShellExecute=false;
	        process.StartInfo.CreateNoWindow=true;
	        process.StartInfo.WorkingDirectory=setupFile.DirectoryName;
	        process.Start();
	        process.WaitForExit();
		}

        private IDictionary<string, Inf> FindBestMatchInf()
        {
            DriverPackageParser driverPackageParser = new DriverPackageParser();
            DriverPackage driverPackage = driverPackageParser.Parse(compressFile.ExtractDir);

			IDictionary<string,Inf> mathcInfs=new Dictionary<string, Inf>();
			InfFinder infFinder = new InfFinder(driverPackage);
            foreach (NtordeVik driver in this.DriverFile.Drivers)
            {
                Inf matchInf = infFinder.FindBestMatchInf(mathcInfs,driver.MatchedDevice,OsVersion.ThisMachine);
                // Keys are upper-cased full paths, so an INF matched by several drivers is added
                // only once. The growing dictionary is also passed back to the finder on each
                // call.
                if (matchInf != null&&!mathcInfs.ContainsKey(matchInf.FileInfo.FullName.ToUpper()))
                {
                    mathcInfs.Add(matchInf.FileInfo.FullName.ToUpper(),matchInf);
                }
            }

			return mathcInfs;
        }
		
		private void AddTextNode(System.Xml.XmlDocument doc,System.Xml.XmlElement parentElem,string name,string value)
		{
			System.Xml.XmlElement ele=doc.CreateElement(name);		
			System.Xml.XmlNode node=doc.CreateNode(System.Xml.XmlNodeType.Text,name,"");
			node.Value=value;
			//Test value
			try
	        {
	            string outerXml = node.OuterXml;
	        }
	        catch (ArgumentException)
	        {
	            node.Value="";
	        }
          
            ele.AppendChild(node);
            parentElem.AppendChild(ele);
		}

        private void InstallInf(IDictionary<string, Inf> mathcInfs)
        {            
            InstallProgress installer = new InstallProgress(mathcInfs);  
            // The dialog is modal and owned by the application's first window, so NeedRestart is
            // read only after it closes.
            installer.ShowDialog(About.GetInstance().FirstWindows);
            NeedRestart = installer.NeedRestart;
        }
		
		private Inf GetTopDirInf(IDictionary<string,Inf> mathcInfs)
        {           
			SortedList<int,List<Inf>> list=new SortedList<int,List<Inf>>();	
			foreach (Inf inf in mathcInfs.Values)
			{
			    if (mathcInfs.Count == 1)
                {
					return inf;
                }

				string[] paths=inf.FileInfo.FullName.Split(Path.DirectorySeparatorChar);
				if(list.ContainsKey(paths.Length))
				{
					list[paths.Length].Add(inf);
				}
				else
				{
					list.Add(paths.Length,new List<Inf>(){inf});
				}
			}
			
			return list.Values[0][0];
		}

		private static string GetWorkingDirectory()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

    }
}
