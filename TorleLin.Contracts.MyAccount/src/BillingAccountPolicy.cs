/*
 * Minimal per-policy row of number, name and status, used by the AccountPolicies lists in the
 * billing and EFT setup models.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class BillingAccountPolicy
    {
        public string PolicyNumber { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
    }
}
