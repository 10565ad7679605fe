/*
 * Base for driver installers: it holds the DriverFile to install and a NeedRestart flag that can
 * be set after install, and Create picks the concrete installer from the local file's extension.
 */
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Install;

namespace Belrario.DriverInstall.Install.Component
{
    /// <summary>
    /// 安装器
    /// </summary>
    public abstract class Installer
    {
        private DriverFile _driverFile;
        private bool _needRestart;

        /// <summary>
        /// 执行安装
        /// </summary>
        public abstract void Install();

        public bool NeedRestart
        {
            get { return _needRestart; }
            set { _needRestart = value; }
        }

        public DriverFile DriverFile
        {
            get { return _driverFile; }
        }


        public Installer(DriverFile driverFile)
        {
            _driverFile = driverFile;
        }

        /// <summary>
        /// 创建安装器
        /// </summary>
        /// <param name="driverFile"></param>
        /// <returns></returns>
        public static Installer Create(DriverFile driverFile)
        {
            // Zip, rar and cab paths go to the archive installer; every other path, including one
            // with no extension, is handed to the executable installer.
            if (CompressedFile.IsSupportType(driverFile.LocalFilePath))
                return new CompressedFileInstaller(driverFile);
            else
                return new ExecutableFileInstaller(driverFile);
        }
    }
}
