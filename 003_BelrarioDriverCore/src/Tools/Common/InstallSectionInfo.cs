namespace Belrario.Driver.Core.Tools.Common
{
    /// <summary>
    /// Install details of one driver instance read from Control\Class.
    /// </summary>
    public class InstallSectionInfo
    {        
        /// <summary>
        /// 存储驱动的注册表路径
        /// </summary>
        public string RegKey;


        /// <summary>
        /// 存储一个驱动所使用的安装节
        /// </summary>
        public string InstallSection;

        /// <summary>
        /// 存储的是该驱动的INF文件的具体路径
        /// </summary>
        public string InfPath;

    }
}
