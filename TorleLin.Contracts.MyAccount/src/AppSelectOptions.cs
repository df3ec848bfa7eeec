/*
 * Configuration bundle for the client: select-option lists for contact methods, US states and
 * email recipient types, typed URL and phone entries, feature flags for roadside and claims text,
 * many fixed display strings such as addresses, support hours and legal text, and a
 * SystemOutageInfo. Every member is an independent settable property, and nothing here links one
 * value to another.
 */
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public class AppSelectOptions
    {
        public List<SelectOption> PreferredContactMethods { get; set; }
        public List<SelectOption> AllUsStates { get; set; }
        public List<SelectOption> ContactEmailRecipientTypes { get; set; }
        /// <summary>
        /// Each DomainUrl or DomainPhone pairs a value with a type tag, so a consumer picks an
        /// entry by its Type; nothing here stops two entries from sharing a type.
        /// </summary>
        public List<DomainUrl> DomainUrls { get; set; }
        public List<DomainPhone> DomainPhones { get; set; }
        /// <summary>
        /// RoadsideEnabled and RoadsideClickToCallOnly are separate flags, and this class enforces
        /// no combination of them.
        /// </summary>
        public bool RoadsideEnabled { get; set; }
        public bool RoadsideClickToCallOnly { get; set; }
        public string LifeDisclaimerText { get; set; }
        public bool ClaimsTextPreferenceEnabled { get; set; }
        public string LegalText { get; set; }
        public string CompanyName { get; set; }
        public string CompanyNameFull { get; set; }
        public string PhysicalAddress { get; set; }
        public string MailingAddress { get; set; }
        public string PayByMailMortgageBilledAddress { get; set; }
        public string PayByMailLifeAddress { get; set; }
        public string PayByMailOvernightPaymentAddress { get; set; }
        public string PayByIlAndMiPaymentAddress { get; set; }
        public string PayByGaAndKyPaymentAddress { get; set; }
        public string IntegrityCorporateOffice { get; set; }
        public string IntegrityMailPaymentsTo { get; set; }
        public string CustomerSupportHours { get; set; }
        public string LifePolicyServicesHours { get; set; }
        public string ClaimPendingText { get; set; }
        public string LifePopupAddressHeader { get; set; }
        public string LifePopupAddressLine1 { get; set; }
        public string LifePopupAddressLine2 { get; set; }
        public SystemOutageInfo SystemOutageInfo { get; set; }
    }
}
