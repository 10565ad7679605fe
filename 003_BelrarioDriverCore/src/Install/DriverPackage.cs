/*
 * Holds the INF files parsed from one driver folder, starting with an empty list.
 */
using System.Collections.Generic;

namespace Belrario.Driver.Core.Install
{
    public class DriverPackage
    {
        public IList<Inf> InfList;

        public DriverPackage()
        {
            InfList = new List<Inf>();
        }
    }
}
