using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using VellaLix.Service.Types;
using VellaLix.Utils;

namespace VellaLix.Module.DataCenter
{
    /// <summary>The local store as JSON files, one for each kind of data, in one folder.</summary>
    public class JsonDatabaseMgr : IDatabaseMgr
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private const string LoginUsersFile = "loginUsers.json";
        private const string QRloginConfigFile = "qrLoginConfig.json";
        private const string EnterpriseDomainFile = "enterpriseDomain.json";
        private const string ProxyInfoFile = "proxyInfo.json";
        private const string CallRecordsFile = "callRecords.json";
        private const string ServerAddressFile = "serverAddress.json";
        private const string AutoLoginFile = "autoLogin.json";

        private readonly string mFolder;
        private readonly object mLock = new object();

        /// <param name="folder">null: the product's folder in the user's application data</param>
        public JsonDatabaseMgr(string folder)
        {
            mFolder = folder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FenmeVex");
            Directory.CreateDirectory(mFolder);
        }

        public List<DBLoginUserInfo> dbGetLoginUserList()
        {
            return Read<List<DBLoginUserInfo>>(LoginUsersFile) ?? new List<DBLoginUserInfo>();
        }

        public void dbUpdateLoginUser(DBLoginUserInfo user)
        {
            lock (mLock)
            {
                var users = dbGetLoginUserList();
                users.RemoveAll(u => u.userID == user.userID);
                users.Add(user);
                Write(LoginUsersFile, users);
            }
        }

        public void dbDeleteLoginUser(string userId)
        {
            lock (mLock)
            {
                var users = dbGetLoginUserList();
                users.RemoveAll(u => u.userID == userId);
                Write(LoginUsersFile, users);
            }
        }

        public void dbClearAllLoginUser()
        {
            Write(LoginUsersFile, new List<DBLoginUserInfo>());
        }

        public string dbGetQRloginConfig()
        {
            return ReadText(QRloginConfigFile);
        }

        public void dbUpdateQRloginConfig(DBQRloginConfig config)
        {
            Write(QRloginConfigFile, config);
        }

        public DBEnterpriseDomain getEnterpriseDomain()
        {
            return Read<DBEnterpriseDomain>(EnterpriseDomainFile);
        }

        public void dbUpdateEnterpriseDomain(DBEnterpriseDomain domain)
        {
            Write(EnterpriseDomainFile, new DBEnterpriseDomain(domain.RememberDomain ? domain.Domain : string.Empty, domain.RememberDomain));
        }

        public string dbGetProxyInfo()
        {
            return ReadText(ProxyInfoFile);
        }

        public void dbUpdateProxyInfo(string json)
        {
            lock (mLock)
            {
                File.WriteAllText(Path.Combine(mFolder, ProxyInfoFile), json);
            }
        }

        public List<CallHistory> dbGetCallRecordInfoList(string userId)
        {
            var records = Read<Dictionary<string, List<CallHistory>>>(CallRecordsFile);
            return records != null && userId != null && records.TryGetValue(userId, out List<CallHistory> list) ? list : new List<CallHistory>();
        }

        public DBAddressInfo dbGetServerAddress()
        {
            string address = CustomAppUri.GetInstance().GetServerAddress();
            return Read<DBAddressInfo>(ServerAddressFile) ?? new DBAddressInfo { mServerAddress = address, mDisplayAddress = address };
        }

        public void dbUpdateServerAddress(DBAddressInfo info)
        {
            Write(ServerAddressFile, info);
        }

        public DBUserAutoLoginInfo getUserAutoLoginInfo(string user, string protectedPwd)
        {
            var saved = Read<List<DBUserAutoLoginInfo>>(AutoLoginFile);
            return saved?.FirstOrDefault(i => i.userID == user && i.password == protectedPwd);
        }

        public void dbUpdateUserAutoLoginInfo(DBUserAutoLoginInfo info)
        {
            lock (mLock)
            {
                var saved = Read<List<DBUserAutoLoginInfo>>(AutoLoginFile) ?? new List<DBUserAutoLoginInfo>();
                saved.RemoveAll(i => i.userID == info.userID);
                saved.Add(info);
                Write(AutoLoginFile, saved);
            }
        }

        /// <summary>A file that is missing or cannot be read gives null.</summary>
        private T Read<T>(string name) where T : class
        {
            string text = ReadText(name);
            try
            {
                return JsonUtil.toObject<T>(text);
            }
            catch (Exception e)
            {
                log.Warn("cannot read " + name + ": " + e.Message);
                return null;
            }
        }

        private string ReadText(string name)
        {
            lock (mLock)
            {
                string path = Path.Combine(mFolder, name);
                return File.Exists(path) ? File.ReadAllText(path) : null;
            }
        }

        private void Write(string name, object value)
        {
            lock (mLock)
            {
                File.WriteAllText(Path.Combine(mFolder, name), JsonConvert.SerializeObject(value, Formatting.Indented));
            }
        }
    }
}
