/*
 * Event data that carries a list of device categories, each with its drivers, to handlers of a
 * rescan event.
 */
using System;
using System.Collections.Generic;

namespace Belrario.Driver.Core.Tools.Common
{
    public class RescanEventArgs:EventArgs
    {
        /// <summary>
        /// 树形结构的设备和驱动
        /// </summary>
        public IList<ToolsCategory> DeviceTree;

        public RescanEventArgs(IList<ToolsCategory> deviceTree)
        {
            DeviceTree = deviceTree;
        }
    }
}
