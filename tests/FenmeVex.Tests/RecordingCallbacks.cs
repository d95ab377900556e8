/*
 * Records every result that the RestAPI reports through its callback interface, so that tests can
 * wait for it and inspect it. Login results and all other replies go into two separate blocking
 * queues. A test thread can block on either queue until the API's callback adds an entry. Because
 * every non-login reply shares the one Others queue, tests take those entries in order of arrival
 * and cast each one to the tuple shape they expect.
 */
using System.Collections.Concurrent;
using VellaLix.Module.RestAPI;

namespace FenmeVex.Tests
{
    /// <summary>The test's own IRestAPICallBacks: records what RestAPI hands on.</summary>
    public class RecordingCallbacks : IRestAPICallBacks
    {
        /// <summary>
        /// Counts 401 responses; tests read it directly to see how often the sign-out callback
        /// fired.
        /// </summary>
        public int Unauthorized;
        public readonly BlockingCollection<(object resp, RestAPIResults result)> LoginResults = new BlockingCollection<(object, RestAPIResults)>();
        public readonly BlockingCollection<object> Others = new BlockingCollection<object>();
        /// <summary>
        /// Stays null until a profile callback arrives, which lets a test tell that a failed login
        /// never produced a profile.
        /// </summary>
        public UserProfile Profile;

        public void onRestResponseWith401Error() => Unauthorized++;
        public void onRestLoginResult(object resp, RestAPIResults result) => LoginResults.Add((resp, result));
        /// <summary>
        /// Only the profile is kept; the enterprise, device, key and login-kind arguments are
        /// dropped.
        /// </summary>
        public void onRestUserProfileChanged(UserProfile userProfile, bool userInEnterprise, UserDevice userDevice, string securityKey, bool isTokenLogin, bool isThirdLogin) => Profile = userProfile;
        /// <summary>
        /// The callback adds a (response, result) tuple; a reader that casts to a different tuple
        /// shape gets an InvalidCastException.
        /// </summary>
        public void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse resp, RestAPIResults result) => Others.Add((resp, result));
        public void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults result) => Others.Add((resp, result));
        public void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults result) => Others.Add((resp, result));
        public void onRestGetDefaultSite(AutonetTestServer server, RestAPIResults result) => Others.Add((server, result));
        /// <summary>
        /// Callbacks that carry only a result add the bare RestAPIResults value rather than a
        /// tuple.
        /// </summary>
        public void onRestGetVerificationCodeResult(RestAPIResults result) => Others.Add(result);
        public void onRestVerifyVerificationCodeResult(RestAPIResults result) => Others.Add(result);
        public void onRestGetAnonymousVerficationCodeResult(RestAPIResults result) => Others.Add(result);
        public void onRestRegisterResult(RestAPIResults result) => Others.Add(result);
        public void onRestCheckRegisterFormatResult(RestAPIResults result) => Others.Add(result);
        public void onRestEnhancePasswordConfigResult(bool enhance, RestAPIResults result) => Others.Add((enhance, result));
        public void onRestLoginQRInfoResult(LoginQRInfo info, RestAPIResults result) => Others.Add((info, result));
        public void onRestLoginQRCodeStatus(LoginQRstatus status, RestAPIResults result) => Others.Add((status, result));
        public void onRestEnterpriseDomainResponse(string buf, RestAPIResults result) => Others.Add((buf, result));
    }
}
