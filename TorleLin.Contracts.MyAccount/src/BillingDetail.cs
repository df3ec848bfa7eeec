using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public class BillingDetail
    {
        public PaymentInformationType PaymentInfo { get; set; }
        public string MinimumDue { get; set; }
        public string DueDate { get; set; }
        public string Balance { get; set; }
        public string PaidToDate { get; set; }
        public List<BillingAccountPolicy> AccountPolicies { get; set; }
        public bool ShowAccountPolicies { get; set; }
        public string BillingMethodDetail { get; set; }

        /// <summary>
        /// Billing Method e.g. Self Pay, Escrow, Restricted, Mortgage Paid
        /// </summary>
        public string BillingMethodHeading { get; set; }

        /// <summary>
        /// Descriptive text that varies confirmed the BillingMethodHeading
        /// </summary>
        public string SummaryHeading { get; set; }

        /// <summary>
        /// Descreptive text that varies confirmed the BillingMethodHeading
        /// </summary>
        public string SummaryDetail { get; set; }
        public List<string> Notes { get; set; }
        public bool AllowPayment { get; set; }
        public bool AllowEftSignup { get; set; }
        public bool AllowEftEdit { get; set; }
        public bool AllowViewSchedule { get; set; }
        public bool ShowReinstateInfo { get; set; }

        /// <summary>
        /// when ShowReinstateInfo is true
        /// </summary>
        public string ReinstatementInfo { get; set; }

        /// <summary>
        /// show Paid In Full message with no payment function.
        /// This occurs when the balance is 0 with DueState of Never Minimum Due and AmountBilledToDate > 0
        /// Or the balance is less than 0 (is credit).
        /// </summary>
        public bool ShowPaidInFullInfo { get; set; }

        /// <summary>
        /// when ShowPaidInFullInfo is true
        /// </summary>
        public string PaidInFullInfo { get; set; }
        public bool ShowDualPayerInfo { get; set; }

        /// <summary>
        /// Dual insured Home
        /// </summary>
        public string DualPayerHomeAmount { get; set; }

        /// <summary>
        /// Dual insured Auto
        /// </summary>
        public string DualPayerAutoAmount { get; set; }
        public bool ShowBillingDetail { get; set; }

        // the following properties only apply to the Billing Account (Pay Multiple Policies)

        public bool IsAccount { get; set; }
        public bool HasStatusDetailWarning { get; set; }
        public string StatusDetail { get; set; }
    }
}
