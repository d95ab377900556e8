// Stand-in for the native media SDK's managed wrapper (WinXYSDK), which cannot be had here.
// The core library only passes this type along (RestAPI.UpdateCallInfo, RestUris.UpdateCallInfo).
namespace WinXYSDK
{
    /// <summary>The state of the current call as the media SDK reports it.</summary>
    public class CallStateChangedInfoManaged
    {
    }
}
