using System;
using System.IO;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Register;
using Belrario.Driver.Core.Service;
using ProgressChangedEventArgs = Belrario.Driver.Core.Download.ProgressChangedEventArgs;
using CompletedEventArgs = DriverEasyWPF.Services.Runner.Restart.CompletedEventArgs;
using CompletedState = DriverEasyWPF.Services.Runner.Restart.CompletedState;

namespace DriverEasyWPF
{
    /// <summary>
    /// Downloads one driver file into a new folder under the program's "drivers" folder, as
    /// DriverFile.LocalFilePath ("name.part" until DriverFile.RenameLocalFile), or a Stru package's
    /// files into that folder, through the core's DownloadHelper. Without a valid licence the
    /// download keeps to the free speed limit of the server settings. The handlers run on the
    /// thread that called Start.
    /// </summary>
    public class DriverDownloader
    {
        private DriverFile driverFile;
        private bool stopped;
        private DownloadHelper current;
        private EventHandler<ProgressChangedEventArgs> progressChanged;
        private EventHandler<CompletedEventArgs> completed;

        public DriverDownloader(DriverFile driverFile)
        {
            this.driverFile = driverFile;
        }

        public void AddProgressChangedHandler(EventHandler<ProgressChangedEventArgs> handler)
        {
            progressChanged += handler;
        }

        public void AddCompletedHandler(EventHandler<CompletedEventArgs> handler)
        {
            completed += handler;
        }

        public void Start()
        {
            stopped = false;
            driverFile.CreateLocalPath(Path.Combine(About.GetProductPath(), "drivers"));
            // 0 is no limit, which only a valid licence has.
            int speedLimit = License.GetInstance().Valid ? 0 : Math.Max(1, Models.ServerConfig.ServerConfig.GetInstance().SpeedLimitForFree / 1024);
            DownloadHelper downloadHelper = new DownloadHelper(driverFile, speedLimit);
            current = downloadHelper;
            downloadHelper.ProgressChanged += delegate (object sender, ProgressChangedEventArgs e)
            {
                if (!stopped && current == downloadHelper && progressChanged != null)
                {
                    progressChanged(this, e);
                }
            };
            downloadHelper.Completed += delegate (object sender, Belrario.Driver.Core.Service.CompletedEventArgs e)
            {
                if (completed == null || current != downloadHelper)
                {
                    return;
                }
                if (stopped)
                {
                    completed(this, new CompletedEventArgs(CompletedState.Cancel, null));
                }
                else if (e.State == Belrario.Driver.Core.Service.CompletedState.SUCCEEDED)
                {
                    completed(this, new CompletedEventArgs(CompletedState.Success, null));
                }
                else
                {
                    completed(this, new CompletedEventArgs(CompletedState.Failed, e.Error));
                }
            };
            downloadHelper.StartDownload();
        }

        /// <summary>
        /// Ends the download for its handlers: no more progress, and Cancel as its end. The core's
        /// DownloadHelper has no way to stop, so the transfer itself runs on to its end; once Start
        /// runs again, only the new run reaches the handlers.
        /// </summary>
        public void Stop()
        {
            stopped = true;
        }
    }
}
