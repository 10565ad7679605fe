/*
 * A bindable model of graphics adapter details: name, maker, clocks and memory, all held as
 * strings. Each setter stores the value and then raises PropertyChanged with the matching property
 * name. There is no check for an unchanged value, so every assignment refreshes bound views.
 */
using DriverEasyWPF.ViewModels;

namespace DriverEasyWPF.Models.HardwareInfo
{
    /// <summary>
    /// Fields start null; the class does no parsing or unit conversion, so text appears exactly as
    /// assigned.
    /// </summary>
    public class Graphic : NotificationObject
    {
        string name;
        string manufacturer;
        string codeName;
        string revision;
        string technology;
        string clockCore;
        string clockShader;
        string clockMemory;
        string memorySize;
        string memoryType;
        string memoryBusWidth;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                // The literal passed here must equal the property name, since bindings match on
                // that string; renaming a property means updating its literal too.
                this.RaisePropertyChanged("Name");
            }
        }
        public string Manufacturer
        {
            get { return manufacturer; }
            set
            {
                manufacturer = value;
                this.RaisePropertyChanged("Manufacturer");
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
        public string Revision
        {
            get { return revision; }
            set
            {
                revision = value;
                this.RaisePropertyChanged("Revision");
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
        public string ClockCore
        {
            get { return clockCore; }
            set
            {
                clockCore = value;
                this.RaisePropertyChanged("ClockCore");
            }
        }
        public string ClockShader
        {
            get { return clockShader; }
            set
            {
                clockShader = value;
                this.RaisePropertyChanged("ClockShader");
            }
        }
        public string ClockMemory
        {
            get { return clockMemory; }
            set
            {
                clockMemory = value;
                this.RaisePropertyChanged("ClockMemory");
            }
        }
        public string MemorySize
        {
            get { return memorySize; }
            set
            {
                memorySize = value;
                this.RaisePropertyChanged("MemorySize");
            }
        }
        public string MemoryType
        {
            get { return memoryType; }
            set
            {
                memoryType = value;
                this.RaisePropertyChanged("MemoryType");
            }
        }
        public string MemoryBusWidth
        {
            get { return memoryBusWidth; }
            set
            {
                memoryBusWidth = value;
                this.RaisePropertyChanged("MemoryBusWidth");
            }
        }
    }
}
