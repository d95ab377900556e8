using System;
using System.Windows;
using FenmeVex.Service;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix.Service.RestAPI.Rx;

namespace FenmeVex.View.PopupWindows
{
    public enum ResetPasswordMode
    {
        Default,
        Enhancement
    }

    /// <summary>
    /// Asks for a new password when the server refused the current one, and changes it through
    /// the core. ResetAction gets 1 when the change is sent and 0 when the window closes; the
    /// result goes to the login window.
    /// </summary>
    public partial class ResetPasswordWindow : Window
    {
        private readonly ResetPasswordMode mode;
        private readonly LoginType loginType;
        private readonly string user;
        private readonly string pwd;

        public event Action<int> ResetAction;

        public bool IsClosed { get; private set; }

        /// <param name="pwd">The current password, or the SMS code of a verification-code login.</param>
        public ResetPasswordWindow(ResetPasswordMode mode, LoginType loginType, string user, string pwd, bool isPwdExpired)
        {
            InitializeComponent();
            this.mode = mode;
            this.loginType = loginType;
            this.user = user;
            this.pwd = pwd;
            ResetHintTb.Text = Res.GetString(isPwdExpired ? "PasswdExpiredTxt"
                : mode == ResetPasswordMode.Enhancement ? "StrongPwdRuleHintForChangePwd" : "inputPasswordEnhancementHint2");
            Closed += (s, e) =>
            {
                IsClosed = true;
                ResetAction?.Invoke(0);
            };
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            string newPwd = NewPwdPb.Password;
            if (newPwd != ConfirmPwdPb.Password || !UICommons.Base.Utils.CheckPasswordRules(newPwd, mode == ResetPasswordMode.Enhancement))
            {
                ErrorTb.Visibility = Visibility.Visible;
                return;
            }
            ErrorTb.Visibility = Visibility.Collapsed;
            ResetAction?.Invoke(1);

            bool byCode = loginType == LoginType.AccountVerifyCodeLogin;
            AccountService.GetService().ChangePassword(byCode ? "" : pwd, newPwd, user, byCode ? pwd : "")
                .XySubscribe(r =>
                {
                    if (r.IsNoError())
                    {
                        AccountService.GetService().LoginPassword = newPwd;
                    }
                    else
                    {
                        ErrorTb.Visibility = Visibility.Visible;
                    }
                    AppUIState.getIntance().LoginWindow.onRestChangedPasswordResult(r.Code);
                });
        }
    }
}
