using System;
using System.Collections.Generic;

namespace Belrario.Driver.Core.Scan
{
    /// <summary>
    /// device detect完成事件的event data 
    /// </summary>
    public class DetectDeviceFinishEventArgs : EventArgs
    {
        /// <summary>
        /// device count
        /// </summary>
        public int DeviceCount;

        /// <summary>
        /// 扫描到的总device class list
        /// </summary>
        public IDictionary<string,Domain.Category> ClassList;


        /// <summary>
        /// device detect完成事件的event data
        /// </summary>
        /// <param name="deviceCount">device count</param>
        /// <param name="classList">扫描到的总device class list</param>
        public DetectDeviceFinishEventArgs(int deviceCount, IDictionary<string, Domain.Category> classList)
        {
            // The dictionary is stored by reference, so handlers see later changes to it; the
            // count is passed separately and is not derived from the dictionary.
            this.DeviceCount = deviceCount;
            this.ClassList = classList;
        }
    }
}
