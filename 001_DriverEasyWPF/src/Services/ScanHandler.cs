/*
 * Supplies scan data to the UI. This covers a summary of the last scan built from counters on the
 * DownloadList singleton, a localized relative time for that scan, and a fresh list of local
 * devices. It also covers the devices DownloadList reports for the locally stored download list
 * file. Only ShowLastScanInfo and GetLastScanTime work together; the other methods stand alone.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Belrario.Driver.Core.Domain;
using DriverEasyWPF.Models;
using System.Reflection;
using Belrario.Driver.Core.Scan;
using Belrario.Driver.Core.Util;
using DriverEasyWPF.Utils;
using Belrario.Driver.Core.Download;


namespace DriverEasyWPF.Services
{


    public class ScanHandler
    {
        /// <summary>
        /// Show the Last Scan Info
        /// </summary>
        public ScanInfoDetail ShowLastScanInfo()
        {
            DownloadList downloadList = DownloadList.GetInstance();
            downloadList.GetLastScanInfo();
            string LastScanTime = downloadList.LastScanTime;
            string LastOutdateNo = downloadList.NtordeVikCount;
            string LastMissNo = downloadList.NoDriverCount;
            string LastUnplugedNo = downloadList.UnplugedDriverCount;
            string LastAllNo = downloadList.AllDriverCount;
            ScanInfoDetail scandetail = new ScanInfoDetail();
            string uri = string.Empty;
            // If any of the five stored values is null, the summary comes back with its defaults
            // and StatusImgUrl is not set.
            if (LastScanTime != null && LastOutdateNo != null && LastMissNo != null && LastUnplugedNo != null && LastAllNo != null)
            {
                LastScanTime = GetLastScanTime(LastScanTime, scandetail);
                scandetail.ScanInfo.LastScanTime = LastScanTime;
                scandetail.ScanInfo.LastMissNo = LastMissNo;
                scandetail.ScanInfo.LastOutdateNo = LastOutdateNo;
                scandetail.ScanInfo.LastUnplugedNo = LastUnplugedNo;
                scandetail.ScanInfo.LastAllNo = LastAllNo;
                // The up-to-date branch is taken only when the total is exactly the string "0";
                // any other text goes to the problem branch.
                if (LastAllNo.Equals("0"))
                {
                    scandetail.ScanInfo.LastScanStatus = "Up-to-Date";
                    // A pack URI to an image resource compiled into this assembly, built from the
                    // assembly's name at run time.
                    uri = "pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Interface/scan/img-normal.png";
                    scandetail.HasNtordeVik = false;
                    scandetail.Info1 ="Congratulations!" ;
                    scandetail.Info2 ="All drivers on your computer are up-to-date!";
                }
                else
                {
                    string lastScanStatus = " Has Problem Drivers";
                    scandetail.ScanInfo.LastScanStatus = lastScanStatus;
                    uri = "pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Interface/scan/img-problem.png";
                    scandetail.HasNtordeVik = true;
                    // Plural wording is used only for counts above 1, so 0 and 1 both read
                    // "driver".
                    scandetail.Info1 = "Devices missing " + (Convert.ToInt32(LastMissNo) > 1 ? "drivers" : "driver") + ": ";
                    scandetail.Info2 = "Devices with outdated " + (Convert.ToInt32(LastOutdateNo) > 1 ? "drivers" : "driver") + ": ";

                }
                scandetail.StatusImgUrl = uri;
            }
            return scandetail;
        }

        /// <summary>
        /// Get the Last Scan Time
        /// </summary>
        string GetLastScanTime(string strScanTime, ScanInfoDetail scandetail)
        {
            DateTime globalTime = LogicUtil.GetGlobalDateTime(strScanTime);
            // The current time is formatted by LogicUtil.GetFormatTime first, so both values pass
            // through the same parser before DateDiffArray compares them.
            DateTime nowTime = LogicUtil.GetGlobalDateTime(LogicUtil.GetFormatTime());
            string[] diff = Utility.DateDiffArray(globalTime, nowTime);
            // DateDiffArray yields a number and a language key. A number of "-1" shows the key's
            // text alone. Otherwise the text is a format string for the number: {"3", key} gives
            // string.Format(text for key, "3"), and only then are the number and key stored on
            // ScanInfo.
            if (diff[0].Equals("-1"))
            {
                return Language.GetInstance().GetInfoByKey(diff[1]);
            }
            else
            {
                scandetail.ScanInfo.LastScanTimeNumber = diff[0];
                scandetail.ScanInfo.LastScanTimeDesc = diff[1];
                return string.Format(Language.GetInstance().GetInfoByKey(diff[1]), diff[0]);
            }
        }

        /// <summary>
        /// Get All Local Device List
        /// </summary>
        public List<Device> GetAllLocalDeviceList()
        {
            // Runs a new device scan on every call and flattens the devices of each category into
            // one list in ClassList order.
            DeviceManager manager = new DeviceManager();
            var devices = manager.Scan();
            var classes = devices.ClassList;
            var deviceList = new List<Device>();
            foreach (var device in classes.Values.Select(c => c.Devices))
            {
                deviceList.AddRange(device);
            }
            return deviceList;
        }

        /// <summary>
        /// Get The Device With New Driver
        /// </summary>
        public List<Device> GetTheDeviceWithNtordeVik()
        {
            DownloadList downloadList = DownloadList.GetInstance();
            string fileName = downloadList.ReadLocalDownloadListFile();
            // Returns null, not an empty list, when no local download list file name is available.
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            return  downloadList.GetDeviceWithNtordeVik(fileName);
        }
    }
}
