/*
 * A notification model whose constructor does nothing, leaving both private integer fields at
 * zero.
 */
using DriverEasyWPF.ViewModels;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Ink;

namespace DriverEasyWPF.Models
{
    class DownloadAllModel : NotificationObject
    {
        private int proDownloadAll;
        private int perataDownload;

        public DownloadAllModel()
        {
        }
    }
}
