using System;

namespace Belrario.Driver.Core.Scan
{
    /// <summary>
    /// 扫描完成事件的event data 
    /// </summary>
    public class ScanCompeletedEventArgs:EventArgs
    {
        /// <summary>
        /// 扫描结果
        /// </summary>
        public ScanResult Result;

        /// <summary>
        /// 扫描完成事件的event data 
        /// </summary>
        /// <param name="scanResult"></param>
        public ScanCompeletedEventArgs(ScanResult scanResult)
        {
            // The result is stored as given; null is not rejected here.
            this.Result = scanResult;
        }
    }
}
