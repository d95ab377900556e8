/*
 * Runs the RestAPI's login flows against a live local server. Each test puts users, meetings,
 * devices or sites straight into the server's data, makes an API call, and then blocks on the
 * recorded callbacks for the outcome. Because results arrive through callbacks rather than return
 * values, every check waits for the next queued entry. The checks cover password, encrypted,
 * anonymous, SDK and serial-number logins, along with call-info and site lookups.
 */
using System.Linq;
using VellaLix.Module.RestAPI;
using Xunit;

namespace FenmeVex.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own server, API and
    /// callback recorder.
    /// </summary>
    public class RestLoginTests : ServerTest
    {
        [Fact]
        public void PasswordLoginHandsOnProfileAndLaterRequestsCarryTheKey()
        {
            var alice = AddUser("alice", "Secret#12");
            api.Login("alice", "Secret#12", null);

            // Blocks for up to 20 seconds until the login callback queues its result.
            var (resp, result) = Next(callbacks.LoginResults);
            Assert.Equal(RestAPIResults.NoError, result);
            Assert.Equal("alice", ((LoginResponse)resp).indentity);
            // AddUser sets the display name to the upper-cased account, so "alice" becomes
            // "ALICE".
            Assert.Equal("ALICE", callbacks.Profile.displayName);

            api.sdkGetConference("ent1", new SDKConferenceRequest { title = "Review" });
            var (conference, code) = ((SDKConferenceResponse, RestAPIResults))Next(callbacks.Others);
            Assert.Equal(RestAPIResults.NoError, code);
            // Finds the created meeting by its returned number and checks that its owner is the
            // logged-in user, which shows that the request carried that login's identity.
            Assert.Equal(alice.id, server.Data.Meetings.Single(m => m.number == conference.meetingNumber).ownerId);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            AddUser("bob", "right");
            api.Login("bob", "wrong", null);

            var (resp, result) = Next(callbacks.LoginResults);
            Assert.Equal(RestAPIResults.E_403_2001_InvalidAccountPsw, result);
            Assert.Equal(2001, ((ErrorResponse)resp).errorCode);
            // The profile callback never fired on a refused login, so Profile is still null.
            Assert.Null(callbacks.Profile);
        }

        [Fact]
        public void EncryptedLoginRefusedWithLogInNormallyIsRetriedPlainly()
        {
            // With both flags set, the server refuses the encrypted attempt. The first queued
            // result must still be NoError, so the refusal is never reported before the plain
            // retry succeeds.
            AddUser("carol", "Pass#word1", u => { u.encryptLogin = true; u.normalLoginOnly = true; });
            api.Login("carol", "Pass#word1", null);
            Assert.Equal(RestAPIResults.NoError, Next(callbacks.LoginResults).result);

            // With encryptLogin set but not normalLoginOnly, the encrypted attempt itself is
            // expected to succeed.
            AddUser("dave", "Pass#word2", u => u.encryptLogin = true);
            api.Login("dave", "Pass#word2", null);
            Assert.Equal(RestAPIResults.NoError, Next(callbacks.LoginResults).result);
            Assert.Equal("DAVE", callbacks.Profile.displayName);
        }

        [Fact]
        public void AnonymousLoginAndCallInfoForAShareCode()
        {
            server.Data.Meetings.Add(new MeetingServer.Meeting { number = "900100", title = "Weekly", shareCode = "s3cr" });
            api.anonymousLogin("Guest Eve");
            Assert.Equal(RestAPIResults.NoError, Next(callbacks.LoginResults).result);
            Assert.Equal("Guest Eve", callbacks.Profile.displayName);

            // The share code is looked up against the meeting added above; the reply gives that
            // meeting's number and title.
            api.anonymousCallInfo("s3cr");
            var (info, result) = ((CallUrlInfoResponse, RestAPIResults))Next(callbacks.Others);
            Assert.Equal(RestAPIResults.NoError, result);
            Assert.Equal("900100", info.callNumber);
            Assert.Equal("Weekly", info.displayName);

            api.anonymousCallInfo("nope");
            // An unknown share code comes back with the not-an-enterprise-meeting result, not with
            // an empty success.
            Assert.Equal(RestAPIResults.E_400_3903_NotEnterpriseMeeting, (((CallUrlInfoResponse, RestAPIResults))Next(callbacks.Others)).Item2);
        }

        [Fact]
        public void SdkLoginAndSerialNumberLogin()
        {
            AddUser("frank", "Pw#123456");
            api.sdkLogin("ent1", "frank", "Pw#123456");
            Assert.Equal(RestAPIResults.NoError, Next(callbacks.LoginResults).result);

            // The device's extId matches the enterprise passed to sdkLoginSN, and its displayName
            // becomes the profile name.
            server.Data.Devices.Add(new MeetingServer.RoomDevice { sn = "SN-1", extId = "ent1", displayName = "Room A" });
            api.sdkLoginSN("ent1", "SN-1");
            Assert.Equal(RestAPIResults.NoError, Next(callbacks.LoginResults).result);
            Assert.Equal("Room A", callbacks.Profile.displayName);

            api.sdkLoginSN("ent1", "SN-unknown");
            Assert.Equal(RestAPIResults.E_403_2008_InvalidDeviceSn, Next(callbacks.LoginResults).result);
        }

        [Fact]
        public void DeviceActivationIsAlwaysRefused()
        {
            api.sdkActivateSN("ANY-CODE", "SN-1");
            // Any activation code yields the license-invalid result, delivered through the login
            // queue.
            Assert.Equal(RestAPIResults.E_400_700001_TouchLicenseInvalid, Next(callbacks.LoginResults).result);
        }

        [Fact]
        public void DefaultSiteForACallUrl()
        {
            server.Data.Sites.Add(new MeetingServer.Site { siteName = "any", host = "10.0.0.1", port = 443 });
            server.Data.Sites.Add(new MeetingServer.Site { siteName = "east", host = "east.example", port = 8443, callUrlSuffix = "@east.example" });
            // The call URL ends with the second site's callUrlSuffix, so that site is expected to
            // win over the site that has no suffix.
            api.GetDefaultSite("1234@east.example");
            var (site, result) = ((AutonetTestServer, RestAPIResults))Next(callbacks.Others);
            Assert.Equal(RestAPIResults.NoError, result);
            Assert.Equal("east", site.siteName);
            Assert.Equal(8443, site.port);
        }
    }
}
