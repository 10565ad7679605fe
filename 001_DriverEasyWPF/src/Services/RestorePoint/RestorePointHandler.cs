using System;
using System.ComponentModel;
using Belrario.Driver.Core.Restore;
using DriverEasyWPF.Utils;

namespace DriverEasyWPF.Services.RestorePoint
{
    /// <summary>
    /// Creates a system restore point on a worker thread through the core's RestorePointer.
    /// </summary>
    public class RestorePointHandler
    {
        /// <summary>
        /// Raised on the thread that called Execute once the attempt is over, whether the point was
        /// made or not.
        /// </summary>
        public event EventHandler CreateRestorePointCompleted;

        /// <summary>
        /// Creates a restore point described as the install of driverFileName by this product.
        /// </summary>
        public void Execute(string driverFileName)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += delegate
            {
                RestorePointer.Create(driverFileName, UIUtil.GetProductName());
            };
            worker.RunWorkerCompleted += delegate
            {
                if (CreateRestorePointCompleted != null)
                {
                    CreateRestorePointCompleted(this, EventArgs.Empty);
                }
            };
            worker.RunWorkerAsync();
        }
    }
}
