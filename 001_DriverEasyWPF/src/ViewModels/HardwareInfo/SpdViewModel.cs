/*
 * Holds bindable state for a view: the current Spd object, a SelectionItem list, a selected index
 * and a command. Each setter except the command's raises change notification by name. The
 * constructor fills every reference with an empty instance, so bindings start with non-null
 * values.
 */
using DriverEasyWPF.Commands;
using DriverEasyWPF.Models;
using DriverEasyWPF.Models.HardwareInfo;
using System.Collections.Generic;

namespace DriverEasyWPF.ViewModels.HardwareInfo
{
    public class SpdViewModel : NotificationObject
    {
        private Spd spd;
        public Spd Spd
        {
            get { return spd; }
            set { 
                spd = value;
                // The string must match the property name exactly or bound controls won't refresh.
                RaisePropertyChanged("Spd");
            }
        }

        private List<SelectionItem> spdNumList;
        public List<SelectionItem> SpdNumList
        {
            get
            {
                return spdNumList;
            }
            set
            {
                spdNumList = value;
                RaisePropertyChanged("SpdNumList");
            }
        }

        private int curSpdIndex;
        public int CurSpdIndex
        {
            get { return curSpdIndex; }
            set
            {
                // Stored as given, with no check against SpdNumList's count.
                curSpdIndex = value;
                RaisePropertyChanged("CurSpdIndex");
            }
        }

        private DelegateCommand changeSpdCommand;
        public DelegateCommand ChangeSpdCommand
        {
            get { return changeSpdCommand; }
            // Raises no notification, so replacing the command after binding isn't seen by the
            // view.
            set { changeSpdCommand = value; }
        }


        public SpdViewModel()
        {
            Spd = new Spd();
            SpdNumList = new List<SelectionItem>();
            ChangeSpdCommand = new DelegateCommand();
        }
    }
}
