using TorleLin.Contracts.MyAccount;

namespace TorleLin.Models
{
    /// <summary>
    /// One property with a pending DIY inspection in the property list.
    /// </summary>
    public class InspectionPolicyListItem
    {
        public string AddressLabelText { get; set; }
        public string StatusLabelText { get; set; }
        public PolicyAccountSummary Policy { get; set; }
    }
}
