/*
 * Sorts the driver files held by the DownloadList singleton into missing, NtordeVik and unplugged
 * groups, adds the ignore list, and wraps each group in an observable collection. A first pass
 * classifies each file by ForUnknownDevice and ForUnplugDevice(). A second pass moves any
 * unplugged-group file that still matches a plugged-in device over to the NtordeVik group.
 * GetDeviceDescFromDriverFile then writes a per-file device description onto the shared DriverFile
 * objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Download;
using System.Collections.ObjectModel;
using System.Collections;


namespace DriverEasyWPF.Services
{
    using DriverEasyWPF.Utils;

    public class BuildDownloadListHandler
    {
        public DownloadLists GetDownloadListFromLocal()
        {
            DownloadList downloadList = DownloadList.GetInstance();
            IDictionary<string, DriverFile> driverFileList = downloadList.DriverFileList;
            List<DriverFile> missDriverList = new List<DriverFile>();
            List<DriverFile> ntordeVikList = new List<DriverFile>();
            List<DriverFile> unplugedDriverList = new List<DriverFile>();


            // Iterates over a copied list of the singleton's values. A file whose
            // ForUnplugDevice() is true goes to the unplugged group whatever ForUnknownDevice
            // says; that flag only chooses between the missing and NtordeVik groups for the rest.
            foreach (DriverFile driverFile in driverFileList.Values.ToList())
            {
                //ForUnknownDevice 是由未知devices组成的driverfile

                if (driverFile.ForUnknownDevice)
                {
                    // 判断是否有未知并且拔掉的分类
                    if (driverFile.ForUnplugDevice())
                    {
                        unplugedDriverList.Add(driverFile);
                    }
                    else
                    {
                        missDriverList.Add(driverFile);
                    }
                }
                else
                {
                    // 除了未知外 其他并且并且拔掉的分类
                    if (driverFile.ForUnplugDevice())
                    {
                        unplugedDriverList.Add(driverFile);
                    }
                    else
                    {
                        ntordeVikList.Add(driverFile);
                    }
                }
            }

            List<DriverFile> deleteDriverFile = new List<DriverFile>();

            // A file moves to the NtordeVik group as soon as any of its drivers matches a device
            // that is not unplugged. For example, a file matching one plugged and one unplugged
            // device ends up only in NtordeVik. A file is queued once per plugged device, so
            // deleteDriverFile may hold duplicates.
            foreach (DriverFile driverFile in unplugedDriverList)
            {
                foreach (NtordeVik ntordeVik in driverFile.Drivers)
                {
                    if (!ntordeVik.MatchedDevice.IsUnpluged)
                    {
                        if (!ntordeVikList.Contains(driverFile))
                        {
                            ntordeVikList.Add(driverFile);
                        }
                        deleteDriverFile.Add(driverFile);
                    }
                }
            }
            // Removal waits for this loop because changing unplugedDriverList while the loop above
            // enumerates it would throw; the Contains check makes the duplicate entries harmless.
            foreach (DriverFile rmvDriverFile in deleteDriverFile)
            {
                if (unplugedDriverList.Contains(rmvDriverFile))
                {
                    unplugedDriverList.Remove(rmvDriverFile);
                }
            }

            // CompletedDriverList is left as the empty collection created by the DownloadLists
            // constructor.
            return new DownloadLists
            {
                MissDriverList = GetDeviceDescFromDriverFile(missDriverList),
                NtordeVikList = GetDeviceDescFromDriverFile(ntordeVikList),
                UnplugedDriverList = GetDeviceDescFromDriverFile(unplugedDriverList),
                IgnoreDriverlist=GetDeviceDescFromDriverFile(downloadList.GetIgnoreList().Values.ToList()),
            };
        }

        /// <summary>
        /// Sets DeviceDriversDesc on each DriverFile in place and returns the same objects in input
        /// order. Plugged devices come first, each as its NtordeVik name plus "." when
        /// FromWindowUpdate is set; unplugged ones follow with an "(Unplugged) " prefix, one per
        /// line. For example, plugged X from Windows Update and unplugged Y give "X." then
        /// "(Unplugged) Y". A null Drivers list yields an empty description.
        /// </summary>
        public static ObservableCollection<DriverFile> GetDeviceDescFromDriverFile(List<DriverFile> DriverFileList)
        {
            ObservableCollection<DriverFile> resultCol = new ObservableCollection<DriverFile>();
            foreach (DriverFile driverFile in DriverFileList)
            {
                ObservableCollection<Device> DeviceList = new ObservableCollection<Device>();
                ObservableCollection<Device> UnplugedDeviceList = new ObservableCollection<Device>();
                if (driverFile.Drivers != null)
                {
                    foreach (NtordeVik driver in driverFile.Drivers)
                    {


                        if (driver.MatchedDevice.IsUnpluged)
                        {
                            UnplugedDeviceList.Add(driver.MatchedDevice);
                        }
                        else
                        {
                            DeviceList.Add(driver.MatchedDevice);
                        }
                    }
                }
                StringBuilder tooltip = new StringBuilder();
                foreach (Device device in DeviceList)
                {
                    tooltip.AppendLine(string.Format("{0}{1}", device.NtordeVik.Name, device.NtordeVik.FromWindowUpdate ? "." : string.Empty));
                }
                foreach (Device device in UnplugedDeviceList)
                {
                    tooltip.AppendLine(string.Format("({0}) {1}", "Unplugged", device.NtordeVik.Name));
                }
                driverFile.DeviceDriversDesc = tooltip.ToString();
                resultCol.Add(driverFile);
            }
            return resultCol;
        }
    }
}
