/*
 * Drives the login service the way the login window does and checks the results it raises as
 * events. The constructor saves the test server's address into a JSON store in a per-test temp
 * folder, builds the service from that store and subscribes every event the tests wait on. Each
 * handler files its result and payload into a blocking queue keyed by a short name, so a test
 * makes a call and then blocks on that name's queue. Dispose deletes the folder after the base
 * cleanup.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using VellaLix.Module.DataCenter;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils;
using Xunit;

namespace FenmeVex.Tests
{
    /// <summary>The login window's calls through IGalvelioService, against the stand-in, waiting for the events the program gets.</summary>
    public class GalvelioServiceTests : ServerTest, IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder and store
        /// files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "fenmevex-" + Guid.NewGuid().ToString("N"));
        private readonly IGalvelioService service;
        /// <summary>
        /// One blocking queue per event name, so a test can block until a handler adds the event,
        /// whichever thread raises it.
        /// </summary>
        private readonly ConcurrentDictionary<string, BlockingCollection<(RestAPIResults result, object data)>> events =
            new ConcurrentDictionary<string, BlockingCollection<(RestAPIResults, object)>>();

        public GalvelioServiceTests()
        {
            var store = new JsonDatabaseMgr(folder);
            // The address is written before init so the service built from this store talks to the
            // test server.
            store.dbUpdateServerAddress(new DBAddressInfo { mServerAddress = server.Address });
            service = GalvelioServiceFactory.init(store);
            var ev = service.AccessEvents();
            ev.OnLoginResult += (r, resp) => Record("login", r, resp);
            ev.OnRestGetVerificationCodeResult += r => Record("code", r);
            ev.OnRestVerifyVerificationCodeResult += r => Record("verify", r);
            ev.OnRestGetAnonymousVerficationCodeResult += r => Record("anonymousCode", r);
            ev.OnRestRegisterResult += r => Record("register", r);
            ev.OnRestCheckRegisterFormatResult += r => Record("format", r);
            // For these events the payload comes before the result code, so the arguments are
            // swapped into the (result, data) shape.
            ev.OnRestEnhancePasswordConfigResult += (enhance, r) => Record("enhance", r, enhance);
            ev.OnLoginQRinfoResult += (info, r) => Record("qrInfo", r, info);
            ev.OnLoginQRCodeStatus += (status, r) => Record("qrStatus", r, status);
            ev.OnEnterpriseDomainResponse += (buf, r) => Record("domain", r, buf);
            // These events carry no result code, so they are filed as NoError with their payload
            // as data.
            ev.OnGetLoginUserListResult += users => Record("users", RestAPIResults.NoError, users);
            ev.OnLoginUserResult += user => Record("loginUser", RestAPIResults.NoError, user);
            ev.OnUpdateQRloginConfig += config => Record("qrConfig", RestAPIResults.NoError, config);
        }

        /// <summary>
        /// Got creates a queue on first use, so an event raised before the test starts waiting is
        /// kept, not lost.
        /// </summary>
        private void Record(string name, RestAPIResults result, object data = null) => Got(name).Add((result, data));
        private BlockingCollection<(RestAPIResults result, object data)> Got(string name) => events.GetOrAdd(name, _ => new BlockingCollection<(RestAPIResults, object)>());
        /// <summary>
        /// Tests wait once after each call that raises an event, which keeps every Wait paired with
        /// the call just before it.
        /// </summary>
        private (RestAPIResults result, object data) Wait(string name) => Next(Got(name));
        private RestAPIResults Result(string name) => Wait(name).result;

        private LoginResponse LoggedIn()
        {
            // Fails the test unless the next login event is NoError, then returns its
            // LoginResponse.
            var (result, resp) = Wait("login");
            Assert.Equal(RestAPIResults.NoError, result);
            return (LoginResponse)resp;
        }

        private string Api(string path, string method = "GET", string body = null)
        {
            // GET takes path as a full URL, such as the links the server hands out; other methods
            // send the body, empty if null, to the REST v3 path under the server address.
            using (var web = new WebClient())
                return method == "GET" ? web.DownloadString(path) : web.UploadString(server.Address + "/api/rest/v3/" + path, method, body ?? "");
        }

        [Fact]
        public void PasswordLoginIsSavedWithAutoLoginAndReplayed()
        {
            AddUser("alice", "Secret#12");
            service.restLogin("alice", "nope", null);
            Assert.Equal(RestAPIResults.E_403_2001_InvalidAccountPsw, Result("login"));

            service.restLogin("alice", "Secret#12", null);
            string key = LoggedIn().securityKey;
            // As the view saves the account after the login.
            string pwd = PasswordProtection.protect("Secret#12");
            service.dbUpdateLoginUser(new DBLoginUserInfo { userID = "alice", password = pwd, storePassword = true, autoLogin = true });
            // The saved login response keeps the security key in protected form, so it is
            // unprotected before the comparison.
            var replay = JsonUtil.toObject<LoginResponse>(service.getUserAutoLoginInfo("alice", pwd).loginResponseInfo);
            Assert.Equal(key, PasswordProtection.unprotect(replay.securityKey));

            // Replaying with the plain key must report the same key and leave the server's session
            // count unchanged, showing the saved session was reused.
            replay.securityKey = key;
            int sessions = server.Data.Sessions.Count;
            service.restLogin("alice", "Secret#12", replay);
            Assert.Equal(key, LoggedIn().securityKey);
            Assert.Equal(sessions, server.Data.Sessions.Count);

            // A code login by another user, saved under the name still in the account box, leaves alice's session alone.
            AddUser("ann", "Pw#000000", u => u.phone = "+86-13900000000");
            service.restAnonymousVerficationCode("+86-13900000000", false);
            Assert.Equal(RestAPIResults.NoError, Result("anonymousCode"));
            service.restVerifyCodeLogin("+86-13900000000", server.Data.LastCode("+86-13900000000"), "");
            LoggedIn();
            service.dbUpdateLoginUser(new DBLoginUserInfo { userID = "alice", password = pwd, storePassword = true, autoLogin = true });
            Assert.Equal(key, PasswordProtection.unprotect(JsonUtil.toObject<LoginResponse>(service.getUserAutoLoginInfo("alice", pwd).loginResponseInfo).securityKey));
        }

        [Fact]
        public void SavedAccountsAreListedAndDeleted()
        {
            service.dbUpdateLoginUser(new DBLoginUserInfo { userID = "a", date = 1 });
            service.dbUpdateLoginUser(new DBLoginUserInfo { userID = "b", date = 2 });
            // Saving "a" again replaces its entry, so the list holds two accounts and "a" carries
            // the later date 3.
            service.dbUpdateLoginUser(new DBLoginUserInfo { userID = "a", date = 3 });
            // The users event delivers the whole saved list, not only the named account; OrderBy
            // makes the check independent of list order.
            service.dbGetLoginUser("a");
            Assert.Equal(new[] { "a3", "b2" }, ((List<DBLoginUserInfo>)Wait("users").data).Select(u => u.userID + u.date).OrderBy(s => s));

            // After deleting, only "b" is left; after clearing, an empty list comes back rather
            // than null.
            service.dbDeleteLoginUser("a");
            service.dbGetLoginUser("b");
            Assert.Equal("b", ((List<DBLoginUserInfo>)Wait("users").data).Single().userID);
            service.dbClearAllLoginUser();
            service.dbGetLoginUser("b");
            Assert.Empty((List<DBLoginUserInfo>)Wait("users").data);
        }

        [Fact]
        public void VerificationCodeLogin()
        {
            string phone = "+86-13800001111";
            AddUser("bob", "Pw#123456", u => u.phone = phone);
            // The number without its "+86-" prefix is refused as a wrong captcha; the prefixed
            // form is accepted.
            service.restAnonymousVerficationCode("13800001111", false);
            Assert.Equal(RestAPIResults.E_403_2010_WrongCaptcha, Result("anonymousCode"));
            service.restAnonymousVerficationCode(phone, false);
            Assert.Equal(RestAPIResults.NoError, Result("anonymousCode"));

            // A wrong code is reported as an invalid access token; the right code is the last one
            // the server issued for that phone.
            service.restVerifyCodeLogin(phone, "wrong", "");
            Assert.Equal(RestAPIResults.E_400_2001_InvalidAccessToken, Result("login"));
            service.restVerifyCodeLogin(phone, server.Data.LastCode(phone), "");
            Assert.Equal(phone, LoggedIn().indentity);
        }

        [Fact]
        public void QrLoginFromAFreshCodeToThePhonesConfirmation()
        {
            AddUser("carol", "Pw#123456");
            service.getLoginQRInfo();
            var info = (LoginQRInfo)Wait("qrInfo").data;
            // Each status() polls once and waits for its event: 201 before a scan, 202 after it,
            // 204 after confirmation and 203 once the code has expired.
            Func<int> status = () => { service.getLoginQRcodeStatus(); return ((LoginQRstatus)Wait("qrStatus").data).code; };
            Assert.Equal(201, status());

            // The phone, logged in as carol, scans the code and confirms.
            string key = (string)JObject.Parse(Api("login", "PUT", "{\"account\":\"carol\",\"password\":\"Pw#123456\"}"))["securityKey"];
            Api("login/qrcode/" + info.qrCodeId + "/scan?securityKey=" + key, "PUT");
            Assert.Equal(202, status());
            Api("login/qrcode/" + info.qrCodeId + "/confirm?securityKey=" + key, "PUT");
            Assert.Equal(204, status());

            // Besides the login, QRLogin raises the QR config event, and its access ticket must
            // match the one saved in the store.
            service.QRLogin();
            Assert.Equal("CAROL", LoggedIn().userProfile.displayName);
            var tickets = ((DBQRloginConfig)Wait("qrConfig").data).tickets;
            Assert.Equal(tickets.accessTicket, JsonUtil.toObject<DBQRloginConfig>(service.dbGetQRloginConfig()).tickets.accessTicket);

            // The saved tickets log in once; a second use of the same tickets is refused with
            // GalvelioRestAPIRefreshTokenInvalid.
            service.RestCheckAutoScanLogin(tickets);
            Assert.Equal("CAROL", LoggedIn().userProfile.displayName);
            service.RestCheckAutoScanLogin(tickets);
            Assert.Equal(RestAPIResults.GalvelioRestAPIRefreshTokenInvalid, Result("login"));

            service.getLoginQRInfo();
            var stale = (LoginQRInfo)Wait("qrInfo").data;
            // Backdating the server's record of the fresh code makes it expired without waiting.
            server.Data.QrSessions.Single(q => q.id == stale.qrCodeId).expiresAt = DateTime.Now.AddSeconds(-1);
            Assert.Equal(203, status());
        }

        [Fact]
        public void RegisterThenLogInAsTheNewUser()
        {
            // The format check takes the email Base64-encoded, while registration takes it as
            // plain text.
            string phone = "+86-13900002222", email = Convert.ToBase64String(Encoding.UTF8.GetBytes("neo@example.com"));
            // With true, a code is issued for an unregistered number; once the number is
            // registered the same call answers E_USER_EXISTED.
            service.restVerficationCode(phone, true);
            Assert.Equal(RestAPIResults.NoError, Result("code"));
            // A wrong code fails verification; the issued code is then verified and reused for
            // registration.
            service.restVerifyVerficationCode(phone, "wrong");
            Assert.Equal(RestAPIResults.E_VERIFYCODE_ERROR, Result("verify"));
            string code = server.Data.LastCode(phone);
            service.restVerifyVerficationCode(phone, code);
            Assert.Equal(RestAPIResults.NoError, Result("verify"));
            service.restCheckRegisterFormat(0, email);
            Assert.Equal(RestAPIResults.NoError, Result("format"));
            service.restRegisterAccountCode(phone, "Neo", "Neo#Pass1", "neo@example.com", code);
            Assert.Equal(RestAPIResults.NoError, Result("register"));

            service.restLogin(phone, "Neo#Pass1", null);
            Assert.Equal("Neo", LoggedIn().userProfile.displayName);

            service.restVerficationCode(phone, true);
            Assert.Equal(RestAPIResults.E_USER_EXISTED, Result("code"));
            service.restCheckRegisterFormat(0, email);
            Assert.Equal(RestAPIResults.E_EMAIL_EXSIT, Result("format"));
        }

        [Fact]
        public void ForgotPasswordThenLogInAndChangeAnExpiredOne()
        {
            string phone = "+86-13700003333";
            AddUser("dan", "Old#Pass1", u => u.phone = phone);
            // With false, a code is refused for a number no user has and issued for the existing
            // user's phone.
            service.restVerficationCode("+86-13700009999", false);
            Assert.Equal(RestAPIResults.E_GETVC_USR_NOT_EXIST, Result("code"));
            service.restVerficationCode(phone, false);
            Assert.Equal(RestAPIResults.NoError, Result("code"));
            service.restEnhancePasswordConfig(phone);
            Assert.Equal((RestAPIResults.NoError, (object)false), Wait("enhance"));

            // Password changes go straight through the account API and block on the observable
            // instead of waiting for an event.
            var account = GalvelioServiceFactory.getRestAPI().AccountAPI;
            // A reset by phone passes an empty old password plus the code: a wrong code is
            // refused, the last issued code succeeds and the new password then logs in.
            Assert.Equal(RestAPIResults.E_MODIFY_PASSWORD_ERROR, account.ChangePassword("", "New#Pass1", phone, "wrong").Wait().Code);
            Assert.True(account.ChangePassword("", "New#Pass1", phone, server.Data.LastCode(phone)).Wait().IsNoError());
            service.restLogin(phone, "New#Pass1", null);
            LoggedIn();

            // An expired password blocks login, but a change with the old password and no code
            // succeeds and the new password logs in.
            AddUser("erin", "Old#Pass2", u => u.passwordExpired = true);
            service.restLogin("erin", "Old#Pass2", null);
            Assert.Equal(RestAPIResults.E_LOGIN_PWD_EXPIRED, Result("login"));
            Assert.True(account.ChangePassword("Old#Pass2", "New#Pass2", "erin", "").Wait().IsNoError());
            service.restLogin("erin", "New#Pass2", null);
            LoggedIn();
        }

        [Fact]
        public void TwoStepVerificationInEitherOrder()
        {
            string phone = "+86-13600004444";
            AddUser("fay", "Pw#654321", u => { u.phone = phone; u.twoStepVerify = true; });
            service.restLogin("fay", "Pw#654321", null);
            // The password login of a two-step user is refused, and the ErrorResponse payload
            // names the phone to send the code to.
            var (refused, error) = Wait("login");
            Assert.Equal(RestAPIResults.E_TWOSTEP_VERIFY_CODE, refused);
            Assert.Equal(phone, ((ErrorResponse)error).detail.account);
            service.restAnonymousVerficationCode(phone, false);
            Assert.Equal(RestAPIResults.NoError, Result("anonymousCode"));
            service.restVerifyCodeLogin(phone, server.Data.LastCode(phone), "");
            LoggedIn();

            // In the other order, a code login is refused with the same result; the payload is the
            // raw HTTP response whose body holds the account, and the password login that follows
            // succeeds.
            service.restAnonymousVerficationCode(phone, false);
            Assert.Equal(RestAPIResults.NoError, Result("anonymousCode"));
            service.restVerifyCodeLogin(phone, server.Data.LastCode(phone), "");
            var (result, resp) = Wait("login");
            Assert.Equal(RestAPIResults.E_TWOSTEP_VERIFY_CODE, result);
            var detail = JsonUtil.toObject<RestAPIExecptionResponse>(Encoding.UTF8.GetString(((VellaLix.Utils.http.HttpResponse)resp).Data)).detail;
            Assert.Equal(phone, detail.account);
            service.restLogin(phone, "Pw#654321", null);
            LoggedIn();
        }

        [Fact]
        public void ThirdPartyLogin()
        {
            // The platform and its linked account go straight into the server's data, so the
            // platform list has exactly one entry.
            server.Data.ThirdPlatforms.Add(new MeetingServer.ThirdPlatform { platformCode = "wx", platformName = "WeChat" });
            server.Data.ThirdAccounts.Add(new MeetingServer.ThirdAccount { platformCode = "wx", personId = "p1", displayName = "Gus" });
            var list = service.InitAPI().GetThirdPlatform().Wait();
            var platform = JsonUtil.toObject<ThirdPlatformResponse>(list.Data).data.Single();
            Assert.Equal("WeChat", platform.platformName);

            // The authorisation page hands back what the launch link carries.
            var auth = JObject.Parse(Api(platform.url));
            service.restThirdLogin((string)auth["type"], (string)auth["code"], (string)auth["personId"]);
            Assert.Equal("Gus", LoggedIn().userProfile.displayName);
            // Sending the same code again is refused with invalid_grant.
            service.restThirdLogin("wx", (string)auth["code"], "p1");
            Assert.Equal(RestAPIResults.invalid_grant, Result("login"));
        }

        [Fact]
        public void EnterpriseDomainLookupAndItsSsoTokenLogin()
        {
            AddUser("hal", "Pw#111111");
            server.Data.Enterprises.Add(new MeetingServer.Enterprise { domain = "corp", emailDomain = "corp.example", accounts = { "hal" } });
            // An unknown name gives a null payload; a known email address gives JSON whose domain
            // is the enterprise's.
            service.getLdapEnterpriseDomain("nobody");
            Assert.Null(Wait("domain").data);
            service.getLdapEnterpriseDomain("hal@corp.example");
            var found = JsonUtil.toObject<LDAPResponse>((string)Wait("domain").data).data;
            Assert.Equal("corp", found.domain);

            // The return link with the account added yields the login token and path that LXLogin
            // takes.
            var sso = JObject.Parse(Api(found.returnUrl + "&account=hal"));
            service.LXLogin((string)sso["loginToken"], (string)sso["loginPath"]);
            LoggedIn();
            // A token login also raises the login-user event; its entry has the user ID in upper
            // case and a password, which serves below as the auto-login key.
            var entry = (DBLoginUserInfo)Wait("loginUser").data;
            Assert.Equal("HAL", entry.userID);
            // Saved as the view saves a token login, its session is kept for the next auto-login.
            service.dbUpdateLoginUser(new DBLoginUserInfo { userID = "HAL", password = entry.password, storePassword = true, autoLogin = true, accountType = 1 });
            Assert.NotNull(service.getUserAutoLoginInfo("HAL", entry.password));

            service.dbUpdateEnterpriseDomain(new DBEnterpriseDomain("corp", true));
            Assert.True(service.getEnterpriseDomain().RememberDomain);
            Assert.Equal("corp", service.getEnterpriseDomain().Domain);
            // With remember turned off, the saved domain reads back empty.
            service.dbUpdateEnterpriseDomain(new DBEnterpriseDomain("corp", false));
            Assert.Equal("", service.getEnterpriseDomain().Domain);
        }

        [Fact]
        public void AnonymousLogin()
        {
            service.restAnonymousLogin("Guest Ivy");
            Assert.Equal("Guest Ivy", LoggedIn().userProfile.displayName);
        }

        [Fact]
        public void AnonymousVerificationRegistersThePhoneAndLogsIn()
        {
            string phone = "+86-13500005555";
            service.restAnonymousVerficationCode(phone, false);
            Assert.Equal(RestAPIResults.NoError, Result("anonymousCode"));
            // A code login for a number with no account, given a display name, reports
            // E_VERIFYCODE_ERROR; RestRegisterAndLoginSetInfo, called with empty fields, then
            // registers that same phone, so it depends on the state the failed call left behind.
            service.restVerifyCodeLogin(phone, server.Data.LastCode(phone), "Guest Jo");
            Assert.Equal(RestAPIResults.E_VERIFYCODE_ERROR, Result("login"));

            service.RestRegisterAndLoginSetInfo("", "", "Guest Jo");
            Assert.Equal("Guest Jo", LoggedIn().userProfile.displayName);
            Assert.NotNull(server.Data.FindUser(phone));
        }

        /// <summary>
        /// Because the class lists IDisposable again, xUnit's dispose call lands here: base cleanup
        /// runs first, then the store's folder is deleted.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            Directory.Delete(folder, true);
        }
    }
}
