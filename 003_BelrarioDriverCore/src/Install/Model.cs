/*
 * Holds one INF model's name and its OS-specific sections, which the finder searches for the
 * running OS.
 */
using System.Collections.Generic;

namespace Belrario.Driver.Core.Install
{
    public class Model
    {
        public string Name;
        public IList<TargetOsVersion> OsVersionList;

        public Model()
        {
            OsVersionList = new List<TargetOsVersion>();
        }

        /// <summary>
        /// Returns the first section whose Name equals osVer exactly (case-sensitive ordinal), or
        /// null when none does.
        /// </summary>
        public TargetOsVersion GetOsVersion(string osVer)
        {
            TargetOsVersion result = null;
            using (IEnumerator<TargetOsVersion> enumerator = OsVersionList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TargetOsVersion current = enumerator.Current;
                    if (current.Name == osVer)
                    {
                        result = current;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Drops sections with no devices; they are collected first, because removing them during
        /// the foreach would invalidate its enumerator.
        /// </summary>
        public void Compact()
        {
            List<TargetOsVersion> list = new List<TargetOsVersion>();
            foreach (TargetOsVersion current in OsVersionList)
            {
                if (current.DeviceList.Count == 0)
                {
                    list.Add(current);
                }
            }
            foreach (TargetOsVersion emptyVersion in list)
            {
                OsVersionList.Remove(emptyVersion);
            }
        }
    }
}
