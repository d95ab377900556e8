using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using log4net;
using FenmeVex.Controls.UserControl;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.View.PopupWindows;
using VellaLix.Service.GalvelioService.Enhancement;

namespace FenmeVex.View.Utils
{
    /// <summary>
    /// State of the program's windows that several of them share.
    /// </summary>
    public class AppUIState
    {
        private static readonly ILog log = LogManager.GetLogger("AppUIState");
        private static readonly Lazy<AppUIState> Lazy = new Lazy<AppUIState>(() => new AppUIState());

        public static AppUIState getIntance()
        {
            return Lazy.Value;
        }

        private AppUIState()
        {
        }

        /// <summary>True while the privacy prompt is open; nothing logs in by itself meanwhile.</summary>
        public static bool isPrivacing { get; set; }

        /// <summary>An auto login waiting to run.</summary>
        public Action mActionAutoLogin;

        /// <summary>The program was started by the Outlook add-in's link.</summary>
        public bool IsOutlookAddin => AppService.GetService().IsOutlookLink();

        /// <summary>Characters a display name may hold besides letters, digits and spaces (from the server).</summary>
        public string DisplayNameSupportCharacters { get; set; } = string.Empty;

        /// <summary>Why the password policy was asked for, so its answer is taken the right way.</summary>
        public EnhancePwdConfigSource EnhancePwdConfigSource { get; set; }

        /// <summary>The SMS code asked for is for joining a meeting, not for logging in.</summary>
        public bool AnonymousPhoneCall { get; set; }

        public bool isRegisteringBeforeLogin { get; set; }

        public LoginWindow LoginWindow { get; set; }

        /// <summary>
        /// A call asked for by a link: without login, the link's meeting (code=, addr=,
        /// displayName=) is joined anonymously from the login window.
        /// </summary>
        public void SchemeCall(string url, bool isLogined, bool isAnonymousCall)
        {
            log.Info("SchemeCall isLogined:" + isLogined + ", isAnonymousCall:" + isAnonymousCall);
            if (isLogined || !isAnonymousCall)
            {
                return;
            }
            AccountService.GetService().AnonymousFulllStr = url;
            AccountService.GetService().AnonymousCodeStr = StringHandle.AnalysisCommon(url, "code=");
            AccountService.GetService().AnonymousLogin = true;
            LoginWindow?.StartAnonymousCall_Click();
        }

        public void OpenProxySetWindow()
        {
            ProxySetWindow window = new ProxySetWindow();
            window.Owner = LoginWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        /// <summary>
        /// False when text holds characters a name may not have (emoticons, symbols);
        /// checkedText is text without them.
        /// </summary>
        public bool CheckString(string text, out string checkedText)
        {
            text = text ?? string.Empty;
            StringBuilder kept = new StringBuilder();
            foreach (char c in text)
            {
                if (char.IsLetterOrDigit(c) || c == ' ' || DisplayNameSupportCharacters.IndexOf(c) >= 0)
                {
                    kept.Append(c);
                }
            }
            checkedText = kept.ToString();
            return checkedText.Length == text.Length;
        }

        /// <summary>Shows text under target for ms milliseconds.</summary>
        public void popupNotify(string text, FrameworkElement target, int width, int ms)
        {
            Popup popup = new Popup
            {
                PlacementTarget = target,
                Placement = PlacementMode.Bottom,
                Width = width,
                Child = new PopTipUC { Content = text, Background = SystemColors.InfoBrush },
                IsOpen = true
            };
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(ms) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                popup.IsOpen = false;
            };
            timer.Start();
        }

        /// <summary>
        /// Whether the text box holds an acceptable name; removing text from an accepted one
        /// keeps it accepted.
        /// </summary>
        public bool CheckTextBoxInput(TextBox textBox, TextChangedEventArgs e, bool lastValue)
        {
            if (lastValue && e.Changes.All(change => change.AddedLength == 0))
            {
                return true;
            }
            return CheckString(textBox.Text, out _);
        }
    }
}
