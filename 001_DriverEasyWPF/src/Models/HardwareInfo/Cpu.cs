/*
 * A bindable model of processor details plus four cache entries. Every Cpu setter stores the value
 * and then raises PropertyChanged with the property's name, so views bound to any field refresh on
 * each assignment, even when the value is unchanged. All values are strings, so formatting and
 * units are whatever the caller supplies. CpuCache, by contrast, raises nothing: a view sees new
 * cache data only when a whole CpuCache is assigned to one of the four cache properties.
 */
using DriverEasyWPF.ViewModels;


namespace DriverEasyWPF.Models.HardwareInfo
{
    /// <summary>
    /// Setters do not compare the old and new values, so each assignment raises a notification; the
    /// fields start null until a setter runs.
    /// </summary>
    public class Cpu : NotificationObject
    {
        string cores;
        string threads;
        string name;
        string codeName;
        string maxTDP;
        string package;
        string technology;
        string coreVoltage;
        string specification;
        string family;
        string extFamily;
        string model;
        string extModel;
        string stepping;
        string revision;
        string instructions;
        string coreSpeed;
        string multiplier;
        string busSpeed;
        string qpiLink;
        CpuCache l1Data;
        CpuCache l1Inst;
        CpuCache level2;
        CpuCache level3;

        public string Cores
        {
            get { return cores; }
            set
            {
                cores = value;
                // The string passed here must match the property name exactly, or bound views will
                // not refresh. The same holds for every setter in this class, so renaming a
                // property means updating its literal too.
                this.RaisePropertyChanged("Cores");
            }
        }
        public string Threads
        {
            get { return threads; }
            set
            {
                threads = value;
                this.RaisePropertyChanged("Threads");
            }
        }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                this.RaisePropertyChanged("Name");
            }
        }
        public string CodeName
        {
            get { return codeName; }
            set
            {
                codeName = value;
                this.RaisePropertyChanged("CodeName");
            }
        }
        public string MaxTDP
        {
            get { return maxTDP; }
            set
            {
                maxTDP = value;
                this.RaisePropertyChanged("MaxTDP");
            }
        }
        public string Package
        {
            get { return package; }
            set
            {
                package = value;
                this.RaisePropertyChanged("Package");
            }
        }
        public string Technology
        {
            get { return technology; }
            set
            {
                technology = value;
                this.RaisePropertyChanged("Technology");
            }
        }
        public string CoreVoltage
        {
            get { return coreVoltage; }
            set
            {
                coreVoltage = value;
                this.RaisePropertyChanged("CoreVoltage");
            }
        }
        public string Specification
        {
            get { return specification; }
            set
            {
                specification = value;
                this.RaisePropertyChanged("Specification");
            }
        }
        public string Family
        {
            get { return family; }
            set
            {
                family = value;
                this.RaisePropertyChanged("Family");
            }
        }
        public string ExtFamily
        {
            get { return extFamily; }
            set
            {
                extFamily = value;
                this.RaisePropertyChanged("ExtFamily");
            }
        }
        public string Model
        {
            get { return model; }
            set
            {
                model = value;
                this.RaisePropertyChanged("Model");
            }
        }
        public string ExtModel
        {
            get { return extModel; }
            set
            {
                extModel = value;
                this.RaisePropertyChanged("ExtModel");
            }
        }
        public string Stepping
        {
            get { return stepping; }
            set
            {
                stepping = value;
                this.RaisePropertyChanged("Stepping");
            }
        }
        public string Revision
        {
            get { return revision; }
            set
            {
                revision = value;
                this.RaisePropertyChanged("Revision");
            }
        }
        public string Instructions
        {
            get { return instructions; }
            set
            {
                instructions = value;
                this.RaisePropertyChanged("Instructions");
            }
        }
        public string CoreSpeed
        {
            get { return coreSpeed; }
            set
            {
                coreSpeed = value;
                this.RaisePropertyChanged("CoreSpeed");
            }
        }
        public string Multiplier
        {
            get { return multiplier; }
            set
            {
                multiplier = value;
                this.RaisePropertyChanged("Multiplier");
            }
        }
        public string BusSpeed
        {
            get { return busSpeed; }
            set
            {
                busSpeed = value;
                this.RaisePropertyChanged("BusSpeed");
            }
        }
        public string QPILink
        {
            get { return qpiLink; }
            set
            {
                qpiLink = value;
                this.RaisePropertyChanged("QPILink");
            }
        }
        /// <summary>
        /// Notifies only when the CpuCache object is replaced; editing Size, Descriptor or UIDesc
        /// on the current instance does not refresh bindings.
        /// </summary>
        public CpuCache L1Data
        {
            get { return l1Data; }
            set
            {
                l1Data = value;
                this.RaisePropertyChanged("L1Data");
            }
        }
        public CpuCache L1Inst
        {
            get { return l1Inst; }
            set
            {
                l1Inst = value;
                this.RaisePropertyChanged("L1Inst");
            }
        }
        /// <summary>
        /// Same rule as the L1 entries: assign a new CpuCache to make bound views update.
        /// </summary>
        public CpuCache Level2
        {
            get { return level2; }
            set
            {
                level2 = value;
                this.RaisePropertyChanged("Level2");
            }
        }
        public CpuCache Level3
        {
            get { return level3; }
            set
            {
                level3 = value;
                this.RaisePropertyChanged("Level3");
            }
        }
    }

    /// <summary>
    /// A plain holder without change notification, used for each cache level. UIDesc is a separate
    /// display string, set independently of Size and Descriptor.
    /// </summary>
    public class CpuCache
    {
        string size;
        string descriptor;
        string uidesc;

        public string Size
        {
            get { return size; }
            set { size = value; }
        }

        public string Descriptor
        {
            get { return descriptor; }
            set { descriptor = value; }
        }

        public string UIDesc
        {
            get { return uidesc; }
            set { uidesc = value; }
        }
    }
}
