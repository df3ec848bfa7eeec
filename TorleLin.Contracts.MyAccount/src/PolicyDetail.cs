/*
 * Policy detail view. Three contact classes share the same shape of first name, last name and
 * phone but are separate types with no conversion between them. PolicyDetail holds dates as
 * display strings, document IDs for the declaration and ID card with their visibility flags, and
 * the payment card and mode data.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class InsuredContactDetails
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string HomepPhone { get; set; }
    }

    public class PolicyholderContactDetails
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string HomePhone { get; set; }
    }

    public class DriverContactDetail
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string HomePhone { get; set; }
    }

    public class PolicyDetail
    {
        public bool AllowFileAClaim { get; set; }
        public string CancellationDate { get; set; }
        /// <summary>
        /// Document IDs are ints, so an unset ID reads as 0; ViewDecVisible and ViewIDCardVisible
        /// are set independently of them.
        /// </summary>
        public int DecDocumentID { get; set; }
        public string EffectiveDate { get; set; }
        public string ExpirationDate { get; set; }
        public int IDCardDocumentID { get; set; }
        public PolicyMakeAPaymentCardView MakeAPaymentCard { get; set; }
        public PaymentInformationType Mode { get; set; }
        public string Policyholder { get; set; }
        public string PolicyNumber { get; set; }
        public string PolicyType { get; set; }
        public bool ShowContactCard { get; set; }
        public bool ShowPolicyDetail { get; set; }
        public string Status { get; set; }
        public bool ViewDecVisible { get; set; }
        public bool ViewIDCardVisible { get; set; }
        /// <summary>
        /// RoadsideEligible here and IsRoadsideEligiblePolicy on PolicyAccountSummary are separate
        /// values.
        /// </summary>
        public bool RoadsideEligible { get; set; }
        public bool ViewInsuranceCard { get; set; }
    }
}
