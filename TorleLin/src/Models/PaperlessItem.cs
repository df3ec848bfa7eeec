/*
 * Holds one row of the paperless settings: the name, number and icon of a policy or account, its
 * current paperless flags, the flags for what may change, and a message for when change is not
 * allowed.
 */
using TorleLin.Contracts.MyAccount;

namespace TorleLin.Models
{
    /// <summary>
    /// One policy or account row of the paperless settings page.
    /// </summary>
    public class PaperlessItem
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string ProductIcon { get; set; }
        public bool ShowPolicyLabel { get; set; }
        public bool IsAccount { get; set; }
        public string AccountEmail { get; set; }
        public bool HasPaperlessBilling { get; set; }
        public bool HasPaperlessPolicyDocs { get; set; }
        public bool AllowPaperlessBilling { get; set; }
        public bool AllowPaperlessPolicyDocs { get; set; }
        public bool AllowPaperlessChange { get; set; }
        /// <summary>
        /// This property has no setter of its own and follows AllowPaperlessChange on every read.
        /// </summary>
        public bool ShowEmailChange => AllowPaperlessChange;
        public string PaperlessChangeNotAllowedMessage { get; set; }
        public ItemPaperlessSettings ItemPaperlessSettings { get; set; }
    }
}
