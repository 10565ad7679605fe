/*
 * Holds a language string, a product name and a form reference in one shared instance that is
 * created on first use and reached through GetInstance, so all callers read and write the same
 * values.
 */
using System.Windows.Forms;
namespace Belrario.DriverInstall
{
    public class About
    {
        private static About _instance;
        private string _language;
        private string _productName;

        private Form _firstWindows;

        /// <summary>
        /// The constructor is private, so GetInstance is the only way to obtain the object.
        /// </summary>
        private About()
        {
        }

        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }

        public string ProductName
        {
            get { return _productName; }
            set { _productName = value; }
        }

        public static About GetInstance()
        {
            // The first call creates the instance, and later calls return that same one.
            if (_instance == null)
            {
                _instance = new About();
            }
            return _instance;
        }

        /// <summary>
        /// Nothing here assigns this, so it stays null until a caller sets it.
        /// </summary>
        public Form FirstWindows
        {
            get { return _firstWindows; }
            set { _firstWindows = value; }
        }
    }
}
