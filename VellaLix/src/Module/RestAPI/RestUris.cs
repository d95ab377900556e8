/*
 * Turns a relative API path and optional query pairs into an absolute Uri under the REST root. The
 * server is chosen from a zone domain found by lookup, then a set server address, then the app's
 * default. Each getter names one endpoint and goes through Build, or through Secure when the call
 * needs the security key; several also put the user id, model or customer key into the query.
 * Callers fill that state, and ResetData clears the session part of it, so the same getter can
 * give a different Uri before and after a login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VellaLix.Service.Types;
using VellaLix.Utils;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Builds every REST address from the server address setting: https by default, or as given
    /// when the setting carries its own scheme and port ("http://127.0.0.1:8080"). Once a login
    /// has set them, the security key and user id go with the requests that need them.
    /// </summary>
    public partial class RestUris
    {
        private const string ApiPath = "/api/rest/v3/";

        private readonly WinDeviceType mDeviceType;
        /// <summary>
        /// Wins over ServerAddress in BaseAddress; SetServerAddress and ResetData clear it, so a
        /// newly set address or a new session does not keep an old zone domain.
        /// </summary>
        private string mDomainServerAddress;
        private string mCustomerKey;
        private WinXYSDK.CallStateChangedInfoManaged mCallInfo;

        /// <summary>
        /// Added by Secure to each secured query; while empty, the pair is still sent as
        /// "securityKey=" with no value.
        /// </summary>
        public string mSecureKey = string.Empty;
        /// <summary>
        /// -1 after ResetData; the call-history and conflict queries send it as it is, e.g.
        /// userId=-1.
        /// </summary>
        public long userid = -1;
        /// <summary>
        /// An empty model is still sent by getDeviceConfig, because Build drops only null values.
        /// </summary>
        public string model = string.Empty;
        public bool isRalvozoLogin;

        public RestUris(WinDeviceType deviceType)
        {
            mDeviceType = deviceType;
        }

        public DBAddressInfo ServerAddress { get; private set; }

        /// <summary>
        /// Clears only the session state: the customer key, model, isRalvozoLogin and ServerAddress
        /// are kept, so the next login goes to the same server.
        /// </summary>
        public void ResetData()
        {
            mSecureKey = string.Empty;
            userid = -1;
            mDomainServerAddress = null;
            mCallInfo = null;
        }

        public void UpdateCallInfo(WinXYSDK.CallStateChangedInfoManaged callInfo)
        {
            mCallInfo = callInfo;
        }

        public void SetServerAddress(DBAddressInfo address)
        {
            ServerAddress = address;
            mDomainServerAddress = null;
        }

        /// <summary>The zone domain that a lookup found; it takes the place of the set address.</summary>
        public void SetDomainServerAddress(string address)
        {
            mDomainServerAddress = address;
        }

        public void SetCustomerKey(string customerKey)
        {
            mCustomerKey = customerKey;
        }

        public bool IsNeedQueryZoneDomain()
        {
            return CustomAppUri.GetInstance().IsNeedGetZoneDomain();
        }

        /// <summary>The root address of the server, e.g. "https://server.vendor.example".</summary>
        public string BaseAddress
        {
            get
            {
                // The first non-empty value wins: the zone domain, then the set DB address, then
                // CustomAppUri's server address.
                string address = !string.IsNullOrEmpty(mDomainServerAddress) ? mDomainServerAddress
                    : !string.IsNullOrEmpty(ServerAddress?.mServerAddress) ? ServerAddress.mServerAddress
                    : CustomAppUri.GetInstance().GetServerAddress();
                // " server.example.com/ " becomes "server.example.com", so joining it with ApiPath
                // gives a single slash.
                address = address.Trim().TrimEnd('/');
                return address.Contains("://") ? address : "https://" + address;
            }
        }

        /// <summary>path below the API root; query pairs with a null value are left out.</summary>
        public Uri Build(string path, params string[] query)
        {
            var pairs = new List<string>();
            // query is read as key, value pairs; an odd trailing key has no value, and the i + 1
            // bound skips it.
            for (int i = 0; i + 1 < query.Length; i += 2)
            {
                // A null value drops its pair, which is how optional parameters are left out; an
                // empty string is kept as "key=". Only values are escaped, not keys.
                if (query[i + 1] != null)
                    pairs.Add(query[i] + "=" + Uri.EscapeDataString(query[i + 1]));
            }
            return new Uri(BaseAddress + ApiPath + path + (pairs.Count > 0 ? "?" + string.Join("&", pairs) : ""));
        }

        /// <summary>Like Build, with the security key of the logged-in user added.</summary>
        public Uri Secure(string path, params string[] query)
        {
            // The key goes after the caller's pairs, and ?? keeps Build from dropping it:
            // Secure("device/list") with key k gives ".../device/list?securityKey=k".
            return Build(path, query.Concat(new[] { "securityKey", mSecureKey ?? string.Empty }).ToArray());
        }

        /// <summary>
        /// Escapes one path segment, so a "/" in the value becomes %2F rather than a new segment;
        /// null gives an empty segment, e.g. "login/qrcode//status".
        /// </summary>
        private static string Path(string value) => Uri.EscapeDataString(value ?? string.Empty);

        // login and account
        public Uri getPublicKey() => Build("login/publickey");
        public Uri getLoginType(string account, string serverAddress) => Build("login/type", "account", account, "server", serverAddress);
        /// <summary>
        /// The customerKey pair is left out while no key has been set.
        /// </summary>
        public Uri getLogin(bool encrypt) => Build(encrypt ? "login/encrypt" : "login", "customerKey", mCustomerKey);
        public Uri getAnonymousLoginUrl() => Build("login/anonymous");
        public Uri getLogout() => Secure("logout");
        public Uri getZoneDomain() => Build("zone/domain");
        public Uri getDefaultServerConfig(string keyType) => Build("config/default", "keyType", keyType);
        public Uri getThirdPlatform() => Build("third/platforms");

        // after login
        public Uri getBaseInfo() => Secure("user/baseinfo");
        public Uri getMakeCallBaseInfo() => Secure("call/baseinfo");
        public Uri getContactVersion() => Secure("contact/version");
        public Uri getServerConfig() => Secure("config/server");
        public Uri getMultiConfig(string identity, long configTime) => Secure("config/multi", "account", identity, "time", configTime.ToString());
        public Uri getDeviceConfig() => Secure("device/config", "model", model);
        public Uri getDeviceList() => Secure("device/list");
        public Uri getCloudMeetingList(int page) => Secure("meeting/cloud", "page", page.ToString());

        // SDK
        public Uri getSDKLogout() => Secure("sdk/logout");
        /// <summary>
        /// Built without the security key, unlike the SDK logout and conference addresses; a null
        /// displayName or extUserId is left out.
        /// </summary>
        public Uri getSDKUser(string extId, string displayName, string extUserId) => Build("sdk/" + Path(extId) + "/user", "displayName", displayName, "extUserId", extUserId);
        public Uri getSDKLoginSN(string extId) => Build("sdk/" + Path(extId) + "/login/sn");
        public Uri getSDKActivateSN() => Build("sdk/device/activate");
        public Uri getSDKConference(string extId) => Secure("sdk/" + Path(extId) + "/conference");
        public Uri getDefaultSite(string callUrl) => Build("site/default", "callUrl", callUrl);

        // meetings
        public Uri getAnonymousCallUriInfo(string shareCode) => Build("calluri/anonymous/" + Path(shareCode));
        /// <summary>number is already URL-encoded by the caller, so it goes into the path as it is.</summary>
        public Uri getCallUriInfo(string number, string password) => Secure("calluri/number/" + number, "password", string.IsNullOrEmpty(password) ? null : password);
        public Uri getCallUriInfoWithUserId(string userId) => Secure("calluri/user/" + Path(userId));
        public Uri getIncomingCallUriInfo(string callUrl) => Secure("calluri/incoming", "callUrl", callUrl);
        public Uri getSoftSignUri() => Secure("meeting/sign");
        public Uri getCloudMettingRoomConfig(string number) => Secure("meetingroom/" + Path(number) + "/config");
        public Uri getAiUserInfo() => Secure("ai/user");
        public Uri getAiUserProfile(int userId) => Secure("ai/user/" + userId + "/profile");
        public Uri GetFaceSignUrl() => Secure("ai/facesign");
        public Uri getVoteUrl() => Secure("vote/shorturl");
        public Uri getShareConference(string number) => Secure("meeting/" + Path(number) + "/share");
        public Uri getValidatePwd() => Secure("meeting/password/validate");
        public Uri getRecordAuthorUrl(string number) => Secure("record/" + Path(number) + "/author");
        public Uri getChargeStorageUrl(string recordingUrl) => Secure("record/storage", "recordingUrl", recordingUrl);
        public Uri getHandsUpUrl(string number) => Secure("meeting/" + Path(number) + "/handsup");
        public Uri getHandsDownUrl(string number) => Secure("meeting/" + Path(number) + "/handsdown");
        public Uri getEndSpeakingUrl(string number) => Secure("meeting/" + Path(number) + "/endspeaking");
        public Uri getOnlyScheduledCallUrl(string number) => Secure("meetingroom/" + Path(number) + "/scheduled");
        /// <summary>
        /// getCallHistoryUrl and GetCallhistoryEx build the same address.
        /// </summary>
        public Uri getCallHistoryUrl() => Secure("callhistory", "userId", userid.ToString());
        public Uri GetCallhistoryEx() => Secure("callhistory", "userId", userid.ToString());
        public Uri GetEndMeetingUrl(string meetingId, string callUri, string number) => Secure("meeting/end", "meetingId", meetingId, "callUri", callUri, "number", number);
        public Uri GetFraudKeysUri() => Secure("fraud/keys");
        public Uri GetCheckIfHostUri(string userId, string number, string scheduledMeetingId) => Secure("meeting/" + Path(number) + "/host", "userId", userId, "scheduledMeetingId", scheduledMeetingId);
        public Uri GetMeetingConflictInfoUri() => Secure("meeting/conflict", "userId", userid.ToString());
        public Uri getFinishConflictConferenceUrl() => Secure("meeting/conflict/finish");
    }
}
