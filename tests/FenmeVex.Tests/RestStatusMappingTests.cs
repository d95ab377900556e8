/*
 * Checks how the RestAPI turns an HTTP response into a RestAPIResults value, without using a
 * server. Each test builds a response by hand and calls GetRestResponseStatusCode, which returns
 * synchronously. The mapping depends on both the HTTP status and the JSON errorCode in the body.
 * The only side effect is the 401 callback, which the recorder counts.
 */
using System.Text;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils.http;
using Xunit;

namespace FenmeVex.Tests
{
    public class RestStatusMappingTests
    {
        private readonly RecordingCallbacks callbacks = new RecordingCallbacks();
        /// <summary>
        /// Built with no server address, because the status mapping is pure and needs no network.
        /// </summary>
        private readonly RestAPI api;

        public RestStatusMappingTests()
        {
            api = new RestAPI(callbacks, null, WinDeviceType.PC_CLIENT);
        }

        private static HttpResponse Response(int code, string body = null)
        {
            // A null body stays null rather than becoming an empty byte array, so the tests can
            // cover bodiless responses.
            return new HttpResponse(code, body == null ? null : Encoding.UTF8.GetBytes(body));
        }

        [Fact]
        public void SuccessIgnoresBody()
        {
            // A 2xx status gives NoError without parsing the body, so a non-JSON body does no
            // harm.
            Assert.Equal(RestAPIResults.NoError, api.GetRestResponseStatusCode(Response(204, "not json")));
        }

        [Fact]
        public void SameErrorCodeMeansDifferentResultsUnder400And403()
        {
            // Error code 2030 maps to different results under 400 and 403, so the status must be
            // read before the code.
            Assert.Equal(RestAPIResults.E_400_2030_PasswordExpired, api.GetRestResponseStatusCode(Response(400, "{\"errorCode\":2030}")));
            Assert.Equal(RestAPIResults.E_403_2030_PhoneNumberError, api.GetRestResponseStatusCode(Response(403, "{\"errorCode\":2030}")));
            Assert.Equal(RestAPIResults.E_400_Error, api.GetRestResponseStatusCode(Response(400)));
            // A 403 whose errorCode is not listed falls back to the generic user-password result,
            // while a 400 with no body gives E_400_Error.
            Assert.Equal(RestAPIResults.E_403_UserPasswordError, api.GetRestResponseStatusCode(Response(403, "{\"errorCode\":1}")));
            // Distinct results keep distinct values, so the views tell them apart.
            Assert.NotEqual(RestAPIResults.E_400_2034_ActivationCodeError, api.GetRestResponseStatusCode(Response(403, "{\"errorCode\":2043}")));
            Assert.NotEqual(RestAPIResults.DEP_CONF_STORAGE_EXCEED, api.GetRestResponseStatusCode(Response(403, "{\"errorCode\":2001}")));
            Assert.NotEqual(RestAPIResults.E_CHARACTER_ILLEGAL, api.GetRestResponseStatusCode(Response(403, "{\"errorCode\":2018}")));
        }

        [Fact]
        public void Unauthorized401FiresCallback()
        {
            // A 401 ignores the body and fires onRestResponseWith401Error once per response, which
            // is why the count goes from 1 to 2.
            Assert.Equal(RestAPIResults.E_401_InvalidConfPassword, api.GetRestResponseStatusCode(Response(401)));
            Assert.Equal(1, callbacks.Unauthorized);
            // A body that is not JSON still signs the user out.
            Assert.Equal(RestAPIResults.E_401_InvalidConfPassword, api.GetRestResponseStatusCode(Response(401, "<html>")));
            Assert.Equal(2, callbacks.Unauthorized);
        }

        [Fact]
        public void GoneServerErrorAndUnlistedStatuses()
        {
            Assert.Equal(RestAPIResults.E_410_VersionTooLow, api.GetRestResponseStatusCode(Response(410)));
            Assert.Equal(RestAPIResults.E_500_1000010_REGIST_NOT_SUPPORT, api.GetRestResponseStatusCode(Response(500, "{\"errorCode\":1000010}")));
            Assert.NotEqual(api.GetRestResponseStatusCode(Response(401)), api.GetRestResponseStatusCode(Response(500, "{\"errorCode\":1000010}")));
            // A 500 with an unlisted errorCode, and an unlisted status such as 404, both collapse
            // to ServerError.
            Assert.Equal(RestAPIResults.ServerError, api.GetRestResponseStatusCode(Response(500, "{\"errorCode\":7}")));
            Assert.Equal(RestAPIResults.ServerError, api.GetRestResponseStatusCode(Response(404)));
        }

        [Fact]
        public void NoResponseAndUnreadableBody()
        {
            Assert.Equal(RestAPIResults.NoResponse, api.GetRestResponseStatusCode(null));
            // A 403 with an unreadable body becomes ServerError, and only 401 raises the callback,
            // so the count stays at 0.
            Assert.Equal(RestAPIResults.ServerError, api.GetRestResponseStatusCode(Response(403, "<html>")));
            Assert.Equal(0, callbacks.Unauthorized);
        }
    }
}
