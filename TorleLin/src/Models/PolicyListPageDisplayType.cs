/*
 * Selects what a policy list page is shown for: payment, billing history, documents or detail, or
 * claims.
 */
namespace TorleLin.Models
{
    public enum PolicyListPageDisplayType
    {
        MakeAPayment,
        BillingHistory,
        BillingDocuments,
        ReportClaim,
        BillingDetail
    }
}
