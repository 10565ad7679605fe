/*
 * Produces a system-information report by running msinfo32 and zipping its output. Export first
 * removes any old sysinfo.txt and sysinfo.zip. It then runs msinfo32 /report in WorkingPath with a
 * hidden window, waits for it to end, and zips the text file into sysinfo.zip. If no text file
 * appears, the run counts as cancelled: IsUserCancelExport is set, and the zip path is still
 * returned though no zip was written. Both file paths are fixed from WorkingPath when first read.
 */
using System;
using System.IO;
using Belrario.Driver.Core.Domain;
using System.Management;
using System.Diagnostics;

namespace Belrario.Driver.Core.Feedback
{
    public class SysInfoFile
    {
        private const string systeminfoFileName = "sysinfo.txt";
        private const string zipFileName = "sysinfo.zip";

        private string exportTextFilePath;
        private string exportZipFilePath;
        private string _workingPath;
        private bool _isUserCancelExport = false;
        
        public string WorkingPath
        {
            get { return this._workingPath; }
            set { this._workingPath = value; }
        }

        public string ExportTextFilePath
        {
            get
            {
                // Cached on first read, so changing WorkingPath afterwards does not move this
                // path.
                if (string.IsNullOrEmpty(this.exportTextFilePath))
                {
                    this.exportTextFilePath = Path.Combine(WorkingPath, systeminfoFileName);
                }

                return this.exportTextFilePath;
            }           
        }

        public string ExportZipFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(this.exportZipFilePath))
                {
                    this.exportZipFilePath = Path.Combine(WorkingPath, zipFileName);
                }

                return this.exportZipFilePath;
            }
            
        }

        public bool IsUserCancelExport
        {
            get { return this._isUserCancelExport; }
        }

        public SysInfoFile()
        {
            WorkingPath = Environment.ExpandEnvironmentVariables("%tmp%");
        }

        public String Export()
        {
            ClearExportFiles();

            using (Process process = new Process())
            {
                process.StartInfo.FileName = "msinfo32";
                // The report name is relative, so msinfo32 writes it into the working directory
                // set below. It only lines up with ExportTextFilePath if that path was cached from
                // the same WorkingPath.
                process.StartInfo.Arguments = "/report sysinfo.txt";
                process.StartInfo.WorkingDirectory = this.WorkingPath;
                process.StartInfo.CreateNoWindow = false;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                // Blocks the calling thread until msinfo32 exits.
                process.WaitForExit();

                // Reset on every run so a cancel from an earlier call does not carry over.
                this._isUserCancelExport = false;

                // The old text file was deleted first, so its absence here means this run wrote
                // none.
                if (!File.Exists(this.ExportTextFilePath))
                {
                    this._isUserCancelExport = true;                    
                    // Callers must check IsUserCancelExport, since this path names a zip that does
                    // not exist.
                    return this.ExportZipFilePath;
                }
                

                ZipTool zip = new ZipTool();
                zip.CompressFile(this.ExportTextFilePath, this.ExportZipFilePath);
            }



            return this.ExportZipFilePath;
        }

        public void ClearExportFiles()
        {
            // Any exception is swallowed. If the text-file delete throws, the zip delete after it
            // is skipped.
            try
            {
                if (File.Exists(this.ExportTextFilePath))
                {
                    File.Delete(this.ExportTextFilePath);
                }

                if (File.Exists(this.ExportZipFilePath))
                {
                    File.Delete(this.ExportZipFilePath);
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
