namespace Belrario.DriverInstall.Domain
{
    /// <summary>
    /// Uninstall job data. GetUninstallDriver fills only InfFileName and IsDisplay, so the other
    /// fields keep their defaults and Description is empty in the success message.
    /// </summary>
    class Driver
    {
        /// <summary>
        /// 驱动备份目录
        /// </summary>
        public string BackPath;        
        /// <summary>
        /// 驱动备份文件夹
        /// </summary>
        public string BackFileName;
        /// <summary>
        /// 是否可卸载的
        /// </summary>
        public bool IsUnplug;
        /// <summary>
        /// 是否是打印机驱动
        /// </summary>
        public bool IsPrinter;
        /// <summary>
        /// 是否是显卡驱动
        /// </summary>
        public bool IsDisplay;
        /// <summary>
        /// 设备Machtingid
        /// </summary>
        public string MatchingDeviceId;        
        /// <summary>
        /// 驱动描述
        /// </summary>
        public string Description;
        /// <summary>
        /// 驱动Inf包
        /// </summary>
        public string InfFileName; 
    }
}
