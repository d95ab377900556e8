/*
 * Plain data shapes for meeting, sign-in, AI-user, sharing, recording, storage and call-history
 * replies, with no logic. A member missing from the JSON stays at its default: null for strings
 * and lists, 0 for numbers, false for flags.
 */
using System.Collections.Generic;

namespace VellaLix.Service.Types
{
    /// <summary>A sign-in to a meeting; the display name defaults to the user's own.</summary>
    public class SignVo
    {
        public string meetingNumber { get; set; }
        public string displayName { get; set; }
    }

    public class SignResponse
    {
        public string meetingNumber { get; set; }
        public int signedCount { get; set; }
    }

    public class CloudMeetingRoom
    {
        public string meetingNumber { get; set; }
        public string displayName { get; set; }
        public bool autoMute { get; set; }
        public bool autoRecord { get; set; }
    }

    public class AiUserInfoResponse
    {
        public int userId { get; set; }
        public string name { get; set; }
    }

    /// <summary>The server sends name and profile; userId and imageId are set by the client.</summary>
    public class AiUserProfileResponse
    {
        public int userId { get; set; }
        public string imageId { get; set; }
        public string name { get; set; }
        public string profile { get; set; }
    }

    public class VoteShortUrlResponse
    {
        public string shortUrl { get; set; }
    }

    /// <summary>The password is sent to the meeting's owner only.</summary>
    public class ShareConferenceInfoResponse
    {
        public string meetingNumber { get; set; }
        public string title { get; set; }
        public string shareCode { get; set; }
        /// <summary>
        /// Null for any reader other than the meeting's owner, since the server then sends no
        /// password.
        /// </summary>
        public string password { get; set; }
    }

    public class RecordAuthor
    {
        public bool canRecord { get; set; }
    }

    public class ChargeStorage
    {
        public long usedBytes { get; set; }
        public long totalBytes { get; set; }
    }

    public class MeetingRoomScheduledCallData
    {
        public string meetingId { get; set; }
        public string title { get; set; }
        public long startTime { get; set; }
        public long endTime { get; set; }
    }

    public class CallHistory
    {
        public string number { get; set; }
        public string displayName { get; set; }
        public long startTime { get; set; }
    }

    public class EndMeetingResponse
    {
        public string meetingId { get; set; }
        public string meetingNumber { get; set; }
    }

    public class FraudKeysResponse
    {
        /// <summary>
        /// Null when the reply has no keys member, so callers can get null rather than an empty
        /// list.
        /// </summary>
        public List<string> keys { get; set; }
    }
}
