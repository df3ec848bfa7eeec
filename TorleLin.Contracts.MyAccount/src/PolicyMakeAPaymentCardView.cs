namespace TorleLin.Contracts.MyAccount
{
    public class PolicyMakeAPaymentCardView
    {
        #region "Properties"

        public string Amount { get; set; } //text to display in the upcoming amount area
        public string PaymentTiming { get; set; } //text to display in the green next due date box
        public bool MakeAPaymentVisible { get; set; } //whether to display the whole "Make a Payment" card
        public string MakeAPaymentReferenceNumber { get; set; }
        public bool ViewBillingDetailsVisible { get; set; }
        public bool AmountVisible { get; set; } //whether to display the amount and next due date info
        public bool PendingPaymentVisible { get; set; } //whether to display the label for a pending payment
        public bool UnknownAmountVisible { get; set; } //whether to display the "Amount unknown call us" text in the amount area

        #endregion
    }
}
