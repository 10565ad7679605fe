using System;
using System.Xml;

namespace Belrario.Driver.Core.Register
{
    /// <summary>
    /// The register server's answer about a licence key: whether it is valid, the server's message, the days
    /// left, and the renewal offer for a key that ran out.
    /// </summary>
    public class CertifyResult
    {
        public bool Valid;
        public string CertMessage = string.Empty;
        /// <summary>
        /// Days until the licence ends; -1 once it has ended.
        /// </summary>
        public int RemainingDay;
        public bool IsRenew;
        public string RenewURL = string.Empty;
        public string Price = string.Empty;
        public string RenewPrice = string.Empty;
        internal string MCKey = string.Empty;
        private string licenseType = string.Empty;

        /// <summary>
        /// A volume licence is managed by its buyer, who gets no renewal prompts.
        /// </summary>
        public bool IsVolumeLicense()
        {
            return licenseType.Equals("Volume", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the decrypted reply: a CertifyResult element with Valid, Message, RemainingDay, LicenseType,
        /// Renew, RenewURL, Price, RenewPrice and MCKey; a missing element keeps its default.
        /// </summary>
        internal static CertifyResult Parse(XmlDocument reply)
        {
            XmlElement root = reply.DocumentElement;
            CertifyResult result = new CertifyResult();
            result.Valid = Text(root, "Valid", "false") == "true";
            result.CertMessage = Text(root, "Message", string.Empty);
            result.RemainingDay = Convert.ToInt32(Text(root, "RemainingDay", "-1"));
            result.licenseType = Text(root, "LicenseType", string.Empty);
            result.IsRenew = Text(root, "Renew", "false") == "true";
            result.RenewURL = Text(root, "RenewURL", string.Empty);
            result.Price = Text(root, "Price", string.Empty);
            result.RenewPrice = Text(root, "RenewPrice", string.Empty);
            result.MCKey = Text(root, "MCKey", string.Empty);
            return result;
        }

        private static string Text(XmlElement root, string name, string absent)
        {
            XmlNode node = root.SelectSingleNode(name);
            return node == null ? absent : node.InnerText.Trim();
        }
    }
}
