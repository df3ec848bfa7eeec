/*
 * Paperless settings for one policy or billing account: current enrollment flags, allowed flags,
 * messages for when a change is not allowed, and IsAnyPaperless derived from the two enrollment
 * flags.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class ItemPaperlessSettings
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public string ProductIcon { get; set; }

        public bool AllowPaperlessChange { get; set; }

        public string PaperlessBillingChangeNotAllowedMessage { get; set; }
        public string PaperlessDocsChangeNotAllowedMessage { get; set; }

        public bool HasPaperlessBilling { get; set; }
        public bool HasPaperlessPolicyDocs { get; set; }

        public bool AllowPaperlessBilling { get; set; }
        public bool AllowPaperlessPolicyDocs { get; set; }

        /// <summary>
        /// True when either HasPaperlessBilling or HasPaperlessPolicyDocs is set; e.g. billing true
        /// and docs false gives true. It has no setter, so it always follows those two flags.
        /// </summary>
        public bool IsAnyPaperless => HasPaperlessBilling || HasPaperlessPolicyDocs;

        // Billing account records only:
        public bool IsAccount { get; set; }
        public string AccountEmail { get; set; }
    }
}
