/*
 * Installs a downloaded driver file without an INF. An archive of a supported type is unpacked and
 * an installer found inside is started, while any other file is started directly. The search tries
 * a setup executable first, then any .exe or .msi, and breaks ties by folder depth.
 * isInstallComplete is set once a process has been started, not when it exits, and stays false
 * when no installer could be chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Install
{
    public class ManualInstaller
    {
        private DriverFile driverFile;
        private CompressedFile compressedFile;
        public bool isInstallComplete;

        public ManualInstaller(DriverFile driver)
        {
            driverFile = driver;
        }

        /// <summary>
        /// Runs startInstall on a BackgroundWorker thread; no completion handler is attached here,
        /// so the outcome can only be seen through isInstallComplete.
        /// </summary>
        public void InstallInBackground()
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += new DoWorkEventHandler(OnDoWork);
            backgroundWorker.RunWorkerAsync();
        }

        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            startInstall();
        }

        public void startInstall()
        {
            if (CompressedFile.IsSupportType(driverFile.LocalFilePath))
            {
                compressedFile = CompressedFile.Create(driverFile.LocalFilePath);
                // Decompress must run before the searches, which read files under ExtractDir.
                compressedFile.Decompress();
                FileInfo fileInfo = FindSetupFile();
                if (fileInfo != null)
                {
                    RunInstaller(fileInfo);
                    return;
                }
                fileInfo = FindInstallerFile();
                if (fileInfo != null)
                {
                    RunInstaller(fileInfo);
                    return;
                }
            }
            else
            {
                // Other files are started as they are, without waiting for them to exit.
                Process.Start(driverFile.LocalFilePath);
                isInstallComplete = true;
            }
        }

        /// <summary>
        /// Exactly one setup.exe anywhere under ExtractDir is chosen outright, and several are
        /// resolved by FindShallowestFile. With none, the only .exe is chosen if its name contains
        /// 'setup'. Several setup.exe files sharing the top depth give null, and startInstall then
        /// tries FindInstallerFile.
        /// </summary>
        private FileInfo FindSetupFile()
        {
            FileInfo[] files = compressedFile.ExtractDir.GetFiles("setup.exe", SearchOption.AllDirectories);
            if (files.Length == 1)
            {
                return files[0];
            }
            if (files.Length > 1)
            {
                FileInfo result = FindShallowestFile(files);
                if (result != null)
                {
                    return result;
                }
            }
            else
            {
                FileInfo[] executables = compressedFile.ExtractDir.GetFiles("*.exe", SearchOption.AllDirectories);
                if (executables.Length == 1 && executables[0].Name.ToLower().Contains("setup"))
                {
                    return executables[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Groups files by the number of parts in their full path; SortedList keeps keys ascending,
        /// so Values[0] holds the shallowest depth. It returns that file only when it is alone at
        /// its depth. Example: x\setup.exe and x\y\setup.exe give the first, while two files at the
        /// top depth give null.
        /// </summary>
        private FileInfo FindShallowestFile(FileInfo[] files)
        {
            SortedList<int, List<FileInfo>> sortedList = new SortedList<int, List<FileInfo>>();
            FileInfo[] array = files;
            for (int i = 0; i < array.Length; i++)
            {
                FileInfo fileInfo = array[i];
                string[] pathParts = fileInfo.FullName.Split(Path.DirectorySeparatorChar);
                if (sortedList.ContainsKey(pathParts.Length))
                {
                    sortedList[pathParts.Length].Add(fileInfo);
                }
                else
                {
                    sortedList.Add(pathParts.Length, new List<FileInfo>
                    {
                        fileInfo
                    });
                }
            }
            if (sortedList.Values[0].Count == 1)
            {
                return sortedList.Values[0][0];
            }
            return null;
        }

        /// <summary>
        /// Looks for .msi files only when no .exe exists. With several candidates and no single
        /// shallowest one, it opens the extraction folder in Explorer and returns null.
        /// </summary>
        private FileInfo FindInstallerFile()
        {
            FileInfo[] files = compressedFile.ExtractDir.GetFiles("*.exe", SearchOption.AllDirectories);
            if (files.Length == 0)
            {
                files = compressedFile.ExtractDir.GetFiles("*.msi", SearchOption.AllDirectories);
            }
            if (files.Length == 1)
            {
                return files[0];
            }
            if (files.Length > 1)
            {
                FileInfo result = FindShallowestFile(files);
                if (result != null)
                {
                    return result;
                }
                Process.Start("explorer.exe", compressedFile.ExtractDir.FullName);
            }
            return null;
        }

        /// <summary>
        /// Starts the installer through cmd with no window, using the installer's own folder as the
        /// working directory, and does not wait for it to exit.
        /// </summary>
        private void RunInstaller(FileInfo installerFile)
        {
            Process process = new Process();
            process.StartInfo.FileName = "cmd";
            process.StartInfo.Arguments = "/c call \"" + installerFile.FullName + "\"";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.WorkingDirectory = installerFile.DirectoryName;
            process.Start();
            isInstallComplete = true;
        }
    }
}
