/*
 * Client-facing contract for the account back end: login, profile, policies, billing, EFT, claims,
 * documents, roadside, feedback, registration and photo inspections. Every member returns a Task
 * except LoadAccount and IsAuthenticated, which are synchronous. Write operations mostly report
 * through SubmitResult or a subclass, so callers check Status rather than catch exceptions.
 * Several flows are start-then-submit pairs, where the submit call takes back the model type that
 * the start call produced.
 */
using TorleLin.Contracts.MyAccount.Authentication;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.Contracts.MyAccount.Registration;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorleLin.Contracts.MyAccount
{
    public interface IMyAccountProvider
    {
        /// <summary>
        /// Takes an app version number along with the credentials and returns the token and
        /// lifetime in AuthenticationResult.
        /// </summary>
        Task<AuthenticationResult> Authenticate(string username, string password, string versionNumber);

        Task<UserProfile> GetProfile();
        Task<List<RepairShopInformation>> GetRepairShops();
        
        /// <summary>
        /// Returns a DocumentResponse, the same type as GetDocument, while GetIdCardData returns
        /// structured card data.
        /// </summary>
        Task<DocumentResponse> GetIdCard(string policyNumber);
        Task<IdCardData> GetIdCardData(string policyNumber);
        
        /// <summary>
        /// Keyed by policy number and VIN; ClearRoadside takes back the RoadsideData these calls
        /// return.
        /// </summary>
        Task<RoadsideData> GetRoadsideData(string policyNumber, string vin);
        Task<PolicyCoveragesUsages> GetCoveragesUsages(string policyNumber);
        Task<RoadsideData> GetExistingRoadsideData(string policyNumber, string vin);
        Task ClearRoadside(RoadsideData roadsideData);
        
        Task<List<PolicyAccountSummary>> GetPolicyAccountSummary();

        /// <summary>
        /// StartEftAccountSetup returns an EftSetupAccountInfo that SubmitEftAccountSetup takes
        /// back. The authorize step has its own start/submit pair on EftSetupAuthorizeInfo, and its
        /// start call also takes that type as input.
        /// </summary>
        Task<EftSetupAccountInfo> StartEftAccountSetup(string policyNumber);
        Task<EftSetupAccountInfo> SubmitEftAccountSetup(EftSetupAccountInfo eftSetupAccountInfo);
        Task<EftSetupVerifyInfo> SetupVerifyAccountSubmit(EftSetupVerifyInfo eftSetupVerifyInfo);
        Task<EftSetupAuthorizeInfo> SetupAuthorizeAccountStart(EftSetupAuthorizeInfo eftSetupAuthorizeInfo);
        Task<EftSetupAuthorizeInfo> SetupAuthorizeAccountSubmit(EftSetupAuthorizeInfo eftSetupAuthorizeInfo);
        Task<AccountFormSubmitResult> CancelPendingEftSubmit(string policyNumber);

        /// <summary>
        /// RemovEftStart returns a RemoveEftInfo for the policy; RemovEftSubmit takes that object
        /// back.
        /// </summary>
        Task<RemoveEftInfo> RemovEftStart(string policyNumber);
        Task<RemoveEftInfo> RemovEftSubmit(RemoveEftInfo removeEftInfo);

        Task<LifePolicyDetail> GetLifePolicy(string id);
        Task<List<Claim>> GetClaims();
        Task<List<PolicyDocuments>> GetPolicyDocuments();

        Task<DocumentResponse> GetDocument(string id);

        Task<ApplePassData> GetApplePass(string id);

        /// <summary>
        /// Returns the same List&lt;Claim&gt; type as GetClaims.
        /// </summary>
        Task<List<Claim>> UpdateClaimsCache();
        
        Task<AppSelectOptions> GetSelectOptions();
        /// <summary>
        /// The result subclass carries the new claim number.
        /// </summary>
        Task<FirstNoticeOfLossSubmitResult> SubmitClaim(FirstNoticeOfLoss loss);

       Task<SubmitResult> SubmitFeedbackStep(Feedback feedback);
       Task<FeedbackStatus> GetFeedbackStatus();
        
       Task<SubmitResult> SubmitLogging(Logging logging);
        
       Task<SubmitResult> SubmitContact(ContactSubmission contactSubmission);
        
       Task<SubmitResult> ResetPassword(ForgotPasswordInfo forgotPasswordInfo);

       /// <summary>
       /// Takes the policy list directly, the same type GetPolicyAccountSummary returns, plus a
       /// roadside switch.
       /// </summary>
       void LoadAccount(List<PolicyAccountSummary> policies, bool roadsideEnabled);
       bool IsAuthenticated();

       Task LogOut();
       /// <summary>
       /// These profile calls all take a full UserProfile; which fields each one reads is decided
       /// by the implementation.
       /// </summary>
       Task<SubmitResult> UpdateProfile(UserProfile userProfile);
        Task<SubmitResult> UpdatePaperlessSettings(UserProfile userProfile);
       Task<PasswordExpiredResult> GetPasswordExpired();
       Task<PreferredEmail> GetPreferredEmail();       
       Task<SubmitResult> SetPreferredEmail(PreferredEmail preferredEmail);
       Task<SubmitResult> RemoveMobileNumber();
       Task<SubmitResult> UpdateEmail(UserProfile userProfile);

       Task<SubmitResult> SendVerificationForMobileNumber(UserProfile userProfile);
       Task<SubmitResult> SubmitVerificationForMobileNumber(UserProfile userProfile);

       /// <summary>
       /// Resend and cancel take no arguments, so they act on the pending email change that
       /// UserProfile reports.
       /// </summary>
       Task<SubmitResult> ResendEmailChange();
       Task<SubmitResult> CancelEmailChange();

       Task<SubmitResult> UpdateSecurity(UserProfile userProfile);
       Task<SubmitResult> UpdatePassword(UserProfile userProfile);
       /// <summary>
       /// TokenInfo carries both the old and the new token.
       /// </summary>
       Task<SubmitResult> UpdateToken(TokenInfo tokenInfo);
       Task<SubmitResult> SetUserPushToken(PushTokenInfo pushTokenInfo);
       Task<SubmitResult> UpdatePreferences(UserProfile userProfile);

        Task<PaymentStartResult> GetPaymentSubmissionDetails(string policyNumber);

        /// <summary>
        /// Registration runs through FindPolicy, which needs a policy number only, then
        /// ValidateCustomer, ValidateLoginInfo and Register, which share RegistrationCustomerInfo.
        /// ForgotEmail and VerifyAccount share ForgotEmailInfo.
        /// </summary>
        Task<FindPolicyRegistrationResult> FindPolicy(FindRegistration findRegistration);
        Task<ValidateRegistrationResult> ValidateCustomer(RegistrationCustomerInfo customerIdentityInfo);
        Task<ValidateRegistrationResult> ValidateLoginInfo(RegistrationCustomerInfo customerLoginInfo);
        Task<SubmitResult> Register(RegistrationCustomerInfo customerLoginRecoveryInfo);
        Task<ForgotEmailSubmitResult> ForgotEmail(ForgotEmailInfo forgotEmailInfo);
        Task<ForgotEmailSubmitResult> VerifyAccount(ForgotEmailInfo forgotEmailInfo);

        Task<BillingHistory> GetBillingHistory(string policyNumber);
        Task<BillingSchedule> GetBillingSchedule(string policyNumber);

        // DIY Photo Inspections
        Task<PhotoTypesCategories> GetPhotoTypesAndCatgories();
        /// <summary>
        /// Inspections are addressed by an int inspection id together with a policy number, and
        /// photos by an int photo id.
        /// </summary>
        Task<DiyInspectionDetail> GetInspection(string policyNumber);
        Task<Photo> GetFullImage(int photoId);
        Task<SubmitResult> InspectionStarted(int inspectionId, string policyNumber);
        Task<SubmitResult> RemoveImage(string policyNumber, int inspectionId, int photoId);
        /// <summary>
        /// The PhotoId returned in UploadImageResult is the id that UpdateImage, RemoveImage and
        /// GetFullImage take.
        /// </summary>
        Task<UploadImageResult> UploadImage(InspectionPhotoRequest inspectionPhotoRequest);
        Task<SubmitResult> UpdateImage(InspectionPhotoUpdateRequest inspectionPhotoUpdateRequest);
        Task<SubmitResult> SubmitInspection(int inspectionId, string policyNumber);
    }
}
