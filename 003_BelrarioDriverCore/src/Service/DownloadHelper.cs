using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Service
{
    public delegate void ProgressChangedEventHandler(object sender, Download.ProgressChangedEventArgs e);

    public delegate void CompletedEventHandler(object sender, CompletedEventArgs e);

    public enum CompletedState
    {
        SUCCEEDED,
        FAILED
    }

    public class CompletedEventArgs : EventArgs
    {
        public readonly CompletedState State;
        /// <summary>
        /// Why the download failed; null when it succeeded.
        /// </summary>
        public readonly Exception Error;

        public CompletedEventArgs(CompletedState state, Exception error)
        {
            State = state;
            Error = error;
        }
    }

    /// <summary>
    /// Downloads one file in the background at no more than the speed limit. The events are raised on the
    /// thread that started the download, when it has a synchronization context (the UI thread).
    /// </summary>
    public class DownloadHelper
    {
        private readonly string url;
        private readonly string localFilePath;
        private readonly int speedLimit;
        private readonly IWebProxy proxy;
        private readonly ICredentials credentials;
        private readonly DriverFile struFile;

        public event ProgressChangedEventHandler ProgressChanged;
        public event CompletedEventHandler Completed;

        /// <summary>
        /// speedLimit is in KB per second, 0 or less for none. Without a proxy the settings' proxy is used;
        /// credentials may be null.
        /// </summary>
        public DownloadHelper(string url, string localFilePath, int speedLimit, IWebProxy proxy, ICredentials credentials)
        {
            this.url = url;
            this.localFilePath = localFilePath;
            this.speedLimit = speedLimit;
            this.proxy = proxy;
            this.credentials = credentials;
        }

        /// <summary>
        /// A driver file's download: DownloadPath to LocalFilePath, or for a Stru package (IsInfstru) each file
        /// of the structure at InfStruLocation to its LocalLocation under InfFileLocalPath, all under one speed
        /// limit and with one progress over the structure's total size.
        /// </summary>
        public DownloadHelper(DriverFile driverFile, int speedLimit)
            : this(driverFile.DownloadPath, driverFile.LocalFilePath, speedLimit, null, null)
        {
            if (driverFile.IsInfstru)
                struFile = driverFile;
        }

        public void StartDownload()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += Download;
            worker.ProgressChanged += delegate (object sender, System.ComponentModel.ProgressChangedEventArgs e)
            {
                if (ProgressChanged != null)
                    ProgressChanged(this, (Download.ProgressChangedEventArgs)e.UserState);
            };
            worker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                if (Completed != null)
                    Completed(this, new CompletedEventArgs(e.Error == null ? CompletedState.SUCCEEDED : CompletedState.FAILED, e.Error));
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Reports the percentage done (-1 while the length is unknown) and the speed in bytes per second.
        /// </summary>
        private void Download(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            if (struFile == null)
            {
                Download(worker, url, localFilePath, 0, 0);
                return;
            }
            // The loader keeps the folder up to the path's last backslash, the driver's own folder here.
            InfStructure structure = new Design.InfStructureLoader().Download(struFile.InfStruLocation, struFile.InfStruLocation, struFile.InfFileLocalPath + "\\");
            long done = 0;
            foreach (StructureFile file in structure.StruFiles)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file.LocalLocation));
                done = Download(worker, file.DownloadPath, file.LocalLocation, done, structure.TotalFilesSize);
            }
        }

        /// <summary>
        /// Downloads url to path after the bytes done of earlier files, of total bytes in all (0 for the
        /// response's length), and returns the bytes done with this file.
        /// </summary>
        private long Download(BackgroundWorker worker, string url, string path, long done, long total)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (proxy != null)
                request.Proxy = proxy;
            else if (!Settings.GetInstance().UseDefaultProxy)
                request.Proxy = Settings.GetInstance().GetProxy();
            if (credentials != null)
                request.Credentials = credentials;
            request.UserAgent = About.GetAgentString();
            using (WebResponse response = request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(path))
            {
                if (total == 0)
                    total = response.ContentLength;
                long start = done;
                byte[] buffer = new byte[8192];
                Stopwatch watch = Stopwatch.StartNew();
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    done += read;
                    // Ahead of the limit, wait until the bytes done fit the time passed.
                    if (speedLimit > 0)
                    {
                        long due = (done - start) * 1000 / (speedLimit * 1024L) - watch.ElapsedMilliseconds;
                        if (due > 0)
                            Thread.Sleep((int)due);
                    }
                    long speed = (done - start) * 1000 / Math.Max(1, watch.ElapsedMilliseconds);
                    int progress = total > 0 ? (int)(done * 100 / total) : -1;
                    worker.ReportProgress(0, new Download.ProgressChangedEventArgs(progress, (int)done, speed, 0, total > 0 ? done * 100d / total : -1));
                }
            }
            return done;
        }
    }
}
