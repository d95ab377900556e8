/*
 * Holds the device and media settings handed to the media engine, plus the video limits of one
 * call. Only the device type is derived; every other field is set one by one after construction.
 */
using VellaLix.Utils;

namespace VellaLix.Service.Types
{
    /// <summary>The settings this device hands to the media engine for its calls.</summary>
    public class Provision
    {
        public Provision(WinDeviceType type, CPUSpec cpu)
        {
            // PC_CLIENT becomes "PC"; any other type is sent as its enum name, as ToString gives
            // it.
            deviceType = type == WinDeviceType.PC_CLIENT ? "PC" : type.ToString();
            this.cpu = cpu;
        }

        public CPUSpec cpu;
        public string deviceType;
        public long deviceId;
        public string id;
        public string uri = "@DESK";
        public string displayName;
        public string softwareVersion;
        public string mediaConfig;
        public string RemoteSDKConfig;
        public bool enableIce;
        public bool enableFaceDetect;
        public int feccOri;
        public string KEY_FORCE_MEDIA_REMOTE_ADDR;
        public string SocksProxyIp;
        public int SocksProxyPort;
        public string SocksProxyUserName;
        public string SocksProxyPassword;
        public int maxFrameRateRx;
        public int maxFrameRateTx;
        public int maxResolutionRx;
        public int maxResolutionTx;
        public bool enableThumb360p;
        public int layoutMode;
        public string encoderGroups;
        public int KEY_DBA_DOWN_LINK_LIMIT;
        public int KEY_DBA_UP_LINK_LIMIT;
    }

    /// <summary>Video limits of the current call.</summary>
    public class AppVideoParam
    {
        public int MaxRxFrameRate { get; set; }
        public int MaxTxFrameRate { get; set; }
        public int MaxRxResolution { get; set; }
        public int MaxTxResolution { get; set; }
        public bool EnableThumb360p { get; set; }
        public int layoutMode { get; set; }
        public string EncoderGroupsPVTX { get; set; }
        public int MaxBandwidth { get; set; }
    }
}
