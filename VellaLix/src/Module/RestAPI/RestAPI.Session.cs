using System;
using System.Reactive.Linq;
using System.Text;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.http;

namespace VellaLix.Module.RestAPI
{
    /// <summary>The login-success handling, the requests that follow a login, and the SDK room handlers.</summary>
    public partial class RestAPI
    {
        /// <summary>
        /// A login the server accepted: the user's identity is applied and the result handed on.
        /// Anything that cannot be applied ends as ServerError.
        /// </summary>
        private void handleLoginSuccessResponse(LoginResponse response, RestAPIResults ret)
        {
            try
            {
                ApplyLoginResponse(response);
            }
            catch (Exception exception)
            {
                log.Info("handleLoginSuccessResponse exception:" + exception);
                ret = RestAPIResults.ServerError;
            }
            mCallbacks.onRestLoginResult(response, ret);
        }

        private void handleLogoutResponse(HttpResponse httpResponse)
        {
            handleAnonLogoutResponse(httpResponse);
        }

        /// <summary>A room logged in by its SN gets the same handling as a password login.</summary>
        private void handleGalvelioRoomLoginResponse(HttpResponse httpResponse)
        {
            handleLoginResponse(httpResponse);
        }

        /// <summary>A refused activation is handed on as a login result with its reason.</summary>
        private void handleGalvelioRoomTouchLicenseActiveResponse(HttpResponse httpResponse)
        {
            RestAPIResults ret = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGalvelioRoomTouchLicenseActiveResponse res: " + ret);
            if (ret != RestAPIResults.NoError)
            {
                mCallbacks.onRestLoginResult(httpResponse, ret);
            }
        }

        private ZoneDomainRequest CreateZoneDomainParam(WinDeviceType deviceType, string account)
        {
            return new ZoneDomainRequest { deviceType = deviceType.ToString(), account = account };
        }

        /// <summary>Looks up the zone domain of an account; a domain found becomes the server address for the login.</summary>
        private IObservable<RxHttpResult<ZoneDomainResponse>> GetZoneDomainObs(ZoneDomainRequest request)
        {
            return InitAPI.GetZoneDomain(request).Do(result =>
            {
                if (result.IsNoError() && !string.IsNullOrEmpty(result.Data?.domain))
                {
                    mUris.SetDomainServerAddress(result.Data.domain);
                }
            });
        }

        /// <summary>The user's base information refreshes the kept profile.</summary>
        private void GetBaseInfo()
        {
            FetchAfterLogin("GetBaseInfo", mUris.getBaseInfo(), buf =>
            {
                var profile = JsonUtil.toObject<UserProfile>(buf);
                if (profile != null) mUserProfile = profile;
            });
        }

        private void GetMakeCallBaseInfo()
        {
            FetchAfterLogin("GetMakeCallBaseInfo", mUris.getMakeCallBaseInfo(), null);
        }

        private void checkContactVersion()
        {
            FetchAfterLogin("checkContactVersion", mUris.getContactVersion(), null);
        }

        /// <summary>The server's SDK configuration goes to the provision.</summary>
        private void getServerConfig()
        {
            FetchAfterLogin("getServerConfig", mUris.getServerConfig(), setProvisionRemoteSDKConfig);
        }

        private void GetMultiConfig(string identity, long enterpriseSecurityConfigTimeMillis)
        {
            FetchAfterLogin("GetMultiConfig", mUris.getMultiConfig(identity, enterpriseSecurityConfigTimeMillis), null);
        }

        /// <summary>The device's media configuration goes to the provision.</summary>
        private void getDeviceConfig()
        {
            FetchAfterLogin("getDeviceConfig", mUris.getDeviceConfig(), setProvisionMediaConfig);
        }

        private void getDeviceList()
        {
            FetchAfterLogin("getDeviceList", mUris.getDeviceList(), null);
        }

        private void getCloudMeetingList(int page)
        {
            FetchAfterLogin("getCloudMeetingList", mUris.getCloudMeetingList(page), null);
        }

        private void FetchAfterLogin(string name, Uri uri, Action<string> keep)
        {
            HttpConnector.postExecute(new HttpGet(uri), httpResponse =>
            {
                RestAPIResults ret = GetRestResponseStatusCode(httpResponse);
                string buf = ret == RestAPIResults.NoError && httpResponse.hasData() ? Encoding.UTF8.GetString(httpResponse.Data) : null;
                log.Info(name + " res: " + ret + ", data: " + LogUtil.Base64Log(buf));
                if (buf != null) keep?.Invoke(buf);
            }, 5, null, true);
        }
    }
}
