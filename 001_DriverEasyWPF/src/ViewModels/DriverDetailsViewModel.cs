/*
 * Holds display data for one driver. The constructor copies its description, category name,
 * provider, date and version, and turns the category's Win32 icon into a WPF ImageSource for
 * binding.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DriverEasyWPF.ViewModels
{
    public class DriverDetailsViewModel : NotificationObject
    {
        public ImageSource ImageIcon { get { return _imageSource; } set { _imageSource = value; base.RaisePropertyChanged("ImageIcon"); } }

        public string DriverType { get { return _driverType; } set { _driverType = value; base.RaisePropertyChanged("DriverType"); } }

        public string DriverProvider { get { return _driverProvider; } set { _driverProvider = value; base.RaisePropertyChanged("DriverProvider"); } }

        public string DriverDate { get { return _driverDate; } set { _driverDate = value; base.RaisePropertyChanged("DriverDate"); } }

        public string DriverVersion { get { return _driverVersion; } set { _driverVersion = value; base.RaisePropertyChanged("DriverVersion"); } }

        public string Description { get { return _description; } set { _description = value; base.RaisePropertyChanged("Description"); } }
        public Language Language
        {
            get
            {
                return _language;
            }
            set
            {
                _language = value;
                base.RaisePropertyChanged("Language");
            }
        }

        /// <summary>
        /// Throws ArgumentNullException through GetImageSourceFromIcon when the category has no
        /// icon, so no view model can be built for such a driver. The date is written to the field
        /// directly, which skips change notification; nothing can be listening during construction.
        /// </summary>
        public DriverDetailsViewModel(Belrario.Driver.Core.Tools.Common.ToolsDriver driver)
        {
            this.Language = Language.GetInstance();
            ImageIcon = GetImageSourceFromIcon(driver.Category.ClassIcon);
            Description = driver.Description;
            DriverType = driver.Category.ClassFullName;
            DriverProvider = driver.Provider;
            _driverDate = driver.Date;
            DriverVersion = driver.Version;
        }

        /// <summary>
        /// The bitmap is built from the icon's handle, so the icon must not be disposed before this
        /// call. Int32Rect.Empty takes the whole icon, and empty size options keep its native size.
        /// </summary>
        private ImageSource GetImageSourceFromIcon(System.Drawing.Icon icon)
        {
            if (icon == null)
            {
                throw new ArgumentNullException("icon", "The icon can not be null.");
            }
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        private ImageSource _imageSource;

        private string _description;

        private string _driverType;

        private string _driverProvider;

        private string _driverDate;

        private string _driverVersion;

        private Language _language;
    }
}
