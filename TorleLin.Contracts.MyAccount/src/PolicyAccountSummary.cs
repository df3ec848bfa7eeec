/*
 * Summary of one policy or billing account: identity, status and warning flag, the agency as both
 * an AgencyNumber and an AgencyView, nested PolicyDetail, BillingDetail, Address and
 * DiyInspectionSummary, and permission and eligibility flags. The flags are plain settable
 * booleans with no rules linking them.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class PolicyAccountSummary
    {
        public string Number { get; set; }
        public string Name { get; set; }

        public bool HasWarning { get; set; }

        public string ProductIcon { get; set; }

        public string Status { get; set; }
        public string AgencyNumber { get; set; }
        public AgencyView Agency { get; set; }
        /// <summary>
        /// PolicyDetail also has a CancellationDate; the two are separate properties, and nothing
        /// here keeps them in step.
        /// </summary>
        public string CancellationDate { get; set; }
        public PolicyDetail PolicyDetail { get; set; }
        public BillingDetail BillingDetail { get; set; }
        public bool IncludeInPolicyList { get; set; }
        public bool IncludeInBillingDetailsList { get; set; }
        public bool AllowViewPolicyDetails { get; set; }
        public bool AllowViewPolicyDocuments { get; set; }
        public bool AllowViewBillingDocumentsAndHistory { get; set; }
        public bool AllowReportClaim { get; set; }
        public bool AllowGlassClaim { get; set; }
        public bool IsLifePolicy { get; set; }
        public bool IsEligibleToHaveIDCard { get; set; }
        public bool IsRoadsideEligiblePolicy { get; set; }
        public bool IsDiyInspectionEligiblePolicy { get; set; }
        public Address Address { get; set; }
        public Inspections.DiyInspectionSummary DiyInspectionSummary { get; set; }

        /// <summary>
        /// Returns "Name-Number"; e.g. Name "Auto" and Number "1234" give "Auto-1234", and a null
        /// part becomes empty text.
        /// </summary>
        public override string ToString()
        {
            return Name + "-" + Number;
        }
    }
}
