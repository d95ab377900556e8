/*
 * Keeps the client's annotation state and relays annotation commands and drawing strokes to the
 * Galvelio SDK. That state covers who opened annotation, whether the tool is enabled, stroke width
 * and capture rectangles. StartAnnotation and StopAnnotation set IsAnnotationOpenBySelf before
 * calling the SDK, so the flag records the last local request rather than any SDK reply.
 * StartAnnotationDrawing carries color and width along with its points, while
 * ContinueAnnotationDrawing sends only points plus an isComplete flag. The EnableAnnotation getter
 * recomputes its answer from ContentService's sharing type and ForbidOthersAnnotateEnable on every
 * read.
 */
using log4net;
using System;
using System.Collections.Generic;
using VellaLix.Service;
using VellaLix.Service.RestAPI;
using WinXYSDK;
using System.Drawing;
using System.Windows;
using FenmeVex.ViewModel;
using FenmeVex.Module;

namespace FenmeVex.Service
{
    /**
     * 标记服务
     */
    public class AnnotationService
    {
        #region 单实例
        private static readonly ILog Log = LogManager.GetLogger("AnnotationService");
        /// <summary>
        /// Lazy builds the single instance on the first GetService call.
        /// </summary>
        private static readonly Lazy<AnnotationService> Lazy = new Lazy<AnnotationService>(() => new AnnotationService());
        public static AnnotationService GetService()
        {
            return Lazy.Value;
        }

        private AnnotationService()
        {
        }
        #endregion

        /// <summary>
        /// Set true by StartAnnotation and false by StopAnnotation; UpdateAnnotation takes its own
        /// isOpenBySelf argument instead of reading this.
        /// </summary>
        public bool IsAnnotationOpenBySelf { get; set; } = false;

        /// <summary>
        /// 批注状态
        /// </summary>
        public AnnotationStateInfoManaged AnnotationStateInfo { get; set; } = new AnnotationStateInfoManaged();
        // <summary>
        // 视频流信息, new， Annotation Only， 不下发AnnotationStateInfoManaged
        // </sumary>
        public VideoStreamInfoManagedAnnotation AnnotationVideoStreamInfo
        {
            get; set;
        } = new VideoStreamInfoManagedAnnotation();

        //是否是手动开启批注
        public bool IsManualOpenAnnotation { get; set; } = false;
        //全局开关
        public bool ForbidOthersAnnotateEnable { get; set; } = false;
        /// <summary>
        /// Backing value; the getter overwrites it on every read, so a value given to the setter
        /// lasts only until the next read.
        /// </summary>
        private bool mEnableAnnotation = true;
        //是否开启批注工具
        public bool EnableAnnotation { 
            get
            {
                // Local media sharing disables the tool, and any other sharing type enables it.
                if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaLocal
                    || ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaLocal)
                {
                    mEnableAnnotation = false;
                }
                else {
                    mEnableAnnotation = true;
                }
                //设置全局开关
                if (ForbidOthersAnnotateEnable)
                {
                    // The global switch overrides the sharing check, so forbidding others always
                    // yields false.
                    mEnableAnnotation = false;
                }
                // Every read of the property writes this log line.
                Log.Info($"_bEnableAnnotation :{mEnableAnnotation}");
                return mEnableAnnotation;
            }
            set {
                mEnableAnnotation = value;
            }
        }
        /// <summary>
        /// Annotation stroke width, starting at 3.
        /// </summary>
        public int CurrentAnnoWidth { get; set; } = 3;
        //采集最外层矩形框大小(白板)
        public Rectangle RectAnotation { get; set; }
        //采集最外层矩形框大小(非白板)
        public Rectangle Rect
        {
            get; set;
        }

        /// <summary>
        /// 断开批注WebSocket连接
        /// </summary>
        public void DisconnectAnnotationWs()
        {
            GalvelioServiceFactory.getGalvelioService().disconnectAnnotationWs();
        }

        /// <summary>
        /// 开启批注服务
        /// </summary>
        /// <param name="callIndex">通话ID</param>
        public void StartAnnotation(int callIndex)
        {
            IsAnnotationOpenBySelf = true;
            GalvelioServiceFactory.getGalvelioService().startAnnotation(callIndex);
        }

        /// <summary>
        /// 停止批注服务
        /// </summary>
        /// <param name="callIndex">通话ID</param>
        public void StopAnnotation(int callIndex)
        {
            IsAnnotationOpenBySelf = false;
            GalvelioServiceFactory.getGalvelioService().stopAnnotation(callIndex);
        }

        /// <summary>
        /// 更新批注状态
        /// </summary>
        public void UpdateAnnotation(AnnotationStateInfoManaged info, bool isOpenBySelf)
        {
            GalvelioServiceFactory.getGalvelioService().updateAnnotation(info, isOpenBySelf);
        }

        #region 批注绘图
        public void StartAnnotationDrawing(string color, int width, List<System.Windows.Point> pointList, string cid = "")
        {
            // Color and width are sent only with this call; the continuation call carries points
            // alone.
            GalvelioServiceFactory.getGalvelioService().startAnnotationDrawing(color, width, pointList, "");
        }

        public void ContinueAnnotationDrawing(List<System.Windows.Point> pointList, bool isComplete, string cid = "")
        {
            GalvelioServiceFactory.getGalvelioService().continueAnnotationDrawing(pointList, isComplete, "");
        }

        public void NotifyAnnotationRecved(string cid)
        {
            // Acknowledges to the SDK the annotation identified by cid.
            GalvelioServiceFactory.getGalvelioService().notifyAnnotationRecved(cid);
        }

        public void SetStartAnnotationWithClear(bool clear)
        {
            // Only records whether a later annotation start clears existing marks; it does not
            // start annotation itself.
            GalvelioServiceFactory.getGalvelioService().SetStartAnnotationWithClear(clear);
        }

        public void ClearAnnotation()
        {
            GalvelioServiceFactory.getGalvelioService().clearAnnotation();
        }

        #endregion 批注绘图
    }
}
