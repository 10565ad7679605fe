using System;
using System.IO;
using System.Windows;
using Belrario.Driver.Core.Domain;

namespace DriverEasyWPF
{
    /// <summary>
    /// The program's texts in one language: a ResourceDictionary of strings in src/Languages/, one file
    /// per language name ("en", "de" ...). A key that the current language lacks is looked up in
    /// English, and a key that English lacks too is shown as it is.
    /// </summary>
    public class Language
    {
        public static readonly string DEFAULT_LANGUAGE = "en";

        private static Language language;

        private ResourceDictionary defaultRd;

        public string CurLangName { get; private set; }

        public ResourceDictionary LangRd { get; private set; }

        private Language()
        {
            defaultRd = Load(DEFAULT_LANGUAGE);
        }

        /// <summary>
        /// The shared instance, first set to the language saved in the settings.
        /// </summary>
        public static Language GetInstance()
        {
            if (language == null)
            {
                language = new Language();
                language.SetLanguage(Settings.GetInstance().Language);
            }
            return language;
        }

        /// <summary>
        /// Switches to the texts of langName; a language with no texts falls back to English.
        /// </summary>
        public void SetLanguage(string langName)
        {
            ResourceDictionary rd = string.IsNullOrEmpty(langName) ? null : Load(langName);
            if (rd == null)
            {
                langName = DEFAULT_LANGUAGE;
                rd = defaultRd;
            }
            CurLangName = langName;
            LangRd = rd;
        }

        /// <summary>
        /// Whether the texts of langName ship with the program.
        /// </summary>
        public static bool HasTexts(string langName)
        {
            return Load(langName) != null;
        }

        public string GetInfoByKey(string key)
        {
            if (LangRd.Contains(key))
            {
                return LangRd[key].ToString();
            }
            return UseDefaultLanguage(key);
        }

        public string UseDefaultLanguage(string key)
        {
            if (defaultRd.Contains(key))
            {
                return defaultRd[key].ToString();
            }
            return key;
        }

        private static ResourceDictionary Load(string langName)
        {
            try
            {
                return (ResourceDictionary)Application.LoadComponent(new Uri("/DriverEasyWPF;component/src/Languages/" + langName + ".xaml", UriKind.Relative));
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
