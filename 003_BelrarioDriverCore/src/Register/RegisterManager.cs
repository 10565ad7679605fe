using System;
using System.IO;
using System.Management;
using System.Net;
using System.Text;
using System.Xml;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Util;
using Microsoft.Win32;

namespace Belrario.Driver.Core.Register
{
    /// <summary>
    /// Checks the licence of this machine with the register server and keeps the server's answer in License.dat.
    /// </summary>
    public static class RegisterManager
    {
        private static string serialNumber;

        /// <summary>
        /// The id of this machine: the MD5 of Windows' MachineGuid, or of the machine name where there is none.
        /// </summary>
        public static string GetMachineId()
        {
            string machineGuid = null;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
            {
                if (key != null)
                    machineGuid = key.GetValue("MachineGuid") as string;
            }
            return Utility.StringToMD5(string.IsNullOrEmpty(machineGuid) ? Environment.MachineName : machineGuid);
        }

        /// <summary>
        /// The serial number of this machine's BIOS, read once; empty when WMI has none.
        /// </summary>
        public static string serial_number
        {
            get
            {
                if (serialNumber == null)
                {
                    serialNumber = string.Empty;
                    try
                    {
                        foreach (ManagementObject bios in new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BIOS").Get())
                        {
                            serialNumber = Convert.ToString(bios["SerialNumber"]).Trim();
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                return serialNumber;
            }
        }

        /// <summary>
        /// Sends the stored licence key to the register server at url and keeps its answer: an accepted key is
        /// saved with the machine key that the server returns, a refused one is dropped, so License.Valid
        /// follows the server. Null when there is no key to check or no answer (the licence is left as it is).
        /// </summary>
        public static CertifyResult Check(string url)
        {
            License license = License.GetInstance();
            if (string.IsNullOrEmpty(license.Key))
                return null;
            CertifyResult result = Certify(url, license.Key);
            if (result == null)
                return null;
            if (result.Valid && !string.IsNullOrEmpty(result.MCKey))
                license.Save(license.Key, result.MCKey);
            else
                license.Save(string.Empty, string.Empty);
            return result;
        }

        /// <summary>
        /// Sends a new licence key to the register server at url; only a key that the server accepts is saved,
        /// with the machine key it returns. Null when there is no answer.
        /// </summary>
        public static CertifyResult Activate(string url, string licenseKey)
        {
            CertifyResult result = Certify(url, licenseKey);
            if (result != null && result.Valid && !string.IsNullOrEmpty(result.MCKey))
                License.GetInstance().Save(licenseKey, result.MCKey);
            return result;
        }

        private static CertifyResult Certify(string url, string key)
        {
            try
            {
                string reply = Post(url, Encryption.Encrypt(BuildRequest(key)));
                if (string.IsNullOrEmpty(reply) || reply == "result=error")
                    return null;
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.LoadXml(Encryption.Decrypt(reply));
                return CertifyResult.Parse(document);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string BuildRequest(string key)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("Certification");
            document.AppendChild(root);
            XmlElement product = (XmlElement)root.AppendChild(document.CreateElement("Product"));
            product.AppendChild(document.CreateElement("Name")).InnerText = About.AssemblyProduct;
            product.AppendChild(document.CreateElement("Version")).InnerText = About.AssemblyVersion;
            root.AppendChild(document.CreateElement("LicenseKey")).InnerText = key;
            root.AppendChild(document.CreateElement("MachineId")).InnerText = GetMachineId();
            root.AppendChild(document.CreateElement("SerialNumber")).InnerText = serial_number;
            return document.OuterXml;
        }

        private static string Post(string url, string body)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(body);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (!Settings.GetInstance().UseDefaultProxy)
                request.Proxy = Settings.GetInstance().GetProxy();
            request.ServicePoint.Expect100Continue = false;
            request.KeepAlive = false;
            request.UserAgent = About.GetAgentString();
            request.Timeout = 30 * 1000;
            request.Method = "POST";
            request.ContentType = "text/plain; encoding='utf-8'";
            request.ContentLength = bytes.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
