/*
 * Round-trip model for removing EFT: RemovEftStart fills it for a policy, and RemovEftSubmit takes
 * it back and reports through its status.
 */
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public class RemoveEftInfo
    {

        #region Data
        /// <summary>
        /// Authorization is an EntryField rather than a plain bool.
        /// </summary>
        public EntryField Authorized { get; set; }
        public string InsuredNameLabel { get; set; }
        public string InsuredName { get; set; }
        public string InsuredNameLine2 { get; set; }
        public string InsuredAddress { get; set; }
        public List<string> Messages { get; set; }
        public string StatusMessage { get; set; }
        public bool ShowStatusMessage { get; set; }
        /// <summary>
        /// Named SubmitResult but typed SubmitResultStatus, so it holds a status value, not a
        /// SubmitResult object.
        /// </summary>
        public SubmitResultStatus SubmitResult { get; set; }
        /// <summary>
        /// Visibility flag for the AccountPolicies list below.
        /// </summary>
        public bool AccountPoliciesVisible { get; set; }
        public List<BillingAccountPolicy> AccountPolicies { get; set; }
        public string PolicyNumber { get; set; }
        #endregion
    }
}
