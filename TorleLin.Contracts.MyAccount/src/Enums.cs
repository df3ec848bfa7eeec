/*
 * Enumerations shared by the account contracts for lines of business, submit outcomes, feedback
 * flow, message delivery, payment information kinds, EFT setup steps and contact routing. Enums
 * that begin with NotSet take that member as their default value.
 */
namespace TorleLin.Contracts.MyAccount
{
    public enum LineOfBusinessType
    {
        /// <summary>
        /// NotSet is first, so it is 0 and is what an unassigned field of this type holds.
        /// </summary>
        NotSet,
        PersonalLines,
        CommercialLines,
        Life
    }

    /// <summary>
    /// CancelPendingEftSubmit returns this type instead of a SubmitResult.
    /// </summary>
    public enum AccountFormSubmitResult
    {
        NotSet,
        Error,
        SubmitComplete,
        ValidationFailed
    }

    /// <summary>
    /// No NotSet member here, so a default value reads as PaymentMade.
    /// </summary>
    public enum FeedbackJourney
    {
        PaymentMade,
        DecView,
        IDCardView,
        EFT,
        Claims
    }

    public enum MessageDeliveryType
    {
        NotSet, 
        None, 
        Email, 
        TextMessage, 
        EmailAndTextMessage
    }

    /// <summary>
    /// No NotSet member, so an unassigned value is the first member.
    /// </summary>
    public enum CompanyType
    {
        Brameren,
        Integrity
    }

    public enum PaymentInformationType
    {
        NotSet,
        Payable,
        Life,
        LifeEFT,
        CancelFutureEffectiveDatePolicy,
        CancelFutureEffectiveDateAccount,
        EFTPolicy,
        EFTAccount,
        NoPaymentDuePolicy,
        NoPaymentDueAccount,
        NotPayablePolicy,
        NotPayableAccount
    }

    public enum FeedbackStep
    {
        FeedbackStarted,
        AnswerQuestion1,
        AnswerQuestion2,
        SubmitFeedback
    }

    public enum EftSetupSteps
    {
        /// <summary>
        /// None is fixed at -1 so the real steps count from 0: AccountInfo 0, Verify 1, Authorize
        /// 2.
        /// </summary>
        None = -1,
        AccountInfo,
        Verify,
        Authorize
    }

    public enum ContactMethod
    {
        NotSet,
        Email,
        Phone
    }

    public enum ContactEmailRecipientType
    {
        NotSet,
        BramerenTechnicalHelp,
        IntegrityTechnicalHelp,
        Billing,
        Claims,
        LifeBilling,
        LifePolicyInfo,
        HumanResources,
        GeneralInformation,
        PolicyInformation,
        LifeNewBusiness,
        IntegrityDefaultContact,
        BillingIntegrity,
        ClaimsIntegrity,
        BramerenTechnicalHelpMyAccount
    }
}
