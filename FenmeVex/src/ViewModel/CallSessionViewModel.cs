using System.Windows;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// View model of the meeting in progress.
    /// </summary>
    public class CallSessionViewModel : XyBaseWindowViewModel
    {
        /// <summary>The meeting's chat window while it is open.</summary>
        public Window MeetingChatWindow { get; set; }

        public void CloseMeetingChatWindow()
        {
            MeetingChatWindow?.Close();
            MeetingChatWindow = null;
        }
    }
}
