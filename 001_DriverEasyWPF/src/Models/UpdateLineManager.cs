/*
 * Bindable state for one update line. A download percentage is held in a dependency property,
 * while a second percentage string, a restore flag and the current state are held in fields whose
 * setters raise PropertyChanged.
 */
using DriverEasyWPF.ViewModels;
using System.Windows;
using Belrario.Driver.Core.Domain;
using NotificationObject = DriverEasyWPF.ViewModels.NotificationObject;

namespace DriverEasyWPF.Models
{
    public class UpdateLineManager : NotificationObject
    {
        private string _currentDownlondPercent;
        private bool _showRestoreNextTime;
        private UpdateLineState _currentState;

        /// <summary>
        /// Backed by DownloadPercentProperty rather than a field, so it starts at "0%" and notifies
        /// through the dependency property system instead of RaisePropertyChanged.
        /// </summary>
        public string DownloadPercent
        {
            get
            {
                return (string)GetValue(DownloadPercentProperty);
            }
            set
            {
                SetValue(DownloadPercentProperty, value);
            }
        }

        /// <summary>
        /// Separate from DownloadPercent; setting one does not update the other.
        /// </summary>
        public string CurrentDownloadPercent
        {
            get
            {
                return _currentDownlondPercent;
            }
            set
            {
                _currentDownlondPercent = value;
                RaisePropertyChanged("CurrentDownloadPercent");
            }
        }

        public bool ShowRestoreNextTime
        {
            get
            {
                return _showRestoreNextTime;
            }
            set
            {
                _showRestoreNextTime = value;
                RaisePropertyChanged("ShowRestoreNextTime");
            }
        }

        public UpdateLineState CurrentState
        {
            get
            {
                return _currentState;
            }
            set
            {
                _currentState = value;
                RaisePropertyChanged("CurrentState");
            }
        }

        public UpdateLineManager()
        {
            // Copied once from Settings at construction. Later changes to Settings do not reach
            // this instance, and setting this property does not write back.
            this.ShowRestoreNextTime = Settings.GetInstance().ShowRestoreNextTime;
        }

        
        /// <summary>
        /// Registered with UpdateLineManager as its owner and "0%" as its default.
        /// </summary>
        public static readonly DependencyProperty DownloadPercentProperty =
            DependencyProperty.Register("DownloadPercent", typeof(string), typeof(UpdateLineManager), new PropertyMetadata("0%")); 
    }
}
