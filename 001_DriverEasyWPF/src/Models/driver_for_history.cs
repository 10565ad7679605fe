/*
 * Holds one driver-update history record and converts between three forms: a stored XML history
 * element, the view model of a freshly updated driver, and a plain-text export.
 * get_instanct(XElement) rebuilds a record from XML. get_instanct(DriverViewModel) captures a new
 * one from the first driver and first device of the view model and stamps the current time.
 * Hardware and compatible IDs are kept both as lists and as comma-joined strings, which
 * transform_hardware_id_list splits back into lists. ToString builds the export text and uses
 * format_hardware_ids_for_export to print IDs one per line, and only the two rollback flags raise
 * property-change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DriverEasyWPF.ViewModels;
using Belrario.Driver.Core.Util;
using System.Xml.Linq;
using System.Globalization;
using Belrario.Driver.Core.Domain;
using NotificationObject = DriverEasyWPF.ViewModels.NotificationObject;

namespace DriverEasyWPF.Models
{
    public class driver_for_history : NotificationObject
    {
        /// <summary>
        /// The characters that make add_quotes wrap a value in double quotes: a space and a comma.
        /// </summary>
        public static readonly String[] SPECIAL_SYMBAL_ARRAY = { " ", "," };

        private string _id;
        public string Id
        {
            get
            {   
                return _id;
            }

            set
            {
                _id = value;
            }
        }

        private string _class_guid;
        public string Class_Guid
        {
            get { return _class_guid; }
            set { _class_guid = value; }
        }

        private string _section_name;
        public string Section_Name
        {
            get { return _section_name; }
            set { _section_name = value; }
        }

        private string _lastest_update;
        public string Lastest_Update
        {
            get { return _lastest_update; }
            set { _lastest_update = value; }
        }

        private string _driver_name;
        public string Driver_Name
        {
            get { return _driver_name; }
            set { _driver_name = value; }
        }

        private string _driver_type;
        public string Driver_Type
        {
            get { return _driver_type; }
            set { _driver_type = value; }
        }

        private string _driver_provider;
        public string Driver_Provider
        {
            get { return _driver_provider; }
            set { _driver_provider = value; }
        }

        private string _current_version;
        public string Current_Version
        {
            get { return _current_version; }
            set { _current_version = value; }
        }

        private string _old_version;
        public string Old_Version
        {
            get { return _old_version; }
            set { _old_version = value; }
        }

        private string _updated_date;
        public string Updated_Date
        {
            get { return _updated_date; }
            set { _updated_date = value; }
        }

        private string _updated_date_time;
        public string Updated_Date_Time
        {
            get { return _updated_date_time; }
            set { _updated_date_time = value; }
        }

        /// <summary>
        /// The constructor sets an empty list here, and both factory methods replace it with a
        /// newly built one.
        /// </summary>
        private List<string> _hardware_id_list;
        public List<string> Hardware_Id_List
        {
            get { return _hardware_id_list; }
            set { _hardware_id_list = value; }
        }

        /// <summary>
        /// xml element is difficult to transform into a list of strings,
        /// thus add Hardware_Id_String for transitional representation.
        /// </summary>
        private string _hardware_id_string;
        public string Hardware_Id_String
        {
            get { return _hardware_id_string; }
            set { _hardware_id_string = value; }
        }

        private string _compatible_id_string;
        public string Compatible_Id_String
        {
            get { return _compatible_id_string; }
            set { _compatible_id_string = value; }
        }

        private List<string> _compatible_id_list;
        public List<string> Compatible_Id_List
        {
            get { return _compatible_id_list; }
            set { _compatible_id_list = value; }
        }

        private string _location_of_reg;
        public string Location_Of_Reg
        {
            get { return _location_of_reg; }
            set { _location_of_reg = value; }
        }

        /// <summary>
        /// Unlike the plain properties above, setting this raises a change notification so bindings
        /// on it update; the other properties notify nothing when assigned.
        /// </summary>
        private bool _is_rolled_back;
        public bool Is_Rolled_Back
        {
            get { return _is_rolled_back; }
            set
            {
                _is_rolled_back = value;
                RaisePropertyChanged("Is_Rolled_Back");
            }
        }

        /// <summary>
        /// Neither factory reads or writes this flag, so it stays false until a caller sets it.
        /// </summary>
        private bool _can_rollback;
        public bool Can_Rollback
        {
            get { return _can_rollback; }
            set
            {
                _can_rollback = value;
                RaisePropertyChanged("Can_Rollback");
            }
        }

        /// <summary>
        /// Starts both ID lists empty so ToString and format_hardware_ids_for_export can run on a
        /// new record without meeting a null list.
        /// </summary>
        public driver_for_history()
        {
            this.Hardware_Id_List = new List<string>();
            this.Compatible_Id_List = new List<string>();
        }

        /// <summary>
        /// Splits the element's text on commas with no trimming, and a null element gives an empty
        /// list. Example: "A,B" gives ["A","B"], while an element with empty text gives one empty
        /// string, which format_hardware_ids_for_export later skips.
        /// </summary>
        public static List<String> transform_hardware_id_list(XElement element)
        {
            List<String> hardware_id_list = new List<String>();
            if (element != null)
            {
                hardware_id_list = ((String)element).Split(new Char[] { ',' }).ToList();
            }
            return hardware_id_list;
        }

        public static driver_for_history get_instanct(XElement element)
        {
            driver_for_history history = new driver_for_history();
            // The explicit string casts yield null for a missing attribute or element, so absent
            // fields become null instead of throwing.
            history.Id = (String)element.Attribute("Id");
            history.Class_Guid = (String)element.Element("ClassGuid");
            history.Driver_Name = (String)element.Element("DriverName");

            // Driver_Type defaults to an empty string, not null, when the element is absent or has
            // empty text.
            history.Driver_Type = "";
            if (!String.IsNullOrEmpty((String)element.Element("DriverType")))
            {
                history.Driver_Type = (String)element.Element("DriverType");
            }
            history.Driver_Provider = (String)element.Element("DriverProvider");
            history.Old_Version = (String)element.Element("OldVersion");
            history.Current_Version = (String)element.Element("CurrentVersion");
            history.Updated_Date = (String)element.Element("UpdatedDate");
            history.Updated_Date_Time = (String)element.Element("UpdatedDateTime");

            history.Hardware_Id_List = transform_hardware_id_list(element.Element("HardwareIds"));
            // The raw comma-joined text is kept next to the split list so the record carries the
            // same form as the XML.
            history.Hardware_Id_String = (String)element.Element("HardwareIds");
            
            history.Compatible_Id_List = transform_hardware_id_list(element.Element("CompatibleIds"));
            history.Compatible_Id_String = (String)element.Element("CompatibleIds");


            history.Location_Of_Reg = (String)element.Element("LocationOfReg");

            // Is_Rolled_Back is set only when the element has text and otherwise stays false.
            // Convert.ToBoolean accepts "True" or "False" in any letter case and throws
            // FormatException on other text, which reaches the caller.
            if (!String.IsNullOrEmpty((String)element.Element("IsRolledBack")))
            {
                String is_Rolled_Back_String = (String)element.Element("IsRolledBack");
                history.Is_Rolled_Back = Convert.ToBoolean(is_Rolled_Back_String);
            }
            return history;
        }

        /// <summary>
        /// Reads only the first driver of DriverFile and the first entry of
        /// InsideDeviceViewModelList, so both must be non-empty.
        /// </summary>
        public static driver_for_history get_instanct(DriverViewModel driver_view_model)
        {
            driver_for_history history = new driver_for_history();

            // The Id is the result of Utility.general_sha256_code over the driver's
            // make_unique_key value with the long parse type.
            history.Id = Utility.general_sha256_code(driver_view_model.DriverFile.Drivers[0].make_unique_key(), Utility.Sha26ParseType.long_parse_type);
            history.Class_Guid = driver_view_model.InsideDeviceViewModelList[0].Device.Device.NtordeVik.ClassGuid;
            history.Driver_Name = driver_view_model.InsideDeviceViewModelList[0].Device.NewName;
            // The type prefers the category's full name, falls back to the native class name
            // looked up from the class GUID, and stays empty when neither is available.
            history.Driver_Type = "";
            if (driver_view_model.InsideDeviceViewModelList[0].Device.Device.Category != null)
            {
                history.Driver_Type = driver_view_model.InsideDeviceViewModelList[0].Device.Device.Category.FullName;
            }
            else if (!String.IsNullOrEmpty(history.Class_Guid))
            {
                history.Driver_Type = Category.get_class_native_name(history.Class_Guid);
            }

            history.Driver_Provider = driver_view_model.InsideDeviceViewModelList[0].Device.NewProvider;
            // The device's CurrentVersion is stored as Old_Version and its NewVersion as
            // Current_Version, so the record reads as before and after the update.
            history.Old_Version = driver_view_model.InsideDeviceViewModelList[0].Device.CurrentVersion;
            history.Current_Version = driver_view_model.InsideDeviceViewModelList[0].Device.NewVersion;

            // Both stamps use the invariant culture, so the stored text follows the MM/dd/yyyy
            // pattern whatever the user's locale.
            history.Updated_Date = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            history.Updated_Date_Time = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

            history.Hardware_Id_List = driver_view_model.InsideDeviceViewModelList[0].Device.Device.HardwareIdArray.ToList();
            // Joined with commas to match the XML form that transform_hardware_id_list splits; for
            // example ["A","B"] becomes "A,B" and splits back to ["A","B"].
            history.Hardware_Id_String = String.Join(",", history.Hardware_Id_List.ToArray());

            history.Compatible_Id_List = driver_view_model.InsideDeviceViewModelList[0].Device.Device.CompatibleIds.ToList();
            history.Compatible_Id_String = String.Join(",", history.Compatible_Id_List.ToArray());

            // Location_Of_Reg stays null when the driver has no matched device.
            if (driver_view_model.DriverFile.Drivers[0].MatchedDevice != null)
            {
                history.Location_Of_Reg = driver_view_model.DriverFile.Drivers[0].MatchedDevice.LocationOfReg;
            }
            return history;
        }

        /// <summary>
        /// Builds labelled lines with each label left-aligned in a 20-character column, then a
        /// blank line and the ID sections. Example: "Driver Name:" has 12 characters, so 8 spaces
        /// pad it before the value.
        /// </summary>
        public override String ToString()
        {
            StringBuilder return_string_builder = new StringBuilder();
            return_string_builder.AppendLine(String.Format("{0,-20} {1}", "Driver Name:", Driver_Name));
            return_string_builder.AppendLine(String.Format("{0,-20} {1}", "Driver Type:", Driver_Type));
            return_string_builder.AppendLine(String.Format("{0,-20} {1}", "Driver Provider:", Driver_Provider));
            return_string_builder.AppendLine(String.Format("{0,-20} {1}", "Class Guid:", Class_Guid));
            return_string_builder.AppendLine(String.Format("{0,-20} {1}", "Old Version:", Old_Version));
            return_string_builder.AppendLine(String.Format("{0,-20} {1}", "Current Version:", Current_Version));
            // The "Updated Date" line shows Updated_Date_Time, which includes the time of day, not
            // Updated_Date.
            return_string_builder.AppendLine(String.Format("{0,-20} {1}", "Updated Date:", Updated_Date_Time));
            return_string_builder.AppendLine(String.Format("{0,-20} {1}", "Location Of Reg:", Location_Of_Reg));
            return_string_builder.AppendLine(String.Format("{0,-20} {1}", "Is Rolled Back:", Is_Rolled_Back));

            // Display ids format one id one line
            return_string_builder.AppendLine();
            String ids_string = format_hardware_ids_for_export(Hardware_Id_List);
            String compatible_ids_string = format_hardware_ids_for_export(Compatible_Id_List);

            // A section and its heading are left out when its list holds no non-empty ID, because
            // the formatter then returns an empty string.
            if (!String.IsNullOrEmpty(ids_string))
            {
                return_string_builder.AppendLine("Device Hardware Ids:");
                return_string_builder.AppendLine(ids_string);
            }
            if (!String.IsNullOrEmpty(compatible_ids_string))
            {
                return_string_builder.AppendLine("Device Compatible Ids:");
                return_string_builder.AppendLine(compatible_ids_string);
            }
            return return_string_builder.ToString();
        }

        /// <summary>
        /// When ids string contain special symbal (space and ","), it should adding "".
        /// </summary>
        public String add_quotes(String content)
        {
            // Becomes true when content holds any entry of SPECIAL_SYMBAL_ARRAY, and the scan
            // stops at the first match.
            Boolean flag = false;
            foreach (String str in SPECIAL_SYMBAL_ARRAY)
            {
                if (content.Contains(str))
                {
                    flag = true;
                    break;
                }
            }

            // Example: a b becomes "a b" with the quotes included, while text with no space or
            // comma is returned unchanged.
            if (!String.IsNullOrEmpty(content) && flag)
            {
                content = String.Format("\"{0}\"", content);
            }
            return content;
        }

        
        /// <summary>
        /// Concatenates the non-empty IDs and appends the separator after each one, so the result
        /// ends with it. Example: ["A","","B"] with "," gives "A,B,", and an empty list gives "".
        /// </summary>
        public static String optimize_hardware_ids(List<String> list,String flag)
        {
            StringBuilder return_string_builder = new StringBuilder();
            foreach (String id in list)
            {
                if (!String.IsNullOrEmpty(id))
                {
                    return_string_builder.Append(id).Append(flag);
                }
            }
            return return_string_builder.ToString();
        }

        /// <summary>
        /// Writes each non-empty ID on its own line, indented by two spaces, so the result ends
        /// with a line break, or is empty when no ID qualifies.
        /// </summary>
        public static String format_hardware_ids_for_export(List<String> list)
        {
            StringBuilder return_string_builder = new StringBuilder();
            foreach (String id in list)
            {
                if (!String.IsNullOrEmpty(id))
                {
                    return_string_builder.Append("  ").AppendLine(id);
                }
            }
            return return_string_builder.ToString();
        }
    }
}
