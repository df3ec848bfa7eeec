/*
 * Life policy detail model. LifePolicyDetail holds preformatted policy values, visibility flags
 * for the cash value, annual statement and service forms, and lists of associated parties, riders
 * and addresses. Each LifePolicyRider carries its own list of LifePolicyAssociatedParty, so
 * parties can be attached at the policy level or the rider level.
 */
using System;
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public class LifePolicyDetail
    {
        public string PolicyNumber { get; set; }
        public string ContractDate { get; set; }
        public string CoverageStatus { get; set; }
        public string PolicyBenefitAmount { get; set; }
        public string PolicyType { get; set; }
        public string PolicyPlanName { get; set; }
        public string CashValueAsOf { get; set; }
        /// <summary>
        /// AnnualStatementDocumentID is a string, unlike the int document IDs in PolicyDetail, and
        /// AnnualStatementAvailable is a separate flag set independently of it.
        /// </summary>
        public string AnnualStatementDocumentID { get; set; }
        public bool CashValueVisible { get; set; }
        public bool AnnualStatementAvailable { get; set; }
        /// <summary>
        /// HasRiders is stored rather than computed from Riders, so whoever fills the model must
        /// keep the two consistent.
        /// </summary>
        public bool HasRiders { get; set; }
        public List<LifePolicyAssociatedParty> Parties { get; set; }
        public List<LifePolicyRider> Riders { get; set; }
        public List<LifePolicyAddress> Addresses { get; set; }
        public bool FinancialServiceFormVisible { get; set; }
        public bool AnnuityFinancialServiceFormVisible { get; set; }
        public bool PolicySurrenderDocFormVisible { get; set; }
        public bool LoanFinancialServiceFormVisible { get; set; }
    }

    public class LifePolicyAssociatedParty
    {
        public string Name { get; set; }
        public string Association { get; set; }
    }

    public class LifePolicyRider
    {
        public string Name { get; set; }
        public string ContractDate { get; set; }
        public string BenefitAmount { get; set; }
        public string CoverageStatus { get; set; }
        public bool MessageVisible { get; set; }
        public string Message { get; set; }
        public List<LifePolicyAssociatedParty> Parties { get; set; }
    }

    /// <summary>
    /// Address entry whose PolicyNumber ties it to a policy, with an ID, a Type and two text lines.
    /// </summary>
    public class LifePolicyAddress
    {
        public string ID { get; set; }
        public string Type { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string PolicyNumber { get; set; }
    }
}
