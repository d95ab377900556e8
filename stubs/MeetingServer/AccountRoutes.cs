// Part of the meeting-server stand-in (see MeetingServer.cs): verification codes, QR login,
// registration, passwords, third-party and enterprise login.
namespace MeetingServer
{
    public partial class MeetingServer
    {
        private void RegisterAccountRoutes()
        {
        }
    }
}
