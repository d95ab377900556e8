using System;
using System.Reactive.Subjects;
using FenmeVex.ViewModel.Data;

namespace FenmeVex.Service
{
    /// <summary>
    /// The meeting call of this session.
    /// </summary>
    public class CallService
    {
        private static readonly Lazy<CallService> Lazy = new Lazy<CallService>(() => new CallService());

        public static CallService GetService()
        {
            return Lazy.Value;
        }

        private CallService()
        {
        }

        private readonly Subject<string> callException = new Subject<string>();

        public bool IsMeeting { get; set; }

        public bool InCallMicMute { get; set; }

        public bool InCallVideoMute { get; set; }

        /// <summary>The launch link asks to join its meeting at once.</summary>
        public bool StraightJoinAnonMeeting => AppService.GetService().IsJoinMeetingLink();

        /// <summary>The current call ends because a link asked to join another meeting.</summary>
        public bool EndCallForLinkJoinMeeting { get; set; }

        public bool AnonymousCall { get; set; }

        /// <summary>Where the call was started from.</summary>
        public ParticipateMeetingEnum CallSource { get; set; }

        /// <summary>Failures of a call, each with its reason.</summary>
        public IObservable<string> CallExceptionEventObs => callException;
    }
}
