/*
 * Read-only snapshot passed with download progress events: progress as int and double, download
 * position, speed and retry count.
 */
using System;

namespace Belrario.Driver.Core.Download
{
    public class ProgressChangedEventArgs : EventArgs
    {

        public readonly int Progress;
        public readonly long Speed;
        public readonly int RetryCount;
        public readonly int TotalDownloadPos;
        public readonly double DoubleProgress;

        public ProgressChangedEventArgs(int Progress, int totalDownloadPos, long speed, int RetryCount, double doubleProgress)
        {
            // Each Convert call converts a value to its own type, so values are stored unchanged.
            this.TotalDownloadPos = Convert.ToInt32(totalDownloadPos);
            this.Progress = Convert.ToInt32(Progress);
            this.Speed = Convert.ToInt64(speed);
            this.RetryCount = RetryCount;
            this.DoubleProgress = Convert.ToDouble(doubleProgress);
        }



    }
}
