/*
 * Sits between the UI and the REST layer: requests go straight to the RestAPI it owns, and RestAPI
 * reports back through the IRestAPICallBacks methods here, each of which raises the matching event
 * on the single GalvelioEvents object. Store reads either return their value directly or, for
 * login users and call records, are raised as events too. Login is the one flow with state.
 * restLogin and LXLogin mark their request in mReplayedLogin and mLxLogin, and onRestLoginResult
 * reads and clears both. It also keeps an accepted new login in mFreshLogin, which the next
 * dbUpdateLoginUser takes and may save for auto-login. So a login result must arrive before its
 * account is saved, or nothing is kept for auto-login.
 */
using System;
using VellaLix.Module.DataCenter;
using VellaLix.Module.RestAPI;
using VellaLix.Service.GalvelioService.GalvelioEvent;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using VellaLix.Utils;

namespace VellaLix.Service.GalvelioService
{
    using RestAPI = VellaLix.Module.RestAPI.RestAPI;

    /// <summary>
    /// The core service: it owns the RestAPI and the local store, and raises each result as an
    /// event of AccessEvents().
    /// </summary>
    public class GalvelioService : IGalvelioService, IRestAPICallBacks
    {
        /// <summary>
        /// Named after GalvelioService itself, so its lines can be told apart from those of the
        /// shared VellaLix logger in Log.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IDatabaseMgr mDbMgr;
        private readonly RestAPI mRestAPI;
        /// <summary>
        /// One event hub for the service's whole lifetime; AccessEvents always hands out this same
        /// instance.
        /// </summary>
        private readonly GalvelioEvents mEvents = new GalvelioEvents();
        /// <summary>The saved response that restLogin replays, if any.</summary>
        private LoginResponse mReplayedLogin;
        /// <summary>A login the server just accepted, kept until the account it was for is saved.</summary>
        private LoginResponse mFreshLogin;
        /// <summary>
        /// Set by LXLogin and cleared by every onRestLoginResult, so only the next login result
        /// after an LXLogin call raises a LoginUserResult.
        /// </summary>
        private bool mLxLogin;

        /// <summary>The server address comes from the store.</summary>
        public GalvelioService(IDatabaseMgr dbMgr)
        {
            mDbMgr = dbMgr;
            // Passes itself as the callback target, so the onRest methods below are how RestAPI
            // hands back its results; the device type is fixed to PC_CLIENT.
            mRestAPI = new RestAPI(this, dbMgr, WinDeviceType.PC_CLIENT);
            // The address is read from the store once, here; a later change in the store does not
            // reach the RestAPI through this class.
            mRestAPI.setServerAddress(dbMgr.dbGetServerAddress());
        }

        public IDatabaseMgr DatabaseMgr => mDbMgr;

        public RestAPI RestApi => mRestAPI;

        public GalvelioEvents AccessEvents() => mEvents;

        public InitRestAPI InitAPI() => mRestAPI.InitAPI;

        public void restLogin(string account, string password, LoginResponse lastResponse)
        {
            // Kept before the request so that onRestLoginResult can tell a reply carrying this
            // very object from a fresh login.
            mReplayedLogin = lastResponse;
            mRestAPI.Login(account, password, lastResponse);
        }

        public void restAnonymousLogin(string displayName) => mRestAPI.anonymousLogin(displayName);

        public void LXLogin(string loginToken, string loginPath)
        {
            // Set before the request is made, so the flag is already in place when
            // onRestLoginResult runs.
            mLxLogin = true;
            mRestAPI.LXLogin(loginToken, loginPath);
        }

        public void restThirdLogin(string platformType, string code, string personId) => mRestAPI.ThirdLogin(platformType, code, personId);

        public void getLoginQRInfo() => mRestAPI.getLoginQRInfo();

        public void getLoginQRcodeStatus() => mRestAPI.getLoginQRcodeStatus();

        public void QRLogin() => mRestAPI.QRLogin();

        public void RestCheckAutoScanLogin(ScanLoginTickets tickets) => mRestAPI.RestCheckAutoScanLogin(tickets);

        public void restVerficationCode(string account, bool isRegister) => mRestAPI.restVerficationCode(account, isRegister);

        public void restVerifyVerficationCode(string phone, string code) => mRestAPI.restVerifyVerficationCode(phone, code);

        public void restAnonymousVerficationCode(string phone, bool isRegister) => mRestAPI.restAnonymousVerficationCode(phone, isRegister);

        public void restVerifyCodeLogin(string phone, string code, string deviceDisplayName) => mRestAPI.restVerifyCodeLogin(phone, code, deviceDisplayName);

        public void restRegisterAccountCode(string account, string name, string password, string email, string verificationCode)
            => mRestAPI.restRegisterAccountCode(account, name, password, email, verificationCode);

        public void restCheckRegisterFormat(int type, string base64Value) => mRestAPI.restCheckRegisterFormat(type, base64Value);

        public void RestRegisterAndLoginSetInfo(string displayName, string password, string deviceDisplayName)
            => mRestAPI.RestRegisterAndLoginSetInfo(displayName, password, deviceDisplayName);

        public void restEnhancePasswordConfig(string account) => mRestAPI.restEnhancePasswordConfig(account);

        public void getLdapEnterpriseDomain(string domain) => mRestAPI.getLdapEnterpriseDomain(domain);

        /// <summary>
        /// Returns the domain directly, unlike dbGetLoginUser and dbGetCallRecordInfoList, which
        /// answer by raising an event.
        /// </summary>
        public DBEnterpriseDomain getEnterpriseDomain() => mDbMgr.getEnterpriseDomain();

        public void dbUpdateEnterpriseDomain(DBEnterpriseDomain domain) => mDbMgr.dbUpdateEnterpriseDomain(domain);

        /// <summary>Raises the saved accounts; userId is the account the caller is about.</summary>
        public void dbGetLoginUser(string userId)
        {
            // userId is only logged, in the form LogUtil.Base64Log gives it; the whole saved list
            // is raised whatever its value.
            log.Info("dbGetLoginUser " + LogUtil.Base64Log(userId));
            mEvents.GetLoginUserListResult(mDbMgr.dbGetLoginUserList());
        }

        /// <summary>
        /// Saves the account. When the first account saved after a new login is the one that
        /// logged in (its name is the login's identity, or, for a token or QR entry, its password
        /// is the user id), with auto-login and a stored password, the login is saved for it too,
        /// found later by the account and its protected password (getUserAutoLoginInfo).
        /// </summary>
        public void dbUpdateLoginUser(DBLoginUserInfo user)
        {
            mDbMgr.dbUpdateLoginUser(user);
            // Takes the pending login and clears it in one atomic step, so it is offered to one
            // save only; if this account does not match, the login is dropped and not kept for a
            // later save.
            LoginResponse login = System.Threading.Interlocked.Exchange(ref mFreshLogin, null);
            // The first test matches a password login, whose account name is the login's
            // indentity. The second matches the entry that onRestLoginResult raises after LXLogin,
            // whose password is the protected userProfile.userId.
            if (login != null && user.autoLogin && user.storePassword
                && (user.userID == login.indentity || user.password == PasswordProtection.protect(login.userProfile?.userId)))
            {
                // The JSON round trip makes a separate copy, so protecting securityKey leaves
                // unchanged the login object already raised through LoginResult.
                var saved = JsonUtil.toObject<LoginResponse>(JsonUtil.toJson(login));
                saved.securityKey = PasswordProtection.protect(saved.securityKey);
                // Stored with the account and its password as saved, the same pair that
                // getUserAutoLoginInfo is later called with; startTime is local time.
                mDbMgr.dbUpdateUserAutoLoginInfo(new DBUserAutoLoginInfo
                {
                    userID = user.userID,
                    password = user.password,
                    loginResponseInfo = JsonUtil.toJson(saved),
                    startTime = DateTime.Now,
                });
            }
        }

        public void dbDeleteLoginUser(string userId) => mDbMgr.dbDeleteLoginUser(userId);

        public void dbClearAllLoginUser() => mDbMgr.dbClearAllLoginUser();

        public string dbGetQRloginConfig() => mDbMgr.dbGetQRloginConfig();

        public void dbUpdateProxyInfo(string json) => mDbMgr.dbUpdateProxyInfo(json);

        public void dbGetCallRecordInfoList(string userId) => mEvents.GetCallRecordInfoListResult(userId, mDbMgr.dbGetCallRecordInfoList(userId));

        /// <summary>
        /// protectedPwd must be in the same form as DBLoginUserInfo.password had when
        /// dbUpdateLoginUser saved the auto-login entry.
        /// </summary>
        public DBUserAutoLoginInfo getUserAutoLoginInfo(string user, string protectedPwd) => mDbMgr.getUserAutoLoginInfo(user, protectedPwd);

        /// <summary>
        /// A new login (not a replayed one) is kept for dbUpdateLoginUser; tickets sent with it go
        /// to the QR-login config; a token login also raises its one account.
        /// </summary>
        public void onRestLoginResult(object resp, RestAPIResults result)
        {
            // A failed result, or a resp that is not a LoginResponse, skips the store and state
            // updates but still reaches LoginResult below.
            var response = resp as LoginResponse;
            if (result == RestAPIResults.NoError && response != null)
            {
                // Compared by reference: only the very object restLogin was given counts as
                // replayed, so an equal copy is kept as fresh.
                if (!ReferenceEquals(response, mReplayedLogin))
                {
                    // Overwrites any login still waiting, so only the latest accepted login can be
                    // saved for auto-login.
                    mFreshLogin = response;
                }
                if (response.tickets != null)
                {
                    // Only the tickets of the stored config are replaced and its other fields are
                    // kept; with no stored config, toObject gives null and a new config is
                    // started.
                    var config = JsonUtil.toObject<DBQRloginConfig>(mDbMgr.dbGetQRloginConfig()) ?? new DBQRloginConfig();
                    config.tickets = response.tickets;
                    mDbMgr.dbUpdateQRloginConfig(config);
                    mEvents.UpdateQRloginConfig(config);
                }
                if (mLxLogin)
                {
                    // userID is the display name and password the protected user id, the pair that
                    // dbUpdateLoginUser's second test recognises when this entry is saved back.
                    mEvents.LoginUserResult(new DBLoginUserInfo
                    {
                        userID = response.userProfile?.displayName,
                        password = PasswordProtection.protect(response.userProfile?.userId),
                        storePassword = true,
                        date = DateTime.Now.Ticks,
                    });
                }
            }
            // Cleared on every result, failed ones too, so neither flag carries over to the next
            // login.
            mLxLogin = false;
            mReplayedLogin = null;
            // Raised last, after the store and QR config are updated, so subscribers already see
            // the new values.
            mEvents.LoginResult(result, resp);
        }

        /// <summary>
        /// This and the onRest methods after it pass RestAPI's arguments unchanged to the matching
        /// event; the SDK results go to the SDK group of events.
        /// </summary>
        public void onRestResponseWith401Error() => mEvents.RestResponseWith401Error();

        public void onRestUserProfileChanged(UserProfile userProfile, bool userInEnterprise, UserDevice userDevice, string securityKey, bool isTokenLogin, bool isThirdLogin)
            => mEvents.UserProfileChanged(userProfile, userInEnterprise, userDevice, securityKey, isTokenLogin, isThirdLogin);

        public void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse resp, RestAPIResults result) => mEvents.RestCallUrlInfo(type, resp, result);

        public void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults result) => mEvents.SDK.RestSDKUserResponse(resp, result);

        public void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults result) => mEvents.SDK.RestSDKConferenceResponse(resp, result);

        public void onRestGetDefaultSite(AutonetTestServer server, RestAPIResults result) => mEvents.RestGetDefaultSite(server, result);

        public void onRestGetVerificationCodeResult(RestAPIResults result) => mEvents.RestGetVerificationCodeResult(result);

        public void onRestVerifyVerificationCodeResult(RestAPIResults result) => mEvents.RestVerifyVerificationCodeResult(result);

        public void onRestGetAnonymousVerficationCodeResult(RestAPIResults result) => mEvents.RestGetAnonymousVerficationCodeResult(result);

        public void onRestRegisterResult(RestAPIResults result) => mEvents.RestRegisterResult(result);

        public void onRestCheckRegisterFormatResult(RestAPIResults result) => mEvents.RestCheckRegisterFormatResult(result);

        public void onRestEnhancePasswordConfigResult(bool enhance, RestAPIResults result) => mEvents.RestEnhancePasswordConfigResult(enhance, result);

        public void onRestLoginQRInfoResult(LoginQRInfo info, RestAPIResults result) => mEvents.LoginQRinfoResult(info, result);

        public void onRestLoginQRCodeStatus(LoginQRstatus status, RestAPIResults result) => mEvents.LoginQRCodeStatus(status, result);

        public void onRestEnterpriseDomainResponse(string buf, RestAPIResults result) => mEvents.EnterpriseDomainResponse(buf, result);
    }
}
