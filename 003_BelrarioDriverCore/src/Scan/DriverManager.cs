/*
 * Builds an encrypted device query from a category/device map, posts it to a driver server, and
 * turns the decrypted XML reply into driver offers attached to local devices. Search filters the
 * devices once, then uses that same ordered list for the query and for both merges, because the
 * server points at devices by their index in that list. MergeDriverList must run before
 * MergeUserSelfDriverList, since the second only looks at devices the first left without an offer.
 * MergeNtordeVik can later add Windows Update results on top of the same device objects. Failures
 * come back inside a SearchResult rather than as exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Net;
using System.Text;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Util;
using System.Runtime.InteropServices;
using Belrario.Driver.Core.DriverUpload;
using System.Management;

namespace Belrario.Driver.Core.Scan
{
    public class DriverManager
    {
        /// <summary>
        /// Outcome of one query. On success the lists are filled; on failure Exception and
        /// ExceptionCode are set, and the request and reply text are kept only for the cases Search
        /// and QueryNetworkNtordeVik pick out.
        /// </summary>
        public class SearchResult
        {
            /// <summary>
            /// Offers from the server (or from Windows Update) that are linked to a device.
            /// </summary>
            public IList<NtordeVik> NtordeVikList;
            /// <summary>
            /// Installed drivers that the server reports with an older date than the installed one;
            /// filled only by Search.
            /// </summary>
            public IList<UserSelfDriver> UserSelfDriverList;
            public Exception Exception;
            /// <summary>
            /// Plain query XML before encryption, kept for HTTP 500 replies and for errors that
            /// mention base 64.
            /// </summary>
            public string ExceptionRequestXml;
            /// <summary>
            /// Raw reply text as received, before decryption.
            /// </summary>
            public string ExceptionResponseXml;
            public DateTime ExceptionTime;
            /// <summary>
            /// Holds an HttpStatusCode name such as "InternalServerError", a WebExceptionStatus
            /// name such as "Timeout", or an exception HResult as a decimal string.
            /// </summary>
            public string ExceptionCode;//ex, such as TimeOut

            public SearchResult()
            {
                Exception = null;
                NtordeVikList = null;
            }
        }

        /// <summary>
        /// Endpoint that QueryNtordeVik posts to; GetTestUrlString reuses its path and query.
        /// </summary>
        private string _serverUrl;
        /// <summary>
        /// Supplies the query XML; it is null when the URL-only constructor is used, so Search and
        /// Exports cannot run then.
        /// </summary>
        private QueryNtordeVikBuilder _queryBuilder;
        /// <summary>
        /// Last non-empty reply received by this instance, kept across calls; it is set before
        /// decryption so Search can report a reply that failed to decode.
        /// </summary>
        private string _serverReturnedExceptionString;

        /// <summary>
        /// Enough for QueryNetworkNtordeVik, which receives an already encrypted request.
        /// </summary>
        public DriverManager(string serverUrl)
        {
            _serverUrl = serverUrl;
        }

        /// <summary>
        /// Needed for Search and Exports, which build the request from the builder.
        /// </summary>
        public DriverManager(string serverUrl, QueryNtordeVikBuilder queryBuilder)
        {
            _serverUrl = serverUrl;
            _queryBuilder = queryBuilder;
        }

        /// <summary>
        /// This requires the constructor that takes a QueryNtordeVikBuilder; with the URL-only
        /// constructor _queryBuilder is null. When the search fails, both driver lists stay null
        /// and Exception and ExceptionCode describe the failure.
        /// </summary>
        public SearchResult Search(IDictionary<string, Category> classList)
        {
            // The order of this list is what the server's MatchedDeviceNo values index into, so it
            // must be the same list passed to both merges below.
            IList<Device> filteredList = FilterClassList(classList);
            _queryBuilder.SetClientDeviceTree(filteredList);

            String queryArguments = _queryBuilder.ToXmlString();
            // The plain XML stays in queryArguments so it can be attached to error results; only
            // the encrypted form is sent.
            String requestData = Encryption.Encrypt(queryArguments);

            SearchResult result = new SearchResult();
            // With three retries the request runs at most four times, with a one-second pause
            // before each retry.
            int retryTimes = 3;
            int currentCount = 0;
            while (true)
            {
                try
                {
                    // Each retry sends the same encrypted request, so the device indices stay
                    // valid.
                    XmlDocument xmlDocument = QueryNtordeVik(requestData);

                    result.NtordeVikList = MergeDriverList(filteredList, xmlDocument);
                    // Must follow MergeDriverList, because it only considers devices that did not
                    // get an offer there.
                    result.UserSelfDriverList = MergeUserSelfDriverList(filteredList, xmlDocument);
                    break;
                }
                catch (WebException we)
                {
                    // Only a failed host name lookup is retried; any other WebException, or a
                    // lookup failure after the third retry, is reported at once.
                    if (we.Message.IndexOf("The remote name could not be resolved") >= 0 && currentCount < retryTimes)
                    {
                        currentCount = currentCount + 1;
                        System.Threading.Thread.Sleep(1000); 
                        continue;
                    }
                    result.Exception = we;
                    // A protocol error carries an HTTP response, which is why the cast to
                    // HttpWebResponse below holds.
                    if (we.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.ExceptionCode = Convert.ToString(((HttpWebResponse)we.Response).StatusCode);
                        if (((HttpWebResponse)we.Response).StatusCode == HttpStatusCode.InternalServerError)
                        {
                            // For HTTP 500 the plain request is kept so the failing query can be
                            // looked at later.
                            result.ExceptionRequestXml = queryArguments;
                            result.ExceptionTime = DateTime.UtcNow;
                        }
                    }
                    else
                    {
                        result.ExceptionCode = we.Status.ToString();
                    }
                }
                catch (Exception e)
                {
                    result.Exception = e;
                    result.ExceptionCode = Convert.ToString(e.HResult);
                    // Errors whose message contains BASE in any case and 64 also keep the request
                    // and, when one was received, the raw reply, so a reply that could not be
                    // decoded can be inspected.
                    if (e.Message != null && e.Message.ToUpper().Contains("BASE") && e.Message.Contains("64"))
                    {
                        result.ExceptionTime = DateTime.UtcNow;
                        result.ExceptionRequestXml = queryArguments;
                        if (_serverReturnedExceptionString != null)
                        {
                            result.ExceptionResponseXml = _serverReturnedExceptionString;
                        }
                    }
                }
                // Reached after any handled error, so only the retry branch above loops again.
                break;
            }
            return result;
        }

        /// <summary>
        /// Produces the same encrypted request that Search would send, without contacting the
        /// server.
        /// </summary>
        public string Exports(IDictionary<string, Category> classList)
        {
            IList<Device> filteredList = FilterClassList(classList);
            _queryBuilder.SetClientDeviceTree(filteredList);
            return Encryption.Encrypt(_queryBuilder.ToXmlString());
        }

        /// <summary>
        /// Skips devices whose hardware ID begins with one of the listed prefixes, compared without
        /// case, and then skips devices whose driver is a NoPerssionDriver. For example,
        /// "usbstor\disk" and "IDE\DiskX" are both dropped. The order of the remaining devices
        /// follows the map values and each category's device order.
        /// </summary>
        private IList<Device> FilterClassList(IDictionary<string, Category> classList)
        {
            // Any ID starting with these strings is left out of the query.
            string[] noSearchPrefix = new string[] { @"ACPI\PNP", "SCSI", "IDE", "storage", "USBSTOR", "UMB" };
            List<Device> list = new List<Device>();
            foreach (Category category in classList.Values)
            {
                foreach (Device device in category.Devices)
                {
                    bool invalidId = false;
                    foreach (string prefix in noSearchPrefix)
                    {
                        if (device.HardwareId.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                        {
                            invalidId = true;
                            break;
                        }
                    }
                    if (!invalidId)
                    {
                        list.Add(device);
                    }
                }
            }
            // The second pass keeps the first pass's order, so the resulting indices stay stable.
            List<Device> list2 = new List<Device>();
            foreach (Device device in list)
            {
                if (!(device.Driver is NoPerssionDriver))
                {
                    list2.Add(device);
                }
            }
            return list2;
        }

        /// <summary>
        /// Sends an already encrypted request once, with no retry. Offers are built by
        /// GetCredibleDriverList and are not tied to any local device list. For WebExceptions other
        /// than protocol errors, ExceptionCode stays null here.
        /// </summary>
        public SearchResult QueryNetworkNtordeVik(string requestData)
        {
            SearchResult result = new SearchResult();

            try
            {
                XmlDocument xmlDocument = QueryNtordeVik(requestData);

                // Each offer gets a fresh Device that only knows the matched hardware ID.
                result.NtordeVikList = GetCredibleDriverList(xmlDocument);
            }
            catch (WebException we)
            {
                result.Exception = we;
                if (we.Status == WebExceptionStatus.ProtocolError)
                {
                    result.ExceptionCode = Convert.ToString(((HttpWebResponse)we.Response).StatusCode);
                    if (((HttpWebResponse)we.Response).StatusCode == HttpStatusCode.InternalServerError)
                    {
                        // The request reaches this method encrypted, so it is decrypted to keep
                        // the plain XML for the error report.
                        result.ExceptionRequestXml = Encryption.Decrypt(requestData);
                        result.ExceptionTime = DateTime.UtcNow;
                    }
                }
            }
            catch (Exception e)
            {
                result.Exception = e;
                result.ExceptionCode = Convert.ToString(e.HResult);
            }
            return result;
        }

        /// <summary>
        /// Posts the request text, reads the whole reply as UTF-8, stores the raw text and returns
        /// it decrypted and parsed as XML. Proxy setup failures become InvalidOperationException,
        /// and an empty reply or "result=error" becomes IOException; Search reports both through
        /// its general catch.
        /// </summary>
        private XmlDocument QueryNtordeVik(string requestData)
        {
            // The request is sent as ASCII bytes, and ContentLength must match this byte count.
            byte[] bytes = Encoding.ASCII.GetBytes(requestData.ToString());

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_serverUrl);

            // With the default proxy disabled, the configured proxy is used; a bad setting is
            // rethrown with its message attached.
            if (!Settings.GetInstance().UseDefaultProxy)
            {
                try
                {
                    request.Proxy = Settings.GetInstance().GetProxy();
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException("Invalid proxy server settings. " + e.Message);
                }
            }

            // The body is sent right away instead of waiting for a 100-Continue reply, and the
            // connection is closed after the call.
            request.ServicePoint.Expect100Continue = false;
            request.KeepAlive = false;
            request.UserAgent = About.GetAgentString();
            // Three minutes in milliseconds, that is 180000; when it runs out, a WebException with
            // status Timeout is raised.
            request.Timeout = 3 * 60 * 1000; // 3 Minutes
            request.Method = "POST";
            request.ContentType = "text/plain; encoding='utf-8'";
            request.ContentLength = bytes.Length;

            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(bytes, 0, bytes.Length);
            }

            string receivedString = null;

            using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream(), Encoding.UTF8))
            {
                receivedString = reader.ReadToEnd();
            }

            // These two replies mean the server had no usable result, so they are treated as
            // failures before any decryption.
            if (String.IsNullOrEmpty(receivedString) || receivedString == "result=error")
            {
                throw new IOException(" Failed to accessing database.");
            }

            // Store it imediatly
            _serverReturnedExceptionString = receivedString;

            // The raw reply is already stored above, so it is still available if decryption or
            // LoadXml throws.
            string resultXml = Encryption.Decrypt(receivedString);

            XmlDocument serverResponse = new XmlDocument();
            serverResponse.LoadXml(resultXml);

            return serverResponse;
        }

        /// <summary>
        /// Reads each Driver child of the root that has a non-empty FilePath and builds an offer
        /// from its fields. A missing child element other than FilePath leads to a
        /// NullReferenceException, and a non-numeric number field leads to a FormatException.
        /// </summary>
        private IList<NtordeVik> GetCredibleDriverList(XmlDocument serverResponse)
        {
            IList<NtordeVik> ntordeViks = new List<NtordeVik>();
            XmlNodeList ntordeViksXmlNodeList = serverResponse.DocumentElement.SelectNodes("Driver");
            foreach (XmlNode node in ntordeViksXmlNodeList)
            {
                if (node.SelectSingleNode("FilePath") != null && !String.IsNullOrEmpty(node.SelectSingleNode("FilePath").InnerText))
                {
                    NtordeVik ntordeVik = new NtordeVik();
                    ntordeVik.MatchedDeviceNo = Convert.ToInt32(node.SelectSingleNode("MatchedDeviceNo").InnerText);
                    ntordeVik.MatchedDeviceId = node.SelectSingleNode("MatchedDeviceId").InnerText;
                    ntordeVik.Name = node.SelectSingleNode("DeviceName").InnerText;
                    ntordeVik.FilePath = node.SelectSingleNode("FilePath").InnerText;
                    ntordeVik.FileSize = Convert.ToInt32(node.SelectSingleNode("FileSize").InnerText);
                    ntordeVik.SetDate(node.SelectSingleNode("Date").InnerText);
                    ntordeVik.Version = node.SelectSingleNode("Version").InnerText;
                    ntordeVik.MfgFilePath = node.SelectSingleNode("MfgFilePath").InnerText;
                    ntordeVik.Provider = node.SelectSingleNode("Provider").InnerText;
                    ntordeVik.TotalFileSize = Convert.ToInt64(node.SelectSingleNode("InfStruSize").InnerText);
                    ntordeVik.InfStruLocation = node.SelectSingleNode("InfStruLocation").InnerText;
                    ntordeVik.ClassGuid = node.SelectSingleNode("ClassGuid").InnerText;

                    // The stand-alone device lets callers reach the hardware ID through
                    // MatchedDevice just as with merged offers.
                    Device currentDevice = new Device();
                    currentDevice.HardwareIdArray = new string[] { ntordeVik.MatchedDeviceId };
                    currentDevice.NtordeVik = ntordeVik;
                    ntordeVik.MatchedDevice = currentDevice;
                    ntordeViks.Add(ntordeVik);
                }
            }
            return ntordeViks;
        }

        /// <summary>
        /// Parses the offers and attaches each one to filteredList[MatchedDeviceNo]. Only offers
        /// that end up linked to a device are returned.
        /// </summary>
        private IList<NtordeVik> MergeDriverList(IList<Device> filteredList, XmlDocument serverResponse)
        {
            IList<NtordeVik> ntordeViks = new List<NtordeVik>();
            XmlNodeList ntordeViksXmlNodeList = serverResponse.DocumentElement.SelectNodes("Driver");

            foreach (XmlNode node in ntordeViksXmlNodeList)
            {
                // Entries without a file path are not offers and are skipped.
                if (node.SelectSingleNode("FilePath") != null && !String.IsNullOrEmpty(node.SelectSingleNode("FilePath").InnerText))
                {
                    NtordeVik ntordeVik = new NtordeVik();
                    ntordeVik.MatchedDeviceNo = Convert.ToInt32(node.SelectSingleNode("MatchedDeviceNo").InnerText);
                    ntordeVik.MatchedDeviceId = node.SelectSingleNode("MatchedDeviceId").InnerText;
                    ntordeVik.Name = node.SelectSingleNode("DeviceName").InnerText;
                    ntordeVik.FilePath = node.SelectSingleNode("FilePath").InnerText;
                    ntordeVik.FileSize = Convert.ToInt32(node.SelectSingleNode("FileSize").InnerText);
                    ntordeVik.SetDate(node.SelectSingleNode("Date").InnerText);
                    ntordeVik.Version = node.SelectSingleNode("Version").InnerText;
                    ntordeVik.MfgFilePath = node.SelectSingleNode("MfgFilePath").InnerText;
                    ntordeVik.Provider = node.SelectSingleNode("Provider").InnerText;
                    ntordeVik.TotalFileSize = Convert.ToInt64(node.SelectSingleNode("InfStruSize").InnerText);
                    ntordeVik.InfStruLocation = node.SelectSingleNode("InfStruLocation").InnerText;
                    ntordeVik.ClassGuid = node.SelectSingleNode("ClassGuid").InnerText;
                    ntordeVik.SignerInformation = node.SelectSingleNode("SignerInformation").InnerText;
                    //Added InfStru file support.
                    if (ntordeVik.InfStruLocation.EndsWith(".infstru"))
                    {
                        // The check is case-sensitive and applies only to the end of
                        // InfStruLocation.
                        ntordeVik.IsInfStru = true;
                    }
                    else
                    {
                        ntordeVik.IsInfStru = false;
                    }
                    ntordeViks.Add(ntordeVik);
                }
            }
            foreach (NtordeVik ntordeVik in ntordeViks)
            {
                // Indices outside 0 to Count-1 cannot refer to a queried device, so those offers
                // stay unlinked and are removed below.
                if (ntordeVik.MatchedDeviceNo < 0 || ntordeVik.MatchedDeviceNo >= filteredList.Count)
                {
                    continue;
                }
                Device device = filteredList[ntordeVik.MatchedDeviceNo];
                // An offer is taken when the device has no driver, its driver has no date string,
                // or the installed date is strictly older; an equal date keeps the installed
                // driver. When several offers share an index, each is compared only with the
                // installed driver, so the last one to pass ends up on the device, and the earlier
                // ones still count as linked.
                if (device.Driver == null || device.Driver.DateString == null || device.Driver.Date < ntordeVik.Date)
                {
                    device.NtordeVik = ntordeVik;
                    ntordeVik.MatchedDevice = device;
                }
            }
            // Removal happens in a second pass because changing the list inside its own foreach
            // would throw.
            IList<NtordeVik> toDelete = new List<NtordeVik>();
            foreach (NtordeVik ntordeVik in ntordeViks)
            {
                 if (ntordeVik.MatchedDevice == null)
                     toDelete.Add(ntordeVik);
            }
            foreach (NtordeVik ntordeVik in toDelete)
                ntordeViks.Remove(ntordeVik);
            return ntordeViks;
        }

        /// <summary>
        /// Parses with en-US rules, so "08/08/2006" becomes 8 August 2006. The kind is marked as
        /// UTC without shifting the time. An empty or unreadable string gives DateTime.MinValue.
        /// </summary>
        private DateTime GetDate(string datetoConvert)
        {
            if (String.IsNullOrEmpty(datetoConvert))
            {
                return DateTime.MinValue;
            }
            else
            {
                try
                {
                    DateTime date = DateTime.Parse(datetoConvert, new System.Globalization.CultureInfo("en-US", true));
                    date = DateTime.SpecifyKind(date, DateTimeKind.Utc);
                    return date;
                }
                catch
                {
                    return DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// Finds devices whose installed driver is newer than the date the server lists for the
        /// same hardware ID, and prepares a registry backup for each valid one. When the reply has
        /// no UserSelfDriverList element, the result is empty.
        /// </summary>
        private IList<UserSelfDriver> MergeUserSelfDriverList(IList<Device> filteredList, XmlDocument serverResponse)
        {
            IList<UserSelfDriver> result = new List<UserSelfDriver>();

            string hardwareid = null, strDriverDate = null;

            XmlNode driverList = serverResponse.DocumentElement.SelectSingleNode("UserSelfDriverList");
            IDictionary<string, DateTime> serverDeviceDateMap = new Dictionary<string, DateTime>();
            if (driverList == null)
            {
                return result;//Contain none information.
            }
            else
            {
                XmlNodeList nodelist = driverList.SelectNodes("UserSelfDriver");

                foreach (XmlNode node in nodelist)
                {
                    hardwareid = node.SelectSingleNode("HardwareID").InnerText;
                    // Doubled backslashes collapse to one and the ID is lower-cased, so
                    // "PCI\\VEN_10EC" written with two backslashes becomes "pci\ven_10ec",
                    // matching the lower-cased lookup below.
                    hardwareid = hardwareid.Replace("\\\\", "\\").ToLower();
                    strDriverDate = node.SelectSingleNode("DriverDate").InnerText;
                    // When one hardware ID appears more than once, only its first date is kept.
                    if (!serverDeviceDateMap.Keys.Contains(hardwareid))
                        serverDeviceDateMap.Add(hardwareid, GetDate(strDriverDate));
                }
            }
            foreach (Device device in filteredList)
            {
                // Only devices without a server offer qualify, and the server date must be
                // strictly older. A server date that could not be parsed is MinValue, so any real
                // installed date is newer than it.
                if (device.NtordeVik == null && device.Driver != null &&
                    serverDeviceDateMap.ContainsKey(device.Driver.MatchingDeviceId.ToLower()) &&
                    serverDeviceDateMap[device.Driver.MatchingDeviceId.ToLower()] < device.Driver.Date)
                {
                    UserSelfDriver userSelfDriver = new UserSelfDriver();
                    userSelfDriver.MatchedDeviceIdFromServer = device.Driver.MatchingDeviceId;
                    userSelfDriver.MatchedOSVersion = OsVersion.ThisMachine.ToString();
                    userSelfDriver.MatchedDevice = device;
                    result.Add(userSelfDriver);
                }
            }

            // Invalid entries are collected and removed after the loop, because the list cannot be
            // changed while it is being enumerated.
            IList<UserSelfDriver> notValidlayers = new List<UserSelfDriver>();
            foreach (UserSelfDriver layer in result)
            {
                if (!layer.Valid)
                {
                    // Each invalid entry shows a message box naming its matching device ID.
                    System.Windows.Forms.MessageBox.Show(layer.MatchedDevice.Driver.MatchingDeviceId + " invalid");
                    notValidlayers.Add(layer);
                }
                else
                {
                    string deviceKey;
                    deviceKey = layer.MatchedDevice.DriverKey;
                    //  backup related changes
                    Backup.Driver driver = new Backup.Driver(Microsoft.Win32.Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Control\\Class\\" + deviceKey));
                    // The backup reads the driver's key under the Control\Class registry branch of
                    // the local machine, using the device's DriverKey.
                    layer.BackUpDriver = driver;
                    Backup.Category category = new Belrario.Driver.Backup.Category();
                    category.ClassGuid = layer.MatchedDevice.Category.Guid;
                    category.ClassName = layer.MatchedDevice.Category.Name;
                    category.ClassFullName = layer.MatchedDevice.Category.FullName;
                    driver.Category = category;
                }
            }
            // Removal is left until here so the loop above can finish enumerating.
            foreach (UserSelfDriver layer in notValidlayers)
            {
                result.Remove(layer);
            }
            return result;
        }

        /// <summary>
        /// Windows Update drivers fill devices that have no offer yet, if they are newer than the
        /// installed driver. They overwrite an existing offer only when strictly newer. On
        /// overwrite, MatchedDeviceId, MatchedDevice and ClassGuid keep their earlier values, and the
        /// server package's own fields are cleared. A FileSize above int.MaxValue makes
        /// Convert.ToInt32 throw OverflowException.
        /// </summary>
        public IList<NtordeVik> MergeNtordeVik(IList<WUA.WUADriver> windowsUpdateResult, IDictionary<string, Category> classList)
        {
            bool timeout = WUA.GetInstance().ScanTimeOut;

            // Every Windows Update driver is tested against every device, so one driver can apply
            // to several compatible devices.
            foreach (Category category in classList.Values)
            {
                foreach (WUA.WUADriver driver in windowsUpdateResult)
                {
                    foreach (Device device in category.Devices)
                    {
                        if (device.IsCompatible(driver.HardwareId))
                        {
                            // With no offer yet, the first compatible driver newer than the
                            // installed one creates an offer. Later drivers replace it only if
                            // strictly newer, so of dates 1 May, 3 May and 3 May the first 3 May
                            // driver wins.
                            if (device.NtordeVik == null)
                            {
                                if (device.Driver == null || device.Driver.Date < driver.Date)
                                {
                                    NtordeVik ntordeVik = new NtordeVik();
                                    ntordeVik.MatchedDeviceId = driver.HardwareId;
                                    ntordeVik.Name = driver.DeviceName;
                                    ntordeVik.FilePath = driver.FilePath;
                                    ntordeVik.FileSize = Convert.ToInt32(driver.FileSize);
                                    ntordeVik.Date = driver.Date;
                                    ntordeVik.Version = string.Empty;
                                    ntordeVik.FromWindowUpdate = true;
                                    ntordeVik.Provider = driver.Provider;
                                    device.NtordeVik = ntordeVik;
                                    ntordeVik.MatchedDevice = device;
                                }
                            }
                            else
                            {
                                // This is compared with the current offer's date, not the
                                // installed driver's date.
                                if (device.NtordeVik.Date < driver.Date)
                                {
                                    device.NtordeVik.Name = driver.DeviceName;
                                    device.NtordeVik.FilePath = driver.FilePath;
                                    device.NtordeVik.FileSize = Convert.ToInt32(driver.FileSize);
                                    device.NtordeVik.Date = driver.Date;
                                    device.NtordeVik.Version = string.Empty;
                                    device.NtordeVik.FromWindowUpdate = true;
                                    device.NtordeVik.Provider = driver.Provider;
                                    device.NtordeVik.IsInfStru = false;
                                    device.NtordeVik.InfStruLocation = null;
                                    device.NtordeVik.TotalFileSize = 0;
                                    device.NtordeVik.MfgFilePath = null;
                                    device.NtordeVik.SignerInformation = null;
                                }
                            }
                        }
                    }
                }
            }

            // Collects the offers of all devices in the map, including offers set earlier by
            // MergeDriverList, not only the ones changed here.
            List<NtordeVik> ntordeViks = new List<NtordeVik>();
            foreach (Category category in classList.Values)
            {
                foreach (Device device in category.Devices)
                {
                    if(device.NtordeVik != null)
                    {
                        ntordeViks.Add(device.NtordeVik);
                    }
                }
            }
            return ntordeViks;
        }

        /// <summary>
        /// Adds &lt;nodeName&gt;value&lt;/nodeName&gt; under parentNode.
        /// </summary>
        private void WriteNode(XmlDocument xmlDocument, XmlElement parentNode, String nodeName, String nodeValue)
        {
            XmlElement localElement = xmlDocument.CreateElement(nodeName);
            XmlNode textNode = xmlDocument.CreateNode(XmlNodeType.Text, nodeName, "");
            textNode.Value = nodeValue;
            // Reading OuterXml makes the text be serialized; if that raises ArgumentException, the
            // element is written empty instead.
            try
            {
                string s = textNode.OuterXml;
            }
            catch (ArgumentException)
            {
                textNode.Value = "";
            }
            localElement.AppendChild(textNode);
            parentNode.AppendChild(localElement);
        }

        /// <summary>
        /// The Conditional attribute drops calls to this method unless DEBUG is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        void WriteMockDevice(XmlDocument xmlDocument, XmlElement driver)
        {
            XmlElement device = xmlDocument.CreateElement("Device");
            driver.AppendChild(device);

            // Adds one fixed Device element under the given parent, with its hardware ID
            // URL-encoded.
            device.SetAttribute("No", "60");
            WriteNode(xmlDocument, device, "ClassGuid", "{4d36e972-e325-11ce-bfc1-08002be10318}");
            WriteNode(xmlDocument, device, "ClassName", "Net");
            WriteNode(xmlDocument, device, "ClassFullName", "Network adapters");
            WriteNode(xmlDocument, device, "CompatibleIds", "");
            WriteNode(xmlDocument, device, "Desc", "Realtek 8185 Extensible Wireless Device");
            WriteNode(xmlDocument, device, "FriendlyName", "");
            WriteNode(xmlDocument, device, "HardwareId", System.Web.HttpUtility.UrlEncode(@"PCI\VEN_10EC&DEV_8185&SUBSYS_818510EC&REV_20"));
            WriteNode(xmlDocument, device, "HardwareIdArray", System.Web.HttpUtility.UrlEncode(@"PCI\VEN_10EC&DEV_8185&SUBSYS_818510EC&REV_20"));
            WriteNode(xmlDocument, device, "LocationInfomation", "Realtek");
            WriteNode(xmlDocument, device, "Mfg", "Realtek Semiconductor Corp");
        }

        /// <summary>
        /// Appends a fixed fake device with an installed driver; classList must already hold at
        /// least one device, because its category is copied from classList[0].
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        void WriteMockDriver(IList<Device> classList)
        {
            Belrario.Driver.Core.Domain.Driver driver = new Belrario.Driver.Core.Domain.Driver();
            driver.Date = new DateTime(2006, 8, 8, 0, 0, 0, DateTimeKind.Utc);
            driver.DateString = "08/08/2006";
            driver.Desc = "ATI SMBus";
            driver.Version = "2.7.3.0";
            driver.MatchingDeviceId = @"PCI\VEN_1002&DEV_4372";
            driver.ProviderName = "Realtek";

            Device newDevice = new Device();
            newDevice.Category = classList[0].Category;
            newDevice.Desc = "ATI SMBus";
            // Splitting on commas turns the single ID into a one-element array, and the empty
            // compatible-ID string into an array holding one empty string.
            newDevice.HardwareIdArray = (@"PCI\VEN_1002&DEV_4372").Split(new char[] { ',' });
            newDevice.CompatibleIds = "".Split(new char[] { ',' });
            newDevice.LocationInfomation = "Realtek";
            newDevice.Mfg = "Realtek";

            newDevice.Driver = driver;
            classList.Add(newDevice);
        }

        /// <summary>
        /// Keeps the path and query of _serverUrl but sends them over http to the host returned by
        /// Settings.GetTestServer().
        /// </summary>
        private string GetTestUrlString()
        {
            return "http://" + Settings.GetTestServer() + new System.Uri(_serverUrl).PathAndQuery;
        }

        /// <summary>
        /// Compiled in only with DEBUG; writes to a file in the current working directory.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void WriteTestServerResponse(string content)
        {
            File.WriteAllText("debug-response.xml", content);
        }
        /// <summary>
        /// Compiled in only with DEBUG; writes nothing when the list is empty.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void WriteWUADriverList(List<WUA.WUADriver> windowsUpdateResult)
        {
            if(windowsUpdateResult.Count>0)
            { 
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement rootNode = document.CreateElement("WUADriver");
            document.AppendChild(rootNode);

            rootNode.SetAttribute("Count", windowsUpdateResult.Count.ToString());
            // The fields of all drivers are written as siblings directly under the root, with
            // Count giving the number of drivers.
            foreach (WUA.WUADriver driver in windowsUpdateResult)
            {
                WriteNode(document, rootNode, "HardwareId", driver.HardwareId);
                WriteNode(document, rootNode, "DeviceName", driver.DeviceName);
                WriteNode(document, rootNode, "FilePath", driver.FilePath);
                WriteNode(document, rootNode, "FileSize", driver.FileSize.ToString());
                WriteNode(document, rootNode, "Date", driver.Date.ToString("yyyy-MM-dd hh:mm:ss"));
                WriteNode(document, rootNode, "Provider", driver.Provider);
            }
            // The file is written relative to the current working directory and replaces any
            // earlier copy.
            File.WriteAllText("WUADriver.xml", document.OuterXml);
        }
        }
    }
}
