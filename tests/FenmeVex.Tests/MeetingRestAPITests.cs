/*
 * Exercises the meeting REST client against the test server after a password login in the
 * constructor. Each test adds meetings, users or records straight into the server's data, makes a
 * call, and checks both the reply and the changed server objects. Send blocks on each call with a
 * 20-second timeout, and Ok also requires a NoError code before returning the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using MeetingServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VellaLix.Module.RestAPI;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using Xunit;

namespace FenmeVex.Tests
{
    /// <summary>RestAPI.MeetingAPI against the stand-in, after a login as alice.</summary>
    public class MeetingRestAPITests : ServerTest
    {
        private readonly User me;

        /// <summary>
        /// Every test calls the API as this user and uses its id as owner or participant, so the
        /// login has to succeed here.
        /// </summary>
        public MeetingRestAPITests()
        {
            me = AddUser("alice", "Pw#alice1");
            api.Login("alice", "Pw#alice1", null);
            Assert.Equal(RestAPIResults.NoError, Next(callbacks.LoginResults).result);
        }

        private MeetingRestAPI M => api.MeetingAPI;

        /// <summary>
        /// The meeting goes into the server's list by reference, so tests can later read the same
        /// object to see what the API changed.
        /// </summary>
        private Meeting AddMeeting(string number, long ownerId, Action<Meeting> set = null)
        {
            var meeting = new Meeting { number = number, title = "Room " + number, ownerId = ownerId };
            set?.Invoke(meeting);
            server.Data.Meetings.Add(meeting);
            return meeting;
        }

        /// <summary>
        /// Timeout turns a call that never answers into a TimeoutException after 20 seconds instead
        /// of a hung test.
        /// </summary>
        private static T Send<T>(IObservable<T> call) => call.Timeout(TimeSpan.FromSeconds(20)).Wait();

        private static T Ok<T>(IObservable<RxHttpResult<T>> call)
        {
            var result = Send(call);
            Assert.Equal(RestAPIResults.NoError, result.Code);
            return result.Data;
        }

        [Fact]
        public void CallInfoByNumberRoomNameUserIdAndCallUrl()
        {
            AddMeeting("900100", me.id, m => m.alias = "会议室 A");
            Assert.Equal("Room 900100", Ok(M.GetCallUrlInfo("900100")).displayName);
            // The alias resolves to the number too, also when sent with the extra true and
            // "GB2312" arguments.
            Assert.Equal("900100", Ok(M.GetCallUrlInfo("会议室 A")).callNumber);
            Assert.Equal("900100", Ok(M.GetCallUrlInfo("会议室 A", true, "GB2312")).callNumber);
            // An unknown number gives an error code with null data, so Send is used rather than
            // Ok.
            var unknown = Send(M.GetCallUrlInfo("000000"));
            Assert.False(unknown.IsNoError());
            Assert.Null(unknown.Data);

            var bob = AddUser("bob", "x");
            var byId = Ok(M.GetCallUrlInfoById("bob"));
            // A user's call URL is its id at the server's call domain, and that URL resolves back
            // to the display name in upper case.
            Assert.Equal(bob.id + "@" + server.CallDomain, byId.callUrl);
            Assert.Equal("BOB", Ok(M.GetIncomingCallUrlInfo(byId.callUrl)).displayName);
            Assert.Equal("conference", Ok(M.GetMeetingUserUrlInfo("900100@" + server.CallDomain)).deviceType);
        }

        [Fact]
        public void MeetingRoomConfigAndItsScheduledCall()
        {
            // Unix milliseconds, where 3600000 is one hour: the calls run from two hours ago to
            // one hour ago, from two to two and a half hours ahead, and from one to one and a half
            // hours ahead.
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            AddMeeting("900200", me.id, m =>
            {
                m.autoMute = true;
                m.scheduledCalls.Add(new ScheduledCall { id = "past", startTime = now - 7200000, endTime = now - 3600000 });
                m.scheduledCalls.Add(new ScheduledCall { id = "later", startTime = now + 7200000, endTime = now + 9000000 });
                m.scheduledCalls.Add(new ScheduledCall { id = "next", title = "Plan", startTime = now + 3600000, endTime = now + 5400000 });
            });
            var config = Ok(M.GetCloudMeetingConfig("900200"));
            Assert.True(config.autoMute);
            Assert.False(config.autoRecord);
            Assert.Equal("Room 900200", config.displayName);

            // The earliest call that has not ended is returned even though it was added last; a
            // room with no calls gives null data with NoError.
            var call = Ok(M.GetOnlyScheduledCall("900200"));
            Assert.Equal("next", call.meetingId);
            Assert.Equal(now + 3600000, call.startTime);
            AddMeeting("900201", me.id);
            Assert.Null(Ok(M.GetOnlyScheduledCall("900201")));
        }

        [Fact]
        public void SignFaceSignAndAiUsers()
        {
            var room = AddMeeting("900300", 1);
            server.Data.AiUsers.Add(new AiUser { id = 7, name = "Lin", profile = "Sales lead" });
            server.Data.AiUsers.Add(new AiUser { id = 8, name = "Wu" });
            Assert.Equal(1, Ok(M.ConfmgmtSign(new SignVo { meetingNumber = "900300" })).signedCount);
            Assert.Equal("Lin", Ok(M.GetAiUserInfo(7)).name);
            var profile = Ok(M.GetAiUserProfile(7, "img-1"));
            Assert.Equal(("Sales lead", 7, "img-1"), (profile.profile, profile.userId, profile.imageId));

            string Face(int id) => "{\"meetingNumber\":\"900300\",\"userId\":" + id + "}";
            // The answer is "signed" the first time, "repeated" for the same user, "unknown" for
            // an id with no AI user, and empty when the last argument is true; the sign-in list
            // ends up as the logged-in user followed by both AI users.
            Assert.Equal("signed", Ok(M.FaceSign(Face(7), 7, false)));
            Assert.Equal("repeated", Ok(M.FaceSign(Face(7), 7, false)));
            Assert.Equal("unknown", Ok(M.FaceSign(Face(99), 99, false)));
            Assert.Equal("", Ok(M.FaceSign(Face(8), 8, true)));
            Assert.Equal(new[] { "ALICE", "Lin", "Wu" }, room.signedIn);
        }

        [Fact]
        public void VoteShortUrlAndShareInfo()
        {
            const string longUrl = "http://vote.example/poll?id=42&lang=en";
            string shortUrl = Ok(M.GetVoteShortUrl(longUrl)).shortUrl;
            // The last segment of the short URL is the key the server stores the long URL under;
            // asking again for the same long URL returns the same short URL.
            Assert.Equal(longUrl, server.Data.ShortUrls[shortUrl.Substring(shortUrl.LastIndexOf('/') + 1)]);
            Assert.Equal(shortUrl, Ok(M.GetVoteShortUrl(longUrl)).shortUrl);

            var mine = AddMeeting("900400", me.id, m => m.password = "pw1");
            AddMeeting("900401", 1, m => { m.password = "pw2"; m.shareCode = "s401"; });
            // For the user's own room the share info includes the password, and the share code
            // resolves back to the number; for another owner's room the password is null.
            var share = Ok(M.GetShareConferenceInfo("900400"));
            Assert.Equal((mine.shareCode, "pw1"), (share.shareCode, share.password));
            Assert.Equal("900400", Ok(M.GetAnonymousCallUrlInfo(share.shareCode)).callNumber);
            share = Ok(M.GetShareConferenceInfo("900401"));
            Assert.Equal("s401", share.shareCode);
            Assert.Null(share.password);
        }

        [Fact]
        public void CalleePasswordAndScheduledEventModes()
        {
            AddMeeting("900500", 1, m => { m.password = "4321"; m.scheduledCalls.Add(new ScheduledCall { id = "ev1" }); });
            // The check passes with the right password, or with a null password plus an event id
            // scheduled on that meeting; otherwise it returns E_401_InvalidConfPassword.
            Assert.Equal(RestAPIResults.NoError, Send(M.ValidateCalleePassword("900500", "4321")).Code);
            Assert.Equal(RestAPIResults.E_401_InvalidConfPassword, Send(M.ValidateCalleePassword("900500", "1111")).Code);
            Assert.Equal(RestAPIResults.NoError, Send(M.ValidateCalleePassword("900500", null, "ev1")).Code);
            Assert.Equal(RestAPIResults.E_401_InvalidConfPassword, Send(M.ValidateCalleePassword("900500", null, "ev9")).Code);
        }

        [Fact]
        public void RecordingRightsAndStorage()
        {
            AddMeeting("900600", me.id);
            AddMeeting("900601", 1, m => m.recorders.Add(me.id));
            AddMeeting("900602", 1);
            // Recording is allowed for the owner or a listed recorder and refused for anyone else,
            // checked through both CheckRecordAuthor and CheckRecordAuth.
            Assert.True(Ok(M.CheckRecordAuthor("900600")).canRecord);
            Assert.True(Ok(M.CheckRecordAuth("900601")).canRecord);
            Assert.False(Ok(M.CheckRecordAuthor("900602")).canRecord);

            server.Data.Storages.Add(new Storage { userId = me.id, usedBytes = 100, totalBytes = 1000 });
            // The lookup takes a call URL: the owner's storage numbers come back as stored, while
            // a room whose owner has no storage record gives E_400_3904_NoStorageSpace.
            var storage = Ok(M.CheckChargeStorage("900600@" + server.CallDomain));
            Assert.Equal((100L, 1000L), (storage.usedBytes, storage.totalBytes));
            Assert.Equal(RestAPIResults.E_400_3904_NoStorageSpace, Send(M.CheckRecordChargeStorage("900602@" + server.CallDomain)).Code);
        }

        [Fact]
        public void HandsAndSpeakingChangeTheRunningMeeting()
        {
            var room = AddMeeting("900700", 1, m => { m.meetingId = "c7"; m.speakers.Add(me.id); });
            Ok(M.HandsUp("900700"));
            Assert.Equal(new[] { me.id }, room.raisedHands);
            Ok(M.HandsDown("900700"));
            Assert.Empty(room.raisedHands);
            Ok(M.HandsUp("900700"));
            // Ending speaking clears both the speaker list and the raised hand; in 900701, which
            // has no meetingId, HandsUp fails.
            Ok(M.EndSpeaking("900700"));
            Assert.Empty(room.speakers);
            Assert.Empty(room.raisedHands);
            AddMeeting("900701", 1);
            Assert.Equal(RestAPIResults.E_400_Error, Send(M.HandsUp("900701")).Code);
        }

        [Fact]
        public void CallHistoryPutThenGet()
        {
            server.Data.CallRecords.Add(new CallRecord { userId = 1, number = "123" });
            Assert.True(Ok(M.SetCallHistory2Server(new CallHistory { number = "900100", displayName = "Room A", startTime = 1000 })));
            Assert.True(Ok(M.SetCallHistory2Server(new CallHistory { number = "900200", startTime = 2000 })));
            // A second entry for the same number replaces the first, so the history holds one
            // entry per number with the latest start time, newest first; the other user's record
            // is left out.
            Assert.True(Ok(M.SetCallHistory2Server(new CallHistory { number = "900100", displayName = "Room A", startTime = 3000 })));
            var history = JsonConvert.DeserializeObject<List<CallHistory>>(Ok(M.GetCallHistory()));
            Assert.Equal(new[] { "900100", "900200" }, history.Select(h => h.number));
            Assert.Equal((3000L, "Room A"), (history[0].startTime, history[0].displayName));
        }

        [Fact]
        public void EndMeetingAndConflicts()
        {
            var first = AddMeeting("900800", me.id, m => { m.meetingId = "c8"; m.signedIn.Add("X"); });
            var second = AddMeeting("900801", me.id, m => m.meetingId = "c9");
            var others = AddMeeting("900802", 1, m => m.meetingId = "c10");
            // Only this user's running meetings count as conflicts; the other owner's c10 is not
            // listed.
            var conflicts = JArray.Parse(Ok(M.GetMeetingConflictInfo()));
            Assert.Equal(new[] { "c8", "c9" }, conflicts.Select(c => (string)c["meetingId"]));

            // Ending a meeting clears its meetingId and sign-in list; ending another owner's
            // meeting fails and leaves it running.
            var ended = Ok(M.EndMeeting("c8", "", "900800"));
            Assert.Equal(("c8", "900800"), (ended.meetingId, ended.meetingNumber));
            Assert.Null(first.meetingId);
            Assert.Empty(first.signedIn);
            Assert.False(Send(M.EndMeeting("c10", "900802@" + server.CallDomain, null)).IsNoError());
            Assert.Equal("c10", others.meetingId);

            Assert.True(Send(M.RestFinishConflictConference("c9")).IsNoError());
            Assert.Null(second.meetingId);
            Assert.Empty(JArray.Parse(Ok(M.GetMeetingConflictInfo())));
        }

        [Fact]
        public void FraudKeysAndHostCheck()
        {
            server.Data.FraudKeys.AddRange(new[] { "transfer money", "bank card" });
            Assert.Equal(server.Data.FraudKeys, Ok(M.GetFraudKeys()).keys);

            var bob = AddUser("bob", "x");
            // Without an event id the owner is the host; with the event's id its hostId decides,
            // so the two answers swap.
            AddMeeting("900900", me.id, m => m.scheduledCalls.Add(new ScheduledCall { id = "e1", hostId = bob.id }));
            Assert.Equal("true", Ok(M.CheckIfHost("alice", "900900")));
            Assert.Equal("false", Ok(M.CheckIfHost("bob", "900900")));
            Assert.Equal("true", Ok(M.CheckIfHost("bob", "900900", "e1")));
            Assert.Equal("false", Ok(M.CheckIfHost("alice", "900900", "e1")));
        }
    }
}
