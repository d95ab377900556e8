// Part of the meeting-server stand-in (see MeetingServer.cs): verification codes, QR login,
// registration, passwords, third-party and enterprise login. The SMS codes, QR sessions, scan
// tickets and third-party codes live in memory only; a test reads a sent code with LastCode.
// Third-party sign-in and enterprise SSO are plain stand-ins: their "authorisation" pages are
// endpoints here that hand out a code (or login token) that the login endpoints accept once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MeetingServer
{
    public partial class ServerData
    {
        public List<ThirdPlatform> ThirdPlatforms = new List<ThirdPlatform>();
        public List<ThirdAccount> ThirdAccounts = new List<ThirdAccount>();
        public List<Enterprise> Enterprises = new List<Enterprise>();
        /// <summary>Tokens for the token (LX) login, as a portal or the enterprise SSO hands them out; each is good once.</summary>
        public List<LoginToken> LoginTokens = new List<LoginToken>();
        /// <summary>The last code sent to each phone.</summary>
        [JsonIgnore] public Dictionary<string, VerifyCode> VerifyCodes = new Dictionary<string, VerifyCode>();
        [JsonIgnore] public List<QrSession> QrSessions = new List<QrSession>();
        [JsonIgnore] public List<ScanTicket> ScanTickets = new List<ScanTicket>();
        /// <summary>Third-party codes not yet used, by code.</summary>
        [JsonIgnore] public Dictionary<string, ThirdAccount> ThirdCodes = new Dictionary<string, ThirdAccount>();

        public string LastCode(string phone) => VerifyCodes.TryGetValue(phone, out VerifyCode code) ? code.code : null;
    }

    public class VerifyCode
    {
        public string code;
        public DateTime expiresAt;
    }

    /// <summary>A QR code shown by a client: 201 waiting, 202 scanned, 203 expired, 204 confirmed, 205 cancelled.</summary>
    public class QrSession
    {
        public string id;
        public int status = 201;
        public DateTime expiresAt;
        /// <summary>The phone's user, once scanned.</summary>
        public long userId;
        public bool used;
    }

    public class ScanTicket
    {
        public string accessTicket;
        public string refreshTicket;
        public long userId;
    }

    public class ThirdPlatform
    {
        public string platformCode;
        public string platformName;
    }

    /// <summary>A person of a third-party platform; account is the user it logs in as, made at its first login when empty.</summary>
    public class ThirdAccount
    {
        public string platformCode;
        public string personId;
        public string displayName;
        public string account;
    }

    /// <summary>An enterprise found by its domain or its email domain; its SSO signs in the listed accounts.</summary>
    public class Enterprise
    {
        public string domain;
        public string emailDomain;
        public List<string> accounts = new List<string>();
    }

    public class LoginToken
    {
        public string token;
        public string path;
        public string account;
    }

    public partial class MeetingServer
    {
        private const int QrCodeSeconds = 120;
        private static readonly Regex PhonePattern = new Regex(@"^\+\d{1,4}-\d{4,15}$");

        private void RegisterAccountRoutes()
        {
            On("POST", "verifycode", SendVerifyCode);
            On("POST", "verifycode/check", r => CheckCode(r.Field("phone"), r.Field("verifyCode")) ? Reply.Ok() : Reply.Error(403, 2034, "wrong verification code"));
            On("PUT", "login/verifycode", VerifyCodeLogin);
            On("POST", "register", Register);
            On("POST", "register/check", CheckRegisterFormat);
            On("PUT", "register/login", RegisterAndLogin);
            On("GET", "password/config", r => Data.FindUser(r.Query["account"]) == null ? Reply.Error(403, 2036, "not registered")
                : Reply.Ok(new { enhancePassword = Data.EnhancedPasswordPolicy }));
            On("PUT", "user/password", ChangePassword);

            On("POST", "login/qrcode", NewQrCode);
            On("GET", "login/qrcode/(?<id>[^/]+)/status", r => Reply.Ok(new { code = QrStatus(Data.QrSessions.FirstOrDefault(q => q.id == r.Arg("id"))) }));
            // What the phone app does with a code it scanned, as its logged-in user.
            On("PUT", "login/qrcode/(?<id>[^/]+)/(?<action>scan|confirm|cancel)", PhoneQrAction, true);
            On("PUT", "login/qrcode", QrLogin);
            On("PUT", "login/qrcode/auto", ScanAutoLogin);

            On("PUT", "login/token", TokenLogin);
            On("GET", "third/platforms", r => Reply.Ok(new
            {
                data = Data.ThirdPlatforms.Select(p => new { p.platformCode, p.platformName, url = Address + ApiPath + "third/authorize?platform=" + Uri.EscapeDataString(p.platformCode) })
            }));
            On("GET", "third/authorize", ThirdAuthorize);
            On("PUT", "login/third", ThirdLogin);
            On("GET", "ldap/domain", LdapDomain);
            On("GET", "sso/authorize", SsoAuthorize);
        }

        /// <summary>purpose "register" needs a new phone, "forgot" a registered one, "login" either.</summary>
        private Reply SendVerifyCode(Req r)
        {
            string phone = r.Field("phone"), purpose = r.Field("purpose");
            if (string.IsNullOrEmpty(phone)) return Reply.Error(403, 2033, "phone is empty");
            if (!PhonePattern.IsMatch(phone)) return Reply.Error(403, 2030, "not a phone number");
            User user = Data.FindUser(phone);
            if (purpose == "register" && user != null) return Reply.Error(403, 2032, "phone already registered");
            if (purpose == "forgot" && user == null) return Reply.Error(403, 2036, "phone not registered");
            Data.VerifyCodes[phone] = new VerifyCode { code = NewDigits(6), expiresAt = DateTime.Now.AddMinutes(5) };
            // The SMS the code would go out in, shown on the console of a server run by hand.
            Console.WriteLine("SMS to " + phone + ": " + Data.VerifyCodes[phone].code);
            return Reply.Ok();
        }

        private bool CheckCode(string phone, string code)
        {
            return phone != null && Data.VerifyCodes.TryGetValue(phone, out VerifyCode sent) && sent.code == code && sent.expiresAt > DateTime.Now;
        }

        /// <summary>
        /// A two-step user's code login completes a pending "code" step; a first code login asks
        /// for the password (2043). A phone with no user keeps its code for a registration.
        /// </summary>
        private Reply VerifyCodeLogin(Req r)
        {
            string phone = r.Field("phone");
            if (!CheckCode(phone, r.Field("verifyCode"))) return Reply.Error(403, 2034, "wrong verification code");
            User user = Data.FindUser(phone);
            if (user == null) return Reply.Error(403, 2036, "phone not registered");
            Data.VerifyCodes.Remove(phone);
            if (user.twoStepVerify)
            {
                if (user.pendingStep != "code")
                {
                    user.pendingStep = "password";
                    return Reply.Error(403, 2043, "two-step verification: enter the password", phone);
                }
                user.pendingStep = null;
            }
            return Reply.Ok(NewLogin(user, false, r.Field("deviceDisplayName")));
        }

        private Reply Register(Req r)
        {
            string phone = r.Field("account"), email = r.Field("email"), password = r.Field("password");
            Reply refused = RefuseRegistration(phone, r.Field("verifyCode"), password);
            if (refused != null) return refused;
            if (!string.IsNullOrEmpty(email) && Data.FindUser(email) != null) return Reply.Error(400, 600001, "email already used");
            Data.Users.Add(new User { id = Data.NewId(), account = phone, phone = phone, email = email, password = password, displayName = r.Field("name") });
            Data.VerifyCodes.Remove(phone);
            return Reply.Ok();
        }

        /// <summary>Registers the phone that a code login found no user for, and logs in.</summary>
        private Reply RegisterAndLogin(Req r)
        {
            string phone = r.Field("phone"), password = r.Field("password"), name = r.Field("displayName");
            Reply refused = RefuseRegistration(phone, r.Field("verifyCode"), password);
            if (refused != null) return refused;
            var user = new User { id = Data.NewId(), account = phone, phone = phone, password = password, displayName = string.IsNullOrEmpty(name) ? phone : name };
            Data.Users.Add(user);
            Data.VerifyCodes.Remove(phone);
            return Reply.Ok(NewLogin(user, false, r.Field("deviceDisplayName")));
        }

        private Reply RefuseRegistration(string phone, string code, string password)
        {
            if (string.IsNullOrEmpty(phone) || !PhonePattern.IsMatch(phone)) return Reply.Error(403, 2030, "not a phone number");
            if (Data.FindUser(phone) != null) return Reply.Error(403, 2032, "phone already registered");
            if (!CheckCode(phone, code)) return Reply.Error(403, 2034, "wrong verification code");
            if (!string.IsNullOrEmpty(password) && !MeetsPolicy(password)) return Reply.Error(403, 3080, "password does not meet the policy");
            return null;
        }

        /// <summary>Under the enhanced policy: 8 to 64 characters with upper and lower case, a digit and a symbol.</summary>
        private bool MeetsPolicy(string password)
        {
            return !Data.EnhancedPasswordPolicy || password.Length >= 8 && password.Length <= 64 && password.Any(char.IsUpper)
                && password.Any(char.IsLower) && password.Any(char.IsDigit) && password.Any(c => !char.IsLetterOrDigit(c));
        }

        /// <summary>type 0: a Base64 email address that is well formed and not yet used.</summary>
        private Reply CheckRegisterFormat(Req r)
        {
            string email;
            try
            {
                email = Encoding.UTF8.GetString(Convert.FromBase64String(r.Field("value") ?? ""));
            }
            catch (FormatException)
            {
                return Reply.Error(400, 0, "not Base64");
            }
            if (r.Field("type") != "0" || !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return Reply.Error(400, 0, "not an email address");
            return Data.FindUser(email) != null ? Reply.Error(400, 600001, "email already used") : Reply.Ok();
        }

        /// <summary>With a verification code the password is reset; without, the old password must match.</summary>
        private Reply ChangePassword(Req r)
        {
            string account = r.Field("account"), code = r.Field("verifyCode"), newPassword = r.Field("newPassword") ?? "";
            User user = Data.FindUser(account);
            if (user == null) return Reply.Error(403, 2036, "not registered");
            if (string.IsNullOrEmpty(code) && user.password != r.Field("oldPassword")) return Reply.Error(403, 2001, "wrong password");
            if (!string.IsNullOrEmpty(code) && !CheckCode(account, code)) return Reply.Error(403, 2034, "wrong verification code");
            if (newPassword.Length == 0 || !MeetsPolicy(newPassword)) return Reply.Error(403, 3080, "password does not meet the policy");
            user.password = newPassword;
            user.passwordExpired = user.initPassword = false;
            Data.VerifyCodes.Remove(account);
            return Reply.Ok();
        }

        private Reply NewQrCode(Req r)
        {
            var qr = new QrSession { id = Guid.NewGuid().ToString("N"), expiresAt = DateTime.Now.AddSeconds(QrCodeSeconds) };
            Data.QrSessions.Add(qr);
            return Reply.Ok(new { qrCodeId = qr.id, content = Address + ApiPath + "login/qrcode/" + qr.id, expires = QrCodeSeconds });
        }

        /// <summary>A code not yet confirmed turns 203 once it is older than its lifetime.</summary>
        private static int QrStatus(QrSession qr)
        {
            if (qr == null) return 203;
            if (qr.status <= 202 && qr.expiresAt < DateTime.Now) qr.status = 203;
            return qr.status;
        }

        private Reply PhoneQrAction(Req r)
        {
            QrSession qr = Data.QrSessions.FirstOrDefault(q => q.id == r.Arg("id"));
            int status = QrStatus(qr);
            string action = r.Arg("action");
            if (action == "scan" && status == 201)
            {
                qr.userId = r.Session.UserId;
                qr.status = 202;
            }
            else if (action != "scan" && status == 202 && qr.userId == r.Session.UserId)
            {
                qr.status = action == "confirm" ? 204 : 205;
            }
            else
            {
                return Reply.Error(400, 0, "QR code is " + status);
            }
            return Reply.Ok(new { code = qr.status });
        }

        /// <summary>A confirmed code logs its phone's user in once, with tickets for automatic scan logins.</summary>
        private Reply QrLogin(Req r)
        {
            QrSession qr = Data.QrSessions.FirstOrDefault(q => q.id == r.Field("qrCodeId"));
            if (qr == null || qr.status != 204 || qr.used) return Reply.Error(400, 0, "QR code not confirmed");
            qr.used = true;
            return LoginWithTickets(qr.userId);
        }

        /// <summary>Tickets are good once; the login hands out new ones.</summary>
        private Reply ScanAutoLogin(Req r)
        {
            ScanTicket ticket = Data.ScanTickets.FirstOrDefault(t => t.accessTicket == r.Field("accessTicket") && t.refreshTicket == r.Field("refreshTicket"));
            if (ticket == null) return Reply.Error(400, 90002, "unknown tickets");
            Data.ScanTickets.Remove(ticket);
            return LoginWithTickets(ticket.userId);
        }

        private Reply LoginWithTickets(long userId)
        {
            User user = Data.Users.FirstOrDefault(u => u.id == userId);
            if (user == null) return Reply.Error(403, 2001, "no such user");
            var ticket = new ScanTicket { accessTicket = Guid.NewGuid().ToString("N"), refreshTicket = Guid.NewGuid().ToString("N"), userId = userId };
            Data.ScanTickets.Add(ticket);
            JObject login = JObject.FromObject(NewLogin(user, false, null));
            login["tickets"] = JObject.FromObject(new { ticket.accessTicket, ticket.refreshTicket });
            return Reply.Ok(login);
        }

        private Reply TokenLogin(Req r)
        {
            LoginToken token = Data.LoginTokens.FirstOrDefault(t => t.token == r.Field("loginToken") && (t.path ?? "") == (r.Field("loginPath") ?? ""));
            User user = Data.FindUser(token?.account);
            if (user == null) return Reply.Error(400, 90002, "unknown login token");
            Data.LoginTokens.Remove(token);
            return Reply.Ok(new { data = NewLogin(user, false, null) });
        }

        /// <summary>
        /// The platform's authorisation page: the person (personId, or the platform's first) signs
        /// in, and gets what the launch link brings back to the client: type, code, personId and
        /// displayName.
        /// </summary>
        private Reply ThirdAuthorize(Req r)
        {
            string platform = r.Query["platform"], personId = r.Query["personId"];
            ThirdAccount person = Data.ThirdAccounts.FirstOrDefault(a => a.platformCode == platform && (personId == null || a.personId == personId));
            if (person == null) return Reply.Error(400, 0, "no such person");
            string code = NewDigits(8);
            Data.ThirdCodes[code] = person;
            // The launch link a real authorisation page sends the browser back to.
            string link = "torrera-caplink://thridAuth?type=" + Uri.EscapeDataString(platform) + "&code=" + code
                + "&personId=" + Uri.EscapeDataString(person.personId) + "&displayName=" + Uri.EscapeDataString(person.displayName ?? "");
            return Reply.Ok(new { type = platform, code, person.personId, person.displayName, link });
        }

        private Reply ThirdLogin(Req r)
        {
            string code = r.Field("code") ?? "";
            if (!Data.ThirdCodes.TryGetValue(code, out ThirdAccount person) || person.platformCode != r.Field("platformCode") || person.personId != r.Field("personId"))
                return Reply.Error(400, 90003, "invalid code");
            Data.ThirdCodes.Remove(code);
            User user = Data.FindUser(person.account);
            if (user == null)
            {
                user = new User { id = Data.NewId(), account = person.platformCode + "-" + person.personId, displayName = person.displayName };
                Data.Users.Add(user);
                person.account = user.account;
            }
            return Reply.Ok(NewLogin(user, false, null));
        }

        /// <summary>domain is an enterprise domain, or an email address whose domain is an enterprise's.</summary>
        private Reply LdapDomain(Req r)
        {
            string value = r.Query["domain"] ?? "";
            Enterprise enterprise = value.Contains("@")
                ? Data.Enterprises.FirstOrDefault(e => string.Equals(e.emailDomain, value.Substring(value.IndexOf('@') + 1), StringComparison.OrdinalIgnoreCase))
                : Data.Enterprises.FirstOrDefault(e => string.Equals(e.domain, value, StringComparison.OrdinalIgnoreCase));
            if (enterprise == null) return Reply.Error(400, 0, "no enterprise for " + value);
            return Reply.Ok(new { data = new { enterprise.domain, returnUrl = Address + ApiPath + "sso/authorize?domain=" + Uri.EscapeDataString(enterprise.domain) } });
        }

        /// <summary>The enterprise's SSO page: one of its accounts signs in and gets a login token for the launch link.</summary>
        private Reply SsoAuthorize(Req r)
        {
            Enterprise enterprise = Data.Enterprises.FirstOrDefault(e => e.domain == r.Query["domain"]);
            string account = r.Query["account"];
            if (enterprise == null || !enterprise.accounts.Contains(account)) return Reply.Error(403, 2018, "not a user of this enterprise");
            var token = new LoginToken { token = Guid.NewGuid().ToString("N"), path = "sso", account = account };
            Data.LoginTokens.Add(token);
            string link = "torrera-caplink://login?loginToken=" + token.token + "&loginPath=" + token.path + "&type=login";
            return Reply.Ok(new { loginToken = token.token, loginPath = token.path, link });
        }
    }
}
