using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Belrario.Driver.Backup.Encryption;
using Belrario.Driver.Core.Domain;
using Belrario.DriverInstall.UI;

namespace Belrario.DriverInstall.Restore
{
    /// <summary>
    /// Installs a backed-up driver behind a modal wait dialog, as UninstallDriver removes one, then writes a
    /// result file in the temp folder.
    /// </summary>
    class RestoreDriver
    {
        const string RestoreFileName = "DriverRestore.xml";
        const string RestoreResultFileName = "driverRestoreresult.xml";

        private Language _language;
        private WaitePrompt _waitePrompt;
        private Domain.Driver _driver;
        private RestoreUninstallResult _restoreResult = new RestoreUninstallResult();

        /// <summary>
        /// Reads the restore job that the main program left, encrypted, in the temp folder; null without one.
        /// </summary>
        private Domain.Driver GetRestoreDriver()
        {
            string fullName = Path.Combine(Path.GetTempPath(), RestoreFileName);
            if (!File.Exists(fullName))
                return null;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(Encryption.Decrypt(File.ReadAllText(fullName)));
            XmlNode node = doc.SelectSingleNode("Driver");

            Domain.Driver driver = new Domain.Driver();
            driver.BackPath = node.SelectSingleNode("BackPath").InnerText;
            driver.BackFileName = node.SelectSingleNode("BackFileName").InnerText;
            driver.InfFileName = node.SelectSingleNode("InfFileName").InnerText;
            driver.MatchingDeviceId = node.SelectSingleNode("MatchingDeviceId").InnerText;
            driver.Description = node.SelectSingleNode("Description").InnerText;
            driver.IsUnplug = node.SelectSingleNode("IsUnplug").InnerText.Equals("true");
            driver.IsDisplay = node.SelectSingleNode("IsDisplay").InnerText.Equals("true");
            return driver;
        }

        public void Execute()
        {
            _driver = GetRestoreDriver();
            if (_driver == null)
                return;

            _language = Language.GetInstance();
            _waitePrompt = new WaitePrompt();
            _waitePrompt.TitleText = _language.GetString("RestoreTitle");

            BackgroundWorker restoreWorker = new BackgroundWorker();
            restoreWorker.DoWork += new DoWorkEventHandler(RestoreWorker_DoWork);
            restoreWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RestoreWorker_RunWorkerCompleted);
            restoreWorker.RunWorkerAsync();

            _waitePrompt.ShowDialog();
        }

        private void RestoreWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string infPath = Path.Combine(Path.Combine(_driver.BackPath, _driver.BackFileName), _driver.InfFileName);
            if (!File.Exists(infPath))
            {
                e.Result = _language.GetString("BackupNotFound");
                return;
            }

            bool rebootRequired = false;
            // An unplugged device only gets the INF into the driver store, for when it is attached again.
            if (_driver.IsUnplug)
                _restoreResult.IsSucceed = WinDDK.SetupCopyOEMInf(infPath, Path.GetDirectoryName(infPath), OemSourceMediaType.SPOST_PATH, OemCopyStyle.SP_COPY_NEWER, null, 0, IntPtr.Zero, null);
            else
                _restoreResult.IsSucceed = WinDDK.UpdateDriverForPlugAndPlayDevices(IntPtr.Zero, _driver.MatchingDeviceId, infPath, UpdateDriverInstallFlag.INSTALLFLAG_FORCE, out rebootRequired);

            // Display drivers always request a restart, as they do after an uninstall.
            _restoreResult.NeedRestart = rebootRequired || _driver.IsDisplay;
            e.Result = _restoreResult.IsSucceed ? "" : WinDDK.GetErrorMessage(Marshal.GetLastWin32Error());
        }

        private void RestoreWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _waitePrompt.Close();

            string strError = e.Error != null ? e.Error.Message : (string)e.Result;
            if (strError != "")
            {
                MessageBox.Show(new StringBuilder().AppendLine(_language.GetString("RestoreError")).AppendLine()
                    .AppendFormat("{0} {1}", _language.GetString("ErrorDetail"), strError).ToString(),
                    _language.GetString("DriverRestore"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            XmlDocument resultDocument = new XmlDocument();
            resultDocument.AppendChild(resultDocument.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = resultDocument.CreateElement("DriverRestore");
            resultDocument.AppendChild(root);
            XmlElement resultNode = resultDocument.CreateElement("DriverRestoreResult");
            root.AppendChild(resultNode);
            resultNode.AppendChild(resultDocument.CreateElement("RestoreSucceed")).InnerText = _restoreResult.IsSucceed ? "true" : "false";
            resultNode.AppendChild(resultDocument.CreateElement("NeedRestart")).InnerText = _restoreResult.NeedRestart ? "true" : "false";
            resultDocument.Save(Path.Combine(Path.GetTempPath(), RestoreResultFileName));

            MessageBox.Show(string.Format("{0} {1}", _driver.Description, _language.GetString("RestoreSucceed")),
                _language.GetString("DriverRestore"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
