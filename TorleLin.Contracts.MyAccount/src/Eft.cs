/*
 * Models for the EFT setup flow. EftSetupAccountInfo holds the bank-detail entry form with its
 * options, current values, validation results and display flags, while EftSetupAuthorizeInfo and
 * EftSetupVerifyInfo carry the entered details as plain strings, together with the insured's name
 * and address or the account policies. All three share SetupID, PolicyAccountNumber,
 * AccountPolicies, SubmitResult and GotoEftSetupSteps, so a single setup's identity and position
 * can be copied from one model to the next. EntryField pairs each input with its own validity flag
 * and error text.
 */
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public class EftSetupAccountInfo
    {
        /// <summary>
        /// Each input and its confirmation copy are separate EntryField objects, so each one
        /// carries its own IsValid flag and error message.
        /// </summary>
        public EntryField RoutingNumber { get; set; }
        public EntryField VerifyRoutingNumber { get; set; }
        public EntryField AccountNumber { get; set; }
        public EntryField VerifyAccountNumber { get; set; }
        public EntryField AccountTypeSelected { get; set; }
        public EntryField WithDrawalDaySelected { get; set; }

        /// <summary>
        /// Choices offered for the account type and withdrawal day inputs, held apart from the
        /// selected EntryField values.
        /// </summary>
        public List<SelectOption> AccountTypesOptions { get; set; }
        public List<SelectOption> WithdrawalDayOptions { get; set; }
        public List<BillingAccountPolicy> AccountPolicies { get; set; }
        /// <summary>
        /// The Current* fields are plain strings, separate from the EntryField inputs, and they
        /// carry no validation state.
        /// </summary>
        public string CurrentRoutingNumber { get; set; }
        public string CurrentAccountNumber { get; set; }
        public string CurrentAccountType { get; set; }
        public string CurrentWithdrawalDay { get; set; }
        public bool CurrentEftInfoVisible { get; set; }
        public bool AllowWithdrawalDayEdit { get; set; }
        public bool NotAllowedShowPaymentButton { get; set; }
        public string StatusMessage { get; set; }
        public bool NextVisible { get; set; }
        public bool IsLifePolicy { get; set; }
        public bool AllowEntry { get; set; }

        public bool AllowRemoveEft { get; set; }
        public bool WithdrawalDayChangePremiumWarningEnabled { get; set; }
        public string WithdrawalDayChangePremiumWarning { get; set; }
        public string WithdrawalDayChangeNote { get; set; }

        // Validation. For on-the-fly validation. It will always be attempted when the form is Submitted.
        public List<string> Messages { get; set; }
        /// <summary>
        /// WarningMessages is a separate list from Messages, and FormIsValid with
        /// FormValidationMessage gives a form-level result beside each EntryField's own IsValid.
        /// </summary>
        public List<string> WarningMessages { get; set; }
        public bool FormIsValid { get; set; }
        public string FormValidationMessage { get; set; }

        //Data that is set in the Options AND is included as hidden fields in the HTML form
        public string SetupID { get; set; }
        public string PolicyAccountNumber { get; set; }

        //display only

        public string ProcessBanner { get; set; }
        public bool IsEditProcess { get; set; }
        public SubmitResultStatus SubmitResult { get; set; }
        public bool SubmitAllowed { get; set; }

        public string ProductIcon { get; set; }
        public string ProductName { get; set; }

        // if this user has account policies, some configuration sections are visible vs a single policy
        public bool AccountPoliciesVisible { get; set; }
        public bool HasPendingEftChanges { get; set; }
        public EftSetupSteps GotoEftSetupSteps { get; set; }
    }

    /// <summary>
    /// Authorization step model: the bank details echoed back as strings, plus the Authorized
    /// EntryField, whose nullable BooleanValue can hold unset, yes or no alongside a validation
    /// message.
    /// </summary>
    public class EftSetupAuthorizeInfo
    {
        public SubmitResultStatus SubmitResult { get; set; }
        public EntryField Authorized { get; set; }
        public string InsuredNameLabel { get; set; }
        public string InsuredName { get; set; }
        public string InsuredNameLine2 { get; set; }
        public string InsuredAddress { get; set; }

        /// <summary>
        /// if true show the address if false the address and name on separate lines.
        /// </summary>
        public bool InsuredAddressVisible { get; set; }
        public string RoutingNumber { get; set; }
        public string AccountNumber { get; set; }
        public string AccountType { get; set; }
        public string WithdrawalDay { get; set; }
        public string WithdrawalDayLabel { get; set; }
        public bool IsLifePolicy { get; set; }
        public EftSetupSteps GotoEftSetupSteps { get; set; }
        public string PolicyAccountNumber { get; set; }
        public string SetupID { get; set; }

        public List<BillingAccountPolicy> AccountPolicies { get; set; }
    }

    /// <summary>
    /// Verify step model: the account details as display strings with no per-field validation, plus
    /// AccountPoliciesVisible to go with the AccountPolicies list.
    /// </summary>
    public class EftSetupVerifyInfo
    {
        public SubmitResultStatus SubmitResult { get; set; }
        public string RoutingNumber { get; set; }
        public string AccountNumber { get; set; }
        public string AccountType { get; set; }
        public string WithdrawalDay { get; set; }
        public string WithdrawalDayLabel { get; set; }
        public EftSetupSteps GotoEftSetupSteps { get; set; }
        public List<BillingAccountPolicy> AccountPolicies { get; set; }
        public bool AccountPoliciesVisible { get; set; }
        public string SetupID { get; set; }
        public string PolicyAccountNumber { get; set; }
    }

    /// <summary>
    /// One form input: Value holds text, BooleanValue holds a nullable yes or no, and IsValid with
    /// ValidationErrorMessage records the result of checking it; IsValid is false until it is set.
    /// </summary>
    public class EntryField
    {
        public string Value { get; set; }

        //nullable used to covert the nullable boolean from the configuration.appSelectOptions.xml
        public bool? BooleanValue { get; set; }
        public bool IsValid { get; set; }
        public string ValidationErrorMessage { get; set; }
    }
}
