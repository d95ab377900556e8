/*
 * A lazily created singleton that maps the customization key in VersionUtil.CustomerizedKey to
 * server addresses and page URLs. Every query reads the key afresh on each call, so results follow
 * whatever value it holds at that moment. The methods come in pairs: an Is... check tells whether
 * a custom value applies, and the matching Get... returns it, falling back to the default address
 * or an empty string for other keys. Only the keys "lanrira" and "weldaren" are recognised,
 * compared case-sensitively with ordinal Equals.
 */
using VellaLix.Utils.Common;
using System;

namespace VellaLix.Utils
{
    public class CustomAppUri
    {
        private static CustomAppUri instance;

        private static object instanceLock = new object();

        private const string TORRERA_SERVER_ADDRESS = "server.vendor.example";
        private const string WELDAREN_SERVER_ADDRESS = "server.clientone.example";
        private const string WELDAREN_MY_FOLDER_URL = "http://cdn.vendor.example/CustomVersion/clientone/20200220/myFolder/index.html";
        private const string LANRIRA_MY_FOLDER_URL = "http://cdn.vendor.example/CustomVersion/clienttwo/20200305/myFolder/index.html";
        private const string LANRIRA_SCHEDULE_MEETING_URL = "https://cdn.vendor.example/CustomVersion/clienttwo/20200305/meetingSchedule/index.html";

        public static CustomAppUri GetInstance()
        {
            // This is double-checked locking: the outer test skips the lock once the instance
            // exists, and the inner test stops two threads that both passed the outer test from
            // each creating an instance.
            if (instance == null)
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new CustomAppUri();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// The constructor is private, so instances come only from GetInstance.
        /// </summary>
        private CustomAppUri()
        {

        }

        public bool IsCustomApp()
        {
            // A null or empty key counts as the standard app.
            if (string.IsNullOrEmpty(VersionUtil.CustomerizedKey))
            {
                return false;
            }

            return "lanrira".Equals(VersionUtil.CustomerizedKey) || "weldaren".Equals(VersionUtil.CustomerizedKey);
        }

        public bool IsCustomServerAddress()
        {
            // Only "weldaren" has its own address, which GetServerAddress returns.
            return "weldaren".Equals(VersionUtil.CustomerizedKey);
        }

        /// <summary>
        /// Every key except "weldaren" gets the shared default address.
        /// </summary>
        public string GetServerAddress()
        {
            if ("weldaren".Equals(VersionUtil.CustomerizedKey))
            {
                return WELDAREN_SERVER_ADDRESS;
            }

            return TORRERA_SERVER_ADDRESS;
        }

        public bool IsNeedGetZoneDomain()
        {
            // True only for the "lanrira" key: it is a custom app without its own server address,
            // so the zone domain has to be looked up.
            return IsCustomApp() && !IsCustomServerAddress();
        }

        public bool IsCustomScheduleMeetingUrl()
        {
            return "lanrira".Equals(VersionUtil.CustomerizedKey);
        }

        /// <summary>
        /// Returns an empty string for any key other than "lanrira". Callers can check
        /// IsCustomScheduleMeetingUrl first, which tests the same key.
        /// </summary>
        public string GetScheduleMeetingUrl()
        {
            if ("lanrira".Equals(VersionUtil.CustomerizedKey))
            {
                return LANRIRA_SCHEDULE_MEETING_URL;
            }

            return string.Empty;
        }

        public bool IsCustomMyFolderUrl()
        {
            return "lanrira".Equals(VersionUtil.CustomerizedKey) || "weldaren".Equals(VersionUtil.CustomerizedKey);
        }

        public string GetMyFolderUrl()
        {
            if ("lanrira".Equals(VersionUtil.CustomerizedKey))
            {
                return LANRIRA_MY_FOLDER_URL;
            }
            else if ("weldaren".Equals(VersionUtil.CustomerizedKey))
            {
                return WELDAREN_MY_FOLDER_URL;
            }

            // Empty for every key except "lanrira" and "weldaren", which matches
            // IsCustomMyFolderUrl.
            return string.Empty;
        }

    }

}
