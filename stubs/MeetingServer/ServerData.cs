// Part of the meeting-server stand-in (see MeetingServer.cs): its own data. A caller sets it in
// code, or it is read from a JSON file of the same shape.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace MeetingServer
{
    public partial class ServerData
    {
        public List<User> Users = new List<User>();
        public List<Meeting> Meetings = new List<Meeting>();
        /// <summary>Room devices that log in by serial number.</summary>
        public List<RoomDevice> Devices = new List<RoomDevice>();
        public List<Site> Sites = new List<Site>();
        /// <summary>The zone domain answered for accounts without their own; empty means this server.</summary>
        public string ZoneDomain;
        /// <summary>When set, a password login whose password is not an enhanced one is refused by policy.</summary>
        public bool EnhancedPasswordPolicy;
        public string ContactVersion = "1";
        /// <summary>Sent to a client that asks for the server's SDK configuration.</summary>
        public string ServerConfig = "{}";
        /// <summary>The characters besides letters, digits and spaces that a display name may hold.</summary>
        public string DisplayNameSupportCharacters = "";
        /// <summary>Sent to a client that asks for its device's media configuration.</summary>
        public string DeviceConfig = "{}";
        [JsonIgnore] public List<Session> Sessions = new List<Session>();
        public long NextId = 1000;

        public static ServerData Load(string path)
        {
            return JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(path));
        }

        public long NewId() => NextId++;

        /// <summary>A user by account name, phone ("+86-13800001111", or without its country code) or email.</summary>
        public User FindUser(string account)
        {
            if (string.IsNullOrEmpty(account)) return null;
            return Users.FirstOrDefault(u => u.account == account || u.phone == account || u.phone?.Substring(u.phone.IndexOf('-') + 1) == account || u.email == account);
        }

        public User UserOf(Session session) => session == null ? null : Users.FirstOrDefault(u => u.id == session.UserId);
    }

    public class User
    {
        public long id;
        public string account;
        public string phone;
        public string email;
        public string password;
        public string displayName;
        /// <summary>The user's id as the client shows it; the account when not set.</summary>
        public string userId;
        /// <summary>The login type answers "encrypt" for this user.</summary>
        public bool encryptLogin;
        /// <summary>An encrypted login is refused with 1000005: log in normally.</summary>
        public bool normalLoginOnly;
        /// <summary>A login needs a second step: a password login then a code, or a code login then the password.</summary>
        public bool twoStepVerify;
        public bool passwordExpired;
        public bool initPassword;
        public bool restricted;
        public bool userInEnterprise;
        public string zoneDomain;
        /// <summary>Set for users created through the SDK: the enterprise and its own user id.</summary>
        public string extId;
        public string extUserId;
        /// <summary>The second step a two-step user has still to pass ("code" or "password"), or null.</summary>
        [JsonIgnore] public string pendingStep;
    }

    public class Session
    {
        public string SecurityKey;
        public long UserId;
        public long DeviceId;
        public bool Anonymous;
        public string DisplayName;
    }

    public class RoomDevice
    {
        public string sn;
        public string extId;
        public string displayName;
        /// <summary>The room's own user, created at its first login.</summary>
        public long userId;
    }

    public class Site
    {
        public string siteName;
        public string host;
        public int port;
        /// <summary>The site serves call URLs ending with this, e.g. "@east.example"; empty serves any.</summary>
        public string callUrlSuffix;
    }

    public partial class Meeting
    {
        public string number;
        public string title;
        public string password;
        /// <summary>The code an anonymous guest joins with.</summary>
        public string shareCode;
        public long ownerId;
    }
}
