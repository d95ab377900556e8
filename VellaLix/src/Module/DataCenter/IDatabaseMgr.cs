using System.Collections.Generic;
using VellaLix.Service.Types;

namespace VellaLix.Module.DataCenter
{
    /// <summary>The client's local store.</summary>
    public interface IDatabaseMgr
    {
        /// <summary>The saved accounts of the login history.</summary>
        List<DBLoginUserInfo> dbGetLoginUserList();
        /// <summary>Saves the account, in place of a saved one with the same userID.</summary>
        void dbUpdateLoginUser(DBLoginUserInfo user);
        void dbDeleteLoginUser(string userId);
        void dbClearAllLoginUser();

        /// <summary>The QR-login config as DBQRloginConfig JSON, or null when none is saved.</summary>
        string dbGetQRloginConfig();
        void dbUpdateQRloginConfig(DBQRloginConfig config);

        /// <summary>The saved enterprise domain, or null.</summary>
        DBEnterpriseDomain getEnterpriseDomain();
        /// <summary>The domain is kept only when RememberDomain is set.</summary>
        void dbUpdateEnterpriseDomain(DBEnterpriseDomain domain);

        /// <summary>The proxy info JSON, or null when none is saved.</summary>
        string dbGetProxyInfo();
        void dbUpdateProxyInfo(string json);

        /// <summary>The user's call records, newest last; empty when there are none.</summary>
        List<CallHistory> dbGetCallRecordInfoList(string userId);

        /// <summary>The saved server address, or the edition's default address.</summary>
        DBAddressInfo dbGetServerAddress();
        void dbUpdateServerAddress(DBAddressInfo info);

        /// <summary>The saved login of the account with this protected password, or null.</summary>
        DBUserAutoLoginInfo getUserAutoLoginInfo(string user, string protectedPwd);
        /// <summary>Saves the login of info.userID, in place of a saved one.</summary>
        void dbUpdateUserAutoLoginInfo(DBUserAutoLoginInfo info);
    }
}
