namespace DriverEasyWPF.Models
{
    /// <summary>
    /// 驱动认证类型
    /// </summary>
    public enum CertifiedType
    {
        /// <summary>
        ///WHQL认证
        /// </summary>
        WHQL = 0,
        /// <summary>
        /// DriverEasy认证
        /// </summary>
        DE = 1
    }
}
