using System;
using System.Windows;

namespace FenmeVex.Service
{
    /// <summary>
    /// The language of the program's text; its resources are English.
    /// </summary>
    public class LanguageService
    {
        private static readonly Lazy<LanguageService> Lazy = new Lazy<LanguageService>(() => new LanguageService());

        public static LanguageService GetService()
        {
            return Lazy.Value;
        }

        private LanguageService()
        {
        }

        public string currentErrorLanguage { get; } = "en";

        public bool IsEnglish()
        {
            return currentErrorLanguage == "en";
        }

        /// <summary>The index of China (+86) in CountryCodes, the default country code; 0 if missing.</summary>
        public int GetSimplifiedChineseCountryCodeIndex()
        {
            string[] list = (string[])Application.Current.FindResource("CountryCodes");
            return Math.Max(0, Array.FindIndex(list, item => item.StartsWith("+86,")));
        }
    }
}
