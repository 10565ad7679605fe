/*
 * A bindable summary for the scan page. It wraps a ScanInfo and adds a status image path, two text
 * lines and a tri-state flag, each setter raising PropertyChanged under its own name. The
 * constructor installs a default ScanInfo, two hint lines and an initial image.
 */
namespace DriverEasyWPF.Models
{
    using DriverEasyWPF.ViewModels;
    using Belrario.Driver.Core.Domain;
    using NotificationObject = DriverEasyWPF.ViewModels.NotificationObject;
    using System.Windows.Controls;
using System.Windows.Media.Animation;

    public class ScanInfoDetail : NotificationObject
    {
        private ScanInfo _scanInfo;

        private string statusImgUrl;
        private bool? hasNtordeVik;
        private string info1;
        private string info2;

        public ScanInfo ScanInfo
        {
            get
            {
                return _scanInfo;
            }

            set
            {
                _scanInfo = value;
                RaisePropertyChanged("ScanInfo");
            }
        }

        public string StatusImgUrl
        {
            get
            {
                return statusImgUrl;
            }

            set
            {
                statusImgUrl = value;
                RaisePropertyChanged("StatusImgUrl");
            }
        }

        /// <summary>
        /// Nullable and left null by the constructor, so bound views get a third state until a
        /// value is assigned.
        /// </summary>
        public bool? HasNtordeVik
        {
            get
            {
                return hasNtordeVik;
            }

            set
            {
                hasNtordeVik = value;
                RaisePropertyChanged("HasNtordeVik");
            }
        }

        public string Info1
        {
            get
            {
                return info1;
            }

            set
            {
                info1 = value;
                RaisePropertyChanged("Info1");
            }
        }

        public string Info2
        {
            get
            {
                return info2;
            }

            set
            {
                info2 = value;
                RaisePropertyChanged("Info2");
            }
        }


        public ScanInfoDetail()
        {
            // Defaults are assigned through the properties, so each also raises a notification,
            // though no view can be bound yet at this point.
            this.ScanInfo = new ScanInfo();
            Info1 = "Up-to-date drivers keep your PC run somoothly.";
            Info2 = "Click Scan Now Button to check if all your drivers are up-to-date.";
            // The assembly-name segment of the pack URI is read at runtime, so the image resource
            // resolves inside whichever assembly holds this code.
            StatusImgUrl = "pack://application:,,,/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/Interface/scan/img-frist.png";
        }
    }
}
