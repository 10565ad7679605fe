/*
 * Exposes data for an about window: the Language and License objects, two version strings, and
 * seven DelegateCommand properties for its links. The constructor fills the two objects and
 * creates each command without assigning an ExecuteAction, so what a command does has to be set on
 * that instance elsewhere. The data properties raise PropertyChanged through NotificationObject,
 * but the command setters do not.
 */
using System;
using DriverEasyWPF.Commands;
using Belrario.Driver.Core.Register;

using Belrario.Driver.Core.Util;
 
using Belrario.Driver.Core.Domain;

namespace DriverEasyWPF.ViewModels
{
    public class AboutWindowViewModel:NotificationObject
    {
        private Language _language;
        private License _license;

        private string _version;
        private string _fullVersion;

        private DelegateCommand _clickFaceBookLikeCommand;
        private DelegateCommand _clickHomePageCommand;
        private DelegateCommand _clickUninstallPageCommand;
        private DelegateCommand _clickSpeedLimitedCommand;
        private DelegateCommand _click7zPageCommand;
        private DelegateCommand _clickEulaPageCommand;
        private DelegateCommand _clickPrivacyPolicyPageCommand;

        public DriverEasyWPF.Language Language
        {
            get { return _language; }
            set
            {
                _language = value;
                RaisePropertyChanged("Language");
            }
        }

        public License License
        {
            get { return _license; }
            set
            {
                _license = value;
                RaisePropertyChanged("License");
            }
        }

        /// <summary>
        /// The constructor does not set Version or FullVersion. Both stay null until a caller
        /// assigns them, and each assignment notifies bindings.
        /// </summary>
        public string Version
        {
            get { return _version; }
            set
            {
                _version = value;
                RaisePropertyChanged("Version");
            }
        }

        public string FullVersion
        {
            get { return _fullVersion; }
            set
            {
                _fullVersion = value;
                RaisePropertyChanged("FullVersion");
            }
        }

        /// <summary>
        /// Replacing a command after the view has bound to it raises no notification, so the view
        /// keeps the earlier instance. Changes have to go through the existing command object.
        /// </summary>
        public DelegateCommand ClickFaceBookLikeCommand
        {
            get { return _clickFaceBookLikeCommand; }
            set
            {
                _clickFaceBookLikeCommand = value;
            }
        }

        public DelegateCommand ClickHomePageCommand
        {
            get { return _clickHomePageCommand; }
            set
            {
                _clickHomePageCommand = value;
            }
        }

        public DelegateCommand ClickUninstallPageCommand
        {
            get { return _clickUninstallPageCommand; }
            set
            {
                _clickUninstallPageCommand = value;
            }
        }

        public DelegateCommand ClickSpeedLimitedCommand
        {
            get { return _clickSpeedLimitedCommand; }
            set
            {
                _clickSpeedLimitedCommand = value;
            }
        }

        public DelegateCommand Click7zPageCommand
        {
            get { return _click7zPageCommand; }
            set
            {
                _click7zPageCommand = value;
            }
        }

        public DelegateCommand ClickEulaPageCommand
        {
            get { return _clickEulaPageCommand; }
            set
            {
                _clickEulaPageCommand = value;
            }
        }

        public DelegateCommand ClickPrivacyPolicyPageCommand
        {
            get { return _clickPrivacyPolicyPageCommand; }
            set
            {
                _clickPrivacyPolicyPageCommand = value;
            }
        }

        /// <summary>
        /// Language and License come from their GetInstance calls rather than being built here.
        /// Assigning them through the properties raises PropertyChanged once each during
        /// construction, before any view can be listening.
        /// </summary>
        public AboutWindowViewModel()
        {
            this.Language = DriverEasyWPF.Language.GetInstance();
            this.License = License.GetInstance();
            
            this.ClickFaceBookLikeCommand = new DelegateCommand();
            this.ClickHomePageCommand = new DelegateCommand();
            this.ClickUninstallPageCommand = new DelegateCommand();
            this.ClickSpeedLimitedCommand = new DelegateCommand();
            this.Click7zPageCommand = new DelegateCommand();
            this.ClickEulaPageCommand = new DelegateCommand();
            this.ClickPrivacyPolicyPageCommand = new DelegateCommand();
        }     
    }
}
