using VellaLix.Module.DataCenter;
using VellaLix.Module.RestAPI;
using VellaLix.Service.GalvelioService.GalvelioEvent;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;

namespace VellaLix.Service
{
    /// <summary>
    /// The core service the program calls: REST requests and the local store. Results come back
    /// as events of the service.
    /// </summary>
    public interface IGalvelioService
    {
        /// <summary>The events that carry the results.</summary>
        GalvelioEvents AccessEvents();

        InitRestAPI InitAPI();

        void restLogin(string account, string password, LoginResponse lastResponse);
        void restAnonymousLogin(string displayName);
        void LXLogin(string loginToken, string loginPath);
        void restThirdLogin(string platformType, string code, string personId);

        void getLoginQRInfo();
        void getLoginQRcodeStatus();
        void QRLogin();
        void RestCheckAutoScanLogin(ScanLoginTickets tickets);

        /// <summary>isRegister: true for registration, false for a forgotten password.</summary>
        void restVerficationCode(string account, bool isRegister);
        void restVerifyVerficationCode(string phone, string code);
        void restAnonymousVerficationCode(string phone, bool isRegister);
        /// <summary>deviceDisplayName is empty for an account's own login, and the display name for an anonymous one.</summary>
        void restVerifyCodeLogin(string phone, string code, string deviceDisplayName);

        void restRegisterAccountCode(string account, string name, string password, string email, string verificationCode);
        /// <summary>type 0: value is a Base64 email address.</summary>
        void restCheckRegisterFormat(int type, string base64Value);
        void RestRegisterAndLoginSetInfo(string displayName, string password, string deviceDisplayName);
        void restEnhancePasswordConfig(string account);

        void getLdapEnterpriseDomain(string domain);
        DBEnterpriseDomain getEnterpriseDomain();
        void dbUpdateEnterpriseDomain(DBEnterpriseDomain domain);

        void dbGetLoginUser(string userId);
        void dbUpdateLoginUser(DBLoginUserInfo user);
        void dbDeleteLoginUser(string userId);
        void dbClearAllLoginUser();
        string dbGetQRloginConfig();
        void dbUpdateProxyInfo(string json);
        void dbGetCallRecordInfoList(string userId);
        DBUserAutoLoginInfo getUserAutoLoginInfo(string user, string protectedPwd);
    }

    public static class GalvelioServiceFactory
    {
        private static readonly object sync = new object();
        private static GalvelioService.GalvelioService instance;

        /// <summary>The one service, made at first use over the store in the user's application-data folder.</summary>
        public static IGalvelioService getGalvelioService()
        {
            return Instance();
        }

        /// <summary>Makes the one service over the given store, in place of the one there was.</summary>
        public static IGalvelioService init(IDatabaseMgr store)
        {
            lock (sync)
            {
                return instance = new GalvelioService.GalvelioService(store);
            }
        }

        public static IDatabaseMgr getDatabaseMgr()
        {
            return Instance().DatabaseMgr;
        }

        public static VellaLix.Module.RestAPI.RestAPI getRestAPI()
        {
            return Instance().RestApi;
        }

        private static GalvelioService.GalvelioService Instance()
        {
            lock (sync)
            {
                return instance ?? (instance = new GalvelioService.GalvelioService(new JsonDatabaseMgr(null)));
            }
        }
    }
}
