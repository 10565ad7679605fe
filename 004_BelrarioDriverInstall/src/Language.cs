using System.Globalization;
using System.Resources;

namespace Belrario.DriverInstall
{
    /// <summary>
    /// The program's messages, from Language.resx, in the language that About names where a translation is shipped.
    /// </summary>
    public class Language
    {
        private static Language _instance;
        private ResourceManager _resources = new ResourceManager("Belrario.DriverInstall.Language", typeof(Language).Assembly);
        private CultureInfo _culture = CultureInfo.InvariantCulture;

        private Language()
        {
            try
            {
                _culture = new CultureInfo(About.GetInstance().Language);
            }
            catch (System.Exception)
            {
            }
        }

        public static Language GetInstance()
        {
            if (_instance == null)
            {
                _instance = new Language();
            }
            return _instance;
        }

        public string GetString(string key)
        {
            return _resources.GetString(key, _culture);
        }
    }
}
