using System;
using System.Collections.Specialized;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Web;
using FenmeVex.ViewModel.Data;
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils;

namespace FenmeVex.Service
{
    /// <summary>
    /// The account of this session: how it logs in, its password and its login state.
    /// </summary>
    public class AccountService
    {
        private static readonly Lazy<AccountService> Lazy = new Lazy<AccountService>(() => new AccountService());

        public static AccountService GetService()
        {
            return Lazy.Value;
        }

        private AccountService()
        {
        }

        private string loginPassword = string.Empty;
        private SecureString loginSecurePwd;

        /// <summary>The session joins a meeting without an account.</summary>
        public bool AnonymousLogin { get; set; }

        /// <summary>The meeting number of an anonymous join.</summary>
        public string AnonymousCodeStr { get; set; } = string.Empty;

        /// <summary>The whole link of an anonymous join (code=, addr=, displayName=).</summary>
        public string AnonymousFulllStr { get; set; } = string.Empty;

        /// <summary>The meeting room does not let anonymous users in: the phone must be verified.</summary>
        public bool IsCmrNotSupportAnonymousCall { get; set; }

        /// <summary>A third-party sign-in is under way.</summary>
        public bool IsThirdAuth { get; set; }

        public UserLoginInfo LoginUserInfo { get; set; } = new UserLoginInfo();

        public bool IsLoginSuccessed { get; set; }

        public bool IsUserLogined => IsLoginSuccessed;

        /// <summary>A launch link asked to log in and join by itself.</summary>
        public bool IsSchemeCallAutoLogin { get; set; }

        public bool IsStrongPasswordMode { get; set; } = VersionUtil.PasswordEnhancementMode;

        /// <summary>The launch link is a token login.</summary>
        public bool IsTokenLogin => AppService.GetService().IsTokenLogin();

        /// <summary>The launch link carries a login token and path.</summary>
        public bool IsLxLogin => !string.IsNullOrEmpty(NameValueCollection.Get("loginToken")) && !string.IsNullOrEmpty(NameValueCollection.Get("loginPath"));

        /// <summary>The query parameters of the launch link.</summary>
        public NameValueCollection NameValueCollection => HttpUtility.ParseQueryString(AppService.GetService().Link?.Query ?? string.Empty);

        /// <summary>The plain form of LoginSecurePwd; setting either sets both.</summary>
        public string LoginPassword
        {
            get { return loginPassword; }
            set
            {
                loginPassword = value ?? string.Empty;
                loginSecurePwd = new SecureString();
                foreach (char c in loginPassword)
                {
                    loginSecurePwd.AppendChar(c);
                }
                loginSecurePwd.MakeReadOnly();
            }
        }

        /// <summary>The password as the password box gives it.</summary>
        public SecureString LoginSecurePwd
        {
            get { return loginSecurePwd; }
            set
            {
                loginSecurePwd = value;
                loginPassword = string.Empty;
                if (value != null)
                {
                    IntPtr bstr = Marshal.SecureStringToBSTR(value);
                    try
                    {
                        loginPassword = Marshal.PtrToStringBSTR(bstr);
                    }
                    finally
                    {
                        Marshal.ZeroFreeBSTR(bstr);
                    }
                }
            }
        }

        public bool IsLoginPwdHasContent()
        {
            return !string.IsNullOrEmpty(LoginPassword);
        }

        /// <summary>
        /// Changes the password of account through the core: with the old password, or with the
        /// SMS verification code for a forgotten one. The result comes on the caller's (UI) thread.
        /// </summary>
        public IObservable<RxHttpResult> ChangePassword(string oldPwd, string newPwd, string account, string verifyCode)
        {
            return GalvelioServiceFactory.getRestAPI().AccountAPI.ChangePassword(oldPwd, newPwd, account, verifyCode)
                .ObserveOn(DispatcherScheduler.Current);
        }
    }
}
