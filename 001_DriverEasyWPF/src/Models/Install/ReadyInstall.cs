
/*
 * An empty class whose only member is a constructor that does nothing.
 */
namespace DriverEasyWPF.Models.Install
{
    public class ReadyInstall
    {
        public ReadyInstall()
        {
        }
    }
}
