/*
 * Holds the bindable state for a CPU view: a Cpu model, a list of SelectionItem entries and the
 * index of the current processor. Every setter raises property-changed except ChangeCpuCommand's.
 * The constructor starts with an empty Cpu, an empty list and a DelegateCommand, and gives that
 * command no ExecuteAction.
 */
using DriverEasyWPF.Commands;
using DriverEasyWPF.Models.HardwareInfo;
using System.Collections.Generic;

namespace DriverEasyWPF.ViewModels.HardwareInfo
{
    public class CpuViewModel : NotificationObject
    {
        public Cpu Cpu
        {
            get
            {
                return this.cpu;
            }
            set
            {
                this.cpu = value;
                base.RaisePropertyChanged("Cpu");
            }
        }

        public List<SelectionItem> CpuNumList
        {
            get
            {
                return this.cpuNumList;
            }
            set
            {
                this.cpuNumList = value;
                base.RaisePropertyChanged("CpuNumList");
            }
        }

        /// <summary>
        /// A plain int with no bounds check against CpuNumList. It starts at 0 even while the list
        /// is empty.
        /// </summary>
        public int CurProcessorIndex
        {
            get
            {
                return this.curProcessorIndex;
            }
            set
            {
                this.curProcessorIndex = value;
                base.RaisePropertyChanged("CurProcessorIndex");
            }
        }

        public DelegateCommand ChangeCpuCommand
        {
            get
            {
                return this.changeCpuCommand;
            }
            // This setter raises no notification, so a command assigned after the view binds is
            // not picked up.
            set
            {
                this.changeCpuCommand = value;
            }
        }

        public CpuViewModel()
        {
            this.Cpu = new Cpu();
            this.CpuNumList = new List<SelectionItem>();
            this.ChangeCpuCommand = new DelegateCommand();
        }

        private Cpu cpu;
        private List<SelectionItem> cpuNumList;
        private int curProcessorIndex;
        private DelegateCommand changeCpuCommand;
    }
}
