/*
 * Holds the Inf entries of one driver install package; the constructor starts InfList empty so
 * callers can add to it without a null check.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Belrario.Driver.Core.Domain;

namespace Belrario.DriverInstall.Install.Component
{
    /// <summary>
    /// 驱动安装包
    /// </summary>
    public class DriverPackage
    {
        /// <summary>
        /// inf集合
        /// </summary>
        public IList<Inf> InfList;

        public DriverPackage()
        {
            this.InfList = new List<Inf>();
        }
    }
}
