/*
 * Backs the dialog windows for licence activation, renewal and the download options (restore point
 * and smart install). The constructor fetches the shared License and Language through GetInstance
 * and binds each DelegateCommand to a private handler. Option handlers flip paired booleans, so
 * the view can bind each choice to two radio-style properties. GoRegister either opens the
 * registration site or hands LicenseKey to RegisterHandler, disabling the controls first.
 * ChangeToRegister needs MainViewModel set beforehand, because it opens the activate window
 * through it. ClickRenew picks a renewal page from the buy config, the current language and
 * RenewUrl, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Belrario.Driver.Core.Register;
using DriverEasyWPF.Utils;
using System.Windows;
using DriverEasyWPF.Services;
using Belrario.CheckScheduledScan;
using DriverEasyWPF.Services.Register;
using DriverEasyWPF.Commands;
using DriverEasyWPF.Views;
using DriverEasyWPF.Models;

namespace DriverEasyWPF.ViewModels
{
    public class DialogWindowViewModel : NotificationObject
    {
        /// <summary>
        /// Must be assigned before ChangeToRegister runs with a window argument; that method calls
        /// OpenWindowsByDecorator on it without a null check.
        /// </summary>
        private MainWindowViewModel mainWindowViewModel;
        /// <summary>
        /// 主窗口的vm
        /// </summary>
        public MainWindowViewModel MainViewModel
        {
            get { return mainWindowViewModel; }
            set
            {
                mainWindowViewModel = value;
                RaisePropertyChanged("MainViewModel");
            }
        }

        /// <summary>
        /// Written by ChangeToRegister. The setter raises no change notification, so bindings do
        /// not see later updates.
        /// </summary>
        private DialogWindow dialogWindow;

        public DialogWindow dialog_window
        {
            get { return dialogWindow; }
            set { dialogWindow = value; }
        }

        private Language language;

        /// <summary>
        /// language.cs
        /// </summary>
        public Language Language
        {
            get { return language; }
            set
            {
                language = value;
                RaisePropertyChanged("Language");
            }
        }

        private License license;

        /// <summary>
        /// 证书管理
        /// </summary>
        public License License
        {
            get { return license; }
            set
            {
                license = value;
                RaisePropertyChanged("License");
            }
        }

        private string licenseKey;

        /// <summary>
        /// licensekey field
        /// </summary>
        public string LicenseKey
        {
            get { return licenseKey; }
            set
            {
                licenseKey = value;
                RaisePropertyChanged("LicenseKey");
            }
        }

        /// <summary>
        /// Page identifiers kept as shared string constants; nothing in this class reads them.
        /// </summary>
        public static readonly string ACTIVATE_PAGE = "activate_page";
        public static readonly string FREE_VS_PRO_PAGE = "free_vs_pro_page";
        public static readonly string CREATE_RESTORE_POINT_GUIDE_PAGE = "create_restore_point_guide_page";
        public static readonly string MANUALLY_INSTALL_DRIVER_GUIDE_PAGE = "manually_install_guide_page";
        public static readonly string RENEW_PAGE = "renew_page";

        private bool isShowRegisterButton;

        /// <summary>
        /// 是否出现注册按钮
        /// </summary>
        public bool IsShowRegisterButton
        {
            get { return isShowRegisterButton; }
            set
            {
                isShowRegisterButton = value;
                RaisePropertyChanged("IsShowRegisterButton");
            }
        }

        private DialogWindowType dialogWindowType;

        /// <summary>
        /// 弹出面板的类型
        /// </summary>
        public DialogWindowType DialogType
        {
            get { return dialogWindowType; }
            set
            {
                dialogWindowType = value;
                RaisePropertyChanged("DialogType");
            }
        }

        private EntrancePageType entrancePageType;

        /// <summary>
        /// 打开面板的入口类型
        /// </summary>
        public EntrancePageType EntrancePageType
        {
            get { return entrancePageType; }
            set { entrancePageType = value; }
        }

        /// <summary>
        /// This flag is paired with IsNoCreateRestorePoint. ClickYesPoint, ClickNoPoint and
        /// ResetOptions always set both, keeping exactly one of them true. Setting either property
        /// directly does not update the other.
        /// </summary>
        private bool isCreateRestorePoint = true;

        /// <summary>
        /// 是否创建系统还原点
        /// </summary>
        public bool IsCreateRestorePoint
        {
            get { return isCreateRestorePoint; }
            set
            {
                isCreateRestorePoint = value;
                RaisePropertyChanged("IsCreateRestorePoint");
            }
        }

        private bool isNoCreateRestorePoint = false;

        /// <summary>
        /// 是否不创建系统还原点
        /// </summary>
        public bool IsNoCreateRestorePoint
        {
            get { return isNoCreateRestorePoint; }
            set
            {
                isNoCreateRestorePoint = value;
                RaisePropertyChanged("IsNoCreateRestorePoint");
            }
        }

        /// <summary>
        /// Paired with IsNoUseSmartInstall in the same way as the restore-point flags.
        /// ClickYesSmart, ClickNoSmart and ResetOptions always write both.
        /// </summary>
        private bool isUseSmartInstall = true;
        /// <summary>
        /// 是否使用智能安装
        /// </summary>
        public bool IsUseSmartInstall
        {
            get { return isUseSmartInstall; }
            set
            {
                isUseSmartInstall = value;
                RaisePropertyChanged("IsUseSmartInstall");
            }
        }

        private bool isNoUseSmartInstall = false;
        /// <summary>
        /// 是否不使用智能安装
        /// </summary>
        public bool IsNoUseSmartInstall
        {
            get { return isNoUseSmartInstall; }
            set
            {
                isNoUseSmartInstall = value;
                RaisePropertyChanged("IsNoUseSmartInstall");
            }
        }

        private bool isShowNextTime = false;

        /// <summary>
        /// 激活页面的`Tell me next time`选中项
        /// </summary>
        public bool IsShowNextTime
        {
            get { return isShowNextTime; }
            set { 
                isShowNextTime = value;
                RaisePropertyChanged("IsShowNextTime");
            }
        }

        /// <summary>
        /// GoRegister sets this to false before it starts activation. Nothing in this class sets it
        /// back to true.
        /// </summary>
        private bool isControlEnabled = true;

        /// <summary>
        /// 用来控制窗口是否可用
        /// </summary>
        public bool IsControlEnabled
        {
            get { return isControlEnabled; }
            set { 
                isControlEnabled = value;
                RaisePropertyChanged("IsControlEnabled");
            }
        }

        //续费链接,续费对话框常驻
        private string renewUrl;

        /// <summary>
        /// ClickRenew reads this only when there is no buy config and the language is not "ja".
        /// When null or empty, that click opens nothing.
        /// </summary>
        public string RenewUrl
        {
            get { return renewUrl; }
            set 
            {
                renewUrl = value;
                RaisePropertyChanged("RenewUrl");
            }
        }

        //价格,续费对话框常驻
        private string price;

        public string Price
        {
            get 
            {
                return price;
            }
            set
            {
                price = value;
                RaisePropertyChanged("Price");
            }
        }

        //续费后的价格,续费对话框常驻
        private string renewPrice;

        public string RenewPrice
        {
            get 
            {
                return renewPrice;
            }
            set
            {
                renewPrice = value;
                RaisePropertyChanged("RenewPrice");
            }
        }

        private UpdateLineManager updateLineManager;

        public UpdateLineManager UpdateLineManager
        {
            get { return updateLineManager; }
            set { 
                updateLineManager = value;
                RaisePropertyChanged("UpdateLineManager");
            }
        }

        /// <summary>
        /// A plain property with no change notification, so the view reads only the value present
        /// when it binds.
        /// </summary>
        private bool isRenewAtLanuch;

        /// <summary>
        /// 程序是否在启动的时候打开续费窗口
        /// </summary>
        public bool IsRenewAtLanuch
        {
            get { return isRenewAtLanuch; }
            set { isRenewAtLanuch = value; }
        }

        #region commands

        private DelegateCommand goRegisterCommand;

        /// <summary>
        /// 注册
        /// </summary>
        public DelegateCommand GoRegisterCommand
        {
            get { return goRegisterCommand; }
            set { goRegisterCommand = value; }
        }

        private DelegateCommand changeToRegisterCommand;

        /// <summary>
        /// 切换激活界面
        /// </summary>
        public DelegateCommand ChangeToRegisterCommand
        {
            get { return changeToRegisterCommand; }
            set { changeToRegisterCommand = value; }
        }

        private DelegateCommand clickCreateRestorePointCommand;

        /// <summary>
        /// 按钮，跳转创建还原点
        /// </summary>
        public DelegateCommand ClickCreateRestorePointCommand
        {
            get { return clickCreateRestorePointCommand; }
            set { clickCreateRestorePointCommand = value; }
        }

        private DelegateCommand clickSureUseSmartInstallCommand;

        /// <summary>
        /// 按钮，选择智能安装
        /// </summary>
        public DelegateCommand ClickSureUseSmartInstallCommand
        {
            get { return clickSureUseSmartInstallCommand; }
            set { clickSureUseSmartInstallCommand = value; }
        }


        private DelegateCommand clickGetYourLicenseCommand;

        public DelegateCommand ClickGetYourLicenseCommand
        {
            get { return clickGetYourLicenseCommand; }
            set { clickGetYourLicenseCommand = value; }
        }

        private DelegateCommand clickRetrieveKeyCommand;

        /// <summary>
        /// 按钮，选择“Don't know your license key?”再激活界面
        /// </summary>
        public DelegateCommand ClickRetrieveKeyCommand
        {
            get { return clickRetrieveKeyCommand; }
            set { clickRetrieveKeyCommand = value; }
        }


        private DelegateCommand clickYesPointCommand;
        /// <summary>
        /// 按钮，选择“确定创建还原点”
        /// </summary>
        public DelegateCommand ClickYesPointCommand
        {
            get { return clickYesPointCommand; }
            set { clickYesPointCommand = value; }
        }

        private DelegateCommand clickNoPointCommand;
        /// <summary>
        /// 按钮，选择“不创建还原点”
        /// </summary>
        public DelegateCommand ClickNoPointCommand
        {
            get { return clickNoPointCommand; }
            set { clickNoPointCommand = value; }
        }

        private DelegateCommand clickYesSmartCommand;
        /// <summary>
        /// 按钮，选择“智能安装”
        /// </summary>
        public DelegateCommand ClickYesSmartCommand
        {
            get { return clickYesSmartCommand; }
            set { clickYesSmartCommand = value; }
        }

        private DelegateCommand clickNoSmartCommand;
        /// <summary>
        /// 按钮，选择“不智能安装”
        /// </summary>
        public DelegateCommand ClickNoSmartCommand
        {
            get { return clickNoSmartCommand; }
            set { clickNoSmartCommand = value; }
        }

        private DelegateCommand clickHowToManuallyInstallCommand;
        /// <summary>
        /// 按钮，跳转至手动安装驱动指南
        /// </summary>
        public DelegateCommand ClickHowToManuallyInstallCommand
        {
            get { return clickHowToManuallyInstallCommand; }
            set { clickHowToManuallyInstallCommand = value; }
        }

        private DelegateCommand clickRenewCommand;

        /// <summary>
        /// 按钮，点击续费按钮
        /// </summary>
        public DelegateCommand ClickRenewCommand
        {
            get 
            { 
                return clickRenewCommand; 
            }
            set 
            { 
                clickRenewCommand = value; 
            }
        }

        #endregion

        #region constructor and method

        /// <summary>
        /// Each command gets its own DelegateCommand instance. Handlers are attached through
        /// ExecuteAction, so a command without one has nothing bound to it here.
        /// </summary>
        public DialogWindowViewModel()
        {
            this.License = License.GetInstance();
            GoRegisterCommand = new DelegateCommand();
            GoRegisterCommand.ExecuteAction = GoRegister;
            ChangeToRegisterCommand = new DelegateCommand();
            ChangeToRegisterCommand.ExecuteAction = ChangeToRegister;
            ClickCreateRestorePointCommand = new DelegateCommand();
            ClickSureUseSmartInstallCommand = new DelegateCommand();
            ClickGetYourLicenseCommand = new DelegateCommand();
            ClickRetrieveKeyCommand = new DelegateCommand();
            ClickRetrieveKeyCommand.ExecuteAction = ClickRetrieveKey;
            ClickYesPointCommand = new DelegateCommand();
            ClickYesPointCommand.ExecuteAction = ClickYesPoint;
            ClickNoPointCommand = new DelegateCommand();
            ClickNoPointCommand.ExecuteAction = ClickNoPoint;
            ClickYesSmartCommand = new DelegateCommand();
            ClickYesSmartCommand.ExecuteAction = ClickYesSmart;
            ClickNoSmartCommand = new DelegateCommand();
            ClickNoSmartCommand.ExecuteAction = ClickNoSmart;
            ClickHowToManuallyInstallCommand = new DelegateCommand();
            ClickHowToManuallyInstallCommand.ExecuteAction = ClickHowToManuallyInstall;
            ClickRenewCommand = new DelegateCommand();
            ClickRenewCommand.ExecuteAction = ClickRenew;

            // Assigned last. ClickRenew reads Language.CurLangName, so the command can only work
            // after construction has finished.
            this.Language = Language.GetInstance();
        }

        /// <summary>
        /// 按钮，选择“续费”再续费界面
        /// </summary>
        /// <param name="obj"></param>
        private void ClickRenew(object obj)
        {
            // The branches are checked in this order. When a buy config exists, its BuyUrlID picks
            // one of two fixed reseller pages, and any other ID opens the registration site.
            // Without a buy config, "ja" opens the registration site and every other language uses
            // RenewUrl.
            jp_buy_config ac = jp_buy_config.GetInstance();
            if (ac != null)
            {
                // string.Equals is ordinal and case-sensitive here, so an ID that differs only in
                // case falls through to the registration-site branch.
                if (string.Equals(ac.BuyUrlID, "vector"))
                {
                    UIUtil.OpenWebPage("https://reseller-one.example/catalogue/product/");
                }
                else if (string.Equals(ac.BuyUrlID, "diecikk"))
                {
                    UIUtil.OpenWebPage("https://reseller-two.example/product/");
                }
                else
                {
                    GetYourLicenseHandler yourLicenseHandler = new GetYourLicenseHandler();
                    // Convert.ToString on an enum value gives the member name, so the site
                    // receives the text "SoftwareRenew".
                    yourLicenseHandler.OpenRegisterSite2(Convert.ToString(EntrancePageType.SoftwareRenew));
                }
                
            }
            else
            {
                if (String.Equals(Language.CurLangName, "ja"))
                {
                    GetYourLicenseHandler yourLicenseHandler = new GetYourLicenseHandler();
                    yourLicenseHandler.OpenRegisterSite2(Convert.ToString(EntrancePageType.SoftwareRenew));
                }
                else
                {
                    // The appended pairs start with '&', so RenewUrl is expected to already carry
                    // a query string. For example, a URL ending "?a=1" becomes
                    // "?a=1&ADDITIONAL_product_version=<full
                    // version>&ADDITIONAL_installer_id=<installer id>". If the version marker is
                    // already present, the URL opens unchanged. The builder is local, so repeated
                    // clicks never stack the pairs.
                    if (!string.IsNullOrEmpty(RenewUrl))
                    {
                        StringBuilder s = new StringBuilder(RenewUrl);
                        if (!RenewUrl.Contains("&ADDITIONAL_product_version="))
                        {
                            s.Append("&ADDITIONAL_product_version=");
                            s.Append(UIUtil.completed_full_version);
                            s.Append("&ADDITIONAL_installer_id=");
                            s.Append(PartnerConfig.installer_id);
                        }
                        UIUtil.OpenWebPage(s.ToString());
                    }
                }
            }
        }

        private void GoBuy(object obj)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.BUY_URL);
                DialogType = DialogWindowType.RegisterNow;
        }

        private void ClickHowToManuallyInstall(object obj)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.MANUALLY_INSTALL_URL);
        }

        private void ClickRetrieveKey(object obj)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.RESEND_LICENSE_KEY_URL);
        }

        private void ClickNoPoint(object obj)
        {
            IsCreateRestorePoint = false;
            IsNoCreateRestorePoint = true;
        }

        private void ClickYesPoint(object obj)
        {
            IsCreateRestorePoint = true;
            IsNoCreateRestorePoint = false;
        }

        private void ClickNoSmart(object obj)
        {
            IsUseSmartInstall = false;
            IsNoUseSmartInstall = true;
        }

        private void ClickYesSmart(object obj)
        {
            IsUseSmartInstall = true;
            IsNoUseSmartInstall = false;
        }

        /// <summary>
        /// The parameter is expected to be the DialogWindow. The new activate_window receives this
        /// same view model, so LicenseKey and the other flags are shared between both windows.
        /// Making the dialog its owner keeps it above the dialog. With a null argument, only the
        /// register button is hidden.
        /// </summary>
        public void ChangeToRegister(object obj)
        {
            if (obj != null)
            {
                DialogWindow dialogWin = obj as DialogWindow;
                dialog_window = dialogWin;
                activate_window aw = new activate_window(this);
                aw.Owner = dialogWin as Window;
                MainViewModel.OpenWindowsByDecorator(aw, dialogWin);
            }

            IsShowRegisterButton = false;
        }

        /// <summary>
        /// With an empty key, the registration site opens, with the current EntrancePageType member
        /// name as entrance. Otherwise the parameter arrives in one of two shapes: a
        /// List&lt;object&gt; of [activate_window, DialogWindow] when raised from the activate
        /// window, or a bare DialogWindow.
        /// </summary>
        private void GoRegister(object obj)
        {
            if (string.IsNullOrEmpty(LicenseKey))
            {
                GetYourLicenseHandler yourLicenseHandler = new GetYourLicenseHandler();
                yourLicenseHandler.OpenRegisterSite2(Convert.ToString(EntrancePageType));
            }
            else
            {
                DialogWindow dw = null;
                activate_window acw = null;
                // The "is" test already excludes null, so any other parameter, including null,
                // goes through the DialogWindow cast.
                if (obj != null && obj is List<object>)
                {
                    List<object> parms = obj as List<object>;
                    acw = parms[0] as activate_window;
                    dw = parms[1] as DialogWindow;
                }
                else
                {
                    dw = obj as DialogWindow;
                }  
                // The bound flag and the window's own controls are both disabled before
                // ActivateLicense is called, so the user cannot resubmit while activation runs.
                IsControlEnabled = false;
                dw.DisableControl();//禁用控件
                RegisterHandler registerHandler = new RegisterHandler(dw);
                if (acw != null)
                {
                    // Set only in the list form of the parameter; otherwise the handler only knows
                    // the dialog window.
                    registerHandler.Activate_Window = acw;
                }
                registerHandler.ActivateLicense(LicenseKey);
                // Focus returns to the licence box according to DialogType after ActivateLicense
                // has returned.
                dw.SetLicenseTextBoxFocus(DialogType);
            }
        }

        /// <summary>
        /// 重置下载驱动安装包的使用的配置
        /// </summary>
        public void ResetOptions()
        {
            // Restores the same defaults as the field initializers. Both members of each pair are
            // written, so exactly one of each stays true.
            IsUseSmartInstall = true;
            IsNoUseSmartInstall = false;
            IsCreateRestorePoint = true;
            IsNoCreateRestorePoint = false;
        }

        #endregion
    }
}
