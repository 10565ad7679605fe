/*
 * Sends usage hits to Google Analytics as form-encoded key=value strings: screen views,
 * exceptions, events, clicks and timings. Each public method stores Settings.GetInstance() in the
 * shared static field and returns at once when UploadHardwareInfo is false. Otherwise it builds
 * the common prefix with GetPublicPart, appends its own keys, and hands the ASCII bytes to a
 * BackgroundWorker that posts them and ignores every failure. The batch method splits events into
 * groups of GOOGLE_ANALYTICS_BATCH_LIMIT_NUMBER, one hit per line, and posts each group to the
 * batch URL. GetMachineGuid reports its own failure as an exception hit, with a per-thread flag
 * that stops that report from recursing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Belrario.Driver.Core.Register;
using License = Belrario.Driver.Core.Register.License;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Belrario.Driver.Core.Util;
using System.Globalization;
using System.ComponentModel;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Net.NetworkInformation;

namespace Belrario.Driver.Core.Domain
{
    public class GoogleAnalytics
    {
        /// <summary> 
        /// 批量发送google analytics数量上限
        /// </summary> 
        public static readonly int GOOGLE_ANALYTICS_BATCH_LIMIT_NUMBER = 20;
        #region google analyticsjiemi
        /// <summary>
        /// 版本
        /// </summary>
        private const string version = "v=1";
        /// <summary>
        /// ID  
        /// </summary>
        private const string tuid = "&tid=YOUR_TRACKING_ID";
        /// <summary>
        /// 客户标识UUID(此产品为machine guid
        /// </summary>
        private const string cuid = "&cid=";
        /// <summary>
        /// 页面查看(screenview)， 异常(exception) ， 事件(event) ， 考核时间(timing)
        /// </summary>
        private const string ttype = "&t=";
        /// <summary>
        /// 产品名称
        /// </summary>
        private const string product = "&an=";
        /// <summary>
        /// 产品版本号
        /// </summary>
        private const string product_version = "&av=";
        /// <summary>
        /// 屏幕分辨率
        /// </summary>
        private const string resolution = "&sr=";

        /// <summary>
        /// screen name
        /// </summary>
        private const string screen_name = "&cd=";
        /// <summary>
        /// 异常信息
        /// </summary>
        private const string exceptionInfo = "&exd=";
        /// <summary>
        /// 是否为致命异常
        /// </summary>
        private const string exceptionFatal = "&exf=";
        /// <summary>
        /// 事件类型
        /// </summary>
        private const string eventCategory = "&ec=";
        /// <summary>
        /// 事件行为
        /// </summary>
        private const string eventAction = "&ea=";
        /// <summary>
        /// 事件标签
        /// </summary>
        private const string eventLable = "&el=";
        /// <summary>
        /// 事件数值
        /// </summary>
        private const string eventValue = "&ev=";
        /// <summary>
        /// 评论（Product)行为
        /// </summary>
        private const string product_action = "&pa=";
        /// <summary>
        /// 评论的(Product)名称
        /// </summary>
        private const string product_nm = "&pr1nm=";
        /// <summary>
        /// 用户时间类别（User timing category)
        /// </summary>
        private const string time_category = "&utc=";
        /// <summary>
        /// 用户时间变量（User timing variable name)
        /// </summary>
        private const string time_variable = "&utv=";
        /// <summary>
        /// 用户时间标签（User timing label)
        /// </summary>
        private const string time_lable = "&utl=";
        /// <summary>
        /// 用户锁耗时时间（User timing time)
        /// </summary>
        private const string time = "&utt=";
        /// <summary>
        /// Custom Dimension 1 自定义维度， 也就是产品、增值包，摸个功能 version CD 索引：1 范围：用户 示例值：Premium Version
        /// </summary>
        private const string user_version = "&cd1=";

        /// <summary>
        /// Custom Dimension 2 自定义维度
        /// </summary>
        private const string attribute_Version = "&cd2="; 

        /// <summary>
        /// 安装ID
        /// </summary>
        private const string installer_id = "&aiid=";
        /// <summary>
        /// 查看screen
        /// </summary>
        private const string screen_view = "screenview";
        /// <summary>
        /// 捕捉到异常
        /// </summary>
        private const string exception = "exception";
        /// <summary>
        /// 接受到事件
        /// </summary>
        private const string eventEx = "event";

        /// <summary>
        /// 接受到timing数据
        /// </summary>
        private const string timming = "timing";
        #endregion

        /// <summary>
        /// Overwritten by every public send method on each call; the workers read
        /// Settings.GetInstance() directly rather than this field.
        /// </summary>
        private static Settings settings;

        /// <summary>
        /// Per-thread, so a failure report running on one thread does not stop reports from other
        /// threads.
        /// </summary>
        [ThreadStatic]
        private static bool reportingMachineGuidFailure;

        /// <summary>
        /// Google Analytics 页面统计
        /// </summary>
        public static void ScreenAnalytics(String appVersion, String Page)
        {
            settings = Settings.GetInstance();
            if (!settings.UploadHardwareInfo)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(GetPublicPart(appVersion));
            sb.Append(ttype + screen_view);
            sb.Append(screen_name + Page);
           

            // Encoding.ASCII turns any non-ASCII character in the values into '?'.
            SendToGoogleAnalytics(Encoding.ASCII.GetBytes(sb.ToString()));
        }

        /// <summary>
        /// Google Analytics 异常统计
        /// </summary>
        public static void ExceptionAnalytics(String appVersion,String errorData,int State)
        {
            settings = Settings.GetInstance();
            if (!settings.UploadHardwareInfo)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(GetPublicPart(appVersion));
            sb.Append(ttype + exception);
            sb.Append(exceptionInfo + errorData);
            // The integer goes in as its decimal text; GetMachineGuid passes 0.
            sb.Append(exceptionFatal + State.ToString());

            SendToGoogleAnalytics(Encoding.ASCII.GetBytes(sb.ToString()));
        }

        public static void NormalEventAnalytics(String appVersion, String Category, String Action, String label, String value)
        {
            settings = Settings.GetInstance();
            if (!settings.UploadHardwareInfo)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(GetPublicPart(appVersion));
            sb.Append(ttype + eventEx);
            sb.Append(eventCategory+ Category);
            sb.Append(eventAction + Action);
            sb.Append(eventLable + label);
            sb.Append(eventValue + value);
            // The value is sent exactly as passed, with no padding, unlike EventAnalytics.
            SendToGoogleAnalytics(Encoding.ASCII.GetBytes(sb.ToString()));
        }

        public static void NormalEventAnalyticsBatch(String app_version,String [] category_array, String [] action_array, String [] label_array,String [] value_array)
        {
            // Any null array ends the call silently; this is checked before the settings are read.
            if (category_array == null || action_array == null || label_array == null || value_array == null)
            {
                return;
            }
            int [] array_length = {category_array.Length,action_array.Length,label_array.Length,value_array.Length};
            // All four arrays must have the same length, otherwise nothing is sent.
            if (array_length.Distinct().Count() != 1)
            {
                return;
            }
            settings = Settings.GetInstance();
            if (!settings.UploadHardwareInfo)
            {
                return;
            }

            // Number of batches, rounded up: 45 events give 45/20 = 2 with remainder 5, so 3
            // batches of 20, 20 and 5. An empty set of arrays gives 0 batches, and nothing is
            // posted.
            int count = category_array.Length / GOOGLE_ANALYTICS_BATCH_LIMIT_NUMBER;
            if (category_array.Length % GOOGLE_ANALYTICS_BATCH_LIMIT_NUMBER > 0)
            {
                count++;
            }
            int interval = GOOGLE_ANALYTICS_BATCH_LIMIT_NUMBER;
            for (int i = 0; i < count; i++)
            {
                String[] category_array_batch = category_array.Skip(i * interval).Take(interval).ToArray();
                String[] action_array_batch = action_array.Skip(i * interval).Take(interval).ToArray();
                String[] label_array_batch = label_array.Skip(i * interval).Take(interval).ToArray();
                String[] value_array_batch = value_array.Skip(i * interval).Take(interval).ToArray();

                List<String> instructList = new List<String>();
                // Built once per batch, so the machine id lookup runs again for each batch.
                String public_part = GetPublicPart(app_version);
                for (int j = 0; j < category_array_batch.Length; j++)
                {
                    String instruct = public_part;
                    instruct += ttype + eventEx;
                    instruct += eventCategory + category_array_batch[j];
                    instruct += eventAction + action_array_batch[j];
                    instruct += eventLable + label_array_batch[j];
                    instruct += eventValue + value_array_batch[j];
                    instructList.Add(instruct);
                }
                // Lines are joined with Environment.NewLine, and each batch becomes one POST.
                String output = String.Join(Environment.NewLine, instructList.ToArray());
                SendToGoogleAnalyticsBatch(Encoding.ASCII.GetBytes(output));
            }           
        }

        /// <summary>
        /// Google Analytics 事件统计
        /// </summary>
        public static void EventAnalytics(String appVersion, String Category, String Action, String label, int valua, bool isFirstScan)
        {
            settings = Settings.GetInstance();
            if (!settings.UploadHardwareInfo)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(GetPublicPart(appVersion));
            sb.Append(ttype + eventEx);
            sb.Append(eventCategory + Category);
            sb.Append(eventAction + Action);
            if (isFirstScan)
            {
                // Uses the same "&el=" key as eventLable, with a "first-" prefix on the label.
                sb.Append("&el=first-" + label + "-" + valua.ToString().PadLeft(4, '0'));
            }
            else
            {
                // Example: label "scan" and valua 7 give "scan-0007". PadLeft never truncates, so
                // 12345 stays "12345", and -5 becomes "00-5".
                sb.Append(eventLable + label + "-" + valua.ToString().PadLeft(4, '0'));
            }

            sb.Append(eventValue + valua.ToString().PadLeft(4, '0'));

            SendToGoogleAnalytics(Encoding.ASCII.GetBytes(sb.ToString()));
        }

        /// <summary>
        /// Google Analytics 点击统计
        /// </summary>
        public static void ActiontAnalytics(String appVersion, String view, String label)
        {
            settings = Settings.GetInstance();
            if (!settings.UploadHardwareInfo)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(GetPublicPart(appVersion));
            sb.Append(ttype + eventEx);
            // The view goes both to the event category and to the screen name (cd); the action is
            // always "click".
            sb.Append(eventCategory + view);
            sb.Append(eventAction + "click");
            sb.Append(eventLable + label);
            sb.Append(screen_name+view);
            SendToGoogleAnalytics(Encoding.ASCII.GetBytes(sb.ToString()));
        }

        /// <summary>
        /// Google Analytics 点击统计
        /// </summary>
        public static void ExceptionActiontAnalytics(String appVersion, String exceptionInfo,String action, String label,String type)
        {
            settings = Settings.GetInstance();
            if (!settings.UploadHardwareInfo)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(GetPublicPart(appVersion));
            sb.Append(ttype + eventEx);
            // The parameter exceptionInfo hides the "&exd=" constant in this method, so the
            // argument becomes the event category. The label is sent empty.
            sb.Append(eventCategory + exceptionInfo);
            sb.Append(eventAction + action);
            sb.Append(eventLable+"");
            sb.Append(screen_name + type);

            SendToGoogleAnalytics(Encoding.ASCII.GetBytes(sb.ToString()));
        }

        /// <summary>
        /// Google Analytics 驱动点击统计
        /// </summary>
        public static void DriversExceptionActiontAnalytics(String appVersion, String Drivers, String action, String downUrlMD5, String type, String exceptionInfo)
        {
            settings = Settings.GetInstance();
            if (!settings.UploadHardwareInfo)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(GetPublicPart(appVersion));
            sb.Append(ttype + eventEx);
            sb.Append(eventCategory + Drivers);
            sb.Append(eventAction + action);
            // The parameter exceptionInfo hides the constant here too. The label has the form
            // downUrlMD5-[exceptionInfo].
            sb.Append(eventLable + downUrlMD5 + "-[" + exceptionInfo + "]");
            sb.Append(screen_name + type);

            SendToGoogleAnalytics(Encoding.ASCII.GetBytes(sb.ToString()));
        }

        /// <summary>
        /// Google Analytics 计时统计
        /// </summary>
        public static void TimmingtAnalytics(String appVersion, String category, String variable,String label,long time)
        {
            settings = Settings.GetInstance();
            if (!settings.UploadHardwareInfo)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(GetPublicPart(appVersion));
            sb.Append(ttype + timming);
            sb.Append(time_category + category);
            sb.Append(time_variable + variable);
            sb.Append(time_lable + label);
            // Qualified with the class name because the long parameter named time hides the
            // "&utt=" constant.
            sb.Append(GoogleAnalytics.time+time);

            SendToGoogleAnalytics(Encoding.ASCII.GetBytes(sb.ToString()));
        }

        /// <summary>
        /// Returns as soon as the worker starts; each hit gets its own BackgroundWorker, and the
        /// completion handler does nothing.
        /// </summary>
        private static void SendToGoogleAnalytics(byte[] buffer)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;

            worker.DoWork += worker_DoWork;

            /* Optional! This is executed when the worker is done or is cancelled. */
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;

            worker.RunWorkerAsync(buffer);
        }

        private static void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                byte[] buffer = (byte[])e.Argument;

                HttpWebRequest _Request = (HttpWebRequest)HttpWebRequest.Create(URLManager.GOOGLE_ANALYTICS_URL);
                _Request.Method = "POST";
                _Request.ContentType = "application/x-www-form-urlencoded";
                _Request.ContentLength = (long)buffer.Length;

                // A custom proxy from Settings is used only when UseDefaultProxy is false;
                // otherwise the request keeps the default proxy.
                if (!Settings.GetInstance().UseDefaultProxy)
                {
                    _Request.Proxy = Settings.GetInstance().GetProxy();
                }
                // The body is written and the request aborted straight away; no response is read.
                // Any exception, network failures included, is swallowed by the empty catch.
                _Request.GetRequestStream().Write(buffer, 0, buffer.Length);
                _Request.Abort();
            }
            catch (Exception)
            {
            }
        }

        private static void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //已结束
        }

        private static void SendToGoogleAnalyticsBatch(byte[] buffer)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;

            worker.DoWork += worker_batch_DoWork;

            /* Optional! This is executed when the worker is done or is cancelled. */
            worker.RunWorkerCompleted += worker_batch_RunWorkerCompleted;

            worker.RunWorkerAsync(buffer);
        }

        private static void worker_batch_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                byte[] buffer = (byte[])e.Argument;

                // Same as worker_DoWork except that it posts to the batch URL.
                HttpWebRequest _Request = (HttpWebRequest)HttpWebRequest.Create(URLManager.GOOGLE_ANALYTICS_BATCH_URL);
                _Request.Method = "POST";
                _Request.ContentType = "application/x-www-form-urlencoded";
                _Request.ContentLength = (long)buffer.Length;

                if (!Settings.GetInstance().UseDefaultProxy)
                {
                    _Request.Proxy = Settings.GetInstance().GetProxy();
                }
                _Request.GetRequestStream().Write(buffer, 0, buffer.Length);
                _Request.Abort();
            }
            catch (Exception)
            {
            }
        }

        private static void worker_batch_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //已结束
        }


        /// <summary>
        /// Order: protocol version, tracking id, hashed machine id, UI culture, resolution, product
        /// name and version, installer id only when non-empty, cd1 from the License indexer for
        /// appVersion, cd2, then a user agent.
        /// </summary>
        private static string GetPublicPart(String appVersion)
        {
            String installerID = PartnerConfig.installer_id;
            String publicPart = version;
            publicPart += tuid;
            // GetMachineGuid runs twice per prefix, for cid and for cd2. If the lookup fails, each
            // call can send its own exception report.
            publicPart += cuid + GetMachineGuid();
            publicPart += "&ul=" + CultureInfo.InstalledUICulture.Name;
            publicPart += resolution + GetResolution();
            publicPart += product + "Driver Easy";
            publicPart += product_version + appVersion;
            if (!String.IsNullOrEmpty(installerID))
            {
                publicPart += installer_id + installerID;
            }
            publicPart += user_version + License.GetInstance()[appVersion];
            publicPart += attribute_Version + GetMachineGuid();
            // The OS string from OsVersion.getOS is placed inside a fixed browser-style user
            // agent.
            publicPart += "&ua=Mozilla/5.0 (Windows NT " + OsVersion.getOS() + "; Trident/7.0; rv:11.0) like Gecko";
            return publicPart.ToString();
        }

        private static string GetResolution()
        {
            // Primary screen only, formatted as width x height, for example "1920x1080".
            return Screen.PrimaryScreen.Bounds.Width.ToString() + "x" + Screen.PrimaryScreen.Bounds.Height.ToString();
        }
        
        /// <summary>
        /// Reads MachineGuid from the 64-bit registry view, so a 32-bit process reads the same
        /// value. It returns the SHA-256 of that value's ASCII bytes as 64 lowercase hex characters
        /// with no dashes. A missing key or value throws into the outer catch and yields an empty
        /// string.
        /// </summary>
        public static String GetMachineGuid()
        {
            String guid = String.Empty;
            try
            {
                string location = @"SOFTWARE\Microsoft\Cryptography";
                string name = "MachineGuid";

                RegistryKey localMachineX64View = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                using (RegistryKey rk = localMachineX64View.OpenSubKey(location))
                {
                    if (rk == null)
                        throw new KeyNotFoundException(string.Format("Key Not Found: {0}", location));

                    object machineGuid = rk.GetValue(name);
                    if (machineGuid == null)
                        throw new IndexOutOfRangeException(string.Format("Index Not Found: {0}", name));

                    rk.Close();
                    localMachineX64View.Close();
                    guid = String.Empty;
                    try
                    {
                        // A hashing failure leaves the result empty without sending a report.
                        SHA256Managed hash = new SHA256Managed();
                        byte[] hashbytes = Encoding.ASCII.GetBytes(machineGuid.ToString());
                        guid = BitConverter.ToString(hash.ComputeHash(hashbytes)).Replace("-", "").ToLower();
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception e)
            {
                // On failure this reports an exception hit, which calls GetPublicPart and so this
                // method again; nested failures during that report are not reported again.
                // GoogleAnalytics.version is the protocol string "v=1", not the app version.
                if (!reportingMachineGuidFailure)
                {
                    reportingMachineGuidFailure = true;
                    try
                    {
                        ExceptionAnalytics(GoogleAnalytics.version, Belrario.Driver.Core.Util.Utility.get_inner_excetion_message(e),0);
                    }
                    finally
                    {
                        reportingMachineGuidFailure = false;
                    }
                }
            }

            return guid;
        }
    }
}
