using System;
using System.Collections.Generic;
using VellaLix.Module.RestAPI;
using VellaLix.Service.GalvelioService.GalvelioEvent.SDKEvent;
using VellaLix.Service.Types;

namespace VellaLix.Service.GalvelioService.GalvelioEvent
{
    /// <summary>
    /// The results of the core service, each with its data. REST results are raised on a worker
    /// thread, store results on the thread that asked for them.
    /// </summary>
    public class GalvelioEvents
    {
        /// <summary>Every login's result: resp is the LoginResponse, or for a refusal the HttpResponse, an ErrorResponse or null.</summary>
        public event Action<RestAPIResults, object> OnLoginResult;
        /// <summary>userProfile, userInEnterprise, userDevice, securityKey, isTokenLogin, isThirdLogin.</summary>
        public event Action<UserProfile, bool, UserDevice, string, bool, bool> OnUserProfileChanged;
        /// <summary>A request was refused with 401.</summary>
        public event Action OnRestResponseWith401Error;
        public event Action<RestAPIResults> OnRestGetVerificationCodeResult;
        public event Action<RestAPIResults> OnRestVerifyVerificationCodeResult;
        public event Action<RestAPIResults> OnRestGetAnonymousVerficationCodeResult;
        public event Action<RestAPIResults> OnRestRegisterResult;
        public event Action<RestAPIResults> OnRestCheckRegisterFormatResult;
        /// <summary>enhance: new passwords must meet the enhanced rule.</summary>
        public event Action<bool, RestAPIResults> OnRestEnhancePasswordConfigResult;
        public event Action<LoginQRInfo, RestAPIResults> OnLoginQRinfoResult;
        public event Action<LoginQRstatus, RestAPIResults> OnLoginQRCodeStatus;
        /// <summary>The LDAPResponse JSON, or null when refused.</summary>
        public event Action<string, RestAPIResults> OnEnterpriseDomainResponse;
        public event Action<CallInfoType, CallUrlInfoResponse, RestAPIResults> OnRestCallUrlInfo;
        public event Action<AutonetTestServer, RestAPIResults> OnRestGetDefaultSite;

        /// <summary>The saved accounts, for the login history.</summary>
        public event Action<List<DBLoginUserInfo>> OnGetLoginUserListResult;
        /// <summary>The one account a token (LX) login logged in; its password is the protected user id.</summary>
        public event Action<DBLoginUserInfo> OnLoginUserResult;
        /// <summary>The QR-login config as saved after it changed.</summary>
        public event Action<DBQRloginConfig> OnUpdateQRloginConfig;
        /// <summary>The user id and that user's call records.</summary>
        public event Action<string, List<CallHistory>> OnGetCallRecordInfoListResult;

        public SDKEvents SDK { get; } = new SDKEvents();

        internal void LoginResult(RestAPIResults result, object resp) => OnLoginResult?.Invoke(result, resp);
        internal void UserProfileChanged(UserProfile profile, bool userInEnterprise, UserDevice device, string securityKey, bool isTokenLogin, bool isThirdLogin) => OnUserProfileChanged?.Invoke(profile, userInEnterprise, device, securityKey, isTokenLogin, isThirdLogin);
        internal void RestResponseWith401Error() => OnRestResponseWith401Error?.Invoke();
        internal void RestGetVerificationCodeResult(RestAPIResults result) => OnRestGetVerificationCodeResult?.Invoke(result);
        internal void RestVerifyVerificationCodeResult(RestAPIResults result) => OnRestVerifyVerificationCodeResult?.Invoke(result);
        internal void RestGetAnonymousVerficationCodeResult(RestAPIResults result) => OnRestGetAnonymousVerficationCodeResult?.Invoke(result);
        internal void RestRegisterResult(RestAPIResults result) => OnRestRegisterResult?.Invoke(result);
        internal void RestCheckRegisterFormatResult(RestAPIResults result) => OnRestCheckRegisterFormatResult?.Invoke(result);
        internal void RestEnhancePasswordConfigResult(bool enhance, RestAPIResults result) => OnRestEnhancePasswordConfigResult?.Invoke(enhance, result);
        internal void LoginQRinfoResult(LoginQRInfo info, RestAPIResults result) => OnLoginQRinfoResult?.Invoke(info, result);
        internal void LoginQRCodeStatus(LoginQRstatus status, RestAPIResults result) => OnLoginQRCodeStatus?.Invoke(status, result);
        internal void EnterpriseDomainResponse(string buf, RestAPIResults result) => OnEnterpriseDomainResponse?.Invoke(buf, result);
        internal void RestCallUrlInfo(CallInfoType type, CallUrlInfoResponse resp, RestAPIResults result) => OnRestCallUrlInfo?.Invoke(type, resp, result);
        internal void RestGetDefaultSite(AutonetTestServer server, RestAPIResults result) => OnRestGetDefaultSite?.Invoke(server, result);
        internal void GetLoginUserListResult(List<DBLoginUserInfo> users) => OnGetLoginUserListResult?.Invoke(users);
        internal void LoginUserResult(DBLoginUserInfo user) => OnLoginUserResult?.Invoke(user);
        internal void UpdateQRloginConfig(DBQRloginConfig config) => OnUpdateQRloginConfig?.Invoke(config);
        internal void GetCallRecordInfoListResult(string userId, List<CallHistory> records) => OnGetCallRecordInfoListResult?.Invoke(userId, records);
    }
}

namespace VellaLix.Service.GalvelioService.GalvelioEvent.SDKEvent
{
    /// <summary>The results of RestAPI's SDK requests (sdkGetUser, sdkGetConference).</summary>
    public class SDKEvents
    {
        public event Action<SDKUserResponse, RestAPIResults> OnRestSDKUserResponse;
        public event Action<SDKConferenceResponse, RestAPIResults> OnRestSDKConferenceResponse;

        internal void RestSDKUserResponse(SDKUserResponse resp, RestAPIResults result) => OnRestSDKUserResponse?.Invoke(resp, result);
        internal void RestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults result) => OnRestSDKConferenceResponse?.Invoke(resp, result);
    }
}
