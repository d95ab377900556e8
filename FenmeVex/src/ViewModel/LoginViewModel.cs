/*
 * Turns the login window's input into login, registration and SMS-code requests, and turns the
 * replies into screen state. Bindable properties collect the input. Commands and public methods
 * read it and call the service from GalvelioServiceFactory; most login paths first set LoginState
 * to logging-in. The onLoginResult, onLoginQRinfoResult, onLoginQRCodeStatus and
 * onEnterpriseDomainResponse methods take the outcomes and update LoginState, the error texts,
 * VerifyCodeStatus or the QR state. A successful login moves the account to the top of UsersInfo
 * and writes it to the database. Assigning CurrentUsersInfo copies an entry's name, flags and
 * password into AccountService. Four timers drive the time-based behaviour: the unknown-failure
 * clear, the register resend countdown, the SMS code countdown and the static QR status poll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UICommons.Base;
using VellaLix.Service.RestAPI.Rx;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using FenmeVex.Service;
using System.Configuration;
using FenmeVex.View;
using VellaLix.Service.Types;
using VellaLix.Utils;
using log4net;
using FenmeVex.ViewModel.Data;
using System.Windows.Media.Imaging;
using FenmeVex.View.Utils;
using System.Timers;
using System.Windows.Media;
using System.Windows;
using System.Windows.Threading;
using VellaLix.Service;
using VellaLix.Utils.Common;
using VellaLix.Module.RestAPI;
using FenmeVex.Service.Data;
using UICommons.Utils;
using FenmeVex.Common;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using VellaLix.Utils.http;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// View model behind the login window. It holds the form state for every login route (password,
    /// verification code, QR scan, third-party, enterprise SSO), the saved account history, and the
    /// mapping from server error codes to on-screen messages.
    /// </summary>
    public class LoginViewModel : XyBaseWindowViewModel
    {
        /// <summary>
        /// Static logger shared by every instance of the view model. Some messages pass account
        /// names through LogUtil.Base64Log, and others log only lengths or flags.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger("LoginViewModel");

        /// <summary>
        /// Milliseconds an unknown-failure state stays on screen before it falls back to
        /// E_LOGIN_INIT.
        /// </summary>
        private const int FAILURE_CLEAN_INTERVAL = 5000;

        /// <summary>
        /// Only the newest 32 saved accounts are kept. Older rows are deleted from the database
        /// when the list is loaded.
        /// </summary>
        private const int MAX_USER_HISTORY_COUNT = 32;

        /// <summary>
        /// AccountType value for an account that logs in by token (QR or token login) and not by a
        /// typed password.
        /// </summary>
        private const int QRCODE_AUTO_LOGIN = 1;

        /// <summary>
        /// Tells the reset-password flow whether it was opened from "forgot password" (0) or by a
        /// password policy (1).
        /// </summary>
        public int ResetPwdSource { get; set; } = ResetPwdSourceForgot;

        /// <summary>
        /// VerityCodeExecute assigns this value to ResetPwdSource just before it sends a
        /// forgot-password change.
        /// </summary>
        public const int ResetPwdSourceForgot = 0;

        public const int ResetPwdSourcePwdPolicy = 1;

        /// <summary>
        /// Records which flow asked for the latest SMS code. RegisterExecute sets it to
        /// ForgotPassword or Register just before each request, depending on IsForgotStat.
        /// </summary>
        public VerifyCodeSource RealVerifyCodeSource { get; set; }

        /// <summary>
        /// Cached by the TitleBar_MouseMove getter, so every binding that reads the property gets
        /// the same command object.
        /// </summary>
        private RelayCommand<MouseEventArgs> titleBar_MouseMove;

        /// <summary>
        /// Bound to mouse moves on the title bar. While the left button is held, it calls DragMove
        /// on the login window held by AppUIState, so dragging the bar moves the window.
        /// </summary>
        public RelayCommand<MouseEventArgs> TitleBar_MouseMove
        {
            get
            {
                return titleBar_MouseMove
                  ?? (titleBar_MouseMove = new RelayCommand<MouseEventArgs>(
                     e =>
                     {
                         // WPF's DragMove needs the primary button to be down and throws
                         // InvalidOperationException otherwise. That makes this check necessary,
                         // not just a filter.
                         if (e.LeftButton == MouseButtonState.Pressed)
                         {
                             AppUIState.getIntance().LoginWindow.DragMove();
                         }
                     }));
            }
        }


        #region 属性绑定
        /// <summary>
        /// Matches a positive whole number with no leading zero, e.g. "13800" but not "0138". A
        /// matching user name is also copied into the two-step phone field.
        /// </summary>
        private Regex NumbeRegex = new Regex(@"^[1-9][0-9]*$");
        /// <summary>
        /// Matches a stored account of the form "+&lt;country&gt;-&lt;number&gt;", with optional
        /// surrounding spaces. Group 2 is the bare number, e.g. " +86-13800 " gives "13800".
        /// </summary>
        private Regex userNameRex = new Regex(@"^\s*(\+\d+)\-(\d+)\s*$");
        /// <summary>
        /// Backs ValidCodeText. InitLogin clears it each time the form is reset for a remembered
        /// account.
        /// </summary>
        private string validCodeText = String.Empty;
        /// <summary>
        /// Backs UserName. CheckLoginButtonEnable reads this field directly, not through the
        /// property.
        /// </summary>
        private string userName = String.Empty;
        /// <summary>
        /// Backs Password. The login itself sends AccountService's LoginPassword, not this field.
        /// </summary>
        private string password = String.Empty;
        /// <summary>
        /// Backs StorePassword. When it turns false, the setter also clears mIsAutoLogin.
        /// </summary>
        private bool storePassword = false;
        private bool autoLogin = false;
        /// <summary>
        /// The account drop-down list. onGetLoginUserListResult fills it newest first and
        /// updateUserList inserts at index 0. DeleteHistory removes entries and rewrites the table
        /// from what is left.
        /// </summary>
        private ObservableCollection<UserLoginInfo> usersInfo = new ObservableCollection<UserLoginInfo>();
        /// <summary>
        /// Never null inside this class, because it starts as an empty entry and the
        /// CurrentUsersInfo setter ignores null. The QRscanloginConfig setter writes to it without
        /// a null check.
        /// </summary>
        private UserLoginInfo currentUsersInfo = new UserLoginInfo();
        /// <summary>
        /// Should change only through LoginState, so the failure-clear timer starts and stops with
        /// it. The initial value matches the state InitLogin and InitCodeStatus return to.
        /// </summary>
        private ELoginState mLoginState = ELoginState.E_LOGIN_INIT;
        /// <summary>
        /// Text for failures that use E_LOGIN_FAIL_UNKNOWN. Most password and enterprise failures
        /// write loginErrorTipText instead.
        /// </summary>
        private string mLoginErrorText = String.Empty;
        /// <summary>
        /// Starts false, so the register resend button stays disabled until the first countdown
        /// ends.
        /// </summary>
        private bool mResendVerificationCodeBtnEnable;
        /// <summary>
        /// Null when no clear is pending. startFailureCleanTimer creates a timer only while this is
        /// null, and stopFailureCleanTimer disposes it and resets it to null.
        /// </summary>
        private System.Timers.Timer failureCleanTimer = null;
        /// <summary>
        /// Resource default. The constructor replaces it with AppUIManager's logo only when that is
        /// not null, because the setter ignores null.
        /// </summary>
        private BitmapImage mloginLogo = FenmeVex.View.Utils.Res.GetBitmapImage("imgLoginLogo");
        /// <summary>
        /// Resource default for the splash logo. It is kept if AppUIManager returns null for
        /// SplashLogo.
        /// </summary>
        private BitmapImage splashLogo = FenmeVex.View.Utils.Res.GetBitmapImage("imgLoginLogoSplash");
        /// <summary>
        /// Assigned in the constructor from the background image resource.
        /// </summary>
        private BitmapImage loginbackimage;
        /// <summary>
        /// Resource default for the service agreement name. AppUIManager's ServiceProtocolName
        /// replaces it unless that is null.
        /// </summary>
        private string mVendorSeiviceAggment = FenmeVex.View.Utils.Res.GetString("torreraProtol");
        /// <summary>
        /// Used only to push a stored password into the view's password input through
        /// SetPwdFromLastLogin.
        /// </summary>
        private FenmeVex.View.ILoginView view;
        /// <summary>
        /// Backs VerifyCodeStatus. Moving it to StartSending starts the 60-second SMS countdown.
        /// </summary>
        private VerifyCodeStatus codeStatus = VerifyCodeStatus.InitStatus;
        /// <summary>
        /// Created on the first StartSending status, and created again whenever the old one has
        /// stopped. VerifyTimerInit stops it.
        /// </summary>
        public DispatcherTimer verifyCodetimer = null;
        /// <summary>
        /// Register/reset resend countdown. StartResendTimer replaces any running instance, and the
        /// tick handler stops it and sets it to null at zero.
        /// </summary>
        private DispatcherTimer mResendVertifyCodeTimer = null;
        /// <summary>
        /// Filled once by InitCountryCodeList from the CountryCodes resource. It is never cleared
        /// afterwards in this class.
        /// </summary>
        private ObservableCollection<CountryCode> mCountryCodeList = new ObservableCollection<CountryCode>();
        /// <summary>
        /// Placeholder until InitCountryCodeList selects the default entry. RegisterExecute takes
        /// the country code for registration from here.
        /// </summary>
        private CountryCode mSelectedCountryCode = new CountryCode();
        /// <summary>
        /// Seconds left on the register/reset resend countdown. StartResendTimer resets it to 60.
        /// </summary>
        private int mCountdown = 60;
        /// <summary>
        /// Text beside the register resend button. "(60s)" matches the starting value of
        /// mCountdown.
        /// </summary>
        private string mResendVerificationCodeTime = "(60s)";
        /// <summary>
        /// Backs RegisterCellphone, the digits typed on the register or reset form. RegisterExecute
        /// strips its whitespace.
        /// </summary>
        private string mRegisterCellphone = string.Empty;
        /// <summary>
        /// New password typed in forgot-password mode. VerityCodeExecute requires 6 to 16
        /// characters that pass the password rules.
        /// </summary>
        private string mForgotPassword = string.Empty;
        /// <summary>
        /// Display name for a new account. RegisterUserInfoExecute rejects names that contain the
        /// listed separator characters.
        /// </summary>
        private string mRegisterName = string.Empty;
        private string mRegisterPassword = string.Empty;
        /// <summary>
        /// Full "&lt;code&gt;-&lt;digits&gt;" account built by RegisterExecute, such as
        /// "+86-13800". Code verification, password reset, RegisterAccountFuc and LoginByRegister
        /// all use it.
        /// </summary>
        private string mRegisterAccount = string.Empty;
        private string mRegisterEmail = string.Empty;
        /// <summary>
        /// SMS code typed on the register or reset form. It must not be empty before
        /// VerityCodeExecute sends anything.
        /// </summary>
        private string mRegisterVerificationCode = string.Empty;
        /// <summary>
        /// Text built by the RegisterAccount setter around the account. RegisterInfoClear clears
        /// it.
        /// </summary>
        private string mRegisterVerificationCodeHint = string.Empty;
        /// <summary>
        /// Hint under the register password box, taken from the password-enhancement resource.
        /// </summary>
        private string mRegisterPasswordHint = Res.GetString("inputPasswordEnhancementHint2");
        /// <summary>
        /// RegisterExecute and VerityCodeExecute branch on it. When true, the code request and the
        /// code check go to the password-reset flow instead of registration.
        /// </summary>
        public bool IsForgotStat = false;

        /// <summary>
        /// A field initializer, so it runs during construction. NetworkService must already be
        /// usable when this view model is created.
        /// </summary>
        public string mAnonymousName = getDisplayName();
        /// <summary>
        /// Backs AnonymousNumber.
        /// </summary>
        public string mAnonymousNumber = string.Empty;
        /// <summary>
        /// Backs IsAnonymousNameChecked and starts checked.
        /// </summary>
        private bool isAnonymousNameChecked = true;
        /// <summary>
        /// Backs AnonyNameErrorHint and starts empty.
        /// </summary>
        private string mAnonyNameErrorHint = string.Empty;

        /// <summary>
        /// Copied from the stored server address at the start of every LoginExecute.
        /// SaveServerAddress writes it back when it differs.
        /// </summary>
        private string mPrivateServerAddress = "";

        /// <summary>
        /// Auto-login flag. StorePassword, InitLogin and the QRscanloginConfig setter write this
        /// field directly and raise no IsAutoLogin change notification.
        /// </summary>
        private bool mIsAutoLogin;

        /// <summary>
        /// Offset used in private builds.
        /// </summary>
        private Thickness mPriBtnMargin = new Thickness(0, 42, 0, 0);
        /// <summary>
        /// Offset used in public builds, chosen when AppUtils.s_IsPub is true.
        /// </summary>
        private Thickness mPubBtnMargin = new Thickness(0, 52, 0, 0);
        /// <summary>
        /// Set in the constructor to one of the two margins above.
        /// </summary>
        private Thickness mAnoBtnMargin;

        /// <summary>
        /// Backs IsLoginBottomServerAddressShow.
        /// </summary>
        private bool isLoginBottomServerAddressShow;

        /// <summary>
        /// Cached SaveAddressInfo command, created on first read.
        /// </summary>
        private ICommand saveAddress;

        /// <summary>
        /// The visibility fields start Visible. The constructor overwrites each of them from
        /// AppUIManager.
        /// </summary>
        private Visibility mRegisterAccountVisible = Visibility.Visible;
        private Visibility forgotPwdVisible = Visibility.Visible;
        private Visibility menuSetServerVisible = Visibility.Visible;
        private Visibility menuSetProxyVisible = Visibility.Visible;
        private Visibility phoneVerifyLoginVisible = Visibility.Visible;
        private Visibility otherLoginVisible = Visibility.Visible;
        /// <summary>
        /// Has no initializer. The constructor sets it from the two visibilities it depends on.
        /// </summary>
        private Visibility otherLoginJoinMeetingDividerVisible;
        private Visibility joinMeetingVisible = Visibility.Visible;

        /// <summary>
        /// The forgot-password box starts as a masked password box (visible) with the plain text
        /// box collapsed and the "hide" icon showing. UpdateForgotPasswordShowStatus flips all
        /// three together.
        /// </summary>
        private Visibility mForgotPasswordPbVisible = Visibility.Visible;
        private Visibility mForgotPasswordTbVisible = Visibility.Collapsed;
        private ImageSource mForgotPasswordShowIcon = FenmeVex.View.Utils.Res.GetBitmapImage("IconContentHide");
        /// <summary>
        /// Toggle state behind the three fields above. It is true while the plain text is shown.
        /// </summary>
        private bool isShowForgotPasswordContent = false;

        /// <summary>
        /// Starts as an empty platform. The CurrentPlatform setter replaces it only when the
        /// platform name differs.
        /// </summary>
        private ThirdPlatform currentPlat = new ThirdPlatform();
        /// <summary>
        /// Replaced as a whole by GetThirdPlatform once the platform list arrives.
        /// </summary>
        private ObservableCollection<ThirdPlatform> thirdPlatCollection = new ObservableCollection<ThirdPlatform>();

        private string platName;
        private string thirdDisplayname;

        /// <summary>
        /// Backs isScanMode.
        /// </summary>
        private bool scanMode = false;
        /// <summary>
        /// Backs LoginButtonEnable. It starts false until CheckLoginButtonEnable finds both inputs
        /// filled.
        /// </summary>
        private bool enableLoginButton = false;
        /// <summary>
        /// Query values parsed from the third-party callback URL by ThirdLogin. They are kept after
        /// the request is sent.
        /// </summary>
        private NameValueCollection nvc;


        /// <summary>
        /// QR image drawn from the current QR content, or from a fixed error text when the QR
        /// request fails.
        /// </summary>
        private ImageSource qrloginImage;

        /// <summary>
        /// Backs LoginQRInfoQuerySuccessful. A QR info success sets it true, and status 203, a
        /// failed QR request or InitLogin set it false.
        /// </summary>
        private bool querySuccess;

        /// <summary>
        /// Starts true, meaning connected, until UpdateNetworkState reports otherwise.
        /// </summary>
        private bool connect = true;

        /// <summary>
        /// Backs EnterpriseDomain. SaveEnterpriseDomain stores it together with remeberDomain.
        /// </summary>
        private string enterpriseDomain = string.Empty;
        private bool remeberDomain = false;
        /// <summary>
        /// The continue button starts disabled but at full opacity. The EnterpriseDomain setter
        /// keeps the two in step once a domain has been assigned.
        /// </summary>
        private bool btnContinueEnable = false;
        private double btnContinueOpacity = 1;
        /// <summary>
        /// Starts hidden. onEnterpriseDomainResponse shows it on any failed or unusable domain
        /// reply.
        /// </summary>
        private Visibility errorHintvisible = Visibility.Collapsed;

        /// <summary>
        /// Starts hidden. onLoginResult makes it visible on every failed login, before the error is
        /// classified.
        /// </summary>
        private Visibility mTwoStepVerifyTokenErrorHintVisible = Visibility.Collapsed;
        private string mTwoStepVerifyTokenErrorHint = Res.GetString("TBVerificationCodeInputErrorHint");
        /// <summary>
        /// Static, so one QR status poll timer is shared by every instance of this view model.
        /// InitLogin stops it and drops it.
        /// </summary>
        private static DispatcherTimer timer;

        /// <summary>
        /// Last successful QR info. onLoginQRinfoResult stamps its stored time and duration.
        /// </summary>
        private LoginQRInfo qrCodeInfo;

        /// <summary>
        /// Backs AnonymousPhone. In code-login mode CheckLoginButtonEnable requires it to be
        /// non-empty.
        /// </summary>
        private string anonyPhone = string.Empty;
        /// <summary>
        /// Backs AnonyMousVerifyCode. A successful login clears it.
        /// </summary>
        private string anonymousVerify = string.Empty;
        /// <summary>
        /// Backs ReSendText. TryFindResource returns null when the key is missing.
        /// </summary>
        private string sendingText = (string)Application.Current.TryFindResource("sendVerifycode");
        /// <summary>
        /// Backs VerifyCodeErrorTip. Its default is the code input error text.
        /// </summary>
        private string verifyCodeTip = (string)Application.Current.TryFindResource("TBVerificationCodeInputErrorHint");

        /// <summary>
        /// Backs loginErrorTipText.
        /// </summary>
        private string mLoginErrorTip;

        /// <summary>
        /// Backs AnonymousNewUserDisplayname. RegisterLogin sends it.
        /// </summary>
        public string mAnonymousNewUserDisplayname = string.Empty;
        private string mAnonymousNewUserPassword = string.Empty;

        /// <summary>
        /// Cached BorderBar_MouseMove command.
        /// </summary>
        private RelayCommand<MouseEventArgs> borderBar_MouseMove;

        /// <summary>
        /// Last saved login response for the current account. setLoginRep fills it, and a non-null
        /// value lets LoginExecute and TokenAutoLogin hand it to restLogin.
        /// </summary>
        private LoginResponse _loginRep = null;

        #endregion
        public LoginViewModel(FenmeVex.View.ILoginView loginView)
        {
            // Stored for later SetPwdFromLastLogin calls. The view model does nothing else with
            // the view.
            view = loginView;

            // Must run before anything reads SelectCountryCode or TwoStepVerifyCountryCode,
            // because their setters and the phone setters dereference the selected code.
            InitCountryCodeList();
            // Goes through the LoginBackgroungimage setter, so a null resource leaves the
            // background unset.
            LoginBackgroungimage = FenmeVex.View.Utils.Res.GetBitmapImage("imgLoginBackgroud");

            // Public and private builds place the anonymous-join button at different offsets (52
            // and 42 pixels from the top).
            mAnoBtnMargin = AppUtils.s_IsPub ? mPubBtnMargin : mPriBtnMargin;
            // Every AppUIManager value below goes through a setter. The image and text setters
            // ignore null, so the resource defaults stay when the manager has no value.
            LoginLogo = AppUIManager.GetManager().LoginLogo;
            VendorSeiviceAggment = AppUIManager.GetManager().ServiceProtocolName;
            SplashBusinessLogo = AppUIManager.GetManager().SplashLogo;
            // The menu, register, phone-login, forgot-password and join-meeting entries all follow
            // AppUIManager. Their setters raise a change on every assignment.
            MenuSetServerVisible = AppUIManager.GetManager().LoginMenuSetServerVisible;
            MenuSetProxyVisible = AppUIManager.GetManager().LoginMenuSetProxyVisible;
            RegisterAccountVisible = AppUIManager.GetManager().RegisterVisible;
            PhoneVerifyLoginVisible = AppUIManager.GetManager().PhoneVerifyLoginVisible;
            ForgotPwdVisible = AppUIManager.GetManager().LoginForgotPwdVisible;
            OtherLoginVisible = AppUIManager.GetManager().OtherLoginVisible;
            JoinMeetingVisible = AppUIManager.GetManager().LoginJoinMeetingVisible;
            // The divider between "other login" and "join meeting" appears only when both entries
            // are visible.
            if (OtherLoginVisible == JoinMeetingVisible && OtherLoginVisible == Visibility.Visible)
            {
                OtherLoginJoinMeetingDividerVisible = Visibility.Visible;
            }
            else
            {
                OtherLoginJoinMeetingDividerVisible = Visibility.Collapsed;
            }

            if (VersionUtil.PasswordEnhancementMode)
                mRegisterPasswordHint = Res.GetString("inputPasswordEnhancementHint2");

            // Goes through the CurrentLanguage setter, which also refreshes ReSendText for the
            // current send state.
            CurrentLanguage = LanguageService.GetService().currentErrorLanguage;

            // Call failures matter here only while no call window exists and the session is
            // anonymous. The login window is then shown again with the failure message.
            CallService.GetService().CallExceptionEventObs
                .ObserveOnDispatcher()
                .XySubscribe((args) =>
                {
                    if (WindowHelper.GetCallSessionWindow() != null)
                    {
                        return;
                    }
                    else if (AccountService.GetService().AnonymousLogin)
                    {
                        AnonCallFailed(false);
                        // GetLoginWindow may return null, so Show is called only when a window is
                        // found.
                        System.Windows.Window loginWindow = WindowHelper.GetLoginWindow();
                        if (loginWindow != null)
                        {
                            loginWindow.Show();
                        }
                    }
                });
        }
        /// <summary>
        /// Called when the language changes. The CurrentLanguage setter refreshes ReSendText even
        /// when the language value itself is unchanged.
        /// </summary>
        public void UpdateLanguage()
        {
            CurrentLanguage = LanguageService.GetService().currentErrorLanguage;
        }
        #region Login property

        /// <summary>
        /// The logo and text properties below ignore null, so a missing value keeps the previous
        /// image or text.
        /// </summary>
        public BitmapImage LoginLogo
        {
            get
            {
                return mloginLogo;
            }
            set
            {
                // A null logo leaves the current one in place and raises no change.
                if (null != value)
                {
                    mloginLogo = value;
                    RaisePropertyChanged("LoginLogo");
                }
            }
        }

        public BitmapImage SplashBusinessLogo
        {
            get
            {
                return splashLogo;
            }
            set
            {

                // A null splash logo is ignored.
                if (null != value)
                {
                    splashLogo = value;
                    RaisePropertyChanged("SplashBusinessLogo");

                }
            }
        }


        public BitmapImage LoginBackgroungimage
        {
            get
            {
                return loginbackimage;
            }
            set
            {
                // A null background is ignored, and the field keeps its last value.
                if (null != value)
                {
                    loginbackimage = value;
                    RaisePropertyChanged("LoginBackgroungimage");

                }
            }
        }
        public String VendorSeiviceAggment
        {
            get
            {
                return mVendorSeiviceAggment;
            }
            set
            {
                // A null name keeps the resource default.
                if (null != value)
                {
                    mVendorSeiviceAggment = value;
                    RaisePropertyChanged("VendorSeiviceAggment");
                }
            }
        }

        /// <summary>
        /// Picks one auto-login path for the remembered account and returns true if a login request
        /// was started. The pending auto-login action is cleared first so it cannot fire twice.
        /// </summary>
        public bool triggerAutoLogin()
        {
            // Stays false on every path that sends nothing: an empty stored password, missing
            // tickets, scan mode off, or auto-login off.
            var ret = false;
            AppUIState.getIntance().mActionAutoLogin = null;
            log.Info(string.Format("triggerAutoLogin----CurrentUsersInfo AutoLogin:{0}", CurrentUsersInfo.AutoLogin));

            // Token (QR) accounts skip every password check and go straight to the saved login
            // response.
            if (CurrentUsersInfo.AccountType == QRCODE_AUTO_LOGIN)
            {
                ret = true;
                TokenAutoLogin();
            }
            else if (CurrentUsersInfo.AutoLogin && CurrentUsersInfo.StorePassword && CurrentUsersInfo.Name.Length > 0
            && AccountService.GetService().AnonymousLogin == false && UpgradeService.GetService().LatestVersionUrl.Length <= 0
            && !AccountService.GetService().IsSchemeCallAutoLogin
            && !AccountService.GetService().IsLoginSuccessed
            )
            {

                // Only the Base64 form of the name and the password length are logged.
                log.Info(string.Format("auto login for user :{0},pwd Length:{1}", LogUtil.Base64Log(CurrentUsersInfo.Name), CurrentUsersInfo?.Password?.Length));

                // An empty saved password starts nothing, so the method returns false on this
                // path.
                if (CurrentUsersInfo.Password.Length > 0)
                {
                    // Passing true keeps the 64-character limit on the protected password during
                    // auto-login.
                    LoginExecute(true);
                    ret = true;
                    // Runs only after the login request has started on this path.
                    DatabaseService.GetService().UpdateCustomerConfig();
                }
            }
            else if (CurrentUsersInfo.AutoLogin)
            {
                // Reading QRscanloginConfig loads qrAutoconfig from the database and forces
                // isScanLoginMode to false. The isScanLoginMode test below is therefore true only
                // if the value was changed by a later assignment.
                if (QRscanloginConfig == null)
                {
                    //db check   
                    QRscanloginConfig = JsonUtil.toObject(GalvelioServiceFactory.getGalvelioService()?.dbGetQRloginConfig(),
                        typeof(DBQRloginConfig)) as DBQRloginConfig;
                }

                if (qrAutoconfig != null && qrAutoconfig.isScanLoginMode && qrAutoconfig.autoLogin)
                {
                    log.Info("auto login for ScanLoginMode");

                    log.Info("auto scan login data: tickets " + (qrAutoconfig.tickets != null ? "stored" : "missing"));

                    // Without stored tickets nothing is sent, and ret stays false.
                    if (qrAutoconfig.tickets != null)
                    {
                        // ret becomes true once the check request is sent, not when the check
                        // succeeds.
                        GalvelioServiceFactory.getGalvelioService()?.RestCheckAutoScanLogin(qrAutoconfig.tickets);
                        ret = true;
                        DatabaseService.GetService().UpdateCustomerConfig();
                    }
                    else
                    {
                        log.Error("triggerAutoLogin：config.tickets is null");
                    }
                }
                else
                {
                    // Logs the whole config as JSON to show why scan auto-login was not taken.
                    log.Error("triggerAutoLogin Error----QRscanloginConfig:" + JsonUtil.toJson(QRscanloginConfig));
                }
            }
            // Callers use this to know whether a login request was started.
            return ret;
        }

        /// <summary>
        /// Static cache overwritten on every getDisplayName call. It holds the raw proxy value,
        /// which may be empty.
        /// </summary>
        private static string mDisplayName = string.Empty;
        /// <summary>
        /// Anonymous display name: the proxy-stored name if one is set, otherwise the Windows user
        /// name.
        /// </summary>
        private static string getDisplayName()
        {
            // ProxyInfo must not be null, because displayName is read from it without a check.
            mDisplayName = NetworkService.GetService().ProxyInfo.displayName;
            // Falls back to the Windows user name when the proxy name is null or empty.
            return String.IsNullOrEmpty(mDisplayName) ? Environment.UserName : mDisplayName;
        }
        /// <summary>
        /// 匿名会议号码
        /// </summary>
        public string AnonymousNumber
        {
            get
            {
                return mAnonymousNumber;
            }
            set
            {
                // Raises a change on every assignment, even when the value is the same.
                mAnonymousNumber = value;
                RaisePropertyChanged("AnonymousNumber");
            }
        }

        public string AnonymousName
        {
            get
            {
                return mAnonymousName;
            }
            // The display name is saved into the proxy info and written to the database on each
            // real change, so it survives restarts.
            set
            {
                // Null and unchanged values are skipped, so assigning the same name again does not
                // write to the database.
                if (value != null && !value.Equals(mAnonymousName))
                {
                    mAnonymousName = value;
                    NetworkService.GetService().ProxyInfo.displayName = value;
                    // The whole proxy info is saved as JSON, not only the display name.
                    GalvelioServiceFactory.getGalvelioService()?.dbUpdateProxyInfo(JsonUtil.toJson(NetworkService.GetService().ProxyInfo));
                    RaisePropertyChanged("AnonymousName");
                }
            }
        }

        public bool IsAnonymousNameChecked
        {
            get
            {
                return isAnonymousNameChecked;
            }
            set
            {
                // Raises a change on every set.
                isAnonymousNameChecked = value;
                RaisePropertyChanged("IsAnonymousNameChecked");
            }
        }

        public string AnonyNameErrorHint
        {
            get { return mAnonyNameErrorHint; }
            // Raises a change on every set, so the same hint shown twice still refreshes the
            // binding.
            set { mAnonyNameErrorHint = value; RaisePropertyChanged("AnonyNameErrorHint"); }
        }

        /// <summary>
        /// username
        /// </summary>
        public string UserName
        {
            get
            {
                return userName;
            }
            // Each change to the name updates the login button state and mirrors the name into the
            // two-step form. A purely numeric name is also used as the two-step phone number.
            set
            {
                // Null and unchanged names do nothing, so the two-step fields are not rewritten
                // for an unchanged name.
                if (value != null && !value.Equals(userName))
                {
                    userName = value;
                    RaisePropertyChanged("UserName");
                    // CheckLoginButtonEnable reads the backing field userName, so it must run
                    // after the assignment above.
                    CheckLoginButtonEnable();

                    //two StepVerify login account
                    TwoStepVerifyLoginAccount = userName;
                    // For example, "13800" fills the two-step phone. "0138", "abc" and "+86-13800"
                    // leave the phone as it was. The TwoStepVerifyPhone setter then rebuilds the
                    // combined number with TwoStepVerifyCountryCode.
                    if (NumbeRegex.IsMatch(value))
                    {
                        TwoStepVerifyPhone = value;
                    }


                }
            }
        }

        /// <summary>
        /// validateCode string
        /// or OTP
        /// </summary>
        public string ValidCodeText
        {
            get
            {
                return validCodeText;
            }
            set
            {
                // Null and unchanged codes raise nothing.
                if (value != null && !value.Equals(validCodeText))
                {
                    validCodeText = value;
                    RaisePropertyChanged("ValidCodeText");
                }
            }
        }

        /// <summary>
        /// login password
        /// </summary>
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                // Null and unchanged passwords raise nothing.
                if (value != null && !value.Equals(password))
                {
                    password = value;
                    RaisePropertyChanged("Password");
                    // CheckLoginButtonEnable tests AccountService's stored password, not this
                    // field. The result therefore depends on what the view has put into
                    // AccountService.
                    CheckLoginButtonEnable();
                }
            }
        }

        public string PrivateServerAddress
        {
            get { return mPrivateServerAddress; }
            // Raises a change on every set. LoginExecute assigns it at the start of each attempt.
            set { mPrivateServerAddress = value; RaisePropertyChanged("PrivateServerAddress"); }
        }

        public bool StorePassword
        {
            get
            {
                return storePassword;
            }
            // Turning off password storage also turns off auto-login, because auto-login needs a
            // stored password. The backing field is set directly, so no IsAutoLogin change
            // notification is raised.
            set
            {
                // Unchanged values return early, so the auto-login side effect below runs only on
                // a real change.
                if (value != storePassword)
                {
                    storePassword = value;
                    RaisePropertyChanged("StorePassword");
                    if (!storePassword)
                    {
                        mIsAutoLogin = false;
                    }
                }
            }
        }

        public bool IsAutoLogin
        {
            get
            {
                return mIsAutoLogin;
            }
            // Turning on auto-login forces StorePassword on, and the flag is written through to
            // the QR config and to the current account entry.
            set
            {
                if (value != mIsAutoLogin)
                {
                    mIsAutoLogin = value;
                    RaisePropertyChanged("IsAutoLogin");
                    if (mIsAutoLogin)
                    {
                        // Goes through the StorePassword setter, which raises its own change. It
                        // cannot clear auto-login again, because storePassword becomes true.
                        StorePassword = true;
                    }
                    // Reads the field qrAutoconfig directly, so this setter never triggers the
                    // database load that lives in the QRscanloginConfig getter.
                    if (qrAutoconfig != null)
                    {
                        qrAutoconfig.autoLogin = mIsAutoLogin;
                    }
                    // Keeps the selected entry in step, so a later updateUserList or
                    // SaveDBLoginUserInfo saves the new flag.
                    if (currentUsersInfo != null)
                    {
                        currentUsersInfo.AutoLogin = mIsAutoLogin;
                    }
                }

            }
        }

        public Thickness AnoBtnMargin
        {
            get { return mAnoBtnMargin; }
            set { mAnoBtnMargin = value; RaisePropertyChanged("AnoBtnMargin"); }
        }


        public bool IsLoginBottomServerAddressShow
        {
            get { return isLoginBottomServerAddressShow; }
            set { isLoginBottomServerAddressShow = value; RaisePropertyChanged("IsLoginBottomServerAddressShow"); }
        }

        /// <summary>
        /// 厂商名称
        /// </summary>
        public string BusinessName
        {
            // Read from AppUIManager each time. It raises no change notification of its own.
            get
            {
                return AppUIManager.GetManager().BusinessName;
            }
        }

        /// <summary>
        /// 登录提示错误
        /// </summary>
        public string LoginErrorText
        {
            get
            {
                return mLoginErrorText;
            }
            set
            {
                // The same message twice raises nothing. The view keeps showing the text already
                // bound.
                if (value != null && !value.Equals(mLoginErrorText))
                {
                    mLoginErrorText = value;
                    RaisePropertyChanged("LoginErrorText");
                }
            }
        }

        /// <summary>
        /// 所有已登录用户信息
        /// </summary>
        public ObservableCollection<UserLoginInfo> UsersInfo
        {
            get
            {
                return usersInfo;
            }
            set
            {
                // Replacing the collection raises a change. Changes to items inside the same
                // collection are reported by the collection itself.
                usersInfo = value;
                RaisePropertyChanged("UsersInfo");
            }
        }

        /// <summary>
        /// 当前用户信息
        /// </summary>
        public UserLoginInfo CurrentUsersInfo
        {
            get
            {
                return currentUsersInfo;
            }
            // Selecting an account pushes it to AccountService and refreshes the name and check
            // boxes. The service password is cleared unless the account stores one. A null value
            // is ignored.
            set
            {
                if (value != null)
                {
                    currentUsersInfo = value;
                    // AccountService gets the entry before the name and flags are refreshed below.
                    AccountService.GetService().LoginUserInfo = value;
                    RaisePropertyChanged("CurrentUsersInfo");

                    //刷新界面
                    UserName = currentUsersInfo.Name;
                    // IsAutoLogin is set before StorePassword. If the entry has auto-login on,
                    // StorePassword is first forced true and then set to the entry's value. If
                    // that value is false, auto-login is cleared again without a notification.
                    IsAutoLogin = currentUsersInfo.AutoLogin;
                    StorePassword = currentUsersInfo.StorePassword;

                    // Reads QRscanloginConfig, which lazily loads it from the database if it has
                    // not been loaded yet.
                    QRscanloginConfig.autoLogin = currentUsersInfo.AutoLogin;

                    // StorePassword here is the value just copied from the entry.
                    if (StorePassword)
                    {
                        AccountService.GetService().LoginPassword = currentUsersInfo.Password;
                    }
                    else
                    {
                        AccountService.GetService().LoginPassword = "";
                    }
                }
            }
        }

        /// <summary>
        /// Selects the history entry whose name equals username. An unmatched non-empty entry
        /// clears the service password, so on a miss that password ends up empty. Returns false
        /// when nothing matches.
        /// </summary>
        public bool UpdateCurrentUsersInfo(string username)
        {

            // Walks the history in display order and stops at the first matching name.
            foreach (UserLoginInfo userinfo in UsersInfo)
            {
                // Entries with an empty name are skipped entirely, and they do not clear the
                // service password.
                if (!string.IsNullOrEmpty(userinfo.Name))
                {
                    if (userinfo.Name.Equals(username))
                    {
                        // The CurrentUsersInfo setter has already set the service password based
                        // on StorePassword. The next line overwrites it with the entry's password
                        // either way.
                        CurrentUsersInfo = userinfo;
                        AccountService.GetService().LoginPassword = CurrentUsersInfo.Password;
                        // Pushes the password into the view's password input, which the view model
                        // does not bind.
                        view.SetPwdFromLastLogin(CurrentUsersInfo.Password);
                        return true;
                    }
                    else
                    {
                        // Entries checked before the match clear the password too, but a later
                        // match sets it again.
                        AccountService.GetService().LoginPassword = string.Empty;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Called when the account drop-down closes. If the typed name no longer matches the
        /// selection, assigning the same entry again restores the name, flags and password from it.
        /// </summary>
        public void onDropClosed()
        {
            // Example: entry "alice" is selected and the user typed "ali". The names differ, so
            // the entry is assigned again and UserName goes back to "alice".
            if (!UserName.Equals(CurrentUsersInfo.Name))
            {
                //用户名被清空/修改
                CurrentUsersInfo = CurrentUsersInfo;
            }
        }

        public ELoginState LoginState
        {
            get
            {
                return mLoginState;
            }
            // Entering unknown-failure starts the 5 s clear timer. Entering logging-in or init
            // stops it. Other failure states keep it as it is.
            set
            {
                // Unchanged states return early. Setting E_LOGIN_FAIL_UNKNOWN again therefore does
                // not restart the clear timer.
                if (value != mLoginState)
                {
                    mLoginState = value;
                    RaisePropertyChanged("LoginState");
                    if (mLoginState == ELoginState.E_LOGIN_FAIL_UNKNOWN)
                    {
                        // 如果是login fail unknown状态,启动5秒自动清楚状态定时器
                        startFailureCleanTimer();
                    }
                    else if (mLoginState == ELoginState.E_LOGIN_LOGING || mLoginState == ELoginState.E_LOGIN_INIT)
                    {
                        // 如果直接登入Loging/init状态, 则取消定时器
                        stopFailureCleanTimer();
                    }
                }
            }
        }

        /// <summary>
        /// Token login for a QR-type account, using the saved login response. Nothing is sent when
        /// no response is saved, for example when it is older than 15 days.
        /// </summary>
        private void TokenAutoLogin()
        {
            log.Info("TokenAutoLogin start");

            // For a token account, Name and Password hold the display name and user id that
            // onLoginResult saved in place of real credentials.
            setLoginRep(CurrentUsersInfo.Name, CurrentUsersInfo.Password);

            log.Info(String.Format("TokenAutoLogin, loginRep:{0}", LoginRep == null));
            // Nothing else happens on this path. LoginState is not changed, and no error text is
            // set.
            if (LoginRep == null)
            {
                log.Error("TokenAutoLogin login response is null!");
            }
            else
            {
                // Setting LOGING also stops any pending failure-clear timer.
                LoginState = ELoginState.E_LOGIN_LOGING;
                AccountService.GetService().AnonymousLogin = false;
                // 保存是否需要更新密码状态
                ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire = false;
                // The saved response is passed so the service can replay it instead of sending
                // credentials.
                GalvelioServiceFactory.getGalvelioService()?.restLogin(CurrentUsersInfo.Name, CurrentUsersInfo.Password, LoginRep);
            }
        }

        /// <summary>
        /// Cached ContinueSSO command.
        /// </summary>
        private ICommand continueSSO;

        private CountryCode mTwoStepVerifyCountryCode;
        /// <summary>
        /// Setting the country code does not rebuild TwoStepVerifyPhoneWithCountryCode. Only the
        /// TwoStepVerifyPhone setter does that.
        /// </summary>
        public CountryCode TwoStepVerifyCountryCode
        {
            get
            {
                return mTwoStepVerifyCountryCode;
            }
            set { mTwoStepVerifyCountryCode = value; RaisePropertyChanged("TwoStepVerifyCountryCode"); }
        }

        private string mTwoStepVerifyLoginAccount;
        /// <summary>
        /// The UserName setter mirrors into this property, and onLoginResult sets it again after a
        /// credential-tips error.
        /// </summary>
        public string TwoStepVerifyLoginAccount
        {
            get
            {
                return mTwoStepVerifyLoginAccount;
            }
            set { mTwoStepVerifyLoginAccount = value; RaisePropertyChanged("TwoStepVerifyLoginAccount"); }
        }

        private string mTwoStepVerifyPhone;
        public string TwoStepVerifyPhone
        {
            get
            {
                return mTwoStepVerifyPhone;
            }
            set
            {
                mTwoStepVerifyPhone = value;
                // The combined form is "<countryCode>-<phone>", e.g. code "+86" and phone "13800"
                // give "+86-13800". TwoStepVerifyCountryCode must be set before this setter runs.
                TwoStepVerifyPhoneWithCountryCode = TwoStepVerifyCountryCode.Code + "-" + value;
                RaisePropertyChanged("TwoStepVerifyPhone");
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification. LoginExecute in two-step password mode
        /// and ExecuteVerifyCodeLogin in two-step code mode send it as the account.
        /// </summary>
        public string TwoStepVerifyPhoneWithCountryCode { get; set; }

        private string mTwoStepVerifyPassword;
        public string TwoStepVerifyPassword
        {
            get
            {
                return mTwoStepVerifyPassword;
            }
            // Raises a change on every set.
            set { mTwoStepVerifyPassword = value; RaisePropertyChanged("TwoStepVerifyPassword"); }
        }

        private string mTwoStepVerifyVerifyCode;
        public string TwoStepVerifyVerifyCode
        {
            get
            {
                return mTwoStepVerifyVerifyCode;
            }
            // Cleared after a successful two-step code login.
            set { mTwoStepVerifyVerifyCode = value; RaisePropertyChanged("TwoStepVerifyVerifyCode"); }
        }

        public Visibility TwoStepVerifyTokenErrorHintVisible
        {
            get
            {
                return mTwoStepVerifyTokenErrorHintVisible;
            }
            set
            {
                // onLoginResult sets it to Visible on every failed login.
                mTwoStepVerifyTokenErrorHintVisible = value;
                RaisePropertyChanged("TwoStepVerifyTokenErrorHintVisible");
            }
        }

        public string TwoStepVerifyTokenErrorHint
        {
            get { return mTwoStepVerifyTokenErrorHint; }
            // Raises a change on every set.
            set { mTwoStepVerifyTokenErrorHint = value; RaisePropertyChanged("TwoStepVerifyTokenErrorHint"); }
        }

        #endregion Login /Logout
        /// <summary>
        /// Logs in with a newly registered account, using the phone account built during
        /// registration.
        /// </summary>
        public void LoginByRegister(String passwd)
        {
            // Must be set before LoginExecute, which reads an account only in the two password
            // modes.
            RealLoginMode = LoginType.AccountPasswordLogin;

            // The registered account has the form "<code>-<digits>", such as "+86-13800". Because
            // of the "+", NumbeRegex does not match, so the two-step phone is not mirrored.
            UserName = mRegisterAccount;
            // LoginExecute reads the password from AccountService, so it is put there rather than
            // into the Password property.
            AccountService.GetService().LoginPassword = passwd;
            LoginExecute();
        }

        /// <summary>
        /// Same as the overload above, but it uses the password typed on the register form.
        /// </summary>
        public void LoginByRegister()
        {
            RealLoginMode = LoginType.AccountPasswordLogin;
            UserName = mRegisterAccount;
            AccountService.GetService().LoginPassword = mRegisterPassword;
            LoginExecute();
        }

        /// <summary>
        /// UserName is left as it is. type decides whether LoginExecute takes the account from
        /// UserName or from the two-step phone.
        /// </summary>
        public void LoginByResetPwd(LoginType type, String pwd)
        {
            RealLoginMode = type;
            // LoginExecute validates and sends this password.
            AccountService.GetService().LoginPassword = pwd;
            LoginExecute();

        }

        /// <summary>
        /// Runs a password or two-step password login. checkPwdLength limits the protected password
        /// to 64 characters. Other modes leave the account empty and fail validation unless a
        /// scheme call is auto-logging in.
        /// </summary>
        public void LoginExecute(bool checkPwdLength = true)
        {
            // 更新登录数据
            PrivateServerAddress = DatabaseService.GetService().AddressInfo.mServerAddress;
            // Re-applies the stored address as the active one before every attempt.
            DatabaseService.GetService().SetServerAddressInfo(DatabaseService.GetService().AddressInfo);
            log.Info(string.Format("LoginExecute, RealLoginMode:{0}", RealLoginMode));
            // Both stay empty unless the mode is one of the two password modes below.
            var exeAccount = String.Empty;
            var exePassword = String.Empty;

            if (RealLoginMode == LoginType.AccountPasswordLogin)
            {
                exeAccount = UserName;
                exePassword = AccountService.GetService().LoginPassword;
            }
            if (RealLoginMode == LoginType.TwoStepVerifyPasswordLogin)
            {
                // The combined "<code>-<phone>" form built by the TwoStepVerifyPhone setter.
                exeAccount = TwoStepVerifyPhoneWithCountryCode;
                exePassword = AccountService.GetService().LoginPassword;

            }


            log.Info("Login with " + LogUtil.Base64Log(exeAccount));
            log.Debug("exeAccount:" + exeAccount);


            // Rejected when the password is empty, the protected password is too long, or the
            // account is empty. The error dialog is not shown during scheme-call auto-login.
            if (String.IsNullOrEmpty(AccountService.GetService().LoginPassword)
                || (checkPwdLength && AccountService.GetService().LoginSecurePwd?.Length > 64)
                || exeAccount?.Length <= 0)
            {
                if (!AccountService.GetService().IsSchemeCallAutoLogin)
                {
                    log.Warn("password length is error");
                    // Also starts nothing else. E_LOGIN_FAIL_USER_PASSWORD is not the unknown
                    // state, so no clear timer runs.
                    LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;

                    // ShowDialog is modal, so LoginExecute returns only after the dialog is
                    // closed.
                    new UserPasswordErrorWindow().ShowDialog();
                }
            }
            else
            {
                log.Warn("---loginExecute normal---");
                // Moving to LOGING stops any pending failure-clear timer.
                LoginState = ELoginState.E_LOGIN_LOGING;
                AccountService.GetService().AnonymousLogin = false;

                // 保存校验
                if (IsAutoLogin)
                {
                    // Refreshes LoginRep only when auto-login is on. Otherwise LoginRep keeps
                    // whatever was loaded earlier.
                    setLoginRep(exeAccount, exePassword);
                }

                //保存是否需要更新密码状态
                ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire = true;

                // The saved response is replayed only for password auto-login, when the user has
                // not logged out from the QR config and no login has succeeded yet. Every other
                // case sends a fresh login.
                if (RealLoginMode == LoginType.AccountPasswordLogin
                    && IsAutoLogin && LoginRep != null
                    && !QRscanloginConfig.haveLogout
                    && !AccountService.GetService().IsLoginSuccessed)
                {
                    log.Info("loginAuto with lastResponse!");
                    GalvelioServiceFactory.getGalvelioService()?.restLogin(exeAccount, exePassword, LoginRep);
                }
                else
                {
                    GalvelioServiceFactory.getGalvelioService()?.restLogin(exeAccount, exePassword, null);
                }
            }

            // Runs on both the accept and reject paths. For modes that do not set exePassword this
            // clears the service password.
            AccountService.GetService().LoginPassword = exePassword;
        }

        private bool CanLogin()
        {
            return true;
        }

        /// <summary>
        /// A new command object is created on every read. CanLogin always allows execution.
        /// </summary>
        public ICommand Login
        {
            get
            {
                return new RelayCommand(() => LoginExecute(), CanLogin);
            }
        }

        public ICommand SaveAddressInfo
        {
            get
            {
                // Created once and cached, unlike the Login command.
                return saveAddress ?? (saveAddress = new RelayCommand(SaveServerAddress));
            }
        }

        /// <summary>
        /// The address is written only when it differs from the stored one. Both the server and
        /// display address take the new value, and the database and active settings are updated
        /// together.
        /// </summary>
        private void SaveServerAddress()
        {
            // Plain string comparison, so differences in case or surrounding spaces also count as
            // a change.
            if (PrivateServerAddress != DatabaseService.GetService().AddressInfo.mServerAddress)
            {
                log.Info("SaveServerAddress set server " + JsonUtil.toJson(DatabaseService.GetService().AddressInfo));
                DatabaseService.GetService().AddressInfo.mServerAddress = PrivateServerAddress;
                DatabaseService.GetService().AddressInfo.mDisplayAddress = PrivateServerAddress;
                DatabaseService.GetService().UpdateServerAddress(DatabaseService.GetService().AddressInfo);
                DatabaseService.GetService().SetServerAddressInfo(DatabaseService.GetService().AddressInfo);
            }
        }


        /// <summary>
        /// Third-party sessions re-authenticate in the browser, and only for http or https URLs, so
        /// a non-web value from the platform list is never started as a process. Other sessions
        /// repeat LoginExecute.
        /// </summary>
        public void reLogin()
        {
            if (AccountService.GetService().IsThirdAuth)
            {
                if (IsWebUrl(CurrentPlatform.url))
                {
                    // Opens the platform URL with the system handler for http(s) links, which is
                    // the default browser.
                    Process.Start(CurrentPlatform.url);
                }
                else
                {
                    log.Error("reLogin: third platform url is not an http(s) address");
                }
            }
            else
            {
                LoginExecute();
            }
        }


        public void GetCallRecordInfoList()
        {
            // Asks for the call records of the current UserName. After a successful login,
            // updateUserList has just set UserName to the saved name.
            GalvelioServiceFactory.getGalvelioService()?.dbGetCallRecordInfoList(UserName);
        }
        /// <summary>
        /// Handles the server reply to a login. Returns true on success, after saving the account
        /// to history. On failure it maps the error to a state and message and returns false.
        /// </summary>
        public bool onLoginResult(RestAPIResults err, object resp = null)
        {
            if (err == RestAPIResults.GalvelioRestAPISuccess)
            {
                // Clears the two-step form only after a successful two-step code login. Other
                // successful modes leave it filled.
                if (RealLoginMode == LoginType.TwoStepVerifyVerifyCodeLogin)
                {
                    //清空oauth登录界面
                    TwoStepVerifyPhone = string.Empty;
                    TwoStepVerifyLoginAccount = string.Empty;
                    // Resets to the first entry of the country list and not to the default chosen
                    // in InitCountryCodeList.
                    TwoStepVerifyCountryCode = CountryCodeList.ElementAt(0);//默认值
                    TwoStepVerifyPhoneWithCountryCode = string.Empty;
                    TwoStepVerifyVerifyCode = string.Empty;

                }


                // Success does not stop the failure-clear timer. Only LOGING and INIT stop it.
                LoginState = ELoginState.E_LOGIN_SUCCUSS;
                // Clears the anonymous code. Its setter rechecks the login button.
                AnonyMousVerifyCode = string.Empty;
                //更新到usermodel
                var userLoginInfo = new UserLoginInfo();

                // Token and QR-type logins store the profile display name and the user id in place
                // of name and password. The account is then marked as stored, with auto-login on.
                if (AccountService.GetService().IsTokenLogin
                    || (CurrentUsersInfo != null && CurrentUsersInfo.AccountType == QRCODE_AUTO_LOGIN) //AutoLogin
                    )
                {
                    var response = resp as LoginResponse;
                    userLoginInfo.AccountType = QRCODE_AUTO_LOGIN;
                    // If resp is not a LoginResponse, the current entry's name and password are
                    // kept.
                    userLoginInfo.Name = response == null ? CurrentUsersInfo.Name : response.userProfile?.displayName;
                    // The user id stands in for the password. TokenAutoLogin later reads it back
                    // as the password.
                    userLoginInfo.Password = response == null ? CurrentUsersInfo.Password : response.userProfile?.userId;
                    userLoginInfo.StorePassword = true;
                    userLoginInfo.AutoLogin = true;

                }
                else
                {
                    userLoginInfo.Name = UserName;
                    userLoginInfo.StorePassword = StorePassword;
                    userLoginInfo.AutoLogin = IsAutoLogin;
                    // Takes the password from AccountService, not from the Password property.
                    userLoginInfo.Password = StorePassword ? AccountService.GetService().LoginPassword : string.Empty;
                }

                // Login time in ticks. The history list is sorted newest first by this value.
                userLoginInfo.LoginDate = DateTime.Now.Ticks;
                // AccountService gets the freshly built entry, not the selected history entry.
                AccountService.GetService().LoginUserInfo = userLoginInfo;

                // Removes duplicates, inserts the entry at the top, sets UserName and writes the
                // entry to the database.
                updateUserList(userLoginInfo);
                // The plain password is kept in memory only when the user chose to store it.
                if (!userLoginInfo.StorePassword)
                    AccountService.GetService().LoginPassword = string.Empty;

                GetCallRecordInfoList();
                // Fetches the stored row for the saved name.
                GalvelioServiceFactory.getGalvelioService()?.dbGetLoginUser(userLoginInfo.Name);
                // Stops the SMS countdown, resets the code status and restores the send label.
                VerifyTimerInit();

                return true;
            }
            else
            {
                //oauth two step verify
                RestAPIExecptionResponse execptionResponse = resp as ErrorResponse;
                HttpResponse httpResponse = resp as HttpResponse;

                ErrorResponse errorResponse = resp as ErrorResponse;
                if (httpResponse != null && httpResponse.hasData())
                {
                    // The body is decoded once as ErrorResponse, because a 2101 error code is
                    // detected only from the body and not from err.
                    var result = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                    // If parsing returns null, errorResponse is null and the 2101 check is
                    // skipped.
                    errorResponse = (ErrorResponse)JsonUtil.toObject(result, typeof(ErrorResponse));
                }

                TwoStepVerifyTokenErrorHintVisible = Visibility.Visible;
                if (httpResponse != null && httpResponse.hasData())
                {
                    // The same body is parsed a second time into the type that
                    // HandleErrorCodeTwoStepVerify reads.
                    execptionResponse = JsonUtil.toObject<RestAPIExecptionResponse>(System.Text.Encoding.UTF8.GetString(httpResponse.Data));
                }

                // Checks run in this order, so a 401 wins over body code 2101. The first match
                // sets the message.
                if (RestAPIResults.GalvelioRestAPI401Unauthorized == err)
                {
                    // The 401 reply reuses the password-error state but shows the expired-password
                    // text.
                    LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                    loginErrorTipText = FenmeVex.View.Utils.Res.GetString("PasswdExpiredTxt");
                }
                else if (errorResponse != null && errorResponse.errorCode == 2101)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                    loginErrorTipText = FenmeVex.View.Utils.Res.GetString("LoginError2101");
                }
                else if (RestAPIResults.E_400_1001_Failed2Login == err)
                {
                    // Wrong credentials and exceeded user count show the same title text.
                    LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                    loginErrorTipText = FenmeVex.View.Utils.Res.GetString("UserPasswordErrorTitle");
                }
                else if (RestAPIResults.E_400_1004_UserCountExceeding == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                    loginErrorTipText = FenmeVex.View.Utils.Res.GetString("UserPasswordErrorTitle");
                }
                else if (RestAPIResults.E_400_2011_UserIsRestricted == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    // FindResource, unlike TryFindResource, throws when the key is missing.
                    LoginErrorText = (string)Application.Current.FindResource("LoginErrorRestricted");
                }
                else if (RestAPIResults.E_400_2012_UserIsNotInTheEnterprise == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                    loginErrorTipText = FenmeVex.View.Utils.Res.GetString("loginFailureBy2018");
                }
                else if (RestAPIResults.E_400_1000_UserNotExist == err)
                {
                    // Unknown state, so the 5-second clear starts. The message goes to
                    // loginErrorTipText, not LoginErrorText.
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    loginErrorTipText = FenmeVex.View.Utils.Res.GetString("loginFailureBy1000004");
                }
                else if (RestAPIResults.GalvelioRestDisableTemporarilyCreateMeetingAndJoinMeeting == err)
                {
                    // For these customization keys the password error dialog replaces the inline
                    // message.
                    if (VersionUtil.CustomerizedKey == "renledex" || VersionUtil.CustomerizedKey == "Welratix" || VersionUtil.CustomerizedKey == "melmerix" || VersionUtil.CustomerizedKey == "ouc")
                    {
                        // LoginState is not changed on this path, so it keeps whatever state the
                        // attempt had reached.
                        new UserPasswordErrorWindow().ShowDialog();
                    }
                    else
                    {
                        LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                        // Private-cloud builds use a different message key.
                        loginErrorTipText = FenmeVex.View.Utils.Res.GetString(VersionUtil.IsPrivateCloudVersion() ? "loginFailureBy4103Private" : "loginFailureBy4103");
                    }
                }
                else if (RestAPIResults.GalvelioRestDisableCreateMeetingAndJoinMeeting == err)
                {
                    if (VersionUtil.CustomerizedKey == "renledex" || VersionUtil.CustomerizedKey == "Welratix" || VersionUtil.CustomerizedKey == "melmerix" || VersionUtil.CustomerizedKey == "ouc")
                    {
                        new UserPasswordErrorWindow().ShowDialog();
                    }
                    else
                    {
                        LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                        // In private-cloud builds this reply shows the password error title.
                        loginErrorTipText = FenmeVex.View.Utils.Res.GetString(VersionUtil.IsPrivateCloudVersion() ? "UserPasswordErrorTitle" : "loginFailureBy4104New");
                    }
                }
                else if (RestAPIResults.GalvelioRestDisableCreatePersonalMeetingAndJoinMeeting == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                    loginErrorTipText = FenmeVex.View.Utils.Res.GetString("loginFailureBy2009");
                }
                else if (RestAPIResults.E_403_3003_VersionTooLow == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    // Unknown state, so the message clears after 5 seconds.
                    LoginErrorText = FenmeVex.View.Utils.Res.GetString("versionTooLowTip");
                }
                else if (RestAPIResults.E_403_2024_UserSwitchingTooFrequently == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = FenmeVex.View.Utils.Res.GetString("loginFailureBy2024");
                }
                else if (RestAPIResults.GalvelioRestAPIRefreshTokenExpired == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    // Expired and invalid refresh tokens show the same message.
                    LoginErrorText = FenmeVex.View.Utils.Res.GetString("RefreshtokenExpired");
                }
                else if (RestAPIResults.GalvelioRestAPIRefreshTokenInvalid == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = FenmeVex.View.Utils.Res.GetString("RefreshtokenExpired");
                }
                else if (RestAPIResults.E_400_2002_WrongAccessToken == err)
                {
                    //不删除验证码，不改变验证码倒计时，展示验证码错误提示
                    this.VerifyCodeStatus = VerifyCodeStatus.Expired;
                    VerifyCodeErrorTip = (string)Application.Current.TryFindResource("verifycodeExpired");

                }
                else if (RestAPIResults.E_400_2001_InvalidAccessToken == err)
                {
                    this.VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                    VerifyCodeErrorTip = (string)Application.Current.TryFindResource("verifycodeError");
                    //输入了错误的验证码，展示验证码输入框
                }
                else if (RestAPIResults.E_403_2010_WrongCaptcha == err)
                {
                    //错误手机号
                    this.VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                    // A wrong captcha reply is shown as a phone number input error.
                    VerifyCodeErrorTip = (string)Application.Current.TryFindResource("TBCellphoneInputErrorHint");
                }
                else if (RestAPIResults.E_403_2036_MaxVerifyFail == err)
                {
                    //输入错误验证码达到5次，需要重新获取验证码
                    this.VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                    VerifyCodeErrorTip = (string)Application.Current.TryFindResource("VerifyCodeSendMaxPer24H");
                }
                else if (RestAPIResults.GalvelioRestAPIPrivacyAccessToken == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = FenmeVex.View.Utils.Res.GetString("RefreshtokenExpired");
                }
                else if (RestAPIResults.E_403_2035_MaxRequestTimes == err)
                {
                    // Only logged. No state or text changes.
                    log.Info("Error Code :E_403_2035_MaxRequestTimes");
                }
                else if (RestAPIResults.GalvelioRestAPIDISABLE_RELEASE_VERSION == err)
                {
                }
                else if (RestAPIResults.GalvelioRestAPI_ValidateCredential_TIPS == err)
                {
                    log.Info(string.Format("onLoginResult, Error Code :{0}", err));
                    // Moves the state to INIT and fills the two-step phone fields from the error
                    // detail.
                    HandleErrorCodeTwoStepVerify(execptionResponse);
                    // Puts the typed account on the two-step form.
                    TwoStepVerifyLoginAccount = UserName;
                }

                else if ((RestAPIResults.GalvelioRestAPI_ValidateCredential_REGIST_TIPS == err)
                    || (RestAPIResults.GalvelioRestAPI_ValidateCredential_BIND_TIPS == err)
                    || (RestAPIResults.GalvelioRestAPI_ValidateCredential_EXPIRED == err)
                    || (RestAPIResults.GalvelioRestAPI_ValidateCredential_FAILED == err))
                {
                    // These credential replies return the form to INIT without showing a message.
                    LoginState = ELoginState.E_LOGIN_INIT;
                    log.Info(string.Format("onLoginResult, Error Code :{0}", err));
                }
                else if (RestAPIResults.E_400_UserRegisterInLockedDays == err)
                {
                    this.VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                    // The locked-days reply is shown on the code form.
                    VerifyCodeErrorTip = (string)Application.Current.TryFindResource("TBUserRegisterInLockedDays");
                }
                else if (RestAPIResults.E_REST_ANONY_LOGIN_NOT_ALLOW == err)
                {
                    //匿名登录不支持
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = FenmeVex.View.Utils.Res.GetString("registNotSupport");
                }
                else if (RestAPIResults.E_401_1008_UpdateNameError == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = FenmeVex.View.Utils.Res.GetString("UpdateName100010");
                }
                else
                {
                    // Any other result, including a timeout, shows the timeout text and starts the
                    // 5-second clear.
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = FenmeVex.View.Utils.Res.GetString("loginFailureByTimeout");
                }

                // Every failure path returns false, including those that only log.
                return false;
            }
        }

        /// <summary>
        /// Splits a "&lt;code&gt;-&lt;phone&gt;" account from the error detail into the two-step
        /// fields. FindCountryCode uses First, so a code missing from the list throws.
        /// </summary>
        private void HandleErrorCodeTwoStepVerify(RestAPIExecptionResponse execptionResponse)
        {
            // INIT also stops any pending failure-clear timer.
            LoginState = ELoginState.E_LOGIN_INIT;


            if (execptionResponse?.detail != null)
            {
                // detail.account must not be null. For example, "+86-13800" splits into "+86" and
                // "13800". "+1-234-567" gives phone "234", and the rest is dropped.
                if (execptionResponse.detail.account.Contains('-'))
                {
                    // Stored as sent. The TwoStepVerifyPhone setter below then rebuilds it from
                    // the found code and the phone.
                    TwoStepVerifyPhoneWithCountryCode = execptionResponse.detail.account;
                    var accountParts = execptionResponse.detail.account.Split('-');
                    if (accountParts.Length >= 2)
                    {
                        // Must run before the phone assignment, because that setter reads
                        // TwoStepVerifyCountryCode.
                        TwoStepVerifyCountryCode = FindCountryCode(accountParts[0]);
                        TwoStepVerifyPhone = accountParts[1];
                    }
                    else
                    {
                        TwoStepVerifyCountryCode = CountryCodeList[0];
                        TwoStepVerifyPhone = String.Empty;
                    }

                }
            }
        }
        //验证码错误
        public void ValidCodeError()
        {
            // Unknown state, so the message clears after 5 seconds.
            LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
            LoginErrorText = (string)Application.Current.FindResource("LOGIN_VALID_CODE_ERROR");
        }
        /// <summary>
        /// Shows an anonymous login or call failure. A call failure also marks the code input as
        /// wrong, so the hint appears on the code form.
        /// </summary>
        public void AnonCallFailed(bool isLoginFailed)
        {
            // Unknown state, so the 5-second clear timer starts for both kinds of failure.
            LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
            if (isLoginFailed)
                LoginErrorText = (string)Application.Current.FindResource("anonLoginFailHint");
            else
            {
                LoginErrorText = (string)Application.Current.FindResource("anonCallFailHint");
                this.VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                VerifyCodeErrorTip = (string)Application.Current.TryFindResource("anonCallFailHint");
            }
        }

        /// <summary>
        /// Resets the form and shows the kickout dialog without blocking.
        /// </summary>
        public void onTickout()
        {
            //被踢
            LoginState = ELoginState.E_LOGIN_INIT;
            // Show is not modal, so this method returns at once.
            KickoutDialog dialog = new KickoutDialog();
            dialog.Show();
            // Topmost and then Activate bring the dialog in front of other windows.
            dialog.Topmost = true;
            dialog.Activate();
        }



        /// <summary>
        /// Resets the form for a remembered account. The name and password are restored only when
        /// the password is stored and not empty. Auto-login is taken only if the password is
        /// stored.
        /// </summary>
        public void InitLogin(UserLoginInfo info)
        {
            // Clears the code field first, so a code typed for the previous account does not
            // remain.
            ValidCodeText = "";
            // INIT also stops any pending failure-clear timer.
            LoginState = ELoginState.E_LOGIN_INIT;
            StorePassword = info.StorePassword;
            // Assigns the field without a notification. If the entry stores no password,
            // auto-login is left to the StorePassword setter, which clears it only when the value
            // actually changed.
            if (StorePassword) mIsAutoLogin = info.AutoLogin;
            // First push of the entry's password. The branch below overwrites it with the password
            // or with an empty value.
            view.SetPwdFromLastLogin(info.Password);
            // Throws if info.Password is null, because Length is read without a check.
            if (info.Password.Length > 0 && StorePassword)
            {
                // UserName is restored only when a stored password is restored with it.
                UserName = info.Name;
                AccountService.GetService().LoginPassword = info.Password;
                view.SetPwdFromLastLogin(info.Password);
            }
            else
            {
                AccountService.GetService().LoginPassword = "";
                view.SetPwdFromLastLogin(string.Empty);
            }
            // Hides the QR code until a new QR info reply arrives.
            LoginQRInfoQuerySuccessful = false;
            //有可能扫二次码的定时器显示还在继续，需要重置
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
            // Reloads LoginRep for this account. It is null when the name or password is blank or
            // no fresh response is saved.
            setLoginRep(info.Name, info.Password);
        }

        /// <summary>
        /// Moves the account to the top of the history and writes it to the database. Null or empty
        /// names are ignored.
        /// </summary>
        public void updateUserList(UserLoginInfo current)
        {
            if (current == null || string.IsNullOrEmpty(current.Name))
            {
                return;
            }
            #region 策略： 清理常规插入位置之外的用户信息，将当前登录用户信息插入到首位
            // arr is a reference to the same collection, not a copy.
            var arr = UsersInfo;
            // Walks backwards so RemoveAt does not shift indexes still to be visited. arr is the
            // same collection as UsersInfo.
            for (int i = UsersInfo.Count - 1; i >= 0; i--)
            {
                // Entry names must not be null here, because Equals is called on them. For
                // example, with current name "13800", entries "13800" and "+86-13800" are removed
                // and "+86-138001" is kept.
                if (UsersInfo.ElementAt(i).Name.Equals(current.Name))
                {
                    //去掉重复
                    arr.RemoveAt(i);
                    continue;
                }

                //clear phone user
                int dashIndex = UsersInfo.ElementAt(i).Name.IndexOf("-");
                // Also removes the phone form of the same number, e.g. "+86-13800" when the
                // current name is "13800".
                if (UsersInfo.ElementAt(i).Name.IndexOf("+") != -1 && dashIndex != -1 && UsersInfo.ElementAt(i).Name.Substring(dashIndex + 1).Equals(current.Name))
                {
                    arr.RemoveAt(i);
                }
            }
            // Reassigns the same collection, which only raises a UsersInfo change.
            UsersInfo = arr;

            //插入最新
            UsersInfo.Insert(0, current);

            // Keeps the name box in step with the saved entry.
            UserName = current.Name;
            #endregion


            #region 策略： 将 usersInfo更新到db
            DBLoginUserInfo itemInfo = new DBLoginUserInfo();
            itemInfo.userID = current.Name;
            itemInfo.storePassword = current.StorePassword;
            itemInfo.autoLogin = current.AutoLogin;
            itemInfo.date = current.LoginDate;
            itemInfo.accountType = current.AccountType;
            if (current.StorePassword)
            {
                // Stored passwords are written only in protected form, never as plain text.
                itemInfo.password = PasswordProtection.protect(current.Password);
            }
            else
            {
                itemInfo.password = string.Empty;
            }
            // Nothing is saved when the service factory returns null.
            GalvelioServiceFactory.getGalvelioService()?.dbUpdateLoginUser(itemInfo);
            #endregion
        }

        /// <summary>
        /// Rebuilds the history list from the database, newest first, keeping at most
        /// MAX_USER_HISTORY_COUNT entries and deleting the rest. Skipped for Lx logins.
        /// </summary>
        public void onGetLoginUserListResult(List<DBLoginUserInfo> userList)
        {
            // The Lx single-entry list set by onLoginUserResult stays in place.
            if (AccountService.GetService().IsLxLogin)
            {
                //临行登录，不需要展示账户列表
                return;
            }
            // Clears before rebuilding, so the result holds only the rows from this call.
            UsersInfo.Clear();

            //按照时间排序
            List<DBLoginUserInfo> users = new List<DBLoginUserInfo>(userList);
            // Descending by date, so index 0 is the most recent login.
            users.Sort((x, y) => { return y.date.CompareTo(x.date); });

            for (int i = 0; i < users.Count; i++)
            {
                DBLoginUserInfo itemInfo = users.ElementAt(i);
                // Bad rows are skipped with a warning. Rows over the cap are deleted even if they
                // are duplicates.
                if (i < MAX_USER_HISTORY_COUNT)
                {
                    try
                    {
                        // Throws on a null userID. The catch below then skips the row.
                        var checkedUserName = itemInfo.userID.Trim();
                        var shortUserName = string.Empty;
                        //添加显示账户时去除+d-后缀,两种登录，都应该起作用
                        System.Text.RegularExpressions.Match match = userNameRex.Match(checkedUserName);
                        // Phone accounts are shown without "+code-". Duplicates after this
                        // shortening keep only the newest one.
                        if (match.Success)
                            shortUserName = match.Groups[2].Value;//验证码登录的带+d-的账户去除前缀显示
                        else
                            shortUserName = checkedUserName;
                        // Compares against the entries already added. Because of the sort, the
                        // first one found is the newest.
                        bool isuserexist = false;
                        foreach (UserLoginInfo existing in UsersInfo)
                        {
                            if (existing.Name.Equals(shortUserName))
                            {
                                isuserexist = true;
                                break;
                            }
                        }
                        if (isuserexist)
                            continue;
                        string tempPassword = string.Empty;
                        if (itemInfo.storePassword)
                        {
                            // Protected passwords are unprotected here. A row that fails to
                            // unprotect throws and is skipped.
                            tempPassword = PasswordProtection.unprotect(itemInfo.password.Trim());
                        }
                        var userInfo = new UserLoginInfo(shortUserName, tempPassword, itemInfo.storePassword, itemInfo.autoLogin, "", itemInfo.date);
                        // Keeps the account type, so token accounts are still recognised after
                        // loading.
                        userInfo.AccountType = itemInfo.accountType;
                        UsersInfo.Add(userInfo);
                    }
                    catch (Exception e)
                    {
                        log.Warn("fail to parser user info " + e.Message);
                    }
                }
                else
                {
                    log.Info("remove user history for " + itemInfo.userID);
                    GalvelioServiceFactory.getGalvelioService()?.dbDeleteLoginUser(itemInfo.userID);
                }
            }

            // Selecting index 0 goes through CurrentUsersInfo, which pushes the name, the flags
            // and the password rule into AccountService.
            if (UsersInfo.Count > 0)
            {
                CurrentUsersInfo = usersInfo.ElementAt(0);
                view.SetPwdFromLastLogin(CurrentUsersInfo.Password);
            }
            else
            {
                CurrentUsersInfo = new UserLoginInfo();
                // Clears the view's password input when the list is empty.
                view.SetPwdFromLastLogin(string.Empty);
            }
        }


        /// <summary>
        /// Removes one history entry and rewrites the whole table. If the removed entry was the
        /// selected one, the entry now at the same index is selected, else the one before it.
        /// </summary>
        public void DeleteHistory(int index)
        {
            log.Warn("DeleteHistory to delete " + index);

            // Out-of-range indexes are logged and ignored, and nothing is written.
            if (index < 0 || index >= usersInfo.Count)
            {
                //删除越界
                log.Warn("DeleteHistory index out of size " + index);
                return;
            }

            // Computed before removal, since IndexOf changes after RemoveAt.
            bool removecurrent = index == UsersInfo.IndexOf(CurrentUsersInfo);
            // Example: list [A,B,C] with B selected. Deleting index 1 leaves [A,C], and C becomes
            // selected. Deleting C at index 2 while C is selected leaves [A,B], and B becomes
            // selected.
            UsersInfo.RemoveAt(index);

            //待变幻 current userinfo
            if (removecurrent)
            {
                //重新选择current
                if (UsersInfo.Count == 0)
                {
                    CurrentUsersInfo = new UserLoginInfo();
                }
                else if (UsersInfo.Count > index)
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(index);
                }
                else if (index > 0)
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(index - 1);
                }
                else
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(0);
                }
            }
            //修改数据库数据
            GalvelioServiceFactory.getGalvelioService()?.dbClearAllLoginUser();
            foreach (UserLoginInfo userLoginInfo in UsersInfo)
            {
                DBLoginUserInfo itemInfo = new DBLoginUserInfo();
                itemInfo.userID = userLoginInfo.Name;
                itemInfo.autoLogin = userLoginInfo.AutoLogin;
                itemInfo.storePassword = userLoginInfo.StorePassword;
                itemInfo.accountType = userLoginInfo.AccountType;
                itemInfo.date = userLoginInfo.LoginDate;

                if (userLoginInfo.StorePassword)
                {
                    // Passwords are written only in protected form, as in updateUserList.
                    itemInfo.password = PasswordProtection.protect(userLoginInfo.Password);
                }
                else
                {
                    itemInfo.password = string.Empty;
                }

                GalvelioServiceFactory.getGalvelioService()?.dbUpdateLoginUser(itemInfo);
            }
        }


        #region 失败状态延迟清除
        //失败状态延迟清除
        private void startFailureCleanTimer()
        {
            // One-shot timer. A new failure does not restart it while it is running.
            if (null == failureCleanTimer)
            {
                failureCleanTimer = new System.Timers.Timer();
                failureCleanTimer.Elapsed += new ElapsedEventHandler(OnTimedFailureCleanEvent);
                failureCleanTimer.Interval = FAILURE_CLEAN_INTERVAL;
                // Fires once. The field stays non-null until stopFailureCleanTimer runs. The INIT
                // state set by the handler calls stopFailureCleanTimer, which lets the next
                // failure start a new timer.
                failureCleanTimer.AutoReset = false;
                failureCleanTimer.Enabled = true;
                failureCleanTimer.Start();
            }
        }
        /// <summary>
        /// Elapsed is raised on a thread-pool thread, so the state is set on the dispatcher.
        /// </summary>
        private void OnTimedFailureCleanEvent(object source, ElapsedEventArgs e)
        {
            // BeginInvoke queues the change and does not wait for it. The state is set on the UI
            // thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => LoginState = ELoginState.E_LOGIN_INIT));
        }
        private void stopFailureCleanTimer()
        {
            if (null != failureCleanTimer)
            {
                failureCleanTimer.Stop();
                // Close releases the timer. The field is then reset, so startFailureCleanTimer can
                // create a new one.
                failureCleanTimer.Close();
                failureCleanTimer = null;
            }
        }
        #endregion

        #region Register

        /// <summary>
        /// These visibility properties are set from AppUIManager in the constructor and raise a
        /// change on every set.
        /// </summary>
        public Visibility RegisterAccountVisible
        {
            get { return mRegisterAccountVisible; }
            set { mRegisterAccountVisible = value; RaisePropertyChanged("RegisterAccountVisible"); }
        }

        public Visibility ForgotPwdVisible
        {
            get { return forgotPwdVisible; }
            set { forgotPwdVisible = value; RaisePropertyChanged("ForgotPwdVisible"); }
        }

        public Visibility MenuSetServerVisible
        {
            get { return menuSetServerVisible; }
            set { menuSetServerVisible = value; RaisePropertyChanged("MenuSetServerVisible"); }
        }
        public Visibility MenuSetProxyVisible
        {
            get { return menuSetProxyVisible; }
            set { menuSetProxyVisible = value; RaisePropertyChanged("MenuSetProxyVisible"); }
        }

        public Visibility PhoneVerifyLoginVisible
        {
            get { return phoneVerifyLoginVisible; }
            set { phoneVerifyLoginVisible = value; RaisePropertyChanged("PhoneVerifyLoginVisible"); }

        }

        public Visibility OtherLoginVisible
        {
            get { return otherLoginVisible; }
            set { otherLoginVisible = value; RaisePropertyChanged("OtherLoginVisible"); }
        }

        public Visibility OtherLoginJoinMeetingDividerVisible
        {
            get { return otherLoginJoinMeetingDividerVisible; }
            set { otherLoginJoinMeetingDividerVisible = value; RaisePropertyChanged("OtherLoginJoinMeetingDividerVisible"); }
        }
        public Visibility JoinMeetingVisible
        {
            get { return joinMeetingVisible; }
            set { joinMeetingVisible = value; RaisePropertyChanged("JoinMeetingVisible"); }
        }

        public string RegisterCellphone
        {
            get { return mRegisterCellphone; }
            set
            {
                // Null and unchanged values raise nothing.
                if (value != null && !value.Equals(mRegisterCellphone))
                {
                    mRegisterCellphone = value;
                    RaisePropertyChanged("RegisterCellphone");
                }
            }
        }

        public string ForgotPassword
        {
            get { return mForgotPassword; }
            set
            {
                // Null and unchanged values raise nothing.
                if (value != null && !value.Equals(mForgotPassword))
                {
                    mForgotPassword = value;
                    RaisePropertyChanged("ForgotPassword");
                }
            }
        }
        //密码输入按钮是否隐藏
        public Visibility ForgotPasswordPbVisible
        {
            get
            {
                return mForgotPasswordPbVisible;
            }
            set
            {
                // One of the three values UpdateForgotPasswordShowStatus keeps in step.
                mForgotPasswordPbVisible = value;
                RaisePropertyChanged("ForgotPasswordPbVisible");
            }
        }

        public Visibility ForgotPasswordTbVisible
        {
            get
            {
                return mForgotPasswordTbVisible;
            }
            set
            {
                mForgotPasswordTbVisible = value;
                RaisePropertyChanged("ForgotPasswordTbVisible");
            }
        }

        public ImageSource ForgotPasswordShowIcon
        {
            get
            {
                return mForgotPasswordShowIcon;
            }
            set
            {
                mForgotPasswordShowIcon = value;
                RaisePropertyChanged("ForgotPasswordShowIcon");
            }
        }

        public void UpdateForgotPasswordShowStatus()
        {
            // First call: the text box is shown, the password box is hidden and the "show" icon is
            // used. The next call reverses all three.
            isShowForgotPasswordContent = !isShowForgotPasswordContent;

            ForgotPasswordPbVisible = isShowForgotPasswordContent ? Visibility.Collapsed : Visibility.Visible;
            ForgotPasswordTbVisible = isShowForgotPasswordContent ? Visibility.Visible : Visibility.Collapsed;
            ForgotPasswordShowIcon = isShowForgotPasswordContent ? FenmeVex.View.Utils.Res.GetBitmapImage("IconContentShow")
                : FenmeVex.View.Utils.Res.GetBitmapImage("IconContentHide");
        }

        public string RegisterName
        {
            get { return mRegisterName; }
            set
            {
                // Null and unchanged names raise nothing.
                if (value != null && !value.Equals(mRegisterName))
                {
                    mRegisterName = value;
                    RaisePropertyChanged("RegisterName");
                }
            }
        }

        public string RegisterPassword
        {
            get { return mRegisterPassword; }
            set
            {
                // Null and unchanged values raise nothing. RegisterUserInfoExecute checks this
                // value against the password rules.
                if (value != null && !value.Equals(mRegisterPassword))
                {
                    mRegisterPassword = value;
                    RaisePropertyChanged("RegisterPassword");
                }
            }
        }

        public string RegisterPasswordHint
        {
            get { return mRegisterPasswordHint; }
            set
            {
                // Null and unchanged hints raise nothing.
                if (value != null && !value.Equals(mRegisterPasswordHint))
                {
                    mRegisterPasswordHint = value;
                    RaisePropertyChanged("RegisterPasswordHint");
                }
            }
        }
        public string RegisterAccount
        {
            get { return mRegisterAccount; }
            set
            {
                if (value != null && !value.Equals(mRegisterAccount))
                {
                    mRegisterAccount = value;
                    // Builds "<hint1><account><hint2>", such as the two resource halves around
                    // "+86-13800". FindResource throws if either key is missing.
                    RegisterVerificationCodeHint = (string)Application.Current.FindResource("TextVerifyCodeHint1") + value + (string)Application.Current.FindResource("TextVerifyCodeHint2");
                    RaisePropertyChanged("RegisterAccount");
                }
            }
        }

        public string RegisterEmailInfo
        {
            get { return mRegisterEmail; }
            set
            {
                // Null and unchanged values raise nothing.
                if (value != null && !value.Equals(mRegisterEmail))
                {
                    mRegisterEmail = value;
                    RaisePropertyChanged("RegisterEmailInfo");
                }
            }
        }

        /// <summary>
        /// 账号注册模块 -- 验证码
        /// </summary>
        public string RegisterVerificationCode
        {
            get { return mRegisterVerificationCode; }
            set
            {
                // Null and unchanged codes raise nothing.
                if (value != null && !value.Equals(mRegisterVerificationCode))
                {
                    mRegisterVerificationCode = value;
                    RaisePropertyChanged("RegisterVerificationCode");
                }
            }
        }

        public string RegisterVerificationCodeHint
        {
            get { return mRegisterVerificationCodeHint; }
            set
            {
                // Null and unchanged hints raise nothing.
                if (value != null && !value.Equals(mRegisterVerificationCodeHint))
                {
                    mRegisterVerificationCodeHint = value;
                    RaisePropertyChanged("RegisterVerificationCodeHint");
                }
            }
        }

        /// <summary>
        /// 账号注册模块 -- 验证码，重新获取
        /// </summary>
        public string ResendVerificationCodeTime
        {
            get { return mResendVerificationCodeTime; }
            set
            {
                // Null and unchanged texts raise nothing.
                if (value != null && !value.Equals(mResendVerificationCodeTime))
                {
                    mResendVerificationCodeTime = value;
                    RaisePropertyChanged("ResendVerificationCodeTime");
                }
            }
        }

        /// <summary>
        /// 重新获取验证码，是否使能，默认1分钟之外才会使能该按钮
        /// </summary>
        public bool ResendVerificationCodeBtnEnable
        {
            get { return mResendVerificationCodeBtnEnable; }
            set
            {
                // Unchanged values raise nothing.
                if (!value.Equals(mResendVerificationCodeBtnEnable))
                {
                    mResendVerificationCodeBtnEnable = value;
                    RaisePropertyChanged("ResendVerificationCodeBtnEnable");
                }
            }
        }


        /// <summary>
        /// 国家码列表
        /// </summary>
        public ObservableCollection<CountryCode> CountryCodeList
        {
            get { return mCountryCodeList; }
            set
            {
                // A null list is ignored, and the existing entries stay.
                if (value != null)
                {
                    mCountryCodeList = value;
                    RaisePropertyChanged("CountryCodeList");
                }
            }
        }

        /// <summary>
        /// First throws InvalidOperationException if no entry has this code.
        /// </summary>
        public CountryCode FindCountryCode(string code)
        {
            // Matches exactly, so "+86" finds the entry but "86" does not.
            return CountryCodeList.First(tempCountry => tempCountry.Code.Equals(code));

        }
        /// <summary>
        /// 选中的国家码
        /// </summary>
        public CountryCode SelectedCountryCode
        {
            get { return mSelectedCountryCode; }
            set
            {
                // A null value is ignored.
                if (value != null)
                {
                    mSelectedCountryCode = value;
                    RaisePropertyChanged("SelectedCountryCode");
                }
            }
        }

        /// <summary>
        /// Each resource entry is "&lt;code&gt;,&lt;name&gt;", and an entry without a comma throws.
        /// The default selection comes from the language service index.
        /// </summary>
        private void InitCountryCodeList()
        {
            // FindResource throws if the key is missing. The cast needs the resource to be a
            // string array.
            string[] list = (string[])Application.Current.FindResource("CountryCodes");
            foreach (var item in list)
            {
                string[] array = item.Split(',');
                CountryCode code = new CountryCode(array[0], array[1]);
                CountryCodeList.Add(code);
            }
            // The index must be inside the list. ElementAt throws otherwise.
            var simpleChineseIndex = LanguageService.GetService().GetSimplifiedChineseCountryCodeIndex();
            log.Info(string.Format("SimplifiedChinese index:{0}", simpleChineseIndex));
            // SelectCountryCode also sets LoginCountryCodeCode. All three selections start on the
            // same entry.
            SelectCountryCode = CountryCodeList.ElementAt(simpleChineseIndex);
            SelectedCountryCode = CountryCodeList.ElementAt(simpleChineseIndex);
            TwoStepVerifyCountryCode = CountryCodeList.ElementAt(simpleChineseIndex);
        }

        /// <summary>
        /// Restarts the one-second countdown for re-sending a register or reset code and disables
        /// the resend button for 60 s.
        /// </summary>
        public void StartResendTimer()
        {
            // Any running countdown is stopped and dropped, so two timers never tick the counter
            // at once.
            if (null != mResendVertifyCodeTimer)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
            }
            ResendVerificationCodeBtnEnable = false;
            mCountdown = 60;
            ResendVerificationCodeTime = "(60s)";
            mResendVertifyCodeTimer = new DispatcherTimer();
            // One-second ticks, so the 60-step countdown lasts about a minute.
            mResendVertifyCodeTimer.Interval = new TimeSpan(0, 0, 0, 1, 0);
            // The handler is added to the new timer only, so it runs once per tick.
            mResendVertifyCodeTimer.Tick += new EventHandler(ReGetVerificationCodeTimerEvent);
            mResendVertifyCodeTimer.Start();
        }

        private void ReGetVerificationCodeTimerEvent(Object sender, EventArgs e)
        {
            // Shows the value and then decrements it, so the display runs from 60 down to 1 before
            // the button is enabled again.
            ResendVerificationCodeTime = "(" + mCountdown-- + "s)";
            // The first tick shows "(60s)" and leaves 59. The sixtieth tick shows "(1s)" and
            // leaves 0, which ends the countdown here.
            if (mCountdown <= 0)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
                ResendVerificationCodeTime = "";
                // The resend button is enabled again only after the countdown reaches zero.
                ResendVerificationCodeBtnEnable = true;
            }
        }

        /// <summary>
        /// Requests an SMS code for "&lt;countryCode&gt;-&lt;digits&gt;" once whitespace is
        /// removed. The second argument is true for registration and false for forgotten password.
        /// Input that is not digits is ignored.
        /// </summary>
        private void RegisterExecute()
        {
            log.Info("===register===: mRegisterCellphone: " + RegisterCellphone);

            // Removes whitespace, so "138 00" becomes "13800". Writing back also updates the form.
            RegisterCellphone = RegisterCellphone.RemoveWhiteSpace();
            // Unlike NumbeRegex, this pattern accepts a leading zero, so "0138" passes and "13a8"
            // is ignored.
            if (Regex.IsMatch(RegisterCellphone, "^[0-9]\\d*$") && mRegisterCellphone.Length > 0)
            {
                // Uses SelectedCountryCode, which is separate from the SelectCountryCode used by
                // the code-login form.
                var account = mSelectedCountryCode.Code + "-" + RegisterCellphone;
                // The RegisterAccount setter also rebuilds the code hint around the new account.
                RegisterAccount = account.RemoveWhiteSpace();
                if (IsForgotStat)
                {
                    RealVerifyCodeSource = VerifyCodeSource.ForgotPassword;
                    // false asks for a password-reset code. The register branch below passes true.
                    GalvelioServiceFactory.getGalvelioService()?.restVerficationCode(RegisterAccount, false);
                }
                else
                {
                    RealVerifyCodeSource = VerifyCodeSource.Register;
                    GalvelioServiceFactory.getGalvelioService()?.restVerficationCode(RegisterAccount, true);
                }
            }
        }

        private bool CanRegister()
        {
            return true;
        }

        public ICommand Register
        {
            get
            {
                return new RelayCommand(RegisterExecute, CanRegister);
            }
        }

        //校验验证码
        private void VerityCodeExecute()
        {
            // Logs the code as typed.
            log.Info("===VerityCodeExecute===: verficationCode:" + mRegisterVerificationCode);

            //rest认证
            if (IsForgotStat)
            {
                // A reset needs a code and a new password of 6 to 16 characters that passes the
                // password rules. Invalid input returns with no message.
                if (mRegisterVerificationCode.Length <= 0 || mForgotPassword.Length < 6 || mForgotPassword.Length > 16)
                {
                    return;
                }
                // Uses strong-password rules when AccountService says strong mode is on.
                if (!Utils.CheckPasswordRules(mForgotPassword, AccountService.GetService().IsStrongPasswordMode))
                {
                    return;
                }
            }
            else
            {
                if (mRegisterVerificationCode.Length <= 0)
                    return;
            }

            if (IsForgotStat)
            {
                // Marks the reset as coming from forgot password before the request is sent.
                ResetPwdSource = ResetPwdSourceForgot;

                // Sends an empty old password, the new password, the account and the SMS code.
                AccountService.GetService().ChangePassword("", mForgotPassword, mRegisterAccount, mRegisterVerificationCode)
                    .XySubscribe(r =>
                    {
                        if (r.IsNoError())
                        {
                            // On success the new password becomes the stored login password, so
                            // the next login uses it.
                            AccountService.GetService().LoginPassword = mForgotPassword;
                            AccountService.GetService().LoginUserInfo.Password = mForgotPassword;
                        }
                        LoginWindow loginWindow = AppUIState.getIntance().LoginWindow;
                        // The result code goes to the login window whether or not the change
                        // succeeded.
                        loginWindow.onRestChangedPasswordResult(r.Code);
                    });
            }
            else
            {
                // Registration path: only the code is checked here. The account is created later
                // by RegisterAccountFuc.
                GalvelioServiceFactory.getGalvelioService()?.restVerifyVerficationCode(mRegisterAccount, mRegisterVerificationCode);
            }
        }

        private bool CanVerityCode()
        {
            return true;
        }
        public ICommand VerityCode
        {
            get
            {
                return new RelayCommand(VerityCodeExecute, CanVerityCode);
            }
        }

        public void RegisterAccountFuc()
        {
            // Sends every register field as stored. It checks nothing locally.
            GalvelioServiceFactory.getGalvelioService()?.restRegisterAccountCode(mRegisterAccount, mRegisterName,
                        mRegisterPassword, mRegisterEmail, mRegisterVerificationCode);
        }

        /// <summary>
        /// Checks the registration form before the server check of the email. The name may not
        /// contain separators such as ; : , = - ( ) @ # * \ [ ] { } or control characters.
        /// </summary>
        private void RegisterUserInfoExecute()
        {
            log.Info("===RegisterUserInfoExecute===: mRegisterName: " + mRegisterName + ", Email:" + mRegisterEmail);

            // For example, "ab cd" passes and "ab-cd" or "a@b" is rejected.
            bool hasSpecialSymbol = Regex.IsMatch(mRegisterName, "[\\;\\:\\,\\=\\-\\(\\)\\@\\#*\\\\\\r\\n\\t\\]\\[\\}\\{]+");
            // Every field must be non-empty. Failed checks return without a message.
            if (mRegisterName.Length <= 0 || mRegisterPassword.Length <= 0 || mRegisterEmail.Length <= 0
                || hasSpecialSymbol)
            {
                return;
            }

            if (!Utils.CheckPasswordRules(mRegisterPassword, AccountService.GetService().IsStrongPasswordMode))
            {
                return;
            }

            // The email is sent Base64-encoded from its bytes in the system default code page.
            byte[] bytes = Encoding.Default.GetBytes(mRegisterEmail);
            string base64Email = Convert.ToBase64String(bytes);

            //通知UserInfoWnd， RegisterActionResult事件处理
            AppUIState.getIntance().isRegisteringBeforeLogin = true;
            GalvelioServiceFactory.getGalvelioService()?.restCheckRegisterFormat(0, base64Email);
        }

        private bool CanRegisterUserInfo()
        {
            return true;
        }
        public ICommand RegisterUserInfo
        {
            get
            {
                return new RelayCommand(RegisterUserInfoExecute, CanRegisterUserInfo);
            }
        }

        /// <summary>
        /// 注册数据清除
        /// </summary>
        public void RegisterInfoClear()
        {
            // Each setter skips unchanged values, so already-empty fields raise nothing.
            RegisterAccount = string.Empty;
            RegisterCellphone = string.Empty;
            RegisterName = string.Empty;
            RegisterPassword = string.Empty;
            RegisterEmailInfo = string.Empty;
            RegisterVerificationCode = string.Empty;
            // Cleared after RegisterAccount, because setting RegisterAccount rebuilds this hint.
            RegisterVerificationCodeHint = string.Empty;
            ForgotPassword = string.Empty;
        }

        #endregion

        #region 三方登陆
        public string PlatformName
        {
            get
            {
                return platName;
            }
            set
            {
                // Null and unchanged names raise nothing.
                if (value != null && !value.Equals(platName))
                {
                    platName = value;
                    RaisePropertyChanged("PlatformName");
                }
            }
        }

        public string ThirdLoginDisplayname
        {
            get
            {
                return thirdDisplayname;
            }
            set
            {
                // Null and unchanged names raise nothing. ThirdLogin sets it from the callback
                // URL.
                if (value != null && !value.Equals(thirdDisplayname))
                {
                    thirdDisplayname = value;
                    RaisePropertyChanged("ThirdLoginDisplayname");
                }
            }
        }
        public ThirdPlatform CurrentPlatform
        {
            get
            {
                return currentPlat;
            }
            set
            {
                if (value != null)
                {
                    // The change is ignored when the platform name is the same. value.platformName
                    // must not be null.
                    if (!value.platformName.Equals(currentPlat.platformName))
                    {
                        currentPlat = value;
                        RaisePropertyChanged("CurrentPlatform");
                    }

                }
            }
        }

        public ObservableCollection<ThirdPlatform> ThirdPlatformCollection
        {
            get
            {
                return thirdPlatCollection;
            }
            set
            {
                // Raises a change every time the list is replaced.
                thirdPlatCollection = value;
                RaisePropertyChanged("ThirdPlatformCollection");
            }
        }

        internal void UpdateCurrentPlatformInfo(ThirdPlatform platform)
        {
            // Platform names in the list must not be null. If several match, the last one wins.
            foreach (ThirdPlatform info in ThirdPlatformCollection)
            {
                if (info.platformName.Equals(platform.platformName))
                {
                    // The CurrentPlatform setter ignores an entry with the same name as the
                    // current one.
                    CurrentPlatform = info;
                }
            }
        }
        /// <summary>
        /// Loads the third-party platform list in the background. If the response is missing, empty
        /// or fails to parse, a single platform from the app settings is used instead.
        /// </summary>
        public void GetThirdPlatform()
        {
            // Without a service nothing is requested, and the list is not changed.
            IGalvelioService service = GalvelioServiceFactory.getGalvelioService();
            if (service == null)
            {
                return;
            }
            // The request runs on the task pool. DispatcherScheduler.Current is taken on the
            // calling thread, so this method should be called on the UI thread for the result to
            // come back there.
            service.InitAPI()
                .GetThirdPlatform()
                .SubscribeOn(TaskPoolScheduler.Default)
                .ObserveOn(DispatcherScheduler.Current)
                .XySubscribe((result) =>
            {
                ObservableCollection<ThirdPlatform> collection = new ObservableCollection<ThirdPlatform>();

                // Only a success with a non-empty body is parsed. Anything else uses the
                // AppSettings entry.
                if (result.IsNoError() && !string.IsNullOrEmpty(result.Data))
                {
                    try
                    {
                        var thirdPlatformResult =
                            (ThirdPlatformResponse)JsonUtil.toObject(result.Data, typeof(ThirdPlatformResponse));
                        // A response that parses but has no data gives an empty list, not the
                        // AppSettings entry.
                        if (thirdPlatformResult?.data != null)
                        {
                            foreach (var platform in thirdPlatformResult.data)
                            {
                                collection.Add(platform);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Info(string.Format("error in ThirdPlatformResult:{0}", ex));
                        // AppSettings keys that are missing give null fields.
                        ThirdPlatform plat = new ThirdPlatform
                            {
                                platformCode = ConfigurationManager.AppSettings["platformCode"],
                                platformName = ConfigurationManager.AppSettings["platformName"],
                                url = ConfigurationManager.AppSettings["url"]
                            };
                        collection.Add(plat);
                    }
                }
                else
                {
                    ThirdPlatform plat = new ThirdPlatform
                        {
                            platformCode = ConfigurationManager.AppSettings["platformCode"],
                            platformName = ConfigurationManager.AppSettings["platformName"],
                            url = ConfigurationManager.AppSettings["url"]
                        };
                    collection.Add(plat);
                }

                // Replaced in one assignment, so the view sees the full list at once.
                ThirdPlatformCollection = collection;
            });
        }

        /// <summary>
        /// Reads type, code, personId and displayName from the callback URL and sends a third-party
        /// login. If parsing throws, the login fails and nothing is sent.
        /// </summary>
        public void ThirdLogin(string url)
        {
            log.Warn("---loginExecute normal---");
            // LOGING also stops any pending failure-clear timer.
            LoginState = ELoginState.E_LOGIN_LOGING;
            AccountService.GetService().AnonymousLogin = false;
            //解析地址，取出code，并发送请求
            var state = string.Empty;
            try
            {
                nvc = AppUtils.ParseUrl(url, out state);
            }
            catch (Exception)
            {
                log.Error("ThirdLogin---------- parseUrl error - url : " + url);
                LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                return;
            }
            // NameValueCollection.Get returns null for a missing key. Null values are passed on as
            // they are.
            var authtype = nvc.Get("type");
            var code = nvc.Get("code");
            var personid = nvc.Get("personId");
            // A null display name is ignored by the setter.
            ThirdLoginDisplayname = nvc.Get("displayName");

            //保存是否需要更新密码状态
            ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire = false;
            GalvelioServiceFactory.getGalvelioService()?.restThirdLogin(authtype, code, personid);
        }
        #endregion

        #region QRCode login


        /// <summary>
        /// An Lx login shows only the one given account in the list.
        /// </summary>
        public void onLoginUserResult(UserLoginInfo lxUserInfo)
        {
            // The single entry replaces the list in memory only. Nothing is written to the
            // database.
            ObservableCollection<UserLoginInfo> lxusers = new ObservableCollection<UserLoginInfo>();
            lxusers.Add(lxUserInfo);
            UsersInfo = lxusers;
            log.Info("set CurrentUsersInfo:" + JsonUtil.toJson(UsersInfo));
            // Goes through the setter, which pushes the entry to AccountService. A null entry is
            // ignored.
            CurrentUsersInfo = lxUserInfo;
        }

        public ImageSource QRLoginImage
        {
            get
            {
                return qrloginImage;
            }
            set
            {
                qrloginImage = value;
                RaisePropertyChanged("QRLoginImage");
            }
        }
        public bool LoginQRInfoQuerySuccessful
        {
            get
            {
                return querySuccess;
            }
            set
            {
                querySuccess = value;
                RaisePropertyChanged("LoginQRInfoQuerySuccessful");
            }
        }
        public LoginQRInfo LoginQRCodeInfo
        {
            get
            {
                return qrCodeInfo;
            }
            set
            {
                // No change notification.
                qrCodeInfo = value;
            }
        }

        /// <summary>
        /// Shows a new QR code and starts polling its status every 2 s. The timer is created once
        /// and reused. On failure an error code is drawn and the network error message is shown.
        /// </summary>
        public void onLoginQRinfoResult(LoginQRInfo qrInfo, RestAPIResults result)
        {
            if (qrInfo != null && result == RestAPIResults.GalvelioRestAPISuccess)
            {
                LoginQRCodeInfo = qrInfo;
                // The stored time and the expiry duration are recorded with the QR info.
                LoginQRCodeInfo.storedTime = DateTime.Now;
                LoginQRCodeInfo.storeDuration = LoginQRCodeInfo.expires;
                LoginQRInfoQuerySuccessful = true;

                log.Info(string.Format("onLoginQRinfoResult:{0}", qrInfo));

                // The image is drawn from the QR content string.
                QRLoginImage = QRUtil.CreateQrCode(LoginQRCodeInfo.content);

                if (timer == null)
                {
                    // The timer is static, so it is shared by every instance and lives after this
                    // one.
                    timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(2000) };
                    // The handler is attached only when the timer is created, so reusing the timer
                    // never adds a second handler.
                    timer.Tick += (s, arg) =>
                    {
                        GalvelioServiceFactory.getGalvelioService()?.getLoginQRcodeStatus();
                    };
                }
                // A running poll is not restarted. A stopped one is started again for the new
                // code.
                if (!timer.IsEnabled)
                {
                    timer.Start();
                }

            }
            else
            {
                LoginQRInfoQuerySuccessful = false;
                // Draws a placeholder QR from fixed text so the image area is not left empty.
                QRLoginImage = QRUtil.CreateQrCode("qrcode error");
                // Unknown state, so the error clears after 5 seconds.
                LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                LoginErrorText = (string)Application.Current.TryFindResource("networkconnectionError");
            }
        }

        /// <summary>
        /// Status codes 201, 202 and 205 change nothing. 203 stops polling. 204 starts the login,
        /// stops polling and asks for a fresh QR code.
        /// </summary>
        public void onLoginQRCodeStatus(LoginQRstatus qrStatus, RestAPIResults result)
        {
            if (result == RestAPIResults.GalvelioRestAPISuccess)
            {
                // A null status and any non-success result are ignored, and polling continues.
                if (qrStatus != null)
                    switch (qrStatus.code)
                    {
                        case 201:
                            break;
                        case 202:
                            break;
                        case 203:
                            //获取二维码失败
                            LoginQRInfoQuerySuccessful = false;
                            OnRestQRloginSuccessful();
                            break;
                        case 204:
                            //发起手机登录请求
                            ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire = false;
                            // Order: send the phone-confirmed login, stop polling, then ask for a
                            // fresh QR code. The fresh code's reply starts polling again.
                            GalvelioServiceFactory.getGalvelioService()?.QRLogin();
                            OnRestQRloginSuccessful();
                            GalvelioServiceFactory.getGalvelioService()?.getLoginQRInfo();
                            break;
                        case 205:
                            //取消登录
                            break;
                    }
            }
        }

        #endregion

        public void OnRestQRloginSuccessful()
        {
            // Stops the poll but keeps the timer, so onLoginQRinfoResult can restart it. InitLogin
            // drops it completely.
            if (timer != null && timer.IsEnabled)
            {
                timer.Stop();
            }
        }

        public bool isScanMode
        {
            get
            {
                return scanMode;
            }
            set
            {
                // Raises a change on every set.
                scanMode = value;
                RaisePropertyChanged("isScanMode");
            }
        }



        /// <summary>
        /// Null until the first read of QRscanloginConfig. The IsAutoLogin setter reads the field
        /// directly and skips the load.
        /// </summary>
        private DBQRloginConfig qrAutoconfig;

        /// <summary>
        /// 前端做轮询判断是否支持扫码自动登录，如果可以则根据登入状态，供页面case使用，做多页面切换
        /// </summary>
        public DBQRloginConfig QRscanloginConfig
        {
            // Loaded once from the database, or a new default if none is stored. isScanLoginMode
            // is always cleared on this first load.
            get
            {
                if (qrAutoconfig == null)
                {
                    //db check
                    qrAutoconfig = JsonUtil.toObject(GalvelioServiceFactory.getGalvelioService()?.dbGetQRloginConfig(),
                        typeof(DBQRloginConfig)) as DBQRloginConfig;

                    if (qrAutoconfig == null)
                    {
                        qrAutoconfig = new DBQRloginConfig();
                    }
                    // Runs only on the first load. Later assignments through the setter may set
                    // scan mode again.
                    qrAutoconfig.isScanLoginMode = false;
                }
                return qrAutoconfig;
            }
            // Setting the config copies its auto-login flag into the view model and the current
            // account, without change notifications.
            set
            {
                if (value != null)
                {
                    qrAutoconfig = value;
                    // Field assignments without notifications, so bound check boxes are not
                    // refreshed from this setter.
                    mIsAutoLogin = qrAutoconfig.autoLogin;
                    currentUsersInfo.AutoLogin = qrAutoconfig.autoLogin;
                }
            }
        }


        #region QRcode login

        public RelayCommand<MouseEventArgs> BorderBar_MouseMove
        {
            get
            {
                return borderBar_MouseMove
                  ?? (borderBar_MouseMove = new RelayCommand<MouseEventArgs>(
                     e =>
                     {
                         if (e.LeftButton == MouseButtonState.Pressed)
                         {
                             // Marks the routed mouse event as handled, so handlers later on its
                             // route skip it.
                             e.Handled = true;
                         }
                     }));
            }
        }



        /// <summary>
        /// 登录按钮状态判断按钮状态
        /// </summary>
        public bool LoginButtonEnable
        {
            get => enableLoginButton;
            set
            {
                // Raises a change on every set.
                enableLoginButton = value;
                RaisePropertyChanged("LoginButtonEnable");
            }
        }

        /// <summary>
        /// 登录按钮状态判断
        /// </summary>
        public void CheckLoginButtonEnable()
        {
            // Modes other than account password and account code leave the button as it is.
            if (loginMode == LoginType.AccountPasswordLogin)
            {
                // Example: name "a" with a password present enables the button. An empty name or
                // password disables it.
                if (string.IsNullOrEmpty(userName) || !AccountService.GetService().IsLoginPwdHasContent())
                {
                    LoginButtonEnable = false;
                }

                if (!string.IsNullOrEmpty(userName) && AccountService.GetService().IsLoginPwdHasContent())
                {
                    LoginButtonEnable = true;
                }
            }
            else if (loginMode == LoginType.AccountVerifyCodeLogin)
            {
                // Code mode needs both the anonymous phone and the code.
                if (string.IsNullOrEmpty(anonymousVerify) || string.IsNullOrEmpty(anonyPhone))
                {
                    LoginButtonEnable = false;
                }

                if (!string.IsNullOrEmpty(anonymousVerify) && !string.IsNullOrEmpty(anonyPhone))
                {
                    LoginButtonEnable = true;
                }
            }
        }

        //错误提示字段

        public string loginErrorTipText
        {
            get { return mLoginErrorTip; }
            set
            {
                // Null and unchanged texts raise nothing.
                if (value != null && !value.Equals(mLoginErrorTip))
                {
                    mLoginErrorTip = value;
                    RaisePropertyChanged("loginErrorTipText");
                }
            }
        }

        public bool isNetWorkConnected
        {
            get
            {
                return connect;
            }
            set
            {
                // Raises a change on every set.
                connect = value;
                RaisePropertyChanged("isNetWorkConnected");
            }
        }

        public void UpdateNetworkState(bool connected)
        {
            isNetWorkConnected = connected;
        }


        #endregion


        /// <summary>
        /// Saves the selected account. Nothing is written when the name or the password is blank.
        /// </summary>
        public void SaveDBLoginUserInfo()
        {
            // The record is built first. The blank check below can still discard it before
            // anything is written.
            DBLoginUserInfo itemInfo = new DBLoginUserInfo();
            itemInfo.userID = CurrentUsersInfo.Name;
            itemInfo.storePassword = CurrentUsersInfo.StorePassword;
            itemInfo.autoLogin = CurrentUsersInfo.AutoLogin;
            itemInfo.date = CurrentUsersInfo.LoginDate;
            itemInfo.accountType = CurrentUsersInfo.AccountType;
            // A blank password stops the write even when StorePassword is false.
            if (string.IsNullOrWhiteSpace(itemInfo.userID) || string.IsNullOrWhiteSpace(CurrentUsersInfo.Password)) return;
            if (CurrentUsersInfo.StorePassword)
            {
                itemInfo.password = PasswordProtection.protect(CurrentUsersInfo.Password);
            }
            else
            {
                itemInfo.password = string.Empty;
            }
            // Nothing is saved when the service factory returns null.
            GalvelioServiceFactory.getGalvelioService()?.dbUpdateLoginUser(itemInfo);
        }



        public void updateQRloginConfig(DBQRloginConfig config)
        {
            // The getter never returns null, because it creates a default. The body therefore
            // always runs, and the setter then ignores a null config.
            if (QRscanloginConfig != null)
            {
                QRscanloginConfig = config;
            }
        }



        #region SSO三方登录

        public string EnterpriseDomain
        {
            get
            {
                return enterpriseDomain;
            }
            // An empty domain disables the continue button and dims it to 30 % opacity.
            set
            {
                // Null is ignored, and the buttons keep their state.
                if (value != null)
                {
                    enterpriseDomain = value;
                    if (enterpriseDomain.Length > 0)
                    {
                        BtnContinueEnable = true;
                        BtnContinueOpacity = 1;
                    }
                    else
                    {
                        BtnContinueEnable = false;
                        // Example: clearing the domain disables the button and dims it to 0.3.
                        // Typing one character restores 1.
                        BtnContinueOpacity = 0.3;
                    }

                    RaisePropertyChanged("EnterpriseDomain");
                }
            }
        }

        public bool RemeberDomain
        {
            get { return remeberDomain; }
            set
            {
                // Raises a change on every set. SaveEnterpriseDomain stores this flag with the
                // domain.
                remeberDomain = value;
                RaisePropertyChanged("RemeberDomain");
            }
        }

        public bool BtnContinueEnable
        {
            get
            {
                return btnContinueEnable;
            }
            set
            {
                // Raises a change on every set.
                btnContinueEnable = value;
                RaisePropertyChanged("BtnContinueEnable");
            }
        }

        public double BtnContinueOpacity
        {
            get
            {
                return btnContinueOpacity;
            }
            set
            {
                btnContinueOpacity = value;
                RaisePropertyChanged("BtnContinueOpacity");
            }
        }

        public Visibility ErrorHintvisible
        {
            get { return errorHintvisible; }
            set
            {
                // Raises a change on every set.
                errorHintvisible = value;
                RaisePropertyChanged("ErrorHintvisible");
            }
        }




        public void SaveEnterpriseDomain()
        {
            // Saves the domain together with the remember flag.
            DBEnterpriseDomain domainInfo = new DBEnterpriseDomain(enterpriseDomain, remeberDomain);
            GalvelioServiceFactory.getGalvelioService()?.dbUpdateEnterpriseDomain(domainInfo);
        }

        public ICommand ContinueSSO
        {
            get
            {
                // Created once and cached.
                return continueSSO ?? (continueSSO = new RelayCommand(ContinueServerSSO));
            }
        }

        private void ContinueServerSSO()
        {
            // Sends the domain exactly as typed.
            GalvelioServiceFactory.getGalvelioService()?.getLdapEnterpriseDomain(EnterpriseDomain);
        }

        private static bool IsWebUrl(string url)
        {
            Uri uri;
            // Returns true for an absolute http or https URI. Other schemes, relative paths and
            // null return false.
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// In step 2 the SSO return URL is opened in the browser only when it is http or https, and
        /// the domain is then saved. In step 3 the form returns to step 2 with the domain from the
        /// server.
        /// </summary>
        public void onEnterpriseDomainResponse(string buf, RestAPIResults result)
        {
            // A null body or a failed request shows the error hint.
            if (buf == null || result != RestAPIResults.GalvelioRestAPISuccess)
            {
                ErrorHintvisible = Visibility.Visible;
            }
            else
            {
                // A body that does not parse gives null and shows the error hint.
                LDAPResponse resp = JsonUtil.toObject(buf, typeof(LDAPResponse)) as LDAPResponse;
                if (resp == null || resp.data == null)
                {
                    ErrorHintvisible = Visibility.Visible;
                }
                else
                {
                    // The hint is hidden before the step handling, and may be shown again below.
                    ErrorHintvisible = Visibility.Collapsed;

                    if (AppUIState.getIntance().LoginWindow.CurrentSSOStep == LoginWindow.SSOLoginStep.step2)
                    {
                        if (IsWebUrl(resp.data.returnUrl))
                        {
                            Process.Start(resp.data.returnUrl);
                            SaveEnterpriseDomain();
                        }
                        else
                        {
                            log.Error("onEnterpriseDomainResponse: returnUrl is not an http(s) address");
                            ErrorHintvisible = Visibility.Visible;
                        }
                    }
                    else if (AppUIState.getIntance().LoginWindow.CurrentSSOStep == LoginWindow.SSOLoginStep.step3)
                    {
                        // The step is set back before the domain, so the view is on step 2 when
                        // the domain appears.
                        AppUIState.getIntance().LoginWindow.CurrentSSOStep = LoginWindow.SSOLoginStep.step2;
                        // The EnterpriseDomain setter ignores null and also updates the continue
                        // button.
                        EnterpriseDomain = resp.data.domain;
                    }
                }
            }
        }
        #endregion

        #region verification code Login

        CountryCode countryCode;
        public CountryCode SelectCountryCode
        {
            get => countryCode;
            set
            {
                countryCode = value;
                // Null is allowed here, because value?.Code gives a null code text.
                // AnonymousPhone, however, dereferences SelectCountryCode.
                LoginCountryCodeCode = value?.Code;
                RaisePropertyChanged("SelectCountryCode");
            }
        }

        string loginCountryCodeCode;

        public string LoginCountryCodeCode
        {
            get => loginCountryCodeCode;
            set
            {
                loginCountryCodeCode = value;
                // Raises a change on every set.
                RaisePropertyChanged("LoginCountryCodeCode");

            }
        }


        public string AnonymousPhone
        {
            get => anonyPhone;
            set
            {
                // Null and unchanged values do nothing, so the derived phone fields are rebuilt
                // only on a real change.
                if (value != null && !value.Equals(anonyPhone))
                {
                    anonyPhone = value;


                    RaisePropertyChanged("AnonymousPhone");

                    // The combined form is "<code>-<phone>". SelectCountryCode must be set first.
                    AnonymousPhoneWithCountryCode = SelectCountryCode.Code + "-" + anonyPhone;

                    // Also fills the two-step phone, whose setter rebuilds its own combined number
                    // with TwoStepVerifyCountryCode.
                    TwoStepVerifyPhone = value;
                    // Rechecks the button after the phone changes, because code mode needs both
                    // the phone and the code.
                    CheckLoginButtonEnable();
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification. ExecuteVerifyCodeLogin sends it in
        /// anonymous and account code modes.
        /// </summary>
        public string AnonymousPhoneWithCountryCode { get; set; }


        public string AnonyMousVerifyCode
        {
            get => anonymousVerify;
            set
            {
                // Null and unchanged codes do nothing.
                if (value != null && !value.Equals(anonymousVerify))
                {
                    anonymousVerify = value;

                    RaisePropertyChanged("AnonyMousVerifyCode");
                    // Rechecks the button after the code changes.
                    CheckLoginButtonEnable();
                }
            }
        }

        private bool sendedCode;
        public bool HaveSendedVerifyCode
        {
            get => sendedCode;
            set
            {
                // Unchanged values raise nothing.
                if (!value.Equals(sendedCode))
                {
                    sendedCode = value;
                    RaisePropertyChanged("HaveSendedVerifyCode");

                    // Resets the button text to the plain send label whenever the send state turns
                    // off.
                    if (!sendedCode)
                    {
                        //清除验证码ui处理
                        ReSendText = (string)Application.Current.TryFindResource("sendVerifycode");
                    }
                }
            }
        }

        #region verify code status



        public VerifyCodeStatus VerifyCodeStatus
        {
            get => codeStatus;
            set
            {
                // Unchanged values return early, so setting StartSending again while already
                // sending does not restart the countdown.
                if (value != codeStatus)
                {

                    codeStatus = value;
                    RaisePropertyChanged("VerifyCodeStatus");

                    // Starting to send a code runs a 60 s countdown. A timer still running is reused,
                    // so each timer gets its one handler when it is created.
                    if (codeStatus == VerifyCodeStatus.StartSending)
                    {
                        if (verifyCodetimer == null || !verifyCodetimer.IsEnabled)
                        {
                            // A new timer is created only when none exists or the old one has
                            // stopped.
                            verifyCodetimer = new DispatcherTimer()
                            {
                                Interval = TimeSpan.FromSeconds(1),
                            };
                            verifyCodetimer.Tick += (sender, args) =>
                            {
                                // Each tick lowers the count by one and updates the label. After
                                // 60 ticks the count is 0 and VerifyTimerInit resets everything.
                                VerifyCodeTimerCount--;
                                UpdateReSendText();

                                if (VerifyCodeTimerCount <= 0)
                                {
                                    VerifyTimerInit();
                                }
                            };
                        }

                        // The count is reset to 60 on every entry into StartSending.
                        VerifyCodeTimerCount = 60;

                        // Shows the first label, such as "60s" plus the resend text, before the
                        // first tick.
                        UpdateReSendText();
                        verifyCodetimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Stops the countdown but keeps the entered code.
        /// </summary>
        void VerifyTimerInit()
        {
            //停止验证码倒计时，保留已输验证码
            verifyCodetimer?.Stop();
            // Moving to InitStatus allows a later StartSending to count as a change again.
            this.VerifyCodeStatus = VerifyCodeStatus.InitStatus;
            VerifyCodeTimerCount = 60;
            // Turning this off also restores the send label.
            HaveSendedVerifyCode = false;
        }


        public void InitCodeStatus()
        {
            // INIT also stops any pending failure-clear timer. The code status is reset after it.
            LoginState = ELoginState.E_LOGIN_INIT;
            this.VerifyCodeStatus = VerifyCodeStatus.InitStatus;
        }


        /// <summary>
        /// Backs VerifyCodeTimerCount, the seconds left on the SMS countdown.
        /// </summary>
        private int count;
        private ICommand verifyCodeLogin;
        private ICommand updateAccountLoginMode;
        /// <summary>
        /// Backs RealLoginMode. CheckLoginButtonEnable reads this field directly.
        /// </summary>
        private LoginType loginMode;
        /// <summary>
        /// Backs CurrentLanguage.
        /// </summary>
        private string lauguage;
        private ICommand registerAndLoginDone;

        /// <summary>
        /// English puts the label before the seconds, other languages after, e.g. "58s"+label or
        /// label+"58s".
        /// </summary>
        void UpdateReSendText()
        {
            // TryFindResource may return null. Concatenating null adds nothing to the text.
            var resendLabel = (string)Application.Current.TryFindResource("reSendVerifycode");
            // Example: with count 58 the text is "58s" plus the label. The English branch below
            // puts the label first.
            ReSendText = VerifyCodeTimerCount.ToString() + "s" + resendLabel;
            if (LanguageService.GetService().IsEnglish())
            {
                ReSendText = resendLabel + VerifyCodeTimerCount.ToString() + "s";
            }

        }

        public int VerifyCodeTimerCount
        {
            get => count;
            set
            {
                // Unchanged values raise nothing.
                if (value != count)
                {
                    count = value;
                    RaisePropertyChanged("VerifyCodeTimerCount");
                }
            }
        }



        public string ReSendText
        {
            get => sendingText;
            set
            {
                // value must not be null, because Equals is called on it.
                if (!value.Equals(sendingText))
                {

                    sendingText = value;
                    RaisePropertyChanged("ReSendText");
                }
            }
        }

        #endregion

        #region verifycode status veri && login


        public ICommand VerifyCodeLogin
        {
            get
            {
                // The view passes the LoginType as the command parameter.
                return verifyCodeLogin ?? (verifyCodeLogin = new RelayCommand<LoginType>(ExecuteVerifyCodeLogin));
            }
        }

        /// <summary>
        /// Sends a verification-code login. Anonymous logins send the display name, or "PC-Anony"
        /// when it is blank. Other modes are ignored.
        /// </summary>
        private void ExecuteVerifyCodeLogin(LoginType ltype)
        {
            // Set before the switch, so even a type the default case ignores changes RealLoginMode
            // and rechecks the login button.
            RealLoginMode = ltype;
            string displayName = string.Empty;
            switch (ltype)
            {
                case LoginType.AnonymousVerifyCodeLogin:
                    // A blank anonymous name is replaced by the fixed "PC-Anony" name.
                    displayName = string.IsNullOrWhiteSpace(AnonymousName) ? "PC-Anony" : AnonymousName;
                    break;
                case LoginType.TwoStepVerifyVerifyCodeLogin:
                case LoginType.AccountVerifyCodeLogin:
                    displayName = "";
                    break;
                default:
                    return;
            }

            log.Info(string.Format("call ExecuteVerifyCodeLogin  para:AnonymousPhone:{0},AnonyMousVerifyCode:{1},type:{2},name:{3}",
                AnonymousPhoneWithCountryCode, AnonyMousVerifyCode, ltype, displayName));

            string phone = string.Empty;
            string verificationCode = string.Empty;

            // Two-step mode takes its own phone and code. Every other accepted mode uses the
            // anonymous form fields.
            if (RealLoginMode == LoginType.TwoStepVerifyVerifyCodeLogin)
            {

                phone = TwoStepVerifyPhoneWithCountryCode;
                verificationCode = TwoStepVerifyVerifyCode;
            }
            else
            {
                phone = AnonymousPhoneWithCountryCode;
                verificationCode = AnonyMousVerifyCode;
            }

            // Both the phone and the code must be non-empty before anything is sent.
            if (!string.IsNullOrEmpty(phone) && !string.IsNullOrEmpty(verificationCode))
            {
                // Every code login is marked non-anonymous before sending, even in anonymous mode.
                AccountService.GetService().AnonymousLogin = false;
                // 保存是否需要更新密码状态
                ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire = true;
                // The display name is empty except in anonymous mode.
                GalvelioServiceFactory.getGalvelioService()?.restVerifyCodeLogin(phone, verificationCode, displayName);
            }
            else
            {
                // Only in account code mode with a code entered but no phone is an error hint
                // shown.
                if (RealLoginMode == LoginType.AccountVerifyCodeLogin && !string.IsNullOrEmpty(AnonyMousVerifyCode))
                {
                    this.VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                    VerifyCodeErrorTip = (string)Application.Current.TryFindResource("inputVerifyCodeHint");
                }
            }
        }

        /// <summary>
        /// 验证码错误提示
        /// </summary>
        public string VerifyCodeErrorTip
        {
            get { return verifyCodeTip; }
            set
            {
                if (value != null && !value.Equals(verifyCodeTip))
                {
                    verifyCodeTip = value;
                    RaisePropertyChanged("VerifyCodeErrorTip");
                }
            }
        }

        #endregion



        #region LoginMethod - check


        public ICommand AccountLoginMode
        {
            get
            {
                // The view passes true for password mode and false for code mode.
                return updateAccountLoginMode ?? (updateAccountLoginMode = new RelayCommand<bool>(ActionAccountLoginModeCmd));
            }
        }

        private void ActionAccountLoginModeCmd(bool isAccountPsw)
        {
            log.Info(string.Format("ActionAccountLoginModeCmd,RealLoginMode:{0}", RealLoginMode));
            //密码校验转验证码
            if (isAccountPsw != (RealLoginMode == LoginType.AccountPasswordLogin))
            {
                // Resets the login state and the code status before the mode changes.
                InitCodeStatus();

                // The RealLoginMode setter raises a change and rechecks the login button.
                RealLoginMode = isAccountPsw ? LoginType.AccountPasswordLogin : LoginType.AccountVerifyCodeLogin;
                CheckLoginButtonEnable();
            }
        }

        public LoginType RealLoginMode
        {
            get => loginMode;
            set
            {
                // Unchanged modes raise nothing, and the button is not rechecked.
                if (value != loginMode)
                {
                    loginMode = value;
                    RaisePropertyChanged("RealLoginMode");

                    CheckLoginButtonEnable();
                }
            }
        }

        public string CurrentLanguage
        {
            get => lauguage;
            set
            {
                // Null and unchanged values skip the notification, but the label refresh below
                // still runs.
                if (value != null && !value.Equals(lauguage))
                {
                    lauguage = value;
                    RaisePropertyChanged("CurrentLanguage");
                }
                // 如果当前状态， 则直接刷新
                if (!sendedCode)
                {
                    // When no code has been sent, the plain send label is shown in the current
                    // language.
                    ReSendText = (string)Application.Current.TryFindResource("sendVerifycode");
                }
                else
                {
                    // During a countdown, the label is rebuilt from the current count in the new
                    // language order.
                    UpdateReSendText();
                }
            }
        }

        #endregion

        #endregion

        #region Register 号码发送失败 && 验证码失败

        public string AnonymousNewUserDisplayname
        {
            get
            {
                return mAnonymousNewUserDisplayname;
            }
            set
            {
                // Raises a change on every set.
                mAnonymousNewUserDisplayname = value;
                RaisePropertyChanged("AnonymousNewUserDisplayname");
            }
        }

        public string AnonymousNewUserPassword
        {
            get
            {
                return mAnonymousNewUserPassword;
            }
            set
            {
                // Raises a change on every set.
                mAnonymousNewUserPassword = value;
                RaisePropertyChanged("AnonymousNewUserPassword");
            }
        }

        public ICommand RegisterAndLoginDone
        {
            get
            {
                // Created once and cached.
                return registerAndLoginDone ?? (registerAndLoginDone = new RelayCommand(RegisterLogin));
            }
        }

        private void RegisterLogin()
        {
            if (RealLoginMode == LoginType.AnonymousVerifyCodeLogin)
            {
                AnonymousNewUserDisplayname = string.Empty;
                AnonymousNewUserPassword = string.Empty;
            }

            //保存是否需要更新密码状态
            ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire = true;
            // AnonymousName is passed as the third argument, next to the two new-user fields.
            GalvelioServiceFactory.getGalvelioService()?.RestRegisterAndLoginSetInfo(mAnonymousNewUserDisplayname, mAnonymousNewUserPassword,AnonymousName);
        }


        #endregion



        #region token绑定自动登录

        public LoginResponse LoginRep
        {
            get
            {
                return _loginRep;
            }
            set
            {
                // No change notification. setLoginRep writes the backing field directly.
                _loginRep = value;
            }
        }
        /// <summary>
        /// Loads the saved login response for this account, or leaves it null. A saved response
        /// older than 15 days is ignored so the user must log in with a password again.
        /// </summary>
        private void setLoginRep(string username, string pwd)
        {
            log.Info("loginAuto getUserAutoLoginInfo!");

            // Reset first, so every early return below leaves LoginRep null.
            _loginRep = null;
            // A blank name or password means no lookup at all.
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(pwd)) return;

            // The lookup key uses the protected password, matching the form in which it was
            // stored.
            var autoLoginInfo = GalvelioServiceFactory.getGalvelioService()?.getUserAutoLoginInfo(username, PasswordProtection.protect(pwd));

            // A missing record or an empty stored response leaves LoginRep null.
            if (null != autoLoginInfo && !string.IsNullOrWhiteSpace(autoLoginInfo.loginResponseInfo))
            {
                // 下次自动登录时，若距离初始登录超过15天，则强制用户密码登录
                if ((DateTime.Now - autoLoginInfo.startTime).TotalSeconds > (new TimeSpan(15, 0, 0, 0)).TotalSeconds) return;

                // A body that does not parse gives null, and LoginRep stays null.
                LoginResponse response = JsonUtil.toObject(autoLoginInfo.loginResponseInfo, typeof(LoginResponse)) as LoginResponse;
                if (null != response)
                {
                    // The security key is stored protected and is unprotected here before use.
                    response.securityKey = PasswordProtection.unprotect(response.securityKey);
                    _loginRep = response;
                }
            }
        }

        #endregion



    }
}
