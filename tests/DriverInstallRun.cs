using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Belrario.Driver.Backup.Encryption;

namespace Belrario.Tests
{
    /// <summary>
    /// Runs 004 from its Program.Main in this process against a device list and driver store of its own
    /// (the native stand-in's settings), answering each message box with the given answer.
    /// </summary>
    public class DriverInstallRun : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "belrario-test-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Messages = new List<string>();
        public DialogResult Answer = DialogResult.OK;

        public DriverInstallRun(params string[] devices)
        {
            Directory.CreateDirectory(Path.Combine(Folder, "store"));
            File.WriteAllLines(DeviceList, devices);
            Environment.SetEnvironmentVariable("BELRARIO_DEVICES", DeviceList);
            Environment.SetEnvironmentVariable("BELRARIO_DRIVER_STORE", Path.Combine(Folder, "store"));
            Environment.SetEnvironmentVariable("BELRARIO_RESTORE_POINTS", Path.Combine(Folder, "restore-points.txt"));
            // cmd, explorer.exe, unrar.exe and expand.exe, which the installers start.
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/programs"));
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(stubs))
                Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// A network driver's INF for one hardware id, for amd64.
        /// </summary>
        public static string Inf(string hardwareId)
        {
            return "[Version]\r\nSignature=\"$WINDOWS NT$\"\r\nClass=Net\r\nClassGUID={4d36e972-e325-11ce-bfc1-08002be10318}\r\n" +
                "Provider=%Mfg%\r\nDriverVer=03/04/2021,10.50.0.0\r\n\r\n[Manufacturer]\r\n%Mfg%=Models,NTamd64\r\n\r\n" +
                "[Models.NTamd64]\r\n%Desc%=Install, " + hardwareId + "\r\n\r\n[Install]\r\nAddReg=NoReg\r\n\r\n" +
                "[Strings]\r\nMfg=\"Realtek\"\r\nDesc=\"Realtek Ethernet\"\r\n";
        }

        public string DeviceList { get { return Path.Combine(Folder, "devices.txt"); } }

        public string Store(string name) { return Path.Combine(Path.Combine(Folder, "store"), name); }

        /// <summary>
        /// Writes a job file into the temp folder, encrypted with 002's codec as the main program writes it.
        /// </summary>
        public static void WriteJob(string fileName, string xml)
        {
            File.WriteAllText(Path.Combine(Path.GetTempPath(), fileName), Encryption.Encrypt(xml));
        }

        /// <summary>
        /// Mono's WinForms keeps to the thread that first used it: every run goes to this one thread, which has no
        /// synchronization context but the one WinForms installs, as a process's main thread.
        /// </summary>
        private static readonly BlockingCollection<Action> UiThreadWork = StartUiThread();

        private static BlockingCollection<Action> StartUiThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            Thread thread = new Thread(delegate() { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        /// <summary>
        /// Program.Main with the arguments; returns the exit code it set.
        /// </summary>
        public int Main(params string[] args)
        {
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            UiThreadWork.Add(delegate
            {
                Timer timer = new Timer { Interval = 200 };
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        if (form.GetType().Name.Contains("MessageBox"))
                        {
                            Messages.Add(form.Text);
                            form.DialogResult = Answer;
                            break;
                        }
                    }
                };
                timer.Start();
                try
                {
                    typeof(Belrario.DriverInstall.Entity.Caller).Assembly.EntryPoint.Invoke(null, new object[] { args });
                }
                catch (Exception e)
                {
                    error = e;
                }
                timer.Dispose();
                done.Set();
            });
            Environment.ExitCode = 0;
            done.WaitOne();
            if (error != null)
                throw error;
            return Environment.ExitCode;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
