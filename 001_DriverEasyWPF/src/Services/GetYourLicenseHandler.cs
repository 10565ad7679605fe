/*
 * Builds the purchase URL and opens it through UIUtil.open_web_page_with_language. The base is
 * DeUrlManager.BUY_URL. For a partner ID of "regnow" in any case, a BuyURL registry value replaces
 * the base when one exists; for other partners, the partner's query string is appended. The
 * jp_buy_config query string and a comeid parameter are added afterwards when present.
 */
using System.Text;
using DriverEasyWPF.Utils;
using Belrario.Driver.Core.Register;
using Microsoft.Win32;

namespace DriverEasyWPF.Services
{
    public class GetYourLicenseHandler
    {
        /// <summary>
        /// Returns null when RegistryKey is empty, when neither hive has the key, or when no BuyURL
        /// string is found; the as-cast treats a non-string value as missing.
        /// </summary>
        private StringBuilder GetRegnowRegistryBuyUrl(PartnerConfig partnerConfig)
        {
            StringBuilder result = null;
            string buyUrl = null;
            string regKey = null;
            if (string.IsNullOrEmpty(partnerConfig.RegistryKey))
            {
                return result;
            }
            regKey = partnerConfig.RegistryKey;
            RegistryKey myRegKey = Registry.LocalMachine;
            myRegKey = myRegKey.OpenSubKey(regKey);
            if (myRegKey != null)
            {
                buyUrl = myRegKey.GetValue("BuyURL", null) as string;
            }
            // HKEY_CURRENT_USER is read only when HKEY_LOCAL_MACHINE gave no value, so the
            // machine-wide URL wins when both exist.
            if (buyUrl == null)
            {
                myRegKey = Registry.CurrentUser;
                myRegKey = myRegKey.OpenSubKey(regKey);
                if (myRegKey == null)
                {
                    return result;
                }
                buyUrl = myRegKey.GetValue("BuyURL", null) as string;
                if (buyUrl != null)
                {
                    result = new StringBuilder(buyUrl);
                }
            }
            else
            {
                result = new StringBuilder(buyUrl);
            }
            myRegKey.Close();
            return result;
        }

        public void OpenRegisterSite2(string entrancePageType)
        {
            StringBuilder buyUrl = new StringBuilder(DeUrlManager.BUY_URL);
            var partnerConfig = PartnerConfig.GetInstance();
            var jpConfig = jp_buy_config.GetInstance();
            if (partnerConfig != null)
            {
                if (partnerConfig.PartnerID.ToLower() == "regnow")
                {
                    buyUrl = GetRegnowRegistryBuyUrl(partnerConfig);
                    if (buyUrl == null)
                    {
                        buyUrl = new StringBuilder(DeUrlManager.BUY_URL);
                    }
                }
                else
                {
                    // Joins with "&" when BUY_URL already carries a query, otherwise starts one
                    // with "?".
                    if (buyUrl.ToString().Contains("?"))
                        buyUrl.AppendFormat("&{0}", partnerConfig.GetQueryStringNew());
                    else buyUrl.AppendFormat("?{0}", partnerConfig.GetQueryStringNew());
                }
            }
            if (jpConfig != null)
                buyUrl.AppendFormat("&{0}", jpConfig.GetQueryString());

            // Added only for a non-null entrance type, and an empty string still yields
            // "&comeid=". For example, "home" appends "&comeid=home".
            if (entrancePageType != null)
            {
                if ( partnerConfig != null && buyUrl.ToString().Contains("?"))
                    buyUrl.AppendFormat("&comeid={0}", entrancePageType);
                else buyUrl.AppendFormat("&comeid={0}", entrancePageType);
            }
            UIUtil.open_web_page_with_language(buyUrl.ToString());
        }
    }
}
