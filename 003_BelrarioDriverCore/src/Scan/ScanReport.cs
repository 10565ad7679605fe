/*
 * Holds the counters of one scan as plain settable properties with no range checks. It derives the
 * unplugged-driver count from three of those counters, so callers must set them before asking for
 * it.
 */
namespace Belrario.Driver.Core.Scan
{
    /// <summary>
    /// 扫描报表类
    /// </summary>
    public class ScanReport
    {
        /// <summary>
        /// 扫描花费时间
        /// </summary>
        private long scan_time;
        /// <summary>
        /// 扫描花费时间
        /// </summary>
        public long ScanTime
        {
            set { scan_time = value; }
            get { return scan_time; }
        }

        /// <summary>
        /// 发现的跟新的驱动总数
        /// </summary>
        private int new_driver_num;
        /// <summary>
        /// 发现新驱动数量
        /// </summary>
        public int NtordeVikNum
        {
            set { new_driver_num = value; }
            get { return new_driver_num; }
        }

        /// <summary>
        /// DeviceTotal is only stored here, and GetUnplugedDriverNum does not use it.
        /// </summary>
        private int device_total;
        /// <summary>
        /// 检测到的设备数量
        /// </summary>
        public int DeviceTotal
        {
            set { device_total = value; }
            get { return device_total; }
        }

        private int none_driver_num;
        /// <summary>
        /// 没有驱动的数量
        /// </summary>
        public int NoneDriverNum
        {
            set { none_driver_num = value; }
            get { return none_driver_num; }
        }
        /// <summary>
        /// 驱动更新
        /// </summary>
        private int update_driver_num;
        /// <summary>
        /// 驱动更新
        /// </summary>
        public int UpdateDriverNum
        {
            set { update_driver_num = value; }
            get { return update_driver_num; }
        }
        /// <summary>
        /// 拔出的驱动数
        /// </summary>
        /// <returns>拔出的驱动数</returns>
        public int GetUnplugedDriverNum()
        {
            // Subtracts the update and no-driver counts from the NtordeVikNum count and clamps the
            // result at zero. For example, 10 - 4 - 3 gives 3, while 5 - 4 - 3 gives -2 and
            // returns 0.
            int outNum = new_driver_num - update_driver_num - none_driver_num;
            if (outNum < 0)
                return 0;
            else
                return outNum;
        }
    }
}
