/*
 * Holds the bindable state for a graphics view: a Graphic model, a list of adapters with the
 * current adapter index, and a list of performance levels with the current level. The two index
 * properties are plain ints that are set and raised independently. Nothing here keeps them within
 * their lists or changes one when the other changes. Both commands are created in the constructor
 * with no ExecuteAction, and their setters, unlike the rest, raise no property-changed.
 */
using DriverEasyWPF.Commands;
using DriverEasyWPF.Models.HardwareInfo;
using System.Collections.Generic;

namespace DriverEasyWPF.ViewModels.HardwareInfo
{
    public class GraphicViewModel : NotificationObject
    {
        public Graphic Graphic
        {
            get
            {
                return this.graphic;
            }
            set
            {
                this.graphic = value;
                base.RaisePropertyChanged("Graphic");
            }
        }

        public List<SelectionItem> GraphicNumList
        {
            get
            {
                return this.graphicNumList;
            }
            set
            {
                this.graphicNumList = value;
                base.RaisePropertyChanged("GraphicNumList");
            }
        }

        public List<SelectionItem> PerfLevelList
        {
            get
            {
                return this.perfLevelList;
            }
            set
            {
                this.perfLevelList = value;
                base.RaisePropertyChanged("PerfLevelList");
            }
        }

        /// <summary>
        /// Starts at 0 with no bounds check, so it can point past GraphicNumList while that list is
        /// empty.
        /// </summary>
        public int CurGraphicIndex
        {
            get
            {
                return this.curGraphicIndex;
            }
            set
            {
                this.curGraphicIndex = value;
                base.RaisePropertyChanged("CurGraphicIndex");
            }
        }

        /// <summary>
        /// Like CurGraphicIndex, it is not checked against PerfLevelList, and setting
        /// CurGraphicIndex does not reset it.
        /// </summary>
        public int CurPerfLevel
        {
            get
            {
                return this.curPerfLevel;
            }
            set
            {
                this.curPerfLevel = value;
                base.RaisePropertyChanged("CurPerfLevel");
            }
        }

        public DelegateCommand ChangeGraphicCommand
        {
            get
            {
                return this.changeGraphicCommand;
            }
            // This setter raises no notification, so replacing the command after binding leaves
            // the view with the old instance.
            set
            {
                this.changeGraphicCommand = value;
            }
        }

        public DelegateCommand ChangePerfLevelCommand
        {
            get
            {
                return this.changePerfLevelCommand;
            }
            // This setter raises no notification, so the command must be assigned before the view
            // binds.
            set
            {
                this.changePerfLevelCommand = value;
            }
        }

        /// <summary>
        /// The lists are created empty rather than left null, so bindings and callers can enumerate
        /// them straight after construction.
        /// </summary>
        public GraphicViewModel()
        {
            this.Graphic = new Graphic();
            this.GraphicNumList = new List<SelectionItem>();
            this.PerfLevelList = new List<SelectionItem>();
            this.ChangeGraphicCommand = new DelegateCommand();
            this.ChangePerfLevelCommand = new DelegateCommand();
        }

        private Graphic graphic;
        private List<SelectionItem> graphicNumList;
        private List<SelectionItem> perfLevelList;
        private int curGraphicIndex;
        private int curPerfLevel;
        private DelegateCommand changeGraphicCommand;
        private DelegateCommand changePerfLevelCommand;
    }
}
