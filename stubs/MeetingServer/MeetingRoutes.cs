// Part of the meeting-server stand-in (see MeetingServer.cs): what a client asks about meetings.
namespace MeetingServer
{
    public partial class MeetingServer
    {
        private void RegisterMeetingRoutes()
        {
        }
    }
}
