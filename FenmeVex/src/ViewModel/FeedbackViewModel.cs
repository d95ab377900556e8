/*
 * Backs the feedback page: on construction it fills FeedbackModel with contact details and
 * visibility flags from AppUIManager and CustomService. UploadLogCommand takes the typed feedback,
 * trims and cleans it, clears the input, shows a hint for three seconds through a DispatcherTimer,
 * and then passes the text to LogService for log upload. When the view unloads, the handler is
 * detached and any running timer is stopped.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using FenmeVex.Model;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.Utils;
using System;
using System.Windows;
using System.Windows.Threading;

namespace FenmeVex.ViewModel
{
    public class FeedbackViewModel : XyBasePageViewModel<IPageView>
    {
        private RelayCommand mUploadLogCommand;
        private ILog mlog = LogManager.GetLogger("FeedbackViewModel");

        public FeedbackModel FeedbackModel { get; private set; } = new FeedbackModel();

        /// <summary>
        /// Non-null only while the hint is showing; a new timer replaces it on each successful
        /// submit.
        /// </summary>
        private DispatcherTimer mTimer = null;

        public FeedbackViewModel(IPageView view) : base(view)
        {
            // Hooking Unloaded is what stops the hint timer when the page goes away.
            view.Unloaded += ReleaseResource;

            RegisterEvent();
            Init();
        }

        private void RegisterEvent()
        {
        }
        #region UnRegisterEvent
        private void ReleaseResource(object sender, RoutedEventArgs e)
        {
            UnRegisterEvent();
        }
        public void UnRegisterEvent()
        {
            Cleanup();
            view.Unloaded -= ReleaseResource;
            // Stopping here keeps a pending tick from touching the model after the view is gone.
            mTimer?.Stop();
            mTimer = null;
        }
        public override void Cleanup()
        {
            base.Cleanup();
        }
        #endregion

        #region 日志
        /// <summary>
        /// 打包上传日志
        /// </summary>
        public RelayCommand UploadLogCommand
        {
            get
            {
                // Created on first access, so later reads return the same command instance.
                if (mUploadLogCommand == null)
                {
                    mUploadLogCommand = new RelayCommand(() =>
                    {
                        UploadLog();
                    });
                }
                return mUploadLogCommand;
            }
        }

        private void UploadLog()
        {
            //反馈问题
            if (!StringHelper.IsEmpty(FeedbackModel.FeedbackContent))
            {
                string comment = FeedbackModel.FeedbackContent;
                // Text over 1024 characters is cut first, e.g. 1500 characters keeps the first
                // 1024; removing '#' afterwards can shorten it further.
                if (FeedbackModel.FeedbackContent.Length > 1024)
                {

                    comment = FeedbackModel.FeedbackContent.Substring(0, 1024);

                }
                comment = comment.Replace("#", "");// # 有特殊含义，后端收到后会出错
                mlog.Info($"send feedback with comment {comment}");
                // The hint shows and the input clears before the upload call; the local comment
                // still holds the text, so clearing does not affect what is uploaded.
                ShowUploadSuccess();
                LogService.GetService().UploadLog(comment);
            }
        }
        #endregion

        #region 反馈提示
        /// <summary>
        /// 定时事件
        /// </summary>
        private void DateAndTimerEvent(object sender, EventArgs e)
        {
            mlog.Info($"DateAndTimerEvent--FeedbackHintBdVisibility:{FeedbackModel.FeedbackHintBdVisibility}");
            // The hint is hidden on the first tick and the timer is dropped, so the timer acts as
            // a one-shot delay.
            FeedbackModel.FeedbackHintBdVisibility = Visibility.Collapsed;
            if (mTimer != null)
            {
                mTimer.Stop();
                mTimer = null;
            }

        }
        #region 初始反馈提示以及定时关闭提示
        private void InitTimer()
        {
            mlog.Info($"InitTimer--FeedbackHintBdVisibility:{FeedbackModel.FeedbackHintBdVisibility}");
            FeedbackModel.FeedbackHintBdVisibility = Visibility.Visible;

            mlog.Info($"mTimer null:{mTimer == null},Enabled:{mTimer?.IsEnabled},hashCode:{mTimer?.GetHashCode()}");
            // A second submit within three seconds stops the old timer and starts a fresh one, so
            // the hint stays visible for a full three seconds after the latest submit.
            mTimer?.Stop();
            mTimer = new DispatcherTimer();
            mTimer.Tick += new EventHandler(DateAndTimerEvent);
            //设置更新频率
            mTimer.Interval = new TimeSpan(0, 0, 0, 3);
            mTimer.Start();
        }

        #endregion
        #endregion

        #region 反馈

        private void InitFeedbackModel()
        {
            // The property initializer normally makes this non-null already; this only guards a
            // later reset.
            if (FeedbackModel == null)
            {
                FeedbackModel = new FeedbackModel();
            }
            FeedbackModel.ServiceInfoVisible = AppUIManager.GetManager().FeedbackServiceInfoVisible;
            FeedbackModel.CustomServiceGalvelio = CustomService.GetService().GetVideoServiceNumber();
            FeedbackModel.OfficialSite = CustomService.GetService().GetOfficialSite();
            FeedbackModel.CustomerServicePhone = CustomService.GetService().GetPhoneServiceNumber();
            FeedbackModel.QRCodeVisible = AppUIManager.GetManager().WeChatServiceImageVisible;
            FeedbackModel.No1InfoVisible = AppUIManager.GetManager().CustomServiceInfo1Visible;
            FeedbackModel.No2InfoVisible = AppUIManager.GetManager().CustomServiceInfo2Visible;
            FeedbackModel.No3InfoVisible = AppUIManager.GetManager().CustomServiceInfo3Visible;
            // These checks only collapse entries whose value is empty; non-empty entries keep
            // whatever visibility the model already has.
            if (string.IsNullOrEmpty(FeedbackModel.CustomServiceGalvelio))
            {
                FeedbackModel.CustomServiceGalvelioVisibility = Visibility.Collapsed;
            }
            if (string.IsNullOrEmpty(FeedbackModel.OfficialSite))
            {
                FeedbackModel.OfficialSiteVisibility = Visibility.Collapsed;
            }
            if (string.IsNullOrEmpty(FeedbackModel.CustomerServicePhone))
            {
                FeedbackModel.CustomeServicePhoneVisiBility = Visibility.Collapsed;
            }
        }

        #endregion

        private void Init()
        {
            InitFeedbackModel();
        }
        private void ShowUploadSuccess()
        {
            FeedbackModel.FeedbackContent = string.Empty;
            InitTimer();
        }
    }


}
