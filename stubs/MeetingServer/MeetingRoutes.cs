// Part of the meeting-server stand-in (see MeetingServer.cs): what a client asks about meetings:
// call information for numbers and users, signing in to a meeting (by hand or by face), meeting-room
// config and its scheduled calls, AI users, short vote links, sharing, meeting passwords,
// recording rights and storage, hands and speakers, call history, ending meetings and conflicts,
// fraud keys and the host check.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace MeetingServer
{
    public partial class ServerData
    {
        /// <summary>The charset a number is read with when its URL-encoded bytes are not UTF-8.</summary>
        public string LegacyCharset = "GBK";
        public List<AiUser> AiUsers = new List<AiUser>();
        /// <summary>Words the client warns about in a meeting, e.g. in chat.</summary>
        public List<string> FraudKeys = new List<string>();
        public List<Storage> Storages = new List<Storage>();
        public List<CallRecord> CallRecords = new List<CallRecord>();
        /// <summary>Short vote links: code to long URL.</summary>
        public Dictionary<string, string> ShortUrls = new Dictionary<string, string>();
    }

    public partial class Meeting
    {
        /// <summary>The meeting room's name, which dials it as well as its number, e.g. "会议室 A".</summary>
        public string alias;
        public bool autoMute;
        public bool autoRecord;
        /// <summary>Users besides the owner who may record.</summary>
        public List<long> recorders = new List<long>();
        public List<ScheduledCall> scheduledCalls = new List<ScheduledCall>();
        /// <summary>The id of the conference running in this meeting, or null.</summary>
        public string meetingId;
        public List<long> raisedHands = new List<long>();
        public List<long> speakers = new List<long>();
        /// <summary>The names signed in to the running conference.</summary>
        public List<string> signedIn = new List<string>();
    }

    public class ScheduledCall
    {
        public string id;
        public string title;
        public long startTime;
        public long endTime;
        public long hostId;
    }

    /// <summary>A person the AI service knows by face.</summary>
    public class AiUser
    {
        public int id;
        public string name;
        public string profile;
    }

    /// <summary>The recording storage of a user, charged for the meetings the user owns.</summary>
    public class Storage
    {
        public long userId;
        public long usedBytes;
        public long totalBytes;
    }

    public class CallRecord
    {
        public long userId;
        public string number;
        public string displayName;
        public long startTime;
    }

    public partial class MeetingServer
    {
        private void RegisterMeetingRoutes()
        {
            On("GET", "calluri/number/(?<number>[^/]+)", r => Dial(DecodeNumber(r.Arg("number"))), true);
            On("GET", "calluri/user/(?<id>[^/]+)", r => UserCallInfo(FindByUserId(Uri.UnescapeDataString(r.Arg("id")))), true);
            On("GET", "calluri/incoming", r => Dial((r.Query["callUrl"] ?? "").Split('@')[0]), true);
            On("POST", "meeting/sign", SoftSign, true);
            On("GET", "meetingroom/(?<number>[^/]+)/config", r => WithMeeting(r, m => Reply.Ok(new { meetingNumber = m.number, displayName = m.title, m.autoMute, m.autoRecord })), true);
            On("GET", "meetingroom/(?<number>[^/]+)/scheduled", r => WithMeeting(r, OnlyScheduledCall), true);
            On("POST", "ai/user", r => WithAiUser(r.Body?["id"]?.ToObject<int>(), a => Reply.Ok(new { userId = a.id, a.name })), true);
            On("GET", "ai/user/(?<id>[0-9]+)/profile", r => WithAiUser(int.Parse(r.Arg("id")), a => Reply.Ok(new { a.name, a.profile })), true);
            On("POST", "ai/facesign", FaceSign, true);
            On("POST", "vote/shorturl", ShortenUrl, true);
            On("GET", "meeting/(?<number>[^/]+)/share", r => WithMeeting(r, m => ShareInfo(r, m)), true);
            On("PUT", "meeting/password/validate", ValidatePassword, true);
            On("GET", "record/(?<number>[^/]+)/author", r => WithMeeting(r, m => Reply.Ok(new { canRecord = m.ownerId == r.Session.UserId || m.recorders.Contains(r.Session.UserId) })), true);
            On("GET", "record/storage", ChargeStorage, true);
            On("POST", "meeting/(?<number>[^/]+)/handsup", r => WithMeeting(r, m => Speaking(m, () => { if (!m.raisedHands.Contains(r.Session.UserId)) m.raisedHands.Add(r.Session.UserId); })), true);
            On("POST", "meeting/(?<number>[^/]+)/handsdown", r => WithMeeting(r, m => Speaking(m, () => m.raisedHands.Remove(r.Session.UserId))), true);
            On("POST", "meeting/(?<number>[^/]+)/endspeaking", r => WithMeeting(r, m => Speaking(m, () => { m.speakers.Remove(r.Session.UserId); m.raisedHands.Remove(r.Session.UserId); })), true);
            On("PUT", "callhistory", PutCallHistory, true);
            On("GET", "callhistory", r => Reply.Ok(Data.CallRecords.Where(c => c.userId == r.Session.UserId).OrderByDescending(c => c.startTime)
                .Select(c => new { c.number, c.displayName, c.startTime }).ToList()), true);
            On("POST", "meeting/end", EndMeeting, true);
            On("GET", "fraud/keys", r => Reply.Ok(new { keys = Data.FraudKeys }), true);
            On("GET", "meeting/(?<number>[^/]+)/host", CheckIfHost, true);
            On("GET", "meeting/conflict", r => Reply.Ok(Data.Meetings.Where(m => m.ownerId == r.Session.UserId && m.meetingId != null)
                .Select(m => new { m.meetingId, meetingNumber = m.number, m.title }).ToList()), true);
            On("PUT", "meeting/conflict/finish", FinishConflict, true);
        }

        private Meeting FindMeeting(string number) => Data.Meetings.FirstOrDefault(m => m.number == number || (m.alias != null && m.alias == number));

        private User FindByUserId(string userId) => Data.Users.FirstOrDefault(u => (u.userId ?? u.account) == userId || u.id.ToString() == userId);

        private static Reply NotFound(string what) => Reply.Error(404, 0, "no such " + what);

        private Reply WithMeeting(Req r, Func<Meeting, Reply> handler)
        {
            Meeting meeting = FindMeeting(Uri.UnescapeDataString(r.Arg("number")));
            return meeting == null ? NotFound("meeting") : handler(meeting);
        }

        private Reply WithAiUser(int? id, Func<AiUser, Reply> handler)
        {
            AiUser user = Data.AiUsers.FirstOrDefault(a => a.id == id);
            return user == null ? NotFound("AI user") : handler(user);
        }

        /// <summary>
        /// A number the client URL-encoded into the path: read as UTF-8 when its bytes are UTF-8,
        /// otherwise in the legacy charset that older clients encode with.
        /// </summary>
        private string DecodeNumber(string encoded)
        {
            byte[] bytes = HttpUtility.UrlDecodeToBytes(encoded);
            try
            {
                return new UTF8Encoding(false, true).GetString(bytes);
            }
            catch (DecoderFallbackException)
            {
                return Encoding.GetEncoding(Data.LegacyCharset).GetString(bytes);
            }
        }

        /// <summary>A meeting by its number or room name, or a user by the number of its call URL.</summary>
        private Reply Dial(string number)
        {
            Meeting meeting = FindMeeting(number);
            if (meeting != null) return Reply.Ok(CallInfo(meeting));
            return UserCallInfo(Data.Users.FirstOrDefault(u => u.id.ToString() == number));
        }

        private Reply UserCallInfo(User user)
        {
            if (user == null) return NotFound("number");
            return Reply.Ok(new { callNumber = user.id.ToString(), callUrl = user.id + "@" + CallDomain, user.displayName, deviceType = "user", needPassword = false });
        }

        private Reply SoftSign(Req r)
        {
            Meeting meeting = FindMeeting(r.Field("meetingNumber"));
            if (meeting == null) return NotFound("meeting");
            string name = r.Field("displayName") ?? Data.UserOf(r.Session).displayName;
            if (!meeting.signedIn.Contains(name)) meeting.signedIn.Add(name);
            return Reply.Ok(new { meetingNumber = meeting.number, signedCount = meeting.signedIn.Count });
        }

        /// <summary>The face of an AI user seen in a meeting signs that person in; the reply names what happened.</summary>
        private Reply FaceSign(Req r)
        {
            Meeting meeting = FindMeeting(r.Field("meetingNumber"));
            if (meeting == null) return NotFound("meeting");
            AiUser face = Data.AiUsers.FirstOrDefault(a => a.id.ToString() == r.Field("userId"));
            string status = face == null ? "unknown" : meeting.signedIn.Contains(face.name) ? "repeated" : "signed";
            if (status == "signed") meeting.signedIn.Add(face.name);
            return Reply.Ok(new { status });
        }

        /// <summary>The scheduled call on now in the room, or else its next one; no body when there is none.</summary>
        private Reply OnlyScheduledCall(Meeting meeting)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            ScheduledCall call = meeting.scheduledCalls.Where(c => c.endTime > now).OrderBy(c => c.startTime).FirstOrDefault();
            return Reply.Ok(call == null ? null : new { meetingId = call.id, call.title, call.startTime, call.endTime });
        }

        private Reply ShortenUrl(Req r)
        {
            string longUrl = r.Field("longUrl");
            if (string.IsNullOrEmpty(longUrl)) return Reply.Error(400, 0, "longUrl is empty");
            string code = Data.ShortUrls.FirstOrDefault(p => p.Value == longUrl).Key;
            if (code == null)
            {
                do
                {
                    code = NewDigits(6);
                }
                while (Data.ShortUrls.ContainsKey(code));
                Data.ShortUrls[code] = longUrl;
            }
            return Reply.Ok(new { shortUrl = Address + "/v/" + code });
        }

        /// <summary>What an invitation carries; a meeting gets its share code on its first share, and only its owner is told the password.</summary>
        private Reply ShareInfo(Req r, Meeting meeting)
        {
            if (string.IsNullOrEmpty(meeting.shareCode))
            {
                do
                {
                    meeting.shareCode = NewDigits(8);
                }
                while (Data.Meetings.Count(m => m.shareCode == meeting.shareCode) > 1);
            }
            return Reply.Ok(new
            {
                meetingNumber = meeting.number,
                meeting.title,
                meeting.shareCode,
                password = meeting.ownerId == r.Session.UserId ? meeting.password : null,
            });
        }

        /// <summary>"passwd" checks the meeting's password; "dating" lets in the guest of one of its scheduled calls.</summary>
        private Reply ValidatePassword(Req r)
        {
            Meeting meeting = FindMeeting(r.Field("vcNumber"));
            if (meeting == null) return NotFound("meeting");
            bool valid = r.Field("deviceType") == "dating"
                ? meeting.scheduledCalls.Any(c => c.id == r.Field("scheduledEventId"))
                : string.IsNullOrEmpty(meeting.password) || meeting.password == r.Field("passwd");
            return valid ? Reply.Ok() : Reply.Error(401, 0, "wrong meeting password");
        }

        /// <summary>A recording is charged to the storage of the owner of the meeting it records.</summary>
        private Reply ChargeStorage(Req r)
        {
            Meeting meeting = FindMeeting((r.Query["recordingUrl"] ?? "").Split('@')[0]);
            if (meeting == null) return NotFound("meeting");
            Storage storage = Data.Storages.FirstOrDefault(s => s.userId == meeting.ownerId);
            if (storage == null || storage.usedBytes >= storage.totalBytes) return Reply.Error(400, 3904, "no storage space left");
            return Reply.Ok(new { storage.usedBytes, storage.totalBytes });
        }

        /// <summary>Hands and speakers belong to a running conference.</summary>
        private static Reply Speaking(Meeting meeting, Action change)
        {
            if (meeting.meetingId == null) return Reply.Error(400, 0, "the meeting is not running");
            change();
            return Reply.Ok();
        }

        /// <summary>One entry per number and user: a call to a number already listed replaces its entry.</summary>
        private Reply PutCallHistory(Req r)
        {
            string number = r.Field("number");
            if (string.IsNullOrEmpty(number)) return Reply.Error(400, 0, "number is empty");
            Data.CallRecords.RemoveAll(c => c.userId == r.Session.UserId && c.number == number);
            Data.CallRecords.Add(new CallRecord
            {
                userId = r.Session.UserId,
                number = number,
                displayName = r.Field("displayName"),
                startTime = r.Body["startTime"]?.ToObject<long>() ?? 0,
            });
            return Reply.Ok(true);
        }

        /// <summary>The owner ends the running conference of a meeting, given by number or call URI.</summary>
        private Reply EndMeeting(Req r)
        {
            string number = r.Query["number"];
            Meeting meeting = FindMeeting(string.IsNullOrEmpty(number) ? (r.Query["callUri"] ?? "").Split('@')[0] : number);
            if (meeting == null) return NotFound("meeting");
            string meetingId = r.Query["meetingId"];
            if (meeting.meetingId == null || (!string.IsNullOrEmpty(meetingId) && meetingId != meeting.meetingId)) return Reply.Error(400, 0, "the meeting is not running");
            if (meeting.ownerId != r.Session.UserId) return Reply.Error(403, 0, "only the host ends the meeting");
            string ended = meeting.meetingId;
            End(meeting);
            return Reply.Ok(new { meetingId = ended, meetingNumber = meeting.number });
        }

        private static void End(Meeting meeting)
        {
            meeting.meetingId = null;
            meeting.raisedHands.Clear();
            meeting.speakers.Clear();
            meeting.signedIn.Clear();
        }

        /// <summary>The host of a scheduled call, or else the owner of the meeting.</summary>
        private Reply CheckIfHost(Req r)
        {
            Meeting meeting = FindMeeting(Uri.UnescapeDataString(r.Arg("number")));
            if (meeting == null) return NotFound("meeting");
            User user = FindByUserId(r.Query["userId"]);
            string scheduledId = r.Query["scheduledMeetingId"];
            ScheduledCall call = meeting.scheduledCalls.FirstOrDefault(c => c.id == scheduledId);
            if (!string.IsNullOrEmpty(scheduledId) && call == null) return NotFound("scheduled call");
            return Reply.Ok(user != null && user.id == (call?.hostId ?? meeting.ownerId));
        }

        /// <summary>Ends a conference of the user's that still runs, so that a new one can start.</summary>
        private Reply FinishConflict(Req r)
        {
            Meeting meeting = Data.Meetings.FirstOrDefault(m => m.meetingId != null && m.meetingId == r.Field("meetingId"));
            if (meeting == null) return NotFound("running meeting");
            if (meeting.ownerId != r.Session.UserId) return Reply.Error(403, 0, "not your meeting");
            End(meeting);
            return Reply.Ok();
        }
    }
}
