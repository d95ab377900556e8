/*
 * Wraps the client's REST calls to the meeting service. Each call builds a request from the shared
 * RestUris and Provision objects, sends it through HttpConnector or one of the Rx sub-APIs, and
 * turns the reply into a RestAPIResults code that goes back through IRestAPICallBacks.
 * GetRestResponseStatusCode is the one mapper from HTTP status and body error code to result
 * codes; every HttpResponse handler here uses it, and it is also installed as the static Rx status
 * mapper. Login is a chain: an optional zone-domain query, then the public key, then the login
 * type, then the login itself, with one unencrypted retry. A successful login stores the security
 * key, user id and call URI on RestUris and Provision before the follow-up requests go out, so
 * later calls carry that identity; anonymous logout clears them again.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Security;

using log4net;

using VellaLix.Utils;
using VellaLix.Utils.http;
using VellaLix.Utils.Common;
using VellaLix.Service.Types;
using VellaLix.Module.DataCenter;
using VellaLix.Service.RestAPI.Rx;
using System.Management;

namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        /// <summary>
        /// Holds the server address, secure key, user id and model, from which request URLs are
        /// built; the four sub-APIs are constructed with this same object.
        /// </summary>
        public RestUris mUris;
        /// <summary>
        /// Device and media settings that the setters below write and that a successful login fills
        /// with the user's id, call URI and display name.
        /// </summary>
        private Provision mProvision;
        /// <summary>
        /// Last applied login response, assigned in ApplyLoginResponse.
        /// </summary>
        public LoginResponse loginData;
        /// <summary>
        /// Receives every result of this class; the handlers report through it instead of returning
        /// values.
        /// </summary>
        private IRestAPICallBacks mCallbacks;
        private string mChangedPassword = string.Empty;
        private IDatabaseMgr mDbMgr;
        private UserProfile mUserProfile = new UserProfile();
        public LoginAssistantRequest loginAssistantRequest;
        private PhoneRegisterAndLoginRequest anonymousRegisterAndLoginRequest;
        private System.Device.Location.GeoCoordinateWatcher mGeoCoordinateWatcher = null;
        private string mGalvelioRoomSn = "";
        private int mConnectTestSeq = 0;
        /// <summary>
        /// Read once in the constructor and shared by Provision and LogSystemInfo.
        /// </summary>
        private CPUSpec mCpuSpec = null;
        /// <summary>
        /// Builds all shared state in a fixed order, because later objects depend on earlier ones.
        /// </summary>
        public RestAPI(IRestAPICallBacks callbacks,IDatabaseMgr dbMgr, WinDeviceType deviceType)
        {
            mCallbacks = callbacks;
            mDbMgr = dbMgr;

            mUris = new RestUris(deviceType);
            loginAssistantRequest = new LoginAssistantRequest();
            // The assistant request gets the system serial at construction, so it is set before
            // any caller reads the public field.
            loginAssistantRequest.deviceSn = SysInfoUtil.getSystemSerial();

            //获取设备信息
            mCpuSpec = new CPUSpec();
            // Provision takes the CPU spec, so mCpuSpec has to exist before this line.
            mProvision = new Provision(deviceType , mCpuSpec);

            // StatusMapper is static, so the instance constructed last decides how Rx calls map
            // responses, and its mCallbacks receives their 401 notifications.
            RxRestAPI.StatusMapper = GetRestResponseStatusCode;
            // All four sub-APIs get the same mUris, so address, key and user-id changes made
            // through this class reach the RestUris object they were given.
            InitAPI = new InitRestAPI(mUris);
            AccountAPI = new AccountRestAPI(mUris);
            MeetingAPI = new MeetingRestAPI(mUris);
            AppAPI = new AppRestAPI(mUris, mProvision);
        }


        /// <summary>
        /// Delegates to the URI holder, which keeps the per-server and per-user request state.
        /// </summary>
        public void ResetData()
        {
            mUris.ResetData();
        }

        /// <summary>
        /// Passes call state to the URI holder, which may use it when building later call-related
        /// URLs.
        /// </summary>
        public void UpdateCallInfo(WinXYSDK.CallStateChangedInfoManaged callInfo)
        {
            mUris.UpdateCallInfo(callInfo);
        }

        public MeetingRestAPI MeetingAPI { get; }

        /// <summary>
        /// 获取应用相关API
        /// </summary>
        public AppRestAPI AppAPI { get; }

        public InitRestAPI InitAPI { get; }

        public AccountRestAPI AccountAPI { get; }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Writes the vendor, model, OS caption and version, and CPU details to the log. Any
        /// failure, including one from the WMI query, is logged only as a stack trace and does not
        /// propagate.
        /// </summary>
        public void LogSystemInfo()
        {
            try
            {
                log.Info("SysInfo: Manufactuer = " + SysInfoUtil.getManufacturer());
                log.Info("SysInfo: Model       = " + SysInfoUtil.getModel());

                //操作系统
                using (ManagementClass mc = new ManagementClass("Win32_OperatingSystem"))
                using (ManagementObjectCollection moc = mc.GetInstances())
                {
                    // Win32_OperatingSystem normally yields one instance; each one is disposed by
                    // the inner using block after its two properties are logged.
                    foreach (ManagementObject mo in moc)
                    {
                        using (mo)
                        {
                            // The null-conditional operator leaves the value part empty rather
                            // than throwing when the property has no value.
                            log.Info("SysInfo: OS Caption  = " + mo.Properties["Caption"].Value?.ToString());
                            log.Info("SysInfo: OS Version  = " + mo.Properties["Version"].Value?.ToString());
                        }
                    }
                }

                //CPU
                log.Info("SysInfo: CPU Name                      = " + mCpuSpec.CPU_Name);
                // These values come from the CPUSpec built in the constructor, not from a fresh
                // query.
                log.Info("SysInfo: CPU MaxClockSpeed             = " + mCpuSpec.CPU_MaxClockSpeed.ToString());
                log.Info("SysInfo: CPU NumberOfCores             = " + mCpuSpec.CPU_NumberOfCores.ToString());
                log.Info("SysInfo: CPU NumberOfLogicalProcessors = " + mCpuSpec.CPU_NumberOfLogicalProcessors.ToString());
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }
        /// <summary>
        /// Creates the shared login request lazily. The anonymous, SDK and normal login paths all
        /// use this one object, and each overwrites only the fields it sets.
        /// </summary>
        private void PrepareLoginRequest()
        {
            // Returns once the request exists, so fields written by an earlier login stay in place
            // for the next one.
            if (loginRequest != null) return;
            lock (this)
            {
                loginRequest = new LoginRequest();
                //示例数据
                loginRequest.account = "";
                // The serial is read only when the object is first created; later logins reuse it.
                loginRequest.deviceSn = SysInfoUtil.getSystemSerial();
                loginRequest.deviceType = 5;
                loginRequest.model = "";
                loginRequest.password = "";
            }
        }

        /// <summary>
        /// Maps a response to a RestAPIResults code. A null response gives NoResponse and any 2xx
        /// gives NoError. Otherwise the body is parsed for an errorCode and the pair (HTTP status,
        /// errorCode) picks the result. Example: status 403 with body errorCode 2001 gives
        /// E_403_2001_InvalidAccountPsw, while 403 with an unlisted code gives
        /// E_403_UserPasswordError.
        /// </summary>
        public RestAPIResults GetRestResponseStatusCode(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                log.Info("GetRestResponseStatusCode httpResponse is null");
                return RestAPIResults.NoResponse;
            }
            int responseCode = httpResponse.Code;
            if (responseCode >= 200 && responseCode < 300)
            {
                return RestAPIResults.NoError;
            }

            // Stays -1 when there is no body or it parses to null, which lands in each inner
            // switch's default branch.
            int errorCode = -1;
            if (httpResponse.hasData())
            {
                try
                {
                    // Parse failures end up in the catch: for example, status 400 with a non-JSON
                    // body returns ServerError before the switch runs.
                    string data = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("GetRestResponseStatusCode exception data is: " + data);
                    var exceptionResponse = (RestAPIExecptionResponse)JsonUtil.toObject(data, typeof(RestAPIExecptionResponse));
                    if (exceptionResponse != null)
                    {
                        errorCode = exceptionResponse.errorCode;
                    }
                }
                catch (Exception e)
                {
                    log.Info("GetRestResponseStatusCode exception : " + e.ToString());
                    // A 401 signs the user out whatever its body holds.
                    if (responseCode != 401)
                    {
                        // Every status except 401 stops here on a bad body; a 401 falls through to
                        // the switch so the sign-out callback still fires.
                        return RestAPIResults.ServerError;
                    }
                }
            }


            switch (responseCode)
            { //HTTP Status-Code
                //400 BAD_REQUEST
                case 400:
                    {   //自定义错误码
                        // The same errorCode can mean different things under different statuses:
                        // 2030 is PasswordExpired under 400 but PhoneNumberError under 403, and
                        // 2034 is ActivationCodeError versus VertifyCodeError.
                        switch (errorCode)
                        {
                            case 1000003:
                                {
                                    return RestAPIResults.E_1000003_UserRegisterInLockedDays;
                                }
                            case 1000004:
                                {
                                    return RestAPIResults.E_1000004_UserLoginUseCustomClient;
                                }
                            case 1000005:
                                {
                                    return RestAPIResults.E_1000005_NeedNormalLoginAgain;
                                }
                            // Code 2016 maps to the result whose name carries 403, even when it
                            // arrives with status 400.
                            case 2016:
                                {
                                    return RestAPIResults.E_403_2016_RestrictedUser;
                                }
                            //通用错误码
                            case 2030:
                                {
                                    return RestAPIResults.E_400_2030_PasswordExpired;
                                }

                            case 2034:
                                {
                                    return RestAPIResults.E_400_2034_ActivationCodeError;
                                }

                            case 2037:
                                {
                                    return RestAPIResults.E_400_2037_BindCodeError;
                                }
                            case 3080:
                                {
                                    return RestAPIResults.E_400_3080_InvalidPassword;
                                }
                            case 3903:
                                {
                                    return RestAPIResults.E_400_3903_NotEnterpriseMeeting;
                                }
                            case 3904:
                                {
                                    return RestAPIResults.E_400_3904_NoStorageSpace;
                                }
                            // Both 700001 and 700002 map to the same invalid-license result.
                            case 700001:
                            case 700002:
                                {
                                    //连接码不正确
                                    return RestAPIResults.E_400_700001_TouchLicenseInvalid;
                                }
                            case 700003:
                                {
                                    //连接码已被使用
                                    return RestAPIResults.E_400_700003_TouchLicenseUsed;
                                }

                            case 600001:
                                {
                                    //Email已存在
                                    return RestAPIResults.E_40X_600001_EmailExist;
                                }

                            case 639:
                                {
                                    //个人会议室存储空间超标
                                    return RestAPIResults.USER_CONF_STORAGE_EXCEED;
                                }
                            case 640:
                                {
                                    //企业会议室存储空间超标
                                    return RestAPIResults.DEP_CONF_STORAGE_EXCEED;
                                }
                            case 641:
                                {
                                    //单场会议存储空间超标
                                    return RestAPIResults.ENT_CONF_STORAGE_EXCEED;
                                }
                            case 90002:
                                {
                                    return RestAPIResults.invalid_token;
                                }
                            case 90003:
                                {
                                    return RestAPIResults.invalid_grant;
                                }
                            case 467:
                                {
                                    return RestAPIResults.RECORD_EXCEED_CONCURRENCY_LIMIT;
                                }
                            case 2004:
                                {
                                    return RestAPIResults.E_400_2004_Emptyaccount;
                                }
                            case 2009:
                                {
                                    return RestAPIResults.E_400_2009_PHONE_Need_CountryCode;
                                }
                            case 2025:
                                {
                                    return RestAPIResults.E_400_2025_permission_expired;
                                }
                            case 2050:
                                {
                                    return RestAPIResults.E_400_2050_STR_REGISTER_ERROR_FOR_TAIWAN;
                                }
                            case 3069:
                                {
                                    return RestAPIResults.E_400_3069_enterprise_forbid_change_name;
                                }
                            default:
                                {
                                    return RestAPIResults.E_400_Error;
                                }
                        }
                    }
                // The body's errorCode is ignored for 401, and the callback is a side effect of
                // every mapping, so each 401 mapped here notifies the callbacks.
                case 401:
                    mCallbacks.onRestResponseWith401Error();
                    return RestAPIResults.E_401_InvalidConfPassword;
                //403 FORBIDDEN
                case 403:
                    {
                        // Codes 1000003, 1000004, 2016 and 600001 give the same results under 403
                        // as under 400.
                        switch (errorCode)
                        {
                            case 1000003:
                                {
                                    return RestAPIResults.E_1000003_UserRegisterInLockedDays;
                                }
                            case 1000004:
                                {
                                    return RestAPIResults.E_1000004_UserLoginUseCustomClient;
                                }
                            case 2008:
                                {
                                    return RestAPIResults.E_403_2008_InvalidDeviceSn;
                                }
                            case 2016:
                                {
                                    return RestAPIResults.E_403_2016_RestrictedUser;
                                }
                            case 2018:
                                {
                                    return RestAPIResults.E_403_2018_NotEnterpriseUser;
                                }
                            //通用错误码
                            case 2001:
                                {
                                    return RestAPIResults.E_403_2001_InvalidAccountPsw;
                                }

                            case 2009:
                                {
                                    return RestAPIResults.E_403_2009_TooManyCountCode;
                                }

                            case 2024:
                                {
                                    return RestAPIResults.E_403_2024_LOGIN_LICENSE_MAX_COUNT_EXCEED;
                                }

                            case 2030:
                                {
                                    return RestAPIResults.E_403_2030_PhoneNumberError;
                                }
                            case 2032:
                                {
                                    return RestAPIResults.E_403_2032_AlreadyRegistered;
                                }
                            case 2033:
                                {
                                    return RestAPIResults.E_403_2033_PhoneNumberNull;
                                }
                            case 2034:
                                {
                                    return RestAPIResults.E_403_2034_VertifyCodeError;
                                }
                            case 2035:
                                {
                                    return RestAPIResults.E_403_2035_MaxRequestTimes;
                                }
                            case 2036:
                                {
                                    return RestAPIResults.E_403_2036_NotRegistered;
                                }
                            case 2040:
                                {
                                    return RestAPIResults.E_403_2040_PasswordExpired;
                                }
                            case 2043:
                                {
                                    return RestAPIResults.E_403_2043_TwoStepVerify;
                                }
                            case 3080:
                                {
                                    return RestAPIResults.E_403_3080_InvalidPassword;
                                }
                            case 4101:
                                {
                                    return RestAPIResults.E_403_4101_MaxRequestTimes;
                                }
                            case 4102:
                                {
                                    return RestAPIResults.E_403_4102_VerifyCodeSendOver5TimesPer24H;
                                }
                            case 4103:
                                {
                                    return RestAPIResults.E_403_4103_PswErrorOver5Times;
                                }
                            case 4104:
                                {
                                    return RestAPIResults.E_403_4104_PasswordError;
                                }
                            case 600001:
                                {
                                    //Email已存在
                                    return RestAPIResults.E_40X_600001_EmailExist;
                                }
                            default:
                                {
                                    return RestAPIResults.E_403_UserPasswordError;
                                }

                        }
                    }
                //410 GONE

                case 410:

                    // Every 410 maps to VersionTooLow whatever the body says.
                    return RestAPIResults.E_410_VersionTooLow;

                case 500:
                    // Under 500, only errorCode 1000010 is singled out; any other 5xx status
                    // reaches the outer default.
                    switch (errorCode)
                    {
                        case 1000010:
                            return RestAPIResults.E_500_1000010_REGIST_NOT_SUPPORT;
                        default:
                            return RestAPIResults.ServerError;
                    }

                //402 PAYMENT_REQUIRED
                case 402:
                // 402 shares the default branch, so it and any unlisted status such as 404 or 3xx
                // map to ServerError.
                default:
                    return RestAPIResults.ServerError;
            }
        }




        /// <summary>
        /// The address set here is what ServerAddress returns and what the login flow reads for the
        /// login-type query.
        /// </summary>
        public void setServerAddress(DBAddressInfo info)
        {
            mUris.SetServerAddress(info);
        }


        public void setDomainServerAddress(string addr)
        {
            mUris.SetDomainServerAddress(addr);
        }


        public DBAddressInfo ServerAddress()
        {
            return mUris.ServerAddress;
        }

        public void setCustomerKey(string customerKey)
        {
            mUris.SetCustomerKey(customerKey);
        }

        /// <summary>
        /// Per-flow request and state fields; only loginRequest and phoneRequest are used or
        /// created in the methods here.
        /// </summary>
        private ThirdLoginRequest thirdLoginRequest = null;
        LoginRequest loginRequest = null;
        QrCodeLoginRequest qrLoginRequest = null;
        LXLoginRequest lxLoginRequest = null;
        private ScanLoginTickets tickets = null;
        private string sitePathId = null;
        private PhoneLoginRequest phoneRequest = new PhoneLoginRequest();

        /// <summary>
        /// idle 时获取登录请求数据
        /// </summary>
        /// <returns></returns>
        public LoginRequest getLoginRequest()
        {
            // Makes sure the shared request exists before handing it out, so the result is never
            // null.
            PrepareLoginRequest();
            return loginRequest;
        }

        public void setProvisionMediaConfig(string config)
        {
            mProvision.mediaConfig = config;
        }

        public void setProvisionRemoteSDKConfig(string config)
        {
            mProvision.RemoteSDKConfig = config;
        }

        public void setDisplayName(string displayName)
        {
            mProvision.displayName = displayName;
        }

        /// <summary>
        /// Returns true only when the stored flag actually changed; setting the same value again
        /// returns false and writes nothing.
        /// </summary>
        public bool setEnableIce(bool enable)
        {
            if (enable != mProvision.enableIce)
            {
                mProvision.enableIce = enable;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same change-detection rule as setEnableIce: true only if the flag flipped.
        /// </summary>
        public bool setFaceDetectEnable(bool enable)
        {
            if (mProvision.enableFaceDetect != enable)
            {
                mProvision.enableFaceDetect = enable;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Without an argument the orientation is set to 22.
        /// </summary>
        public void setFeccOri(int ori = 22)
        {
            mProvision.feccOri = ori;
        }

        public void setMediaProxy(string hostAddr, int port)
        {
            // An empty host or a port of -1 clears the forced media address; otherwise host and
            // port are joined, so host h with port 8080 gives "h:8080".
            mProvision.KEY_FORCE_MEDIA_REMOTE_ADDR = (hostAddr == string.Empty) || (port == -1) ? string.Empty : hostAddr + ":" + port.ToString();
        }

        /// <summary>
        /// 设置吱口令的视频参数
        /// </summary>
        /// <param name="param">视频参数类</param>
        public void setAppVideoParam(AppVideoParam param)
        {
            // Copies the parameter object field by field onto the provision; nothing here
            // validates the values.
            mProvision.maxFrameRateRx = param.MaxRxFrameRate;
            mProvision.maxFrameRateTx = param.MaxTxFrameRate;
            mProvision.maxResolutionRx = param.MaxRxResolution;
            mProvision.maxResolutionTx = param.MaxTxResolution;
            mProvision.enableThumb360p = param.EnableThumb360p;
            mProvision.layoutMode = param.layoutMode;
            mProvision.encoderGroups = param.EncoderGroupsPVTX;
            // The single MaxBandwidth value is used for both the downlink and uplink limits.
            mProvision.KEY_DBA_DOWN_LINK_LIMIT = param.MaxBandwidth;
            mProvision.KEY_DBA_UP_LINK_LIMIT = param.MaxBandwidth;
        }


        /// <summary>
        /// 设置去访问服务器用到的代理
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="username"></param>
        /// <param name="pwd"></param>
        public void setSOCKSProxyParam(string ip, int port, string username, string pwd)
        {
            // Stores the SOCKS proxy settings on the provision; nothing is sent by this method.
            mProvision.SocksProxyIp = ip;
            mProvision.SocksProxyPort = port;
            mProvision.SocksProxyUserName = username;
            mProvision.SocksProxyPassword = pwd;
        }

        /// <summary>
        /// Sends the shared login request with only the display name changed, as a PUT to the
        /// anonymous login URL; the reply is handled by handlAnonymouseLoginResponse.
        /// </summary>
        public void anonymousLogin(string displayName)
        {
            PrepareLoginRequest();

            log.Info("<--anonymousLogin--> displayName :" + displayName);
            // The display name is written into the shared request and remains there for later
            // logins unless they overwrite it.
            loginRequest.deviceDisplayName = displayName;
            String json = JsonUtil.toJson(loginRequest);

            Uri uri = mUris.getAnonymousLoginUrl();
            HttpRequest request = new HttpPut(uri);
            request.setData(json);
            HttpConnector.postExecute(request, handlAnonymouseLoginResponse, 5, null, true);
        }

        private void handlAnonymouseLoginResponse(HttpResponse httpResponse)
        {
            // Anything other than NoError skips parsing and reports a null response with the
            // mapped status.
            RestAPIResults status = GetRestResponseStatusCode(httpResponse);
            log.Info(String.Format("handlAnonymouseLoginResponse,result:{0}", status));

            LoginResponse response = null;
            if (status == RestAPIResults.NoError)
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handlAnonymouseLoginResponse:" + LogUtil.Base64Log(" " + buf));
                try
                {
                    response = (LoginResponse)JsonUtil.toObject(buf, typeof(LoginResponse));
                    // The identity is copied from the shared request's account, which is whatever
                    // the last login path stored there.
                    response.indentity = loginRequest.account;
                    // Applying the response sends follow-up requests and notifies the callbacks
                    // before onRestLoginResult is called below.
                    ApplyLoginResponse(response);

                }
                catch (Exception exception)
                {
                    log.Info("handlAnonymouseLoginResponse, JsonUtil.toObject exception:" + exception.StackTrace);
                    // Any exception while parsing or applying the response turns success into
                    // ServerError, but response may already be non-null and is passed on as it is.
                    status = RestAPIResults.ServerError;
                }
            }
            // Called once on every path, after any profile update from ApplyLoginResponse.
            mCallbacks.onRestLoginResult(response, status);
        }

        /// <summary>
        /// Keeps the identity of a logged-in user on the URIs and the provision, sends the
        /// follow-up requests and hands the profile to the callbacks.
        /// </summary>
        private void ApplyLoginResponse(LoginResponse response)
        {
            // Order matters: the key and user id go onto mUris before the follow-up requests
            // below, so those requests are built with the new identity.
            loginData = response;
            mUris.mSecureKey = response.securityKey;
            // A response with no profile leaves no user id.
            mUris.userid = response.userProfile?.id ?? -1;
            // userDevice is read without a null check, so a response lacking it throws here; in
            // the anonymous handler that exception becomes ServerError.
            mProvision.deviceId = response.userDevice.id;
            var profile = response.userProfile;
            if (profile != null)
            {
                mProvision.id = profile.id.ToString();
                // A server-supplied callUri wins; otherwise one is built from the profile id and
                // device type, for example id 42 and type T give "42@T".
                mProvision.uri = string.IsNullOrEmpty(response.callUri) ? buildCallUri(profile.id.ToString(), mProvision.deviceType) : response.callUri;
                mProvision.displayName = profile.displayName;
            }
            // The software version is set on every successful login, whether or not a profile was
            // present.
            mProvision.softwareVersion = VersionUtil.getSoftwareVersion();
            GetBaseInfo();
            GetMakeCallBaseInfo();
            checkContactVersion();
            // Get user domain/common/file config

            getServerConfig();
            // Passes the identity already set by the caller and the enterprise security-config
            // timestamp from the response.
            GetMultiConfig(response.indentity, response.enterpriseSecurityConfigTimeMillis);

            getDeviceConfig();
            getDeviceList();
            getCloudMeetingList(-1);
            // The profile callback comes last, after every follow-up request has been started, and
            // receives the same securityKey that was stored on mUris.
            mCallbacks.onRestUserProfileChanged(response.userProfile, response.userInEnterprise, response.userDevice, response.securityKey, false, false);
        }

        /// <summary>
        /// 匿名视频 请求JoinURI
        /// </summary>
        /// <param name="shareCode">视频码</param>
        public void anonymousCallInfo(string shareCode)
        {
            log.Info("<--getSDKCallUriInfo--> shareCode :" + shareCode);
            // Sent as a GET and handled by handleAnonymousCallInfo, which reports under
            // CallInfoType.ANONYMOUS.
            Uri uri = mUris.getAnonymousCallUriInfo(shareCode);
            HttpRequest httpGet = new HttpGet(uri);
            HttpConnector.postExecute(httpGet, handleAnonymousCallInfo, 5, null, true);
        }

        private void handleAnonymousCallInfo(HttpResponse httpResponse)
        {
            RestAPIResults ret = GetRestResponseStatusCode(httpResponse);
            // Success alone is not enough: an empty body also takes the else branch and reports a
            // null info object with NoError.
            if (ret == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleAnonymousCallInfo <--get call url info --> buf :" + LogUtil.Base64Log(buf));
                CallUrlInfoResponse resp = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
                mCallbacks.onRestCallUrlInfo(CallInfoType.ANONYMOUS, resp, ret);
            }
            else
            {
                mCallbacks.onRestCallUrlInfo(CallInfoType.ANONYMOUS, null, ret);
            }
        }

        public void anonymousLogout()
        {
            // A PUT to the logout URL; its result is only logged, and no callback is made.
            var uri = mUris.getLogout();
            var request = new HttpPut(uri);
            HttpConnector.postExecute(request, handleAnonLogoutResponse, 5, null, true);
        }

        private void handleAnonLogoutResponse(HttpResponse httpResponse)
        {
            // The state below is reset whatever the status, so a failed logout still clears the
            // local identity.
            RestAPIResults status = GetRestResponseStatusCode(httpResponse);
            // "@DESK" is the provision URI after logout; the key is emptied and the user id goes
            // back to -1, matching a profile-less login.
            mProvision.uri = "@DESK";
            mProvision.displayName = "";
            mUris.mSecureKey = "";
            mUris.userid = -1;
            log.Info("handleAnonLogoutResponse res: " + status.ToString());

        }

        /// <summary>
        /// Fills the shared request with the given credentials and sends it as a non-encrypted PUT
        /// login; the reply goes to handleLoginResponse.
        /// </summary>
        public void sdkLogin(string extId, string username, string password)
        {
            PrepareLoginRequest();

            loginRequest.deviceDisplayName = string.Empty;

            loginRequest.account = username;
            loginRequest.password = password;
            // The model is the username with "Win" appended, for example "user1" gives "user1Win".
            loginRequest.model = username + "Win";

            String json = JsonUtil.toJson(loginRequest);

            Uri uri = mUris.getLogin(false);
            HttpRequest request = new HttpPut(uri);
            request.setData(json);
            log.Info("sdk login loginRequest:" + LogUtil.Base64Log(loginRequest.ToString()));
            HttpConnector.postExecute(request, handleLoginResponse, 5, null, true);
        }

        public void sdkLogout()
        {
            // Uses the SDK logout URL; the reply is handled by handleLogoutResponse.
            Uri uri = mUris.getSDKLogout();
            HttpRequest request = new HttpPut(uri);
            HttpConnector.postExecute(request, handleLogoutResponse, 5, null, true);
        }

        public void sdkGetUser(string extId, string displayName, string extUserId)
        {
            // 设置指定企业的用户 URL
            Uri uri = mUris.getSDKUser(extId, displayName, extUserId);
            // 创建获取用户的请求
            HttpRequest request = new HttpGet(uri);
            // 发送请求
            HttpConnector.postExecute(request, handleSDKUserResponse, 5, null, true);
        }

        public void sdkLoginSN(string extId, string sn)
        {
            // Sends a PUT whose JSON body has the serial and the fixed model "winsdk"; the reply
            // goes to handleGalvelioRoomLoginResponse.
            Uri uri = mUris.getSDKLoginSN(extId);
            HttpRequest request = new HttpPut(uri);
            request.setData("{ \"sn\": \"" + sn + "\", \"model\": \"winsdk\" }");
            HttpConnector.postExecute(request, handleGalvelioRoomLoginResponse, 5, null, true);
        }

        //galvelioRoom激活码激活
        public void sdkActivateSN(string activateCode, string sn)
        {
            // A POST with the activation code, serial and model "winsdk" in a hand-built JSON
            // body; the reply goes to handleGalvelioRoomTouchLicenseActiveResponse.
            Uri uri = mUris.getSDKActivateSN();
            HttpRequest request = new HttpPost(uri);
            request.setData("{  \"activationCode\": \"" + activateCode + "\",  \"sn\": \"" + sn + "\",  \"model\":\"winsdk\" }");
            HttpConnector.postExecute(request, handleGalvelioRoomTouchLicenseActiveResponse, 5, null, true);
        }

        /// <summary>
        /// Posts the serialized request to the enterprise-specific conference URL; the reply is
        /// handled by handleSDKConferenceResponse.
        /// </summary>
        public void sdkGetConference(string extId, SDKConferenceRequest request)
        {
            // 设置请求地址
            Uri uri = mUris.getSDKConference(extId);
            // 实例化JSON串
            string json = JsonUtil.toJson(request);
            // 创建请求
            HttpRequest httpRequest = new HttpPost(uri);
            // 添加JSON体
            httpRequest.setData(json);

            // 发送请求
            HttpConnector.postExecute(httpRequest, handleSDKConferenceResponse, 5, null, true);
        }

        //根据http响应结果来分发
        private void handleSDKUserResponse(HttpResponse httpResponse)
        {
            // On success with a body, the parsed user is reported with NoError; on failure or an
            // empty body, null is reported with the mapped status.
            RestAPIResults ret = GetRestResponseStatusCode(httpResponse);
            if ((ret == RestAPIResults.NoError) && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                var resp = (SDKUserResponse)JsonUtil.toObject(buf, typeof(SDKUserResponse));
                mCallbacks.onRestSDKUserResponse(resp, RestAPIResults.NoError);
            }
            else
            {
                mCallbacks.onRestSDKUserResponse(null, ret);
            }
        }

        /// <summary>
        /// Follows the same success and failure pattern as handleSDKUserResponse, for conference
        /// responses.
        /// </summary>
        private void handleSDKConferenceResponse(HttpResponse httpResponse)
        {
            RestAPIResults ret = GetRestResponseStatusCode(httpResponse);
            if ((ret == RestAPIResults.NoError) && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                var resp = (SDKConferenceResponse)JsonUtil.toObject(buf, typeof(SDKConferenceResponse));
                mCallbacks.onRestSDKConferenceResponse(resp, RestAPIResults.NoError);
            }
            else
            {
                mCallbacks.onRestSDKConferenceResponse(null, ret);
            }
        }

        /// <summary>
        /// With a cached login response, the network is skipped and the success path runs through
        /// HttpConnector.postRunAction. Otherwise a zone-domain query may come first, and its error
        /// code is reported directly if it fails.
        /// </summary>
        public void Login(String username, String password, LoginResponse loginRep)
        {
            if (loginRep != null)
            {
                HttpConnector.postRunAction(() => { handleLoginSuccessResponse(loginRep, RestAPIResults.NoError); });
                return;
            }

            // Only when the URI holder asks for it: the zone domain is resolved before credentials
            // are sent, so LoginAction runs against the resolved domain.
            if (mUris.IsNeedQueryZoneDomain())
            {
                ZoneDomainRequest zoneDomainRequest = CreateZoneDomainParam(WinDeviceType.PC_CLIENT, username);
                
                GetZoneDomainObs(zoneDomainRequest).XySubscribe(result => {
                    if (result.IsNoError()) {
                        LoginAction(username, password);
                    } else {
                        mCallbacks.onRestLoginResult(null, result.Code);
                    }
                }, exception => {
                    // An exception from the zone query carries no result code, so it is reported
                    // as ServerError.
                    mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                });
            }
            else
            {
                LoginAction(username, password);
            }
        }


        /// <summary>
        /// Prepares the shared request, then chains two Rx calls: fetch the public key, then ask
        /// the server which login type the account uses. The login itself is sent with encryption
        /// only if the server asks for it.
        /// </summary>
        private void LoginAction(String username, String password)
        {
            PrepareLoginRequest();

            loginRequest.deviceDisplayName = string.Empty;

            loginRequest.account = username;
            loginRequest.password = password;
            loginRequest.model = username + "Win";
            // The request records whether PasswordProtection classes this password as enhanced.
            loginRequest.enhancePassword = PasswordProtection.IsEnhancePassword(password);

            // The model is also stored on mUris, which keeps it with the other state used for
            // building URLs.
            mUris.model = loginRequest.model;

            log.Info("normal login loginRequest:" + LogUtil.Base64Log(loginRequest.ToString()));

            this.InitAPI.GetPublicKey().SelectMany(pubKeyRes => {
                if (pubKeyRes.IsNoError()) {
                    // The public key is kept on the shared request so the later login call can use
                    // it.
                    loginRequest.pubKey = pubKeyRes.Data.pubKey;
                    return this.InitAPI.GetLoginType(loginRequest.account, mUris.ServerAddress?.mServerAddress);
                } else {
                    // Throwing inside SelectMany routes the key failure to the error handler
                    // below, which reports the code carried by the exception.
                    throw new RxHttpException(pubKeyRes.Code);
                }
            }).XySubscribe(authRes => {
                if (authRes.IsNoError()) {
                    LoginWithRequest(authRes.Data.IsEncryptLogin());
                } else {
                    // A failed login-type lookup is reported as ServerError, not with its own
                    // code.
                    mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                }
            }, exception => {
                log.Info(string.Format("login error:{0}", exception));
                // Only RxHttpException carries a RestAPIResults code; any other exception reports
                // ServerError.
                if (exception is RxHttpException httpException) {
                    mCallbacks.onRestLoginResult(null, httpException.Code);
                } else {
                    mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                }
            });
        }

        /// <summary>
        /// Sends the shared request through InitAPI, subscribing on the task pool; the encrypt flag
        /// is passed on so HandleLoginResponse can decide whether to retry.
        /// </summary>
        private void LoginWithRequest(bool encryptLogin) {
            this.InitAPI.Login(loginRequest, encryptLogin).SubscribeOnTaskPool().XySubscribe(result => {
                this.HandleLoginResponse(result, encryptLogin);
            });
        }

        /// <summary>
        /// Joins the two parts with "@"; for example "42" and "T" give "42@T".
        /// </summary>
        private string buildCallUri(string value, string type)
        {
            return value + "@" + type;
        }
        



        /// <summary>
        /// Handles a reply whose login data is wrapped in a data field and hands it to the same
        /// success path as the other login handlers.
        /// </summary>
        private void handleTokenLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults ret = GetRestResponseStatusCode(httpResponse);
            
            TokenLoginResponse tokenResp = null;
            LoginResponse loginRep = null;
            if (ret == RestAPIResults.NoError)
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---login--- handleTokenLoginResponse:" + LogUtil.Base64Log(buf));
                    tokenResp = (TokenLoginResponse)JsonUtil.toObject(buf, typeof(TokenLoginResponse));
                    if (tokenResp != null)
                    {
                        loginRep = tokenResp.data;

                        // A Ralvozo login gets an empty identity; any other gets the account from
                        // the shared request.
                        loginRep.indentity = mUris.isRalvozoLogin ? "" : loginRequest.account;
                        handleLoginSuccessResponse(loginRep, ret);
                    }
                }
                catch (Exception exception)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + exception.StackTrace);
                    ret = RestAPIResults.ServerError;
                    mCallbacks.onRestLoginResult(loginRep, ret);
                }
            }
            else
                mCallbacks.onRestLoginResult(httpResponse, ret);
        }

        /// <summary>
        /// Success stamps the identity and continues to handleLoginSuccessResponse. For an
        /// encrypted attempt, E_1000005_NeedNormalLoginAgain resends the same request unencrypted.
        /// Because that retry passes false, a second E_1000005 is reported instead of looping.
        /// </summary>
        private void HandleLoginResponse(RxHttpResult<LoginResponse> result, bool encryptLogin = false) {
            if(result.IsNoError()) {
                var response = result.Data;
                log.Info("---login--- response:" + LogUtil.Base64Log(JsonUtil.toJson(response)));
                // The identity is empty for a Ralvozo login; otherwise it is the account that was
                // sent.
                response.indentity = mUris.isRalvozoLogin ? "" : loginRequest?.account;
                handleLoginSuccessResponse(response, result.Code);
            } else {
                log.Info("---login--- errorMsg:" + result.ErrorDataBuf);
                if (encryptLogin && result.Code == RestAPIResults.E_1000005_NeedNormalLoginAgain) {
                    LoginWithRequest(false);
                } else {
                    // On failure, the raw error body is parsed into an ErrorResponse and passed to
                    // the callbacks with the mapped code.
                    ErrorResponse errorRes = JsonUtil.toObject<ErrorResponse>(result.ErrorDataBuf);
                    mCallbacks.onRestLoginResult(errorRes, result.Code);
                }
            }
        }
        
        /// <summary>
        /// Handles the HttpResponse form of a login reply, used by sdkLogin. A first login that
        /// requires a password change is turned into E_400_3080_InitPassword instead of the success
        /// path.
        /// </summary>
        private void handleLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults ret = GetRestResponseStatusCode(httpResponse);

            LoginResponse response = null;
            if (ret == RestAPIResults.NoError)
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---login--- response:" + LogUtil.Base64Log(buf));
                    response = (LoginResponse)JsonUtil.toObject(buf, typeof(LoginResponse));
                    
                    // The null-conditional operator gives a null identity if no shared request has
                    // been created yet.
                    response.indentity = mUris.isRalvozoLogin ? "" : loginRequest?.account;
                    if (response.initPassword)
                    {
                        log.Info("handleLoginResponse, first login need change password");
                        ret = RestAPIResults.E_400_3080_InitPassword;
                        // Here the callback's first argument is the raw HttpResponse, not the
                        // parsed LoginResponse.
                        mCallbacks.onRestLoginResult(httpResponse, ret);
                    }
                    else
                    {
                        handleLoginSuccessResponse(response, ret);
                    }
                }
                catch (Exception exception)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + exception.StackTrace);
                    // A parse failure or an exception from the success path becomes ServerError,
                    // with whatever response had been parsed so far.
                    ret = RestAPIResults.ServerError;
                    mCallbacks.onRestLoginResult(response, ret);
                }
            }
            else
                mCallbacks.onRestLoginResult(httpResponse, ret);

        }

        //获取默认站点
        public void GetDefaultSite(string callUrl)
        {
            // Sends a GET for the default site of the given call URL and handles the reply inline.
            // The callback fires only on success with a body that parses; any other outcome is
            // only logged.
            Uri uri = mUris.getDefaultSite(callUrl);
            HttpRequest httpGet = new HttpGet(uri);
            HttpConnector.postExecute(httpGet, (HttpResponse httpResponse) =>
            {
                RestAPIResults ret = GetRestResponseStatusCode(httpResponse);
                log.Info("handleGetDefaultSite res: " + ret.ToString());
                //没有错误
                if ((ret == RestAPIResults.NoError) && httpResponse.hasData())
                {
                    try
                    {
                        string buf = Encoding.UTF8.GetString(httpResponse.Data);
                        log.Info("<--handleGetDefaultSite resp info --> buf :" + buf);
                        // The parsed server is passed on with NoError; a parse exception is logged
                        // and no callback is made.
                        AutonetTestServer server = (AutonetTestServer)JsonUtil.toObject(buf, typeof(AutonetTestServer));
                        mCallbacks.onRestGetDefaultSite(server, ret);
                    }
                    catch (Exception e)
                    {
                        log.Error(e.ToString());
                    }
                }

            }, 5, null, true);
        }
    }
}
