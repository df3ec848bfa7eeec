/*
 * Records positive or negative answers for two feedback steps and a rating, plus a completion
 * marker.
 */
namespace TorleLin.Models
{
    public enum FeedbackStepAnswer
    {
        Step1Positive,
        Step1Negative,
        Step2Positive,
        Step2Negative,
        RatingPositive,
        RatingNegative,
        StepDone
    }
}
