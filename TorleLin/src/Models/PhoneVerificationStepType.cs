/*
 * Names phone verification steps, including an expired form of step two and a removal step.
 */
namespace TorleLin.Models
{
    public enum PhoneVerificationStepType
    {
        StepZero,
        StepOne,
        StepTwo,
        StepTwoExpired,
        StepThree,
        StepRemove
    }
}
