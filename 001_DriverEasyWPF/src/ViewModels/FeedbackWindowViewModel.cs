/*
 * Runs a feedback form. It checks the e-mail, subject, description and optional attachment, then
 * builds a Feedback object and runs two background steps in a row: it exports registry and system
 * information, and, when the system-information zip exists, it posts everything as a multipart
 * form to the feedback service. Submit serves the feedback window itself. SubmitContent serves a
 * main or dialog window and puts the user's text into a separate info file. Both steps report
 * through the shared result field and the IsCompleted flag, and a one-second DispatcherTimer polls
 * that flag on the UI thread, closes the waiting window and shows a message box for the outcome.
 * Every validation message uses the bound feedbackWindow as its owner, so that property must be
 * set before either submit path runs.
 */
using DriverEasyWPF.Commands;
using DriverEasyWPF.Utils;
using DriverEasyWPF.Views;
using Belrario.Driver.Core.Feedback;
using static Belrario.Driver.Core.Feedback.FormUpload;
using Belrario.Driver.Core.Register;
using Belrario.Driver.Core.Util;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Belrario.Driver.Core.Domain;
using System.ComponentModel;
using System.Diagnostics;
using License = Belrario.Driver.Core.Register.License;

namespace DriverEasyWPF.ViewModels
{
    public class FeedbackWindowViewModel : NotificationObject
    {
        private Language language;
        private Feedback feedback;
        private bool isCompleted;
        /// <summary>
        /// Upper bound on e-mail length. IsValidEmail checks it before the MailAddress constructor
        /// tries to parse the text.
        /// </summary>
        private const int MaxEmailLength = 254;
        /// <summary>
        /// Subject limit in characters, inclusive. It is also passed as the format argument of the
        /// EnterValidSubject message.
        /// </summary>
        private const int MaxSubjectLength = 78;
        /// <summary>
        /// Threshold shared by two checks. AddAttachment shortens file names longer than this many
        /// characters, and BuildSubject adds a marker to the subject when the description is
        /// shorter than this many bytes.
        /// </summary>
        private const int ShortTextLength = 20;
        /// <summary>
        /// Description limit in characters: 200 × 1024 = 204,800. It is also formatted into the
        /// EnterValidDesc message.
        /// </summary>
        private const int MaxContentLength = 200 * 1024;
        /// <summary>
        /// Attachment limit in bytes: 10,485,760 = 10 × 1024 × 1024. IsValidAttachment compares it
        /// with FileInfo.Length.
        /// </summary>
        private const long MaxAttachmentSize = 10485760L;
        private const string ContentPlaceholder = "Please enter your comments, suggestions or report problems in detail.";
        private License license;
        private string version;
        private string mailAddress;
        private string subject;
        private string content;
        /// <summary>
        /// In the code shown this is only ever 0 or 1: AddAttachment sets 1 and DeleteFile sets 0.
        /// </summary>
        private int numberOfAttachments;
        private UserInfoFile userInfoFile;
        private string fileName;
        private bool checkedSysInfo = true;
        /// <summary>
        /// Path of the chosen attachment after Utility.get_unc_path. Empty means no attachment, and
        /// ValidateInput checks existence and size only when it is non-empty.
        /// </summary>
        private string attachmentPath = string.Empty;
        private bool isOpen;
        private FeedbackWindow boundFeedbackWindow;
        private DelegateCommand clickHomePageCommand;
        private DelegateCommand submitCommand;
        private DelegateCommand sysInformationOpenCommand;
        private DelegateCommand checkoutHelpPageCommand;
        private DelegateCommand addAttachmentsCommand;
        private DelegateCommand deleteFileCommand;
        private DelegateCommand openPopupCommand;

        private DelegateCommand clickSpeedLimitedCommand;
        public Language Language
        {
            get
            {
                return language;
            }
            set
            {
                this.language = value;
                this.RaisePropertyChanged("Language");
            }
        }
        /// <summary>
        /// The setter raises no change notification. Submit and SubmitContent clear the flag before
        /// their workers start, MarkCompleted sets it, and CompletionTimer_Tick polls it once a
        /// second.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                return isCompleted;
            }
            set
            {
                isCompleted = value;
            }
        }

        public License License
        {
            get
            {
                return this.license;
            }
            set
            {
                this.license = value;
                this.RaisePropertyChanged("License");
            }
        }

        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
                this.RaisePropertyChanged("Version");
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is the same.
        /// </summary>
        public int NumberofAttachments
        {
            get
            {
                return this.numberOfAttachments;
            }
            set
            {
                this.numberOfAttachments = value;
                this.RaisePropertyChanged("NumberofAttachments");
            }
        }

        public string ValidMailAddress
        {
            get
            {
                return this.mailAddress;
            }
            set
            {
                this.mailAddress = value;
                this.RaisePropertyChanged("ValidMailAddress");
            }
        }
        public string ValidSubject
        {
            get
            {
                return this.subject;
            }
            set
            {
                this.subject = value;
                this.RaisePropertyChanged("ValidSubject");
            }
        }
        public string ValidContent
        {
            get
            {
                return this.content;
            }
            set
            {
                this.content = value;
                this.RaisePropertyChanged("ValidContent");
            }
        }

        public UserInfoFile ValidUserInfoFile
        {
            get
            {
                return this.userInfoFile;
            }
            set
            {
                this.userInfoFile = value;
            }
        }

        public bool CheckedSysInfo
        {
            get
            {
                return checkedSysInfo;
            }
            set
            {
                checkedSysInfo = value;
            }
        }
        /// <summary>
        /// Display text for the attachment. AddAttachment may shorten it, so it is not always the
        /// real file name.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                this.fileName = value;
                this.RaisePropertyChanged("FileName");
            }
        }

        /// <summary>
        /// Every assignment raises PropertyChanged, even when the value does not change; OpenPopup
        /// relies on this.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return this.isOpen;
            }
            set
            {
                this.isOpen = value;
                this.RaisePropertyChanged("IsOpen");
            }
        }

        /// <summary>
        /// Owner window for validation messages and for ShowFeedbackWindowResult. It must be
        /// assigned from outside before a submit, because those calls read its busyDecorator_0.
        /// </summary>
        public FeedbackWindow feedbackWindow
        {
            get
            {
                return this.boundFeedbackWindow;
            }
            set
            {
                this.boundFeedbackWindow = value;
            }
        }

        public DelegateCommand ClickHomePageCommand
        {
            get
            {
                return clickHomePageCommand;
            }
            set
            {
                clickHomePageCommand = value;
            }
        }
        public DelegateCommand SubmitCommand
        {
            get
            {
                return submitCommand;
            }
            set
            {
                submitCommand = value;
            }
        }
        public DelegateCommand SysInformationOpenCommand
        {
            get
            {
                return sysInformationOpenCommand;
            }
            set
            {
                sysInformationOpenCommand = value;
            }
        }

        public DelegateCommand CheckoutHelpPageCommand
        {
            get
            {
                return checkoutHelpPageCommand;
            }
            set
            {
                checkoutHelpPageCommand = value;
            }
        }

        public DelegateCommand AddAttachmentsCommand
        {
            get
            {
                return addAttachmentsCommand;
            }
            set
            {
                addAttachmentsCommand = value;
            }
        }

        public DelegateCommand DeleteFileCommand
        {
            get
            {
                return deleteFileCommand;
            }
            set
            {
                deleteFileCommand = value;
            }
        }

        public DelegateCommand OpenPopupCommand
        {
            get
            {
                return openPopupCommand;
            }
            set
            {
                openPopupCommand = value;
            }
        }

        public DelegateCommand ClickSpeedLimitedCommand
        {
            get
            {
                return clickSpeedLimitedCommand;
            }
            set
            {
                clickSpeedLimitedCommand = value;
            }
        }

        /// <summary>
        /// Reset and started at each submit and stopped when a result is shown.
        /// OnSystemInfoExported stops and restarts it, which keeps the elapsed time instead of
        /// clearing it.
        /// </summary>
        private Stopwatch stopwatch;
        /// <summary>
        /// Gets the Language and License instances and creates every command. Handlers are attached
        /// only where an ExecuteAction is assigned below.
        /// </summary>
        public FeedbackWindowViewModel()
        {
            stopwatch = new Stopwatch();
            this.Language = Language.GetInstance();
            this.License = License.GetInstance();
            ClickHomePageCommand = new DelegateCommand();
            SubmitCommand = new DelegateCommand();
            SubmitCommand.ExecuteAction = Submit;
            ClickSpeedLimitedCommand = new DelegateCommand();
            SysInformationOpenCommand = new DelegateCommand();
            SysInformationOpenCommand.ExecuteAction = OpenSystemInformation;
            AddAttachmentsCommand = new DelegateCommand();
            AddAttachmentsCommand.ExecuteAction = AddAttachment;
            DeleteFileCommand = new DelegateCommand();
            DeleteFileCommand.ExecuteAction = DeleteFile;
            OpenPopupCommand = new DelegateCommand();
            OpenPopupCommand.ExecuteAction = OpenPopup;
            CheckoutHelpPageCommand = new DelegateCommand();
            CheckoutHelpPageCommand.ExecuteAction = OpenHelpPage;
        }

        private void OpenHelpPage(object parameter)
        {
            UIUtil.open_web_page_with_language(DeUrlManager.HELP_URL);
        }

        /// <summary>
        /// Setting false and then true sends two change notifications. A popup bound to IsOpen that
        /// is already open is therefore closed and reopened, not left unchanged.
        /// </summary>
        private void OpenPopup(object parameter)
        {
            this.IsOpen = false;
            this.IsOpen = true;
        }

        /// <summary>
        /// Clears the attachment path, count and display name together, so ValidateInput and
        /// BuildPostParameters both see no attachment, and closes the popup.
        /// </summary>
        private void DeleteFile(object parameter)
        {
            this.NumberofAttachments = 0;
            this.attachmentPath = string.Empty;
            this.FileName = string.Empty;
            this.IsOpen = false;
        }

        /// <summary>
        /// Lets the user pick one file and stores its path after get_unc_path. The display name and
        /// count are updated whenever the stored path names an existing file.
        /// </summary>
        private void AddAttachment(object parameter)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Title = "Please select a file for feedback.";
            new AttachmentData();
            bool? showDialog = openFileDialog.ShowDialog();
            // If the dialog is cancelled, attachmentPath keeps its earlier value, so an earlier
            // attachment that still exists is shown again by the check below.
            if (showDialog == true)
            {
                attachmentPath = Utility.get_unc_path(openFileDialog.FileName);
            }
            if (!string.IsNullOrEmpty(attachmentPath) && File.Exists(attachmentPath))
            {
                string name = (new FileInfo(attachmentPath)).Name;
                NumberofAttachments = 1;
                // Names longer than 20 characters become their first 15 characters plus the
                // extension in brackets. For example, "very_long_diagnostic_log.txt" (28
                // characters) becomes "very_long_diagn...(.txt)". A name with no dot gets "...()".
                if (name.Length > ShortTextLength)
                {
                    int dotIndex = name.LastIndexOf(".");
                    string extension = dotIndex >= 0 ? name.Substring(dotIndex) : string.Empty;
                    FileName = string.Concat(name.Substring(0, 15), "...(", extension, ")");
                }
                else
                {
                    FileName = name;
                }
            }
        }

        /// <summary>
        /// Starts the system information tool. Disposing the Process object only releases its
        /// handle; the started program keeps running.
        /// </summary>
        private void OpenSystemInformation(object parameter)
        {
            using (var process = new System.Diagnostics.Process())
            {
                process.StartInfo.FileName = "msinfo32";
                process.Start();
            }
        }


        /// <summary>
        /// Entry point for the feedback window. Validation runs first, then the export worker, the
        /// completion timer and the waiting window, in that order. The parameter must be the
        /// FeedbackWindow, because its busyDecorator_0 is used right away and it is closed on
        /// success.
        /// </summary>
        private void Submit(object parameter)
        {
            this.submitFeedbackWindow = parameter as FeedbackWindow;

            stopwatch.Reset();
            stopwatch.Start();
            if (!ValidateInput())
            {
                return;
            }
            // Cleared before the workers start, so the new timer waits for this run's
            // MarkCompleted and not a stale true value.
            IsCompleted = false;
            // AllowAttachSysInfo is set to true here, so the branch below starts with the
            // system-information export, and sending follows from OnSystemInfoExported.
            feedback = new Feedback
            {
                Email = ValidMailAddress,
                Subject = BuildSubject(ValidSubject, ValidContent),
                Content = ValidContent,
                UserFile = this.attachmentPath,
                AllowAttachSysInfo = true,
                Language = this.Language.CurLangName
            };
            if (feedback.AllowAttachSysInfo)
            {
                StartExportSystemInfo();
            }
            else
            {
                StartSendFeedback();
            }
            WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
            // Kept in a field because CompletionTimer_Tick closes it once IsCompleted turns true.
            this.waitingWindow = new WaitingWindow();
            StartCompletionTimer();
            waitingWindowHelper.OpenWaitingWindows(this.waitingWindow, this.submitFeedbackWindow, this.submitFeedbackWindow.busyDecorator_0);
        }

        private DispatcherTimer completionTimer;
        /// <summary>
        /// Entry point used from a MainWindow or DialogWindow. The user's text is not sent as the
        /// content; it is written into the UserInfoFile and exported, and BuildPostParameters later
        /// sends that file in place of the system-information zip.
        /// </summary>
        public void SubmitContent(object parameter)
        {
            // Any other parameter type leaves both window fields as they were. In that case no
            // waiting window is opened, and no result is shown unless an earlier call set a field.
            if (parameter is MainWindow)
                mainWindow = parameter as MainWindow;
            else if (parameter is DialogWindow)
                dialogWindow = parameter as DialogWindow;

            stopwatch.Reset();
            stopwatch.Start();
            if (!ValidateInput())
            {
                return;
            }
            IsCompleted = false;
            feedback = new Feedback
            {
                Email = ValidMailAddress,
                Subject = BuildSubject(ValidSubject, ValidContent),
                Content = "Here is the Info from user when occour error.",
                UserFile = this.attachmentPath,
                AllowAttachSysInfo = true
            };
            feedback.UserInfoFile.UserInfoFileContent = ValidContent;
            feedback.IsFromSendInfo = true;
            // Export runs on the calling thread before the background export starts, so the info
            // file exists by the time BuildPostParameters checks ExportZipFilePath.
            feedback.UserInfoFile.Export();
            if (feedback.AllowAttachSysInfo)
            {
                StartExportSystemInfo();
            }
            else
            {
                StartSendFeedback();
            }
            WaitingWindowHelper waitingWindowHelper = new WaitingWindowHelper();
            this.waitingWindow = new WaitingWindow();
            StartCompletionTimer();
            if (this.mainWindow != null)
                waitingWindowHelper.OpenWaitingWindows(this.waitingWindow, this.mainWindow, this.mainWindow.busyDecorator_0);
            else if (this.dialogWindow != null)
                waitingWindowHelper.OpenWaitingWindows(this.waitingWindow, this.dialogWindow, this.dialogWindow.busyDecorator_0);
        }
        /// <summary>
        /// A valid license with a non-empty key gets the "[Pro] " prefix. Every other case gets "
        /// [###]" appended when the description is shorter than 20 bytes in Encoding.Default. For
        /// example, a free user with subject "Crash" and description "Help me" (7 bytes) gets
        /// "Crash [###]". A 25-byte description leaves the subject unchanged.
        /// </summary>
        private string BuildSubject(string subjectText, string contentText)
        {
            if (License.Valid)
            {
                if (string.IsNullOrEmpty(License.Key))
                {
                    // The byte count depends on the system's default code page, so characters that
                    // take more than one byte in that code page reach the threshold sooner.
                    // ValidateInput has already rejected empty content, so contentText is never
                    // null here.
                    if (Encoding.Default.GetBytes(contentText).Length < FeedbackWindowViewModel.ShortTextLength)
                    {
                        return subjectText + " [###]";
                    }
                    else
                    {
                        return subjectText;
                    }
                }
                else
                {
                    return "[Pro] " + subjectText;
                }
            }
            else
            {
                if (Encoding.Default.GetBytes(contentText).Length < FeedbackWindowViewModel.ShortTextLength)
                {
                    return subjectText + " [###]";
                }
                else
                {
                    return subjectText;
                }
            }
        }

        /// <summary>
        /// Moves from export to sending. Only ExportSucceeded starts the send worker. Every other
        /// status (cancelled, error, or no zip found) goes straight to MarkCompleted, and that
        /// status is what gets shown.
        /// </summary>
        private void OnSystemInfoExported()
        {
            stopwatch.Stop();
            stopwatch.Start();
            if (this.result.Status == FeedbackWindowViewModel.FeedbackStatus.ExportSucceeded)
            {
                this.StartSendFeedback();
                return;
            }
            this.MarkCompleted();
        }

        /// <summary>
        /// Called after the send worker finishes, whether it succeeded or failed. result already
        /// holds the outcome when IsCompleted becomes true.
        /// </summary>
        private void OnFeedbackSent()
        {
            this.MarkCompleted();
        }

        /// <summary>
        /// Shows one message per status, using feedbackWindow as owner. On success it also closes
        /// the window passed to Submit.
        /// </summary>
        private void ShowFeedbackWindowResult()
        {
            stopwatch.Stop();
            switch (this.result.Status)
            {
                case FeedbackWindowViewModel.FeedbackStatus.ExportSucceeded:
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("ExportSuccessful")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.feedbackWindow, this.feedbackWindow.busyDecorator_0);
                    return;
                case FeedbackWindowViewModel.FeedbackStatus.ExportCancelled:
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("ExportCancelled")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.feedbackWindow, this.feedbackWindow.busyDecorator_0);
                    return;
                case FeedbackWindowViewModel.FeedbackStatus.SystemInfoExported:
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("SystemInfoExportSuccessfully")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.feedbackWindow, this.feedbackWindow.busyDecorator_0);
                    return;
                case FeedbackWindowViewModel.FeedbackStatus.SendSucceeded:
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("FeedbackSuccessfully")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.feedbackWindow, this.feedbackWindow.busyDecorator_0);
                    this.submitFeedbackWindow.Close();
                    return;
                case FeedbackWindowViewModel.FeedbackStatus.SendError:
                    // For SendError the exception comes from the worker (e.Error), so its own
                    // message is appended to the localized text.
                    CMessageBox.ShowDecorator((((string)this.Language.GetInfoByKey("ErrorDuringFeedback")) + " " + this.result.Error.Message), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.feedbackWindow, this.feedbackWindow.busyDecorator_0);
                    return;
                case FeedbackWindowViewModel.FeedbackStatus.SendFailed:
                    // For SendFailed the Error message carries the server's desc text from
                    // ParseResponse, and it is shown on a separate line.
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("FailedToSendFeedback")), ("\n" + this.result.Error.Message), "Information", CMessageBoxButton.OK, CMessageBoxImage.Warning, CMessageBoxDefaultButton.None, this.feedbackWindow, this.feedbackWindow.busyDecorator_0, new[] { 18 }, new bool[0]);
                    return;
                case FeedbackWindowViewModel.FeedbackStatus.SendFailedNeedsHelp:
                    // Same text as SendFailed, but server code 105 selects the FeedbackHelp
                    // default button.
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("FailedToSendFeedback")), ("\n" + this.result.Error.Message), "Information", CMessageBoxButton.OK, CMessageBoxImage.Warning, CMessageBoxDefaultButton.FeedbackHelp, this.feedbackWindow, this.feedbackWindow.busyDecorator_0, new[] { 18 }, new bool[0]);
                    return;
                default:
                    return;
            }
        }
        /// <summary>
        /// Mapping for a submit made from the main window, using mainWindow as owner. SendFailed
        /// and SendFailedNeedsHelp have no case here, so those outcomes close the waiting window
        /// and show no message.
        /// </summary>
        private void ShowMainWindowResult()
        {
            stopwatch.Stop();
            switch (this.result.Status)
            {
                case FeedbackWindowViewModel.FeedbackStatus.ExportSucceeded:
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("ExportSuccessful")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.mainWindow, this.mainWindow.busyDecorator_0);
                    return;
                case FeedbackWindowViewModel.FeedbackStatus.ExportCancelled:
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("ExportCancelled")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.mainWindow, this.mainWindow.busyDecorator_0);
                    break;
                case FeedbackWindowViewModel.FeedbackStatus.SystemInfoExported:
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("SystemInfoExportSuccessfully")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.mainWindow, this.mainWindow.busyDecorator_0);
                    return;
                case FeedbackWindowViewModel.FeedbackStatus.SendSucceeded:
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("FeedbackSuccessfully")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.mainWindow, this.mainWindow.busyDecorator_0);
                    return;
                case FeedbackWindowViewModel.FeedbackStatus.SendError:
                    CMessageBox.ShowDecorator((((string)this.Language.GetInfoByKey("ErrorDuringFeedback")) + " " + this.result.Error.Message), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.mainWindow, this.mainWindow.busyDecorator_0);
                    return;
            }
        }
        /// <summary>
        /// Same mapping as ShowMainWindowResult, using dialogWindow as owner.
        /// </summary>
        private void ShowDialogWindowResult()
        {
            stopwatch.Stop();
            switch (this.result.Status)
            {
                case FeedbackWindowViewModel.FeedbackStatus.ExportSucceeded:
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("ExportSuccessful")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.dialogWindow, this.dialogWindow.busyDecorator_0);
                    return;
                case FeedbackWindowViewModel.FeedbackStatus.ExportCancelled:
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("ExportCancelled")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.dialogWindow, this.dialogWindow.busyDecorator_0);
                    break;
                case FeedbackWindowViewModel.FeedbackStatus.SystemInfoExported:
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("SystemInfoExportSuccessfully")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.dialogWindow, this.dialogWindow.busyDecorator_0);
                    return;
                case FeedbackWindowViewModel.FeedbackStatus.SendSucceeded:
                    CMessageBox.ShowDecorator(((string)this.Language.GetInfoByKey("FeedbackSuccessfully")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.dialogWindow, this.dialogWindow.busyDecorator_0);
                    return;
                case FeedbackWindowViewModel.FeedbackStatus.SendError:
                    CMessageBox.ShowDecorator((((string)this.Language.GetInfoByKey("ErrorDuringFeedback")) + " " + this.result.Error.Message), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, this.dialogWindow, this.dialogWindow.busyDecorator_0);
                    return;
            }
        }
        /// <summary>
        /// Runs PostFeedback on a worker thread. SendFeedbackCompleted then runs on the thread that
        /// started the worker; this is the UI thread, because the call comes from the export
        /// worker's completion handler.
        /// </summary>
        private void StartSendFeedback()
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker()
            {
                WorkerReportsProgress = true
            };
            backgroundWorker.DoWork += new DoWorkEventHandler(this.SendFeedbackWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.SendFeedbackCompleted);
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// PostFeedback writes this.result on this worker thread. An exception it throws, including
        /// from the HTTP call or from parsing, shows up as e.Error in SendFeedbackCompleted.
        /// </summary>
        private void SendFeedbackWork(object sender, DoWorkEventArgs e)
        {
            string responseText = PostFeedback(feedback);
            e.Result = responseText;
        }

        private void MarkCompleted()
        {
            IsCompleted = true;
        }


        private void SendFeedbackCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only a thrown exception overrides result. Otherwise the status that PostFeedback set
            // from the server code is kept.
            if (e.Error != null)
            {
                this.result = new FeedbackWindowViewModel.FeedbackResult(FeedbackWindowViewModel.FeedbackStatus.SendError, e.Error);
            }
            OnFeedbackSent();
        }

        /// <summary>
        /// Builds the form fields and file parts. Each file part is added only if its file exists,
        /// and the setup API log and registry info are first packed by Package() into the path that
        /// is sent.
        /// </summary>
        private Dictionary<string, object> BuildPostParameters(Feedback feedbackToSend)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("email", feedbackToSend.Email);
            dictionary.Add("subject", feedbackToSend.Subject);
            dictionary.Add("content", feedbackToSend.Content);
            dictionary.Add("signature", feedbackToSend.Signature);
            // The form field name is sent exactly as written here.
            dictionary.Add("lanuage", feedbackToSend.Language);
            if (File.Exists(feedbackToSend.ScanFile))
            {
                dictionary.Add("scanfile", new FileParameter(feedbackToSend.ScanFile));
            }
            if (File.Exists(feedbackToSend.UserFile))
            {
                // GetUserFileForSubmit supplies the path that is uploaded. PostFeedback calls
                // CleanUserFileForSubmit after the response has been read.
                dictionary.Add("userfile", new FileParameter(feedbackToSend.GetUserFileForSubmit()));
            }
            if (feedbackToSend.AllowAttachSysInfo && File.Exists(feedbackToSend.SystemInfoFile.ExportZipFilePath))
            {
                dictionary.Add("msinfofile", new FileParameter(feedbackToSend.SystemInfoFile.ExportZipFilePath));
            }
            if (feedbackToSend.AllowAttachSysInfo && feedbackToSend.SetupApiLog.Exists)
            {
                string setupAPILogZipFilePath = feedbackToSend.SetupApiLog.Package();
                dictionary.Add("setupapilog", new FileParameter(setupAPILogZipFilePath));
            }
            if (feedbackToSend.AllowAttachSysInfo && feedbackToSend.RegistryInfoFile.Exists)
            {
                string registryInfoZipFilePath = feedbackToSend.RegistryInfoFile.Package();
                dictionary.Add("registryInfoFile", new FileParameter(registryInfoZipFilePath));
            }
            // The indexer is used instead of Add because "msinfofile" may already hold the
            // system-information zip. Add would throw on the duplicate key, while the indexer
            // replaces it with the user info zip.
            if (feedbackToSend.IsFromSendInfo && File.Exists(feedbackToSend.UserInfoFile.ExportZipFilePath))
            {
                dictionary["msinfofile"] = new FileParameter(feedbackToSend.UserInfoFile.ExportZipFilePath);
            }
            return dictionary;
        }

        /// <summary>
        /// Posts the form and maps the server reply to a status. Code 0 means SendSucceeded, code
        /// 105 means SendFailedNeedsHelp, and any other code means SendFailed with the server
        /// description as the exception message.
        /// </summary>
        private string PostFeedback(Feedback feedbackToSend)
        {
            Dictionary<string, object> parameters = this.BuildPostParameters(feedbackToSend);
            string url = DeUrlManager.FEEDBACK_HOST_URL + DeUrlManager.FEEDBACK_SERVICE_URL;
            // The user agent has the form product/tier Vversion. For example, a product "P" at
            // version "1.0" without a valid license sends "P/Free V1.0".
            string fromStr = License.GetInstance().Valid ? "Pro" : "Free";
            string userAgent = string.Format("{0}/{1} V{2}", About.AssemblyProduct, fromStr, About.AssemblyVersion);
            System.Net.HttpWebResponse response = FormUpload.MultipartFormDataPost(url, userAgent, parameters);
            string responseText = new StreamReader(response.GetResponseStream()).ReadToEnd();
            response.Close();
            feedbackToSend.CleanUserFileForSubmit();

            // An empty response body parses to Code 0, so this check treats it the same as an
            // explicit success.
            ServerResponse serverResponse = ParseResponse(responseText);
            if (serverResponse.Code == 0)
            {
                this.result = new FeedbackWindowViewModel.FeedbackResult(FeedbackWindowViewModel.FeedbackStatus.SendSucceeded, null);
            }
            else
            {
                if (serverResponse.Code == 105)
                {
                    this.result = new FeedbackWindowViewModel.FeedbackResult(FeedbackWindowViewModel.FeedbackStatus.SendFailedNeedsHelp, new Exception(serverResponse.Description));
                }
                else
                {
                    this.result = new FeedbackWindowViewModel.FeedbackResult(FeedbackWindowViewModel.FeedbackStatus.SendFailed, new Exception(serverResponse.Description));
                }
            }
            return responseText;
        }

        /// <summary>
        /// A minimal reader for a flat reply. For example, {"code":105,"desc":"busy"} loses its
        /// braces and quotes, becoming code:105,desc:busy, and is split into "code:105" and
        /// "desc:busy", giving Code 105 and Description "busy".
        /// </summary>
        private ServerResponse ParseResponse(string responseText)
        {
            ServerResponse parsed = new ServerResponse();
            // Returns the defaults, Code 0 and a null Description.
            if (string.IsNullOrEmpty(responseText))
            {
                return parsed;
            }
            // The split keeps at most two pieces, so commas after the first one stay inside the
            // second piece. Keys are compared untrimmed, so a space after the comma stops "desc"
            // from matching.
            string[] pairs = (responseText.Replace("{", "").Replace("}", "").Replace("\"", "")).Split(new char[] { ',' }, 2);
            for (int i = 0; i < pairs.Length; i++)
            {
                string str = pairs[i];
                string key = str.Split(new char[] { ':' })[0];
                if (key.Equals("code", StringComparison.OrdinalIgnoreCase))
                {
                    // A non-numeric code makes Convert.ToInt32 throw. That exception ends the send
                    // worker and shows up as SendError.
                    parsed.Code = Convert.ToInt32(str.Split(new char[] { ':' })[1]);
                }
                if (key.Equals("desc", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the text up to the next colon is kept, so a description containing ':'
                    // is cut short.
                    parsed.Description = str.Split(new char[] { ':' })[1];
                }
            }
            return parsed;
        }

        /// <summary>
        /// Starts the first background step. ExportSystemInfoCompleted sets result and hands off
        /// through OnSystemInfoExported.
        /// </summary>
        private void StartExportSystemInfo()
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker()
            {
                WorkerReportsProgress = true
            };
            backgroundWorker.DoWork += new DoWorkEventHandler(this.ExportSystemInfoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.ExportSystemInfoCompleted);
            backgroundWorker.RunWorkerAsync();
        }

        private void ExportSystemInfoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A registry export failure is only reported to analytics, and the
                // system-information export still runs.
                feedback.RegistryInfoFile.Export();
            }
            catch (Exception exception)
            {
                GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), Utility.get_inner_excetion_message(exception), (int)ExceptionFlag.Triggered);
            }
            // Exceptions from this export are not caught. They end the worker and come back as
            // e.Error in ExportSystemInfoCompleted.
            feedback.SystemInfoFile.Export();
            if (feedback.SystemInfoFile.IsUserCancelExport)
            {
                // Setting e.Cancel makes the completion arguments report Cancelled, which is
                // checked before Error.
                e.Cancel = true;
            }
        }
        private void ExportSystemInfoCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Default status. It stays SystemInfoExported when the export neither failed nor was
            // cancelled but no zip file exists, and in that case nothing is sent.
            this.result = new FeedbackWindowViewModel.FeedbackResult(FeedbackWindowViewModel.FeedbackStatus.SystemInfoExported, null);
            if (e.Cancelled)
            {
                this.result = new FeedbackWindowViewModel.FeedbackResult(FeedbackWindowViewModel.FeedbackStatus.ExportCancelled, null);
            }
            else if (e.Error != null)
            {
                // An export error is reported as an error, carries the exception and does not send.
                this.result = new FeedbackWindowViewModel.FeedbackResult(FeedbackWindowViewModel.FeedbackStatus.SendError, e.Error);
            }
            else if (File.Exists(feedback.SystemInfoFile.ExportZipFilePath))
            {
                // Only an existing zip produces ExportSucceeded, the one status that leads on to
                // posting the feedback.
                this.result = new FeedbackWindowViewModel.FeedbackResult(FeedbackWindowViewModel.FeedbackStatus.ExportSucceeded, null);
            }
            OnSystemInfoExported();
        }

        /// <summary>
        /// Checks the e-mail, subject, description and attachment in that order, stopping at the
        /// first failure. Each failure shows a message owned by feedbackWindow and returns false.
        /// With no attachment path, the first three checks decide the result alone.
        /// </summary>
        private bool ValidateInput()
        {
            bool flag = false;
            if (!IsValidEmail(ValidMailAddress))
            {
                CMessageBox.ShowDecorator(((string)Language.GetInfoByKey("EnterValidEmail")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, feedbackWindow, feedbackWindow.busyDecorator_0);
                return flag;
            }
            if (!IsValidSubject(ValidSubject))
            {
                CMessageBox.ShowDecorator(string.Format(((string)Language.GetInfoByKey("EnterValidSubject")), FeedbackWindowViewModel.MaxSubjectLength), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, feedbackWindow, feedbackWindow.busyDecorator_0);
                return flag;
            }
            if (!IsValidContent(ValidContent))
            {
                CMessageBox.ShowDecorator(string.Format(((string)Language.GetInfoByKey("EnterValidDesc")), FeedbackWindowViewModel.MaxContentLength), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, feedbackWindow, feedbackWindow.busyDecorator_0);
                return flag;
            }
            if (!string.IsNullOrEmpty(this.attachmentPath) && !IsValidAttachment())
            {
                flag = false;
                CMessageBox.ShowDecorator(((string)Language.GetInfoByKey("EnterValidAttachement")), "Information", CMessageBoxButton.OK, CMessageBoxImage.Information, CMessageBoxDefaultButton.OK, feedbackWindow, feedbackWindow.busyDecorator_0);
            }
            else
            {
                flag = true;
                return true;
            }
            return flag;
        }

        /// <summary>
        /// Accepts any string of 1 to 254 characters that the MailAddress constructor parses
        /// without throwing, including forms with a display name.
        /// </summary>
        private bool IsValidEmail(string email)
        {
            if (!string.IsNullOrEmpty(email) && email.Length <= FeedbackWindowViewModel.MaxEmailLength)
            {
                bool flag = true;
                try
                {
                    new MailAddress(email);
                }
                catch (Exception)
                {
                    flag = false;
                }
                return flag;
            }
            return false;
        }

        /// <summary>
        /// Only empty text and length over 78 characters are rejected. A subject of spaces only
        /// passes.
        /// </summary>
        private bool IsValidSubject(string subjectText)
        {
            if (!string.IsNullOrEmpty(subjectText) && subjectText.Length <= FeedbackWindowViewModel.MaxSubjectLength)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rejects null, empty or whitespace-only text and anything longer than 204,800 characters.
        /// </summary>
        private bool IsValidContent(string contentText)
        {
            if (!string.IsNullOrEmpty(contentText) && !string.IsNullOrEmpty(contentText.Trim()) && contentText.Length <= FeedbackWindowViewModel.MaxContentLength)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The file must still exist when submit runs, because it may have been deleted after it
        /// was chosen. Its size must be at most 10,485,760 bytes, so a file of 10,485,761 bytes
        /// fails.
        /// </summary>
        private bool IsValidAttachment()
        {
            if (!File.Exists(this.attachmentPath))
            {
                return false;
            }
            if ((new System.IO.FileInfo(this.attachmentPath)).Length > FeedbackWindowViewModel.MaxAttachmentSize)
            {
                return false;
            }
            return true;
        }

        public void add_client_id_to_content()
        {
        }

        /// <summary>
        /// Creates a new one-second timer on each submit. CompletionTimer_Tick stops it once the
        /// run completes.
        /// </summary>
        private void StartCompletionTimer()
        {
            completionTimer = new DispatcherTimer();
            completionTimer.Tick += new EventHandler(CompletionTimer_Tick);
            completionTimer.Interval = new TimeSpan(0, 0, 1);
            completionTimer.Start();
        }
        /// <summary>
        /// Runs on the UI thread each second. Once IsCompleted is true, it stops the timer, closes
        /// the waiting window, and then, for each non-null owner field, clears its busy indicator
        /// and shows that window's result.
        /// </summary>
        void CompletionTimer_Tick(object sender, EventArgs e)
        {
            if (IsCompleted)
            {
                completionTimer.Stop();
                waitingWindow.Close();
                if (this.submitFeedbackWindow != null)
                {
                    this.submitFeedbackWindow.busyDecorator_0.IsBusy = false;
                    ShowFeedbackWindowResult();
                }
                if (this.mainWindow != null)
                {
                    this.mainWindow.busyDecorator_0.IsBusy = false;
                    ShowMainWindowResult();
                }
                if (this.dialogWindow != null)
                {
                    this.dialogWindow.busyDecorator_0.IsBusy = false;
                    ShowDialogWindowResult();
                }
            }
        }

        /// <summary>
        /// Parsed server reply. Fields keep their defaults, Code 0 and Description null, when a key
        /// is missing.
        /// </summary>
        private class ServerResponse
        {
            public int Code;
            public string Description;
        }

        /// <summary>
        /// Outcome handed from the background steps to the result display. Error is null for the
        /// export statuses and for SendSucceeded.
        /// </summary>
        private class FeedbackResult
        {
            public FeedbackWindowViewModel.FeedbackStatus Status;

            public Exception Error;
            public FeedbackResult(FeedbackWindowViewModel.FeedbackStatus status, Exception error)
            {
                this.Status = status;
                this.Error = error;
            }
        }

        /// <summary>
        /// Only ExportSucceeded leads on to sending. SendSucceeded, SendFailed and
        /// SendFailedNeedsHelp come from server codes, and SendError comes from exceptions.
        /// </summary>
        private enum FeedbackStatus
        {
            ExportSucceeded,
            ExportCancelled,
            SystemInfoExported,
            SendSucceeded,
            SendError,
            SendFailed,
            SendFailedNeedsHelp
        }


        /// <summary>
        /// Written by the export completion handler and by PostFeedback on the send worker thread.
        /// It is read only after IsCompleted is true.
        /// </summary>
        private FeedbackWindowViewModel.FeedbackResult result;


        /// <summary>
        /// Set by Submit. If non-null, CompletionTimer_Tick shows the result through
        /// ShowFeedbackWindowResult.
        /// </summary>
        private FeedbackWindow submitFeedbackWindow;


        /// <summary>
        /// Set by SubmitContent when it is called with a MainWindow, and read by
        /// CompletionTimer_Tick.
        /// </summary>
        private MainWindow mainWindow;


        /// <summary>
        /// Set by SubmitContent when it is called with a DialogWindow, and read by
        /// CompletionTimer_Tick.
        /// </summary>
        private DialogWindow dialogWindow;


        /// <summary>
        /// Created at each submit and closed by CompletionTimer_Tick.
        /// </summary>
        private WaitingWindow waitingWindow;
    }
}
