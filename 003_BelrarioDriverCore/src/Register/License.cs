using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Util;

namespace Belrario.Driver.Core.Register
{
    /// <summary>
    /// The licence of this machine: the key kept encrypted in License.dat in the product's folder, for the register
    /// server to check again. The licence is valid only once the server has accepted the key in this run.
    /// </summary>
    public class License
    {
        public const string FILE_NAME = "License.dat";
        private static Dictionary<string, License> instances = new Dictionary<string, License>(StringComparer.OrdinalIgnoreCase);

        public string Key { get; private set; }
        public string MCKey { get; private set; }
        private string filePath;

        private License()
        {
            Key = string.Empty;
            MCKey = string.Empty;
        }

        public static License GetInstance()
        {
            return GetInstance(About.GetProductPath());
        }

        /// <summary>
        /// The licence kept in the folder, read once.
        /// </summary>
        public static License GetInstance(string dir)
        {
            License license;
            if (!instances.TryGetValue(dir, out license))
            {
                license = Load(Path.Combine(dir, FILE_NAME));
                instances[dir] = license;
            }
            return license;
        }

        private static License Load(string filePath)
        {
            License license = new License();
            license.filePath = filePath;
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(Encryption.Decrypt(File.ReadAllText(filePath)));
                license.Key = document.DocumentElement.SelectSingleNode("Key").InnerText;
                license.MCKey = document.DocumentElement.SelectSingleNode("MCKey").InnerText;
            }
            catch (Exception)
            {
            }
            return license;
        }

        /// <summary>
        /// Keeps what the register server answered: the key it accepted and its machine key, or empty
        /// strings for a key it refused. Only RegisterManager calls it, with the server's answer.
        /// </summary>
        internal void Save(string key, string mcKey)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("License");
            document.AppendChild(root);
            root.AppendChild(document.CreateElement("Key")).InnerText = key;
            root.AppendChild(document.CreateElement("MCKey")).InnerText = mcKey;
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, Encryption.Encrypt(document.OuterXml));
            Key = key;
            MCKey = mcKey;
            accepted = !string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(mcKey);
        }

        private bool accepted;

        /// <summary>
        /// True only for a key that the register server has accepted.
        /// </summary>
        public bool Valid
        {
            get { return accepted; }
        }

        /// <summary>
        /// The licence key's MD5 in hex, or an empty string without a key.
        /// </summary>
        public string MD5WithLicenseKey()
        {
            if (string.IsNullOrEmpty(Key)) return string.Empty;
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(Key))).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// The edition with the version, as "Pro 5.1.0".
        /// </summary>
        public string this[string appVersion]
        {
            get { return (Valid ? "Pro " : "Free ") + appVersion; }
        }

        public string get_completed_version(string version)
        {
            return this[version];
        }
    }
}
