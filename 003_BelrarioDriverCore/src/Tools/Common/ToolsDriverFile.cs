/*
 * Holds a driver file's name, local path and source name, and reads its version and description
 * from the file's version resource whenever asked.
 */
using System;
using System.Diagnostics;

namespace Belrario.Driver.Core.Tools.Common
{
    public class ToolsDriverFile
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string sourceName;
        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }

        private string path;
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public string Version
        {
            get
            {
                // Read from disk on every access without caching; an empty path gives an empty
                // string, and a path to a missing file makes FileVersionInfo.GetVersionInfo throw
                // FileNotFoundException.
                if (string.IsNullOrEmpty(Path))
                    return string.Empty;
                return FileVersionInfo.GetVersionInfo(Path).FileVersion;
            }
        }

        public string Description
        {
            get
            {
                if (string.IsNullOrEmpty(Path))
                    return string.Empty;
                return FileVersionInfo.GetVersionInfo(Path).FileDescription;
            }
        }

        public ToolsDriverFile()
        {
        }

        public ToolsDriverFile(string fileName)
        {
            Name = fileName;
        }

        public ToolsDriverFile(string fileName, string filePath)
        {
            Name = fileName;
            Path = filePath;
        }

        /// <summary>
        /// Used by InfFile.ToDriverFile; the shorter constructors leave the remaining fields null.
        /// </summary>
        public ToolsDriverFile(string fileName, string filePath, string fileSourceName)
        {
            Name = fileName;
            Path = filePath;
            SourceName = fileSourceName;
        }
    }
}
