using System;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Text;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.http;

namespace VellaLix.Service.RestAPI.Rx
{
    /// <summary>The requests made before a login: public key, login type, the login itself, and the server's defaults.</summary>
    public class InitRestAPI : RxRestAPI
    {
        public InitRestAPI(RestUris uris) : base(uris)
        {
        }

        public IObservable<RxHttpResult<PublicKeyResponse>> GetPublicKey()
        {
            return GetObjectResultObservable<PublicKeyResponse>(new HttpGet(uris.getPublicKey()));
        }

        public IObservable<RxHttpResult<LoginTypeResponse>> GetLoginType(string account, string serverAddress)
        {
            return GetObjectResultObservable<LoginTypeResponse>(new HttpGet(uris.getLoginType(account, serverAddress)));
        }

        /// <summary>
        /// An encrypted login sends the password encrypted with the server's public key (RSA,
        /// PKCS#1 v1.5, Base64), which the request carries in pubKey as RSA key XML.
        /// </summary>
        public IObservable<RxHttpResult<LoginResponse>> Login(LoginRequest request, bool encryptLogin)
        {
            string json = JsonUtil.toJson(request);
            if (encryptLogin)
            {
                var copy = JsonUtil.toObject<LoginRequest>(json);
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(request.pubKey);
                    copy.password = Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(request.password ?? string.Empty), false));
                }
                json = JsonUtil.toJson(copy);
            }
            var put = new HttpPut(uris.getLogin(encryptLogin));
            put.setData(json);
            return GetObjectResultObservable<LoginResponse>(put);
        }

        public IObservable<RxHttpResult<DefaultServerConfigResponse>> GetDefaultServerConfig(string keyType)
        {
            return GetObjectResultObservable<DefaultServerConfigResponse>(new HttpGet(uris.getDefaultServerConfig(keyType)));
        }

        /// <summary>The third-party platform list as JSON text (a ThirdPlatformResponse).</summary>
        public IObservable<RxHttpResult<string>> GetThirdPlatform()
        {
            return GetStringResultObservable(new HttpGet(uris.getThirdPlatform()));
        }

        public IObservable<RxHttpResult<ZoneDomainResponse>> GetZoneDomain(ZoneDomainRequest request)
        {
            var post = new HttpPost(uris.getZoneDomain());
            post.setData(JsonUtil.toJson(request));
            return GetObjectResultObservable<ZoneDomainResponse>(post);
        }
    }

    /// <summary>Account requests made once logged in.</summary>
    public class AccountRestAPI : RxRestAPI
    {
        public AccountRestAPI(RestUris uris) : base(uris)
        {
        }

        /// <summary>
        /// Changes the account's password; an empty oldPwd with a verifyCode resets a forgotten one.
        /// A wrong or expired code is the view's E_MODIFY_PASSWORD_ERROR.
        /// </summary>
        public IObservable<RxHttpResult> ChangePassword(string oldPwd, string newPwd, string account, string verifyCode)
        {
            var put = new HttpPut(uris.getChangePassword());
            put.setData(JsonUtil.toJson(new ChangePasswordRequest { account = account, oldPassword = oldPwd, newPassword = newPwd, verifyCode = verifyCode }));
            return GetNoDataResultObservable(put).Select(result => result.Code == RestAPIResults.E_403_2034_VertifyCodeError
                ? new RxHttpResult(RestAPIResults.E_MODIFY_PASSWORD_ERROR, result.ErrorDataBuf) : result);
        }
    }

    /// <summary>Requests about this client application and its device settings.</summary>
    public class AppRestAPI : RxRestAPI
    {
        private readonly Provision mProvision;

        public AppRestAPI(RestUris uris, Provision provision) : base(uris)
        {
            mProvision = provision;
        }
    }
}
