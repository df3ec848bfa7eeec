/*
 * Submit outcome extended with a life-policy flag and the validated policy number.
 */
namespace TorleLin.Contracts.MyAccount.Registration
{
    public class ValidatePolicyResult : SubmitResult
    {
        public bool IsLifePolicy { get; set; }
        public string ValidatedPolicyNumber { get; set; }
    }
}
