/*
 * Selects whether a paperless preference applies to billing or to policy documents.
 */
namespace TorleLin.Models
{
    public enum PaperlessPrefType
    {
        Billing,
        PolicyDoc
    }
}
