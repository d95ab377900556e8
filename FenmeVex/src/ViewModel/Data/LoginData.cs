namespace FenmeVex.ViewModel.Data
{
    /// <summary>This build's functions; AppUIManager logs every constant here.</summary>
    public static class AppFunConfigData
    {
        /// <summary>The servers of a custom edition, a JSON array of CustomServer.</summary>
        public const string CustomServers = "[]";
    }

    public enum LoginType
    {
        AccountPasswordLogin,
        AccountVerifyCodeLogin,
        AnonymousVerifyCodeLogin,
        TwoStepVerifyPasswordLogin,
        TwoStepVerifyVerifyCodeLogin,
        ScanQRCodeLogin
    }

    public enum ELoginState
    {
        E_LOGIN_INIT,
        E_LOGIN_LOGING,
        E_LOGIN_SUCCUSS,
        E_LOGIN_FAIL_UNKNOWN,
        E_LOGIN_FAIL_USER_PASSWORD,
        E_LOGIN_FAIL_NOT_ENTERPRISE
    }

    public enum VerifyCodeStatus
    {
        InitStatus,
        StartSending,
        VerifyCodeError,
        Expired
    }

    /// <summary>What an SMS verification code is asked for.</summary>
    public enum VerifyCodeSource
    {
        Register,
        ForgotPassword,
        VerifyCodeLogin,
        LoginJoinMeeting
    }

    /// <summary>Where a meeting is joined from.</summary>
    public enum ParticipateMeetingEnum
    {
        LoginJoinMeeting
    }

    /// <summary>Which of the program's windows is up.</summary>
    public enum ClientWindowState
    {
        Login
    }

    public class CountryCode
    {
        public CountryCode()
        {
        }

        public CountryCode(string code, string name)
        {
            Code = code;
            Name = name;
        }

        /// <summary>e.g. "+86".</summary>
        public string Code { get; set; }

        public string Name { get; set; }
    }

    /// <summary>An account of the login history.</summary>
    public class UserLoginInfo
    {
        public UserLoginInfo()
        {
        }

        public UserLoginInfo(string name, string pwd, bool storePwd, bool autoLogin, string displayName, long loginDate)
        {
            Name = name;
            Password = pwd;
            StorePassword = storePwd;
            AutoLogin = autoLogin;
            DisplayName = displayName;
            LoginDate = loginDate;
        }

        public string Name { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public bool StorePassword { get; set; }
        public bool AutoLogin { get; set; }
        public string DisplayName { get; set; } = string.Empty;
        /// <summary>1: logs in by token (QR or token login) instead of a typed password.</summary>
        public int AccountType { get; set; }
        /// <summary>DateTime ticks of the last login.</summary>
        public long LoginDate { get; set; }
    }
}
