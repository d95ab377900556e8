/*
 * Wraps the Galvelio SDK's audio features for the application. These include device lists and
 * selection, speaker and microphone volume and mute, ringtone playback, peak metering, per-source
 * render and capture limits and AEDumper audio capture. Most methods forward straight to the SDK;
 * those using ?. give null, 0 or no action when the SDK service is missing, while the rest call it
 * directly. Local state is limited to the audio-test flag with its change observable and the
 * AEDumper folder paths. SDK DRC gain notifications are fed back into SetAudioInDRCParam.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using FenmeVex.Common;
using VellaLix.Service.RestAPI.Rx;
using FenmeVex.View;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Call.Tone;
using VellaLix.Module.XyCall;
using VellaLix.Service;
using VellaLix.Service.Message;
using VellaLix.Service.Message.MediaStatus;
using VellaLix.Service.RestAPI;
using VellaLix.Service.Serialize;
using VellaLix.Util;
using System;
using System.IO;
using System.Reactive.Linq;
using System.Windows;
using WinXYSDK;

namespace FenmeVex.Service
{
    public class AudioService
    {

        #region instance
        private static readonly ILog Log = LogManager.GetLogger("AudioService");

        /// <summary>
        /// Lazy runs the constructor on the first GetService call, and the constructor calls
        /// AccessEvents on the SDK service without a null check, so the SDK service must exist by
        /// then.
        /// </summary>
        private static readonly Lazy<AudioService> Lazy = new Lazy<AudioService>(() => new AudioService());
        public static AudioService GetService()
        {
            return Lazy.Value;
        }

        private AudioService()
        {
            // Each DRC gain notification, raised on the SDK's own thread, is handed to the
            // application's dispatcher, so SetAudioInDRCParam runs on the UI thread.
            GalvelioServiceFactory.getGalvelioService().AccessEvents().OnInDRCNotify += (notify) =>
            {
                Observable.Return(notify.gain).ObserveOn(Application.Current.Dispatcher).XySubscribe(SetAudioInDRCParam);
            };
        }
        #endregion

        /// <summary>
        /// Backing flag for IsAudioTesting.
        /// </summary>
        bool mIsAudioTesting = false;

        /* 本端混音*/
        public AudioMeterInfoManaged[] AudioMeterInfos { get; set; } = null;

        /// <summary>
        /// Private, so only the IsAudioTesting setter raises it.
        /// </summary>
        private event Action<bool> mAudioTestChangedEvent;

        public IObservable<bool> AudioTestChangedEvent
        {
            get
            {
                // Each subscription adds a handler to mAudioTestChangedEvent and disposing it
                // removes that handler.
                return Observable.FromEvent<bool>((action) => this.mAudioTestChangedEvent += action, (action) => this.mAudioTestChangedEvent -= action);
            }
        }

        public bool IsAudioTesting
        {
            get
            {
                return mIsAudioTesting;
            }
            set
            {
                // Assigning the current value returns early, so subscribers hear only real
                // changes.
                if (mIsAudioTesting == value)
                    return;

                mIsAudioTesting = value;

                // Raised after the field is updated, so a handler that reads IsAudioTesting sees
                // the new value.
                mAudioTestChangedEvent?.Invoke(mIsAudioTesting);
            }
        }

        #region Aedumper
        //aedumper采集音频开关
        public bool EnabledAEDumper { get; set; } = true;
        //是否正在采集音频
        public bool IsAEDump { get; set; } = false;
        //aedumper 路径
        public string AEDumperPath
        {
            get
            {
                // Recomputed on each read from AppPathUtils.GetAppDataPath, with an "AEDumper"
                // subfolder.
                return AppPathUtils.GetAppDataPath() + "\\AEDumper";
            }
        }
        //音频采集压缩文件路径
        public string AEDumperUploadPath
        {
            get
            {
                // A separate folder beside AEDumperPath, so the recursive delete in InitAEDumper
                // does not touch it.
                return AppPathUtils.GetAppDataPath() + "\\AEDumperUpload";
            }
        }

        //音频采集结果文件路径
        public string AEDumperSavePath
        {
            get
            {
                // Lies inside AEDumperPath and ends with a backslash, so a file name can be
                // appended directly; InitAEDumper's delete of AEDumperPath removes it too.
                return AEDumperPath + "\\audiodump.save\\";
            }
        }



        /// <summary>
        /// When EnabledAEDumper is on, the dump folder is wiped, recreated and handed to the SDK
        /// with 500, the value the EnableAEDumper wrapper names capacityInMB. When it is off, the
        /// SDK dumper is switched off.
        /// </summary>
        public void InitAEDumper()
        {
            Log.Info($"InitAEDumper, enter, mEnabledAEDumper: {EnabledAEDumper.ToString()}");
            if (EnabledAEDumper)
            {
                try
                {
                    if (Directory.Exists(AEDumperPath))
                    {
                        // The recursive delete removes every earlier dump, including the
                        // audiodump.save results.
                        Directory.Delete(AEDumperPath, true);
                    }
                    Directory.CreateDirectory(AEDumperPath);
                }
                catch (Exception e)
                {
                    // A failed delete or create is only logged, and the SDK is still enabled with
                    // the same path.
                    Log.Warn($"AEDumperPath e: {e}");
                }
                GalvelioServiceFactory.getGalvelioService()?.enableAEDumper(AEDumperPath, 500);
            }
            else
            {
                GalvelioServiceFactory.getGalvelioService()?.disableAEDumper();

            }
            Log.Info($"InitAEDumper, exit.");
        }

         /// <summary>
         /// Takes path and capacity from the caller; unlike InitAEDumper, it neither checks
         /// EnabledAEDumper nor prepares the folder.
         /// </summary>
         public void EnableAEDumper(string path, uint capacityInMB)
         {
             GalvelioServiceFactory.getGalvelioService().enableAEDumper(path, capacityInMB);
         }

        public void DisableAEDumper()
        {
            GalvelioServiceFactory.getGalvelioService().disableAEDumper();
        }

        public void MarkAEDumper()
        {
             GalvelioServiceFactory.getGalvelioService().markAEDumper();
        }

        #endregion Aedumper

        /// <summary>
        /// 获取扬声器音量
        /// </summary>
        /// <returns>0 - 100</returns>
        public int GetSpeakerEndpointVolumeScaler()
        {
            // The SDK returns a float scale, which is multiplied by 100 and truncated by the cast,
            // so 0.456 becomes 45. A missing service gives 0.
            return (int)((GalvelioServiceFactory.getGalvelioService()?.GetSpeakerEndpointVolumeScaler() ?? 0) * 100);
        }

        /// <summary>
        /// 设置扬声器音量
        /// 0 - 100
        /// </summary>
        /// <param name="value"></param>
        public void SetSpeakerEndpointVolumeScaler(int value)
        {
            // Divides by 100 as a double and narrows to float, so 45 becomes 0.45f. The float
            // overload further down takes the raw scale: an int argument picks this method and a
            // float argument picks that one.
            GalvelioServiceFactory.getGalvelioService()?.SetSpeakerEndpointVolumeScaler((float)(value / 100d));
        }

        /// <summary>
        /// 获取麦克风音量
        /// </summary>
        /// <returns></returns>
        public int GetMicEndpointVolumeScaler()
        {
            // Same scaling as the speaker getter: 0.8 from the SDK becomes 80, and a missing
            // service gives 0.
            return (int)((GalvelioServiceFactory.getGalvelioService()?.GetMicEndpointVolumeScaler() ?? 0) * 100);
        }

        /// <summary>
        /// 设置麦克风音量
        /// 0 - 100
        /// </summary>
        /// <param name="value"></param>
        public void SetMicEndpointVolumeScaler(int value)
        {
            // Same conversion as the speaker setter: 80 becomes 0.8f.
            GalvelioServiceFactory.getGalvelioService()?.SetMicEndpointVolumeScaler((float)(value / 100d));
        }

        /// <summary>
        /// 开启语音强度采集
        /// </summary>
        /// <param name="enabled"></param>        
        public void SetAudioPeakMeterEnabled(bool enabled)
        {
            GalvelioServiceFactory.getGalvelioService()?.setAudioPeakMeterEnabled(enabled);
        }


        /// <summary>
        /// 播放铃声
        /// </summary>
        /// <param name="wavfile">文件名</param>
        /// <param name="loopTimes">播放次数</param>
        public void StartPlayRing(string wavfile, int loopTimes)
        {
            // loopTimes is passed to the SDK unchanged.
            GalvelioServiceFactory.getGalvelioService()?.StartPlayRing(wavfile, loopTimes);
        }

        /// <summary>
        /// 停止播放。
        /// </summary>
        public void StopPlayRing()
        {
            GalvelioServiceFactory.getGalvelioService()?.StopPlayRing();
        }





        /// <summary>
        /// 获取音频采集设备列表
        /// </summary>
        /// <returns>列表</returns>
        public MediaDevInfoManaged[] GetAudioCaptureDevList()
        {
            // Returns null when the SDK service is unavailable.
            return GalvelioServiceFactory.getGalvelioService()?.GetMediaDevList(MediaDevTypeManaged.MediaDevType_AudioCapture);
        }

        /// <summary>
        /// 获得音频渲染设备的列表
        /// </summary>
        /// <returns></returns>
        public MediaDevInfoManaged[] GetAudioRenderDevList()
        {
            // Returns null when the SDK service is unavailable.
            return GalvelioServiceFactory.getGalvelioService()?.GetMediaDevList(MediaDevTypeManaged.MediaDevType_AudioRender);
        }

        /// <summary>
        /// 选择音频采集或渲染设备
        /// </summary>
        /// <param name="chooseDevParams"></param>
        public void ChooseAudioDev(ChooseDevParamManaged chooseDevParams)
        {

            GalvelioServiceFactory.getGalvelioService().ChooseMediaDev(chooseDevParams);
        }

        public void ResetAudioCapture(AudioEndpointOrdinalManaged ordinal)
        {
            GalvelioServiceFactory.getGalvelioService().ResetAudioCapture(ordinal);
        }

        public void ResetAudioRender(AudioEndpointOrdinalManaged ordinal)
        {
            GalvelioServiceFactory.getGalvelioService().ResetAudioRender(ordinal);
        }

        public AudioMeterInfoManaged[] GetRemoteAudioMeters()
        {
            return GalvelioServiceFactory.getGalvelioService().GetRemoteAudioMeters();
        }


        public void AudioRenderLimitSourceKey(int sourceKey, bool enable, bool isContent)
        {
            GalvelioServiceFactory.getGalvelioService().AudioRenderLimitSourceKey(sourceKey, enable, isContent);
        }

        public void AudioCaptureLimitSourceKey(int sourceKey, bool enable, bool isContent)
        {
            GalvelioServiceFactory.getGalvelioService().AudioCaptureLimitSourceKey(sourceKey, enable, isContent);
        }

        public void ClearAudioRenderLimitSourceKey(bool isContent)
        {
            GalvelioServiceFactory.getGalvelioService().ClearAudioRenderLimitSourceKey(isContent);
        }

        public void ClearAudioCaptureLimitSourceKey(bool isContent)
        {
            GalvelioServiceFactory.getGalvelioService().ClearAudioCaptureLimitSourceKey(isContent);
        }

        public void SetSpeakerEndpointVolumeScaler(float level)
        {
            // Passes level straight to the SDK without the /100 conversion of the int overload, so
            // 0.5f here matches 50 there.
            GalvelioServiceFactory.getGalvelioService().SetSpeakerEndpointVolumeScaler(level);
        }

        public void SetMicEndpointVolumeScaler(float level)
        {
            // The raw-scale counterpart of the int microphone setter: 0.8f here matches 80 there.
            GalvelioServiceFactory.getGalvelioService().SetMicEndpointVolumeScaler(level);
        }

        public void SetSpeakerVolume(int volume)
        {
            GalvelioServiceFactory.getGalvelioService().SetSpeakerVolume(volume);
        }

        public void SetSpeakerMute(bool bMute)
        {
            GalvelioServiceFactory.getGalvelioService().SetSpeakerMute(bMute);
        }

        public void SetMute(int callIndex, bool bMute, MediaMuteTypeManaged type = MediaMuteTypeManaged.MediaMuteType_Send)
        {
            // type defaults to MediaMuteType_Send when the caller omits it.
            GalvelioServiceFactory.getGalvelioService().SetMute(callIndex, bMute, type);
        }

        public void SetMicMute(int callIndex, bool bMute)
        {
            GalvelioServiceFactory.getGalvelioService().SetMicMute(callIndex, bMute);
        }

        /// <summary>
        /// 设置静音麦克风
        /// </summary>
        /// <param name="bMute"></param>
        public void SetSysMicMute(bool bMute)
        {
            GalvelioServiceFactory.getGalvelioService().SetSysMicMute(bMute);
        }

        /// <summary>
        /// 获取扬声器音量
        /// </summary>
        public int GetSpeakerVolume()
        {
            return GalvelioServiceFactory.getGalvelioService().GetSpeakerVolume();
        }

        /// <summary>
        /// 获取麦克风音量大小
        /// </summary>
        public int GetMicOutEnergy()
        {
            return GalvelioServiceFactory.getGalvelioService().GetMicOutEnergy();
        }

        /// <summary>
        /// 设置音量增量
        /// </summary>
        public void SetAudioInDRCParam(int gain)
        {
            // The constructor's DRC subscription also calls this with each notified gain, on the
            // UI dispatcher.
            GalvelioServiceFactory.getGalvelioService().setAudioInDRCParam(gain);
        }

    }
}
