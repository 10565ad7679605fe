/*
 * Uninstalls one driver: Execute reads an encrypted descriptor from the temp folder, then runs the
 * removal on a BackgroundWorker while a modal WaitePrompt blocks the UI. The worker removes the
 * device by hardware ID and then removes the driver's OEM inf package, storing the outcome in the
 * shared _uninstallResult and passing an error string through e.Result. The completion handler
 * closes the prompt and either shows the error, or writes a result XML to the temp folder, rescans
 * devices and reports success. Fields set in Execute are read by both handlers, so Execute must
 * run before either of them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Belrario.DriverInstall.UI;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;
using Belrario.Driver.Backup;
using System.Xml;
using Belrario.Driver.Backup.Encryption;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Tools.Common;

namespace Belrario.DriverInstall.Uninstall
{
    class UninstallDriver
    {
        const string UninstallFileName = "DriverUninstall.xml";
        const string UninstallResuleFileName = "driverUninstallresult.xml";
        /// <summary>
        /// These are error codes from SetupUninstallOEMInf that DoWork counts as success under the
        /// conditions checked there.
        /// </summary>
        const int nErrFileNotInStore = -536870340;
        const int nErrFileNotFound = 2;

        private Language _language;
        private WaitePrompt _waitePrompt;
        private Domain.Driver _driver;
        private RestoreUninstallResult _uninstallResult;
        private string _hardwareID;

        /// <summary>
        /// 读取卸载的驱动信息
        /// </summary>
        /// <returns></returns>
        private Domain.Driver GetUninstallDriver()
        {
            Domain.Driver driver = null;

            // Returns null, which makes Execute stop silently, when the descriptor file is absent
            // or decrypts to null or an empty string.
            string fullName = Path.Combine(Path.GetTempPath(), UninstallFileName);
            if (!File.Exists(fullName))
                return driver;

            //加载卸载内容
            string encryptContent = File.ReadAllText(fullName);

            //解密
            string content = Encryption.Decrypt(encryptContent);
            if (string.IsNullOrEmpty(content))
                return driver;

            try
            {
                //加载驱动卸载参数
                XmlDocument doc = new XmlDocument();
                // With no resolver, references to external DTDs or entities in the decrypted text
                // are not fetched.
                doc.XmlResolver = null;
                doc.LoadXml(content);
                XmlNode node = doc.SelectSingleNode("Driver");


                driver = new Domain.Driver();
                driver.InfFileName = node.SelectSingleNode("InfFileName").InnerText;
                // Only the exact lowercase text true sets the flag, so True or 1 read as false;
                // InfFileName and IsDisplay are the only fields read from the descriptor.
                driver.IsDisplay = node.SelectSingleNode("IsDisplay").InnerText.Equals("true") ? true : false;
            }
            catch(Exception exception)
            {
            }

            return driver;
        }

        /// <summary>
        /// 执行卸载
        /// </summary>
        /// <param name="HardwareID"></param>
        public void Execute(string HardwareID)
        {
            this._hardwareID = HardwareID;

            // An empty ID or a missing descriptor returns before any dialog is built, so no result
            // file is written.
            if (string.IsNullOrEmpty(this._hardwareID))
                return;

            //获取要卸载的信息
            _driver = GetUninstallDriver();
            if (_driver == null)
                return;

            _language = Language.GetInstance(); ;

            _waitePrompt = new WaitePrompt();
            _waitePrompt.TitleText = _language.GetString("UninstallTitle");


            // Defaults to failure and no restart; DoWork overwrites both values only if the device
            // removal succeeds.
            _uninstallResult = new RestoreUninstallResult();
            _uninstallResult.NeedRestart = false;      //默认不需要重启
            _uninstallResult.IsSucceed = false;          //默认为失败

            BackgroundWorker uninstallWorker = new BackgroundWorker();
            uninstallWorker.WorkerReportsProgress = true;

            uninstallWorker.DoWork += new DoWorkEventHandler(UninstallWorker_DoWork);
            uninstallWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UninstallWorker_RunWorkerCompleted);            
            // The worker starts before ShowDialog, but because the form already exists on this
            // thread, its completion event is posted back here and handled inside the dialog's
            // message loop, where Close ends ShowDialog.
            uninstallWorker.RunWorkerAsync();

            _waitePrompt.ShowDialog();
        }

        private void UninstallWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool bSuccess;
            int nResult = 0;

            string strError = "";

            //开始卸载
            if (!ToolsDeviceManager.Remove(_hardwareID))
            {
                // The Err: prefix marks a language key: the completion handler strips those four
                // characters and looks up UninstallFailed.
                e.Result = "Err:UninstallFailed";
                return;
            }
                       

            //卸载成功则启动驱动包清除进程
            bSuccess = WinDDK.SetupUninstallOEMInf(_driver.InfFileName, UninstallOEMInf.SUOI_FORCEDELETE, IntPtr.Zero);
            
            if (!bSuccess)
            {
                // Read right after the failing call so that no later call replaces the error code.
                nResult = Marshal.GetLastWin32Error();
                // Not-in-store always counts as success; file-not-found counts only for display
                // drivers; any other code is passed on as its decimal text.
                if (nResult == nErrFileNotInStore)
                {
                    bSuccess = true;                    
                }
                else if (nResult == nErrFileNotFound && _driver.IsDisplay)
                    bSuccess = true;
                else
                    strError = nResult.ToString();
            }

            _uninstallResult.IsSucceed = bSuccess;
            // Display drivers always report that a restart is needed, whether or not the uninstall
            // succeeded.
            _uninstallResult.NeedRestart = _driver.IsDisplay;            

            // An empty string signals success to the completion handler.
            e.Result = strError;
        }

        private void UninstallWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //关闭窗体
            _waitePrompt.Close();

            string strError = e.Result as string;            

            // Any non-empty result is an error: Err: results are translated, numeric codes are
            // shown as they are, and the method returns without writing the result file or
            // rescanning.
            if (strError != "")
            {
                StringBuilder message = new StringBuilder();
                if (strError != null && strError.StartsWith("Err:"))
                {
                    message.AppendLine(_language.GetString("UninstallError")).AppendLine().AppendFormat("{0} {1}",
                       _language.GetString("ErrorDetail"),
                       _language.GetString(strError.Substring(4, strError.Length - 4)));
                }
                else
                {
                    message.AppendLine(_language.GetString("UninstallError")).AppendLine().AppendFormat("{0} {1}",
                       _language.GetString("ErrorDetail"),
                       strError);
                }                

                MessageBox.Show(message.ToString(), 
                    _language.GetString("DriverUninstall"), MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            //write the result message file
            string resultFileName = Path.Combine(Path.GetTempPath(), UninstallResuleFileName);
            // Reached only when DoWork returned an empty string, which happens only after it set
            // IsSucceed to true; any older result file is deleted first.
            if (File.Exists(resultFileName))
                File.Delete(resultFileName);

            XmlDocument resultDocument = new XmlDocument();
            resultDocument.AppendChild(resultDocument.CreateXmlDeclaration("1.0", "UTF-8", null));

            // Layout: a DriverUninstall root holding DriverUninstallResult, which holds
            // UninstallSucceed and NeedRestart, each with the text true or false.
            XmlElement root = resultDocument.CreateElement("DriverUninstall");
            resultDocument.AppendChild(root);

            //驱动卸载是否成功
            XmlElement resultNode = resultDocument.CreateElement("DriverUninstallResult");
            root.AppendChild(resultNode);

            AddTextNode(resultDocument, resultNode, "UninstallSucceed", _uninstallResult.IsSucceed ? "true" : "false");            

            //是否需要重启
            AddTextNode(resultDocument, resultNode, "NeedRestart", _uninstallResult.NeedRestart ? "true" : "false");     
            resultDocument.Save(resultFileName);

            //启动驱动设备重新扫描进程
            ToolsDeviceManager.Rescan();

            //提示卸载是否成功
            if (_uninstallResult.IsSucceed)
            {
                MessageBox.Show(string.Format("{0} {1}", _driver.Description, _language.GetString("UninstallSucceed")), 
                    _language.GetString("DriverUninstall"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }            
        }

        private void AddTextNode(XmlDocument doc, XmlElement parentElem, String name, String value)
        {
            XmlElement node = doc.CreateElement(name);
            // The text is serialized once as a test; if that throws ArgumentException, the value
            // is replaced by an empty string before the node is attached.
            XmlNode textNode = doc.CreateNode(XmlNodeType.Text, name, "");

            textNode.Value = value;
            try
            {
                String s = textNode.OuterXml;
            }
            catch (ArgumentException)
            {
                textNode.Value = "";
            }            

            node.AppendChild(textNode);
            parentElem.AppendChild(node);
        }
    }
}
