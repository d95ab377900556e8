using System.Configuration;
using System.Reflection;

namespace VellaLix.Utils
{
    /// <summary>
    /// Edition and version of this build. The edition settings come from the program's App.config
    /// appSettings (CustomerizedKey, PasswordEnhancementMode, PrivateCloud).
    /// </summary>
    public static class VersionUtil
    {
        public const string DefaultCustomerizedKey = "torrera";

        /// <summary>The edition key; "torrera" when the setting is missing or empty, never null.</summary>
        public static string CustomerizedKey
        {
            get
            {
                string key = ConfigurationManager.AppSettings["CustomerizedKey"];
                return string.IsNullOrEmpty(key) ? DefaultCustomerizedKey : key;
            }
        }

        public static bool PasswordEnhancementMode => GetBool("PasswordEnhancementMode");

        public static bool IsPrivateCloudVersion() => GetBool("PrivateCloud");

        public static string getSoftwareVersion()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();
        }

        /// <summary>The version without its revision part, e.g. "3.2.1".</summary>
        public static string GetDisplayVersion()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString(3);
        }

        private static bool GetBool(string key)
        {
            bool.TryParse(ConfigurationManager.AppSettings[key], out bool value);
            return value;
        }
    }
}
