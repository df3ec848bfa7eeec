/*
 * Feedback submission: step and journey enums, a yes/no Answer, an int Rating whose range is not
 * checked here, free-text message, and app version and device details.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class Feedback
    {
        public FeedbackStep Step { get; set; }
        public FeedbackJourney Journey { get; set; }
        public bool Answer { get; set; }
        public int Rating { get; set; }
        public string Message { get; set; }
        public string AppVersion { get; set; }
        public string DeviceInfo { get; set; }
    }
}
