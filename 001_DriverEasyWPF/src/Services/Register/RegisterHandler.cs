using System.ComponentModel;
using System.Windows;
using Belrario.Driver.Core.Register;
using DriverEasyWPF.Utils;
using DriverEasyWPF.ViewModels;
using DriverEasyWPF.Views;

namespace DriverEasyWPF.Services.Register
{
    /// <summary>
    /// Activates a licence key from the licence dialog with the register server.
    /// </summary>
    public class RegisterHandler
    {
        public static readonly string RegisterServerUrl = DeUrlManager.REGISTER_SERVER_URL;

        private DialogWindow dialogWindow;

        /// <summary>
        /// The activation window the key was typed in, when there is one; it closes once the key is
        /// accepted.
        /// </summary>
        public activate_window Activate_Window { get; set; }

        public RegisterHandler(DialogWindow dialogWindow)
        {
            this.dialogWindow = dialogWindow;
        }

        /// <summary>
        /// Sends the key to the register server while a waiting window is shown. An accepted key
        /// closes the dialog with a true result, on which its opener reloads the licence; otherwise
        /// the server's message, or the lack of an answer, is shown and the dialog is usable again.
        /// </summary>
        public void ActivateLicense(string licenseKey)
        {
            WaitingWindow waitingWindow = new WaitingWindow();
            (waitingWindow.DataContext as WaitingWindowViewModel).Content = "Activating, please wait...";
            WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
            waitingWindowHelper.DoWorkWhenWaiting += delegate (object sender, DoWorkEventArgs e)
            {
                e.Result = RegisterManager.Activate(RegisterServerUrl, licenseKey);
            };
            waitingWindowHelper.RunWorkCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                waitingWindow.Close();
                dialogWindow.busyDecorator_0.IsBusy = false;
                dialogWindow.data_context.IsControlEnabled = true;
                CertifyResult certResult = e.Error == null ? e.Result as CertifyResult : null;
                if (certResult != null && certResult.Valid)
                {
                    if (Activate_Window != null)
                    {
                        Activate_Window.Close();
                    }
                    dialogWindow.DialogResult = true;
                    return;
                }
                string message = certResult == null ? Language.GetInstance().GetInfoByKey("ActivateNoAnswer") : certResult.CertMessage;
                CMessageBox.ShowDecorator(message, "Activate", CMessageBoxButton.OK, CMessageBoxImage.Error, CMessageBoxDefaultButton.OK, dialogWindow, dialogWindow.busyDecorator_0);
            };
            Window owner = Activate_Window != null ? (Window)Activate_Window : dialogWindow;
            waitingWindowHelper.OpenWaitingWindows(waitingWindow, owner, dialogWindow.busyDecorator_0);
        }
    }
}
