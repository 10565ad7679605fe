/*
 * Gathers Windows device-setup log files and zips them into one package in a working folder. Files
 * builds its list on the first read and keeps it. The list holds up to three setupapi.dev logs
 * from %SystemRoot%\inf, newest by last write time first, then setupapi.setup.log from that
 * folder, then setupapi.log from %SystemRoot%, each only if present. Package deletes any earlier
 * zip, compresses every listed file into setupapi.log.zip under WorkingPath, and returns that
 * path. WorkingPath defaults to the expanded %tmp% folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Feedback
{
    public class SetupApiLog
    {
        public const string PackageFileName = "setupapi.log.zip";
        private string _workingPath;

        public string WorkingPath
        {
            get { return this._workingPath; }
            set { this._workingPath = value; }
        }

        /// <summary>
        /// True when at least one log was found. Reading it builds and caches Files.
        /// </summary>
        public bool Exists
        {
            get
            {
                return this.Files.Count > 0;
            }
        }

      
        /// <summary>
        /// Sorts matching paths by name in descending order and keeps at most three.
        /// </summary>
        public static IEnumerable<String> get_pattern_files(String pattern, String dir_path)
        {
            return Directory.GetFiles(dir_path, pattern).OrderByDescending(n => n).Take(3);
        }

        public static IEnumerable<FileInfo> get_pattern_files_info(String pattern, String dir_path)
        {
            DirectoryInfo dir = new DirectoryInfo(dir_path);
            // Sorts newest first by last write time and keeps at most three, so with five dev logs
            // only the three most recently written are listed.
            return (dir.GetFiles(pattern)).OrderByDescending(fileInfo => fileInfo.LastWriteTime).Take(3);
        }

        private List<FileInfo> _files = null;

        public List<FileInfo> Files
        {
            get
            {
                // The list is built once per object, so log files created or removed later are not
                // seen.
                if (this._files != null)
                {
                    return this._files;                    
                }

                this._files = new List<FileInfo>();

                string infDir = Environment.ExpandEnvironmentVariables("%SystemRoot%\\inf");

                FileInfo file = null;

                // setupapi.dev.log[.n]
                foreach (FileInfo f in get_pattern_files_info("setupapi.dev.*log", infDir))
                {
                    file = f;
                    if (file.Exists)
                    {
                        this._files.Add(file);
                    }
                }

                // setupapi.setup.log
                string fileName = "setupapi.setup.log";
                file = new FileInfo(Path.Combine(infDir, fileName));
                if (file.Exists)
                {
                    this._files.Add(file);
                }

                string windowDir = Environment.ExpandEnvironmentVariables("%SystemRoot%");

                // setupapi.log
                fileName = "setupapi.log";
                file = new FileInfo(Path.Combine(windowDir, fileName));
                if (file.Exists)
                {
                    this._files.Add(file);
                }

                return this._files;              
            }
        }




        private string PackageFilePath
        {
            get
            {
                // Computed on each read, so a WorkingPath change made before Package or
                // ClearPackageFile takes effect.
                return Path.Combine(WorkingPath, PackageFileName);
            }
        }


        public SetupApiLog()
        {
            WorkingPath = Environment.ExpandEnvironmentVariables("%tmp%");
        }

        public String Package()
        {           
            // Removes the previous package so the new zip starts from nothing.
            ClearPackageFile();

            List<String> fileList = new List<string>();
            foreach (FileInfo fileInfo in this.Files)
            {
                fileList.Add(fileInfo.FullName);
            }

            ZipTool zip = new ZipTool();
            // Compresses files in list order. When no logs were found, an empty array is passed.
            zip.CompressFileList(fileList.ToArray(), this.PackageFilePath);

            return this.PackageFilePath;
        }

        public void ClearPackageFile()
        {
            string filePath = PackageFilePath;
            // Any error while checking or deleting is swallowed, so a stale zip that cannot be
            // removed does not stop Package from going on.
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception )
            {

            }
        }



    }
}
