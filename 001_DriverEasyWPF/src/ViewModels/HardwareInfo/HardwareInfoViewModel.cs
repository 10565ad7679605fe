/*
 * Collects hardware details through the CpuidHelper SDK wrapper and the SystemManagement
 * singleton, and turns them into display strings on bindable models for an overview, CPU,
 * mainboard, memory, SPD module and graphics section. The constructor initializes the SDK, builds
 * each section in turn, and starts a one-second timer whose ticks refresh the SDK and rebuild the
 * CPU section and memory readings on the UI dispatcher. Combo box commands on the child view
 * models call back into this class to change the selected processor, memory module, adapter or
 * performance level and re-read that section. SDK readings flagged as undefined are skipped, so
 * the matching fields keep their earlier text.
 */
using DriverEasyWPF.Models.HardwareInfo;
using DriverEasyWPF.Utils.CPUID;
using System;
using System.Timers;
using System.Windows;
using Belrario.Driver.Core.Computer;
using Belrario.Driver.Core.Util;
using Belrario.Driver.Core.Domain;
using Memory = DriverEasyWPF.Models.HardwareInfo.Memory;

namespace DriverEasyWPF.ViewModels.HardwareInfo
{
    /// <summary>
    /// Each section property is replaced as a whole by its Init or Set method, and its setter
    /// raises PropertyChanged with the property name so bindings switch to the new object; fields
    /// inside a section are then written in place.
    /// </summary>
    public class HardwareInfoViewModel:NotificationObject
    {
        /// <summary>
        /// The timer tick reads CpuViewModel and Memory without null checks, so it depends on
        /// InitCpu and SetMemory having run here before the first queued tick executes.
        /// </summary>
        public HardwareInfoViewModel()
        {
            // The SDK has to be initialized first, because every later Init or Set call reads
            // through CpuidHelper; when it can't be, nothing is read through it.
            if (!InitDll())
            {
                // On failure every section property stays null and no timer is created, so no tick
                // ever touches the SDK.
                return;
            }
            // Creating the timer first is harmless because its ticks are queued on this thread's
            // dispatcher and cannot run until this constructor returns.
            Init_TimerRefreshInfo();
            // The overview mixes SystemManagement data with one SDK call for the processor
            // specification.
            InitOverview();
            InitCpu();
            // SetMainboard and SetMemory run only here; afterwards only the memory readings are
            // refreshed by the timer.
            SetMainboard();
            SetMemory();
            // InitSpd and InitGraphic wire their selection commands once, since neither
            // SpdViewModel nor GraphicViewModel is replaced later in this class.
            InitSpd();
            InitGraphic();
        }

        #region Overview

        /// <summary>
        /// Nothing in this class assigns this field, so it stays 0 and the overview always shows
        /// the first processor's specification.
        /// </summary>
        private int overviewProcessorIndex;
        /// <summary>
        /// The boolean from CpuidHelper.Main is the constructor's only gate for all later SDK use.
        /// </summary>
        private bool InitDll()
        {
            return CpuidHelper.Main();
        }

        private Overview overview;
        /// <summary>
        /// Holds the one-line summaries shown on the overview section.
        /// </summary>
        public Overview OverView
        {
            get { return overview; }
            set
            {
                overview = value;
                RaisePropertyChanged("OverView");
            }
        }

        /// <summary>
        /// A fresh Overview is assigned before SystemInfo so that every field SystemInfo leaves
        /// unset keeps the Overview default.
        /// </summary>
        private void InitOverview()
        {
            OverView=new Overview();

            SystemInfo();
        }

        /// <summary>
        /// Fills the overview from SystemManagement; the processor, motherboard, video, monitor,
        /// disk and network lines all sit inside the CPU check, so when CPU is null only machine,
        /// operating system and memory can be filled.
        /// </summary>
        private void SystemInfo()
        { 
            SystemManagement systemManagement = SystemManagement.GetInstance();
            // With no instance the method returns before writing anything, including the operating
            // system line that needs no SystemManagement data.
            if (systemManagement == null)
            {
                return;
            }

            if (systemManagement.Machine != null)
            {
                // Example: Manufacturer "Acme" and Model "X1" on a non-custom machine give "Acme -
                // X1"; a custom computer or an empty model gives just the manufacturer.
                if (!systemManagement.Machine.IsCustomComputer
                    && !string.IsNullOrEmpty(systemManagement.Machine.Model))
                {
                    OverView.Machine = string.Format("{0} - {1}", systemManagement.Machine.Manufacturer,
                        systemManagement.Machine.Model);
                }
                else
                {
                    OverView.Machine = systemManagement.Machine.Manufacturer;
                }
            }

            // Produces "name (64-bit) servicepack" or the 32-bit variant; if the service pack text
            // is empty the string simply ends after the closing parenthesis and a space.
            OverView.OperationSystem = string.Format("{0} ({1}) {2}", OsVersion.GetOsName(),
                (OsVersion.Is64Bit() ? "64-bit" : "32-bit"), OsVersion.GetServicePack());

            if (systemManagement.Memory != null)
            {
                // The "{0}" format only converts to text; the size unit and its formatting come
                // from Utility.FileSizeUnit.
                OverView.Memory = string.Format("{0}", Utility.FileSizeUnit(systemManagement.Memory.TotalSize));
            }
            if (systemManagement.CPU != null)
            {
                // Uses overviewProcessorIndex, which is always 0 here, rather than CpuViewModel's
                // selected index, so changing processors on the CPU section does not change this
                // line.
                OverView.Processor = CpuidHelper.GetProcessorSpecification(overviewProcessorIndex);
                // Motherboard checks Baseboard again itself, so this outer check only avoids the
                // extra call.
                if (systemManagement.Baseboard != null)//主板信息
                {
                    Motherboard();
                }

                // For video, monitors, disks and network only the first item of each list is
                // shown; an empty list leaves the field unset.
                if (systemManagement.Video != null && systemManagement.Video.Items.Count > 0)
                {
                    OverView.VideoCard = systemManagement.Video.Items[0].Name;
                }

                if (systemManagement.MonitorGroup != null && systemManagement.MonitorGroup.Items.Count > 0)
                {
                    OverView.Monitors = systemManagement.MonitorGroup.Items[0].Name;
                }
                
                if (systemManagement.HardDisk != null && systemManagement.HardDisk.Items.Count > 0)
                {
                    // Example: first disk model "DiskA" with a size that ConvertToDiskSize renders
                    // as "500 GB" gives "DiskA (500 GB)".
                    OverView.HardDisks = string.Format("{0} ({1})", systemManagement.HardDisk.Items[0].Model, Utility.ConvertToDiskSize(systemManagement.HardDisk.Items[0].Size));
                }

                if (systemManagement.Network != null && systemManagement.Network.Items.Count > 0)
                {
                    OverView.NetworkCards = systemManagement.Network.Items[0].Name;
                }
            }
        }

        /// <summary>
        /// Reads the singleton again without a null check on it, so it depends on being called from
        /// SystemInfo after the instance has been found non-null.
        /// </summary>
        private void Motherboard()
        {
            SystemManagement systemManagement = SystemManagement.GetInstance();
            if (systemManagement.Baseboard == null)
            {
                return;
            }

            string manufac = systemManagement.Baseboard.Manufacturer;
            string product = systemManagement.Baseboard.Product;

            // Three cases: both values empty gives "OEM"; both present gives "manufacturer -
            // product", e.g. "Acme - B100"; exactly one present gives that one alone.
            if (string.IsNullOrEmpty(manufac) && string.IsNullOrEmpty(product))
            {
                OverView.Motherboard = "OEM";
            }
            else if (!string.IsNullOrEmpty(manufac) && !string.IsNullOrEmpty(product))
            {
                OverView.Motherboard = string.Format("{0} - {1}", manufac, product);
            }
            else
            {
                OverView.Motherboard = string.IsNullOrEmpty(manufac) ? product : manufac;
            }
         
        }

        #endregion

        #region Cpu

        /// <summary>
        /// Nothing in this class assigns this field, so clock speed and multiplier are always read
        /// for core 0 of the selected processor.
        /// </summary>
        private int coreIndex;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the handler
        /// hands its work to uiDispatcher.
        /// </summary>
        private System.Timers.Timer refreshTimer;
        /// <summary>
        /// Captured in Init_TimerRefreshInfo so the pool thread can reach the thread that owns the
        /// bound view models.
        /// </summary>
        private System.Windows.Threading.Dispatcher uiDispatcher;
        /// <summary>
        /// The timer starts before any section is built. Each tick is queued on the dispatcher of
        /// the constructing thread, so it runs only after the constructor finishes.
        /// </summary>
        private void Init_TimerRefreshInfo()
        {
            // CurrentDispatcher returns the dispatcher of the constructing thread; the view models
            // must be created on the UI thread for ticks to land there.
            uiDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            refreshTimer = new Timer();
            // Interval is in milliseconds; AutoReset is left at its default of true, so Elapsed
            // fires repeatedly about once a second.
            refreshTimer.Interval = 1000;
            refreshTimer.Elapsed += (RefreshTimer_Elapsed);
            refreshTimer.Start();
        }

        private CpuViewModel cpuViewModel;
        /// <summary>
        /// Replaced on every timer tick by InitCpu, so any binding to it receives a new object
        /// about once a second.
        /// </summary>
        public CpuViewModel CpuViewModel
        {
            get { return cpuViewModel; }
            set
            {
                cpuViewModel = value;
                RaisePropertyChanged("CpuViewModel");
            }
        }

        /// <summary>
        /// This is raised on a thread-pool thread every second and queues its work on the WPF
        /// dispatcher. It refreshes the SDK readings, then rebuilds CpuViewModel from scratch
        /// through InitCpu, which keeps CurProcessorIndex and rebuilds the processor list.
        /// </summary>
        private void RefreshTimer_Elapsed(object sender, EventArgs e)
        {
            // BeginInvoke returns at once, so the pool thread never blocks; the SDK and view
            // models are touched from ticks only on the UI thread.
            uiDispatcher.BeginInvoke(new Action(() =>
            {
                // Called first so the reads that follow in the same tick see fresh values.
                CpuidHelper.RefreshInformation();
                // Runs against the CpuViewModel that is about to be replaced; InitCpu then reads
                // all processor values again for the new one.
                InitProcessor();
                // Overwrites Memory's fields in place; a reading that is undefined this tick
                // leaves the text from the last tick that had it, except Type, which is always
                // rewritten.
                SetMemoryInfo();
                InitCpu();
            }));
        }

        /// <summary>
        /// Builds a new CpuViewModel, carries over the selected processor from the old one, and
        /// rebuilds the processor list from the current SDK count.
        /// </summary>
        private void InitCpu()
        {
            CpuViewModel previous = CpuViewModel;
            CpuViewModel = new CpuViewModel();
            // On the first call there is no previous instance, so CurProcessorIndex keeps whatever
            // default CpuViewModel gives it.
            if (previous != null)
            {
                CpuViewModel.CurProcessorIndex = previous.CurProcessorIndex;
            }

            // The command belongs to the new object, so its action must be set again on every
            // rebuild or the selector would stop reacting.
            CpuViewModel.ChangeCpuCommand.ExecuteAction = (new Action<object>(ChangeCpu));

            // GetNumberOfProcessors is called on every loop test. Example: two processors give
            // "Processor #1" with value 0 and "Processor #2" with value 1, the word coming from
            // the language table.
            for (int i = 0; i < CpuidHelper.GetNumberOfProcessors(); i++)
            {
                CpuViewModel.CpuNumList.Add(new SelectionItem(){ItemName = Language.GetInstance().GetInfoByKey("Processor") + " #"+Convert.ToString(i + 1),ItemValue = i});
            }
            
            InitProcessor();
        }

        /// <summary>
        /// Expects the command parameter to be a ComboBoxWithCommand whose SelectedValue is a
        /// processor index; any other parameter type makes the as-cast null and reading
        /// SelectedValue throws.
        /// </summary>
        private void ChangeCpu(object o)
        {
            var comboBoxWithCommand = o as Models.ComboBoxWithCommand;
            // Only the current CpuViewModel is updated; the next tick's InitCpu copies this index
            // into the new instance.
            CpuViewModel.CurProcessorIndex = Convert.ToInt32(comboBoxWithCommand.SelectedValue);
            InitProcessor();
        }
        /// <summary>
        /// Reads every processor field for CurProcessorIndex into the existing Cpu object; an index
        /// outside the SDK's processor count is passed straight to the SDK.
        /// </summary>
        private void InitProcessor()
        {
            CpuViewModel.Cpu.Cores = CpuidHelper.GetProcessorCoreCount(CpuViewModel.CurProcessorIndex).ToString();
            CpuViewModel.Cpu.Threads = CpuidHelper.GetProcessorThreadCount(CpuViewModel.CurProcessorIndex).ToString();
            CpuViewModel.Cpu.Name = CpuidHelper.GetProcessorName(CpuViewModel.CurProcessorIndex);
            CpuViewModel.Cpu.CodeName = CpuidHelper.GetProcessorCodeName(CpuViewModel.CurProcessorIndex);

            float tdp = CpuidHelper.GetProcessorTDP(CpuViewModel.CurProcessorIndex);
            // Example: a TDP of 65 gives "65 W"; zero or a negative value gives an empty string.
            CpuViewModel.Cpu.MaxTDP = tdp > 0 ? tdp.ToString() + " W" : string.Empty;
            CpuViewModel.Cpu.Package = CpuidHelper.GetProcessorPackage(CpuViewModel.CurProcessorIndex);
            CpuViewModel.Cpu.Technology = GetProcessorTechnology();

            float fVid = CpuidHelper.GetProcessorVoltageID(CpuViewModel.CurProcessorIndex);
            // Example: 1.2345 is rounded to two places and shown as "1.23 V"; a negative value
            // leaves CoreVoltage as it was on this Cpu object.
            if (fVid >= 0)
            {
                CpuViewModel.Cpu.CoreVoltage = Math.Round(fVid, 2).ToString() + " V";
            }
            CpuViewModel.Cpu.Specification = CpuidHelper.GetProcessorSpecification(CpuViewModel.CurProcessorIndex);

            CpuViewModel.Cpu.Family = CpuidHelper.GetProcessorFamily(CpuViewModel.CurProcessorIndex).ToString();
            CpuViewModel.Cpu.Revision = CpuidHelper.GetProcessorStepping(CpuViewModel.CurProcessorIndex);

            CpuViewModel.Cpu.Instructions = GetProcessorInstructions();

            // Clocks and cache are filled last and read CurProcessorIndex themselves.
            SetProcessorClocks();
            SetProcessorCache();
        }

        /// <summary>
        /// Shows only the core clock, multiplier, bus speed and rated bus frequency; each field is
        /// written only when IS_F_DEFINED accepts its value, otherwise it keeps its previous text.
        /// </summary>
        public void SetProcessorClocks()
        {
            string sValue = string.Empty;

            float clock = CpuidHelper.GetProcessorStockClockFrequency(CpuViewModel.CurProcessorIndex);
            clock = CpuidHelper.GetProcessorStockBusFrequency(CpuViewModel.CurProcessorIndex);

            // Example: 3591.67 is rounded to one decimal and shown as "3591.7 MHz".
            clock = CpuidHelper.GetProcessorCoreClockFrequency(CpuViewModel.CurProcessorIndex, coreIndex);
            if (CpuidHelper.IS_F_DEFINED(clock))
            {
                sValue = Convert.ToString(Math.Round(clock, 1));
                CpuViewModel.Cpu.CoreSpeed = sValue + " MHz";
            }

            // The multiplier is shown unrounded, e.g. 36 gives "x 36".
            clock = CpuidHelper.GetProcessorCoreClockMultiplier(CpuViewModel.CurProcessorIndex, coreIndex);
            if (CpuidHelper.IS_F_DEFINED(clock))
            {
                sValue = Convert.ToString(clock);
                CpuViewModel.Cpu.Multiplier = "x " + sValue;
            }

            // GetBusFrequency takes no processor index, so BusSpeed is the same whichever
            // processor is selected.
            clock = CpuidHelper.GetBusFrequency();
            if (CpuidHelper.IS_F_DEFINED(clock))
            {
                sValue = Convert.ToString(Math.Round(clock, 1));
                CpuViewModel.Cpu.BusSpeed = sValue + " MHz";
            }

            // The rated bus frequency is the value stored in the field named QPILink.
            clock = CpuidHelper.GetProcessorRatedBusFrequency(CpuViewModel.CurProcessorIndex);
            if (CpuidHelper.IS_F_DEFINED(clock))
            {
                sValue = Convert.ToString(Math.Round(clock, 1));
                CpuViewModel.Cpu.QPILink = sValue + " MHz";
            }
        }

        /// <summary>
        /// Fills the L1, L2 and L3 cache fields up to the maximum level the SDK reports; a level
        /// beyond that maximum, or a size of 0 or less, leaves the field unchanged.
        /// </summary>
        public void SetProcessorCache()
        {
            string sValue = string.Empty;

            int iMaxLvl = CpuidHelper.GetProcessorMaxCacheLevel(CpuViewModel.CurProcessorIndex);

            // iWays and iLineSizeKB are reused by every call below and passed by ref, so the SDK
            // writes into the same two locals each time.
            int iWays=0, iLineSizeKB=0;
            if (iMaxLvl >= 1)
            {
                // Level 1 with type argument 1 fills L1Data. Example: 8 ways of 32 give "8 x 32
                // KBytes"; a way count of 1 or less gives just "32 KBytes", the unit word coming
                // from the language table.
                CpuidHelper.GetProcessorCacheParameters(CpuViewModel.CurProcessorIndex, 1, 1, ref iWays, ref iLineSizeKB);
                if (iLineSizeKB > 0)
                {
                    if (iWays > 1)
                    {
                        sValue = Convert.ToString(iWays) + " x " + Convert.ToString(iLineSizeKB) + " " +
                                 Language.GetInstance().GetInfoByKey("KBytes");
                    }
                    else
                    {
                        sValue = Convert.ToString(iLineSizeKB) + " " + Language.GetInstance().GetInfoByKey("KBytes");
                    }
                    CpuViewModel.Cpu.L1Data = new CpuCache() { Size = sValue };
                }

                // Level 1 with type argument 2 fills L1Inst with the same formatting and the label
                // "L1 Inst.".
                CpuidHelper.GetProcessorCacheParameters(CpuViewModel.CurProcessorIndex, 1, 2, ref iWays, ref iLineSizeKB);
                if (iLineSizeKB > 0)
                {
                    if (iWays > 1)
                    {
                        sValue = Convert.ToString(iWays) + " x " + Convert.ToString(iLineSizeKB) + " " +
                                 Language.GetInstance().GetInfoByKey("KBytes");
                    }
                    else
                    {
                        sValue = Convert.ToString(iLineSizeKB) + " " + Language.GetInstance().GetInfoByKey("KBytes");
                    }
                    CpuViewModel.Cpu.L1Inst = new CpuCache() { Size = sValue, UIDesc = "L1 Inst." };
                }
                // Level 1 with type argument 4 also writes L1Inst; when it reports a size above
                // zero it replaces the entry set just above, with the label "L1 TC" and the fixed
                // unit "Kuops" instead of the translated word.
                CpuidHelper.GetProcessorCacheParameters(CpuViewModel.CurProcessorIndex, 1, 4, ref iWays, ref iLineSizeKB);
                if (iLineSizeKB > 0)
                {
                    if (iWays > 1)
                    {
                        sValue = Convert.ToString(iWays) + " x " + Convert.ToString(iLineSizeKB) + " " + "Kuops";
                    }
                    else
                    {
                        sValue = Convert.ToString(iLineSizeKB) + " " + "Kuops";
                    }
                    CpuViewModel.Cpu.L1Inst = new CpuCache() { Size = sValue, UIDesc = "L1 TC" };
                }
            }

            if (iMaxLvl >= 2)
            {
                // Level 2 and level 3 are both read with type argument 3 and go into Level2 and
                // Level3 respectively.
                CpuidHelper.GetProcessorCacheParameters(CpuViewModel.CurProcessorIndex, 2, 3, ref iWays, ref iLineSizeKB);
                if (iLineSizeKB > 0)
                {
                    if (iWays > 1)
                    {
                        sValue = Convert.ToString(iWays) + " x " + Convert.ToString(iLineSizeKB) + " " +
                                 Language.GetInstance().GetInfoByKey("KBytes");
                    }
                    else
                    {
                        sValue = Convert.ToString(iLineSizeKB) + " " + Language.GetInstance().GetInfoByKey("KBytes");
                    }
                    CpuViewModel.Cpu.Level2 = new CpuCache() { Size = sValue };
                }
            }

            if (iMaxLvl >= 3)
            {
                CpuidHelper.GetProcessorCacheParameters(CpuViewModel.CurProcessorIndex, 3, 3, ref iWays, ref iLineSizeKB);
                if (iLineSizeKB > 0)
                {
                    if (iWays > 1)
                    {
                        sValue = Convert.ToString(iWays) + " x " + Convert.ToString(iLineSizeKB) + " " +
                                 Language.GetInstance().GetInfoByKey("KBytes");
                    }
                    else
                    {
                        sValue = Convert.ToString(iLineSizeKB) + " " + Language.GetInstance().GetInfoByKey("KBytes");
                    }
                    CpuViewModel.Cpu.Level3 = new CpuCache() { Size = sValue };
                }
            }
        }

        /// <summary>
        /// Formats the rated bus frequency the same way SetProcessorClocks does for QPILink,
        /// returning an empty string when the value is undefined.
        /// </summary>
        private string GetProcessorQpiBusFreq()
        {
            string sValue = string.Empty;

            float clock = CpuidHelper.GetProcessorRatedBusFrequency(CpuViewModel.CurProcessorIndex);
            if (CpuidHelper.IS_F_DEFINED(clock))
            {
                sValue = Convert.ToString(Math.Round(clock, 1));
                sValue += " MHz";
            }

            return sValue;
        }

        /// <summary>
        /// Formats the processor-independent bus frequency to one decimal with " MHz", or returns
        /// an empty string.
        /// </summary>
        private string GetBusFreq()
        {
            string sValue = string.Empty;

            float clock = CpuidHelper.GetBusFrequency();
            if (CpuidHelper.IS_F_DEFINED(clock))
            {
                sValue = Convert.ToString(Math.Round(clock, 1));
                sValue += " MHz";
            }

            return sValue;
        }

        /// <summary>
        /// Formats the multiplier of core coreIndex as "x value", or returns an empty string when
        /// undefined.
        /// </summary>
        private string GetProcessorCoreMultiplier()
        {
            string sValue = string.Empty;

            float clock = CpuidHelper.GetProcessorCoreClockMultiplier(CpuViewModel.CurProcessorIndex, coreIndex);
            if (CpuidHelper.IS_F_DEFINED(clock))
            {
                sValue = Convert.ToString(clock);
                sValue = "x " + sValue;
            }

            return sValue;
        }

        /// <summary>
        /// Returns the core clock of core coreIndex formatted as in SetProcessorClocks; the stock
        /// clock and stock bus reads are overwritten before use, so only the core clock reaches the
        /// result.
        /// </summary>
        private string GetProcessorStockClock()
        {
            string sValue = string.Empty;

            float clock = CpuidHelper.GetProcessorStockClockFrequency(CpuViewModel.CurProcessorIndex);

            clock = CpuidHelper.GetProcessorStockBusFrequency(CpuViewModel.CurProcessorIndex);

            clock = CpuidHelper.GetProcessorCoreClockFrequency(CpuViewModel.CurProcessorIndex, coreIndex);
            if (CpuidHelper.IS_F_DEFINED(clock))
            {
                sValue = Convert.ToString(Math.Round(clock, 1));
                sValue += " MHz";
            }
            return sValue;
        }

        /// <summary>
        /// Builds the instruction-set text by testing feature numbers in a fixed order; the order
        /// of the checks is the order of the names in the result.
        /// </summary>
        public string GetProcessorInstructions()
        {
            string sInstr = "";

            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 1)) sInstr += "MMX ";
            // "(+)" is appended with no separator, so features 1 and 2 together give "MMX (+)" and
            // features 3 and 4 give ", 3DNow!(+)". Example: features 1, 2, 5 and 6 give "MMX (+),
            // SSE, SSE2".
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 2)) sInstr += "(+)";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 3)) sInstr += ", 3DNow!";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 4)) sInstr += "(+)";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 5)) sInstr += ", SSE";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 6)) sInstr += ", SSE2";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 7)) sInstr += ", SSE3";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 8)) sInstr += ", SSSE3";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 9)) sInstr += ", SSE4.1";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 12)) sInstr += ", SSE4.2";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 13)) sInstr += ", SSE4A";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 14)) sInstr += ", XOP";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 16)) sInstr += ", x86-64";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 17)) sInstr += ", NX";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 18)) sInstr += ", VMX";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 19)) sInstr += ", AES";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 20)) sInstr += ", AVX";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 21)) sInstr += ", AVX2";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 22)) sInstr += ", FMA3";
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 23)) sInstr += ", FMA4";
            // At most one of TSX, RTM and HLE is added: both features 24 and 25 give TSX, only 24
            // gives RTM, only 25 gives HLE.
            if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 24) &&
                CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 25))
            {
                sInstr += ", TSX";
            }
            else if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 24))
            {
                sInstr += ", RTM";
            }
            else if (CpuidHelper.IsProcessorInstructionSetAvailable(CpuViewModel.CurProcessorIndex, 25))
            {
                sInstr += ", HLE";
            }

            return sInstr;
        }

        /// <summary>
        /// Treats the SDK value as micrometres: below 0.1 it is converted to whole nanometres,
        /// otherwise shown as is with " um"; an undefined value gives an empty string.
        /// </summary>
        private string GetProcessorTechnology()
        {
            string sValue = string.Empty;

            float fMfgProcess = CpuidHelper.GetProcessorManufacturingProcess(CpuViewModel.CurProcessorIndex);
            if (CpuidHelper.IS_F_DEFINED(fMfgProcess))
            {
                if (fMfgProcess < 0.1f)
                {
                    // Adding 0.5 before the int cast rounds to the nearest nanometre, so a float
                    // stored just under 14 still shows 14. Example: 0.014 gives 14.5, cast to 14,
                    // shown as "14 nm"; 0.13 takes the other branch and shows "0.13 um".
                    sValue = Convert.ToString((int)(fMfgProcess * 1000.0f + 0.5f)) + " nm";
                }
                else
                {
                    sValue = Convert.ToString(fMfgProcess) + " um";
                }
            }
            return sValue;
        }


        #endregion

        #region Mainboard

        private Mainboard mainboard;
        /// <summary>
        /// Built once in the constructor; the timer does not refresh it.
        /// </summary>
        public Mainboard Mainboard
        {
            get { return mainboard; }
            set
            {
                mainboard = value;
                RaisePropertyChanged("Mainboard");
            }
        }

        /// <summary>
        /// Chipset, Southbridge and Model must already be non-null on a new Mainboard, since
        /// SetMainboardInfo writes their members directly.
        /// </summary>
        private void SetMainboard()
        {
            Mainboard = new Mainboard();

            SetMainboardInfo();
        }

        /// <summary>
        /// The north bridge values go into Chipset and the south bridge values into Southbridge,
        /// each as vendor name, model description and revision.
        /// </summary>
        private void SetMainboardInfo()
        {
            Mainboard.Chipset.Name = CpuidHelper.GetNorthBridgeVendor();
            Mainboard.Chipset.Description = CpuidHelper.GetNorthBridgeModel();
            Mainboard.Chipset.Revision = CpuidHelper.GetNorthBridgeRevision();

            Mainboard.Southbridge.Name = CpuidHelper.GetSouthBridgeVendor();
            Mainboard.Southbridge.Description = CpuidHelper.GetSouthBridgeModel();
            Mainboard.Southbridge.Revision = CpuidHelper.GetSouthBridgeRevision();

            Mainboard.BiosBrand = CpuidHelper.GetBIOSVendor();
            Mainboard.BiosVersion = CpuidHelper.GetBIOSVersion();
            Mainboard.BiosDate = CpuidHelper.GetBIOSDate();

            // The board vendor goes to Manufacturer while model and revision go into the nested
            // Model object.
            Mainboard.Manufacturer = CpuidHelper.GetMainboardVendor();
            Mainboard.Model.Name = CpuidHelper.GetMainboardModel();
            Mainboard.Model.Revision = CpuidHelper.GetMainboardRevision();
            CpuidHelper.GetMainboardSerialNumber();

            CpuidHelper.GetSystemManufacturer();
            CpuidHelper.GetSystemProductName();
            CpuidHelper.GetSystemVersion();
            CpuidHelper.GetSystemSerialNumber();
            CpuidHelper.GetSystemUUID();

        }

        #endregion

        #region Memory

        private Memory memory;
        /// <summary>
        /// Built once by SetMemory; the timer then rewrites its fields through SetMemoryInfo
        /// without replacing the object.
        /// </summary>
        public Memory Memory
        {
            get { return memory; }
            set
            {
                memory = value;
                RaisePropertyChanged("Memory");
            }
        }

        /// <summary>
        /// Memory is assigned before SetMemoryInfo because that method writes straight into it.
        /// </summary>
        private void SetMemory()
        {
            Memory = new Memory();

            SetMemoryInfo();
        }

        /// <summary>
        /// Reads the current memory type, size, frequency and timings into Memory; every field but
        /// Type is written only when its SDK value is defined.
        /// </summary>
        private void SetMemoryInfo()
        {
            string sValue = string.Empty;
            int iValue;

            int dwUsedSlotsCount = 0, dwMaxSlotsCount = 0, dwMaxMemorySlotSize = 0, dwMaxSupportedMemorySize = 0, dwMemoryType = 0;
            // The five ref locals receive the slot configuration; none of them is read afterwards
            // in this method.
            CpuidHelper.GetMemorySlotsConfig(ref dwUsedSlotsCount, ref dwMaxSlotsCount, ref dwMaxMemorySlotSize, ref dwMaxSupportedMemorySize, ref dwMemoryType);

            iValue = CpuidHelper.GetMemoryType();
            // Codes 1 to 10 map to SPM, RDRAM, EDO, FPM, SDRAM, DDR, DDR2, FB-DDR2, DDR3 and DDR4;
            // any other code, including undefined, gives an empty string.
            switch (iValue)
            {
                case 1:
                    {
                        sValue = "SPM";
                        break;
                    }
                case 2:
                    {
                        sValue = "RDRAM";
                        break;
                    }
                case 3:
                    {
                        sValue = "EDO";
                        break;
                    }
                case 4:
                    {
                        sValue = "FPM";
                        break;
                    }
                case 5:
                    {
                        sValue = "SDRAM";
                        break;
                    }
                case 6:
                    {
                        sValue = "DDR";
                        break;
                    }
                case 7:
                    {
                        sValue = "DDR2";
                        break;
                    }
                case 8:
                    {
                        sValue = "FB-DDR2";
                        break;
                    }
                case 9:
                    {
                        sValue = "DDR3";
                        break;
                    }
                case 10:
                    {
                        sValue = "DDR4";
                        break;
                    }
                default:
                    {
                        sValue = "";
                        break;
                    }
            }
            // Type is assigned on every call, so an unknown code clears the previously shown type.
            Memory.Type = sValue;

            iValue = CpuidHelper.GetMemorySize();
            // Example: 16384 gives "16384 MBytes" with the unit word taken from the language
            // table.
            if (CpuidHelper.IS_I_DEFINED(iValue))
            {
                sValue = Convert.ToString(iValue);
                Memory.Size = sValue + " " + Language.GetInstance().GetInfoByKey("MBytes");
            }

            float fValue = CpuidHelper.GetMemoryClockFrequency();
            if (CpuidHelper.IS_F_DEFINED(fValue))
            {
                // Frequency and CAS latency are floats rounded to one decimal, e.g. 1066.66 gives
                // "1066.7 MHz"; the later timings are whole numbers shown as is.
                sValue = Convert.ToString(Math.Round(fValue, 1));
                Memory.DramFrequency = sValue + " MHz";
            }

            fValue = CpuidHelper.GetMemoryCASLatency();
            if (CpuidHelper.IS_F_DEFINED(fValue))
            {
                sValue = Convert.ToString(Math.Round(fValue, 1));
                Memory.CasLatency = sValue + " clocks";
            }

            iValue = CpuidHelper.GetMemoryRAStoCASDelay();
            if (CpuidHelper.IS_I_DEFINED(iValue))
            {
                sValue = Convert.ToString(iValue);
                Memory.RasToCasDelay = sValue + " clocks";
            }

            iValue = CpuidHelper.GetMemoryRASPrecharge();
            if (CpuidHelper.IS_I_DEFINED(iValue))
            {
                sValue = Convert.ToString(iValue);
                Memory.RasPrecharge = sValue + " clocks";
            }

            // The value from GetMemoryTRAS is shown in the CycleTime field.
            iValue = CpuidHelper.GetMemoryTRAS();
            if (CpuidHelper.IS_I_DEFINED(iValue))
            {
                sValue = Convert.ToString(iValue);
                Memory.CycleTime = sValue + " clocks";
            }

            iValue = CpuidHelper.GetMemoryCommandRate();
            if (CpuidHelper.IS_I_DEFINED(iValue))
            {
                sValue = Convert.ToString(iValue);
                Memory.CommandRate = sValue + " clocks";
            }

        }

        #endregion

        #region SPD

        private SpdViewModel spdViewModel;

        /// <summary>
        /// Created once by InitSpd; ChangeSpd replaces only its inner Spd object.
        /// </summary>
        public SpdViewModel SpdViewModel
        {
            get { return spdViewModel; }
            set
            {
                spdViewModel = value;
                RaisePropertyChanged("SpdViewModel");
            }
        }

        /// <summary>
        /// Lists the modules as "Module 1", "Module 2" and so on with zero-based values, then fills
        /// the Spd for CurSpdIndex; with no modules the list stays empty and SetSpdInfo still reads
        /// the current index.
        /// </summary>
        private void InitSpd()
        {
            SpdViewModel = new SpdViewModel();
            SpdViewModel.ChangeSpdCommand.ExecuteAction = (new Action<object>(ChangeSpd));
            for (int i = 0; i < CpuidHelper.GetNumberOfSPDModules(); i++)
            {
                SpdViewModel.SpdNumList.Add(new SelectionItem(){ItemName = "Module " + Convert.ToString(i + 1),ItemValue = i});
            }
            SetSpdInfo();
        }

        /// <summary>
        /// Fills a fresh Spd for the chosen module, so that nothing of the one shown before stays.
        /// </summary>
        private void ChangeSpd(object o)
        {
            var comboBoxWithCommand = o as Models.ComboBoxWithCommand;
            // As with the processor selector, the parameter must be a ComboBoxWithCommand or
            // reading SelectedValue throws.
            SpdViewModel.CurSpdIndex = Convert.ToInt32(comboBoxWithCommand.SelectedValue);
            SpdViewModel.Spd = new Spd();
            SetSpdInfo();
        }

        /// <summary>
        /// Every profile row of Spd (Profile, Frequency, CasLatency, RasToCas, RasPrecharge, TRas,
        /// TRc) has four columns, Item0 to Item3. AMP, XMP or EPP profiles are placed in the
        /// rightmost columns and JEDEC profiles fill the columns to their left, newest first.
        /// </summary>
        private void SetSpdInfo()
        {
            string sValue;
            int iValue;

            // Only the module at CurSpdIndex is filled; ChangeSpd calls this again when another
            // module is chosen.
            int iSPDSelection = SpdViewModel.CurSpdIndex;

            // The module type is shown as whatever ToString gives for the SDK return value.
            SpdViewModel.Spd.Type = CpuidHelper.GetSPDModuleType(iSPDSelection).ToString();

            SpdViewModel.Spd.SerialNumber = CpuidHelper.GetSPDModuleSerialNumber(iSPDSelection);

            // GetSpdWeekYear reads CurSpdIndex itself, so it must run after the index is set.
            SpdViewModel.Spd.WeekYear = GetSpdWeekYear();


            iValue = CpuidHelper.GetSPDModuleSize(iSPDSelection);

            // Example: 8192 gives "8192 MBytes"; an undefined size leaves ModuleSize unset on the
            // fresh Spd.
            if (CpuidHelper.IS_I_DEFINED(iValue))
            {
                sValue = Convert.ToString(iValue);
                SpdViewModel.Spd.ModuleSize = sValue + " " + Language.GetInstance().GetInfoByKey("MBytes");
            }

            sValue = CpuidHelper.GetSPDModuleManufacturer(iSPDSelection);
            SpdViewModel.Spd.Manufacturer = sValue;

            sValue = CpuidHelper.GetSPDModuleSpecification(iSPDSelection);
            SpdViewModel.Spd.MaxBandWidth = sValue;

            sValue = CpuidHelper.GetSPDModulePartNumber(iSPDSelection);
            SpdViewModel.Spd.PartNumber = sValue;

            int iNumOfProfiles, ii;
            int iSPDEntry;
            float timeUnit;

            // These module-wide minimum timings are read once and used only by the JEDEC columns
            // at the end.
            float minTrcd = CpuidHelper.GetSPDModuleMinTRCD(iSPDSelection);
            float minTrp = CpuidHelper.GetSPDModuleMinTRP(iSPDSelection);
            float minTras = CpuidHelper.GetSPDModuleMinTRAS(iSPDSelection);
            float minTrc = CpuidHelper.GetSPDModuleMinTRC(iSPDSelection);
            float clVal, trcVal, rateVal;

            iSPDEntry = 0;
            // Counts the vendor profiles placed so far; it decides where each vendor block starts
            // and where the JEDEC block ends.
            int iMaxSPDEntry = 0;
            int iProfileClass = 0;
            iNumOfProfiles = CpuidHelper.GetSPDModuleNumberOfAMPProfiles(iSPDSelection, ref iProfileClass);
            if (iNumOfProfiles > 0)
            {
                iMaxSPDEntry += iNumOfProfiles;
                // A vendor block starts at column 4 minus the running count, clamped at 0.
                // Example: one AMP profile puts it at column 3; three or more start at 0, and
                // entries past column 3 match no case and are dropped.
                iSPDEntry = 4 - iMaxSPDEntry;
                if (iSPDEntry < 0)
                {
                    iSPDEntry = 0;
                }
                float frequency, tRCDelay, tRPrecharge, tRAS, tRc;
                // The locals are given the undefined marker because ref arguments must be assigned
                // before the call.
                int iProfile = CPUIDSDK.I_UNDEFINED_VALUE;
                rateVal = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                frequency = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                tRCDelay = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                tRPrecharge = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                tRAS = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                tRc = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                for (ii = 0; ii < iNumOfProfiles; ii++, iSPDEntry++)
                {
                    CpuidHelper.GetSPDModuleAMPProfileInfos(iSPDSelection, ii, ref iProfile, 
                        ref frequency, ref rateVal, ref tRCDelay, ref tRAS, 
                        ref tRPrecharge, ref tRc);
                    // A profile whose number comes back undefined leaves its column empty, but
                    // iSPDEntry still advances so later profiles keep their positions.
                    if (CpuidHelper.IS_I_DEFINED(iProfile))
                    {
                        switch (iSPDEntry)
                        {
                            case 0:
                                // Labels are one-based, so the first AMP profile shows as "AMP
                                // #1".
                                SpdViewModel.Spd.Profile.Item0 = "AMP #" + Convert.ToString(ii +1);
                                break;
                            case 1:
                                SpdViewModel.Spd.Profile.Item1 = "AMP #" + Convert.ToString(ii +1);
                                break;
                            case 2:
                                SpdViewModel.Spd.Profile.Item2 = "AMP #" + Convert.ToString(ii +1);
                                break;
                            case 3:
                                SpdViewModel.Spd.Profile.Item3 = "AMP #" + Convert.ToString(ii +1);
                                break;
                        }

                        sValue = Convert.ToString(iProfile);
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.Frequency.Item0 = sValue + " MHz";
                                break;
                            case 1:
                                SpdViewModel.Spd.Frequency.Item1 = sValue + " MHz";
                                break;
                            case 2:
                                SpdViewModel.Spd.Frequency.Item2 = sValue + " MHz";
                                break;
                            case 3:
                                SpdViewModel.Spd.Frequency.Item3 = sValue + " MHz";
                                break;
                        }
                        sValue = Convert.ToString(rateVal);
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.CasLatency.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.CasLatency.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.CasLatency.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.CasLatency.Item3 = sValue;
                                break;
                        }
                        // The AMP timing rows are cast with (int), which truncates toward zero,
                        // while the XMP, EPP and JEDEC rows round up with Math.Ceiling.
                        sValue = Convert.ToString((int)((tRCDelay * (1000 / frequency) / 1000)));
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.RasToCas.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.RasToCas.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.RasToCas.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.RasToCas.Item3 = sValue;
                                break;
                        }
                        sValue = Convert.ToString((int)((tRPrecharge * (1000 / frequency) / 1000)));
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.RasPrecharge.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.RasPrecharge.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.RasPrecharge.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.RasPrecharge.Item3 = sValue;
                                break;
                        }
                        sValue = Convert.ToString((int)((tRAS * (1000 / frequency) / 1000)));
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.TRas.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.TRas.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.TRas.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.TRas.Item3 = sValue;
                                break;
                        }
                        sValue = Convert.ToString((int)((tRc * (1000 / frequency) / 1000)));
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.TRc.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.TRc.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.TRc.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.TRc.Item3 = sValue;
                                break;
                        }
                    }

                }
            }

            iProfileClass = 0;
            int iProfileCount = 0;
            // The XMP count is added to the AMP count, so with one AMP and two XMP profiles the
            // AMP profile sits at column 3 and the XMP profiles at columns 1 and 2.
            iNumOfProfiles = CpuidHelper.GetSPDModuleNumberOfXMPProfiles(iSPDSelection, ref iProfileClass);
            if (iNumOfProfiles > 0)
            {
                iMaxSPDEntry += iNumOfProfiles;
                // Example with no AMP profiles and two XMP profiles: the running count is 2, so
                // the XMP profiles fill columns 2 and 3.
                iSPDEntry = 4 - iMaxSPDEntry;
                if (iSPDEntry < 0)
                {
                    iSPDEntry = 0;
                }
                int iFreq;
                float tRCDUnit, tRPUnit, tRASUnit, ratedRate, profileCl;
                iFreq = CPUIDSDK.I_UNDEFINED_VALUE;
                clVal = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                tRCDUnit = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                tRASUnit = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                tRPUnit = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                profileCl = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                ratedRate = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                for (ii = 0; ii < iNumOfProfiles; ii++, iSPDEntry++)
                {
                    CpuidHelper.GetSPDModuleXMPProfileInfos(iSPDSelection, ii, ref tRCDUnit, ref tRASUnit, ref tRPUnit,
                        ref ratedRate, ref iFreq, ref profileCl);
                    if (CpuidHelper.IS_F_DEFINED(iFreq))
                    {
                        switch (iSPDEntry)
                        {
                            case 0:
                                // The label doubles the profile frequency, e.g. 1600 gives
                                // "XMP-3200", while the Frequency row shows "1600 MHz".
                                SpdViewModel.Spd.Profile.Item0 = "XMP-" + Convert.ToString(2 * iFreq);
                                break;
                            case 1:
                                SpdViewModel.Spd.Profile.Item1 = "XMP-" + Convert.ToString(2 * iFreq);
                                break;
                            case 2:
                                SpdViewModel.Spd.Profile.Item2 = "XMP-" + Convert.ToString(2 * iFreq);
                                break;
                            case 3:
                                SpdViewModel.Spd.Profile.Item3 = "XMP-" + Convert.ToString(2 * iFreq);
                                break;
                        }

                        sValue = Convert.ToString(iFreq);
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.Frequency.Item0 = sValue + " MHz";
                                break;
                            case 1:
                                SpdViewModel.Spd.Frequency.Item1 = sValue + " MHz";
                                break;
                            case 2:
                                SpdViewModel.Spd.Frequency.Item2 = sValue + " MHz";
                                break;
                            case 3:
                                SpdViewModel.Spd.Frequency.Item3 = sValue + " MHz";
                                break;
                        }

                        // Scan for all CL entry within current XMP profile
                        int iNumTimings = CpuidHelper.GetSPDModuleXMPProfileNumberOfCL(iSPDSelection, ii);
                        // Chooses the CL entry whose whole-number CL equals the profile CL,
                        // otherwise the one with the smallest CL above it. Example: profile CL 16
                        // with entries 14, 18 and 17 gives differences -2, 2 and 1, so 17 is
                        // chosen; entries below the profile CL are never chosen, and if all are
                        // below, iSelTimings stays -1.
                        int iMinCLDiff = 999;
                        int iSelTimings = -1;
                        timeUnit = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                        for (int iTiming = 0; iTiming < iNumTimings; iTiming++)
                        {
                            CpuidHelper.GetSPDModuleXMPProfileCLInfos(iSPDSelection, ii, iTiming, ref timeUnit, ref clVal);
                            if ((int) clVal == (int) profileCl)
                            {
                                iSelTimings = iTiming;
                                break;
                            }
                            int iCLDiff = (int) clVal - (int) profileCl;
                            if (iCLDiff > 0 && iCLDiff < iMinCLDiff)
                            {
                                iMinCLDiff = iCLDiff;
                                iSelTimings = iTiming;
                            }
                        }

                        if (iSelTimings >= 0)
                        {
                            // XMP profile with best-match CL
                            CpuidHelper.GetSPDModuleXMPProfileCLInfos(iSPDSelection, ii, iSelTimings, ref timeUnit, ref clVal);

                            sValue = Convert.ToString(clVal);
                            switch (iSPDEntry)
                            {
                                case 0:
                                    SpdViewModel.Spd.CasLatency.Item0 = sValue;
                                    break;
                                case 1:
                                    SpdViewModel.Spd.CasLatency.Item1 = sValue;
                                    break;
                                case 2:
                                    SpdViewModel.Spd.CasLatency.Item2 = sValue;
                                    break;
                                case 3:
                                    SpdViewModel.Spd.CasLatency.Item3 = sValue;
                                    break;
                            }
                            // Each timing is rounded up from unit times the chosen timeUnit over
                            // 1000. Example: 13.75 and 1600 give 22.0, shown as "22"; 13.75 and
                            // 1333 give 18.33, shown as "19".
                            sValue = Convert.ToString((int) Math.Ceiling((tRCDUnit * timeUnit / 1000.0f)));
                            switch (iSPDEntry)
                            {
                                case 0:
                                    SpdViewModel.Spd.RasToCas.Item0 = sValue;
                                    break;
                                case 1:
                                    SpdViewModel.Spd.RasToCas.Item1 = sValue;
                                    break;
                                case 2:
                                    SpdViewModel.Spd.RasToCas.Item2 = sValue;
                                    break;
                                case 3:
                                    SpdViewModel.Spd.RasToCas.Item3 = sValue;
                                    break;
                            }
                            sValue = Convert.ToString((int) Math.Ceiling((tRPUnit * timeUnit / 1000.0f)));
                            switch (iSPDEntry)
                            {
                                case 0:
                                    SpdViewModel.Spd.RasPrecharge.Item0 = sValue;
                                    break;
                                case 1:
                                    SpdViewModel.Spd.RasPrecharge.Item1 = sValue;
                                    break;
                                case 2:
                                    SpdViewModel.Spd.RasPrecharge.Item2 = sValue;
                                    break;
                                case 3:
                                    SpdViewModel.Spd.RasPrecharge.Item3 = sValue;
                                    break;
                            }
                            sValue = Convert.ToString((int) Math.Ceiling((tRASUnit * timeUnit / 1000.0f)));
                            switch (iSPDEntry)
                            {
                                case 0:
                                    SpdViewModel.Spd.TRas.Item0 = sValue;
                                    break;
                                case 1:
                                    SpdViewModel.Spd.TRas.Item1 = sValue;
                                    break;
                                case 2:
                                    SpdViewModel.Spd.TRas.Item2 = sValue;
                                    break;
                                case 3:
                                    SpdViewModel.Spd.TRas.Item3 = sValue;
                                    break;
                            }
                        }
                        else
                        {
                            // XMP profile with CL unspecified
                            sValue = Convert.ToString(profileCl);
                            switch (iSPDEntry)
                            {
                                case 0:
                                    SpdViewModel.Spd.CasLatency.Item0 = sValue;
                                    break;
                                case 1:
                                    SpdViewModel.Spd.CasLatency.Item1 = sValue;
                                    break;
                                case 2:
                                    SpdViewModel.Spd.CasLatency.Item2 = sValue;
                                    break;
                                case 3:
                                    SpdViewModel.Spd.CasLatency.Item3 = sValue;
                                    break;
                            }
                            sValue = Convert.ToString((int) Math.Ceiling((tRCDUnit * iFreq / 1000.0f)));
                            switch (iSPDEntry)
                            {
                                case 0:
                                    SpdViewModel.Spd.RasToCas.Item0 = sValue;
                                    break;
                                case 1:
                                    SpdViewModel.Spd.RasToCas.Item1 = sValue;
                                    break;
                                case 2:
                                    SpdViewModel.Spd.RasToCas.Item2 = sValue;
                                    break;
                                case 3:
                                    SpdViewModel.Spd.RasToCas.Item3 = sValue;
                                    break;
                            }
                            sValue = Convert.ToString((int) Math.Ceiling((tRPUnit * iFreq / 1000.0f)));
                            switch (iSPDEntry)
                            {
                                case 0:
                                    SpdViewModel.Spd.RasPrecharge.Item0 = sValue;
                                    break;
                                case 1:
                                    SpdViewModel.Spd.RasPrecharge.Item1 = sValue;
                                    break;
                                case 2:
                                    SpdViewModel.Spd.RasPrecharge.Item2 = sValue;
                                    break;
                                case 3:
                                    SpdViewModel.Spd.RasPrecharge.Item3 = sValue;
                                    break;
                            }
                            sValue = Convert.ToString((int) Math.Ceiling((tRASUnit * iFreq / 1000.0f)));
                            switch (iSPDEntry)
                            {
                                case 0:
                                    SpdViewModel.Spd.TRas.Item0 = sValue;
                                    break;
                                case 1:
                                    SpdViewModel.Spd.TRas.Item1 = sValue;
                                    break;
                                case 2:
                                    SpdViewModel.Spd.TRas.Item2 = sValue;
                                    break;
                                case 3:
                                    SpdViewModel.Spd.TRas.Item3 = sValue;
                                    break;
                            }
                        }
                    }
                }
            }
            else if (CpuidHelper.GetSPDModuleNumberOfEPPProfiles(iSPDSelection, ref iProfileCount) > 0)
            {
                iMaxSPDEntry += iNumOfProfiles;
                iSPDEntry = 4 - iMaxSPDEntry;
                if (iSPDEntry < 0)
                {
                    iSPDEntry = 0;
                }
                // The EPP count is read again here because iNumOfProfiles still holds the XMP
                // result when this branch starts.
                iNumOfProfiles = CpuidHelper.GetSPDModuleNumberOfEPPProfiles(iSPDSelection, ref iProfileCount);

                ii = 0;
                rateVal = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                clVal = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                float epp = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                float eppPLLLock = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                float eppINTPLLLock = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                float eppFrcResp = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                trcVal = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                for (ii = 0; ii < iNumOfProfiles; ii++, iSPDEntry++)
                {
                    CpuidHelper.GetSPDModuleEPPProfileInfos(iSPDSelection, ii, ref rateVal, ref clVal, ref epp,
                        ref eppPLLLock, ref eppINTPLLLock, ref eppFrcResp, ref trcVal);
                    // Columns with an undefined rate are skipped while iSPDEntry still advances.
                    if (CpuidHelper.IS_F_DEFINED(rateVal))
                    {
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.Profile.Item0 = "EPP #" + Convert.ToString(ii + 1);
                                break;
                            case 1:
                                SpdViewModel.Spd.Profile.Item1 = "EPP #" + Convert.ToString(ii + 1);
                                break;
                            case 2:
                                SpdViewModel.Spd.Profile.Item2 = "EPP #" + Convert.ToString(ii + 1);
                                break;
                            case 3:
                                SpdViewModel.Spd.Profile.Item3 = "EPP #" + Convert.ToString(ii + 1);
                                break;
                        }

                        // The rate is truncated to a whole number for display, e.g. 533.3 gives
                        // "533 MHz".
                        sValue = Convert.ToString((int) rateVal);
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.Frequency.Item0 = sValue + " MHz";
                                break;
                            case 1:
                                SpdViewModel.Spd.Frequency.Item1 = sValue + " MHz";
                                break;
                            case 2:
                                SpdViewModel.Spd.Frequency.Item2 = sValue + " MHz";
                                break;
                            case 3:
                                SpdViewModel.Spd.Frequency.Item3 = sValue + " MHz";
                                break;
                        }
                        sValue = Convert.ToString(clVal);
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.CasLatency.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.CasLatency.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.CasLatency.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.CasLatency.Item3 = sValue;
                                break;
                        }
                        // Each EPP timing is rounded up from a profile value times the rate over
                        // 1000. Example: 15 and 533 give 7.995, shown as "8"; the values from epp,
                        // eppINTPLLLock, eppPLLLock and eppFrcResp go to RasToCas, RasPrecharge,
                        // TRas and TRc in that order.
                        sValue = Convert.ToString((int) Math.Ceiling((epp * rateVal/ 1000.0f)));
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.RasToCas.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.RasToCas.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.RasToCas.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.RasToCas.Item3 = sValue;
                                break;
                        }
                        sValue = Convert.ToString((int) Math.Ceiling((eppINTPLLLock * rateVal / 1000.0f)));
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.RasPrecharge.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.RasPrecharge.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.RasPrecharge.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.RasPrecharge.Item3 = sValue;
                                break;
                        }
                        sValue = Convert.ToString((int) Math.Ceiling((eppPLLLock * rateVal / 1000.0f)));
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.TRas.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.TRas.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.TRas.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.TRas.Item3 = sValue;
                                break;
                        }
                        sValue = Convert.ToString((int) Math.Ceiling((eppFrcResp * rateVal / 1000.0f)));
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.TRc.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.TRc.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.TRc.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.TRc.Item3 = sValue;
                                break;
                        }
                    }
                }
            }

            // JEDEC profiles are read last so their columns can be laid out to the left of the
            // vendor block counted in iMaxSPDEntry.
            iNumOfProfiles = CpuidHelper.GetSPDModuleNumberOfProfiles(iSPDSelection);
            if (iNumOfProfiles > 0)
            {
                rateVal = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                clVal = (float)CPUIDSDK.F_UNDEFINED_VALUE;
                trcVal = (float)CPUIDSDK.F_UNDEFINED_VALUE;

                // Filling runs from the last JEDEC profile leftwards. Example: two vendor profiles
                // and four JEDEC profiles start at column 1, so "Jedec #4" goes to column 1,
                // "Jedec #3" to column 0, and profiles 2 and 1 fall on -1 and -2 and are dropped.
                iSPDEntry = 4 - iMaxSPDEntry - 1;
                for (ii = iNumOfProfiles - 1; ii >= 0; ii--, iSPDEntry--)
                {
                    CpuidHelper.GetSPDModuleProfileInfos(iSPDSelection, ii, ref rateVal, ref clVal, ref trcVal);
                    // An undefined rate leaves the column empty but still moves the next profile
                    // one column left.
                    if (CpuidHelper.IS_F_DEFINED(rateVal))
                    {
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.Profile.Item0 = "Jedec #" + Convert.ToString(ii + 1);
                                break;
                            case 1:
                                SpdViewModel.Spd.Profile.Item1 = "Jedec #" + Convert.ToString(ii + 1);
                                break;
                            case 2:
                                SpdViewModel.Spd.Profile.Item2 = "Jedec #" + Convert.ToString(ii + 1);
                                break;
                            case 3:
                                SpdViewModel.Spd.Profile.Item3 = "Jedec #" + Convert.ToString(ii + 1);
                                break;
                        }

                        sValue = Convert.ToString((int) rateVal);
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.Frequency.Item0 = sValue + " MHz";
                                break;
                            case 1:
                                SpdViewModel.Spd.Frequency.Item1 = sValue + " MHz";
                                break;
                            case 2:
                                SpdViewModel.Spd.Frequency.Item2 = sValue + " MHz";
                                break;
                            case 3:
                                SpdViewModel.Spd.Frequency.Item3 = sValue + " MHz";
                                break;
                        }

                        sValue = Convert.ToString(clVal);
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.CasLatency.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.CasLatency.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.CasLatency.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.CasLatency.Item3 = sValue;
                                break;
                        }
                        // The JEDEC timings use the module minimums read earlier and round up.
                        // Example: 13.125 and a rate of 800 give 10.5, shown as "11".
                        sValue = Convert.ToString((int) Math.Ceiling((minTrcd * rateVal / 1000.0f)));
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.RasToCas.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.RasToCas.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.RasToCas.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.RasToCas.Item3 = sValue;
                                break;
                        }
                        sValue = Convert.ToString((int) Math.Ceiling((minTrp * rateVal / 1000.0f)));
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.RasPrecharge.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.RasPrecharge.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.RasPrecharge.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.RasPrecharge.Item3 = sValue;
                                break;
                        }
                        sValue = Convert.ToString((int) Math.Ceiling((minTras * rateVal / 1000.0f)));
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.TRas.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.TRas.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.TRas.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.TRas.Item3 = sValue;
                                break;
                        }
                        sValue = Convert.ToString((int) Math.Ceiling((minTrc * rateVal / 1000.0f)));
                        switch (iSPDEntry)
                        {
                            case 0:
                                SpdViewModel.Spd.TRc.Item0 = sValue;
                                break;
                            case 1:
                                SpdViewModel.Spd.TRc.Item1 = sValue;
                                break;
                            case 2:
                                SpdViewModel.Spd.TRc.Item2 = sValue;
                                break;
                            case 3:
                                SpdViewModel.Spd.TRc.Item3 = sValue;
                                break;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Returns "year/week" from the module's manufacturing date, with each number shown as the
        /// SDK returns it; a week of 0 is taken as no date and gives an empty string whatever the
        /// year.
        /// </summary>
        private string GetSpdWeekYear()
        {
            int iSPDSelection = SpdViewModel.CurSpdIndex;
            int iWeek = 0;
            int iYear = 0;

            CpuidHelper.GetSPDModuleManufacturingDate(iSPDSelection, ref iWeek, ref iYear);

            if (iWeek == 0)
            {
                return string.Empty;
            }
            else
            {
                return iYear.ToString() + "/" + iWeek.ToString();
            }
        }

        #endregion

        #region GraphicInfo

        private GraphicViewModel graphicViewModel;
        /// <summary>
        /// Created once by InitGraphic; adapter and level changes write into its existing Graphic
        /// object.
        /// </summary>
        public GraphicViewModel GraphicViewModel
        {
            get { return graphicViewModel; }
            set
            {
                graphicViewModel = value;
                RaisePropertyChanged("GraphicViewModel");
            }
        }

        /// <summary>
        /// Lists each adapter by name with its zero-based index, builds the performance level list
        /// for the selected adapter, then reads that adapter's details.
        /// </summary>
        private void InitGraphic()
        {
            GraphicViewModel = new GraphicViewModel();

            GraphicViewModel.ChangeGraphicCommand.ExecuteAction = (new Action<object>(ChangeGraphic));
            GraphicViewModel.ChangePerfLevelCommand.ExecuteAction = (new Action<object>(ChangePerfLevel));

            // GetNumberOfDisplayAdapter is called on every loop test; with no adapters nothing is
            // listed and SetGraphicInfo still reads CurGraphicIndex.
            for (int i = 0; i < CpuidHelper.GetNumberOfDisplayAdapter(); i++)
            {
                string name= CpuidHelper.GetDisplayAdapterName(i);
                GraphicViewModel.GraphicNumList.Add(new SelectionItem() {ItemName = name, ItemValue = i});
                // Only the levels of the selected adapter are listed. SetPerfLevelList clears the
                // list first, so ChangeGraphic replaces it.
                if (i == GraphicViewModel.CurGraphicIndex)
                {
                    SetPerfLevelList(i);
                }
            }

            SetGraphicInfo();
        }

        #region GraphicInfo
        /// <summary>
        /// The parameter must be a ComboBoxWithCommand; the selected level is the zero-based value
        /// set by SetPerfLevelList.
        /// </summary>
        private void ChangePerfLevel(object o)
        {
            var comboBoxWithCommand = o as Models.ComboBoxWithCommand;
            GraphicViewModel.CurPerfLevel = Convert.ToInt32(comboBoxWithCommand.SelectedValue);
            // Re-reads the whole adapter section, not only the clocks, for the new level.
            SetGraphicInfo();
        }

        private void ChangeGraphic(object o)
        {
            var comboBoxWithCommand = o as Models.ComboBoxWithCommand;
            // CurPerfLevel is left as it was, so the clocks are read for the same level number on
            // the newly chosen adapter.
            GraphicViewModel.CurGraphicIndex = Convert.ToInt32(comboBoxWithCommand.SelectedValue);
            SetPerfLevelList(GraphicViewModel.CurGraphicIndex);
            SetGraphicInfo();
        }

        /// <summary>
        /// Clears the list first so entries from the previously selected adapter do not remain;
        /// levels are listed by SDK name with zero-based values.
        /// </summary>
        public void SetPerfLevelList(int adapter_index)
        {
            GraphicViewModel.PerfLevelList.Clear();
            for (int i = 0; i < CpuidHelper.GetDisplayAdapterNumberOfPerformanceLevels(adapter_index); i++)
            {
                string name = CpuidHelper.GetDisplayAdapterPerformanceLevelName(adapter_index, i);
                GraphicViewModel.PerfLevelList.Add(new SelectionItem(){ItemName = name, ItemValue =i });
            }
        }

        /// <summary>
        /// Reads name, identifier, code name, process, memory details and clocks for
        /// CurGraphicIndex into the existing Graphic object.
        /// </summary>
        private void SetGraphicInfo()
        {
            GraphicViewModel.Graphic.Name = CpuidHelper.GetDisplayAdapterName(GraphicViewModel.CurGraphicIndex);
            int iValue = CpuidHelper.GetDisplayAdapterID(GraphicViewModel.CurGraphicIndex);
            // The adapter ID is shown as a plain number in the Manufacturer field; -1 gives an
            // empty string.
            GraphicViewModel.Graphic.Manufacturer = iValue == -1 ? string.Empty : iValue.ToString();
            
            GraphicViewModel.Graphic.CodeName = CpuidHelper.GetDisplayAdapterCodeName(GraphicViewModel.CurGraphicIndex);
            GraphicViewModel.Graphic.Technology = GetGpuManuFactory();

            // An empty size is stored as empty text; otherwise the unit is appended, e.g. 4096
            // gives "4096 MBytes". GetGpuMemSize queries the SDK again on each call.
            if (String.IsNullOrEmpty(GetGpuMemSize()))
            {
                GraphicViewModel.Graphic.MemorySize = GetGpuMemSize();
            }
            else
            {
                GraphicViewModel.Graphic.MemorySize = GetGpuMemSize() + " " + Language.GetInstance().GetInfoByKey("MBytes");
            }

            // Memory type and bus width are shown as the raw numbers the SDK returns, without
            // names or units.
            GraphicViewModel.Graphic.MemoryType = GetGpuMemType();
            GraphicViewModel.Graphic.MemoryBusWidth = GetGpuMemBus();
            SetGraphicClocks();
        }

        /// <summary>
        /// These three getters treat -1 written into the ref local as no value and return an empty
        /// string for it.
        /// </summary>
        private string GetGpuMemBus()
        {
            int bus = 0;
            CpuidHelper.GetDisplayAdapterMemoryBusWidth(GraphicViewModel.CurGraphicIndex, ref bus);
            if (bus != -1)
            {
                return bus.ToString();
            }
            return string.Empty;
        }

        private string GetGpuMemType()
        {
            int type = 0;
            CpuidHelper.GetDisplayAdapterMemoryType(GraphicViewModel.CurGraphicIndex, ref type);
            if (type != -1)
            {
                return type.ToString();
            }
            return string.Empty;
        }

        private string GetGpuMemSize()
        {
            int size = 0;
            CpuidHelper.GetDisplayAdapterMemorySize(GraphicViewModel.CurGraphicIndex, ref size);
            if (size != -1)
            {
                return size.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// The third argument 0, 4 and 7 selects the values stored as core, memory and shader clock
        /// for the current adapter and level; each is rounded to one decimal and an undefined value
        /// leaves its field unchanged.
        /// </summary>
        public void SetGraphicClocks()
        {
            string sValue = string.Empty;
            int index = GraphicViewModel.CurGraphicIndex;
            int profile = GraphicViewModel.CurPerfLevel;
            float clock = CpuidHelper.GetDisplayAdapterClock(index, profile, 0);
            if (CpuidHelper.IS_F_DEFINED(clock))
            {
                sValue = Convert.ToString(Math.Round(clock, 1));
                GraphicViewModel.Graphic.ClockCore = sValue + " MHz";
            }

            float mem_clock = CpuidHelper.GetDisplayAdapterClock(index, profile, 4);
            if (CpuidHelper.IS_F_DEFINED(mem_clock))
            {
                sValue = Convert.ToString(Math.Round(mem_clock, 1));
                GraphicViewModel.Graphic.ClockMemory = sValue + " MHz";
            }


            float shader_clock = CpuidHelper.GetDisplayAdapterClock(index, profile, 7);
            if (CpuidHelper.IS_F_DEFINED(shader_clock))
            {
                sValue = Convert.ToString(Math.Round(shader_clock, 1));
                GraphicViewModel.Graphic.ClockShader = sValue + " MHz";
            }
        }
        /// <summary>
        /// Converts the adapter's process value with the same rule as GetProcessorTechnology: below
        /// 0.1 it is rounded to whole nanometres, e.g. 0.016 gives "16 nm", otherwise shown with "
        /// um"; undefined gives an empty string.
        /// </summary>
        private string GetGpuManuFactory()
        {
            int adapter_index = GraphicViewModel.CurGraphicIndex;

            string sValue = string.Empty;

            float mfg_process = CpuidHelper.GetDisplayAdapterManufacturingProcess(adapter_index);
            if (CpuidHelper.IS_F_DEFINED(mfg_process))
            {
                if (mfg_process < 0.1f)
                {
                    sValue = Convert.ToString((int)(mfg_process * 1000.0f + 0.5f)) + " nm";
                }
                else
                {
                    sValue = Convert.ToString(mfg_process) + " um";
                }
            }

            return sValue;
        }
        #endregion

        #endregion
    }
}
