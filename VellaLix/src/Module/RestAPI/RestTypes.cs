/*
 * Declares the callback contract through which RestAPI reports REST results to its owner, and the
 * request and response shapes it turns into and reads from JSON with JsonUtil. RestAPI builds a
 * request object, partly from state it keeps, such as the device SN of LoginAssistantRequest, and
 * sends it as the JSON body. It parses the answer into one of the response types and passes that
 * to an IRestAPICallBacks method together with a RestAPIResults value.
 */
using System;
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    /// <summary>The REST results that RestAPI hands to its owner.</summary>
    public interface IRestAPICallBacks
    {
        void onRestResponseWith401Error();

        /// <summary>resp is a LoginResponse, the refused HttpResponse, an ErrorResponse or null.</summary>
        void onRestLoginResult(object resp, RestAPIResults result);

        void onRestUserProfileChanged(UserProfile userProfile, bool userInEnterprise, UserDevice userDevice, string securityKey, bool isTokenLogin, bool isThirdLogin);

        void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse resp, RestAPIResults result);

        void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults result);

        void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults result);

        void onRestGetDefaultSite(AutonetTestServer server, RestAPIResults result);

        /// <summary>
        /// Both the register and the forgot-password code requests report here; a login-code
        /// request reports to onRestGetAnonymousVerficationCodeResult instead.
        /// </summary>
        void onRestGetVerificationCodeResult(RestAPIResults result);

        void onRestVerifyVerificationCodeResult(RestAPIResults result);

        void onRestGetAnonymousVerficationCodeResult(RestAPIResults result);

        /// <summary>
        /// From restRegisterAccountCode, E_403_3080_InvalidPassword arrives here already renamed
        /// E_CHARACTER_ILLEGAL.
        /// </summary>
        void onRestRegisterResult(RestAPIResults result);

        void onRestCheckRegisterFormatResult(RestAPIResults result);

        /// <summary>enhance: new passwords must meet the enhanced rule.</summary>
        void onRestEnhancePasswordConfigResult(bool enhance, RestAPIResults result);

        /// <summary>
        /// info is null when the result is not NoError or the body did not parse; a non-null info
        /// also replaces the kept QR login request.
        /// </summary>
        void onRestLoginQRInfoResult(LoginQRInfo info, RestAPIResults result);

        /// <summary>
        /// status is null unless the result is NoError; the query uses the qrCodeId kept from the
        /// last successful getLoginQRInfo.
        /// </summary>
        void onRestLoginQRCodeStatus(LoginQRstatus status, RestAPIResults result);

        /// <summary>buf is the LDAPResponse JSON, or null when refused.</summary>
        void onRestEnterpriseDomainResponse(string buf, RestAPIResults result);
    }

    public enum CallInfoType
    {
        ANONYMOUS,
    }

    public class LoginRequest
    {
        public string account { get; set; }
        public string password { get; set; }
        public string deviceSn { get; set; }
        public int deviceType { get; set; }
        public string model { get; set; }
        public string deviceDisplayName { get; set; }
        public bool enhancePassword { get; set; }
        public string pubKey { get; set; }
    }

    /// <summary>
    /// Parsed from a successful login body by handleAccountLoginResponse, then applied by
    /// handleLoginSuccessResponse; if either step throws, the login is reported as ServerError.
    /// </summary>
    public class LoginResponse
    {
        /// <summary>
        /// Overwritten after parsing with the identity passed in, or with userProfile.userId when
        /// that is null: a code login for phone 5551234 gets "5551234", while QR, scan and
        /// third-party logins, which pass null, get the server's user id, or null without a
        /// userProfile.
        /// </summary>
        public string indentity { get; set; }
        public string securityKey { get; set; }
        public UserProfile userProfile { get; set; }
        public UserDevice userDevice { get; set; }
        public string callUri { get; set; }
        public long enterpriseSecurityConfigTimeMillis { get; set; }
        public bool userInEnterprise { get; set; }
        public bool initPassword { get; set; }
        /// <summary>Sent with a QR or automatic scan login: the tickets for the next automatic scan login.</summary>
        public ScanLoginTickets tickets { get; set; }
    }

    /// <summary>
    /// GetBaseInfo replaces the kept profile only when parsing yields an object; a refused request
    /// or empty body leaves the old one.
    /// </summary>
    public class UserProfile
    {
        public long id { get; set; }
        public string userId { get; set; }
        public string displayName { get; set; }
    }

    public class UserDevice
    {
        public long id { get; set; }
    }

    public class TokenLoginResponse
    {
        public LoginResponse data { get; set; }
    }

    public class ErrorResponse : RestAPIExecptionResponse
    {
        public string userMessage { get; set; }
    }

    public class RestAPIExecptionResponse
    {
        public int errorCode { get; set; }
        public RestAPIExecptionDetail detail { get; set; }
    }

    public class RestAPIExecptionDetail
    {
        public string account { get; set; }
    }

    /// <summary>
    /// Its deviceSn is copied into the code, register-and-login, QR, token and third-party login
    /// requests, and the object itself is the body of the request for a new QR code.
    /// </summary>
    public class LoginAssistantRequest
    {
        public string deviceSn { get; set; }
    }

    public class ThirdLoginRequest
    {
        public string platformCode { get; set; }
        public string code { get; set; }
        public string personId { get; set; }
        public string deviceSn { get; set; }
    }

    /// <summary>
    /// Built from a parsed LoginQRInfo; it supplies the id for status polling and is the PUT body
    /// of QRLogin.
    /// </summary>
    public class QrCodeLoginRequest
    {
        public string qrCodeId { get; set; }
        public string deviceSn { get; set; }
    }

    public class LXLoginRequest
    {
        public string loginToken { get; set; }
        public string loginPath { get; set; }
        public string deviceSn { get; set; }
    }

    /// <summary>The tickets a confirmed QR login leaves for the next automatic scan login.</summary>
    public class ScanLoginTickets
    {
        public string accessTicket { get; set; }
        public string refreshTicket { get; set; }
    }

    /// <summary>
    /// RestRegisterAndLoginSetInfo copies phone and verifyCode from the kept instance, so it has to
    /// follow restVerifyCodeLogin for the same phone.
    /// </summary>
    public class PhoneLoginRequest
    {
        public string phone { get; set; }
        public string verifyCode { get; set; }
        public string deviceSn { get; set; }
        public string deviceDisplayName { get; set; }
    }

    public class PhoneRegisterAndLoginRequest
    {
        public string phone { get; set; }
        public string verifyCode { get; set; }
        public string displayName { get; set; }
        public string password { get; set; }
        public string deviceSn { get; set; }
        public string deviceDisplayName { get; set; }
    }

    /// <summary>purpose: "register", "forgot" or "login" when a code is asked for; verifyCode when one is checked.</summary>
    public class VerifyCodeRequest
    {
        public string phone { get; set; }
        public string purpose { get; set; }
        public string verifyCode { get; set; }
    }

    public class RegisterRequest
    {
        public string account { get; set; }
        public string name { get; set; }
        public string password { get; set; }
        public string email { get; set; }
        public string verifyCode { get; set; }
    }

    /// <summary>type 0: value is a Base64 email address.</summary>
    public class RegisterFormatRequest
    {
        public int type { get; set; }
        public string value { get; set; }
    }

    /// <summary>An empty oldPassword with a verifyCode resets a forgotten password.</summary>
    public class ChangePasswordRequest
    {
        public string account { get; set; }
        public string oldPassword { get; set; }
        public string newPassword { get; set; }
        public string verifyCode { get; set; }
    }

    /// <summary>
    /// When the request is refused or the body is empty, the callback's enhance is false.
    /// </summary>
    public class EnhancePasswordConfigResponse
    {
        public bool enhancePassword { get; set; }
    }

    public class ZoneDomainRequest
    {
        /// <summary>
        /// The WinDeviceType member name (its ToString), not a number as in
        /// LoginRequest.deviceType.
        /// </summary>
        public string deviceType { get; set; }
        public string account { get; set; }
    }

    public class ZoneDomainResponse
    {
        /// <summary>
        /// A non-empty domain becomes RestUris' domain server address, which then takes precedence
        /// over the set address in every later Build.
        /// </summary>
        public string domain { get; set; }
    }

    public class SDKConferenceRequest
    {
        public string title { get; set; }
        public string password { get; set; }
    }

    public class SDKConferenceResponse
    {
        public string meetingNumber { get; set; }
        public string title { get; set; }
        public string password { get; set; }
    }

    public class SDKUserResponse
    {
        public long id { get; set; }
        public string extUserId { get; set; }
        public string displayName { get; set; }
    }

    public class AutonetTestServer
    {
        public string siteName { get; set; }
        public string host { get; set; }
        public int port { get; set; }
    }

    public class CallUrlInfoResponse
    {
        public string callNumber { get; set; }
        public string callUrl { get; set; }
        public string displayName { get; set; }
        public string deviceType { get; set; }
        public bool needPassword { get; set; }
    }

    public class LoginQRInfo
    {
        public string qrCodeId { get; set; }
        public string content { get; set; }
        public int expires { get; set; }
        public DateTime? storedTime { get; set; }
        public int storeDuration { get; set; }
    }

    /// <summary>code: 201 waiting for a scan, 202 scanned, 203 expired, 204 confirmed on the phone, 205 cancelled.</summary>
    public class LoginQRstatus
    {
        public int code { get; set; }
    }

    public class ThirdPlatform
    {
        public string platformCode { get; set; }
        public string platformName { get; set; }
        public string url { get; set; }
    }

    public class ThirdPlatformResponse
    {
        public List<ThirdPlatform> data { get; set; }
    }

    public class LDAPResponse
    {
        public LDAPDomain data { get; set; }
    }

    public class LDAPDomain
    {
        public string returnUrl { get; set; }
        public string domain { get; set; }
    }
}
