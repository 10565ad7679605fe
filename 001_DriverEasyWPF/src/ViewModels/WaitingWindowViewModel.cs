/*
 * Content ignores the stored text except for one exact match: the activating message selects the
 * ActivatingWait entry from Language, any other value the PleaseWait entry, so setting other text
 * only raises notification.
 */
using System;

namespace DriverEasyWPF.ViewModels
{
    public class WaitingWindowViewModel : NotificationObject
    {
        private string _content = "Please wait...";
        public string Content 
        { 
            get 
            {
                if (_content.Equals("Activating, please wait..."))
                {
                    return Language.GetInstance().GetInfoByKey("ActivatingWait");
                }
                else
                {
                    return Language.GetInstance().GetInfoByKey("PleaseWait");
                }
            }
            set 
            {
                _content = value;
                RaisePropertyChanged("Content");
            }
        }
    }
}
