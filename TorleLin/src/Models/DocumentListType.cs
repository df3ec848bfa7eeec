/*
 * Selects whether a document list shows policy or billing documents.
 */
namespace TorleLin.Models
{
    public enum DocumentListType
    {
        PolicyDocuments,
        BillingDocuments
    }
}
