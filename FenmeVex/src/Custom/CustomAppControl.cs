/*
 * Answers per-edition questions for the user interface: which logo image, display string or
 * registry path to use, and whether each feature element should be shown. Edition-dependent
 * answers compare VersionUtil.CustomerizedKey against the two literal keys "lanrira" and
 * "weldaren", then load the matching image or text from the application's resources through
 * FindResource. Every other answer is a hard-coded constant. Each Is...Visible flag is paired with
 * a Get...Visible method that turns it into a Visibility, so callers can use either a bool test or
 * a value ready to assign to an element. All access goes through GetInstance, and resource lookups
 * need Application.Current to exist and to hold the expected keys.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using VellaLix.Utils;
using VellaLix.Utils.Common;

namespace FenmeVex.Custom
{
    /// <summary>
    /// 根据应用ID控制内容显示或隐藏
    /// </summary>
    public class CustomAppControl
    {
        /// <summary>
        /// Exists only to serialize the first construction in GetInstance. It is private, so no
        /// outside code can take the same lock and block that creation.
        /// </summary>
        private static Object instanceLock = new Object();

        /// <summary>
        /// Null until the first GetInstance call, then holds the shared object. Nothing in this
        /// class ever resets it.
        /// </summary>
        private static CustomAppControl instance;
        /// <summary>
        /// Lazily creates the one shared instance. The lock makes racing first callers build it
        /// only once. The inner null check covers a thread that created it while another thread
        /// waited on the lock.
        /// </summary>
        public static CustomAppControl GetInstance()
        {
            // This outer check lets every call after the first return without taking the lock.
            if (instance == null)
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new CustomAppControl();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Being private makes GetInstance the only way to get an object. The body does no work, so
        /// construction cannot throw inside the lock.
        /// </summary>
        private CustomAppControl()
        {

        }

        /// <summary>
        /// FindResource throws when the key is not in the application resources, and the cast
        /// throws when the resource is not a string. Application.Current must already exist.
        /// </summary>
        private string GetString(string key)
        {
            return (string)Application.Current.FindResource(key);
        }

        /// <summary>
        /// Same rules as GetString, except that the resource must be a BitmapImage.
        /// </summary>
        private BitmapImage GetBitmapImage(string key)
        {
            return (BitmapImage)Application.Current.FindResource(key);
        }

        /// <summary>
        /// Answered by CustomAppUri rather than by the CustomerizedKey comparisons the other
        /// members here use.
        /// </summary>
        public bool IsCustomApp()
        {
            return CustomAppUri.GetInstance().IsCustomApp();
        }

        //扫码登录界面
        public BitmapImage GetLoginLogo()
        {
            BitmapImage image = null;
            // Edition keys are matched exactly and case-sensitively, and at most one branch
            // assigns. Any other key, including null, returns null, so callers must cope with a
            // missing logo. The splash and main logos follow the same rule.
            if ("lanrira".Equals(VersionUtil.CustomerizedKey))
            {
                // Resource keys are the edition key followed by a fixed suffix, such as "lanrira"
                // giving "lanriraLoginLogo". A new edition therefore needs its own resource
                // entries as well as a new branch here.
                image = GetBitmapImage("lanriraLoginLogo");
            }
            if ("weldaren".Equals(VersionUtil.CustomerizedKey))
            {
                image = GetBitmapImage("weldarenLoginLogo");
            }
            return image;
        }

        //启动界面
        public BitmapImage GetSplashLogo()
        {
            // FindResource is called only inside a matched branch, so an unknown edition key never
            // touches the resources and cannot throw here. A matched key whose image resource is
            // missing does throw.
            BitmapImage image = null;
            if ("lanrira".Equals(VersionUtil.CustomerizedKey))
            {
                image = GetBitmapImage("lanriraSplashLogo");
            }
            if ("weldaren".Equals(VersionUtil.CustomerizedKey))
            {
                image = GetBitmapImage("weldarenSplashLogo");
            }
            return image;
        }

        //主界面上面Logo
        public BitmapImage GetMainLogo()
        {
            // Same two-branch pattern as GetLoginLogo, reading the "...MainLogo" resources.
            BitmapImage image = null;
            if ("lanrira".Equals(VersionUtil.CustomerizedKey))
            {
                image = GetBitmapImage("lanriraMainLogo");
            }
            if ("weldaren".Equals(VersionUtil.CustomerizedKey))
            {
                image = GetBitmapImage("weldarenMainLogo");
            }
            return image;
        }

        public string GetLanguageDirectory()
        {
            // Each edition gets its own registry path, relative to whatever hive the caller opens.
            // Unknown keys give an empty string, not null.
            string directory = string.Empty;
            if ("lanrira".Equals(VersionUtil.CustomerizedKey))
            {
                // Verbatim strings keep the backslashes as literal path separators. With "lanrira"
                // the result is SOFTWARE\Classes\lanrira.
                directory = @"SOFTWARE\Classes\lanrira";
            }
            if ("weldaren".Equals(VersionUtil.CustomerizedKey))
            {
                directory = @"SOFTWARE\Classes\weldaren";
            }
            return directory;
        }

        public string GetBusinessName()
        {
            // The default here is null, while GetCopyrightInfo defaults to an empty string.
            // Callers must test for null when the edition key is unknown.
            string name = null;
            if ("lanrira".Equals(VersionUtil.CustomerizedKey))
            {
                name = GetString("custom_lanrira_name");
            }
            if ("weldaren".Equals(VersionUtil.CustomerizedKey))
            {
                name = GetString("custom_weldaren_name");
            }
            return name;
        }

        #region 版本信息

        public bool IsCopyrightVisible()
        {
            return true;
        }

        public Visibility GetCopyrightVisible()
        {
            // Collapsed rather than Hidden, so a hidden element gives up its layout space. Every
            // Get...Visible method below maps its flag the same way.
            return IsCopyrightVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public string GetCopyrightInfo()
        {
            // With an empty default, an unknown edition gives text that binds without a null
            // check. It does not fall back to any resource.
            string copyright = string.Empty;
            if ("lanrira".Equals(VersionUtil.CustomerizedKey))
            {
                // As with the other resource reads, a matched edition whose string resource is
                // missing or is not a string throws from GetString.
                copyright = GetString("custom_lanrira_copyright");
            }
            if ("weldaren".Equals(VersionUtil.CustomerizedKey))
            {
                copyright = GetString("custom_weldaren_copyright");
            }
            return copyright;
        }

        #endregion

        #region 登录界面

        public bool IsPhoneLoginVisible()
        {
            // Phone login shows only for the weldaren edition.
            return "weldaren".Equals(VersionUtil.CustomerizedKey);
        }

        public Visibility GetPhoneLoginVisible()
        {
            // With a key of "weldaren" this gives Visible, and with "lanrira", null or anything
            // else it gives Collapsed.
            return IsPhoneLoginVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Flags that return a constant apply to every edition alike, so changing one changes all
        /// editions.
        /// </summary>
        public bool IsForgotPasswordVisible()
        {
            // The Is/Get pairs that follow are independent of one another. Changing one pair's
            // constant affects only that element, and the matching Get method picks the change up
            // because it calls its Is method.
            return false;
        }

        public Visibility GetForgotPasswordVisible()
        {
            return IsForgotPasswordVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsRegisterAccountVisible()
        {
            return false;
        }

        public Visibility GetRegisterAccountVisible()
        {
            return IsRegisterAccountVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsOtherAccountLoginVisible()
        {
            return false;
        }

        public Visibility GetOtherAccountLoginVisible()
        {
            return IsOtherAccountLoginVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsLoginJoinMeetingVisible()
        {
            return false;
        }

        public Visibility GetLoginJoinMeetingVisible()
        {
            return IsLoginJoinMeetingVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsLoginSetServerVisible()
        {
            // Returns false even though IsSetServerVisible below returns true, so these are two
            // separate flags that can differ.
            return false;
        }

        public Visibility GetLoginSetServerVisible()
        {
            return IsLoginSetServerVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsSetServerVisible()
        {
            return true;
        }

        public Visibility GetSetServerVisible()
        {
            return IsSetServerVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsSetProxyVisible()
        {
            // A constant true, so the proxy setting shows for every edition, unlike most flags in
            // this class.
            return true;
        }

        public Visibility GetSetProxyVisible()
        {
            return IsSetProxyVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region 主界面

        public bool IsMainScanQRVisible()
        {
            // Both flags in the main-screen region return false constants, so neither element
            // appears for any edition.
            return false;
        }

        public Visibility GetMainScanQRVisible()
        {
            return IsMainScanQRVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsCallRecord188Visible()
        {
            return false;
        }

        public Visibility GetCallRecord188Visible()
        {
            return IsCallRecord188Visible() ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region 会议控制

        public bool IsInviteMeetingShareVisible()
        {
            // Both share flags for meetings return false for every edition, whatever
            // IsMyMeetingVisible and IsMyLiveVisible decide for the items themselves.
            return false;
        }

        public Visibility GetInviteMeetingShareVisible()
        {
            return IsInviteMeetingShareVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsMyMeetingShareVisible()
        {
            return false;
        }

        public Visibility GetMyMeetingShareVisible()
        {
            return IsMyMeetingShareVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsMyMeetingVisible()
        {
            // Hidden only for weldaren. Every other key, including an unknown or null one, shows
            // it.
            if ("weldaren".Equals(VersionUtil.CustomerizedKey))
            {
                return false;
            }
            return true;
        }

        public Visibility GetMyMeetingVisible()
        {
            // With "weldaren" this gives Collapsed, and with any other key, null included, it
            // gives Visible. This is the reverse of the phone-login rule.
            return IsMyMeetingVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsMyLiveVisible()
        {
            // Same edition rule as IsMyMeetingVisible.
            if ("weldaren".Equals(VersionUtil.CustomerizedKey))
            {
                return false;
            }
            return true;
        }

        public Visibility GetMyLiveVisible()
        {
            return IsMyLiveVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsVideoFileShareVisible()
        {
            // A false constant, so the video-file share element is collapsed for all editions.
            return false;
        }

        public Visibility GetVideoFileShareVisible()
        {
            return IsVideoFileShareVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region 个人信息

        public bool IsVerifyEmailVisible()
        {
            // Email verification stays hidden for every edition, while setting an email stays
            // visible through IsSetEmailVisible.
            return false;
        }

        public Visibility GetVerifyEmailVisible()
        {
            return IsVerifyEmailVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsSetEmailVisible()
        {
            // A constant true, so the email setting shows even when the edition key is unknown.
            return true;
        }

        public Visibility GetSetEmailVisible()
        {
            return IsSetEmailVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region 反馈服务

        public bool IsContact400ServiceVisible()
        {
            // Every flag in this feedback region returns a false constant, so each feedback
            // element is collapsed for all editions.
            return false;
        }

        public Visibility GetContact400ServiceVisible()
        {
            return IsContact400ServiceVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsFeedServiceInfoVisible()
        {
            return false;
        }

        public Visibility GetFeedServiceInfoVisible()
        {
            return IsFeedServiceInfoVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsFeedServiceQRCodeVisible()
        {
            return false;
        }

        /// <summary>
        /// The method name uses "QrCode" while its flag uses "QRCode". Any lookup by member name
        /// must use the exact casing of each.
        /// </summary>
        public Visibility GetFeedServiceQrCodeVisible()
        {
            return IsFeedServiceQRCodeVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsFeedServiceVideoServiceVisible()
        {
            return false;
        }

        public Visibility GetFeedServiceVideoServiceVisible()
        {
            return IsFeedServiceVideoServiceVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsFeedServicePhoneServiceVisible()
        {
            return false;
        }

        public Visibility GetFeedServicePhoneServiceVisible()
        {
            return IsFeedServicePhoneServiceVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsFeedServiceSiteVisible()
        {
            return false;
        }

        public Visibility GetFeedServiceSiteVisible()
        {
            return IsFeedServiceSiteVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region 关于

        public bool IsAboutCompanyInfoVisible()
        {
            // A constant true, so the company-info element shows for every edition. Its text
            // depends on edition resources read elsewhere, not on this flag.
            return true;
        }

        public Visibility GetAboutCompanyInfoVisible()
        {
            return IsAboutCompanyInfoVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsCheckUpdateVisible()
        {
            // The update check and the download link below are both false constants, so neither
            // appears on the about screen for any edition.
            return false;
        }

        public Visibility GetCheckUpdateVisible()
        {
            return IsCheckUpdateVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool IsDownloadUrlVisible()
        {
            return false;
        }

        public Visibility GetDownloadUrlVisible()
        {
            return IsDownloadUrlVisible() ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
    }
}
