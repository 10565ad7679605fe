/*
 * Holds one settable flag, IsShowRegisterButton, with no change notification.
 */
namespace DriverEasyWPF.Models
{
    public class DialogWindowResult
    {
        bool isShowRegisterButton;

        public bool IsShowRegisterButton
        {
            get { return isShowRegisterButton; }
            set { isShowRegisterButton = value; }
        }
    }
}
