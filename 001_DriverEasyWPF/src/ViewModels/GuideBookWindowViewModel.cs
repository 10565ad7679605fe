/*
 * Backs the guidebook window by exposing the shared Language instance and three commands. One
 * command opens a share link for the free guidebook, one opens the purchase page, and one closes
 * the window passed as its parameter. The constructor leaves MainVM unset. The share window's
 * guidebook command assigns it right after creating this window. The free-guidebook command reads
 * the device count and language from MainVM, so MainVM must be set before that command runs.
 */
using DriverEasyWPF.Utils;
using DriverEasyWPF.Commands;
using System.Windows;

namespace DriverEasyWPF.ViewModels
{
    public class GuideBookWindowViewModel : NotificationObject
    {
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


        private DelegateCommand _GetFreeGuidebookCommand;

        public DelegateCommand GetFreeGuidebookCommand
        {
            get { return _GetFreeGuidebookCommand; }
            set { _GetFreeGuidebookCommand = value; }
        }

        private DelegateCommand _BuyGuidebookCommand;

        public DelegateCommand BuyGuidebookCommand
        {
            get { return _BuyGuidebookCommand; }
            set { _BuyGuidebookCommand = value; }
        }

        private DelegateCommand _CloseCommand;

        public DelegateCommand CloseCommand
        {
            get { return _CloseCommand; }
            set { _CloseCommand = value; }
        }
        
 


        public GuideBookWindowViewModel()
        {
            Language = Language.GetInstance();


            this.GetFreeGuidebookCommand = new DelegateCommand();
            // Passes, in order, "gb", the download view model's total device count, the current
            // language name, the full version string and the installer id as format arguments to
            // SHARE_PHP_URL, then opens the resulting address.
            this.GetFreeGuidebookCommand.ExecuteAction = (o) =>
            {
                UIUtil.OpenWebPage(string.Format(DeUrlManager.SHARE_PHP_URL, "gb", MainVM.DownloadViewModel.TotalDeviceCount,  MainVM.Language.CurLangName, UIUtil.completed_full_version, Belrario.Driver.Core.Register.PartnerConfig.installer_id));
            };

            this.BuyGuidebookCommand = new DelegateCommand();
            this.BuyGuidebookCommand.ExecuteAction = (o) =>
            {
                UIUtil.open_web_page_with_language(DeUrlManager.BUY_GUIDEBOOK_URL);
            };

            this.CloseCommand = new DelegateCommand();
            this.CloseCommand.ExecuteAction = (o) =>
            {
                // The command parameter is the window to close. A null parameter does nothing.
                if (o != null)
                {
                    (o as Window).Close();
                }
            };
        }

     
    }
}
