using System;
using VellaLix.Module.RestAPI;

namespace VellaLix.Service.Types
{
    public enum WinDeviceType
    {
        PC_CLIENT,
    }

    /// <summary>The meeting server this client talks to, as the user set it.</summary>
    public class DBAddressInfo
    {
        public string mServerAddress { get; set; }
        public string mDisplayAddress { get; set; }
        public bool isInDefaultPartition { get; set; }
        public bool isUserAssignDomain { get; set; }

        public override bool Equals(object obj)
        {
            return obj is DBAddressInfo other && mServerAddress == other.mServerAddress;
        }

        public override int GetHashCode() => mServerAddress?.GetHashCode() ?? 0;
    }

    /// <summary>A saved account of the login history.</summary>
    public class DBLoginUserInfo
    {
        public string userID { get; set; }
        public string password { get; set; }
        public bool storePassword { get; set; }
        public bool autoLogin { get; set; }
        public long date { get; set; }
        public int accountType { get; set; }
    }

    public class DBQRloginConfig
    {
        public bool isScanLoginMode { get; set; }
        public bool autoLogin { get; set; }
        public bool haveLogout { get; set; }
        public ScanLoginTickets tickets { get; set; }
    }

    public class DBEnterpriseDomain
    {
        public DBEnterpriseDomain(string domain, bool rememberDomain)
        {
            Domain = domain;
            RememberDomain = rememberDomain;
        }

        public string Domain { get; }
        public bool RememberDomain { get; }
    }

    /// <summary>
    /// The login response saved for an account that logs in by itself, found by the account and
    /// its protected password. Its securityKey is kept protected.
    /// </summary>
    public class DBUserAutoLoginInfo
    {
        public string userID { get; set; }
        public string password { get; set; }
        public string loginResponseInfo { get; set; }
        public DateTime startTime { get; set; }
    }

    public class PublicKeyResponse
    {
        /// <summary>The server's RSA public key as RSA key XML.</summary>
        public string pubKey { get; set; }
    }

    public class LoginTypeResponse
    {
        /// <summary>"encrypt" or "normal".</summary>
        public string loginType { get; set; }

        public bool IsEncryptLogin() => "encrypt".Equals(loginType);
    }

    public class DefaultServerConfigResponse
    {
        public string displayNameSupportCharacters { get; set; }
    }
}
