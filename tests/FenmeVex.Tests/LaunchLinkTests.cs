/*
 * Feeds launch-link URLs to AppService and checks how it classifies them and what it parses out.
 * Each OnReceiveLink replaces the stored link, except one with an unknown scheme, which is ignored
 * and leaves the previous link and its classification in place.
 */
using FenmeVex.Service;
using FenmeVex.Util;
using Xunit;

namespace FenmeVex.Tests
{
    /// <summary>Launch links as AppService receives and classifies them.</summary>
    public class LaunchLinkTests
    {
        private readonly AppService app = AppService.GetService();

        [Fact]
        public void JoinMeetingLinksPublicAndPrivate()
        {
            app.OnReceiveLink("torrera-caplink://joinMeeting?code=900100&displayName=Eve");
            Assert.True(app.IsPubJoinMeetingLink());
            Assert.False(app.IsTokenLogin() || app.IsThirdAuthLink() || app.IsPriLink());
            // AnalysisCommon takes the value after "code=" from the full link.
            Assert.Equal("900100", StringHandle.AnalysisCommon(app.LinkUrl, "code="));
            // A display name is decoded only when it is Base64 of readable text.
            Assert.False(StringHelper.IsBase64Encode("Anna"));
            Assert.True(StringHelper.IsBase64Encode("RXZl"));

            // The private scheme matches even though its path is spelled JoinMeeting, and it
            // counts as a join link but not as a public one.
            app.OnReceiveLink("torrera-private-caplink://JoinMeeting?code=900200");
            Assert.True(app.IsPriJoinMeetingLink());
            Assert.True(app.IsJoinMeetingLink());
            Assert.False(app.IsPubLink());
        }

        [Fact]
        public void TokenLoginNeedsTypeLoginAndNoNumber()
        {
            app.OnReceiveLink("torrera-caplink://login?loginToken=t1&loginPath=sso&type=login");
            Assert.True(app.IsTokenLogin());
            Assert.Equal("t1", app.Link.LoginToken);
            Assert.Equal("sso", app.Link.LoginPath);
            // Parsing a token link also fills AccountService's query values.
            Assert.Equal("t1", AccountService.GetService().NameValueCollection.Get("loginToken"));

            // The same token parameters plus a meeting number are no longer a token login; the
            // number is parsed instead.
            app.OnReceiveLink("torrera-caplink://joinMeeting?loginToken=t1&loginPath=sso&type=login&number=900100");
            Assert.False(app.IsTokenLogin());
            Assert.Equal("900100", app.Link.Number);
        }

        [Fact]
        public void ThirdPartyCallbackAndAWrongPrefixIgnored()
        {
            app.OnReceiveLink("torrera-caplink://thridAuth?type=wx&code=c1&personId=p1");
            Assert.True(app.IsThirdAuthLink());
            Assert.Equal("type=wx&code=c1&personId=p1", app.Link.Query);

            app.OnReceiveLink("other-caplink://joinMeeting?code=1");
            Assert.Equal("torrera-caplink://thridAuth?type=wx&code=c1&personId=p1", app.LinkUrl);
            Assert.True(app.IsThirdAuthLink());
        }
    }
}
