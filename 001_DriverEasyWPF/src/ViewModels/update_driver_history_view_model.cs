/*
 * Keeps a per-day driver update history on disk and exposes its newest records to a window. Each
 * day is an XML file named update_history_yyyyMMdd.txt in an update_histories folder under the
 * product path. The file has a Drivers root holding Driver elements that carry an Id attribute.
 * read_log rebuilds Driver_For_History_Dict from those files, newest file first, capped at fifteen
 * records. add_driver and set_rolled_back write through save_to_log and then call read_log, while
 * remove_driver rewrites the day's file itself. set_can_rollback fills Can_Rollback on a
 * background thread, and export_history writes the first date group to a text file the user picks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using DriverEasyWPF.Commands;
using DriverEasyWPF.Models;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Globalization;
using Belrario.Driver.Core.Util;
using System.Windows;
using DriverEasyWPF.Views;
using DriverEasyWPF.Utils;
using Belrario.Driver.Core.Domain;
using Belrario.Driver.Core.Register;
namespace DriverEasyWPF.ViewModels
{
    public class update_driver_history_view_model : NotificationObject
    {
        private static readonly string history_folder_name = "update_histories";
        private static readonly string history_file_prefix = "update_history_";
        private static readonly string history_file_pattern = "*.txt";
        /// <summary>
        /// Caps the total number of records that read_log keeps, counted across all date groups
        /// together rather than per day.
        /// </summary>
        private static readonly int max_history_count = 15;
        private static readonly string history_header = "Driver Update History\r\nNote: This Driver Update Hisotry is the last updated record of your driver update history";
        /// <summary>
        /// Maps an Updated_Date string to that day's records; the key order comes from the comparer
        /// passed in the constructor.
        /// </summary>
        private SortedDictionary<string, ObservableCollection<driver_for_history>> _driver_for_history_dict;
        private bool _is_full;
        private MainWindow _main_window;
        private DelegateCommand _close_window_command;
        private DelegateCommand _export_history_command;
        public SortedDictionary<string, ObservableCollection<driver_for_history>> Driver_For_History_Dict
        {
            get
            {
                return _driver_for_history_dict;
            }
            set
            {
                _driver_for_history_dict = value;
                RaisePropertyChanged("Driver_For_History_Dict");
            }
        }
        /// <summary>
        /// read_log sets this when loading stopped because the record cap was reached.
        /// </summary>
        public bool Is_Full
        {
            get
            {
                return _is_full;
            }
            set
            {
                _is_full = value;
                RaisePropertyChanged("Is_Full");
            }
        }
        public MainWindow Main_Window
        {
            get
            {
                return _main_window;
            }
            set
            {
                _main_window = value;
                RaisePropertyChanged("Main_Window");
            }
        }
        public DelegateCommand CloseWindowCommand
        {
            get
            {
                return _close_window_command;
            }
            set
            {
                _close_window_command = value;
            }
        }
        public DelegateCommand ExportHistoryCommand
        {
            get
            {
                return _export_history_command;
            }
            set
            {
                _export_history_command = value;
            }
        }
        /// <summary>
        /// init_dir runs before read_log because update_history_files lists the folder, and
        /// DirectoryInfo.GetFiles throws on a missing directory.
        /// </summary>
        public update_driver_history_view_model()
        {
            // Keys are ordered by Utils.StringDateDecreaseComparer, so First() in
            // latest_update_history returns whichever date that comparer puts first.
            Driver_For_History_Dict = new SortedDictionary<string, ObservableCollection<driver_for_history>>(new Utils.StringDateDecreaseComparer());
            CloseWindowCommand = new DelegateCommand();
            CloseWindowCommand.ExecuteAction = new Action<object>(close_window);
            ExportHistoryCommand = new DelegateCommand();
            ExportHistoryCommand.ExecuteAction = new Action<object>(export_history);
            init_dir();
            read_log();
        }
        /// <summary>
        /// Starts check_can_rollback on a BackgroundWorker and returns at once; the Can_Rollback
        /// values appear on the records later, set from the worker thread. It walks the current
        /// dictionary, so it only sees what the last read_log loaded.
        /// </summary>
        public void set_can_rollback()
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker
            {
                WorkerReportsProgress = true
            };
            backgroundWorker.DoWork += new DoWorkEventHandler(check_can_rollback);
            backgroundWorker.RunWorkerAsync();
        }
        /// <summary>
        /// Only the first record met for each Location_Of_Reg, in key order and then collection
        /// order, queries Device.can_rollback; every later record with that location gets false.
        /// For example, with two records for one device location, the first takes the device's
        /// answer and the second is false.
        /// </summary>
        private void check_can_rollback(object sender, DoWorkEventArgs e)
        {
            List<string> list = new List<string>();
            foreach (ObservableCollection<driver_for_history> current in Driver_For_History_Dict.Values)
            {
                foreach (driver_for_history current2 in current)
                {
                    if (list.Contains(current2.Location_Of_Reg))
                    {
                        current2.Can_Rollback = false;
                    }
                    else
                    {
                        list.Add(current2.Location_Of_Reg);
                        current2.Can_Rollback = Device.can_rollback(current2.Location_Of_Reg);
                    }
                }
            }
            list.Clear();
        }
        /// <summary>
        /// Returns without writing when there are no records, which also keeps
        /// latest_update_history from calling First() on an empty dictionary, where it throws.
        /// Cancelling the dialog writes nothing, and WriteLine adds one line break after the text.
        /// </summary>
        private void export_history(object parameter)
        {
            if (Driver_For_History_Dict == null || Driver_For_History_Dict.Count <= 0)
            {
                return;
            }
            string s = latest_update_history;
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            saveFileDialog.FileName = "DriverEasy-Update-History.txt";
            if (saveFileDialog.ShowDialog().Value)
            {
                using (StreamWriter streamWriter = new StreamWriter(saveFileDialog.FileName))
                {
                    streamWriter.WriteLine(s);
                    streamWriter.Flush();
                    streamWriter.Close();
                }
            }
        }
        /// <summary>
        /// The text holds only the first date group: a version line, the header, and then each
        /// record's numbered separator from the indexer followed by its ToString. With two records
        /// the separators read [1] and [2]. On an empty dictionary First() throws
        /// InvalidOperationException, so callers check first.
        /// </summary>
        public string latest_update_history
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(string.Format("Driver Easy {0}", UIUtil.completed_full_version));
                stringBuilder.AppendLine();
                stringBuilder.AppendLine(history_header);
                stringBuilder.AppendLine();
                stringBuilder.AppendLine();
                int num = 1;
                foreach (driver_for_history current in Driver_For_History_Dict.First<KeyValuePair<string, ObservableCollection<driver_for_history>>>().Value)
                {
                    stringBuilder.AppendLine(this[num]);
                    stringBuilder.AppendLine(current.ToString());
                    num++;
                }
                return stringBuilder.ToString();
            }
        }
        /// <summary>
        /// IndexerName only changes the metadata name of the indexer property to driver_index_line;
        /// C# callers still write this[n]. Any int is accepted, so 3 gives "[3]" followed by the
        /// dash run.
        /// </summary>
        [IndexerName("driver_index_line")]
        public string this[int index]
        {
            get
            {
                return $"[{index}]----------------------------------------------------------";
            }
        }
        private void close_window(object parameter)
        {
            update_driver_history_window update_driver_history_window = parameter as update_driver_history_window;
            if (parameter == null)
            {
                return;
            }
            update_driver_history_window.Close();
        }
        /// <summary>
        /// CreateDirectory also creates any missing parent folders of the history folder.
        /// </summary>
        public void init_dir()
        {
            string text = get_folder_path_for_driver_update_history();
            if (!Directory.Exists(text))
            {
                Directory.CreateDirectory(text);
            }
        }
        /// <summary>
        /// Lists only files matching update_history_*.txt, newest creation time first. This order
        /// decides which files read_log consumes before the cap is reached.
        /// </summary>
        public List<FileInfo> update_history_files
        {
            get
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(get_folder_path_for_driver_update_history());
                return directoryInfo.GetFiles(history_file_prefix + history_file_pattern).OrderByDescending(file => file.CreationTime).ToList<FileInfo>();
            }
        }
        private string get_folder_path_for_driver_update_history()
        {
            return Path.Combine(About.GetProductPath(), history_folder_name);
        }
        /// <summary>
        /// Parses the date with the invariant culture and maps it to update_history_yyyyMMdd.txt. For
        /// example, "2024-03-05" becomes update_history_20240305.txt. It returns an empty string
        /// when the date cannot be parsed.
        /// </summary>
        private string get_history_path_for_driver_update_history_with_specify_date_string(string date_string)
        {
            string date_format = "yyyyMMdd";
            string result = string.Empty;
            DateTime dateTime;
            // Both the yyyy-MM-dd string from add_driver and the MM/dd/yyyy form that save_to_log
            // stamps into UpdatedDate parse here under the invariant culture. Both forms of the
            // same day therefore name the same file.
            if (DateTime.TryParse(date_string, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
            {
                result = history_file_prefix + dateTime.ToString(date_format) + ".txt";
                result = Path.Combine(get_folder_path_for_driver_update_history(), result);
            }
            return result;
        }
        /// <summary>
        /// Replaces each day's collection with a new ObservableCollection ordered by
        /// Updated_Date_Time, descending. The keys are copied to a list first so the dictionary can
        /// be written inside the loop without breaking the enumeration. Anything still holding an
        /// old collection keeps the unsorted instance.
        /// </summary>
        public void sort_history()
        {
            if (Driver_For_History_Dict == null || Driver_For_History_Dict.Keys.Count<string>() == 0)
            {
                return;
            }
            foreach (string current in Driver_For_History_Dict.Keys.ToList<string>())
            {
                ObservableCollection<driver_for_history> observableCollection = Driver_For_History_Dict[current];
                Driver_For_History_Dict[current] = new ObservableCollection<driver_for_history>(observableCollection.OrderByDescending(driver => driver.Updated_Date_Time));
            }
        }
        /// <summary>
        /// Rebuilds the dictionary from disk. It clears it, then groups Driver elements by
        /// Updated_Date, file by file in update_history_files order, until fifteen records are
        /// held. Any exception stops the load and is reported rather than thrown, leaving whatever
        /// was read so far, unsorted.
        /// </summary>
        public void read_log()
        {
            try
            {
                Driver_For_History_Dict.Clear();
                Is_Full = false;
                List<FileInfo> list = update_history_files;
                using (List<FileInfo>.Enumerator enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        FileInfo current = enumerator.Current;
                        // Each file is parsed as XML despite its .txt extension, so a malformed
                        // file throws and ends the whole load through the catch.
                        XDocument xDocument = XDocument.Load(current.FullName);
                        using (IEnumerator<XElement> enumerator2 = xDocument.Descendants("Driver").GetEnumerator())
                        {
                            while (enumerator2.MoveNext())
                            {
                                XElement current2 = enumerator2.Current;
                                if (current2 != null)
                                {
                                    driver_for_history history = driver_for_history.get_instanct(current2);
                                    // get_instanct may return null, and a null record is skipped
                                    // while under the cap. The record total is summed again for
                                    // every element.
                                    if (history != null && Driver_For_History_Dict.Values.Sum(collection => collection.Count) < max_history_count)
                                    {
                                        if (!Driver_For_History_Dict.ContainsKey(history.Updated_Date))
                                        {
                                            Driver_For_History_Dict.Add(history.Updated_Date, new ObservableCollection<driver_for_history>
                                                {
                                                    history
                                                });
                                        }
                                        else
                                        {
                                            Driver_For_History_Dict[history.Updated_Date].Add(history);
                                        }
                                    }
                                    else if (Driver_For_History_Dict.Values.Sum(collection => collection.Count) == max_history_count)
                                    {
                                        Is_Full = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // The inner break leaves only the element loop, so this check is needed to
                        // stop reading further files.
                        if (Is_Full)
                        {
                            break;
                        }
                    }
                }
                // Sorting happens only after a load that finished without an exception.
                sort_history();
            }
            catch (Exception ex)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("An error occurred while reading driver update history files");
                stringBuilder.AppendLine(Utility.get_inner_excetion_message(ex));
                GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), stringBuilder.ToString(), 0);
            }
        }
        /// <summary>
        /// Records the driver in the file for today's local date, written as yyyy-MM-dd, then
        /// reloads so the dictionary matches the files and the cap. If the driver's Id is already
        /// in today's file, save_to_log updates that element instead of adding one. Errors are
        /// reported, not thrown.
        /// </summary>
        public void add_driver(DriverViewModel value)
        {
            try {
                Models.driver_for_history driver_for_history = Models.driver_for_history.get_instanct(value);

                // save log
                save_to_log(driver_for_history, DateTime.Now.ToString("yyyy-MM-dd"), false);
                read_log();
            }
            catch (Exception ex)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("An error occurred while adding the driver update history");
                stringBuilder.AppendLine(Utility.get_inner_excetion_message(ex));
                GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), stringBuilder.ToString(), 0);
            }
        }

        /// <summary>
        /// Marks the record that matches both the date and the registry location as rolled back,
        /// writes it with is_rolled_back true, then reloads. This method has no try block, so
        /// exceptions from First() or from the file write reach the caller.
        /// </summary>
        public void set_rolled_back(string updated_date, string value)
        {
            if (Driver_For_History_Dict != null && Driver_For_History_Dict.ContainsKey(updated_date))
            {
                Models.driver_for_history driver_for_history = Driver_For_History_Dict[updated_date].Where(a => a.Location_Of_Reg != null && a.Location_Of_Reg.Equals(value) && a.Updated_Date.Equals(updated_date)).First();
                if (driver_for_history != null)
                {
                    driver_for_history.Is_Rolled_Back = true;

                    // save log
                    save_to_log(driver_for_history, updated_date, true);

                    read_log();
                }
            }
        }

        /// <summary>
        /// The location match ignores case. When the day becomes empty, its group and file are
        /// removed. Otherwise the file is deleted and each remaining record is written back through
        /// save_to_log: the first write recreates the file with a Drivers root and the rest append.
        /// Only the in-memory dictionary is updated here; read_log is not called.
        /// </summary>
        public void remove_driver(string updated_date, string location_of_reg)
        {
            try
            {
                if (Driver_For_History_Dict.ContainsKey(updated_date))
                {
                    Models.driver_for_history driver_for_history_for_browse = Driver_For_History_Dict[updated_date].Where(a => a.Location_Of_Reg.Equals(location_of_reg, StringComparison.OrdinalIgnoreCase)).First();
                    if (driver_for_history_for_browse != null)
                    {
                        Driver_For_History_Dict[updated_date].Remove(driver_for_history_for_browse);
                    }
                    string history_path_for_driver_update_history_with_specify_date_string = get_history_path_for_driver_update_history_with_specify_date_string(updated_date);
                    if (Driver_For_History_Dict[updated_date].Count == 0)
                    {
                        Driver_For_History_Dict.Remove(updated_date);
                        if (File.Exists(history_path_for_driver_update_history_with_specify_date_string))
                        {
                            File.Delete(history_path_for_driver_update_history_with_specify_date_string);
                        }
                    }
                    else
                    {
                        if (File.Exists(history_path_for_driver_update_history_with_specify_date_string))
                        {
                            File.Delete(history_path_for_driver_update_history_with_specify_date_string);
                        }

                        // save log
                        foreach (Models.driver_for_history current2 in Driver_For_History_Dict[updated_date])
                        {
                            // Each record is saved under its own Updated_Date, which resolves to
                            // the same file as updated_date whenever both parse to the same day.
                            save_to_log(current2, current2.Updated_Date, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("An error occurred while removing the driver update history");
                stringBuilder.AppendLine(Utility.get_inner_excetion_message(ex));
                GoogleAnalytics.ExceptionAnalytics(UIUtil.GetFormatVersionForStartup(), stringBuilder.ToString(), 0);
            }
        }

        /// <summary>
        /// Writes one record into the file for date_string. If that file holds a Driver with the
        /// same Id attribute, that element is edited; otherwise a full Driver element is appended,
        /// or a new file with a Drivers root is created. The whole file is then saved over.
        /// </summary>
        public void save_to_log(Models.driver_for_history driver, string date_string, bool is_rolled_back)
        {
            string history_path_for_driver_update_history_with_specify_date_string = get_history_path_for_driver_update_history_with_specify_date_string(date_string);
            XElement xElement = null;
            if (File.Exists(history_path_for_driver_update_history_with_specify_date_string))
            {
                xElement = XElement.Load(history_path_for_driver_update_history_with_specify_date_string);
                if (xElement.Descendants("Driver").Any(a => a.Attribute("Id").Value.Equals(driver.Id)))
                {
                    XElement XELement_which_will_be_change = xElement.Descendants("Driver").Where(a => a.Attribute("Id").Value.Equals(driver.Id)).First();
                    // In the rollback case OldVersion is emptied and CurrentVersion takes the
                    // record's Old_Version. A record with old version 1.0 and current version 2.0
                    // ends with an empty OldVersion and CurrentVersion 1.0.
                    if (is_rolled_back == true)
                    {
                        XELement_which_will_be_change.SetElementValue("OldVersion", string.Empty);
                        XELement_which_will_be_change.SetElementValue("CurrentVersion", driver.Old_Version);
                    }
                    else
                    {
                        // The update case stamps the current local time in invariant MM/dd/yyyy
                        // forms, not the record's own Updated_Date, and stores both versions from
                        // the record.
                        XELement_which_will_be_change.SetElementValue("UpdatedDate", DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
                        XELement_which_will_be_change.SetElementValue("UpdatedDateTime", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
                        XELement_which_will_be_change.SetElementValue("OldVersion", driver.Old_Version);
                        XELement_which_will_be_change.SetElementValue("CurrentVersion", driver.Current_Version);
                    }
                    if (!xElement.Descendants("Driver").Elements("LocationOfReg").Any())
                    {
                        XELement_which_will_be_change.Add(new XElement("LocationOfReg", driver.Location_Of_Reg));
                    }
                    if (xElement.Descendants("Driver").Elements("IsRolledBack").Any())
                    {
                        XELement_which_will_be_change.SetElementValue("IsRolledBack", driver.Is_Rolled_Back);
                    }
                    else
                    {
                        XELement_which_will_be_change.Add(new XElement("IsRolledBack", driver.Is_Rolled_Back));
                    }
                }
                else
                {
                    // New elements copy every field from the record and carry Id as the attribute
                    // that the lookups above match on. Boolean values are written as "true" or
                    // "false".
                    xElement.Add(new XElement("Driver", new List<XElement>
		            {
			            new XElement("DriverName", driver.Driver_Name),
			            new XElement("DriverType", driver.Driver_Type),
			            new XElement("DriverProvider", driver.Driver_Provider),
			            new XElement("ClassGuid", driver.Class_Guid),
			            new XElement("OldVersion", driver.Old_Version),
			            new XElement("CurrentVersion", driver.Current_Version),
			            new XElement("UpdatedDate", driver.Updated_Date),
			            new XElement("UpdatedDateTime", driver.Updated_Date_Time),
			            new XElement("HardwareIds", driver.Hardware_Id_String),
			            new XElement("CompatibleIds", driver.Compatible_Id_String),
			            new XElement("LocationOfReg", driver.Location_Of_Reg),
			            new XElement("IsRolledBack", driver.Is_Rolled_Back)
		            }, new XAttribute("Id", driver.Id)));
                }
            }
            else
            {
                XName name = "Drivers";
                List<XElement> list = new List<XElement>();
                list.Add(new XElement("Driver", new List<XElement>
		        {
			        new XElement("DriverName", driver.Driver_Name),
			        new XElement("DriverType", driver.Driver_Type),
			        new XElement("DriverProvider", driver.Driver_Provider),
			        new XElement("ClassGuid", driver.Class_Guid),
			        new XElement("OldVersion", driver.Old_Version),
			        new XElement("CurrentVersion", driver.Current_Version),
			        new XElement("UpdatedDate", driver.Updated_Date),
			        new XElement("UpdatedDateTime", driver.Updated_Date_Time),
			        new XElement("HardwareIds", driver.Hardware_Id_String),
			        new XElement("CompatibleIds", driver.Compatible_Id_String),
			        new XElement("LocationOfReg", driver.Location_Of_Reg),
			        new XElement("IsRolledBack", driver.Is_Rolled_Back)
		        }, new XAttribute("Id", driver.Id)));
                xElement = new XElement(name, list);
            }
            xElement.Save(history_path_for_driver_update_history_with_specify_date_string);
        }
    }
}
