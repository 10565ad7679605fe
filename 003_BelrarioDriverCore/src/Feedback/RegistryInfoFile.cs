/*
 * Exports two HKEY_LOCAL_MACHINE registry trees, the device class tree and the device enumeration
 * tree, to .reg files and zips them for a feedback submission. Export writes the files into
 * WorkingPath, and Files lists those that were actually produced, exporting on first use. Package
 * then compresses that list into registry_info.zip in the same folder. WorkingPath defaults to the
 * temp directory and has to be set before the export path properties are first read, because those
 * paths are cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Belrario.Driver.Core.Download;
using Belrario.Driver.Core.Register;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Install;
using Microsoft.Win32;
using Belrario.Driver.Core.Util;


namespace Belrario.Driver.Core.Feedback
{
    /// <summary>
    /// 系统信息所有需要打包的文件格式及操作
    /// </summary>
    public class RegistryInfoFile
    {
        public const string HKLM_CLASS_KEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class";
        public const string HKLM_ENUM_KEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum";

        public const string HKLM_CLASS_REG_FILE_NAME = "HKLM_Class.reg";
        public const string HKLM_ENUM_REG_FILE_NAME = "HKLM_Enum.reg";

        public const string PackageFileName = "registry_info.zip";

        /// <summary>
        /// hklm_class导出的文件路径
        /// </summary>
        public string ExportHKLMClassFilePath
        {
            get
            {
                // Computed once from WorkingPath and then cached; changing WorkingPath later
                // leaves this path in the old folder.
                if (!String.IsNullOrEmpty(exportHKLMClassFilePath))
                {
                    return exportHKLMClassFilePath;
                }

                exportHKLMClassFilePath = Path.Combine(WorkingPath, HKLM_CLASS_REG_FILE_NAME);
                return exportHKLMClassFilePath;
            }
        }

        private string exportHKLMClassFilePath;

        /// <summary>
        /// hklm_enum导出的文件路径
        /// </summary>
        public string ExportHKLMEnumFilePath
        {
            get
            {
                if (!String.IsNullOrEmpty(exportHKLMEnumFilePath))
                {
                    return exportHKLMEnumFilePath;
                }
                exportHKLMEnumFilePath = Path.Combine(WorkingPath, HKLM_ENUM_REG_FILE_NAME);
                return exportHKLMEnumFilePath;
            }
        }

        private string exportHKLMEnumFilePath;

        /// <summary>
        /// 导出的压缩文件路径
        /// </summary>
        public string ExportZipFilePath
        {
            // Names the same file as PackageFilePath, but it is cached like the export paths,
            // whereas PackageFilePath is recomputed on every read.
            get
            {
                if (!String.IsNullOrEmpty(exportZipFilePath))
                {
                    return exportZipFilePath;
                }

                exportZipFilePath = Path.Combine(WorkingPath, PackageFileName);
                return exportZipFilePath;
            }
        }
        private string exportZipFilePath;

        /// <summary>
        /// Deletes any previous package first. Returns false as soon as one export throws, in which
        /// case the second tree is not exported; true means both calls returned without an
        /// exception.
        /// </summary>
        public bool Export()
        {
            ClearPackageFile();

            try
            {
                Utility.export_registry(HKLM_CLASS_KEY, this.ExportHKLMClassFilePath);
                Utility.export_registry(HKLM_ENUM_KEY, this.ExportHKLMEnumFilePath);
            }
            catch
            {
                return false;
            }
            return true;
        }

        List<FileInfo> files;

        /// <summary>
        /// 导出的文件集合
        /// </summary>
        public List<FileInfo> Files
        {
            // Built only once. The first read runs Export, ignores its return value and keeps the
            // .reg files that exist afterwards, so the list can hold zero, one or two files. Later
            // reads return the same list without exporting again.
            get
            {
                if (files != null)
                {
                    return files;
                }

                this.Export();

                files = new List<FileInfo>();

                FileInfo file = new FileInfo(ExportHKLMClassFilePath);
                if(file.Exists) files.Add(file);

                file = new FileInfo(ExportHKLMEnumFilePath);
                if(file.Exists) files.Add(file);

                return files;
            }
        }

        /// <summary>
        /// 当前临时文件被压缩后所形成的压缩文件的物理路径
        /// </summary>
        private string PackageFilePath
        {
            get
            {
                return Path.Combine(this.WorkingPath, PackageFileName);
            }
        }
        public string WorkingPath { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        public RegistryInfoFile()
        {
            this.WorkingPath = System.Environment.ExpandEnvironmentVariables("%tmp%");
        }

        /// <summary>
        /// 系统信息文件是否存在
        /// </summary>
        public bool Exists
        {
            get
            {
                // Reading this on a fresh instance triggers the registry export through Files.
                return this.Files.Count > 0;
            }
        }

        /// <summary>
        /// 打包系统信息文件
        /// </summary>
        public string Package()
        {
            // Removes the old package before compressing. Files that have disappeared since Files
            // was built are skipped, and the package path is returned either way.
            this.ClearPackageFile();
            List<string> fl = new List<string>();
            foreach (FileInfo fi in Files)
            {
                if (fi.Exists)
                { fl.Add(fi.FullName); }
            }
            ZipTool ZipTool = new ZipTool();
            ZipTool.CompressFileList(fl.ToArray(), this.PackageFilePath);
            return this.PackageFilePath;
        }

        /// <summary>
        /// 清除已打包的文件
        /// </summary>
        public void ClearPackageFile()
        {
            string filePath = this.PackageFilePath;
            // Any failure to delete is ignored, so a locked or protected old package stays in
            // place and no error is raised.
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
