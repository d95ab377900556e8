using System;
using System.Text;
using VellaLix.Utils;
using VellaLix.Utils.http;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The login window's account requests: verification codes, registration, the password policy,
    /// and the logins by code, QR code, scan ticket, token and third party. Where the server's
    /// refusal has another name in the view that handles it, the handler here picks that name.
    /// </summary>
    public partial class RestAPI
    {
        /// <summary>isRegister: a code to register the phone; otherwise a code to reset its password.</summary>
        public void restVerficationCode(string account, bool isRegister)
        {
            var body = new VerifyCodeRequest { phone = account, purpose = isRegister ? "register" : "forgot" };
            SendForResult(new HttpPost(mUris.getVerifyCode()), body, ret => mCallbacks.onRestGetVerificationCodeResult(ret));
        }

        /// <summary>A code to log in with (or to register the phone). A malformed phone is the view's wrong-phone result.</summary>
        public void restAnonymousVerficationCode(string phone, bool isRegister)
        {
            var body = new VerifyCodeRequest { phone = phone, purpose = isRegister ? "register" : "login" };
            SendForResult(new HttpPost(mUris.getVerifyCode()), body, ret => mCallbacks.onRestGetAnonymousVerficationCodeResult(
                ret == RestAPIResults.E_403_2030_PhoneNumberError ? RestAPIResults.E_403_2010_WrongCaptcha : ret));
        }

        public void restVerifyVerficationCode(string phone, string code)
        {
            var body = new VerifyCodeRequest { phone = phone, verifyCode = code };
            SendForResult(new HttpPost(mUris.getCheckVerifyCode()), body, ret => mCallbacks.onRestVerifyVerificationCodeResult(ret));
        }

        /// <summary>
        /// A wrong code is the view's invalid-code result, and a phone with no account is
        /// E_VERIFYCODE_ERROR, which leads the view to register the phone with the same code
        /// (RestRegisterAndLoginSetInfo).
        /// </summary>
        public void restVerifyCodeLogin(string phone, string code, string deviceDisplayName)
        {
            phoneRequest.phone = phone;
            phoneRequest.verifyCode = code;
            phoneRequest.deviceSn = loginAssistantRequest.deviceSn;
            phoneRequest.deviceDisplayName = deviceDisplayName;
            Send(new HttpPut(mUris.getVerifyCodeLogin()), phoneRequest, response => handleAccountLoginResponse(response, phone, ret =>
                ret == RestAPIResults.E_403_2034_VertifyCodeError ? RestAPIResults.E_400_2001_InvalidAccessToken
                : ret == RestAPIResults.E_403_2036_NotRegistered ? RestAPIResults.E_VERIFYCODE_ERROR
                : ret == RestAPIResults.E_403_2030_PhoneNumberError ? RestAPIResults.E_403_2010_WrongCaptcha
                : ret));
        }

        /// <summary>Registers the phone of the last code login with that code, and logs in.</summary>
        public void RestRegisterAndLoginSetInfo(string displayName, string password, string deviceDisplayName)
        {
            anonymousRegisterAndLoginRequest = new PhoneRegisterAndLoginRequest
            {
                phone = phoneRequest.phone,
                verifyCode = phoneRequest.verifyCode,
                displayName = displayName,
                password = password,
                deviceSn = loginAssistantRequest.deviceSn,
                deviceDisplayName = deviceDisplayName,
            };
            Send(new HttpPut(mUris.getRegisterAndLogin()), anonymousRegisterAndLoginRequest,
                response => handleAccountLoginResponse(response, anonymousRegisterAndLoginRequest.phone, ret => ret));
        }

        /// <summary>A password that the policy refuses is the view's E_CHARACTER_ILLEGAL.</summary>
        public void restRegisterAccountCode(string account, string name, string password, string email, string verificationCode)
        {
            var body = new RegisterRequest { account = account, name = name, password = password, email = email, verifyCode = verificationCode };
            SendForResult(new HttpPost(mUris.getRegister()), body, ret => mCallbacks.onRestRegisterResult(
                ret == RestAPIResults.E_403_3080_InvalidPassword ? RestAPIResults.E_CHARACTER_ILLEGAL : ret));
        }

        public void restCheckRegisterFormat(int type, string base64Value)
        {
            var body = new RegisterFormatRequest { type = type, value = base64Value };
            SendForResult(new HttpPost(mUris.getCheckRegisterFormat()), body, ret => mCallbacks.onRestCheckRegisterFormatResult(ret));
        }

        public void restEnhancePasswordConfig(string account)
        {
            HttpConnector.postExecute(new HttpGet(mUris.getEnhancePasswordConfig(account)), httpResponse =>
            {
                RestAPIResults ret = GetRestResponseStatusCode(httpResponse);
                var config = ret == RestAPIResults.NoError ? JsonUtil.toObject<EnhancePasswordConfigResponse>(Body(httpResponse)) : null;
                mCallbacks.onRestEnhancePasswordConfigResult(config != null && config.enhancePassword, ret);
            }, 5, null, true);
        }

        /// <summary>A new QR code; its id is kept for the status requests and the QR login.</summary>
        public void getLoginQRInfo()
        {
            var request = new HttpPost(mUris.getLoginQRCode());
            request.setData(JsonUtil.toJson(loginAssistantRequest));
            HttpConnector.postExecute(request, httpResponse =>
            {
                RestAPIResults ret = GetRestResponseStatusCode(httpResponse);
                var info = ret == RestAPIResults.NoError ? JsonUtil.toObject<LoginQRInfo>(Body(httpResponse)) : null;
                if (info != null)
                {
                    qrLoginRequest = new QrCodeLoginRequest { qrCodeId = info.qrCodeId, deviceSn = loginAssistantRequest.deviceSn };
                }
                mCallbacks.onRestLoginQRInfoResult(info, ret);
            }, 5, null, true);
        }

        public void getLoginQRcodeStatus()
        {
            HttpConnector.postExecute(new HttpGet(mUris.getLoginQRCodeStatus(qrLoginRequest?.qrCodeId)), httpResponse =>
            {
                RestAPIResults ret = GetRestResponseStatusCode(httpResponse);
                var status = ret == RestAPIResults.NoError ? JsonUtil.toObject<LoginQRstatus>(Body(httpResponse)) : null;
                mCallbacks.onRestLoginQRCodeStatus(status, ret);
            }, 5, null, true);
        }

        /// <summary>Logs in with the QR code that the phone confirmed.</summary>
        public void QRLogin()
        {
            Send(new HttpPut(mUris.getLoginQRCode()), qrLoginRequest, response => handleAccountLoginResponse(response, null, ret => ret));
        }

        /// <summary>Logs in with the tickets of the last QR login; tickets the server no longer knows are the view's invalid refresh token.</summary>
        public void RestCheckAutoScanLogin(ScanLoginTickets scanTickets)
        {
            tickets = scanTickets;
            Send(new HttpPut(mUris.getScanAutoLogin()), tickets, response => handleAccountLoginResponse(response, null, ret =>
                ret == RestAPIResults.invalid_token ? RestAPIResults.GalvelioRestAPIRefreshTokenInvalid : ret));
        }

        /// <summary>Logs in with a token from a launch link; the answer wraps the login in data.</summary>
        public void LXLogin(string loginToken, string loginPath)
        {
            PrepareLoginRequest();
            lxLoginRequest = new LXLoginRequest { loginToken = loginToken, loginPath = loginPath, deviceSn = loginAssistantRequest.deviceSn };
            Send(new HttpPut(mUris.getTokenLogin()), lxLoginRequest, handleTokenLoginResponse);
        }

        /// <summary>Logs in with the code that the platform's authorisation handed to the launch link.</summary>
        public void ThirdLogin(string platformType, string code, string personId)
        {
            thirdLoginRequest = new ThirdLoginRequest { platformCode = platformType, code = code, personId = personId, deviceSn = loginAssistantRequest.deviceSn };
            Send(new HttpPut(mUris.getThirdLogin()), thirdLoginRequest, response => handleAccountLoginResponse(response, null, ret => ret));
        }

        /// <summary>Looks up an enterprise by its domain or by an email address; the answer is handed on as LDAPResponse JSON.</summary>
        public void getLdapEnterpriseDomain(string domain)
        {
            HttpConnector.postExecute(new HttpGet(mUris.getLdapEnterpriseDomain(domain)), httpResponse =>
            {
                RestAPIResults ret = GetRestResponseStatusCode(httpResponse);
                mCallbacks.onRestEnterpriseDomainResponse(ret == RestAPIResults.NoError ? Body(httpResponse) : null, ret);
            }, 5, null, true);
        }

        /// <summary>
        /// A login answered with a LoginResponse body. The identity is the given one, or the user id
        /// the server sent; tickets sent with it are kept. A refusal is handed on with its
        /// HttpResponse and the result that pick names.
        /// </summary>
        private void handleAccountLoginResponse(HttpResponse httpResponse, string identity, Func<RestAPIResults, RestAPIResults> pick)
        {
            RestAPIResults ret = GetRestResponseStatusCode(httpResponse);
            if (ret != RestAPIResults.NoError)
            {
                mCallbacks.onRestLoginResult(httpResponse, pick(ret));
                return;
            }
            LoginResponse response = null;
            try
            {
                string buf = Body(httpResponse);
                log.Info("---login--- account login response:" + LogUtil.Base64Log(buf));
                response = JsonUtil.toObject<LoginResponse>(buf);
                response.indentity = identity ?? response.userProfile?.userId;
                if (response.tickets != null)
                {
                    tickets = response.tickets;
                }
            }
            catch (Exception exception)
            {
                log.Info("handleAccountLoginResponse exception:" + exception);
                mCallbacks.onRestLoginResult(response, RestAPIResults.ServerError);
                return;
            }
            handleLoginSuccessResponse(response, ret);
        }

        /// <summary>Sends the body as JSON and hands the answer to the handler.</summary>
        private void Send(HttpRequest request, object body, Action<HttpResponse> handler)
        {
            request.setData(JsonUtil.toJson(body));
            HttpConnector.postExecute(request, handler, 5, null, true);
        }

        /// <summary>Sends the body as JSON and hands on only the result.</summary>
        private void SendForResult(HttpRequest request, object body, Action<RestAPIResults> result)
        {
            Send(request, body, httpResponse => result(GetRestResponseStatusCode(httpResponse)));
        }

        private static string Body(HttpResponse httpResponse)
        {
            return httpResponse.hasData() ? Encoding.UTF8.GetString(httpResponse.Data) : null;
        }
    }
}
