using System;
using System.IO;
using System.Xml;
using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Register
{
    /// <summary>
    /// The partner that installed the product, read once from partner.xml (current folder first, then the
    /// product folder); null when there is no such file.
    /// </summary>
    public class PartnerConfig
    {
        private const string file_name = "partner.xml";
        private static PartnerConfig _PartnerConfig;
        public string PartnerID;
        public string InstallerID;
        public string RegistryKey;

        private PartnerConfig()
        {
        }

        /// <summary>
        /// The installer id of the partner, or an empty string.
        /// </summary>
        public static string installer_id
        {
            get
            {
                PartnerConfig config = GetInstance();
                return (config == null || config.InstallerID == null) ? string.Empty : config.InstallerID;
            }
        }

        public string GetQueryStringNew()
        {
            return string.Format("partner_id={0}&installer_id={1}", Uri.EscapeDataString(PartnerID ?? string.Empty), Uri.EscapeDataString(InstallerID ?? string.Empty));
        }

        public static PartnerConfig GetInstance()
        {
            if (_PartnerConfig != null) return _PartnerConfig;

            string file_path = Path.Combine(About.GetProductPath(), file_name);
            if (File.Exists(file_name))
                file_path = file_name;
            else if (!File.Exists(file_path))
                return _PartnerConfig;
            try
            {
                PartnerConfig config = new PartnerConfig();
                using (XmlReader reader = XmlReader.Create(file_path))
                {
                    while (reader.Read())
                    {
                        switch (reader.Name)
                        {
                            case "PartnerID":
                                config.PartnerID = reader.ReadString();
                                break;
                            case "InstallerID":
                                config.InstallerID = reader.ReadString();
                                break;
                            case "RegistryKey":
                                config.RegistryKey = reader.ReadString();
                                break;
                        }
                    }
                }
                _PartnerConfig = config;
            }
            catch (Exception)
            {
            }
            return _PartnerConfig;
        }
    }
}
