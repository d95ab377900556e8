/*
 * Holds the shared, bindable state of the desktop client in one lazily created instance. That
 * state covers registration and password-reset input with a resend countdown, per-customer
 * branding and feature switches, feedback entries, the user's profile and portrait, call and
 * sharing flags, proxy test input, call history, cloud-meeting and schedule data, and
 * face-recognition popup bookkeeping. Setters raise PropertyChanged so WPF views rebind, and many
 * also push derived values into other properties, such as paired visibilities, window heights and
 * hint texts. Service callbacks such as onUserProfileChanged, onCallUrlInfo, onUpdateCallhistory
 * and onCloudMeetingListChanged bring results in, while commands and methods send requests out
 * through GalvelioServiceFactory.getGalvelioService(). Download callbacks run image decoding on
 * the application dispatcher before bound images change, and logout ends with reset, which clears
 * call state, connection state and history fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using log4net;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System.Text.RegularExpressions;
using FenmeVex.View.Utils;
using VellaLix.Model;
using WinXYSDK;
using System.Timers;
using VellaLix.Service;
using FenmeVex.View;
using FenmeVex.Common;
using VellaLix.Module.WebSocket;
using VellaLix.Module.RestAPI;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using FenmeVex.Locator;
using QRCoder;
using System.Windows.Input;
using FenmeVex.Custom;
using System.Windows.Automation.Peers;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// The constructor is private and GetInstance creates the object, so callers share one
    /// instance. Several field initializers call Application.Current.FindResource, so the first
    /// GetInstance call needs a running WPF application with those resource keys loaded, or
    /// construction throws.
    /// </summary>
    public class DataManager : ObservableObject
    {
        /// <summary>
        /// 声明类变量
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(DataManager).Name);
        /// <summary>
        /// Assigned once by GetInstance while holding instanceLock and never cleared, so logout
        /// keeps the same object and only resets selected fields through reset and
        /// ClearDataManagerData.
        /// </summary>
        private static DataManager mInstance = null;

        #region 登录界面相关变量

        private long mPasswordExpiredDays = 0;
        private CountryCode mSelectedCountryCode;

        private ObservableCollection<CountryCode> mCountryCodeList = new ObservableCollection<CountryCode>();
        /// <summary>
        /// Text shown beside the resend button. StartResendTimer puts "(60s)" back, each timer tick
        /// rewrites it, and the last tick sets an empty string.
        /// </summary>
        private string mResendVerificationCodeTime = "(60s)";
        
        /// <summary>
        /// The resend button stays disabled while the countdown runs;
        /// ReGetVerificationCodeTimerEvent re-enables it when mCountdown reaches zero.
        /// </summary>
        private bool mResendVerificationCodeBtnEnable = false;
        /// <summary>
        /// Only one countdown timer is kept; StartResendTimer stops and replaces any previous one,
        /// and the final tick sets this field back to null.
        /// </summary>
        private DispatcherTimer mResendVertifyCodeTimer = null;
        /// <summary>
        /// Seconds left in the resend countdown, reset to 60 by StartResendTimer and decremented
        /// once per tick.
        /// </summary>
        private int mCountdown = 60;

        /// <summary>
        /// Lock object used only by GetInstance to serialise creation of the single instance.
        /// </summary>
        private static volatile object instanceLock = new object();

        /// <summary>
        /// Registration and password-reset inputs bound to the login views. Their setters drop null
        /// and unchanged values, so these fields stay non-null and the Length checks in the command
        /// handlers can read them directly.
        /// </summary>
        private string mRegisterCellphone = string.Empty;
        private string mForgotPassword = string.Empty;
        private string mRegisterName = string.Empty;
        private string mRegisterPassword = string.Empty;
        private string mRegisterAccount = string.Empty;
        private string mRegisterEmail = string.Empty;
        private string mRegisterVerificationCode = string.Empty;
        private string mRegisterVerificationCodeHint = string.Empty;

        // 是否处于心忘密码的相关操作中
        public bool IsForgotStat = false;
        #endregion

        #region 动态配置相关变量
        /// <summary>
        /// Replaced only through the CustomConfigs setter, which copies its contact values and
        /// feature switches into the properties that the feedback and live views bind to.
        /// </summary>
        private CustomConfigs mCustomConfigs = new CustomConfigs();
        private string mCustomServiceGalvelio = string.Empty;
        private string mOfficialSite = string.Empty;
        private string mCustomerServicePhone = string.Empty;
        private bool mEnableGalvelioLive = true;
        private bool mEnableShareCenter = true;
        #endregion

        #region 反馈服务相关变量
        /// <summary>
        /// All feedback entries start visible. GetBusunessName and the CustomConfigs setter then
        /// narrow them by customer key, address partition and custom-app settings.
        /// </summary>
        private Visibility mFeedServiceVideoServiceVisible = Visibility.Visible;
        private Visibility mFeedServiceOfficialSiteVisible = Visibility.Visible;
        private Visibility mFeedServicePhoneServiceVisible = Visibility.Visible;
        private Visibility mFeedServiceQrCodeVisible = Visibility.Visible;
        private Visibility mSettingMailVisible = Visibility.Visible;
        #endregion

        #region 个人信息相关变量
        private string mUserDisplayName = string.Empty;
        private string mUserNumber = string.Empty;
        #endregion

        #region 企业Logo、名称相关变量
        /// <summary>
        /// Last logo URL given to CustomizedEnterpriseLogoUrl; the setter compares against it so
        /// the same URL does not start a second download.
        /// </summary>
        private string customizedEnterpriseLogo4Desktop = string.Empty;
        /// <summary>
        /// The title, portrait and small logo defaults come from application resources when the
        /// instance is built; GetBusunessName and the download callbacks replace them later.
        /// </summary>
        private string mBusinessName = (string)System.Windows.Application.Current.FindResource("UserWindowTitle");
        private BitmapImage mRoundImage = (BitmapImage)Application.Current.FindResource("imgDefaultCloudBig");
        private BitmapImage mBusinessLogoSmall = (BitmapImage)Application.Current.FindResource("imgTitleLogo");
        #endregion

        #region 呼叫相关变量
        public string callNumber = string.Empty;

        /// <summary>
        /// These call flags are plain public fields with no change notification, so bindings to
        /// them do not refresh when they change.
        /// </summary>
        public bool InCallVideoMute = false;
        public bool InCallMicMute = false;
        public bool NoCameraAvailable = false;
        public double VolumeValue = 100;

        // 当前会场布局模式标识 (false:演讲者模式; true: 平铺模式)
        public bool IsLayoutIsGalleryMode = false;

        // 是否暂停屏幕采集
        public bool PauseScreenCapture = false;

        // 本地是否处于并行的会议
        public bool IsLocalParallelSession = false;

        // 远程是否处于接收共享内容状态
        public bool IsContentRecv { get; set; } = false;

        // 本地是否共享内容
        public bool IsContentSnd { get; set; } = false;

        // 是否手动打开标注, 此标注标志不能删除。一旦删除了, 就会有问题.
        public bool IsManualOpenAnnotation { get; set; } = false;

        /// <summary>
        /// -1 means no content sender has been recorded; the CurContentSendPid setter accepts only
        /// positive ids, so once a sender is stored the field does not return to -1.
        /// </summary>
        private int mCurContentSendPid = -1;

        /// <summary>
        /// Defaults to true; EnabledAEDumper and IsAEDump are plain accessors over this field and
        /// the next, without change notification.
        /// </summary>
        private bool enabledAEDumper = true;                         // 是否上传会议音频数据

        private bool isAEDump = false;                               // 是否正在上传会议音频数据

        private UILayoutContentRecvMode mContentRecvLayoutMode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;

        public bool SharingLocalContent { get; set; } = false;

        /// <summary>
        /// Replaced through ActiveLayoutInfo, whose setter also asks the FECC window to refresh
        /// per-participant capabilities.
        /// </summary>
        private SDKLayoutInfoManaged mActiveLayoutInfo = null;
        public ShareConfInfo SharedConfInfo { get; set; } = new ShareConfInfo();

        #endregion

        #region 系统设置
        /// <summary>
        /// Null until the first read or write of EnableEnteringTone; the getter then loads the
        /// stored setting from the service once and caches it here.
        /// </summary>
        private bool? enableEnteringTone = null;
        #endregion

        #region 媒体文件播放
        /// <summary>
        /// Playlist bound to the media view; MediaFilePlayList notifies when the whole collection
        /// is replaced, and the collection itself notifies on item adds and removals.
        /// </summary>
        private ObservableCollection<MediaFileInfo> mMediaFilePlayList = new ObservableCollection<MediaFileInfo>();

        /// <summary>
        /// Media playback volume with a starting value of 50, exposed through MeidaVolumeValue.
        /// </summary>
        private float mMediaVolumeValue = 50f;
        #endregion

        #region 修改密码相关变量

        private string mCurrentPassword = string.Empty;
        private string mNewPassword = string.Empty;
        private string mNewPasswordEnsure = string.Empty;

        /// <summary>
        /// Chosen once at construction from AppUtils.s_IsPub; GetBusunessName overwrites it for the
        /// RENREDEX key with the enhanced-password hint.
        /// </summary>
        private string mPasswordInputBoxHint = AppUtils.s_IsPub ? (string)System.Windows.Application.Current.FindResource("newPasswordBitHint") : "请输入当前密码";
        private string mPasswordFormatErrorHint = (string)Application.Current.FindResource("newPasswordHint");
        #endregion

        /// <summary>
        /// The country list is filled before branding is applied. Both steps read application
        /// resources, and GetBusunessName also uses the CustomAppControl and AppUIState instances,
        /// which must already be usable when the first GetInstance call happens.
        /// </summary>
        private DataManager()
        {
            InitCountryCodeList();
            GetBusunessName();
        }
        /// <summary>
        /// Applies per-customer branding and feature switches based on CustomerizedKey. The TorreRa
        /// key keeps the default title and skips all other changes. Unknown keys fall back to the
        /// custom-app configuration, if there is one.
        /// </summary>
        public string GetBusunessName() {
            // Starts from the default title on every call. TryFindResource returns null for a
            // missing key, the null-conditional keeps that null, and the BusinessName setter
            // ignores null, so the previous name would stay.
            BusinessName = System.Windows.Application.Current.TryFindResource("UserWindowTitle")?.ToString();

            if (!VersionUtil.CustomerizedKey.Equals(VersionUtil.TorreRaCustomizedName))
            {
                // Every key except TorreRa replaces the feedback number hint, including keys that
                // match no branch below; a missing resource gives null, which the
                // CustomGalvelioNumberHint setter ignores.
                CustomGalvelioNumberHint = (string)Application.Current.TryFindResource("CUSTOM_HINT_FEEDBACK_NUMBER");
                if (VersionUtil.CustomerizedKey.Equals(VersionUtil.RENREDEXCustomizedName))
                {
                    BusinessName = (string)System.Windows.Application.Current.TryFindResource("CUSTOM_RENREDEX_TITLE");
                    // ImgBusinessLogoSmall ignores null, so a missing logo resource leaves the
                    // previous logo in place instead of clearing it.
                    ImgBusinessLogoSmall = (BitmapImage)System.Windows.Application.Current.TryFindResource("imgRENREDEXLogoSmall");
                    // This key also swaps both password hint texts. Those setters have no null
                    // check, so a missing resource would leave the hints null.
                    PasswordInputBoxHint = (string)System.Windows.Application.Current.TryFindResource("newPasswordEnhancementBitHint");
                    PasswordFormatErrorHint = (string)System.Windows.Application.Current.TryFindResource("newPasswordEnhancementHint");
                }
                else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.LorleliaCustomizedName))
                {
                    BusinessName = (string)System.Windows.Application.Current.TryFindResource("CUSTOM_LORLELIA_TITLE");
                    ImgBusinessLogoSmall = (BitmapImage)System.Windows.Application.Current.TryFindResource("imgLorleliaLogoSmall");
                }
                else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.ValsaZaCustomizedName))
                {
                    BusinessName = (string)System.Windows.Application.Current.TryFindResource("CUSTOM_VALSAZA_TITLE");
                    ImgBusinessLogoSmall = (BitmapImage)System.Windows.Application.Current.TryFindResource("imgValsaZaLogoSmall");
                }
                else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.MitaRoCustomizedName))
                {
                    BusinessName = (string)System.Windows.Application.Current.TryFindResource("CUSTOM_MITARO_TITLE");
                    ImgBusinessLogoSmall = (BitmapImage)System.Windows.Application.Current.TryFindResource("imgMitaRoLogoSmall");
                }
                else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.PriteToCustomizedName))
                {
                    BusinessName = (string)System.Windows.Application.Current.TryFindResource("CUSTOM_FENROBEX_TITILE");
                    ImgBusinessLogoSmall = (BitmapImage)System.Windows.Application.Current.TryFindResource("imgPriteToLogoSmall");
                    // Besides branding, this key hides the feedback QR code and the mail setting
                    // and turns the live entry off. The ShowInviteMeeting and ShowScheduleMeeting
                    // setters ignore every write for this key, so those two entries keep their
                    // initial values.
                    FeedServiceQRCodeVisible = Visibility.Collapsed;
                    SettingMailVisible = Visibility.Collapsed;
                    ShowLive = false;
                }
                else if (VersionUtil.CustomerizedKey.Equals("renledex"))
                {
                    BusinessName = (string)System.Windows.Application.Current.TryFindResource("custom_NorbeTix_titile");
                    ImgBusinessLogoSmall = (BitmapImage)System.Windows.Application.Current.TryFindResource("imgTorlaTraLogoSmall");
                    // This key hides scheduling, live, the server address, the feedback service
                    // entry and the email validation control. Hiding ShowValidateEmail also widens
                    // the email text box to 624 through its setter.
                    ShowScheduleMeeting = false;
                    ShowLive = false;
                    ShowServerAddress = Visibility.Collapsed;
                    ShowFeedbackServiceItem = false;
                    ShowValidateEmail = Visibility.Collapsed;
                }
                else if (VersionUtil.CustomerizedKey.Equals("Welratix"))
                {
                    BusinessName = (string)System.Windows.Application.Current.TryFindResource("custom_WelraTix_hlj_titile");
                    ImgBusinessLogoSmall = (BitmapImage)System.Windows.Application.Current.TryFindResource("imgWelraTixTitlelogo");
                    ShowFeedbackServiceItem = false;
                }
                else if (VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    BusinessName = (string)System.Windows.Application.Current.TryFindResource("custom_melmerix");
                    ImgBusinessLogoSmall = (BitmapImage)System.Windows.Application.Current.TryFindResource("imgndrcTitlelogo");
                    ShowScheduleMeeting = false;
                    ShowLive = false;
                    ShowServerAddress = Visibility.Collapsed;
                    ShowValidateEmail = Visibility.Collapsed;
                    SettingMailVisible = Visibility.Collapsed;
                    // Unlike the other keys, this one also hides the border around the server
                    // address, besides the address itself.
                    ShowServerAddressBorder = Visibility.Collapsed;
                    ShowFeedbackServiceItem = false;
                }
                else if (VersionUtil.CustomerizedKey.Equals("ouc"))
                {
                    BusinessName = (string)System.Windows.Application.Current.TryFindResource("custom_ouc");
                    ImgBusinessLogoSmall = (BitmapImage)System.Windows.Application.Current.TryFindResource("imgoucTitlelogo");
                    ShowValidateEmail = Visibility.Collapsed;
                    SettingMailVisible = Visibility.Collapsed;
                    // Collapsing here is kept because Show400number's getter forces Collapsed only
                    // for the renledex, Welratix and melmerix keys, not for this one.
                    Show400number = Visibility.Collapsed;
                    ShowFeedbackServiceItem = false;
                }
                else
                {
                    // A key that matches no branch gets its branding and entry switches from
                    // CustomAppControl only when a custom app is configured; otherwise the
                    // defaults stay.
                    if (CustomAppControl.GetInstance().IsCustomApp())
                    {
                        BusinessName = CustomAppControl.GetInstance().GetBusinessName();
                        ImgBusinessLogoSmall = CustomAppControl.GetInstance().GetMainLogo();
                        ShowValidateEmail = CustomAppControl.GetInstance().GetVerifyEmailVisible();
                        SettingMailVisible = CustomAppControl.GetInstance().GetSetEmailVisible();
                        Show400number = CustomAppControl.GetInstance().GetContact400ServiceVisible();
                        ShowShareItem = CustomAppControl.GetInstance().IsInviteMeetingShareVisible();
                        ShowFeedbackServiceItem = CustomAppControl.GetInstance().IsFeedServiceInfoVisible();
                        ShowLive = CustomAppControl.GetInstance().IsMyLiveVisible();
                        ShowScheduleMeeting = CustomAppControl.GetInstance().IsMyMeetingVisible();
                    }
                }

                // Runs for every non-TorreRa key after the branch chain: the modify-password entry
                // is collapsed when AppUIState reports IsThirdAuth and visible otherwise.
                ShowModifyPasswords = AppUIState.getIntance().IsThirdAuth ? Visibility.Collapsed : Visibility.Visible;

                // Placed after the branch chain so it has the last word: for these three literal
                // keys the share item is hidden whatever an earlier step set.
                if (VersionUtil.CustomerizedKey.Equals("renledex")
                    || VersionUtil.CustomerizedKey.Equals("Welratix")
                    || VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    ShowShareItem = false;
                }
            }


            // The title is returned after all property changes, so the caller gets the value the
            // BusinessName setter stored, which may come from the CustomAppControl branch.
            return BusinessName;
        }

        /// <summary>
        /// Double-checked creation: the outer null test avoids taking the lock on every call, and
        /// the inner test stops a thread that waited on the lock from building a second instance
        /// after the first thread finished.
        /// </summary>
        public static DataManager GetInstance()
        {
            if (mInstance == null)
            {
                lock (instanceLock)
                {
                    if (mInstance == null)
                    {
                        mInstance = new DataManager();
                    }
                }
            }
            return mInstance;
        }


        public long PasswordExpiredDays { get => mPasswordExpiredDays; set { mPasswordExpiredDays = value; this.RaisePropertyChanged(() => PasswordExpiredDays); } }

        /// <summary>
        /// Like the other registration setters, null and equal values are dropped and raise no
        /// notification; the field starts as an empty string, so it is never null.
        /// </summary>
        public string RegisterCellphone
        {
            get
            {
                return mRegisterCellphone;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterCellphone))
                {
                    mRegisterCellphone = value;
                    RaisePropertyChanged("RegisterCellphone");
                }
            }
        }
        public string ForgotPassword
        {
            get
            {
                return mForgotPassword;
            }
            set
            {
                if (value != null && !value.Equals(mForgotPassword))
                {
                    mForgotPassword = value;
                    RaisePropertyChanged("ForgotPassword");
                }
            }
        }
        public string RegisterName
        {
            get
            {
                return mRegisterName;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterName))
                {
                    mRegisterName = value;
                    RaisePropertyChanged("RegisterName");
                }
            }
        }
        public string RegisterPassword
        {
            get
            {
                return mRegisterPassword;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterPassword))
                {
                    mRegisterPassword = value;
                    RaisePropertyChanged("RegisterPassword");
                }
            }
        }

        /// <summary>
        /// Besides storing the account, this rebuilds the verification hint by placing the account
        /// between the TextVerifyCodeHint1 and TextVerifyCodeHint2 texts. An account "CODE-NUMBER"
        /// gives hint1 + "CODE-NUMBER" + hint2. An unchanged account does not rebuild the hint.
        /// </summary>
        public string RegisterAccount
        {
            get
            {
                return mRegisterAccount;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterAccount))
                {
                    mRegisterAccount = value;
                    RegisterVerificationCodeHint = (string)System.Windows.Application.Current.FindResource("TextVerifyCodeHint1") + value + (string)System.Windows.Application.Current.FindResource("TextVerifyCodeHint2");

                    RaisePropertyChanged("RegisterAccount");
                }
            }
        }
        public string RegisterEmailInfo
        {
            get
            {
                return mRegisterEmail;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterEmail))
                {
                    mRegisterEmail = value;
                    RaisePropertyChanged("RegisterEmailInfo");
                }
            }
        }
        public string RegisterVerificationCode
        {
            get
            {
                return mRegisterVerificationCode;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterVerificationCode))
                {
                    mRegisterVerificationCode = value;
                    RaisePropertyChanged("RegisterVerificationCode");
                }
            }
        }

        public string RegisterVerificationCodeHint
        {
            get
            {
                return mRegisterVerificationCodeHint;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterVerificationCodeHint))
                {
                    mRegisterVerificationCodeHint = value;
                    RaisePropertyChanged("RegisterVerificationCodeHint");
                }
            }
        }

        public string ResendVerificationCodeTime
        {
            get
            {
                return mResendVerificationCodeTime;
            }
            set
            {
                if (value != null && !value.Equals(mResendVerificationCodeTime))
                {
                    mResendVerificationCodeTime = value;
                    RaisePropertyChanged("ResendVerificationCodeTime");
                }
            }
        }

        public bool ResendVerificationCodeBtnEnable
        {
            get
            {
                return mResendVerificationCodeBtnEnable;
            }
            set
            {
                if (!value.Equals(mResendVerificationCodeBtnEnable))
                {
                    mResendVerificationCodeBtnEnable = value;
                    RaisePropertyChanged("ResendVerificationCodeBtnEnable");
                }
            }
        }

        /// <summary>
        /// Null assignments are ignored, so the list is never null; replacing it notifies, while
        /// InitCountryCodeList adds to the existing collection instead.
        /// </summary>
        public ObservableCollection<CountryCode> CountryCodeList
        {
            get
            {
                return mCountryCodeList;
            }
            set
            {
                if (value != null)
                {
                    mCountryCodeList = value;
                    RaisePropertyChanged("CountryCodeList");
                }
            }
        }
        /// <summary>
        /// Null is ignored, so after InitCountryCodeList picks the first entry a selection always
        /// exists and RegisterExecute can read its Code.
        /// </summary>
        public CountryCode SelectedCountryCode
        {
            get
            {
                return mSelectedCountryCode;
            }
            set
            {
                if (value != null)
                {
                    mSelectedCountryCode = value;
                    RaisePropertyChanged("SelectedCountryCode");
                }
            }
        }

        /// <summary>
        /// Each resource entry is split on commas, and the first two parts become the CountryCode
        /// arguments. Example: "A,B,C" gives CountryCode("A", "B") and drops "C". An entry without
        /// a comma throws IndexOutOfRangeException, and an empty array makes ElementAt(0) throw, so
        /// either case fails construction.
        /// </summary>
        private void InitCountryCodeList()
        {
            String[] countryCodes = (String[])System.Windows.Application.Current.FindResource("CountryCodes");

            foreach (String code in countryCodes)
            {
                String[] codes = code.Split(',');
                CountryCode item = new CountryCode(codes[0], codes[1]);
                this.CountryCodeList.Add(item);
            }

            SelectedCountryCode = CountryCodeList.ElementAt(0);
        }

        /// <summary>
        /// Any running countdown is stopped and dropped first, so a repeated call restarts from 60
        /// instead of running two timers that would both decrement mCountdown. The old timer's Tick
        /// handler stays attached, but a stopped timer does not raise it.
        /// </summary>
        public void StartResendTimer()
        {
            if (mResendVertifyCodeTimer != null)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
            }

            ResendVerificationCodeBtnEnable = false;
            mCountdown = 60;
            ResendVerificationCodeTime = "(60s)";
            // DispatcherTimer raises Tick on the dispatcher thread, so the countdown updates bound
            // properties without marshalling; StartResendTimer must therefore be called on that
            // thread.
            mResendVertifyCodeTimer = new DispatcherTimer();
            mResendVertifyCodeTimer.Interval = TimeSpan.FromSeconds(1);
            mResendVertifyCodeTimer.Tick += ReGetVerificationCodeTimerEvent;
            mResendVertifyCodeTimer.Start();
        }

        /// <summary>
        /// The post-decrement shows the value before it drops. Trace: the first tick shows "(60s)"
        /// and leaves 59; the 60th tick shows "(1s)" and leaves 0, which stops the timer, clears
        /// the text and enables the resend button. The "(1s)" is overwritten within the same tick.
        /// </summary>
        private void ReGetVerificationCodeTimerEvent(object sender, EventArgs e)
        {
            ResendVerificationCodeTime = "(" + mCountdown-- + "s)";
            if (mCountdown <= 0)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
                ResendVerificationCodeTime = "";
                ResendVerificationCodeBtnEnable = true;
            }
        }

        /// <summary>
        /// Requests a verification code for the selected country code and cellphone joined as
        /// CODE-NUMBER. The same command serves registration and password reset, and IsForgotStat
        /// only picks the boolean passed to restVerficationCode. Input that is empty or fails
        /// AppUtils.IsMobNum sends nothing, and nothing is reported from here.
        /// </summary>
        void RegisterExecute()
        {
            log.Info("===register===: mRegisterCellphone: " + mRegisterCellphone);

            if (AppUtils.IsMobNum(mRegisterCellphone) && mRegisterCellphone.Length > 0)
            {
                // Assigning through the property, not the field, refreshes
                // RegisterVerificationCodeHint with the new account at the same time.
                RegisterAccount = mSelectedCountryCode.Code + "-" + mRegisterCellphone;
                if (IsForgotStat)
                    GalvelioServiceFactory.getGalvelioService().restVerficationCode(mRegisterAccount, false);
                else
                    GalvelioServiceFactory.getGalvelioService().restVerficationCode(mRegisterAccount, true);
            }
        }

        bool CanRegister()
        {
            return true;
        }

        /// <summary>
        /// Each get builds a new RelayCommand. CanRegister always returns true, so the command
        /// never disables its button, and validation happens only inside RegisterExecute.
        /// </summary>
        public ICommand Register
        {
            get { return new RelayCommand(RegisterExecute, CanRegister); }
        }

        /// <summary>
        /// Relies on RegisterExecute having set mRegisterAccount earlier. In reset mode the new
        /// password is sent with the code only when it is 6 to 16 characters long: 5 sends nothing,
        /// 6 and 16 send, 17 sends nothing. In registration mode the code is only verified, and an
        /// empty code sends nothing in either mode.
        /// </summary>
        void VerityCodeExecute()
        {
            log.Info("===VerityCodeExecute===: verficationCode:" + mRegisterVerificationCode);
            if (IsForgotStat)
            {
                if (mRegisterVerificationCode.Length > 0 && mForgotPassword.Length >= 6 && mForgotPassword.Length <= 16)
                {
                    // The first argument is an empty string, and the account and code come from
                    // the earlier verification step.
                    GalvelioServiceFactory.getGalvelioService().restModifyPassword("", mForgotPassword, mRegisterAccount, mRegisterVerificationCode);
                }
            }
            else
            {
                if (mRegisterVerificationCode.Length > 0)
                {
                    GalvelioServiceFactory.getGalvelioService().restVerifyVerficationCode(mRegisterAccount, mRegisterVerificationCode);
                }
            }

        }

        bool CanVerityCode()
        {
            return true;
        }

        public ICommand VerityCode
        {
            get { return new RelayCommand(VerityCodeExecute, CanVerityCode); }
        }

        /// <summary>
        /// Sends the final registration only when name and password are non-empty and the name
        /// contains none of these characters: ; : , = - ( ) @ # * backslash, carriage return, line
        /// feed, tab, square brackets or curly braces. Example: "Ann-Lee" contains '-' and is not
        /// sent. The account and code come from the earlier steps.
        /// </summary>
        void RegisterUserInfoExecute()
        {
            log.Info("===RegisterUserInfoExecute===: mRegisterName: " + mRegisterName);
            bool hasForbiddenChars = Regex.IsMatch(mRegisterName, "[\\;\\:\\,\\=\\-\\(\\)\\@\\#*\\\\\\r\\n\\t\\]\\[\\}\\{]+");
            if (mRegisterName.Length > 0 && mRegisterPassword.Length > 0 && !hasForbiddenChars)
            {
                GalvelioServiceFactory.getGalvelioService().restRegisterAccountCode(mRegisterAccount, mRegisterName, mRegisterPassword, mRegisterEmail, mRegisterVerificationCode);
            }
        }

        bool CanRegisterUserInfo()
        {
            return true;
        }

        public ICommand RegisterUserInfo
        {
            get { return new RelayCommand(RegisterUserInfoExecute, CanRegisterUserInfo); }
        }

        void RegisterEmailExecute()
        {
            log.Info("===RegisterEmailExecute===: account: " + mRegisterEmail);
            if (mRegisterEmail.Length > 0)
            {
            }
        }

        bool CanRegisterEmail()
        {
            return true;
        }

        public ICommand RegisterEmail
        {
            get { return new RelayCommand(RegisterEmailExecute, CanRegisterEmail); }
        }

        /// <summary>
        /// The comparison is by reference, so assigning the same object again does nothing, while a
        /// new object with equal content reapplies everything. The string setters below drop null
        /// or empty values, so an empty entry in a new config leaves the previously stored contact
        /// in place.
        /// </summary>
        public CustomConfigs CustomConfigs
        {
            get
            {
                return mCustomConfigs;
            }
            set
            {
                if (value != mCustomConfigs && value != null)
                {
                    mCustomConfigs = value;
                    CustomServiceGalvelio = mCustomConfigs.customerServiceGalvelio;
                    CustomerServicePhone = mCustomConfigs.customerServicePhone;
                    OfficialSite = mCustomConfigs.officialSite;
                    EnableGalvelioLive = mCustomConfigs.enableLive;
                    // The backing field is written directly, so no EnableShareCenter notification
                    // is raised here, unlike EnableGalvelioLive on the line before.
                    mEnableShareCenter = mCustomConfigs.enableShareCenter;

                    // For the PriteTo key, a feedback entry is hidden when its configured contact
                    // value is empty.
                    if (VersionUtil.CustomerizedKey.Equals(VersionUtil.PriteToCustomizedName))
                    {
                        if (string.IsNullOrEmpty(CustomServiceGalvelio))
                        {
                            FeedServiceVideoServiceVisible = Visibility.Collapsed;
                        }
                        if (string.IsNullOrEmpty(OfficialSite))
                        {
                            FeedServiceOfficialSiteVisible = Visibility.Collapsed;
                        }
                        if (string.IsNullOrEmpty(CustomerServicePhone))
                        {
                            FeedServicePhoneServiceVisible = Visibility.Collapsed;
                        }
                    }

                    // 如果地址不属于默认分区则禁止显示视频客服入口
                    if (!AppUIState.getIntance().AddressInfo.isInDefaultPartition)
                    {
                        FeedServiceVideoServiceVisible = Visibility.Collapsed;
                    }
                    else
                    {
                        // Inside the default partition, a custom app takes all four feedback
                        // visibilities from CustomAppControl, overriding whatever the PriteTo
                        // checks above set; otherwise only the video entry is set back to visible.
                        if (CustomAppControl.GetInstance().IsCustomApp())
                        {
                            FeedServiceVideoServiceVisible = CustomAppControl.GetInstance().GetFeedServiceVideoServiceVisible();
                            FeedServiceOfficialSiteVisible = CustomAppControl.GetInstance().GetFeedServiceSiteVisible();
                            FeedServicePhoneServiceVisible = CustomAppControl.GetInstance().GetFeedServicePhoneServiceVisible();
                            FeedServiceQRCodeVisible = CustomAppControl.GetInstance().GetFeedServiceQrCodeVisible();
                        }
                        else
                        {
                            FeedServiceVideoServiceVisible = Visibility.Visible;
                        }
                    }
                   
                }
            }
        }

        /// <summary>
        /// Null and empty values are ignored, so once a contact has been set it cannot be cleared
        /// through this property; OfficialSite and CustomerServicePhone follow the same rule.
        /// </summary>
        public string CustomServiceGalvelio
        {
            get
            {
                return mCustomServiceGalvelio;
            }
            set
            {
                if (value != string.Empty && value != null)
                {
                    mCustomServiceGalvelio = value;
                    RaisePropertyChanged("CustomServiceGalvelio");
                }
            }
        }

        /// <summary>
        /// The getter also writes the field while reading. Outside the default partition both
        /// accessors force Collapsed, so the property cannot report Visible there whatever was
        /// assigned, and the setter still raises its notification.
        /// </summary>
        public Visibility FeedServiceVideoServiceVisible
        {
            get
            {
                // 如果地址不属于默认分区则禁止显示视频客服入口
                if (!AppUIState.getIntance().AddressInfo.isInDefaultPartition)
                {
                    mFeedServiceVideoServiceVisible = Visibility.Collapsed;
                }
                return mFeedServiceVideoServiceVisible;
            }
            set
            {
                mFeedServiceVideoServiceVisible = value;
                // 如果地址不属于默认分区则禁止显示视频客服入口
                if (!AppUIState.getIntance().AddressInfo.isInDefaultPartition)
                {
                    mFeedServiceVideoServiceVisible = Visibility.Collapsed;
                }
                RaisePropertyChanged("FeedServiceVideoServiceVisible");
            }
        }

        public string OfficialSite
        {
            get
            {
                return mOfficialSite;
            }
            set
            {
                if (value != string.Empty && value != null)
                {
                    mOfficialSite = value;
                    RaisePropertyChanged("OfficialSite");
                }
            }
        }

        public Visibility FeedServiceOfficialSiteVisible
        {
            get
            {
                return mFeedServiceOfficialSiteVisible;
            }
            set
            {
                mFeedServiceOfficialSiteVisible = value;
                RaisePropertyChanged<Visibility>(() => FeedServiceOfficialSiteVisible);
            }
        }

        public string CustomerServicePhone
        {
            get
            {
                return mCustomerServicePhone;
            }
            set
            {
                if (value != string.Empty && value != null)
                {
                    mCustomerServicePhone = value;
                    RaisePropertyChanged("CustomerServicePhone");
                }
            }
        }

        public Visibility FeedServicePhoneServiceVisible
        {
            get
            {
                return mFeedServicePhoneServiceVisible;
            }
            set
            {
                mFeedServicePhoneServiceVisible = value;
                RaisePropertyChanged("FeedServicePhoneServiceVisible");
            }
        }

        public Visibility FeedServiceQRCodeVisible
        {
            get
            {
                return mFeedServiceQrCodeVisible;
            }
            set
            {
                mFeedServiceQrCodeVisible = value;
                RaisePropertyChanged("FeedServiceQRCodeVisible");
            }
        }

        public Visibility SettingMailVisible
        {
            get
            {
                return mSettingMailVisible;
            }
            set
            {
                mSettingMailVisible = value;
                RaisePropertyChanged<Visibility>(() => SettingMailVisible);
            }
        }

        public bool EnableGalvelioLive
        {
            get
            {
                return mEnableGalvelioLive;
            }
            set
            {
                mEnableGalvelioLive = value;
                RaisePropertyChanged("EnableGalvelioLive");
            }
        }
        public bool EnableShareCenter
        {
            get
            {
                return mEnableShareCenter;
            }
            set
            {
                mEnableShareCenter = value;
                RaisePropertyChanged("EnableShareCenter");
            }
        }

        /// <summary>
        /// Holds the user's portrait shown in the views; null is ignored, so a failed lookup keeps
        /// the previous or default image.
        /// </summary>
        public BitmapImage RoundImage
        {
            get
            {
                return mRoundImage;
            }
            set
            {
                if (value != null)
                {
                    mRoundImage = value;
                    RaisePropertyChanged("RoundImage");
                }
            }
        }

        /// <summary>
        /// Target of all logo updates, from branding and from downloaded enterprise logos; null is
        /// ignored, so the default title logo stays until a real image arrives.
        /// </summary>
        public BitmapImage ImgBusinessLogoSmall
        {
            get
            {
                return mBusinessLogoSmall;
            }
            set
            {
                if (value != null)
                {
                    mBusinessLogoSmall = value;
                    RaisePropertyChanged("ImgBusinessLogoSmall");
                }
            }
        }

        /// <summary>
        /// Null is ignored. An empty string is replaced: for the TorreRaDefauleName key by the
        /// UserWindowTitle resource, otherwise by calling GetBusunessName, which sets BusinessName
        /// again from resources. The outer notification is raised after that inner call, so
        /// listeners can see two notifications for one assignment.
        /// </summary>
        public string BusinessName
        {
            get
            {
                return mBusinessName;
            }
            set
            {
                if (value != null)
                {
                    mBusinessName = value;
                    if (string.IsNullOrEmpty(value))
                    {
                        if (VersionUtil.CustomerizedKey.Equals(VersionUtil.TorreRaDefauleName))
                        {
                            mBusinessName = System.Windows.Application.Current.FindResource("UserWindowTitle").ToString();
                        }
                        else
                        {
                            GetBusunessName();
                        }
                    }
                    RaisePropertyChanged("BusinessName");
                }
            }
        }


        public string UserDisplayName
        {
            get
            {
                return mUserDisplayName;
            }
            set
            {
                if (value != null && !value.Equals(mUserDisplayName))
                {
                    mUserDisplayName = value;
                    RaisePropertyChanged("UserDisplayName");
                }
            }
        }

        public string UserNumber
        {
            get
            {
                return mUserNumber;
            }
            set
            {
                if (value != null && !value.Equals(mUserNumber))
                {
                    mUserNumber = value;
                    RaisePropertyChanged("UserNumber");
                }
            }
        }

        /// <summary>
        /// A new non-null URL is handed to PortraitMgr with onCustomizedLogoDownloadCompleted as
        /// the completion callback. The image it returns now goes through setLogo, and the logo
        /// setter ignores a null. Setting the same URL again triggers nothing.
        /// </summary>
        public string CustomizedEnterpriseLogoUrl
        {
            get
            {
                return customizedEnterpriseLogo4Desktop;
            }
            set
            {
                if (value != null)
                {
                    if (customizedEnterpriseLogo4Desktop != value)
                    {
                        customizedEnterpriseLogo4Desktop = value;
                        BitmapImage image = PortraitMgr.getInstance().getPortaitCustomization(customizedEnterpriseLogo4Desktop, onCustomizedLogoDownloadCompleted, false);
                        setLogo(image);
                    }
                }
            }
        }

        /// <summary>
        /// Dispatcher.Invoke decodes the file and applies the logo on the application dispatcher
        /// and blocks the calling thread until both finish, so the BitmapImage is created on the UI
        /// thread that owns the binding.
        /// </summary>
        private void onCustomizedLogoDownloadCompleted(string url, string localFileName)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                BitmapImage image = decodeImage(localFileName);
                setLogo(image);
            });
        }

        /// <summary>
        /// Any exception from the logo setter or from handlers of its change notification is logged
        /// and swallowed, so it does not reach the download callback.
        /// </summary>
        private void setLogo(BitmapImage image)
        {
            try
            {
                ImgBusinessLogoSmall = image;
            }
            catch (Exception e)
            {
                log.Warn("bad portrait image " + e.ToString());
            }
        }

        /// <summary>
        /// Copies the display name and number, and cuts the number after the first '-':
        /// "86-13800000000" becomes "13800000000", while a number without '-' stays whole. It then
        /// starts the portrait fetch and asks for share-code info with the full cellphone, prefix
        /// included. A null cellPhone would throw at IndexOf.
        /// </summary>
        public void onUserProfileChanged(UserProfile userProfile)
        {
            if (userProfile != null)
            {
                UserDisplayName = userProfile.displayName;
                string number = userProfile.cellPhone;
                int phoneIndex = number.IndexOf('-');
                if (-1 != phoneIndex)
                {
                    number = number.Substring(phoneIndex + 1);
                }
                UserNumber = number;

                BitmapImage image = PortraitMgr.getInstance().getPortait(userProfile.profilePicture, onUserIamgeDownloadCompleted, true);
                setUserPortrait(image);

                GalvelioServiceFactory.getGalvelioService().restGetShareCodeInfo(userProfile.cellPhone);
            }
        }

        /// <summary>
        /// Sends the logout request only when a user number is known. That is the shortened number
        /// stored by onUserProfileChanged. reset runs either way, so local state is cleared even
        /// when no request was sent.
        /// </summary>
        public void logout()
        {

            if (!mUserNumber.Equals(string.Empty))
            {
                log.Info("logout for " + mUserNumber);
                GalvelioServiceFactory.getGalvelioService().restLogout(mUserNumber);
            }
            else
            {
                log.Warn("logout error due to empty user name");
            }
            reset();
        }

		/// <summary>
		/// Callback for the profile portrait; like the logo callback it decodes and applies the
		/// image inside a blocking Dispatcher.Invoke.
		/// </summary>
		private void onUserIamgeDownloadCompleted(string url, string localFileName)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                BitmapImage image = decodeImage(localFileName);
                setUserPortrait(image);
            });
        }

        /// <summary>
        /// Loads the downloaded file through an absolute file URI. A relative or malformed path
        /// makes the Uri constructor throw, and any decode failure is logged and replaced by the
        /// default contact image, so callers get either the decoded image or that resource.
        /// </summary>
        private BitmapImage decodeImage(string fileName)
        {
            BitmapImage iconBmp = null;
            try
            {
                //初始化图片
                iconBmp = new BitmapImage();
                //开始编辑图片源
                iconBmp.BeginInit();
                //图片源uri
                iconBmp.UriSource = new Uri(fileName, UriKind.Absolute);
                //结束编辑图片源
                iconBmp.EndInit();
            }
            catch (Exception ex)
            {
                log.Warn("fail to decode image after download " + fileName, ex);
                iconBmp = (BitmapImage)Application.Current.FindResource("imageDefaulContact104");
            }
            return iconBmp;
        }

        /// <summary>
        /// Exceptions from the portrait setter or its listeners are logged and not rethrown,
        /// matching setLogo.
        /// </summary>
        private void setUserPortrait(BitmapImage image)
        {
            try
            {
                RoundImage = image;
            }
            catch (Exception e)
            {
                log.Warn("bad portrait image " + e.ToString());
            }
        }

        /// <summary>
        /// Two separate flags can allow receiving annotations. Each setter asks CallSessionVM to
        /// refresh the receive-annotation button state, and neither raises a change notification of
        /// its own.
        /// </summary>
        private bool mIsRosterEnableAnno = false;
        private bool mIsCVStatEnableAnno = false;
        public bool IsRosterEnableAnno
        {
            get { return mIsRosterEnableAnno; }
            set
            {
                mIsRosterEnableAnno = value;
                ViewModelLocator.Instance.CallSessionVM.TriggerUpdateRecvAnnoButtonState();
            }
        }
        public bool IsCVStatEnableAnno
        {
            get { return mIsCVStatEnableAnno; }
            set
            {
                mIsCVStatEnableAnno = value;
                ViewModelLocator.Instance.CallSessionVM.TriggerUpdateRecvAnnoButtonState();
            }
        }
        public int NetWorkIndicateLevel { get; set; }
        /// <summary>
        /// Only positive ids are stored; zero and negatives are ignored. When a different sender
        /// replaces an earlier positive one, the annotation window switches its toolbar. Trace: -1
        /// to 5 stores without switching; 5 to 7 switches and stores; 7 to 7 stores without
        /// switching; 7 to 0 is ignored.
        /// </summary>
        public int CurContentSendPid
        {
            get
            {
                return mCurContentSendPid;
            }
            set
            {
                if (value > 0)
                {
                    if (mCurContentSendPid != value)
                    {
                        if (mCurContentSendPid > 0)
                        {
                            AppUIState.getIntance().AnnotationWindow.SwitchToobar();
                        }
                    }
                    mCurContentSendPid = value;
                }
            }
        }
        /// <summary>
        /// Rectangle here is System.Drawing.Rectangle with integer coordinates, since
        /// System.Drawing is imported and System.Windows.Shapes is not.
        /// </summary>
        public Rectangle Rect { get; set; }
        public Rectangle RectAnotation { get; set; }

        // 重置会话状态
        public void ResetCallSessionSta()
        {
            // Stops the main camera, clears the dual-stream sharing type, closes the registration
            // window, and resets the content-send, content-receive and parallel-session flags.
            // Mute states and layout flags are left as they are.
            GalvelioServiceFactory.getGalvelioService().StopCamera(VideoCaptureOrdinalManaged.MAIN_VIDEOCAPTURE);
            AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.NONE;
            AppUIState.getIntance().CloseRegistrationWindow();
            IsContentRecv = IsContentSnd = false;
            IsLocalParallelSession = false;
        }

        Int32 mCanBeCalledIndex;
        public Int32 CanBeCalledIndex
        {
            get { return mCanBeCalledIndex; }
            set
            {
                mCanBeCalledIndex = value;
                RaisePropertyChanged(() => CanBeCalledIndex);
            }
        }

        string mMeetingPeopleNumber;
        public string MeetingPeopleNumber
        {
            get { return mMeetingPeopleNumber; }
            set
            {
                mMeetingPeopleNumber = value;
                RaisePropertyChanged("MeetingPeopleNumber");
            }
        }

        /// <summary>
        /// 会议纪要开关状态
        /// </summary>
        public bool EnabledAEDumper
        {
            get
            {
                return this.enabledAEDumper;
            }
            set
            {
                this.enabledAEDumper = value;
            }
        }

        /// <summary>
        /// 设置是否正在上传会议纪要
        /// </summary>
        public bool IsAEDump
        {
            get
            {
                return this.isAEDump;
            }
            set
            {
                this.isAEDump = value;
            }
        }

        /// <summary>
        /// 会议纪要文件上传路径
        /// </summary>
        public string AEDumperPath
        {
            get
            {
                // Recomputed on each read by joining the app data path with a fixed folder name;
                // this path and AEDumperUploadPath have no trailing separator.
                return AppPathUtils.GetAppDataPath() + "\\AEDumper";
            }
        }

        public string AEDumperUploadPath
        {
            get
            {
                return AppPathUtils.GetAppDataPath() + "\\AEDumperUpload";
            }
        }

        public string AEDumperSavePath
        {
            get
            {
                // Unlike the two folder paths above, this one ends with a backslash, so callers
                // can append a file name directly.
                return this.AEDumperPath + "\\audiodump.save\\";
            }
        }

        // 获取当前会话布局模式
        public UILayoutContentRecvMode ContentRecvLayoutMode
        {
            get
            {
                return mContentRecvLayoutMode;
            }
            set
            {
                mContentRecvLayoutMode = value;
                // Each assignment is logged with the enum name, which leaves a trace of every
                // layout switch during a call.
                log.Info(String.Format("ContentRecvLayoutMode : {0}", mContentRecvLayoutMode.ToString()));
            }
        }

        // 当前会场会话布局信息
        public SDKLayoutInfoManaged ActiveLayoutInfo
        {
            get
            {
                return mActiveLayoutInfo;
            }
            set
            {
                mActiveLayoutInfo = value;
                // FECCWindow is dereferenced on every assignment, including null, so the refresh
                // runs even when layout info is cleared.
                AppUIState.getIntance().FECCWindow.updatePidDevCapability();
            }
        }

        //进入退出提示音开关，默认打开
        public bool EnableEnteringTone
        {
            set
            {
                // Writes to the service database only when the value differs from the cache.
                // Before any read the cache is null, and null != value is true, so the first write
                // is always persisted.
                if (this.enableEnteringTone != value)
                    //设置进入退出提示音
                    GalvelioServiceFactory.getGalvelioService().dbUpdateEnteringTone(value);

                this.enableEnteringTone = value;
            }
            get
            {
                // The first read fetches the stored setting; later reads return the cached value
                // without calling the service.
                if (!this.enableEnteringTone.HasValue)
                    this.enableEnteringTone = GalvelioServiceFactory.getGalvelioService().getEnteringTone();

                return this.enableEnteringTone.Value;
            }
        }

        // 扬声器音量
        public int SpkVolumnValue
        {
            get
            {
                // 返回的是0到1，需要放大100
                float fSpkVolume = GalvelioServiceFactory.getGalvelioService().GetSpeakerEndpointVolumeScaler();
                // The cast truncates toward zero: a scalar of 0.755 reads as 75, not 76. Each read
                // asks the endpoint, so the value follows changes made outside the application.
                return (int)(fSpkVolume * 100);
            }
            set
            {
                // Divides by 100.0 in double before narrowing to float, so 75 becomes 0.75. No
                // range check is done here, and no change notification is raised because there is
                // no backing field.
                GalvelioServiceFactory.getGalvelioService().SetSpeakerEndpointVolumeScaler((float)(value / 100.0));
            }
        }

        // 麦克风音量
        public int MicVolumnValue
        {
            get
            {
                // Same scaling as the speaker volume: an endpoint scalar of 0.5 reads as 50, and
                // writing 50 sets 0.5.
                float fMicVolume = GalvelioServiceFactory.getGalvelioService().GetMicEndpointVolumeScaler();
                return (int)(fMicVolume * 100);
            }
            set
            {
                GalvelioServiceFactory.getGalvelioService().SetMicEndpointVolumeScaler((float)(value / 100.0));
            }
        }

        public bool MediaListIsExpand { get; set; } = true;
        public ObservableCollection<MediaFileInfo> MediaFilePlayList {
            get {
                return mMediaFilePlayList;
            }
            set {
                mMediaFilePlayList = value;
                RaisePropertyChanged("MediaFilePlayList");
            }
        }

        public void UpdateMediaFilePlayList()
        {
        }

        /// <summary>
        /// One entry of the media playlist. Only CurPlaying raises change notifications, so changes
        /// to mSafeFileName or mFilePath after binding are not shown.
        /// </summary>
        public class MediaFileInfo : ObservableObject
        {
            public string mSafeFileName { get; set; }

            public string mFilePath { get; set; }

            private string mCurPlaying { get; set; }

            public string CurPlaying
            {
                get
                {
                    return mCurPlaying;
                }
                set
                {
                    mCurPlaying = value;

                    RaisePropertyChanged("CurPlaying");
                }
            }
        }

        public float MeidaVolumeValue {
            get {
                return mMediaVolumeValue;
            }
            set {
                mMediaVolumeValue = value;
                RaisePropertyChanged("MeidaVolumeValue");
            }
        }

        public string PasswordInputBoxHint
        {
            get
            {
                return mPasswordInputBoxHint;
            }
            set
            {
                mPasswordInputBoxHint = value;
                RaisePropertyChanged("PasswordInputBoxHint");
            }
        }

        public string PasswordFormatErrorHint
        {
            get
            {
                return mPasswordFormatErrorHint;
            }
            set
            {
                mPasswordFormatErrorHint = value;
                RaisePropertyChanged("PasswordFormatErrorHint");
            }
        }

        public string CurrentPassword
        {
            get
            {
                return mCurrentPassword;
            }
            set
            {
                mCurrentPassword = value;
                RaisePropertyChanged("CurrentPassword");
            }
        }
        public string NewPassword
        {
            get
            {
                return mNewPassword;
            }
            set
            {
                mNewPassword = value;
                RaisePropertyChanged("NewPassword");
            }
        }
        public string NewPasswordEnsure
        {
            get
            {
                return mNewPasswordEnsure;
            }
            set
            {
                mNewPasswordEnsure = value;
                RaisePropertyChanged("NewPasswordEnsure");
            }
        }

        private bool mHaveNewConf = false;
        private bool mHaveNewLive = false;
        private bool mHaveNewSchedule = false;
        /// <summary>
        /// Also drives HaveNewSchedule and ScheduCanShow, so clearing the new-conference flag hides
        /// the schedule banner even when ScheduledData still holds an event.
        /// </summary>
        public bool HaveNewConf
        {
            get
            {
                return mHaveNewConf;
            }
            set
            {
                mHaveNewConf = value;
                HaveNewSchedule = value;
                ScheduCanShow = value;
                RaisePropertyChanged("HaveNewConf");
            }
        }
        /// <summary>
        /// Also writes HaveNewSchedule, so whichever of HaveNewConf and HaveNewLive is set last
        /// decides it: HaveNewConf = true followed by HaveNewLive = false leaves HaveNewSchedule
        /// false.
        /// </summary>
        public bool HaveNewLive
        {
            get
            {
                return mHaveNewLive;
            }
            set
            {
                mHaveNewLive = value;
                HaveNewSchedule = value;
                RaisePropertyChanged("HaveNewLive");
            }
        }
        public bool HaveNewSchedule
        {
            get
            {
                return mHaveNewSchedule;
            }
            set
            {
                mHaveNewSchedule = value;
                RaisePropertyChanged("HaveNewSchedule");
            }
        }

        private bool haveNotifyCreateBusiness = false;

        public bool NotifyCreateBusiness
        {
            get
            {
                return haveNotifyCreateBusiness;
            }
            set
            {
                haveNotifyCreateBusiness = value;
                RaisePropertyChanged("NotifyCreateBusiness");
            }
        }

        private string mCloudMeetingNum = string.Empty;

        public string CloudMeetingNum
        {
            get
            {
                return mCloudMeetingNum;
            }
            set
            {
                mCloudMeetingNum = value;
                RaisePropertyChanged("CloudMeetingNum");
            }
        }

        private string mCloudmeetingShowText = string.Empty;

        public string CloudMeetingShowText
        {
            get
            {
                return mCloudmeetingShowText;
            }
            set
            {
                mCloudmeetingShowText = value;
                RaisePropertyChanged("CloudMeetingShowText");
            }
        }

        private CloudMeetingResource mCloudMeetingInfo;
        /// <summary>
        /// Stored without change notification, so views bound to it do not refresh when it is
        /// replaced.
        /// </summary>
        public CloudMeetingResource CloudMeetingInfo
        {
            get
            {
                return mCloudMeetingInfo;
            }
            set
            {
                mCloudMeetingInfo = value;
            }
        }

        private string mCloudMeetingCallPassword = string.Empty;
        /// <summary>
        /// Like the other guarded string setters, null and unchanged values are ignored;
        /// CloudMeetingHostPassword follows the same rule.
        /// </summary>
        public string CloudMeetingCallPassword
        {
            get
            {
                return mCloudMeetingCallPassword;
            }
            set
            {
                if (value != null && !value.Equals(mCloudMeetingCallPassword))
                {
                    mCloudMeetingCallPassword = value;
                    RaisePropertyChanged("CloudMeetingCallPassword");
                }
            }
        }

        private string mCloudMeetingHostPassword = string.Empty;
        public string CloudMeetingHostPassword
        {
            get
            {
                return mCloudMeetingHostPassword;
            }
            set
            {
                if (value != null && !value.Equals(mCloudMeetingHostPassword))
                {
                    mCloudMeetingHostPassword = value;
                    RaisePropertyChanged("CloudMeetingHostPassword");
                }
            }
        }

        ICommand mProxySocks5TestBtnCmd;
        /// <summary>
        /// Created once and cached. It shows the loading state and asks the service to validate the
        /// SOCKS5 proxy with the trimmed host and the port parsed by Convert.ToInt32. A non-numeric
        /// or out-of-range port throws from the command, because ProxyTestEnabled only checks that
        /// host and port are non-empty.
        /// </summary>
        public ICommand ProxySocks5TestBtnCmd
        {
            get
            {
                return mProxySocks5TestBtnCmd ?? (mProxySocks5TestBtnCmd = new RelayCommand(() =>
                {
                    AppUIState.getIntance().ProxySetWindow.BeginLoading();
                    GalvelioServiceFactory.getGalvelioService().validateSocksProxy(Socks5Host.Trim(), System.Convert.ToInt32(Socks5Port), Socks5Username, Socks5Password);
                }));
            }
        }

        private string mSocks5Host = string.Empty;
        public string Socks5Host
        {
            get
            {
                return mSocks5Host;
            }
            // No change notification is raised for the host itself; the setter only recomputes
            // ProxyTestEnabled. Socks5Port behaves the same way.
            set
            {
                mSocks5Host = value;
                CheckTextBtnEnable();
            }
        }
        private string mSocks5Port = string.Empty;
        public string Socks5Port
        {
            get
            {
                return mSocks5Port;
            }
            set
            {
                mSocks5Port = value;
                CheckTextBtnEnable();
            }
        }

        /// <summary>
        /// Enables the test button only when both host and port are non-empty. Whitespace counts as
        /// content, so a host of " " enables it.
        /// </summary>
        private void CheckTextBtnEnable()
        {
            if (!string.IsNullOrEmpty(Socks5Port) && !string.IsNullOrEmpty(Socks5Host))
            {
                ProxyTestEnabled = true;
            }
            else
            {
                ProxyTestEnabled = false;
            }
        }

        private bool mProxyTestEnabled = false;
        public bool ProxyTestEnabled
        {
            get
            {
                return mProxyTestEnabled;
            }
            set
            {
                mProxyTestEnabled = value;
                RaisePropertyChanged("ProxyTestEnabled");
            }
        }

        private bool mSocks5AuthConnec = false;
        /// <summary>
        /// Switching authentication on sets the proxy window height to 645, and switching it off
        /// sets 487, the starting height of ProxySettingWindowHeight.
        /// </summary>
        public bool Socks5AuthConnec
        {
            get
            {
                return mSocks5AuthConnec;
            }
            set
            {
                mSocks5AuthConnec = value;
                if (mSocks5AuthConnec)
                {
                    ProxySettingWindowHeight = 645;
                }
                else
                {
                    ProxySettingWindowHeight = 487;
                }
                RaisePropertyChanged("Socks5AuthConnec");
            }
        }
        private string mSocks5Username = string.Empty;
        public string Socks5Username
        {
            get
            {
                return mSocks5Username;
            }
            set
            {
                mSocks5Username = value;
                RaisePropertyChanged("Socks5Username");
            }
        }
        private string mSocks5Password = string.Empty;
        public string Socks5Password
        {
            get
            {
                return mSocks5Password;
            }
            set
            {
                mSocks5Password = value;
                RaisePropertyChanged("Socks5Password");
            }
        }

        private double mProxySettingWindowHeight = 487;
        public double ProxySettingWindowHeight
        {
            get
            {
                return mProxySettingWindowHeight;
            }
            set
            {
                mProxySettingWindowHeight = value;
                RaisePropertyChanged("ProxySettingWindowHeight");
            }
        }

        ICommand cb_record_sub1_checked;
        public ICommand Cb_record_sub1_checked
        {
            get
            {
                return cb_record_sub1_checked ?? (cb_record_sub1_checked = new RelayCommand(() =>
                {
                }));
            }
        }

        ICommand cb_record_sub1_unchecked;
        public ICommand Cb_record_sub1_unchecked
        {
            get
            {
                return cb_record_sub1_unchecked ?? (cb_record_sub1_unchecked = new RelayCommand(() =>
                {
                }));
            }
        }

        ICommand cb_record_sub2_checked;
        public ICommand Cb_record_sub2_checked
        {
            get
            {
                return cb_record_sub2_checked ?? (cb_record_sub2_checked = new RelayCommand(() =>
                {
                }));
            }
        }

        ICommand cb_record_sub2_unchecked;
        public ICommand Cb_record_sub2_unchecked
        {
            get
            {
                return cb_record_sub2_unchecked ?? (cb_record_sub2_unchecked = new RelayCommand(() =>
                {
                }));
            }
        }

        ICommand cb_record_sub3_checked;
        public ICommand Cb_record_sub3_checked
        {
            get
            {
                return cb_record_sub3_checked ?? (cb_record_sub3_checked = new RelayCommand(() =>
                {
                }));
            }
        }

        ICommand cb_record_sub3_unchecked;
        public ICommand Cb_record_sub3_unchecked
        {
            get
            {
                return cb_record_sub3_unchecked ?? (cb_record_sub3_unchecked = new RelayCommand(() =>
                {
                }));
            }
        }

        ICommand cb_record_sub4_checked;
        public ICommand Cb_record_sub4_checked
        {
            get
            {
                return cb_record_sub4_checked ?? (cb_record_sub4_checked = new RelayCommand(() =>
                {
                }));
            }
        }

        ICommand cb_record_sub4_unchecked;
        public ICommand Cb_record_sub4_unchecked
        {
            get
            {
                return cb_record_sub4_unchecked ?? (cb_record_sub4_unchecked = new RelayCommand(() =>
                {
                }));
            }
        }

        private string mFeedback = string.Empty;
        public string Feedback
        {
            get
            {
                return mFeedback;
            }
            set
            {
                if (value != null && !value.Equals(mFeedback))
                {
                    mFeedback = value;
                    RaisePropertyChanged("Feedback");
                }
            }
        }

        /// <summary>
        /// Starts from the feedbackGalvelioNumber resource; GetBusunessName replaces it with
        /// CUSTOM_HINT_FEEDBACK_NUMBER for every key except TorreRa.
        /// </summary>
        private string mCustomGalvelioNumberHint = (string)System.Windows.Application.Current.FindResource("feedbackGalvelioNumber");
        public string CustomGalvelioNumberHint
        {
            get
            {
                return mCustomGalvelioNumberHint;
            }
            set
            {
                if (value != null && !value.Equals(mCustomGalvelioNumberHint))
                {
                    mCustomGalvelioNumberHint = value;
                    RaisePropertyChanged("CustomGalvelioNumberHint");
                }
            }
        }


        private string mLogUploadProgress = string.Empty;
        public string LogUploadProgress
        {
            get
            {
                return mLogUploadProgress;
            }
            set
            {
                mLogUploadProgress = value;
                RaisePropertyChanged("LogUploadProgress");
            }
        }

        

        /// <summary>
        /// Sends feedback only when the text is non-empty. The text is cut to its first 1024
        /// characters before '#' is removed, so the comment sent can be shorter. Example: 1030
        /// characters with two '#' in the first 1024 send 1022.
        /// </summary>
        public void UploadLog()
        {
            if (Feedback.Length > 0)
            {
                var comment = Feedback;
                if (Feedback.Length > 1024)
                {
                    comment = Feedback.Substring(0, 1024);
                }

                comment = comment.Replace("#", "");
                log.Info("send feedback with comment " + comment);
                GalvelioServiceFactory.getGalvelioService().restUploadLog(comment);

            }
        }

        private string mMyCloudMeetingName = string.Empty;
        public string MyCloudMeetingName
        {
            get
            {
                return mMyCloudMeetingName;
            }
            set
            {
                if (value != null && !value.Equals(mMyCloudMeetingName))
                {
                    mMyCloudMeetingName = value;
                    RaisePropertyChanged("MyCloudMeetingName");
                }

            }
        }

        private string mMyCloudMeetingNumber = string.Empty;
        public string MyCloudMeetingNumber
        {
            get
            {
                return mMyCloudMeetingNumber;
            }
            set
            {
                if (value != null && !value.Equals(mMyCloudMeetingNumber))
                {
                    mMyCloudMeetingNumber = value;
                    RaisePropertyChanged("MyCloudMeetingNumber");
                }
            }
        }

        private string mMyCloudMeetingPassword = string.Empty;


        UserCallState mCallState = UserCallState.CallStateInit;
        /// <summary>
        /// Only a real change acts. Entering CAllStateFailToGetUrl starts a five-second one-shot
        /// reset, shows the number-error tip under the control that matches the current conference
        /// page, and logs out an anonymous session. Any other new state stops that reset timer.
        /// </summary>
        public UserCallState CallState
        {
            get
            {
                return mCallState;
            }
            set
            {
                if (value != mCallState)
                {
                    mCallState = value;
                    RaisePropertyChanged("CallState");
                    if (mCallState == UserCallState.CAllStateFailToGetUrl)
                    {
                        startFailureCleanTimer();
                        string tips = (string)System.Windows.Application.Current.TryFindResource("numberErrorTip");
                        FrameworkElement tipOwner = null;
                        if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfShareScreen)
                        {

                            // FindChild may return null; the null-conditional with FirstOrDefault
                            // then leaves tipOwner null, and no tip is shown.
                            tipOwner = AppUtils.FindChild<ComboBox>(AppUIState.getIntance().MainControlWindow, "comboCallHistory")?.FirstOrDefault();

                        }
                        else if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfAddPage)
                        {
                            tipOwner = AppUtils.FindChild<ListBox>(AppUIState.getIntance().MainControlWindow, "ListBoxHistory")?.FirstOrDefault();
                        }
                        else if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfHostPage)
                        {

                            // SingleOrDefault throws if more than one border carries this name,
                            // unlike the FirstOrDefault lookups on the other pages.
                            tipOwner = AppUtils.FindChild<Border>(AppUIState.getIntance().MainControlWindow, "LocationBdHost")?.SingleOrDefault();
                        }
                        if (tipOwner != null)
                        {
                            AppUIState.getIntance().popupNotify(tips, tipOwner, 250);
                        }
                        if (AppUIState.getIntance().mAnonymousLogin)
                        {
                            AppUIState.getIntance().Logout();
                            AppUIState.getIntance().SetAnonymousCallErrorHint(false);
                        }
                    }
                    else
                    {
                        stopFailureCleanTimer();
                    }
                }
            }
        }

        /// <summary>
        /// System.Timers.Timer without a synchronizing object raises Elapsed on a thread-pool
        /// thread, so the reset to CallStateInit and its notification happen off the UI thread.
        /// </summary>
        private System.Timers.Timer failureCleanTimer = null;

        private static int FAILURE_CLEAN_INTERVAL = 5000;
        /// <summary>
        /// Does nothing when a timer already exists, so a second start while one is pending does
        /// not restart the five seconds. AutoReset false makes it fire once.
        /// </summary>
        private void startFailureCleanTimer()
        {
            if (failureCleanTimer == null)
            {
                failureCleanTimer = new System.Timers.Timer();
                failureCleanTimer.Elapsed += new ElapsedEventHandler(OnTimedFailureCleanEvent);
                failureCleanTimer.Interval = FAILURE_CLEAN_INTERVAL;
                failureCleanTimer.AutoReset = false;
                failureCleanTimer.Enabled = true;
                failureCleanTimer.Start();
            }
        }

        private void OnTimedFailureCleanEvent(Object source, ElapsedEventArgs e)
        {
            // Setting CallStateInit goes through the CallState setter, which calls
            // stopFailureCleanTimer and releases this timer.
            CallState = UserCallState.CallStateInit;
        }

        /// <summary>
        /// Does nothing when no timer exists. Close releases the timer, and setting the field to
        /// null lets the next failure create a fresh one.
        /// </summary>
        private void stopFailureCleanTimer()
        {
            if (failureCleanTimer != null)
            {
                failureCleanTimer.Stop();
                failureCleanTimer.Close();
                failureCleanTimer = null;
            }
        }

        bool mServerConnected = true;
        /// <summary>
        /// On a change, the disconnected tip becomes visible when false and collapsed when true.
        /// The upgrade tip is hidden while disconnected and shown on reconnect only if
        /// NeedShowUpgradeTip is set; otherwise it keeps its current value.
        /// </summary>
        public bool ServerConnected
        {
            get
            {
                return mServerConnected;
            }
            set
            {
                if (value != mServerConnected)
                {
                    mServerConnected = value;
                    log.Info("ServerConnected " + ServerConnected);
                    RaisePropertyChanged("ServerConnected");
                    ShowNetserverconnectedTip = mServerConnected ? Visibility.Collapsed : Visibility.Visible;

                    if (!mServerConnected)
                    {
                        ShowUpgradeTip = Visibility.Collapsed;
                    }
                    else
                    {
                        if (NeedShowUpgradeTip)
                        {
                            ShowUpgradeTip = Visibility.Visible;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Takes the first permanent room in list order, skipping null entries, and copies its
        /// name, number, password and four recording visibilities. If no room is permanent, the
        /// previous values remain. A null list is only logged.
        /// </summary>
        public void onCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults err)
        {
            if (rooms == null)
            {
                log.Error("onCloudMeetingListChanged rooms is nul, error: " + err);
                return;
            }

            foreach (CloudMeetingRoom room in rooms)
            {
                if (room == null)
                {
                    continue;
                }
                if (room.permanent)
                {
                    MyCloudMeetingName = room.displayName;
                    MyCloudMeetingNumber = room.meetingNumber;
                    mMyCloudMeetingPassword = room.password;
                    ShowAllowMultipleRecord = room.configDisplays.multipleRecord ? Visibility.Visible : Visibility.Collapsed;
                    AllSeparateRecord = room.configDisplays.allowSeparateRecord ? Visibility.Visible : Visibility.Collapsed;
                    AllAudioSeparateRecord = room.configDisplays.separateRecordAudio ? Visibility.Visible : Visibility.Collapsed;
                    ShowForceRecord = room.configDisplays.forceRecord ? Visibility.Visible : Visibility.Collapsed;
                    break;
                }
            }
        }

        public CallUrlInfoResponse CallUrlInfo { get; set; }
        /// <summary>
        /// Turns the result of a number lookup into an action. A null result fails the call and, in
        /// live mode, reopens the main window. A soft device dialed content-only gets an
        /// unsupported message. A known numberType leads either to the meeting manager, for
        /// conference numbers, or to a call whose password comes from the first source that
        /// applies.
        /// </summary>
        public void onCallUrlInfo(CallUrlInfoResponse info,
            UIDialType dialType,
            RestAPIResults err)
        {
            if (info == null)
            {
                log.Error("onCallUrlInfo info is null, err: " + err);
                CallState = UserCallState.CAllStateFailToGetUrl;
                if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.GalvelioLive)
                {
                    AppUIState.getIntance().OpenMainControlWindow();
                }
            }
            else
            {
                if (info.deviceType.Equals("SOFT") && dialType == UIDialType.ContentOnly)
                {
                    // Replace removes only the full-width question mark '？'; a plain '?' in the
                    // text would remain.
                    string tip = ((string)Application.Current.TryFindResource("shareContent")).Replace("？", "");
                    string tip2 = (string)Application.Current.TryFindResource("notSupportContentOnlyPhone");
                    var owner = AppUtils.FindChild<ComboBox>(AppUIState.getIntance().MainControlWindow, "comboCallHistory")?.FirstOrDefault();
                    if (owner != null)
                    {
                        CustomMessageBox.Show(tip, tip2, owner, adjustHeight: -200);
                    }
                    else
                    {
                        CustomMessageBox.Show(tip, tip2, (FrameworkElement)AppUIState.getIntance().MainControlWindow, adjustHeight: 300);
                    }
                }
                else if (info.numberType != null && !"UNKNOWN".Equals(info.numberType))
                {
                    // The number is the part of callUrl before the first '@', so "12345@host"
                    // gives "12345". A callUrl without '@' makes IndexOf return -1 and Substring
                    // throw.
                    string number = info.callUrl.Substring(0, info.callUrl.IndexOf('@'));
                    EDeviceType deviceType = EDeviceType.EDTUnknown;
                    // analysisDeviceType receives number and deviceType by ref and can rewrite
                    // both. The rewritten number is what the password lookups below compare
                    // against.
                    AppUtils.analysisDeviceType(info, ref number, ref deviceType);
                    this.DeviceType = deviceType;
                    // Anonymous sessions may only call targets classified as something other than
                    // APP or Unknown. Otherwise the state becomes CAllStateFailToGetUrl, which
                    // shows the error tip and logs the anonymous session out.
                    if (AppUIState.getIntance().mAnonymousLogin && (deviceType == EDeviceType.EDTAPP
                        || deviceType == EDeviceType.EDTUnknown))
                    {
                        CallState = UserCallState.CAllStateFailToGetUrl;
                        log.Warn("anonymous login mode can not call app !");
                        return;
                    }
                    if (dialType == UIDialType.MeetingMgr)
                    {
                        // Meeting-management dials accept only CONFNO results. Anything else shows
                        // the invalid-number tip and stops before the meeting manager opens.
                        if (!info.deviceType.Equals("CONFNO"))
                        {
                            string tips = (string)Application.Current.TryFindResource("INVALID_NEMONO");
                            FrameworkElement tipOwner = null;
                            if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfHostPage)
                            {
                                tipOwner = AppUtils.FindChild<ComboBox>(AppUIState.getIntance().MainControlWindow, "comboCallHistory")?.FirstOrDefault();
                            }
                            // On pages other than the host page tipOwner stays null and is passed
                            // to popupNotify as it is.
                            AppUIState.getIntance().popupNotify(tips, tipOwner, 250);
                            return;
                        }
                        AppUIState.getIntance().SetMeetingMgrDisplayName(info.displayName);
                        AppUIState.getIntance().SetMeetingRoomNumber(info.callNumber);
                        AppUIState.getIntance().OpenMeetingMgrWindow(false, true);
                    }
                    else
                    {
                        // The device keeps info.number when present and falls back to callNumber,
                        // and enablePwd decides below whether a password is needed.
                        AppUIState.getIntance().SelectedDevice = new DeviceInfo($"{info.deviceId}", info.displayName, string.IsNullOrEmpty(info.number) ? info.callNumber : info.number,
                                info.avatar, deviceType, enablePassword: info.enablePwd);
                        CallModeManaged aCallMode = CallModeManaged.AudioVideoCallMode;
                        // Any dial type other than AudioVideo, ContentOnly included, uses
                        // ContentCallMode.
                        if (dialType == UIDialType.AudioVideo) aCallMode = CallModeManaged.AudioVideoCallMode;
                        else aCallMode = CallModeManaged.ContentCallMode;
                        string sLiveId = string.Empty;
                        // The live id is passed only when a GalvelioLive session is starting or
                        // joining; every other call sends an empty id.
                        if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.GalvelioLive &&
                            (AppUIState.getIntance().LiveAction.Equals("start")
                            || AppUIState.getIntance().LiveAction.Equals("join")))
                            sLiveId = AppUIState.getIntance().GalvelioLiveId;
                        if (!info.enablePwd)
                        {
                            AppUIState.getIntance().MakeCall(info.callUrl, aCallMode, string.Empty, sLiveId, number: info.number);
                        }
                        else
                        {
                            // Password order: the user's own room with
                            // AppUIState.CloudMeetingRoom.password, then a matching room from
                            // cloudMeetingRooms, then a non-empty ScheduledPassword. Only if none
                            // applies is the user asked through onValidatePassword. The room
                            // lookup runs first even when the own-room branch wins.
                            CloudMeetingRoom room = AppUIState.getIntance().cloudMeetingRooms?.Where(r => r.meetingNumber.Equals(number))?.FirstOrDefault();
                            if (mMyCloudMeetingNumber.Equals(number))
                            {
                                AppUIState.getIntance().MakeCall(info.callUrl, aCallMode, string.Empty, sLiveId, password:
                                AppUIState.getIntance().CloudMeetingRoom.password, number: info.number);
                            }
                            else if (room != null)
                            {
                                AppUIState.getIntance().MakeCall(info.callUrl, aCallMode, string.Empty, sLiveId, password: room.password, number: info.number);
                            }
                            else if (!string.IsNullOrEmpty(AppUIState.getIntance().ScheduledPassword))
                            {
                                AppUIState.getIntance().MakeCall(info.callUrl, aCallMode, string.Empty, sLiveId, password: AppUIState.getIntance().ScheduledPassword, number: info.number);

                            }
                            else
                            {
                                AppUIState.getIntance().onValidatePassword(AppUIState.getIntance().SelectedDevice, info.callUrl);
                            }
                        }
                    }
                }
                else
                {
                    // A null numberType or "UNKNOWN" is treated like a failed lookup and triggers
                    // the same error tip and timed reset.
                    log.Error("onCallUrlInfo numberType: " + info.numberType + " is error");
                    CallState = UserCallState.CAllStateFailToGetUrl;
                }
            }
        }

        /// <summary>
        /// Default avatar for incoming calls; SetDefaultIncomingImage replaces it per number type,
        /// and null assignments are ignored.
        /// </summary>
        BitmapImage mIncomingDeviceImage = (BitmapImage)Application.Current.FindResource("imageDefaulContact104");
        public BitmapImage IncomingDeviceImage
        {
            get
            {
                return mIncomingDeviceImage;
            }
            set
            {
                if (value != null)
                {
                    mIncomingDeviceImage = value;
                    RaisePropertyChanged("IncomingDeviceImage");
                }
            }
        }

        string mIncomingDeviceName = string.Empty;
        public string IncomingDeviceName
        {
            get
            {
                return mIncomingDeviceName;
            }
            set
            {
                if (value != null)
                {
                    mIncomingDeviceName = value;
                    RaisePropertyChanged("IncomingDeviceName");
                }
            }
        }

        ClientConfigs mClientConfigs = new ClientConfigs();
        /// <summary>
        /// Replaced without change notification; null is ignored, so the property always returns a
        /// configuration object.
        /// </summary>
        public ClientConfigs ClientConfigs
        {
            get
            {
                return mClientConfigs;
            }
            set
            {
                if (value != null)
                {
                    mClientConfigs = value;
                }
            }
        }

        bool mRecordSettingVisible = true;
        public bool RecordSettingVisible
        {
            get
            {
                return mRecordSettingVisible;
            }
            set
            {
                mRecordSettingVisible = value;
                RaisePropertyChanged("RecordSettingVisible");
            }
        }

        private bool mShowLive = true;
        public bool ShowLive
        {
            get
            {
                return mShowLive;
            }
            set
            {
                mShowLive = value;
                RaisePropertyChanged("ShowLive");
            }
        }

        Visibility showServerAddressBorder = Visibility.Visible;

        public Visibility ShowServerAddressBorder
        {
            get
            {
                return showServerAddressBorder;
            }
            set
            {
                showServerAddressBorder = value;
                RaisePropertyChanged("ShowServerAddressBorder");
            }
        }

        bool mShowFeedbackServiceitem = true;
        public bool ShowFeedbackServiceItem
        {
            get
            {
                return mShowFeedbackServiceitem;
            }
            set
            {
                mShowFeedbackServiceitem = value;
                RaisePropertyChanged("ShowFeedbackServiceItem");
            }

        }

        private Visibility mShowServerAddress = Visibility.Visible;
        public Visibility ShowServerAddress
        {
            get
            {
                return mShowServerAddress;
            }
            set
            {
                mShowServerAddress = value;
                RaisePropertyChanged("ShowServerAddress");
            }
        }

        Visibility validateEmail = Visibility.Visible;
        /// <summary>
        /// Also resizes the email text box: 624 when the validate control is hidden and 514 when it
        /// is shown. The starting width of 469 applies only until this setter first runs.
        /// </summary>
        public Visibility ShowValidateEmail
        {
            get
            {
                return validateEmail;
            }
            set
            {
                validateEmail = value;
                RaisePropertyChanged("ShowValidateEmail");
                if (validateEmail == Visibility.Collapsed)
                {
                    EMailInputtextWidth = 624;
                }
                else
                {
                    EMailInputtextWidth = 514;
                }
            }
        }

        double eMailtextWidth = 469;

        public double EMailInputtextWidth
        {
            get
            {
                return eMailtextWidth;
            }
            set
            {
                eMailtextWidth = value;
                RaisePropertyChanged("EMailInputtextWidth");
            }
        }

        Visibility mShow400Number = Visibility.Visible;
        /// <summary>
        /// For the renledex, Welratix and melmerix keys the getter forces Collapsed and stores it,
        /// so assigning Visible for those keys is overridden on the next read even though the
        /// setter still notifies.
        /// </summary>
        public Visibility Show400number
        {
            get
            {
                if (VersionUtil.CustomerizedKey.Equals("renledex"))
                {
                    mShow400Number = Visibility.Collapsed;
                }
                else if(VersionUtil.CustomerizedKey.Equals("Welratix") || VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    mShow400Number = Visibility.Collapsed;
                }
                return mShow400Number;
            }
            set
            {
                mShow400Number = value;
                RaisePropertyChanged("Show400number");
            }
        }

        private bool mShowShareCenter;
        public bool ShowShareCenter
        {
            get
            {
                return mShowShareCenter;
            }
            set
            {
                mShowShareCenter = value;
                RaisePropertyChanged("ShowShareCenter");
            }
        }
      
        private bool mShowShareScreen = true;
        public bool ShowShareScreen
        {
            get
            {
                return mShowShareScreen;
            }
            set
            {
                mShowShareScreen = value;
                RaisePropertyChanged("ShowShareScreen");
            }
        }

        /// <summary>
        /// ShowRecordInCall and ShowWhiteboard store their values without raising change
        /// notifications, so bound views pick up new values only when the binding re-reads them.
        /// </summary>
        private bool mShowRecordInCall = false;
        public bool ShowRecordInCall
        {
            get
            {
                return mShowRecordInCall;
            }
            set
            {
                mShowRecordInCall = value;
            }
        }

        private bool mShowWhiteboard = false;
        public bool ShowWhiteboard
        {
            get
            {
                return mShowWhiteboard;
            }
            set
            {
                mShowWhiteboard = value;
            }
        }

        Visibility mShowRecordTip = Visibility.Visible;
        public Visibility ShowRecordTip
        {
            get
            {
                return mShowRecordTip;
            }
            set
            {
            }
        }

        /// <summary>
        /// The setter stores the negation of the value assigned, so assigning true makes
        /// EnableChangeName read false. EnableChangePassword and EnableChangeMail below follow the
        /// same inversion.
        /// </summary>
        private bool mEnableChangeName = true;
        public bool EnableChangeName
        {
            get
            {
                return mEnableChangeName;
            }
            set
            {
                mEnableChangeName = !value;
                RaisePropertyChanged("EnableChangeName");
            }
        }

        private bool mEnableChangePassword = true;
        public bool EnableChangePassword
        {
            get
            {
                return mEnableChangePassword;
            }
            set
            {
                mEnableChangePassword = !value;
                RaisePropertyChanged("EnableChangePassword");
            }
        }

        private bool mEnableChangeMail = true;
        public bool EnableChangeMail
        {
            get
            {
                return mEnableChangeMail;
            }
            set
            {
                mEnableChangeMail = !value;
                RaisePropertyChanged("EnableChangeMail");
            }
        }

        // 开启
        bool mEnableHrRecord = false;
        /// <summary>
        /// Visibility and checked state of the HRECORD option, changed through EnableHrRecord.
        /// </summary>
        Visibility mHRECORD_Visible = Visibility.Collapsed;
        bool mHRECORD_Checked = false;
        /// <summary>
        /// Switching on only shows the HRECORD option. Switching off hides and unchecks it, then
        /// calls SetCloudMeetingConfig on the page registered through
        /// registerCloudMeetingSettingPage, if there is one.
        /// </summary>
        public bool EnableHrRecord
        {
            get { return mEnableHrRecord; }
            set
            {
                mEnableHrRecord = value;
                HRECORD_Visible = Visibility.Visible;
                if (!value)
                {
                    HRECORD_Visible = Visibility.Collapsed;
                    HRECORD_Checked = false;
                    page?.SetCloudMeetingConfig();
                }
                RaisePropertyChanged("EnableHrRecord");
            }
        }

        public Visibility HRECORD_Visible
        {
            get { return mHRECORD_Visible; }
            set
            {
                mHRECORD_Visible = value;
                RaisePropertyChanged("HRECORD_Visible");
            }
        }

        public bool HRECORD_Checked
        {
            get { return mHRECORD_Checked; }
            set
            {
                mHRECORD_Checked = value;
                RaisePropertyChanged("HRECORD_Checked");
            }
        }


        /// <summary>
        /// This and the next three recording visibilities start collapsed and are set from the
        /// permanent room's configDisplays in onCloudMeetingListChanged.
        /// </summary>
        Visibility allowMulRecord = Visibility.Collapsed;

        public Visibility ShowAllowMultipleRecord
        {
            get
            {
                return allowMulRecord;
            }
            set
            {
                allowMulRecord = value;
                RaisePropertyChanged("ShowAllowMultipleRecord");
            }
        }

        Visibility sepRecord = Visibility.Collapsed;
        public Visibility AllSeparateRecord
        {
            get
            {
                return sepRecord;
            }
            set
            {
                sepRecord = value;
                RaisePropertyChanged("AllSeparateRecord");
            }
        }

        Visibility audioSepRecord = Visibility.Collapsed;
        public Visibility AllAudioSeparateRecord
        {
            get
            {
                return audioSepRecord;
            }
            set
            {
                audioSepRecord = value;
                RaisePropertyChanged("AllAudioSeparateRecord");
            }
        }

        Visibility forceRecord = Visibility.Collapsed;
        public Visibility ShowForceRecord
        {
            get
            {
                return forceRecord;
            }
            set
            {
                forceRecord = value;
                RaisePropertyChanged("ShowForceRecord");
            }
        }

        private bool mEnableCreateLive = true;
        public bool EnableCreateLive
        {
            get
            {
                return mEnableCreateLive;
            }
            set
            {
                mEnableCreateLive = value;
                RaisePropertyChanged("EnableCreateLive");
            }
        }

        private bool mEnableCreateMeeting = true;
        public bool EnableCreateMeeting
        {
            get
            {
                return mEnableCreateMeeting;
            }
            set
            {
                mEnableCreateMeeting = value;
                RaisePropertyChanged("EnableCreateMeeting");
            }
        }

        private bool mEnableWindowSizeFollowup = true;
        public bool EnableWindowSizeFollowup
        {
            get
            {
                return mEnableWindowSizeFollowup;
            }
            set
            {
                mEnableWindowSizeFollowup = value;
                RaisePropertyChanged("EnableWindowSizeFollowup");
            }
        }

        private bool mShowImageShare = false;
        public bool ShowImageShare
        {
            get
            {
                return mShowImageShare;
            }
            set
            {
                mShowImageShare = value;
                RaisePropertyChanged("ShowImageShare");
            }
        }

        private bool mShowJoinMeeting = true;
        public bool ShowJoinMeeting
        {
            get
            {
                return mShowJoinMeeting;
            }
            set
            {
                mShowJoinMeeting = value;
                RaisePropertyChanged("ShowJoinMeeting");
            }
        }

        private bool mShowInviteMeeting = true;
        public bool ShowInviteMeeting
        {
            get
            {
                return mShowInviteMeeting;
            }
            set
            {
                // For PriteTo the invite entry keeps its initial value, and sets are ignored.
                if (VersionUtil.CustomerizedKey.Equals(VersionUtil.PriteToCustomizedName))
                {
                }
                else
                {
                    mShowInviteMeeting = value;
                    RaisePropertyChanged("ShowInviteMeeting");
                }

            }
        }

        private bool mShowHostMeeting = true;
        public bool ShowHostMeeting
        {
            get
            {
                return mShowHostMeeting;
            }
            set
            {
                mShowHostMeeting = value;
                RaisePropertyChanged("ShowHostMeeting");
            }
        }
        private bool mShowScheduleMeeting = true;
        public bool ShowScheduleMeeting
        {
            get
            {
                return mShowScheduleMeeting;
            }
            set
            {
                // For PriteTo the schedule entry keeps its initial value, and sets are ignored.
                if (VersionUtil.CustomerizedKey.Equals(VersionUtil.PriteToCustomizedName))
                {
                }
                else
                {
                    mShowScheduleMeeting = value;
                    RaisePropertyChanged("ShowScheduleMeeting");
                }
            }
        }

        private bool mShowCalendar = true;
        public bool ShowCalendar
        {
            get
            {
                return mShowCalendar;
            }
            set
            {
                mShowCalendar = value;
                RaisePropertyChanged("ShowCalendar");
            }
        }

        

        private bool mShowInviteCall = true;
        public bool ShowInviteCall
        {
            get
            {
                return mShowInviteCall;
            }
            set
            {
                mShowInviteCall = value;
                RaisePropertyChanged("ShowInviteCall");
            }
        }

        private bool mShowUserName = true;
        public bool ShowUserName
        {
            get
            {
                return mShowUserName;
            }
            set
            {
                mShowUserName = value;
                RaisePropertyChanged("ShowUserName");
            }
        }

        private bool mShowPassword = true;
        public bool ShowPassword
        {
            get
            {
                return mShowPassword;
            }
            set
            {
                mShowPassword = value;
                RaisePropertyChanged("ShowPassword");
            }
        }

        private bool mShowMailbox = true;
        public bool ShowMailbox
        {
            get
            {
                return mShowMailbox;
            }
            set
            {
                mShowMailbox = value;
                RaisePropertyChanged("ShowMailbox");
            }
        }

        /// <summary>
        /// Null until registerCloudMeetingSettingPage is called; EnableHrRecord uses the
        /// null-conditional operator, so turning recording off before registration only skips the
        /// page update.
        /// </summary>
        private SettingsCloudMeetingPage page;

        public void registerCloudMeetingSettingPage(SettingsCloudMeetingPage p)
        {
            page = p;
        }

        /// <summary>
        /// Overwritten by onCallUrlInfo with the type that analysisDeviceType reports for the
        /// dialed number.
        /// </summary>
        public EDeviceType DeviceType = EDeviceType.EDTGalvelio;

        public CallInfoPureManaged CallInfo { get; set; } = new CallInfoPureManaged();

        /// <summary>
        /// Maps the numberType string to a placeholder avatar. Comparisons are case-sensitive, and
        /// "APP", any unlisted value and null all get the default contact image; putting the
        /// constant first keeps a null numberType from throwing.
        /// </summary>
        public void SetDefaultIncomingImage(string numberType = "APP")
        {
            if ("GALVELIO".Equals(numberType))
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageGalvelioBG");
            }
            else if ("CONFERENCE".Equals(numberType))
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulConference");
            }
            else if ("H323".Equals(numberType))
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageH323BG");
            }
            else if ("BRUCE".Equals(numberType))
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageBruceBG");
            }
            else if ("TVBOX".Equals(numberType))
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageTvboxBG");
            }
            else if ("APP".Equals(numberType))
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulContact104");
            }
            else
            {
                IncomingDeviceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulContact104");
            }
        }

        /// <summary>
        /// On success, opens the incoming-call window with true when a call is already active. The
        /// session's display name wins over the looked-up one, the placeholder follows numberType,
        /// and the avatar URL goes to SetRemoteHeaderImage. A failure is only logged, and no window
        /// opens.
        /// </summary>
        public void onIncomingCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            if (result != RestAPIResults.SUCCESS || urlInfo == null)
            {
                log.Info("onIncomingCallUrlInfo urlInfo is null or restApiResult is error : " + result);
            }
            else
            {
                if (GetInstance().ActiveCallSession != null)
                    AppUIState.getIntance().OpenIncomingCallWindow(true);
                else
                    AppUIState.getIntance().OpenIncomingCallWindow(false);

                IncomingDeviceName = string.IsNullOrEmpty(IncomingCallSession?.CallDisplayName) ? urlInfo.displayName : IncomingCallSession?.CallDisplayName;
                SetDefaultIncomingImage(urlInfo.numberType);
                AppUIState.getIntance().SetRemoteHeaderImage(urlInfo.avatar);
            }
        }

        /// <summary>
        /// Answers only when the incoming session has call info and an index other than -1;
        /// anything else is logged as an invalid call index.
        /// </summary>
        private void AnswerIncomingCallExecute()
        {
            log.Info("AnswerIncomingCallExecute");
            var session = this.IncomingCallSession;
            if (session != null && session.mCallInfoManaged != null && session.mCallIndex != -1)
            {
                AppUIState.getIntance().AnswerCall(session, true);
            }
            else
            {
                log.Warn("AnswerIncomingCallExecute invalid callIndex ");
            }
        }

        bool CanAnswerIncomingCall()
        {
            return true;
        }

        public ICommand AnswerIncomingCall
        {
            get { return new RelayCommand(AnswerIncomingCallExecute, CanAnswerIncomingCall); }
        }

        /// <summary>
        /// Unlike answering, rejecting does not require mCallInfoManaged; without it, null URI and
        /// append values are passed to RejectCall.
        /// </summary>
        public void DropIncomingCallExecute()
        {
            log.Info("DropIncomingCallExecute");
            var session = this.IncomingCallSession;
            if (session != null && session.mCallIndex != -1)
            {
                AppUIState.getIntance().RejectCall(session.mCallIndex, session?.mCallInfoManaged?.remoteURI, session?.mCallInfoManaged?.append, true);
            }
            else
            {
                log.Warn("DropIncomingCallExecute invalid callIndex ");
            }
        }

        bool CanDropIncomingCall()
        {
            return true;
        }

        public ICommand DropIncomingCall
        {
            get { return new RelayCommand(DropIncomingCallExecute, CanDropIncomingCall); }
        }

        /// <summary>
        /// Plain public fields with no notification. onIncomingCallUrlInfo reads ActiveCallSession
        /// to choose the window mode, and the incoming-call commands read IncomingCallSession.
        /// </summary>
        public CallSession ActiveCallSession = null;
        public CallSession IncomingCallSession = null;

        //各个页面按钮可用性
        private bool showFaceDetect = false;
        /// <summary>
        /// An equal value returns early. Otherwise the face-detect button on CallSessionVM is shown
        /// or collapsed, and no notification is raised for this property.
        /// </summary>
        public bool ShowFaceDetect
        {
            get
            {
                return this.showFaceDetect;
            }
            set
            {
                if (this.showFaceDetect == value)
                    return;
                this.showFaceDetect = value;
                //是否展示智能识别按钮
                if (this.showFaceDetect)
                {
                    ViewModelLocator.Instance.CallSessionVM.BtnFaceDetectVisible = Visibility.Visible;
                }
                else
                {
                    ViewModelLocator.Instance.CallSessionVM.BtnFaceDetectVisible = Visibility.Collapsed;
                }
            }
        }

        //软会议版本号
        string softwareCloudVersion = string.Empty;
        public string SoftWareVersion
        {
            get
            {
                return softwareCloudVersion;
            }
            set
            {
                softwareCloudVersion = value;
                RaisePropertyChanged("SoftWareVersion");
            }
        }

        #region 销毁相关stuff
        private string clientIm = string.Empty;
        private string webServerUrl = string.Empty;

        /// <summary>
        /// ClientIm and WebServerUrl ignore null, so both stay non-null strings; neither raises a
        /// change notification.
        /// </summary>
        public string ClientIm
        {
            get
            {
                return clientIm;
            }
            set
            {
                if (value != null)
                    clientIm = value;
            }
        }

        /// <summary>
        /// 门户地址
        /// </summary>
        public string WebServerUrl
        {
            get
            {
                return webServerUrl;
            }
            set
            {
                if (value != null)
                    webServerUrl = value;
            }
        }
        #endregion

        /// <summary>
        /// Returns the call state to CallStateInit, which stops any failure timer. It marks the
        /// server as connected, which hides the disconnected tip, and clears the meeting number.
        /// ClearDataManagerData then drops the history, selection, schedule and join number without
        /// notifications.
        /// </summary>
        private void reset()
        {
            CallState = UserCallState.CallStateInit;
            ServerConnected = true;
            MyCloudMeetingNumber = String.Empty;

            ClearDataManagerData();
        }


        /// <summary>
        /// Face user info is keyed by AiUserInfoResponse.userId, filled by UpdateAiUserInfo and
        /// read by FindAiUserInfo; mAiParam keeps only the latest parameters for each participant
        /// id.
        /// </summary>
        public Dictionary<int, AiUserInfoResponse> mAiUserInfo = new Dictionary<int, AiUserInfoResponse>();
        public Dictionary<uint, AIParamManaged> mAiParam = new Dictionary<uint, AIParamManaged>();
        List<AiDisplayPopWin> expiredPops = new List<AiDisplayPopWin>();
        /// <summary>
        /// Each call ages every shown popup by one. Because expire is post-decremented, a popup at
        /// 0 expires now, and one at 2 survives two calls and expires on the third. Expired popups
        /// go back to expire 3 and pid -1, are hidden and move to the hidden list. Removal waits
        /// for the second loop, since removing while indexing forward would skip the next popup.
        /// </summary>
        public void CheckAiParamExpire()
        {
            // expiredPops is a reused field, so this method must not be re-entered while it runs.
            // It is cleared on every call.
            expiredPops.Clear();
            for (var i = 0; i < ViewModelLocator.Instance.CallSessionVM.mCurShowAiDisplayPopList.Count; i++)
            {
                var r = ViewModelLocator.Instance.CallSessionVM.mCurShowAiDisplayPopList[i];
                if (r.expire-- <= 0)
                {
                    r.expire = 3;
                    r.pid = -1;
                    r.FaceAreaPostion = null;
                    r.Hide();
                    expiredPops.Add(r);
                    ViewModelLocator.Instance.CallSessionVM.mCurHideAiDisplayPop.Add(r);
                }
            }
            foreach (var r in expiredPops)
            {
                ViewModelLocator.Instance.CallSessionVM.mCurShowAiDisplayPopList.Remove(r);
            }
        }

        // 当远端取消共享屏幕，需要调用该函数, 否则引发智能识别窗口消失问题
        public void ClearAiPopWindow(uint pid)
        {
            // Only the first popup showing this pid is released, with the same reset values as in
            // CheckAiParamExpire, and it is moved straight to the hidden list.
            var r = ViewModelLocator.Instance.CallSessionVM.mCurShowAiDisplayPopList.Where(w => w.pid == pid).FirstOrDefault();
            if (r != null)
            {
                r.expire = 3;
                r.pid = -1;
                r.FaceAreaPostion = null;
                r.Hide();
                ViewModelLocator.Instance.CallSessionVM.mCurHideAiDisplayPop.Add(r);
                ViewModelLocator.Instance.CallSessionVM.mCurShowAiDisplayPopList.Remove(r);
            }
        }

        /// <summary>
        /// Stores the newest parameters per participant, replacing older ones. Each face with a
        /// known id whose user info is missing or flagged needUpdate triggers a fetch, so the same
        /// face can be requested again by later updates until UpdateAiUserInfo stores it.
        /// CallSessionVM is then refreshed with the new parameters.
        /// </summary>
        public void UpdateAiParam(AIParamManaged info)
        {
            if (info == null)
                return;

            mAiParam[info.participantId] = info;

            foreach (var r in info.positionVec)
            {

                if (r.faceId != -1)
                {
                    var user = FindAiUserInfo(r.faceId);
                    if (user == null || user.needUpdate)
                    {
                        GalvelioServiceFactory.getGalvelioService().restGetAiUserInfo(r.faceId);
                        // The continue only moves to the next face; the loop still ends with the
                        // CallSessionVM update.
                        continue;
                    }
                }
            }

            ViewModelLocator.Instance.CallSessionVM.UpdateAllAiUserInfo(info);
        }

        /// <summary>
        /// v2.7 返回自己选看的非自己的PID
        /// </summary>
        public List<int> AiFaceDetecedPidList { get; set; }
        /// <summary>
        /// Relies on CallSessionVM.UpdateFaceDetectdPids to refresh AiFaceDetecedPidList before it
        /// is returned; callers receive the stored list object itself.
        /// </summary>
        public List<int> GetFaceDetectPids()
        {
            ViewModelLocator.Instance.CallSessionVM.UpdateFaceDetectdPids();
            return this.AiFaceDetecedPidList;
        }

        public bool CallLayoutAiOn
        {
            get
            {
                return ViewModelLocator.Instance.CallSessionVM.mCallLayoutAiOn;
            }
        }



        /// <summary>
        /// Returns null for an id that has not been stored yet, which UpdateAiParam treats as a
        /// reason to fetch it; FindAiParam behaves the same for participant ids.
        /// </summary>
        public AiUserInfoResponse FindAiUserInfo(int userId)
        {
            if (mAiUserInfo.ContainsKey(userId))
            {
                return mAiUserInfo[userId];
            }
            return null;
        }

        public AIParamManaged FindAiParam(uint pid)
        {
            if (mAiParam.ContainsKey(pid))
            {
                return mAiParam[pid];
            }
            return null;
        }

        /// <summary>
        /// The latest response for a user id replaces any earlier one; null is ignored.
        /// </summary>
        public void UpdateAiUserInfo(AiUserInfoResponse info)
        {
            if (info == null)
                return;
            mAiUserInfo[info.userId] = info;
        }



        private string whiteBoardOwnerName = string.Empty;

        public string WhiteBoardownerName
        {
            get
            {
                return whiteBoardOwnerName;
            }
            set
            {
                if (value != null && !value.Equals(whiteBoardOwnerName))
                {
                    whiteBoardOwnerName = value;
                    RaisePropertyChanged("WhiteBoardownerName");
                }
            }
        }

        /// <summary>
        /// Runs StringEncoding detection over the raw JSON, writes the decoded text back into
        /// info.data and parses it. ownerName is decoded again when detection reports an encoding
        /// other than Encoding.Default. Any failure, including a null info, is logged, and
        /// WhiteBoardownerName stays unchanged.
        /// </summary>
        internal void onWhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            try
            {
                //判断当前字符内容是否存在unicode问题
                string UnicodeJson = string.Empty;
                StringEncoding.DetectStringEncoding(info.data, out UnicodeJson, 1000);
                log.Info("onWhiteboardStateChanged  WhiteboardStateInfoManaged data json data : " + UnicodeJson);
                info.data = UnicodeJson;

                WhiteboardUrlData urldata = JsonUtil.toObject(info.data, typeof(WhiteboardUrlData)) as WhiteboardUrlData;
                if (urldata != null)
                {
                    if (!string.IsNullOrEmpty(urldata.ownerName))
                    {
                        //乱码处理
                        string decodedOwnerName = string.Empty;
                        Encoding ownerNameEncoding = StringEncoding.DetectStringEncoding(urldata.ownerName, out decodedOwnerName, 1000);
                        if (ownerNameEncoding != Encoding.Default)
                        {
                            urldata.ownerName = decodedOwnerName;
                        }
                        WhiteBoardownerName = urldata.ownerName;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("onWhiteboardStateChanged error,reason:" + ex);
            }
        }

        private Visibility showModify = Visibility.Visible;
        public Visibility ShowModifyPasswords
        {
            get
            {
                return showModify;
            }
            set
            {
                showModify = value;
                RaisePropertyChanged("ShowModifyPasswords");
            }
        }

        /// <summary>
        /// Meeting-share details bound to invitation views. password and displayName accept Base64
        /// and keep the decoded text, and HWPassword keeps a labelled copy of the decoded password.
        /// </summary>
        public class ShareConfInfo : ObservableObject
        {
            string _number;
            string _password;
            string mHWPassword;
            string _shareUrl;
            string _inviteUrl;
            string _invokSchema;
            string _displayName;
            string _linkNumber;
            string _pstnNumber;
            string _voiceNumber;
            public string number {
                get { return _number; }
                set {
                    _number = value;
                    RaisePropertyChanged("number");
                }
            }
            /// <summary>
            /// HWPassword is always updated first. A non-empty Base64 value stores its decoded text
            /// here and notifies; an empty or non-Base64 value leaves password unchanged and raises
            /// no notification for it.
            /// </summary>
            public string password {
                get { return _password; }
                set {
                    HWPassword = value;
                    if (!string.IsNullOrEmpty(value))
                    {
                        if (AppUtils.IsBase64Formatted(value))
                        {
                            HWPassword = value;
                            _password = AppUtils.Base64ToString(value);
                            RaisePropertyChanged("password");
                        }
                    }
                }
            }
            /// <summary>
            /// Base64 input is decoded and stored behind the fixed label prefix; any other input,
            /// empty included, is stored as given. The notification is raised in every case.
            /// </summary>
            public string HWPassword {
                get { return mHWPassword; }
                set
                {
                    mHWPassword = value;
                    if (!string.IsNullOrEmpty(value))
                    {
                        if (AppUtils.IsBase64Formatted(value))
                        {
                            var DecPassword = AppUtils.Base64ToString(value);
                            mHWPassword = "入会密码:" + DecPassword;

                        }
                    }

                    RaisePropertyChanged("HWPassword");

                }
            }
            public string shareUrl {
                get { return _shareUrl; }
                set {
                    _shareUrl = value;
                    RaisePropertyChanged("shareUrl");
                }
            }
            public string inviteUrl {
                get { return _inviteUrl; }
                set {
                    _inviteUrl = value;
                    RaisePropertyChanged("inviteUrl");
                }
            }
            public string invokSchema {
                get { return _invokSchema; }
                set {
                    _invokSchema = value;
                    RaisePropertyChanged("invokSchema");
                }
            }
            /// <summary>
            /// Base64 input is stored decoded and anything else as given, so bound views always see
            /// readable text.
            /// </summary>
            public string displayName {
                get { return _displayName; }
                set {

                    if (!string.IsNullOrEmpty(value) && AppUtils.IsBase64Formatted(value))
                    {
                        _displayName = AppUtils.Base64ToString(value);
                    }
                    else
                    {
                        _displayName = value;
                    }

                    RaisePropertyChanged("displayName");
                }
            }
            public string linkNumber {
                get { return _linkNumber; }
                set {
                    _linkNumber = value;
                    RaisePropertyChanged("linkNumber");
                }
            }
            public string pstnNumber {
                get { return _pstnNumber; }
                set {
                    _pstnNumber = value;
                    RaisePropertyChanged("pstnNumber");
                }
            }
            public string voiceNumber {
                get { return _voiceNumber; }
                set {
                    _voiceNumber = value;
                    RaisePropertyChanged("voiceNumber");
                }
            }
        }

        private ObservableCollection<CallHistoryData> callhistory = new ObservableCollection<CallHistoryData>();

        /// <summary>
        /// Stores and notifies first, then queues a per-entry pass on the dispatcher: portrait
        /// fetch, date text and special-number handling. callTime is milliseconds since the Unix
        /// epoch in local time; today shows the short time, yesterday a resource text, and older
        /// entries "MM/dd" in EN or a month-day form otherwise.
        /// </summary>
        public ObservableCollection<CallHistoryData> CallHistoryInfo
        {
            get
            {
                return callhistory;
            }
            set
            {

                callhistory = value;
                RaisePropertyChanged("CallHistoryInfo");
                var start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {

                    // The queued lambda reads the field when it runs, so a collection replaced or
                    // cleared by ClearDataManagerData before then is what gets processed, and null
                    // is skipped.
                    if (callhistory != null)
                    {
                        foreach (var r in callhistory)
                        {

                            r.PeoplePicture = PortraitJH.getInstance().getPortait(r.avatar, r.id, onUserIamgeDownloadCompleted, true);
                            var d = start.AddMilliseconds(r.callTime).ToLocalTime();
                            if (d.Date == DateTime.Today)
                            {
                                r.DateTime = d.ToShortTimeString();
                            }
                            else if (d.Date == DateTime.Today.AddDays(-1))
                            {
                                r.DateTime = (string)Application.Current.TryFindResource("Yesterday");
                            }
                            else
                            {
                                if (AppUtils.slanguage.Equals("EN"))
                                {
                                    r.DateTime = d.ToString("MM'/'dd");
                                }
                                else
                                {
                                    r.DateTime = d.ToString("M月dd日");
                                }
                            }

                            // Numbers 188188 and 288288 may be hidden. Custom apps follow
                            // IsCallRecord188Visible and always continue, so those entries keep
                            // the fetched portrait. Other installs hide them outside the default
                            // partition; otherwise they get the fixed avatars below.
                            if (!string.IsNullOrEmpty(r.number))
                            {
                                if (CustomAppControl.GetInstance().IsCustomApp())
                                {
                                    if (r.number.Equals("188188") || r.number.Equals("288288"))
                                    {
                                        r.HistoryVisiablity = CustomAppControl.GetInstance().IsCallRecord188Visible();
                                        continue;
                                    }
                                }
                                else
                                {
                                    // 如果地址不属于默认分区则禁止显示视频客服入口
                                    if (!AppUIState.getIntance().AddressInfo.isInDefaultPartition)
                                    {
                                        if (r.number.Equals("188188") || r.number.Equals("288288"))
                                        {
                                            r.HistoryVisiablity = false;
                                            continue;
                                        }
                                    }
                                }

                                if (r.number.Equals("188188"))
                                {
                                    r.PeoplePicture = this.ImageAvatar188;
                                }
                                if (r.number.Equals("288288"))
                                {
                                    r.PeoplePicture = this.ImageAvatar288;
                                }
                                // The entry matching the user's cloud room also supplies the
                                // picture shown for that room, using the portrait assigned so far
                                // in this pass.
                                if (r.number == AppUIState.getIntance().CloudMeetingRoom?.meetingNumber)
                                {
                                    this.CloudMeetingPicture = r.PeoplePicture;
                                }
                            }

                        }
                    }
                }));

            }
        }
        CallHistoryData selectitem = null;

        private string mJoinmeetingNumber = string.Empty;
        public string JoinMeetingNumber
        {
            get
            {
                return mJoinmeetingNumber;
            }
            set
            {
                mJoinmeetingNumber = value;
                RaisePropertyChanged("JoinMeetingNumber");
            }
        }

        /// <summary>
        /// Selecting an entry copies its number into JoinMeetingNumber; clearing the selection
        /// leaves that number unchanged.
        /// </summary>
        public CallHistoryData SelectHistory
        {
            get
            {
                return selectitem;
            }
            set
            {
                selectitem = value;
                RaisePropertyChanged("SelectHistory");
                if(selectitem != null)
                {
                    JoinMeetingNumber = selectitem.number;
                }
            }
        }

        /// <summary>
        /// Filters the history on the dispatcher by substring, case-sensitively. Empty text shows
        /// every entry except the special numbers, which follow the same rules as in
        /// CallHistoryInfo. Otherwise entries whose name and number both lack the text are hidden
        /// and entries where either contains it are shown. Entries with a null name or number that
        /// do not match keep their previous visibility.
        /// </summary>
        public void CheckContains(string tempNumber)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // After logout the history is null and there is nothing to filter.
                if (CallHistoryInfo == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(tempNumber))
                {
                    foreach (var r in CallHistoryInfo)
                    {
                        if (r.number.Equals("188188") || r.number.Equals("288288"))
                        {
                            if (CustomAppControl.GetInstance().IsCustomApp())
                            {
                                r.HistoryVisiablity = CustomAppControl.GetInstance().IsCallRecord188Visible();
                                continue;
                            }
                            else
                            {
                                // 如果地址不属于默认分区则禁止显示视频客服入口
                                if (!AppUIState.getIntance().AddressInfo.isInDefaultPartition)
                                {
                                    r.HistoryVisiablity = false;
                                    continue;
                                }
                            }
                        }
                        r.HistoryVisiablity = true;

                    }

                }
                else
                {

                    var w = CallHistoryInfo.Where(r => r.displayName != null && !r.displayName.Contains(tempNumber) && r.number != null && !r.number.Contains(tempNumber)).ToList();
                    foreach (var r in w)
                    {
                        r.HistoryVisiablity = false;
                    }

                    var h = CallHistoryInfo.Where(r => (r.displayName?.Contains(tempNumber) == true || r.number?.Contains(tempNumber) == true)).ToList();

                    foreach (var r in h)
                    {
                        r.HistoryVisiablity = true;
                    }
                }

            }));

        }

        /// <summary>
        /// Marks the next dial as audio-video before handing the number to PrepareToMakeCall.
        /// </summary>
        public void JoinMeeting(string number)
        {
            AppUIState.getIntance().CallType = UIDialType.AudioVideo;
            AppUIState.getIntance().PrepareToMakeCall(number, false, true);
        }

        /// <summary>
        /// Overload used for history portraits. BeginInvoke queues the decode and lookup without
        /// blocking the caller, unlike the two-argument profile callback.
        /// </summary>
        private void onUserIamgeDownloadCompleted(string url, string id, string localFileName)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                BitmapImage image = decodeImage(localFileName);
                setUserPortrait(url, id, image);
            }));
        }

        /// <summary>
        /// Matching falls back in three steps: same avatar URL and id, then same URL on an entry
        /// without an id, then the same id alone. Only the first match gets the image, and a null
        /// history leaves w null, so nothing happens.
        /// </summary>
        private void setUserPortrait(string url, string id, BitmapImage image)
        {
            var w = CallHistoryInfo?.Where(r => r.avatar?.Equals(url) == true && r.id?.Equals(id) == true)?.FirstOrDefault();

            if (w == null)
            {
                w = CallHistoryInfo?.Where(r => r.avatar?.Equals(url) == true && r.id == null)?.FirstOrDefault();

            }

            if (w == null)
            {
                w = CallHistoryInfo?.Where(r => r.id?.Equals(id) == true)?.FirstOrDefault();

            }


            if (w != null)
            {
                w.PeoplePicture = image;
            }
        }


        /// <summary>
        /// Parses the JSON history and moves the user's cloud-room entry to the front, creating one
        /// with a first-join button if none is found. For custom apps that hide them it drops
        /// 188188 and 288288. Replacing CallHistoryInfo then triggers the avatar and date pass. A
        /// created entry is inserted only when the room number is known.
        /// </summary>
        public void onUpdateCallhistory(object resp)
        {
            if (resp != null)
            {
                lstHistroy = (List<CallHistoryData>)JsonUtil.toObject((string)resp, typeof(List<CallHistoryData>));
                if (lstHistroy != null)
                {
                    var roomEntry = lstHistroy.Where(r => r.number == AppUIState.getIntance().CloudMeetingRoom?.meetingNumber)?.FirstOrDefault();
                    if (roomEntry != null)
                    {
                        lstHistroy.Remove(roomEntry);
                    }
                    else
                    {
                        roomEntry = new CallHistoryData();
                        roomEntry.number = AppUIState.getIntance().CloudMeetingRoom?.meetingNumber;
                        roomEntry.displayName = AppUIState.getIntance().CloudMeetingRoom?.displayName;
                        roomEntry.ShowFirstJoinButton = true;
                    }
                    if (CustomAppControl.GetInstance().IsCustomApp())
                    {
                        if (!CustomAppControl.GetInstance().IsCallRecord188Visible())
                        {
                            var CallRecord188 = lstHistroy.Where(r => r.number.Equals("188188"))?.FirstOrDefault();
                            if (CallRecord188 != null)
                            {
                                lstHistroy.Remove(CallRecord188);
                            }
                            var CallRecord288 = lstHistroy.Where(r => r.number.Equals("288288"))?.FirstOrDefault();
                            if (CallRecord288 != null)
                            {
                                lstHistroy.Remove(CallRecord288);
                            }
                        }
                    }
                    roomEntry.IsMeetingRoomOwner = true;
                    if (roomEntry.number != null)
                    {
                        lstHistroy.Insert(0, roomEntry);
                    }
                    CallHistoryInfo= new ObservableCollection<CallHistoryData>(lstHistroy);
                }
            }
        }

        /// <summary>
        /// Holds the last parsed list. CallHistoryInfo wraps a new ObservableCollection built from
        /// its items, so later edits to this list do not reach the view.
        /// </summary>
        List<CallHistoryData> lstHistroy = new List<CallHistoryData>();

        bool popIsopen = false;
        public bool PopisOpend
        {
            get
            {
                return popIsopen;
            }
            set
            {
                popIsopen = value;
                RaisePropertyChanged("PopisOpend");

            }
        }

        Visibility showNetserverConnected = Visibility.Collapsed;

        /// <summary>
        /// Routes the tip to the page-level property for the current main-window page. Conferences
        /// and settings use the secondary tip, contacts and folders the first-level tip, and the
        /// business page and others neither. The stored value is updated in every case.
        /// </summary>
        public Visibility ShowNetserverconnectedTip
        {
            get
            {
                return showNetserverConnected;
            }
            set
            {
                switch (AppUIState.getIntance().MainWindowLabel)
                {
                    case MainWindowRoute.ConferencesPage:
                    case MainWindowRoute.SettingsPage:
                        this.SecondaryPageNetserverStatus = value;
                        break;
                    case MainWindowRoute.ContactsPage:
                    case MainWindowRoute.FoldersPage:
                        this.FirstLevelPageNetserverStatus = value;
                        break;
                    case MainWindowRoute.BusinessPage:
                        break;
                    default:
                        break;
                }

                showNetserverConnected = value;
                RaisePropertyChanged("ShowNetserverconnectedTip");
            }
        }

        Visibility pageRouteNetserverStatus = Visibility.Collapsed;
        /// <summary>
        /// Showing the secondary tip collapses the first-level one, and the first-level setter does
        /// the reverse. Collapsing does not touch the other, so the pair can both be collapsed but
        /// never both visible through these setters.
        /// </summary>
        public Visibility SecondaryPageNetserverStatus
        {
            get
            {
                return pageRouteNetserverStatus;
            }
            set
            {
                pageRouteNetserverStatus = value;
                if (pageRouteNetserverStatus == Visibility.Visible)
                {
                    FirstLevelPageNetserverStatus = Visibility.Collapsed;
                }
                RaisePropertyChanged("SecondaryPageNetserverStatus");

            }
        }

        Visibility firstPageNetserverStatus = Visibility.Collapsed;

        public Visibility FirstLevelPageNetserverStatus
        {
            get
            {
                return firstPageNetserverStatus;
            }
            set
            {
                firstPageNetserverStatus = value;
                if (firstPageNetserverStatus == Visibility.Visible)
                {
                    SecondaryPageNetserverStatus = Visibility.Collapsed;
                }
                RaisePropertyChanged("FirstLevelPageNetserverStatus");
            }
        }

        private bool needShowUpgrade = false;
        /// <summary>
        /// Plain flag with no notification, read by ServerConnected to decide whether the upgrade
        /// tip returns after a reconnect.
        /// </summary>
        public bool NeedShowUpgradeTip
        {
            get
            {
                return needShowUpgrade;
            }
            set
            {
                needShowUpgrade = value;
            }
        }
        private Visibility showUpgrade = Visibility.Collapsed;
        /// <summary>
        /// Routed to the same page-level pair as the disconnected tip, using the current
        /// main-window page; the two upgrade-tip setters below keep each other exclusive when one
        /// becomes visible.
        /// </summary>
        public Visibility ShowUpgradeTip
        {
            get
            {
                return showUpgrade;
            }
            set
            {
                switch (AppUIState.getIntance().MainWindowLabel)
                {
                    case MainWindowRoute.ConferencesPage:
                    case MainWindowRoute.SettingsPage:
                        this.SecondaryPageShowUpgradeTip = value;
                        break;
                    case MainWindowRoute.ContactsPage:
                    case MainWindowRoute.FoldersPage:
                        this.FirstLevelPageShowUpgradeTip = value;
                        break;
                    case MainWindowRoute.BusinessPage:
                        break;
                    default:
                        break;
                }
                showUpgrade = value;
                RaisePropertyChanged("ShowUpgradeTip");
            }
        }

        Visibility pageRouteShowUpgradeTip = Visibility.Collapsed;
        public Visibility SecondaryPageShowUpgradeTip
        {
            get
            {
                return pageRouteShowUpgradeTip;
            }
            set
            {
                pageRouteShowUpgradeTip = value;
                if (pageRouteShowUpgradeTip == Visibility.Visible)
                {
                    FirstLevelPageShowUpgradeTip = Visibility.Collapsed;
                }
                RaisePropertyChanged("SecondaryPageShowUpgradeTip");

            }
        }


        Visibility firstLevelPageShowUptip = Visibility.Collapsed;

        public Visibility FirstLevelPageShowUpgradeTip
        {
            get
            {
                return firstLevelPageShowUptip;
            }
            set
            {
                firstLevelPageShowUptip = value;
                if (firstLevelPageShowUptip == Visibility.Visible)
                {
                    SecondaryPageShowUpgradeTip = Visibility.Collapsed;
                }
                RaisePropertyChanged("FirstLevelPageShowUpgradeTip");
            }
        }

        private ImageSource qrCodeimage;
        public ImageSource QRDynImage
        {
            get
            {
                return qrCodeimage;
            }
            set
            {
                qrCodeimage = value;
                RaisePropertyChanged("QRDynImage");
            }
        }

        private ShareCodeVO mShareCode = null;
        /// <summary>
        /// Stamps the storage time, copies leftTime into storeDuration, appends '?' to content when
        /// missing ("abc" becomes "abc?"), logs the code Base64-wrapped and renders content as a QR
        /// image at 20 pixels per module. The passed object is modified in place. A null value is
        /// stored, but the old QR image and tip stay.
        /// </summary>
        public ShareCodeVO ShareCode
        {
            get
            {
                return mShareCode;
            }
            set
            {
                mShareCode = value;

                if (mShareCode != null)
                {
                    mShareCode.storedTime = DateTime.Now;
                    mShareCode.storeDuration = mShareCode.leftTime;
                    //给产生的url加上？
                    if (!mShareCode.content.EndsWith("?"))
                    {
                        mShareCode.content = mShareCode.content + "?";
                    }
                    log.Info("qrcodeurl:" + LogUtil.Base64Log(string.Format("{0}", JsonUtil.toJson(mShareCode))));
                    QRDynImage = CreateQrCode(mShareCode.content, true, 20);
                    showqrTipText = Visibility.Visible;
                }
            }
        }

        private Visibility qrTiptext = Visibility.Collapsed;
        public Visibility showqrTipText
        {
            get
            {
                return qrTiptext;
            }
            set
            {
                qrTiptext = value;
                RaisePropertyChanged("showqrTipText");
            }
        }

        /// <summary>
        /// Uses error correction level L, the lowest QR level, which keeps the symbol smallest for
        /// a given content length.
        /// </summary>
        public ImageSource CreateQrCode(string content, bool drawQuietZone = true, int pixelsPerModule = 20)
        {
            try
            {
                QRCodeGenerator qrGenerator = new QRCodeGenerator();
                QRCodeData qrCodeData = qrGenerator.CreateQrCode(content, QRCodeGenerator.ECCLevel.L);
                QRCode qrCode = new QRCode(qrCodeData);
                var posColor = System.Drawing.ColorTranslator.FromHtml("#393946");
                // pixelsPerModule is the pixel size of each module. Example: a 25-module code at 20
                // gives a 500 px image plus the quiet zone. The background is transparent and the
                // modules are drawn in the fixed dark color.
                MemoryStream stream = new MemoryStream();
                using (Bitmap bitmap = qrCode.GetGraphic(pixelsPerModule, posColor, System.Drawing.Color.Transparent, drawQuietZone))
                {
                    bitmap.Save(stream, ImageFormat.Png);
                }

                ImageSourceConverter converter = new ImageSourceConverter();
                // The PNG is converted from the memory stream, which stays open because the image
                // may read it on demand. Any failure is logged and null is returned, so callers
                // must accept a null image.
                return (ImageSource)converter.ConvertFrom(stream);
            }
            catch (Exception e)
            {
                log.Error("CreateQrCode, content: " + content + ", e: " + e.ToString());
                return null;
            }
        }

        private ScheduledEvent scheduled;
        /// <summary>
        /// If an event is stored and a new one arrives before the stored one ends, the new value is
        /// dropped, and a one-shot timer calls CallSchedule 5 seconds after the stored end.
        /// Otherwise the value is stored, its title and local time range are published, and a timer
        /// refetches 3 seconds after its end. Null hides the banner.
        /// </summary>
        public ScheduledEvent ScheduledData
        {
            get { return scheduled; }
            set
            {
                if (scheduled != null && value != null)
                {
                    // Remaining time is endTime minus now, both in milliseconds since the Unix
                    // epoch; an end 60000 ms away gives a timer of 65 seconds.
                    double duration = scheduled.endTime - DateTime.Now.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                    if (duration > 0)
                    {
                        DispatcherTimer timers = new DispatcherTimer();
                        timers.Interval = TimeSpan.FromMilliseconds(duration + 5000);
                        timers.Start();
                        timers.Tick += (object sender, EventArgs args) =>
                        {
                            CallSchedule();
                            timers.Stop();
                        };
                        return;
                    }
                }
                scheduled = value;
                RaisePropertyChanged("ScheduledData");

                if (scheduled != null)
                {
                    ScheduMeetingName = scheduled.title;

                    DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    DateTime startTime = start.AddMilliseconds(ScheduledData.startTime).ToLocalTime();
                    DateTime endTime = start.AddMilliseconds(ScheduledData.endTime).ToLocalTime();
                    string startStr = startTime.ToString("yyyy-MM-dd HH:mm");
                    string endStr = endTime.ToString("HH:mm");
                    ScheduTime = string.Format("{0}~{1}", startStr, endStr);
                    // An end on the next calendar day adds "+1" and the days resource, as for
                    // 23:00 to 01:00. Only Day numbers are compared, so month boundaries still
                    // match, and spans of two or more days get no suffix.
                    if (startTime.Day != endTime.Day)
                    {
                        var tomorrow = startTime.AddDays(1);
                        if (tomorrow.Day == endTime.Day)
                        {
                            ScheduTime = ScheduTime + "+1" + (string)Application.Current.TryFindResource("days");
                        }
                    }
                    ScheduCanShow = true;
                    double duration = ScheduledData.endTime - DateTime.Now.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                    // The upper bound keeps the interval within what DispatcherTimer accepts;
                    // events ending more than about 24.8 days ahead get no refetch timer.
                    if (duration > 0 && duration < int.MaxValue)
                    {
                        DispatcherTimer timer = new DispatcherTimer();
                        timer.Interval = TimeSpan.FromMilliseconds(duration + 3000);
                        timer.Start();
                        timer.Tick += (object sender, EventArgs args) =>
                        {
                            CallSchedule();
                            timer.Stop();
                        };
                    }
                }
                else
                {
                    ScheduCanShow = false;
                }
            }
        }

        /// <summary>
        /// Asks the service for the schedule using the current local time converted to a Unix
        /// timestamp; both ScheduledData timers end here.
        /// </summary>
        private static void CallSchedule()
        {
            double timestamp = AppUtils.ConvertToUnixTimestamp(DateTime.Now);
            GalvelioServiceFactory.getGalvelioService().getmeetingSchduler(timestamp);
        }

        bool schshow = false;
        public bool ScheduCanShow
        {
            get { return schshow; }
            set
            {
                schshow = value;
                RaisePropertyChanged("ScheduCanShow");
            }
        }

        string scName = string.Empty;
        public string ScheduMeetingName
        {
            get { return scName; }
            set
            {

                scName = value;
                RaisePropertyChanged("ScheduMeetingName");
            }
        }

        string schTime = string.Empty;
        public string ScheduTime
        {
            get { return schTime; }
            set
            {
                schTime = value;
                RaisePropertyChanged("ScheduTime");
            }
        }

        bool isEnAdmin = false;
        public bool enterpriseAdmin
        {
            get
            {
                return isEnAdmin;
            }
            set
            {
                isEnAdmin = value;
                RaisePropertyChanged("enterpriseAdmin");
            }
        }

        /// <summary>
        /// TryFindResource returns null for a missing key, so these fixed avatars can be null.
        /// Their setters ignore null, so once loaded they cannot be cleared.
        /// </summary>
        BitmapImage imgAvatar188 = (BitmapImage)Application.Current.TryFindResource("imgAvatar188");
        public BitmapImage ImageAvatar188
        {
            get
            {
                return imgAvatar188;
            }
            set
            {
                if (value != null)
                {
                    imgAvatar188 = value;
                    RaisePropertyChanged("ImageAvatar188");
                }
            }

        }
        BitmapImage imgAvatar288 = (BitmapImage)Application.Current.TryFindResource("imgAvatar288");
        public BitmapImage ImageAvatar288
        {
            get
            {
                return imgAvatar288;
            }
            set
            {
                if (value != null)
                {
                    imgAvatar288 = value;
                    RaisePropertyChanged("ImageAvatar288");
                }
            }
        }

        string qrString;
        public string QRString
        {
            get
            {
                return qrString;
            }
            set
            {
                qrString = value;
                RaisePropertyChanged("QRString");
            }
        }

        BitmapImage pic;
        public BitmapImage CloudMeetingPicture
        {
            get
            {
                return pic;
            }
            set
            {
                pic = value;
                RaisePropertyChanged("CloudMeetingPicture");

            }
        }

        private bool mShowShareitem = true;

        public bool ShowShareItem
        {
            get
            {
                return mShowShareitem;
            }
            set
            {
                mShowShareitem = value;
                RaisePropertyChanged("ShowShareItem");
            }
        }

        ImageSource weChatQRcode;
        public ImageSource WeChatShareRCdode
        {
            get
            {
                return weChatQRcode;
            }
            set
            {
                weChatQRcode = value;
                RaisePropertyChanged("WeChatShareRCdode");
            }
        }

        /// <summary>
        /// Writes fields directly, so no notifications are raised and bound views keep showing old
        /// history and schedule until something else notifies. The null history is handled by
        /// CheckContains, setUserPortrait and a pending CallHistoryInfo pass.
        /// </summary>
        public void ClearDataManagerData()
        {
            selectitem = null;
            callhistory =null;
            scheduled = null;
            mJoinmeetingNumber = null;
        }


        private Visibility mShareInviteVisible = Visibility.Visible;

        public Visibility ShareInviteVisible
        {
            get
            {
                return mShareInviteVisible;
            }
            set
            {
                mShareInviteVisible = value;
                RaisePropertyChanged("ShareInviteVisible");
            }
        }

    }
}
