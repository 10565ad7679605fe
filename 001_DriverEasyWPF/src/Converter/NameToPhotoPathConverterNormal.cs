/*
 * Maps sidebar and button names to image paths and returns each as an ImageBrush for WPF binding.
 * NameToPhotoMaping holds three static lookup tables behind public properties. The converter
 * checks the tools table, then the other table, and otherwise builds a main-sidebar path from the
 * name itself. Each path it builds is relative and ends in -n.png.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DriverEasyWPF.Converter
{
    public class NameToPhotoMaping
    {
        /// <summary>
        /// Setters replace a whole table that all callers share, and the converter reads whichever
        /// table is current on each call.
        /// </summary>
        public static Dictionary<string, string> ToolsMaping
        {
            get { return NameToPhotoMaping.toolsMaping; }
            set { NameToPhotoMaping.toolsMaping = value; }
        }

        public static Dictionary<string, string> OtherMaping
        {
            get { return NameToPhotoMaping.otherMaping; }
            set { NameToPhotoMaping.otherMaping = value; }
        }

        public static Dictionary<string, string> SettingsMaping
        {
            get { return NameToPhotoMaping.settingsMaping; }
            set { NameToPhotoMaping.settingsMaping = value; }
        }

        /// <summary>
        /// Values are file-name fragments: "Driver Backup" becomes
        /// ../../Interface/sidebar/tools/icon-backup-n.png.
        /// </summary>
        private static Dictionary<string, string> toolsMaping = new Dictionary<string, string>
        {
            {
                "Driver Backup",
                "backup"
            },
            {
                "Driver Restore",
                "restore"
            },
            {
                "Driver Uninstall",
                "uninstall"
            },
            {
                "Offline Scan",
                "offline"
            },
            {
                "Hardware Information",
                "info"
            }
        };

        /// <summary>
        /// Values are folders under Interface, and the key itself names the file, so "btn-scan"
        /// becomes ../../Interface/common/btn/btn-scan-n.png.
        /// </summary>
        private static Dictionary<string, string> otherMaping = new Dictionary<string, string>
        {
            {
                "cancel",
                "common"
            },
            {
                "min",
                "common"
            },
            {
                "btn-scan",
                "common/btn"
            },
            {
                "btn-register",
                "common/btn"
            }
        };

        /// <summary>
        /// Unlike the other tables, the values here are complete paths ending in -h.png.
        /// </summary>
        private static Dictionary<string, string> settingsMaping = new Dictionary<string, string>
        {
            {
                "General",
                "sidebar/settings/icon-general-h.png"
            },
            {
                "Backup & Restore",
                "sidebar/settings/icon-br-h.png"
            },
            {
                "Internet Connection",
                "sidebar/settings/icon-internet-h.png"
            },
            {
                "System Restore",
                "sidebar/settings/icon-system-h.png"
            },
            {
                "Hidden Devices",
                "sidebar/settings/icon-hidden-h.png"
            },
            {
                "Scheduled Task",
                "sidebar/settings/icon-scheduled-h.png"
            }
        };
    }

    public class NameToPhotoPathConverterNormal : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Lookups use the default case-sensitive comparer, so "driver backup" misses the tools
        /// table and gives ../../Interface/sidebar/main/m-driver backup-n.png. A null value makes
        /// ContainsKey throw, and a non-string value makes the cast throw.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = (string) value;
            string relativeUri = string.Empty;
            bool flag = NameToPhotoMaping.ToolsMaping.ContainsKey(text);
            if (flag)
            {
                text = NameToPhotoMaping.ToolsMaping[text];
                relativeUri = string.Format("../../Interface/sidebar/tools/icon-{0}-n.png", text.ToLower());
            }
            else
            {
                bool flag2 = NameToPhotoMaping.OtherMaping.ContainsKey(text);
                if (flag2)
                {
                    string folder = NameToPhotoMaping.OtherMaping[text];
                    relativeUri = string.Format("../../Interface/{0}/{1}-n.png", folder.ToLower(), text.ToLower());
                }
                else
                {
                    // A name found in neither table, such as "Scan", becomes
                    // ../../Interface/sidebar/main/m-scan-n.png.
                    relativeUri = string.Format("../../Interface/sidebar/main/m-{0}-n.png", text.ToLower());
                }
            }
            // A new brush and bitmap are created on every call; nothing is cached.
            ImageBrush result = new ImageBrush(new BitmapImage(new Uri(relativeUri, UriKind.Relative)));
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
