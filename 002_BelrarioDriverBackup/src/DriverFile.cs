/*
 * Holds one driver file's name, its name on the driver disc and its absolute path, and reads
 * version and description from the file's version resource on demand. Name, SourceName and Path
 * are plain stored values set through the constructors or setters. Version and Description are
 * recomputed on each read from whatever Path holds at that moment, and return an empty string
 * while Path is null or empty.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Belrario.Driver.Backup
{
    /// <summary>
    /// 描述驱动使用的文件类
    /// </summary>
    public class DriverFile
    {
        private string _name;
        /// <summary>
        /// 文件名称
        /// 示例：pnpcddrv.sys,pnpcdhel.inf
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _sourceName;
        /// <summary>
        /// 对应文件在驱动光盘所在目录中的名称
        /// 示例：Win7x64\pnpcddrv\pnpcddrv.inf
        /// </summary>
        public string SourceName
        {
            get { return _sourceName; }
            set { _sourceName = value; }
        }

        private string _path;
        /// <summary>
        /// 文件的绝对路径
        /// 示例：C:\windows\oem\pnpcddrv.inf
        /// </summary>
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// 文件版本信息
        /// </summary>
        public string Version
        {
            get
            {
                if (string.IsNullOrEmpty(Path)) return string.Empty;
                // A fresh GetVersionInfo call is made on each read, so a changed Path or a
                // replaced file shows up at once. FileVersion is null when the file has no version
                // resource. A non-empty Path that names no existing file makes GetVersionInfo
                // throw instead of returning empty.
                return FileVersionInfo.GetVersionInfo(Path).FileVersion;
            }
        }

        /// <summary>
        /// 文件描述信息
        /// </summary>
        public string Description
        {
            get
            {
                if (string.IsNullOrEmpty(Path)) return string.Empty;
                // Same on-demand lookup as Version, reading the FileDescription field instead.
                return FileVersionInfo.GetVersionInfo(Path).FileDescription;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DriverFile() { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fileName">文件名</param>
        public DriverFile(string fileName)
        {
            Name = fileName;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="filePath">文件绝对路径</param>
        public DriverFile(string fileName, string filePath)
        {
            Name = fileName;
            Path = filePath;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="filePath">文件绝对路径</param>
        /// <param name="fileSourceName">文件在驱动光盘所在目录中的名称</param>
        public DriverFile(string fileName, string filePath, string fileSourceName)
        {
            Name = fileName;
            Path = filePath;
            // SourceName stays null unless this overload or the setter supplies it;
            // InfFile.ToDriverFile passes all three values through here.
            SourceName = fileSourceName;
        }
    }
}
