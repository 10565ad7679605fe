using System.ComponentModel;
using System.IO;
using Belrario.Driver.Core.Restore;
using Belrario.DriverInstall.UI;

namespace Belrario.DriverInstall.SystemRestore
{
    /// <summary>
    /// Creates the restore point while it is shown; when that fails, the error text goes into the error file.
    /// </summary>
    public class RestorePrompt : WaitePrompt
    {
        public RestorePrompt(string description, string errorFilePath)
        {
            TitleText = Language.GetInstance().GetString("CreateRestoreTitle");
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += delegate { RestorePointer.Create(description, About.GetInstance().ProductName); };
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                if (e.Error != null)
                    File.WriteAllText(errorFilePath, e.Error.Message);
                Close();
            };
            Shown += delegate { worker.RunWorkerAsync(); };
        }
    }
}
