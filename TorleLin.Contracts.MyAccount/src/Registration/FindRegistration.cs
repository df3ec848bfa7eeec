/*
 * Input to FindPolicy, holding only the policy number to look up.
 */
namespace TorleLin.Contracts.MyAccount.Registration
{
    public class FindRegistration
    {
        public string PolicyNumber { get; set; }
    }
}
