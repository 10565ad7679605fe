/*
 * Holds the fixed web addresses the app uses, as static read-only strings grouped by purpose: scan
 * and configuration services, license registration, feedback, setup and version checks, local
 * debug hosts, and localized help, purchase and policy pages. Nothing here formats or requests
 * anything. Callers fill the composite-format placeholders with string.Format and must pass at
 * least as many arguments as the highest placeholder index needs, or string.Format throws
 * FormatException. Most page links share one shape: {0} is the language, {1} the version and {2}
 * the installer id, matching their query keys lang, ver and installer_id.
 */
using DriverEasyWPF.Models;

namespace DriverEasyWPF.Utils
{
    public class DeUrlManager
    {


        /// <summary>
        /// Scan endpoints have no placeholders and are used as they stand; the network variant
        /// differs only in its final path segment.
        /// </summary>
        public static readonly string SCAN_SERVER_URL = "https://app1.vendor.example/NtordeVik/GetNtordeVik";
        public static readonly string SCAN_NETWORK_SERVER_URL = "https://app1.vendor.example/NtordeVik/GetNetworkDriver";
        public static readonly string SERVICE_CONFIG_URL = "https://app.vendor.example/ServerConfig/GetConfig";
        //register
        public static readonly string REGISTER_SERVER_URL = "https://app.vendor.example/Sales/License/CertificationService";
        //feedback
        public static readonly string FEEDBACK_HOST_URL = "https://feedback.vendor.example";
        /// <summary>
        /// A path only, with no host, so the same path can be joined to FEEDBACK_HOST_URL or to
        /// either feedback debug host below.
        /// </summary>
        public static readonly string FEEDBACK_SERVICE_URL = "/feedback.service/FeedbackSendService";


        //setup
        public static readonly string DRIVER_EASY_SETUP_URL = "https://www.vendor.example/redirect/manager.php?info=install-setup";
        /// <summary>
        /// A direct file address rather than a redirect like the setup link above it, and it has no
        /// placeholders.
        /// </summary>
        public static readonly string DRIVER_EASY_SETUP_FILE_URL = "https://www.vendor.example/DriverEasy_Setup.exe";
        //最新版本
        public static readonly string VERSION_SERVER_URL = "https://www.vendor.example/redirect/manager.php?info=version";

        /// <summary>
        /// Filled as string.Format(SEVEN_ZIP_URL, lang, ver, installerId), with the three indices
        /// in the same order as the query keys.
        /// </summary>
        public static readonly string SEVEN_ZIP_URL = "https://www.vendor.example/redirect/manager.php?info=7-zip&lang={0}&ver={1}&installer_id={2}";
        /// <summary>
        /// Ends with an empty currentversion value, so the current version text is appended to the
        /// formatted result rather than passed to string.Format.
        /// </summary>
        public static readonly string POST_UPDATE_URL = "https://www.vendor.example/redirect/manager.php?info=postupdate&lang={0}&ver={1}&installer_id={2}&currentversion=";
        /// <summary>
        /// Placeholder order differs from the other links: {0} is the rating, and language, version
        /// and installer id shift to {1} through {3}, so four arguments are needed.
        /// </summary>
        public static readonly string SCORE_PHP_URL = "https://vendor.example/redirect/score.php?rate={0}&lang={1}&ver={2}&installer_id={3}";
        /// <summary>
        /// Needs five arguments: site and scan result first, then language, version and installer
        /// id at {2} through {4}. string.Format inserts the scan result unescaped, so characters
        /// with meaning in a URL must be escaped before the call.
        /// </summary>
        public static readonly string SHARE_PHP_URL = "https://www.vendor.example/redirect/share.php?site={0}&scanresult={1}&lang={2}&ver={3}&installer_id={4}";


        //for debug and test
        public static readonly string VERSION_SERVER_URL_DEBUG = "http://localhost/version.ini";
        /// <summary>
        /// Debug and test addresses use plain http and local or private hosts. Nothing in this
        /// class switches to them, so a caller has to pick them explicitly.
        /// </summary>
        public static readonly string DE_SHOP_URL_DEBUG = "http://www.partner-shop.example/shop/update.php";
        public static readonly string FEEDBACK_TEST_HOST_DEBUG = "http://10.10.0.125";
        public static readonly string FEEDBACK_LOCAL_HOST_DEBUG = "http://localhost:8080";

        /***national site***/
        public static readonly string DRIVER_EASY_URL = "https://www.vendor.example/redirect/manager.php?lang={0}&ver={1}&installer_id={2}&info=";
        /// <summary>
        /// DRIVER_EASY_URL above ends with an open info= key, so its page name is appended after
        /// formatting. This link and the ones below carry a fixed info value and take only the
        /// three standard arguments.
        /// </summary>
        public static readonly string DRIVER_EASY_UNINSTALL_URL = "https://www.vendor.example/redirect/manager.php?info=uninstall-driver-easy&lang={0}&ver={1}&installer_id={2}";
        public static readonly string BUY_URL = "https://www.vendor.example/redirect/manager.php?info=buy&lang={0}&ver={1}&installer_id={2}";
        public static readonly string SPEED_LIMIT_URL = "https://www.vendor.example/redirect/manager.php?info=speed-limited&lang={0}&ver={1}&installer_id={2}";
        public static readonly string MANUALLY_INSTALL_URL = "https://www.vendor.example/redirect/manager.php?info=manually-install&lang={0}&ver={1}&installer_id={2}";
        public static readonly string RESEND_LICENSE_KEY_URL = "https://www.vendor.example/redirect/manager.php?info=resend-license-key&lang={0}&ver={1}&installer_id={2}";
        public static readonly string BUY_GUIDEBOOK_URL = "https://www.vendor.example/redirect/manager.php?info=guidebook-buy&lang={0}&ver={1}&installer_id={2}";
        public static readonly string DRIVER_EASY_FACEBOOK_URL = "https://www.vendor.example/redirect/manager.php?info=facebook-drivereasy&lang={0}&ver={1}&installer_id={2}";
        //更多帮助信息中的帮助页面
        public static readonly string HELP_URL = "https://www.vendor.example/redirect/manager.php?info=help5-5&lang={0}&ver={1}&installer_id={2}";
        public static readonly string HELP_IMPROVE_URL = "https://www.vendor.example/redirect/manager.php?info=help-improve-drivereasy&lang={0}&ver={1}&installer_id={2}";
        public static readonly string REPORT_MISS_DETECTED_DRIVERS_URL = "https://www.vendor.example/redirect/manager.php?info=report-miss-detected-drivers&lang={0}&ver={1}&installer_id={2}";
        public static readonly string REPORT_BUG_URL = "https://www.vendor.example/redirect/manager.php?info=report-bug&lang={0}&ver={1}&installer_id={2}";
        public static readonly string VERSION_HISTORY_URL = "https://www.vendor.example/redirect/manager.php?info=version-history&lang={0}&ver={1}&installer_id={2}";
        public static readonly string HELP_OFFLINE_SCAN_URL = "https://www.vendor.example/redirect/manager.php?info=offline-scan&lang={0}&ver={1}&installer_id={2}";
        public static readonly string HELP_FIX_SCAN_ERROR_URL = "https://www.vendor.example/redirect/manager.php?info=fix-scan-errors&lang={0}&ver={1}&installer_id={2}";
        public static readonly string HELP_FIX_FEEDBACK_SERVER_ERROR_URL = "https://www.vendor.example/redirect/manager.php?info=fix-feedback-server-errors&lang={0}&ver={1}&installer_id={2}";
        public static readonly string HELP_FIX_DOWNLOAD_ERROR_URL = "https://www.vendor.example/redirect/manager.php?info=fix-download-errors&lang={0}&ver={1}&installer_id={2}";
        public static readonly string ACTIVATE_HELP_FIX_SCAN_ERROR_URL = "https://www.vendor.example/redirect/manager.php?info=unable-connect-server-when-activating&lang={0}&ver={1}&installer_id={2}";



        //关于界面相关链接
        public static readonly string DRIVER_EASY_CERTIFIED_URL = "https://www.vendor.example/redirect/manager.php?info=driver-easy-certified&lang={0}&ver={1}&installer_id={2}";
        //背面界面相关链接
        public static readonly string EULA_URL = "https://www.vendor.example/redirect/manager.php?info=eula&lang={0}&ver={1}&installer_id={2}";
        public static readonly string PRIVACY_POLICY_URL = "https://www.vendor.example/redirect/manager.php?info=policy&lang={0}&ver={1}&installer_id={2}";
    }
}
