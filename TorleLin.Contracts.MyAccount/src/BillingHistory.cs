using System;
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public class BillingHistory
    {
        public ICollection<BillingHistoryTable> History { get; set; }
        public bool ShowPolicyNumberInHistory { get; set; }
        public string ServiceChargeDescription { get; set; }
        public string DueDateDescription { get; set; }
        public string InstallmentAmountDescription { get; set; }
        public List<SimplePolicyListItem> PolicyAccountOptions { get; set; }
        public bool ShowPolicyAccountOptions { get; set; }
        public string PolicyAccountNumber { get; set; }
        public string ProductName { get; set; }
    }

    public class BillingHistoryTable
    {
        public string TransactionDateDisplay { get; set; }
        /// <summary>
        /// Date the payment was posted.
        /// </summary>
        public DateTime TransactionDate { get; set; }
        /// <summary>
        /// ONLY uses for the account; for a single policy show nothing
        /// </summary>
        public string PolicyNumber { get; set; }
        /// <summary>
        /// type of payment item 
        /// </summary>
        public string TransactionType { get; set; }
        public string EffectiveOrDueDateDisplay { get; set; }
        /// <summary>
        ///  the policy due date
        /// </summary>
        public DateTime EffectiveOrDueDate { get; set; }
        /// <summary>
        /// amount of the  payment item
        /// </summary>
        public string Amount { get; set; }
        /// <summary>
        /// Account Balance
        /// </summary>
        public string TotalDue { get; set; }
        public string MinimumDue { get; set; }
        public string EffectiveOrDueDateDescription { get; set; }
        public bool DocumentLinkVisible { get; set; }
        public string DocumentKey { get; set; }
    }

    public class SimplePolicyListItem
    {
        public string Name { get; set; }
        public string Number { get; set; }
    }
}
