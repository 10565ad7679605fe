using System;
using System.Collections.Generic;
using System.ComponentModel;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Install;
using Belrario.DriverInstall.UI;

namespace Belrario.DriverInstall.Install.Component
{
    /// <summary>
    /// Installs each matched INF on the devices it matched while it is shown: a present device gets the driver,
    /// an unplugged one only has the INF copied into the driver store.
    /// </summary>
    public class InstallProgress : WaitePrompt
    {
        public bool NeedRestart;

        public InstallProgress(IDictionary<string, Inf> matchInfs)
        {
            TitleText = Language.GetInstance().GetString("InstallTitle");
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += delegate
            {
                foreach (Inf inf in matchInfs.Values)
                {
                    foreach (KeyValuePair<string, Belrario.Driver.Core.Domain.Device> match in inf.MatchDevices)
                    {
                        bool rebootRequired = false;
                        if (match.Value.IsUnpluged)
                            WinDDK.SetupCopyOEMInf(inf.FileInfo.FullName, inf.FileInfo.DirectoryName, OemSourceMediaType.SPOST_PATH, OemCopyStyle.SP_COPY_NEWER, null, 0, IntPtr.Zero, null);
                        else
                            WinDDK.UpdateDriverForPlugAndPlayDevices(IntPtr.Zero, match.Key, inf.FileInfo.FullName, 0, out rebootRequired);
                        NeedRestart |= rebootRequired || inf.IsDisplayDevice;
                    }
                }
            };
            worker.RunWorkerCompleted += delegate { Close(); };
            Shown += delegate { worker.RunWorkerAsync(); };
        }
    }
}
