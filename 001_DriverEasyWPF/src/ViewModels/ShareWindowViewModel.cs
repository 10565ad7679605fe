/*
 * Backs the share and rating window, built with the main window's view model. It exposes the
 * shared Settings and Language instances, a star rating that starts at 5, and commands that open
 * web pages. Rating and share clicks build URLs from the main view model's language and device
 * count, plus the version and installer id, and open them. Opening the guidebook creates a
 * guidebook window, hands it the same MainWindowViewModel, shows it over the share window, and
 * saves that the gift has been clicked.
 */
using System;
using DriverEasyWPF.Utils;
using DriverEasyWPF.Commands;
using Belrario.Driver.Core.Scan;
using Belrario.Driver.Core.Register;
using System.Windows;
using Belrario.Driver.Core.Download;
using DriverEasyWPF.Views;
using Belrario.Driver.Core;
using Belrario.Driver.Core.Util;
using DriverEasyWPF.Models.ServerConfig;
using Belrario.Driver.Core.Domain;

namespace DriverEasyWPF.ViewModels
{
    public class ShareWindowViewModel : NotificationObject
    {
        private Settings _Settings;
        public Settings Settings
        {
            get { return _Settings; }
            set
            {
                _Settings = value;
                this.RaisePropertyChanged("Settings");
            }
        }

        private Language _Language;
        public Language Language
        {
            get { return _Language; }
            set
            {
                _Language = value;
                this.RaisePropertyChanged("Language");
            }
        }

        private int _StarLevel;
        public int StarLevel
        {
            get { return _StarLevel; }
            set
            {
                _StarLevel = value;
                this.RaisePropertyChanged("StarLevel");
            }
        }

        private bool _IsUpdatedSussessful;
        //是否需要提示升级成功的信息
        public bool IsUpdatedSussessful
        {
            get { return _IsUpdatedSussessful; }
            set
            {
                _IsUpdatedSussessful = value;
                this.RaisePropertyChanged("IsUpdatedSussessful");
            }
        }

        private bool _IsShowNextTime;

        public bool IsShowNextTime
        {
            get { return _IsShowNextTime; }
            set
            {
                _IsShowNextTime = value;
                this.RaisePropertyChanged("IsShowNextTime");
            }
        }

        private MainWindowViewModel _MainWindowViewModel;
        public MainWindowViewModel MainVM
        {
            get { return _MainWindowViewModel; }
            set
            {
                _MainWindowViewModel = value;
                this.RaisePropertyChanged("MainVM");
            }
        }

        private DelegateCommand _ClickStarCommand;
        public DelegateCommand ClickStarCommand
        {
            get { return _ClickStarCommand; }
            set
            {
                _ClickStarCommand = value;
            }
        }

        private DelegateCommand _OpenWebsiteCommand;
        public DelegateCommand OpenWebsiteCommand
        {
            get { return _OpenWebsiteCommand; }
            set
            {
                _OpenWebsiteCommand = value;
            }
        }

        private DelegateCommand _ClickShareCommand;

        public DelegateCommand ClickShareCommand
        {
            get { return _ClickShareCommand; }
            set { _ClickShareCommand = value; }
        }

        private DelegateCommand _OpenGuideBookWindowCommand;

        public DelegateCommand OpenGuideBookWindowCommand
        {
            get { return _OpenGuideBookWindowCommand; }
            set { _OpenGuideBookWindowCommand = value; }
        }



        public ShareWindowViewModel(bool isUpdatedSussessful, MainWindowViewModel mainVM)
        {
            this.MainVM = mainVM; 

            this.IsUpdatedSussessful = isUpdatedSussessful;
            this.StarLevel = 5;
            Language = Language.GetInstance();
            this.Settings = Settings.GetInstance();

            ClickStarCommand = new DelegateCommand();
            ClickStarCommand.ExecuteAction = (o) =>
            {
                // The parameter is the clicked star's number. Clicking the star equal to the
                // current level lowers the level by one (level 5, click 5 → 4); any other star
                // sets the level to that number (level 4, click 2 → 2). When both are 0 the
                // handler returns and sends nothing. Otherwise SCORE_PHP_URL is opened with the
                // new level, language name, version and installer id, even when the level has just
                // dropped to 0.
                int starTypeRaw = Convert.ToInt32(o);
                if (StarLevel == starTypeRaw)
                {
                    if (starTypeRaw == 0) { return; }
                    StarLevel--;
                }
                else
                {
                    StarLevel = starTypeRaw;
                }

                //这里发送统计请求
                UIUtil.OpenWebPage(string.Format(DeUrlManager.SCORE_PHP_URL, StarLevel, MainVM.Language.CurLangName,
                    UIUtil.completed_full_version, PartnerConfig.installer_id));

            };

            OpenWebsiteCommand = new DelegateCommand();
            OpenWebsiteCommand.ExecuteAction = (o) =>
            {
                // Only the exact, case-sensitive strings "Official" and "Facebook" open a page,
                // both through open_web_page_with_language. Any other parameter does nothing.
                string type = Convert.ToString(o);

                if (type.Equals("Official"))
                {
                    UIUtil.open_web_page_with_language(DeUrlManager.DRIVER_EASY_URL);
                }

                if (type.Equals("Facebook"))
                {
                    UIUtil.open_web_page_with_language(DeUrlManager.DRIVER_EASY_FACEBOOK_URL);
                }
            };

            ClickShareCommand = new DelegateCommand();
            ClickShareCommand.ExecuteAction = (o) =>
            {
                // One SHARE_PHP_URL template serves both targets. Only the first argument differs,
                // "fb" or "tw", followed by device count, language name, version and installer id.
                // Parameters other than "Facebook" and "Twitter" open nothing.
                string sharerUrl = DeUrlManager.SHARE_PHP_URL;
                string type = Convert.ToString(o);

                if (type.Equals("Facebook"))
                {
                    UIUtil.OpenWebPage(string.Format(sharerUrl, "fb", MainVM.DownloadViewModel.TotalDeviceCount, MainVM.Language.CurLangName, 
                        UIUtil.completed_full_version,PartnerConfig.installer_id));
                }

                if (type.Equals("Twitter"))
                {
                    UIUtil.OpenWebPage(string.Format(sharerUrl, "tw", MainVM.DownloadViewModel.TotalDeviceCount, MainVM.Language.CurLangName,
                         UIUtil.completed_full_version, PartnerConfig.installer_id));
                }
            };

            OpenGuideBookWindowCommand = new DelegateCommand();
            OpenGuideBookWindowCommand.ExecuteAction = (o) =>
            {
                //这里应该启动指南的界面
                ShareWindow mainWindow = o as ShareWindow;

                // The command parameter is taken as the ShareWindow that will own the new window;
                // if it is not one, null is passed on. The new window's DataContext is cast to
                // GuideBookWindowViewModel and given this MainVM, which its free-guidebook command
                // reads.
                GuideBookWindow gbw = new GuideBookWindow();

                (gbw.DataContext as GuideBookWindowViewModel).MainVM = MainVM;
                MainVM.OpenWindowsByDecorator(gbw, mainWindow);

                // The flag is cleared and saved. Settings is then reassigned so its setter raises
                // PropertyChanged, and bindings on Settings re-read the cleared flag.
                Settings.IsFirstClickGift = false;
                Settings.Save();
                Settings = Settings.GetInstance();
                
            };

        }
    }
}
