/*
 * Stores the deep link the application was launched or called with and answers questions about it.
 * These cover the scheme (public "torrera-caplink" or private "torrera-private-caplink"), the host
 * action (join meeting, third-party auth, Outlook, WxWork, annotation call) and whether it is a
 * token login. OnReceiveLink must run first, since every Link-based check returns false while Link
 * is null. SchemeCall then hands the parsed link to subscribers of SchemeCallEventObservable. On
 * the UI thread it also settles a clash with a meeting already in progress by asking the user.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using FenmeVex.Common;
using FenmeVex.Locator;
using FenmeVex.View;
using FenmeVex.View.Modal;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI;
using VellaLix.Service.RestAPI.Rx;
using System;
using System.Reactive.Linq;
using System.Text;
using System.Windows;
using WinXYSDK;

namespace FenmeVex.Service
{
    public class AppService
    {
        private static readonly ILog Log = LogManager.GetLogger("AppService");
        /// <summary>
        /// Lazy builds the single instance on the first GetService call.
        /// </summary>
        private static readonly Lazy<AppService> Lazy = new Lazy<AppService>(() => new AppService());
        public static AppService GetService()
        {
            return Lazy.Value;
        }

        private AppService()
        {
        }

        /// <summary>
        /// 启动链接
        /// </summary>
        public string LinkUrl
        {
            get;
            private set;
        }

        /// <summary>
        /// 启动参数
        /// </summary>
        public LinkStart Link
        {
            get;
            private set;
        }

        /// <summary>
        /// Public field that starts at Login; nothing in this class changes it.
        /// </summary>
        public ClientWindowState ClientWindowStatus = ClientWindowState.Login;

        /// <summary>
        /// Scheme V2，url包含xylink-caplink头
        /// 保存入会格式url，可以从payload获取json入会参数
        /// </summary>
        /// <param name="url"></param>

        public void OnReceiveLink(string url)
        {
            // Rejects null, empty and wrong-prefix urls (neither the public nor the private form)
            // before anything is stored, so LinkUrl and Link keep their previous values.
            if (string.IsNullOrEmpty(url) || !(url.StartsWith("torrera-caplink") || url.StartsWith("torrera-private-caplink")))
            {
                Log.Warn("url is invalid:" + url);
                return;
            }
            // The raw url is kept in LinkUrl next to the parsed Link built from it.
            LinkUrl = url;

            // url解析出相关参数
            Link = LinkStart.ParseLinkUrl(url);
        }

        /// <summary>
        /// 是否是配置好的格式url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        /// 

        public bool IsTorreRa(string url)
        {
            if (url != null)
            {
                // A case-sensitive prefix test on the raw string. A null url, and a url starting
                // "torrera-private-caplink" that OnReceiveLink accepts, both return false here.
                return url.StartsWith("torrera-caplink");
            }
            return false;
        }

        /// <summary>
        /// 链接是否带有参数
        /// </summary>
        /// <returns></returns>
        public bool IsLinkHasParams()
        {
            // A null Link or an empty query both give false.
            if (Link != null && !string.IsNullOrEmpty(Link.Query))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 是否是公有格式的url
        /// </summary>
        /// <returns></returns>
        public bool IsPubLink()
        {
            // An exact, case-sensitive scheme comparison, unlike IsPriLink, IsOutlookLink,
            // IsWxWorkLink and IsAnnoCallLink, which ignore case.
            if (Link != null && "torrera-caplink" == Link.Scheme)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断两个字符串是否相等
        /// </summary>
        /// <param name="strOne">字符串1</param>
        /// <param name="strTwo">字符串2</param>
        /// <returns></returns>
        public bool IsStringEqualCaseInsensitive(string strOne, string strTwo)
        {
            // string.Compare with ignoreCase true returns 0 for equal text regardless of case, so
            // "JoinMeeting" matches "joinmeeting". Two nulls also compare equal, while null
            // against any string does not.
            if (string.Compare(strOne, strTwo, true) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否是私有格式的url
        /// </summary>
        /// <returns></returns>
        public bool IsPriLink()
        {
            if (Link != null && (IsStringEqualCaseInsensitive("torrera-private-caplink", Link.Scheme)))
                return true;
            return false;
        }

        /// <summary>
        /// 是否是是入会类型
        /// </summary>       
        /// <returns>是否是是入会类型</returns>
        /// 
        public bool IsJoinMeetingLink()
        {
            // Checks only the host, so this is true for joinMeeting under either scheme.
            if (Link != null && IsStringEqualCaseInsensitive("joinMeeting", Link.Host))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否是是公有格式是入会类型
        /// </summary>       
        /// <returns>是否是是入会类型</returns>
        /// 
        public bool IsPubJoinMeetingLink()
        {
            // Here the scheme is compared case-sensitively and the host case-insensitively.
            if (Link != null && "torrera-caplink" == Link.Scheme && (IsStringEqualCaseInsensitive("joinMeeting", Link.Host)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否是是私有格式是入会类型
        /// </summary>       
        /// <returns>是否是是入会类型</returns>
        /// 
        public bool IsPriJoinMeetingLink()
        {
            if (Link != null && "torrera-private-caplink" == Link.Scheme && (IsStringEqualCaseInsensitive("joinMeeting", Link.Host)))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 是否是第三方授权回调
        /// </summary>
        /// <returns></returns>
        public bool IsThirdAuthLink()
        {
            if (Link != null && "torrera-caplink" == Link.Scheme && (IsStringEqualCaseInsensitive("thridAuth", Link.Host)))
            {
                return true;
            }

            return false;
        }

        public bool IsOutlookLink()
        {
            if (Link != null && (IsStringEqualCaseInsensitive("torrera-caplink", Link.Scheme)) &&
                (IsStringEqualCaseInsensitive("OutlookAddin", Link.Host)))
            {
                return true;
            }

            return false;
        }

        public bool IsWxWorkLink()
        {
            if (Link != null && (IsStringEqualCaseInsensitive("torrera-caplink", Link.Scheme)) &&
                (IsStringEqualCaseInsensitive("wxworklocal", Link.Host)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否是批注服务明文呼叫链接
        /// </summary>
        /// <returns></returns>
        public bool IsAnnoCallLink()
        {
            if (Link != null && (IsStringEqualCaseInsensitive("torrera-caplink", Link.Scheme)) &&
                (IsStringEqualCaseInsensitive("annoCall", Link.Host)))
            {
                return true;
            }

            return false;
        }

        public bool IsTokenLogin()
        {
            // LoginToken, LoginPath and LoginType must all be non-empty, LoginType must equal
            // "login" exactly, and Number must be empty. A link carrying a number is therefore
            // never a token login, even when it has a token.
            if (Link != null && !string.IsNullOrEmpty(Link.LoginToken) && !string.IsNullOrEmpty(Link.LoginPath) && !string.IsNullOrEmpty(Link.LoginType)
                && Link.LoginType == "login" && string.IsNullOrEmpty(Link.Number))
                return true;
            return false;
        }

        /// <summary>
        /// Private, so only SchemeCall raises it; outside code reaches it through
        /// SchemeCallEventObservable.
        /// </summary>
        private event Action<LinkStart> SchemeCallEvent;

        public IObservable<LinkStart> SchemeCallEventObservable
        {
            get
            {
                // Each Subscribe attaches a handler to SchemeCallEvent and disposing the
                // subscription detaches it. With no subscribers the event is null and SchemeCall
                // raises nothing.
                return Observable.FromEvent<LinkStart>((action) => this.SchemeCallEvent += action, (action) => this.SchemeCallEvent -= action);
            }
        }

        /// <summary>
        /// 外部呼叫触发，这时带了LinkUrl，需要特殊处理
        /// </summary>
        public void SchemeCall()
        {
            // Subscribers receive the current Link, which may be null, before the meeting check
            // below runs.
            SchemeCallEvent?.Invoke(Link);
            App.RunOnUIThread(() =>
            {
                // Acts only when a meeting is marked active and login has succeeded; otherwise the
                // UI-thread work does nothing.
                if (CallService.GetService().IsMeeting && AccountService.GetService().IsLoginSuccessed)
                {
                    var callSessionWin = WindowHelper.FindWindow<CallSessionWindow>();
                    // A missing or hidden call window leads to the else branch, which clears
                    // IsMeeting without asking the user.
                    if (callSessionWin != null && callSessionWin.IsVisible)
                    {
                        string title = Res.GetString("JoinMeeting");
                        string message = Res.GetString("confirmJoinMeetingHint");
                        MessageBoxResult result = CustomMessageBox.Show(title, message, callSessionWin);
                        if (result == MessageBoxResult.OK)
                        {
                            // AnonymousLogin is read before the chat window closes and written
                            // back afterwards, so its value survives CloseMeetingChatWindow.
                            bool isAnonymousLogin = AccountService.GetService().AnonymousLogin;
                            // Flags that the current call is ending because of the link join.
                            CallService.GetService().EndCallForLinkJoinMeeting = true;
                            ViewModelLocator.Instance.CallSessionVM?.CloseMeetingChatWindow();
                            AccountService.GetService().AnonymousLogin = isAnonymousLogin;
                        }
                        else
                        {
                            // Cancelling leaves the current meeting and all flags as they were.
                            return;
                        }
                    }
                    else
                    {
                        CallService.GetService().IsMeeting = false;
                    }
                }
            });
        }        
    }
}
