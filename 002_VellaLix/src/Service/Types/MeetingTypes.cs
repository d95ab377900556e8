using System.Collections.Generic;

namespace VellaLix.Service.Types
{
    public class SignVo
    {
        public string meetingNumber { get; set; }
        public long userId { get; set; }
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
        public string meetingRoomName { get; set; }
        public bool autoMute { get; set; }
        public bool autoRecord { get; set; }
    }

    public class AiUserInfoResponse
    {
        public int id { get; set; }
        public string name { get; set; }
    }

    public class AiUserProfileResponse
    {
        public int userId { get; set; }
        public string imageId { get; set; }
        public string profile { get; set; }
    }

    public class VoteShortUrlResponse
    {
        public string shortUrl { get; set; }
    }

    public class ShareConferenceInfoResponse
    {
        public string meetingNumber { get; set; }
        public string title { get; set; }
        public string shareUrl { get; set; }
    }

    public class RecordAuthor
    {
        public bool canRecord { get; set; }
    }

    public class ChargeStorage
    {
        public bool enough { get; set; }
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
        public string callNumber { get; set; }
        public string displayName { get; set; }
        public long startTime { get; set; }
        public long duration { get; set; }
    }

    public class EndMeetingResponse
    {
        public string meetingId { get; set; }
        public bool ended { get; set; }
    }

    public class FraudKeysResponse
    {
        public List<string> keys { get; set; }
    }
}
