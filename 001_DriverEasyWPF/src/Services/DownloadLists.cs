/*
 * Holds the five groups of driver files as observable collections, which raise change
 * notifications on add and remove. The constructor makes every list empty and non-null.
 * BuildDownloadListHandler replaces four of them and leaves CompletedDriverList as created here.
 */
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Download;
using System.Collections.ObjectModel;

namespace DriverEasyWPF.Services
{
    public class DownloadLists  
    {
        public ObservableCollection<DriverFile> MissDriverList { get; set; }
        public ObservableCollection<DriverFile> NtordeVikList { get; set; }
        public ObservableCollection<DriverFile> UnplugedDriverList { get; set; }
        public ObservableCollection<DriverFile> CompletedDriverList { get; set; }
        public ObservableCollection<DriverFile> IgnoreDriverlist { get; set; }

        public DownloadLists()
        {
            MissDriverList=new ObservableCollection<DriverFile>();
            NtordeVikList=new ObservableCollection<DriverFile>();
            UnplugedDriverList=new ObservableCollection<DriverFile>();
            CompletedDriverList=new ObservableCollection<DriverFile>();
            IgnoreDriverlist=new ObservableCollection<DriverFile>();
        }
    }
}
