namespace Belrario.DriverInstall.Install.Component
{
    /// <summary>
    /// 匹配驱动及其相关文件
    /// </summary>
    public class MatchInf
    {
        /// <summary>
        /// 匹配的INF
        /// </summary>
        public Inf Inf;

        /// <summary>
        /// INF 等级
        /// </summary>
        public int Rank = -1;

        /// <summary>
        /// 选择安装窗口名称 Manufacture ->Model
        /// </summary>
        public string InstallSectionName ;


        /// <summary>
        /// Links both ways: the INF's MatchInf now points back here, replacing any earlier link.
        /// </summary>
        public MatchInf(Inf inf)
        {
            this.Inf = inf;
            inf.MatchInf = this;
        }

    }
}
