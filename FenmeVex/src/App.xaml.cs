using System;
using System.Net.NetworkInformation;
using System.Windows;
using log4net;
using FenmeVex.Common;
using FenmeVex.Service;
using FenmeVex.View;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.GalvelioService.Enhancement;
using VellaLix.Service.GalvelioService.GalvelioEvent;
using VellaLix.Service.Types;
using VellaLix.Utils;

namespace FenmeVex
{
    public partial class App : Application
    {
        private static readonly ILog log = LogManager.GetLogger("App");

        /// <summary>
        /// Starts logging and the core service (which takes the saved server address), takes a
        /// launch link from the command line, routes the core's results to the login window and
        /// shows it; a remembered account with auto-login then logs in by itself.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            log4net.Config.XmlConfigurator.Configure();
            log.Info("FenmeVex starts, args: " + string.Join(" ", e.Args));

            IGalvelioService core = GalvelioServiceFactory.getGalvelioService();
            if (e.Args.Length > 0)
            {
                AppService.GetService().OnReceiveLink(e.Args[0]);
            }

            LoginWindow loginWindow = new LoginWindow();
            LoginViewModel viewModel = (LoginViewModel)loginWindow.DataContext;
            RouteCoreEvents(core.AccessEvents(), loginWindow, viewModel);
            NetworkChange.NetworkAvailabilityChanged += (s, args) => RunOnUIThread(() => viewModel.UpdateNetworkState(args.IsAvailable));

            // The link is handled before the window is known to AppUIState, so a join-meeting
            // link only prepares the anonymous join, which the window's Loaded handler starts.
            AppService.GetService().SchemeCallEventObservable.Subscribe(link => OnSchemeCall(loginWindow, link));
            if (AppService.GetService().Link != null)
            {
                AppService.GetService().SchemeCall();
            }

            AppUIState.getIntance().LoginWindow = loginWindow;
            MainWindow = loginWindow;
            loginWindow.InitLoginWindow();
            // The saved QR-login config picks the first page; the saved accounts fill the history.
            viewModel.updateQRloginConfig(JsonUtil.toObject<DBQRloginConfig>(core.dbGetQRloginConfig()));
            core.dbGetLoginUser(string.Empty);
            // A launch link's own login (token or third-party) runs instead of the remembered one.
            if (!AccountService.GetService().AnonymousLogin && !AppService.GetService().IsTokenLogin() && !AppService.GetService().IsThirdAuthLink())
            {
                AppUIState.getIntance().mActionAutoLogin = () => viewModel.triggerAutoLogin();
            }
            loginWindow.Loaded += (s, args) => AppUIState.getIntance().mActionAutoLogin?.Invoke();
            loginWindow.Show();
        }

        /// <summary>Runs the action on the UI thread: at once when called there, else queued.</summary>
        public static void RunOnUIThread(Action action)
        {
            if (Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Current.Dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>A launch link: a third-party callback, a token login or a meeting to join.</summary>
        private static void OnSchemeCall(LoginWindow loginWindow, LinkStart link)
        {
            AppService app = AppService.GetService();
            log.Info("SchemeCall host: " + link?.Host);
            if (app.IsThirdAuthLink())
            {
                AccountService.GetService().IsThirdAuth = true;
                loginWindow.ThirdAuthLoginCall();
            }
            else if (app.IsTokenLogin())
            {
                GalvelioServiceFactory.getGalvelioService().LXLogin(link.LoginToken, link.LoginPath);
            }
            else if (app.IsPriJoinMeetingLink())
            {
                loginWindow.unLoginAnonymousCall(app.LinkUrl);
            }
            else if (app.IsPubJoinMeetingLink())
            {
                AppUIState.getIntance().SchemeCall(app.LinkUrl, AccountService.GetService().IsLoginSuccessed, true);
            }
        }

        /// <summary>Each result of the core service goes, on the UI thread, to the handler named for it.</summary>
        private static void RouteCoreEvents(GalvelioEvents events, LoginWindow window, LoginViewModel viewModel)
        {
            events.OnLoginResult += (result, resp) => RunOnUIThread(() => OnLoginResult(window, viewModel, result, resp));
            events.OnRestCallUrlInfo += (type, info, result) => RunOnUIThread(() => OnAnonymousCallInfo(window, viewModel, info, result));
            events.OnRestResponseWith401Error += () => RunOnUIThread(() =>
            {
                if (AccountService.GetService().IsLoginSuccessed)
                {
                    AccountService.GetService().IsLoginSuccessed = false;
                    viewModel.onTickout();
                }
            });
            events.OnRestGetVerificationCodeResult += result => RunOnUIThread(() => window.onRestGetVerificationCodeResult(result));
            events.OnRestVerifyVerificationCodeResult += result => RunOnUIThread(() => window.onRestVerifyVerificationCodeResult(result));
            events.OnRestGetAnonymousVerficationCodeResult += result => RunOnUIThread(() => window.onRestGetAnonymousVerficationCodeResult(result));
            events.OnRestRegisterResult += result => RunOnUIThread(() => window.onRestRegisterResult(result));
            events.OnRestCheckRegisterFormatResult += result => RunOnUIThread(() => window.onRestCheckRegisterFormatResult(result));
            events.OnRestEnhancePasswordConfigResult += (enhance, result) => RunOnUIThread(() => OnEnhancePasswordConfig(window, enhance));
            events.OnEnterpriseDomainResponse += (buf, result) => RunOnUIThread(() => window.onEnterpriseDomainResponse(buf, result));
            events.OnLoginQRinfoResult += (info, result) => RunOnUIThread(() => viewModel.onLoginQRinfoResult(info, result));
            events.OnLoginQRCodeStatus += (status, result) => RunOnUIThread(() => viewModel.onLoginQRCodeStatus(status, result));
            events.OnGetLoginUserListResult += users => RunOnUIThread(() => viewModel.onGetLoginUserListResult(users));
            events.OnUpdateQRloginConfig += config => RunOnUIThread(() => viewModel.updateQRloginConfig(config));
            events.OnLoginUserResult += user => RunOnUIThread(() => viewModel.onLoginUserResult(
                new UserLoginInfo(user.userID, PasswordProtection.unprotect(user.password), user.storePassword, user.autoLogin, "", user.date) { AccountType = user.accountType }));
        }

        /// <summary>
        /// An anonymous login goes on to the meeting's call information; any other login result
        /// goes to both login handlers, and a code login that verified the phone of a meeting join
        /// then goes on to that meeting the same way.
        /// </summary>
        private static void OnLoginResult(LoginWindow window, LoginViewModel viewModel, RestAPIResults result, object resp)
        {
            if (AccountService.GetService().AnonymousLogin)
            {
                if (result == RestAPIResults.NoError)
                {
                    GalvelioServiceFactory.getRestAPI().anonymousCallInfo(AccountService.GetService().AnonymousCodeStr);
                    return;
                }
                window.HideLoading();
                viewModel.AnonCallFailed(true);
                return;
            }
            window.HideLoading();
            string joinNumber = viewModel.AnonymousNumber;
            AccountService.GetService().IsLoginSuccessed = viewModel.onLoginResult(result, resp);
            window.onLoginResult(result);
            if (result == RestAPIResults.NoError && AppUIState.getIntance().AnonymousPhoneCall && viewModel.RealLoginMode == LoginType.AnonymousVerifyCodeLogin)
            {
                AppUIState.getIntance().AnonymousPhoneCall = false;
                GalvelioServiceFactory.getRestAPI().anonymousCallInfo(joinNumber);
            }
        }

        /// <summary>The meeting an anonymous user joins: its call window, or the failure.</summary>
        private static void OnAnonymousCallInfo(LoginWindow window, LoginViewModel viewModel, CallUrlInfoResponse info, RestAPIResults result)
        {
            window.HideLoading();
            if (result != RestAPIResults.NoError || info == null)
            {
                viewModel.AnonCallFailed(false);
                return;
            }
            CallService.GetService().IsMeeting = true;
            new CallSessionWindow { Title = info.displayName + " " + info.callNumber }.Show();
            window.Hide();
        }

        /// <summary>The password policy answers why it was asked: a forgotten password, or a refused login.</summary>
        private static void OnEnhancePasswordConfig(LoginWindow window, bool enhance)
        {
            AccountService.GetService().IsStrongPasswordMode = enhance;
            EnhancePwdConfigSource source = AppUIState.getIntance().EnhancePwdConfigSource;
            if (source == EnhancePwdConfigSource.ForgotPwd)
            {
                window.ShowForgotPwdInputNewPwdView(enhance);
            }
            else
            {
                window.ShowResetPasswordWindow(LoginViewModel.ResetPwdSourcePwdPolicy, enhance,
                    source == EnhancePwdConfigSource.PasswordExpired, source == EnhancePwdConfigSource.InitPassword);
            }
        }
    }
}
