/*
 * Holds one claim prepared for display: policy and claim identifiers, status and loss date as
 * text, the adjuster's phone both raw and formatted, the progress steps, other parties, and a
 * command for phone numbers.
 */
using System.Collections.Generic;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount;

namespace TorleLin.Models
{
    /// <summary>
    /// One row of the claims list: a claim with its policy, adjuster and progress steps.
    /// </summary>
    public class ClaimDetailItem
    {
        public string PolicyNumber { get; set; }
        public string PolicyName { get; set; }
        public string ProductIcon { get; set; }
        public string ClaimStatus { get; set; }
        public string ClaimDateOfLoss { get; set; }
        public string ClaimNumber { get; set; }
        public string AdjusterName { get; set; }
        public string AdjusterPhone { get; set; }
        public string AdjusterPhoneFormatted { get; set; }
        public string LossReportingPhone { get; set; }
        public bool IsPending { get; set; }
        /// <summary>
        /// NumberSteps is set separately from Steps, and nothing here keeps it equal to
        /// Steps.Count.
        /// </summary>
        public int NumberSteps { get; set; }
        public List<ClaimProgressStep> Steps { get; set; }
        public List<string> OtherParties { get; set; }
        public ICommand PhoneNumberCommand { get; set; }
    }
}
