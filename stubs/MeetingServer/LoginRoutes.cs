// Part of the meeting-server stand-in (see MeetingServer.cs): public key, login, anonymous login,
// logout, zone domain, what a client asks for after its login, the SDK calls and the default site.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace MeetingServer
{
    public partial class MeetingServer
    {
        private static readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048);

        private void RegisterLoginRoutes()
        {
            On("GET", "login/publickey", r => Reply.Ok(new { pubKey = rsa.ToXmlString(false) }));
            On("GET", "login/type", r => Reply.Ok(new { loginType = Data.FindUser(r.Query["account"])?.encryptLogin == true ? "encrypt" : "normal" }));
            On("PUT", "login", r => PasswordLogin(r, false));
            On("PUT", "login/encrypt", r => PasswordLogin(r, true));
            On("PUT", "login/anonymous", AnonymousLogin);
            On("PUT", "logout", Logout, true);
            On("POST", "zone/domain", r => Reply.Ok(new { domain = Data.FindUser(r.Field("account"))?.zoneDomain ?? Data.ZoneDomain ?? Address }));

            On("GET", "user/baseinfo", r => Reply.Ok(Profile(Data.UserOf(r.Session), r.Session)), true);
            On("GET", "call/baseinfo", r => Reply.Ok(new { callUri = r.Session.UserId + "@" + CallDomain }), true);
            On("GET", "contact/version", r => Reply.Ok(new { version = Data.ContactVersion }), true);
            On("GET", "config/server", r => Reply.Ok(Data.ServerConfig), true);
            On("GET", "config/default", r => Reply.Ok(new { displayNameSupportCharacters = Data.DisplayNameSupportCharacters }));
            On("GET", "config/multi", r => Reply.Ok(new { account = r.Query["account"], enhancedPasswordPolicy = Data.EnhancedPasswordPolicy }), true);
            On("GET", "device/config", r => Reply.Ok(Data.DeviceConfig), true);
            On("GET", "device/list", r => Reply.Ok(Data.Devices.Where(d => d.userId == r.Session.UserId).ToList()), true);
            On("GET", "meeting/cloud", r => Reply.Ok(Data.Meetings.Where(m => m.ownerId == r.Session.UserId).Select(m => new { m.number, m.title }).ToList()), true);

            On("PUT", "sdk/logout", Logout, true);
            On("GET", "sdk/(?<extId>[^/]+)/user", SdkUser);
            On("PUT", "sdk/(?<extId>[^/]+)/login/sn", SdkLoginSn);
            // A licence check: this stand-in never activates a device.
            On("POST", "sdk/device/activate", r => Reply.Error(400, 700001, "activation code is not valid"));
            On("POST", "sdk/(?<extId>[^/]+)/conference", SdkConference, true);
            On("GET", "site/default", DefaultSite);
            On("GET", "calluri/anonymous/(?<code>[^/]+)", AnonymousCallInfo);
        }

        private Reply PasswordLogin(Req r, bool encrypted)
        {
            User user = Data.FindUser(r.Field("account"));
            string password = r.Field("password");
            if (encrypted)
            {
                if (user != null && user.normalLoginOnly) return Reply.Error(400, 1000005, "log in normally");
                try
                {
                    password = Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(password), false));
                }
                catch (Exception)
                {
                    return Reply.Error(400, 2004, "password cannot be read");
                }
            }
            if (user == null || user.password != password) return Reply.Error(403, 2001, "wrong account or password");
            if (user.restricted) return Reply.Error(403, 2016, "user is restricted");
            if (user.passwordExpired) return Reply.Error(400, 2030, "password expired");
            if (user.initPassword) return Reply.Error(400, 3080, "initial password must be changed");
            if (Data.EnhancedPasswordPolicy && r.Body?["enhancePassword"]?.ToObject<bool>() != true) return Reply.Error(403, 3080, "password does not meet the policy");
            if (user.twoStepVerify)
            {
                if (user.pendingStep != "password")
                {
                    user.pendingStep = "code";
                    return Reply.Error(403, 2043, "two-step verification: send a code", user.phone);
                }
                user.pendingStep = null;
            }
            return Reply.Ok(NewLogin(user, false, r.Field("deviceDisplayName")));
        }

        private Reply AnonymousLogin(Req r)
        {
            string name = r.Field("deviceDisplayName");
            var guest = new User { id = Data.NewId(), displayName = string.IsNullOrEmpty(name) ? "Guest" : name };
            guest.userId = "guest" + guest.id;
            Data.Users.Add(guest);
            return Reply.Ok(NewLogin(guest, true, name));
        }

        /// <summary>Opens a session for the user and answers as the client's LoginResponse reads it.</summary>
        internal object NewLogin(User user, bool anonymous, string deviceName)
        {
            var session = new Session
            {
                SecurityKey = Guid.NewGuid().ToString("N"),
                UserId = user.id,
                DeviceId = Data.NewId(),
                Anonymous = anonymous,
                DisplayName = string.IsNullOrEmpty(deviceName) ? user.displayName : deviceName,
            };
            Data.Sessions.Add(session);
            return new
            {
                securityKey = session.SecurityKey,
                userProfile = Profile(user, session),
                userDevice = new { id = session.DeviceId },
                callUri = user.id + "@" + CallDomain,
                enterpriseSecurityConfigTimeMillis = 0,
                user.userInEnterprise,
                initPassword = false,
            };
        }

        private static object Profile(User user, Session session)
        {
            return new { user.id, userId = user.userId ?? user.account, displayName = session?.DisplayName ?? user.displayName };
        }

        private Reply Logout(Req r)
        {
            Data.Sessions.Remove(r.Session);
            return Reply.Ok();
        }

        private Reply SdkUser(Req r)
        {
            string extId = r.Arg("extId"), extUserId = r.Query["extUserId"];
            if (string.IsNullOrEmpty(extUserId)) return Reply.Error(400, 2004, "extUserId is empty");
            User user = Data.Users.FirstOrDefault(u => u.extId == extId && u.extUserId == extUserId);
            if (user == null)
            {
                user = new User { id = Data.NewId(), extId = extId, extUserId = extUserId, displayName = r.Query["displayName"] };
                Data.Users.Add(user);
            }
            return Reply.Ok(new { user.id, user.extUserId, user.displayName });
        }

        private Reply SdkLoginSn(Req r)
        {
            RoomDevice device = Data.Devices.FirstOrDefault(d => d.sn == r.Field("sn") && d.extId == r.Arg("extId"));
            if (device == null) return Reply.Error(403, 2008, "unknown device");
            User room = Data.Users.FirstOrDefault(u => u.id == device.userId);
            if (room == null)
            {
                room = new User { id = Data.NewId(), extId = device.extId, displayName = device.displayName, userId = device.sn };
                Data.Users.Add(room);
                device.userId = room.id;
            }
            return Reply.Ok(NewLogin(room, false, device.displayName));
        }

        private Reply SdkConference(Req r)
        {
            var meeting = new Meeting { number = NewDigits(9), title = r.Field("title"), password = r.Field("password"), ownerId = r.Session.UserId };
            Data.Meetings.Add(meeting);
            return Reply.Ok(new { meetingNumber = meeting.number, meeting.title, meeting.password });
        }

        private Reply DefaultSite(Req r)
        {
            string callUrl = r.Query["callUrl"] ?? string.Empty;
            Site site = Data.Sites.FirstOrDefault(s => !string.IsNullOrEmpty(s.callUrlSuffix) && callUrl.EndsWith(s.callUrlSuffix))
                ?? Data.Sites.FirstOrDefault(s => string.IsNullOrEmpty(s.callUrlSuffix));
            return site == null ? Reply.Error(400, 0, "no site") : Reply.Ok(new { site.siteName, site.host, site.port });
        }

        private Reply AnonymousCallInfo(Req r)
        {
            // A guest joins with the invitation's share code or the meeting number.
            Meeting meeting = Data.Meetings.FirstOrDefault(m => m.shareCode == r.Arg("code") || m.number == r.Arg("code"));
            if (meeting == null) return Reply.Error(400, 3903, "no meeting for this code");
            return Reply.Ok(CallInfo(meeting));
        }

        /// <summary>A meeting as the client's CallUrlInfoResponse reads it.</summary>
        internal object CallInfo(Meeting meeting)
        {
            return new
            {
                callNumber = meeting.number,
                callUrl = meeting.number + "@" + CallDomain,
                displayName = meeting.title,
                deviceType = "conference",
                needPassword = !string.IsNullOrEmpty(meeting.password),
            };
        }
    }
}
