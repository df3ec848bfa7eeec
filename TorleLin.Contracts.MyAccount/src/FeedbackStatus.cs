/*
 * Single IsEligible flag for feedback eligibility; it is false unless set.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class FeedbackStatus
    {
        public bool IsEligible { get; set; }
    }
}
