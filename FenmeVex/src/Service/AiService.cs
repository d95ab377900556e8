/*
 * Holds process-wide AI and face-detection state and forwards badge and face-detection commands to
 * the Galvelio SDK service. That state is a user-info cache, AI parameter lookups and the layout
 * mode. Face-detection options are bits in ConfigService's LocalSetting.mFaceDetectSetting: bit 0
 * broadcasts the electronic badge, bit 1 shows remote face info, and bit 2 picks badge over scan
 * display. The setters for bits 0 and 1 rewrite the bit, restart the SDK face-detection service
 * through UpdateFDService and then persist the setting, so the getters read what the SDK was last
 * told.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using FenmeVex.Common;
using FenmeVex.Common.Util;
using VellaLix.Service;
using VellaLix.Service.RestAPI;
using FenmeVex.ViewModel;
using System;
using System.Collections.Generic;
using FenmeVex.Common.Event;
using WinXYSDK;
using VellaLix.Module.RestAPI;
using VellaLix.Util;
namespace FenmeVex.Service
{
    public class AiService
    {
        #region 单实例
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger("AiService");
        /// <summary>
        /// Lazy defers construction to the first GetService call and, in its default thread-safe
        /// mode, builds a single instance even when threads race.
        /// </summary>
        private static readonly Lazy<AiService> Lazy = new Lazy<AiService> (() => new AiService ());
        public static AiService GetService ()
        {
            return Lazy.Value;
        }

        private AiService()
        {
        }
        #endregion

        #region prop
        /// <summary>
        /// Keyed by userId; UpdateAiUserInfo writes entries and FindAiUserInfo reads them.
        /// </summary>
        public Dictionary <int, AiUserInfoResponse> AiUserInfoDict
        {
            get; set;
        } = new Dictionary <int, AiUserInfoResponse> ();

        /// <summary>
        /// Looked up by call URI in FindAiParam; nothing in this class adds entries.
        /// </summary>
        public Dictionary <String, AIParamManaged> AiParamDict
        {
            get; set;
        } = new Dictionary <String, AIParamManaged> ();

        public Dictionary<string, AIParamManaged> ElecBadgePidAiParamDict
        {
            get; set;
        } = new Dictionary<string, AIParamManaged>();


        public bool IsCallLayoutAiOn
        {
            get; set;
        } = false;

        /// <summary>
        /// Type number of the face-detection service last started by UpdateFDService: 2 for badge
        /// broadcast, 0 for remote face info, and -1 before any start. When both options are off it
        /// keeps its old value, so the next update stops that same type again.
        /// </summary>
        public int FDServiceBusiType
        {
            get; set;
        } = -1;

        private AiLayoutMode mAiMode = AiLayoutMode.NONE;
        public AiLayoutMode AiMode
        {
            get
            {
                return mAiMode;
            }
            set
            {
                // Setting the current mode again returns here, so neither the badge reset nor the
                // log runs.
                if (mAiMode == value)
                    return;

                // Entering LECTURE first pushes a badge whose only set field is sourceId
                // "LocalPreview" to the SDK, and only then stores the new mode.
                if(value == AiLayoutMode.LECTURE)
                {
                    BadgeInfoManaged badge = new BadgeInfoManaged();
                    // broadcast preview mode, aipc should clear badge texs
                    badge.sourceId = "LocalPreview";
                    UpdateBadgeInfo(badge);
                }

                Log.Info("[FD] aimode change clear badge texs");

                mAiMode = value;
            }
        }

        /// <summary>
        /// Empties the per-pid parameter map and then passes null to the SDK badge update.
        /// </summary>
        public void ResetAllELectronicBadge()
        {
            ElecBadgePidAiParamDict.Clear();

            UpdateBadgeInfo(null);
        }
        #endregion

        #region function
        /// <summary>
        /// Returns null, rather than throwing, when the userId has no entry.
        /// </summary>
        public AiUserInfoResponse FindAiUserInfo(int userId)
        {
            if (AiUserInfoDict.ContainsKey(userId))
            {
                return AiUserInfoDict[userId];
            }

            return null;
        }

        /// <summary>
        /// Returns null when the call URI has no entry.
        /// </summary>
        public AIParamManaged FindAiParam(String calluri)
        {
            if (AiParamDict.ContainsKey(calluri))
            {
                return AiParamDict[calluri];
            }

            return null;
        }

        /// <summary>
        /// Adds or replaces by info.userId, so a second response for the same user overwrites the
        /// first; a null info is ignored.
        /// </summary>
        public void UpdateAiUserInfo(AiUserInfoResponse info)
        {
            if (info == null || AiUserInfoDict == null)
            {
                return;
            }

            AiUserInfoDict[info.userId] = info;
        }

        #endregion function about FaceDetection settings
        public void SetFaceDetectDisplayMode(FaceInfoDisplayMode mode)
        {
            if (mode == FaceInfoDisplayMode.BADGE)
            {
                // Sets bit 2 (value 4) to choose badge display; any other mode clears it with a
                // mask that keeps bits 0-1 and 3-7. This setter only changes the in-memory bit and
                // calls neither UpdateFDService nor UpdateLocalSetting.
                ConfigService.GetService().LocalSetting.mFaceDetectSetting |= (1 << 2);
            }
            else
            {
                ConfigService.GetService().LocalSetting.mFaceDetectSetting &= 0b11111011;
            }
        }
        public FaceInfoDisplayMode GetFaceDetectDisplayMode()
        {
            // Shifts bit 2 down and masks it, giving 0 for scan and 1 for badge. For example, a
            // setting of 0b110 gives (6 >> 2) & 1 = 1, which is badge.
            byte faceinfo = (byte)((ConfigService.GetService().LocalSetting.mFaceDetectSetting >> 2) & 1);

            if (faceinfo == 0)
            {
                return FaceInfoDisplayMode.SCAN;
            }
            else if (faceinfo == 1)
            {
                return FaceInfoDisplayMode.BADGE;
            }
                
            return FaceInfoDisplayMode.BADGE;

        }

        public void SetFaceDetectRemoteFaceInfo(bool opened)
        {
            if (opened)
            {
                // Bit 1 (value 2) is the remote-face-info switch; clearing it uses a mask that
                // keeps bits 0 and 2-7.
                ConfigService.GetService().LocalSetting.mFaceDetectSetting |= (1 << 1);
            }
            else
            {
                ConfigService.GetService().LocalSetting.mFaceDetectSetting &= 0b11111101;
            }
            // The service restart runs before persisting, and both run whether or not the bit
            // actually changed.
            UpdateFDService();
            ViewModel.StringDbManager.GetInstance().UpdateLocalSetting();
        }
        public bool GetFaceDetectBroadcastBadge()
        {
            if ((ConfigService.GetService().LocalSetting.mFaceDetectSetting & 1) == 1)
            {
                return true;
            }
            return false;
        }
        public bool GetFaceDetectRemoteFaceInfo()
        {
            // Masking with 1 << 1 yields 0 or 2, so comparing to 2 tests bit 1.
            if ((ConfigService.GetService().LocalSetting.mFaceDetectSetting & (1 << 1)) == 2)
            {
                return true;
            }
            return false;
        }
        public void SetFaceDetectBroadcastBadge(bool opened)
        {
            if (opened)
            {
                ConfigService.GetService().LocalSetting.mFaceDetectSetting |= 1;
                // Only the enabling path turns local face detection on; the disabling path leaves
                // EnableLocalFD untouched and just writes the JSON flag.
                EnableLocalFD(true);
                ConfigService.GetService().SetJsonConfig("{\"electronicBadge\":True}");
                Log.Info("[fd] set electronicBadge : true");
            }
            else
            {

                ConfigService.GetService().LocalSetting.mFaceDetectSetting &= 0b11111110;

                ConfigService.GetService().SetJsonConfig("{\"electronicBadge\":False}");
                Log.Info("[fd] set electronicBadge : false");
            }
            UpdateFDService();
            ViewModel.StringDbManager.GetInstance().UpdateLocalSetting();
        }

        /// <summary>
        /// Always stops the previously recorded type, then starts at most one new type from the
        /// current bits, with badge broadcast taking precedence. A setting of 0b011 starts type 2,
        /// 0b010 starts type 0, and 0b000 starts nothing and leaves FDServiceBusiType unchanged.
        /// </summary>
        void UpdateFDService()
        {
            var previousType = FDServiceBusiType;

            SetFd(previousType, false);

            Log.InfoFormat("[fd] stop service type: {0}", previousType);

            var broadCast = GetFaceDetectBroadcastBadge();
            var remoteFaceInfo = GetFaceDetectRemoteFaceInfo();
            if (broadCast)
            {
                FDServiceBusiType = 2;

                GetService().SetFd(FDServiceBusiType, true);

                Log.InfoFormat("[fd] start service type: {0}", FDServiceBusiType);
            }
            else if (remoteFaceInfo)
            {
                FDServiceBusiType = 0;

                GetService().SetFd(FDServiceBusiType, true);

                Log.InfoFormat("[fd] start service type: {0}", FDServiceBusiType);
            }                    
        }
        #region SDK
        public void UpdateBadgeInfo(BadgeInfoManaged info)
        {
            GalvelioServiceFactory.getGalvelioService().UpdateBadgeInfo(info);
        }

        public void GetAiUserInfo(int userId)
        {
            GalvelioServiceFactory.getGalvelioService()?.restGetAiUserInfo(userId);
        }

        public void EnableLocalFD(bool enabled)
        {
            GalvelioServiceFactory.getGalvelioService().enableLocalFD(enabled);
        }

        /// <summary>
        /// type selects the SDK face-detection service; isStart false stops it.
        /// </summary>
        public void SetFd(int type, bool isStart)
        {
            GalvelioServiceFactory.getGalvelioService().fdService(type, isStart);
        }
        #endregion SDK
    }
}
