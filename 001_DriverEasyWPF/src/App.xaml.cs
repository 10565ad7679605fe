using System.Windows;
using DriverEasyWPF.Models.ServerConfig;

namespace DriverEasyWPF
{
    /// <summary>
    /// The program's start: reads its arguments, starts fetching the server settings, then opens
    /// MainWindow, which as the first window is the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Without arguments this is a plain start; ParseArgs would only report the missing one.
            if (e.Args.Length > 0)
            {
                new RestartHelper().ParseArgs(e.Args);
            }
            ServerConfig.GetInstance().AsyncInit();
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
