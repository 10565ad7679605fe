/*
 * Describes one file to copy for a driver install and checks whether its source exists under an
 * INF folder. The constructor parses a file-list item, while SubDir, DiskId, TagOrCabFile and
 * SourceDiskPath are plain public fields that Exist reads, so they must be set before it is
 * called.
 */
using System;
using System.IO;

namespace Belrario.Driver.Core.Install
{
    public class InstallFile
    {
        public string SubDir;
        public string DiskId;
        public string TagOrCabFile;
        public string SourceDiskPath;
        private string destinationFileName;
        private string sourceFileName;

        public string DestinationFileName
        {
            get
            {
                return destinationFileName;
            }
        }

        public string SourceFileName
        {
            get
            {
                // An absent or empty source name means the file keeps its destination name.
                if (string.IsNullOrEmpty(this.sourceFileName))
                {
                    return this.destinationFileName;
                }
                return this.sourceFileName;
            }
        }

        /// <summary>
        /// Splits on commas: the first field is the destination name, an optional second field is
        /// the source name, and any further fields are ignored. Example: 'a.sys, b.sys' gives
        /// destination a.sys and source b.sys.
        /// </summary>
        public InstallFile(string fileListItem)
        {
            string[] array = fileListItem.Split(',');
            this.destinationFileName = array[0].Trim();
            if (array.Length > 1)
            {
                this.sourceFileName = array[1].Trim();
            }
        }

        /// <summary>
        /// When TagOrCabFile ends in .cab, only the cabinet is checked, under infPath or infPath
        /// joined with SourceDiskPath. Otherwise the source file is looked for in the subdirectory
        /// from GetSourceSubDirectory and then directly in infPath.
        /// </summary>
        public bool Exist(string infPath)
        {
            if (!string.IsNullOrEmpty(this.TagOrCabFile) && Path.GetExtension(this.TagOrCabFile).Equals(".cab", StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(this.SourceDiskPath))
                {
                    return File.Exists(Path.Combine(infPath, this.TagOrCabFile));
                }
                return File.Exists(Path.Combine(Path.Combine(infPath, this.SourceDiskPath), this.TagOrCabFile));
            }
            else
            {
                string text = this.GetSourceSubDirectory();
                if (string.IsNullOrEmpty(text))
                {
                    return File.Exists(Path.Combine(infPath, this.SourceFileName));
                }
                if (File.Exists(Path.Combine(Path.Combine(infPath, text), this.SourceFileName)))
                {
                    return true;
                }
                return File.Exists(Path.Combine(infPath, this.SourceFileName));
            }
        }

        /// <summary>
        /// Joins SourceDiskPath and SubDir when both are set, otherwise returns whichever one is
        /// set, or an empty string.
        /// </summary>
        private string GetSourceSubDirectory()
        {
            if (!string.IsNullOrEmpty(this.SourceDiskPath) && !string.IsNullOrEmpty(this.SubDir))
            {
                return Path.Combine(this.SourceDiskPath, this.SubDir);
            }
            if (!string.IsNullOrEmpty(this.SourceDiskPath))
            {
                return this.SourceDiskPath;
            }
            if (!string.IsNullOrEmpty(this.SubDir))
            {
                return this.SubDir;
            }
            return string.Empty;
        }
    }
}
