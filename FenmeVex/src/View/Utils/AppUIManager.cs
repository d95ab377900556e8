using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using log4net;
using FenmeVex.Custom;
using FenmeVex.Service;
using FenmeVex.ViewModel.Data;
using VellaLix.Utils;
using VellaLix.Utils.Common;

namespace FenmeVex.View.Utils {
    /// <summary>
    /// Holds one snapshot of branding and visibility values. Keys are compared with case-sensitive
    /// ordinal matching, so "Welratix" must arrive with its capital W to hit its branches.
    /// </summary>
    public class AppUIManager {
        /// <summary>
        /// Share-type token that IsHideWxShare looks for in the enterprise hideInviteTypeConfig
        /// value.
        /// </summary>
        public const string ShareTypeWechat = "wx";
        public const string ServiceProtocolLorlelia = "http://meeting-partner.example/videoagreement.html";
        public const string ServiceProtocolUrlTorrera = "https://cloud.vendor.example/client/agreement";

        public const string PrivacyPolicyUrlTorrera = "https://cloud.vendor.example/privacy/agreement";
        public const string DownloadUrlTorrera = "http://www.vendor.example/download";
        private const string DownloadWebsiteLorlelia = "http://meeting-partner.example/videoconference/product.html";
        private const string DownloadWebsiteCAS = "http://portal.research-partner.example";
        private const string DownloadWebsiteRYT = "http://cloud.finance-partner.example";
        private const string DownloadWebsiteRF = "http://link.energy-partner.example/xiazaizhongxin.html?tdsourcetag=s_pcqq_aiomsg";

        /// <summary>
        /// Lazy&lt;T&gt; with its default mode runs the constructor once even under concurrent
        /// first access, so both init passes happen exactly once before any caller sees the
        /// instance.
        /// </summary>
        private static readonly Lazy<AppUIManager> Lazy = new Lazy<AppUIManager>(() => new AppUIManager());
        private static readonly ILog Log = LogManager.GetLogger("AppUIManager");

        /// <summary>
        /// Runs before the first use of any static member, including GetManager, so
        /// ServerManager.IsCustomVersion is reset before instance construction or InitFunConfig can
        /// read it.
        /// </summary>
        static AppUIManager() {
            ServerManager.IsCustomVersion = false;
        }
        /// <summary>
        /// True for any non-null, non-empty key. Rule methods that are gated on this therefore
        /// treat every named edition, and any unknown non-empty key, as custom.
        /// </summary>
        public static bool IsCustomApp() => !string.IsNullOrEmpty(VersionUtil.CustomerizedKey);



        /// <summary>
        /// Every caller gets the same instance. Calling it forces the private constructor on first
        /// use.
        /// </summary>
        public static AppUIManager GetManager() => Lazy.Value;

        #region 品牌显示

        public string BusinessName { get; private set; }
        #endregion

        #region 图片
        public BitmapImage LoginLogo { get; set; }
        public BitmapImage MainSmallLogo { get; private set; }
        /// <summary>
        /// Left null for keys whose branch in InitCustomKeyRes never assigns it, for example
        /// "lanvonor", "lorlelia" and "synoto". Bindings must tolerate a missing image.
        /// </summary>
        public BitmapImage SplashLogo { get; private set; }
        #endregion

        #region 底部显示
        /// <summary>
        /// Set only by the "valsaza" branch and the default branch, so it stays null for the other
        /// named keys.
        /// </summary>
        public string ServiceProtocolName { get; private set; }
        public string Copyright { get; set; }
        #endregion

        #region 登录界面
        public Visibility LoginMenuSetServerVisible { get; private set; }
        public Visibility LoginMenuSetProxyVisible { get; private set; }
        public Visibility PhoneVerifyLoginVisible { get; private set; }
        public Visibility LoginForgotPwdVisible { get; private set; }
        public Visibility RegisterVisible { get; private set; }
        public Visibility LoginJoinMeetingVisible { get; private set; }
        public Visibility OtherLoginVisible { get; private set; }
        public Visibility CheckUpdateVisible { get; private set; }
        #endregion

        #region 弹窗

        public string ServiceProtocolUrl { get; private set; }
        public string PrivacyPolicyUrl { get; private set; }
        public Visibility ServiceProtocolVisible { get; private set; }
        public Visibility PrivacyPolicyVisible { get; private set; }
        public Visibility CopyrightVisible { get; private set; }
        #endregion 

        #region 会议分享界面
        public bool IsShowLive { get; private set; }
        public bool IsShowScheduleMeeting { get; private set; }
        public Visibility ScheduleMeetingVisible { get; private set; }
        public Visibility ScheduleMeetingShareVisible { get; private set; }
        public Visibility VideoFilePublicShareVisible { get; private set; }
        public Visibility VideoFilePublishWxShareVisible { get; private set; }
        /// <summary>
        /// The initializer only gives a value before construction finishes. InitFunConfig
        /// overwrites it, and the two WeChat defaults below, on every run.
        /// </summary>
        public Visibility ScanQrJoinMeetingVisible { get; private set; } = Visibility.Collapsed;
        public Visibility MeetingInviteUrlVisible { get; private set; }
        #endregion 会议分享界面

        #region 小助手窗口
        public bool IsShowProtocolPrivacyWindow { get; private set; }
        #endregion

        #region 用户引导界面
        public Visibility DownloadPhoneAppVisible { get; private set; }
        public Visibility UserGuideVisible { get; private set; }
        #endregion

        #region 邮件界面
        public Visibility EmailOperateVisible { get; private set; }
        public Visibility EmailInfoVisible { get; private set; }

        public Visibility EmailVerifyVisible { get; private set; }
        #endregion

        #region 专属客服信息
        public Visibility CustomServiceInfo1Visible { get; private set; }
        public Visibility CustomServiceInfo2Visible { get; private set; }
        public Visibility CustomServiceInfo3Visible { get; private set; }
        public Visibility WeChatServiceImageVisible { get; private set; } = Visibility.Visible;
        public Visibility WeChatServiceNameVisible { get; private set; } = Visibility.Visible;

        public Visibility FeedbackServiceInfoVisible { get; private set; }
        #endregion

        #region 安装包下载链接
        public Visibility DownloadUrlVisible { get; private set; }

        public string DownloadUrl { get; private set; }
        #endregion
        /// <summary>
        /// Share-parameter strings built by ServerManager during InitFunConfig and cached here.
        /// They are not rebuilt until InitFunConfig runs again.
        /// </summary>
        public string VideoPublicShareParam { get;private set; }

        public string ScheduleShareParam { get; private set; }

        /// <summary>
        /// Branding must be loaded before the function flags. InitFunConfig then logs its state and
        /// may reconfigure ServerManager for custom builds.
        /// </summary>
        private AppUIManager() {
           

            InitCustomKeyRes();
            InitFunConfig();
        }

        /// <summary>
        /// Recomputes every visibility flag and URL from the current key and service state. Being
        /// public, it can be called again later, and each run overwrites all the values it sets.
        /// </summary>
        public void InitFunConfig() {
            IsShowProtocolPrivacyWindow = false;

            LoginMenuSetProxyVisible = GetLoginMenuSetProxyVisible();
            LoginMenuSetServerVisible = GetLoginMenuSetServerVisible();
            PhoneVerifyLoginVisible = BoolToVisibility(true);
            RegisterVisible = GetRegisterVisible();
            LoginForgotPwdVisible = BoolToVisibility(true);
            LoginJoinMeetingVisible = BoolToVisibility(false);
            OtherLoginVisible = BoolToVisibility(false);
            CheckUpdateVisible = GetCheckUpdateVisible();


            CopyrightVisible = GetCopyrightVisible();
            ServiceProtocolVisible = BoolToVisibility(false);
            ServiceProtocolUrl = GetServiceProtocolUrl();
            PrivacyPolicyVisible = BoolToVisibility(false);
            PrivacyPolicyUrl = GetPrivacyPolicyUrl();

            ScanQrJoinMeetingVisible = BoolToVisibility(false);

            // IsShowScheduleMeeting must be assigned before the next line converts it. Swapping
            // the two lines would make ScheduleMeetingVisible read the old or default false value.
            IsShowLive = IsLiveShow();
            IsShowScheduleMeeting = IsScheduleMeetingShow();
            ScheduleMeetingVisible = BoolToVisibility(IsShowScheduleMeeting);
            ScheduleMeetingShareVisible = BoolToVisibility(true);
            // Whether phone-join text goes into the schedule invite depends on the public-build
            // flag and the default partition, both read at this moment.
            ScheduleShareParam = ServerManager.GetManager().GetScheduleShareParam(true, IsInviteTextPhoneJoinMeetingShow());

            VideoFilePublicShareVisible = BoolToVisibility(true);
            VideoFilePublishWxShareVisible = BoolToVisibility(false);
            VideoPublicShareParam = ServerManager.GetManager().GetMyFolderPublicShareParam(true);

            MeetingInviteUrlVisible = GetMeetingInviteUrlVisible();


            DownloadPhoneAppVisible = BoolToVisibility(false);
            UserGuideVisible = BoolToVisibility(false);
            EmailInfoVisible = GetEmailInfoVisible();
            EmailOperateVisible = GetEmailOperateVisible();
            EmailVerifyVisible = GetVerifyEmailVisible();
            FeedbackServiceInfoVisible = GetFeedbackServiceInfoVisible();

            // These three flags depend on AppUtils.s_IsPub and, for the video service, the current
            // address partition. A later change to either is only reflected after InitFunConfig
            // runs again.
            CustomServiceInfo1Visible = GetVideoServiceVisible();
            CustomServiceInfo2Visible = GetPhoneServiceVisible();
            CustomServiceInfo3Visible = GetOfficialSiteVisible();
            WeChatServiceImageVisible = GetWeChatServiceImageVisible();
            WeChatServiceNameVisible = BoolToVisibility(true);


            DownloadUrlVisible = BoolToVisibility(false);
            DownloadUrl = GetDownloadUrl();

            // Logs the public constant fields of AppFunConfigData, as found through reflection,
            // together with the custom-build flag, to record the configuration in effect.
            Log.Info($"funConfig:{JsonUtil.toJson(GetConstFieldInfos(typeof(AppFunConfigData)))}, isCustomApp:{IsCustomApp()}");
            // Only custom builds push AppFunConfigData.CustomServers into ServerManager, pin its
            // CustomVersion to "1.0.0" and turn off the WebSocket proxy. Standard builds leave
            // ServerManager untouched.
            if (IsCustomApp()) {
                ServerManager.GetManager().UpdateAppFunConfig(true, AppFunConfigData.CustomServers, false, true, true);
                ServerManager.GetManager().CustomVersion = "1.0.0";
                ServerManager.GetManager().IsUseWsProxy = false;
            }
        }

        /// <summary>
        /// IsLiteral together with !IsInitOnly selects const fields and leaves out static readonly
        /// ones. FlattenHierarchy adds public static members from base types as well.
        /// </summary>
        private static List<FieldInfo> GetConstFieldInfos(IReflect type) {
            return type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)
                .Where(fi => fi.IsLiteral && !fi.IsInitOnly).ToList();
        }
        private void InitCustomKeyRes() {
            Log.Info("Current custom key:" + VersionUtil.CustomerizedKey);
            switch (VersionUtil.CustomerizedKey) {
                case "lanvonor":
                    BusinessName = Res.GetString("CUSTOM_YSX_TITLE");
                    LoginLogo = Res.GetBitmapImage("imgYSXLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgYSXLogoSmall");
                    break;
                case "lorlelia":
                    BusinessName = Res.GetString("CUSTOM_LORLELIA_TITLE");
                    LoginLogo = Res.GetBitmapImage("imgLorleliaLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgLorleliaLogoSmall");
                    Copyright = Res.GetString("CUSTOM_LORLELIA_COPY_RIGHT");
                    break;
                case "valsaza":
                    BusinessName = Res.GetString("CUSTOM_VALSAZA_TITLE");
                    LoginLogo = Res.GetBitmapImage("imgValsaZaLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgValsaZaLogoSmall");
                    ServiceProtocolName = Res.GetString("CUSTOM_VALSAZA_PROTOCOL");
                    Copyright = Res.GetString("CUSTOM_VALSAZA_COPY_RIGHT");
                    break;
                case "mitaro":
                    BusinessName = Res.GetString("CUSTOM_MITARO_TITLE");
                    LoginLogo = Res.GetBitmapImage("imgMitaRoLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgMitaRoLogoSmall");
                    Copyright = Res.GetString("CUSTOM_MITARO_COPY_RIGHT");
                    break;
                case "synoto":
                    BusinessName = Res.GetString("CUSTOM_FENROBEX_TITILE");
                    LoginLogo = Res.GetBitmapImage("imgRYTLinkLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgRYTLinkLogoSmall");
                    Copyright = Res.GetString("CUSTOM_FENROBEX_COPYRIGHT");
                    break;
                case "renledex":
                    BusinessName = Res.GetString("custom_NorbeTix_titile");
                    LoginLogo = Res.GetBitmapImage("imgCmoLinkLogoBusiness");
                    SplashLogo = Res.GetBitmapImage("imgCmoLinkLogoSplash");
                    MainSmallLogo = Res.GetBitmapImage("imgCmoLinkLogoSmall");
                    Copyright = Res.GetString("custom_NorbeTix_copyright");
                    break;
                case "Welratix":
                    BusinessName = Res.GetString("custom_WelraTix_hlj_titile");
                    LoginLogo = Res.GetBitmapImage("imgWelraTixBusinesslogo");
                    SplashLogo = Res.GetBitmapImage("imgWelraTixSplashLogo");
                    MainSmallLogo = Res.GetBitmapImage("imgWelraTixTitlelogo");
                    break;
                case "melmerix":
                    BusinessName = Res.GetString("custom_melmerix");
                    LoginLogo = Res.GetBitmapImage("imgndrcBusinesslogo");
                    SplashLogo = Res.GetBitmapImage("imgndrcSplashLogo");
                    MainSmallLogo = Res.GetBitmapImage("imgndrcTitlelogo");
                    Copyright = Res.GetString("custom_melmerix_copyright");
                    break;
                case "ouc":
                    BusinessName = Res.GetString("custom_ouc");
                    LoginLogo = Res.GetBitmapImage("imgoucloginlogo");
                    SplashLogo = Res.GetBitmapImage("imgoucSplashLogo");
                    MainSmallLogo = Res.GetBitmapImage("imgoucTitlelogo");
                    Copyright = Res.GetString("custom_ouc_copyright");
                    break;
                // Null, empty and unknown keys all land here, because a string switch on null
                // matches no case label.
                default:
                    BusinessName = Res.GetString("UserWindowTitle");
                    LoginLogo = Res.GetBitmapImage("imgLoginLogo");
                    SplashLogo = Res.GetBitmapImage("imgLoginLogoSplash");
                    MainSmallLogo = Res.GetBitmapImage("imgTitleLogo");
                    ServiceProtocolName = Res.GetString("torreraProtol");
                    Copyright = Res.GetString("copyRight");
                    // The "lanrira" and "weldaren" editions keep their branding in CustomAppControl.
                    if (CustomAppControl.GetInstance().IsCustomApp())
                    {
                        BusinessName = CustomAppControl.GetInstance().GetBusinessName();
                        LoginLogo = CustomAppControl.GetInstance().GetLoginLogo();
                        SplashLogo = CustomAppControl.GetInstance().GetSplashLogo();
                        MainSmallLogo = CustomAppControl.GetInstance().GetMainLogo();
                        Copyright = CustomAppControl.GetInstance().GetCopyrightInfo();
                    }
                    break;
            }
        }

        public string GetDisplayVersion()=> VersionUtil.GetDisplayVersion();

        /// <summary>
        /// Hides the server-setting menu only for "renledex" and "melmerix". The proxy-menu rule
        /// below uses the same two keys.
        /// </summary>
        private static Visibility GetLoginMenuSetServerVisible() {
            if ("renledex".Equals(VersionUtil.CustomerizedKey) ||
                "melmerix".Equals(VersionUtil.CustomerizedKey)) {
                return Visibility.Collapsed;
            }
            return BoolToVisibility(true);
        }
        private static Visibility GetLoginMenuSetProxyVisible() {
            if ("renledex".Equals(VersionUtil.CustomerizedKey)
                ||"melmerix".Equals(VersionUtil.CustomerizedKey)) {
                return Visibility.Collapsed;
            }
            return BoolToVisibility(true);
        }
        /// <summary>
        /// Registration is shown only for a non-custom build. Every custom key ends Collapsed,
        /// whether it is listed in the switch or falls through to BoolToVisibility(false). For
        /// example, key "lorlelia" breaks out of the switch and returns Collapsed.
        /// </summary>
        private static Visibility GetRegisterVisible() {
            if (!IsCustomApp()) {
                return Visibility.Visible;
            }

            switch (VersionUtil.CustomerizedKey) {
                case "valsaza":
                case "synoto":
                case "renledex":
                case "Welratix":
                case "melmerix":
                case "ouc":
                    return Visibility.Collapsed;
                default:
                    break;

            }

            return BoolToVisibility(false);
        }
        private Visibility GetCopyrightVisible() {
            if ("Welratix".Equals(VersionUtil.CustomerizedKey)||
                "synoto".Equals(VersionUtil.CustomerizedKey)) {
                return Visibility.Collapsed;
            }
            return BoolToVisibility(true);
        }
        private static Visibility GetCheckUpdateVisible() {
            switch (VersionUtil.CustomerizedKey) {
                case "renledex":
                case "Welratix":
                case "melmerix":
                case "ouc":
                    return Visibility.Collapsed;
                default:
                    break;
            }
            return BoolToVisibility(true);
        }
        /// <summary>
        /// Only the "lorlelia" key gets its own agreement URL. Every other key gets the shared
        /// default.
        /// </summary>
        private static string GetServiceProtocolUrl() {
            return VersionUtil.CustomerizedKey.Equals("lorlelia")
                ? ServiceProtocolLorlelia
                : ServiceProtocolUrlTorrera;
        }

        private static string GetPrivacyPolicyUrl() {
            return PrivacyPolicyUrlTorrera;
        }
        /// <summary>
        /// Live streaming is off for "synoto", "renledex" and "melmerix". Scheduling, in the next
        /// method, is off only for the last two of these.
        /// </summary>
        private static bool IsLiveShow() {
            if (VersionUtil.CustomerizedKey.Equals("synoto") ||  VersionUtil.CustomerizedKey.Equals("renledex") ||
                 VersionUtil.CustomerizedKey.Equals("melmerix")) {
                return false;
            }
            return true;
        }
        private static bool IsScheduleMeetingShow() {
            if (VersionUtil.CustomerizedKey.Equals("renledex") ||
                VersionUtil.CustomerizedKey.Equals("melmerix")) {
                return false;
            }
            return true;
        }

        private static Visibility GetFeedbackServiceInfoVisible() {
            if ("renledex".Equals(VersionUtil.CustomerizedKey)||
                "Welratix".Equals(VersionUtil.CustomerizedKey)||
                "melmerix".Equals(VersionUtil.CustomerizedKey) ||
                "ouc".Equals(VersionUtil.CustomerizedKey)) {
                return Visibility.Collapsed;
            }
            return AppUtils.s_IsPub ? BoolToVisibility(false) : Visibility.Collapsed;
        }
        /// <summary>
        /// The partition check runs first, so outside the default partition the entry is hidden for
        /// every key. Inside it, "mitaro" is still hidden, and other keys show the entry only on a
        /// public build.
        /// </summary>
        private static Visibility GetVideoServiceVisible() {
            if (!DatabaseService.GetService().AddressInfo.isInDefaultPartition) {
                return Visibility.Collapsed;
            }
            if ("mitaro".Equals(VersionUtil.CustomerizedKey)) {
                return Visibility.Collapsed;
            }

            return AppUtils.s_IsPub ? BoolToVisibility(true) : Visibility.Collapsed;
        }

        /// <summary>
        /// "lanvonor" and "mitaro" never show the official-site entry. Other keys show it only when
        /// AppUtils.s_IsPub is true.
        /// </summary>
        private static Visibility GetOfficialSiteVisible() {
            switch (VersionUtil.CustomerizedKey) {
                case "lanvonor":
                case "mitaro":
                    return Visibility.Collapsed;
            }
            return AppUtils.s_IsPub ? BoolToVisibility(true) : Visibility.Collapsed;
        }
        private static Visibility GetPhoneServiceVisible() { 
            return AppUtils.s_IsPub ? BoolToVisibility(true) : Visibility.Collapsed;
        }
        /// <summary>
        /// Hidden for "synoto" and "lanvonor". Other keys show the image only on a public build, so
        /// the Visible initializer never survives InitFunConfig.
        /// </summary>
        private static Visibility GetWeChatServiceImageVisible() {
            switch (VersionUtil.CustomerizedKey) {
                case "synoto":
                case "lanvonor":
                    return Visibility.Collapsed;
            }
            return AppUtils.s_IsPub ? BoolToVisibility(true) : Visibility.Collapsed;
        }
        /// <summary>
        /// Email details are hidden for "synoto", "melmerix" and "ouc" and shown for all other
        /// keys.
        /// </summary>
        private static Visibility GetEmailInfoVisible() {
            if ("synoto".Equals(VersionUtil.CustomerizedKey) ||
                "melmerix".Equals(VersionUtil.CustomerizedKey) ||
                "ouc".Equals(VersionUtil.CustomerizedKey)) {
                return Visibility.Collapsed;
            }
            return BoolToVisibility(true);
        }

        private static Visibility GetEmailOperateVisible() {
            return BoolToVisibility(false);
        }

        private static Visibility GetVerifyEmailVisible() {
            if ("renledex".Equals(VersionUtil.CustomerizedKey) ||
                "Welratix".Equals(VersionUtil.CustomerizedKey) ||
                    "melmerix".Equals(VersionUtil.CustomerizedKey) ||
                "ouc".Equals(VersionUtil.CustomerizedKey)) {
                return Visibility.Collapsed;
            }
            return BoolToVisibility(false);
        }
        /// <summary>
        /// Picks the installer download page per key. Null, empty and unlisted keys, including
        /// other custom editions, get DownloadUrlTorrera.
        /// </summary>
        private static string GetDownloadUrl() {
            switch (VersionUtil.CustomerizedKey) {
                case "lorlelia":
                    return DownloadWebsiteLorlelia;
                case "mitaro":
                    return DownloadWebsiteCAS;
                case "synoto":
                    return DownloadWebsiteRYT;
                case "valsaza":
                    return DownloadWebsiteRF;
                default:
                    return DownloadUrlTorrera;
            }
        }
        private static Visibility GetMeetingInviteUrlVisible() {
            if ("renledex".Equals(VersionUtil.CustomerizedKey) ||
                "Welratix".Equals(VersionUtil.CustomerizedKey) ||
                "melmerix".Equals(VersionUtil.CustomerizedKey)) {
                return Visibility.Collapsed;
            }
            return BoolToVisibility(true);
        }

        /// <summary>
        /// The null-coalescing operator binds tighter than the conditional, so this reads as
        /// (enableApplySpeak ?? false) ? Visible : Collapsed. A missing EnterpriseConfig therefore
        /// yields Collapsed.
        /// </summary>
        public static Visibility GetApplySpeakVisible()
        {
            return ConfigService.GetService().EnterpriseConfig?.enableApplySpeak??false?Visibility.Visible:Visibility.Collapsed;
        }
        
        /// <summary>
        /// Requires all three of these: the address is not a user-assigned domain, the build is not
        /// custom, and the server address equals the shared cloud host. Only then is the EOP
        /// setting consulted.
        /// </summary>
        public static bool IsShowService188() {
            var isInternalNewPartition = DatabaseService.GetService().AddressInfo?.isUserAssignDomain??false;
            var isNormal = !isInternalNewPartition && !IsCustomApp() && DatabaseService.GetService().AddressInfo?.mServerAddress == "cloud.vendor.example";

            if (!isNormal) {
                return false;
            }

            // The setting hides the feature only when its text is "false" in any letter case. A
            // null config, a null value or any other text such as "no" compares unequal and
            // returns true.
            return ConfigService.GetService().EopCustomizedConfig?.showService188?.ToLower() != bool.FalseString.ToLower();
        }

        /// <summary>
        /// The first-use guide appears only before login and only where IsShowService188 allows it.
        /// </summary>
        public static bool IsShowFirstUseGuide() {
            return !AccountService.GetService().IsUserLogined && IsShowService188();
        }

        /// <summary>
        /// The same address and custom-build gate as IsShowService188, without the EOP setting
        /// check, so it can be true where IsShowService188 is false.
        /// </summary>
        public static bool IsShowService288() {
            var isInternalNewPartition = DatabaseService.GetService().AddressInfo?.isUserAssignDomain ?? false;
            return !isInternalNewPartition && !IsCustomApp() && DatabaseService.GetService().AddressInfo?.mServerAddress == "cloud.vendor.example";
        }

        /// <summary>
        /// The three listed keys always hide the invite share. Otherwise it is hidden only when
        /// enableShareMeetingLink reads "false" in any letter case, and a missing value counts as
        /// enabled.
        /// </summary>
        public static Visibility GetInviteMeetingShareVisible() {
            if (VersionUtil.CustomerizedKey.Equals("renledex") ||
                VersionUtil.CustomerizedKey.Equals("Welratix") ||
                VersionUtil.CustomerizedKey.Equals("melmerix")) {
                return Visibility.Collapsed;
            }

            return ConfigService.GetService().EopCustomizedConfig?.enableShareMeetingLink?.ToLower() != bool.FalseString.ToLower() ? Visibility.Visible : Visibility.Collapsed;
        }

        public static Visibility GetWxShareVisible() {
            return Visibility.Collapsed;
        }
        /// <summary>
        /// True only when the EOP config exists and its hideInviteTypeConfig contains the WeChat
        /// share token. A missing config or list gives false.
        /// </summary>
        public static bool IsHideWxShare() {
            return ConfigService.GetService().EopCustomizedConfig?.hideInviteTypeConfig?.Contains(ShareTypeWechat)??false;
        }

        /// <summary>
        /// Needs both a public build and an address in the default partition. A null AddressInfo
        /// counts as outside that partition.
        /// </summary>
        public static bool IsInviteTextPhoneJoinMeetingShow() {
            return AppUtils.s_IsPub && (DatabaseService.GetService().AddressInfo?.isInDefaultPartition ?? false);
        }

        /// <summary>
        /// Maps false to Collapsed rather than Hidden, so a hidden element also gives up its layout
        /// space.
        /// </summary>
        private static Visibility BoolToVisibility(bool isShow) {
            return isShow ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
