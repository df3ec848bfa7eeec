/*
 * Refit interface for the account service's HTTP endpoints: Refit builds the implementation, sends
 * each call to its attribute's relative path on the client's base address, and deserializes the
 * response into the task's result type. Route placeholders such as {policyNumber} are filled from
 * the parameter of the same name, and other simple parameters on a GET become query-string values.
 * A single object argument on a POST is serialized as the request body. A non-success status
 * surfaces as Refit's ApiException instead of a result.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.Contracts.MyAccount.Registration;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorleLin.Data.MyAccount
{
    public interface IAccountProviderApi
    {
        /// <summary>
        /// No parameter identifies the user, so which account is read depends on how the underlying
        /// HTTP client is set up.
        /// </summary>
        [Get("/summary")]
        Task<List<PolicyAccountSummary>> GetPolicyAccountSummary();

        [Get("/profile")]
        Task<UserProfile> GetProfile();

        /// <summary>
        /// A GET that changes state on the server; like CancelEmailChange it takes no arguments and
        /// reports the outcome in a SubmitResult.
        /// </summary>
        [Get("/profile/ResendEmailChange")]
        Task<SubmitResult> ResendEmailChange();

        [Get("/profile/CancelEmailChange")]
        Task<SubmitResult> CancelEmailChange();

        [Get("/profile/GetPasswordExpired")]
        Task<PasswordExpiredResult> GetPasswordExpired();

        [Get("/profile/GetPreferredEmail")]
        Task<PreferredEmail> GetPreferredEmail();

        [Post("/profile/SetPreferredEmail")]
        Task<SubmitResult> SetPreferredEmail(PreferredEmail preferredEmail);

        /// <summary>
        /// For policyNumber "P123" the request goes to /eft/setupaccountstart/P123, with the value
        /// escaped for the path. The returned EftSetupAccountInfo is the same type
        /// SubmitEftAccountSetup posts as its body.
        /// </summary>
        [Get("/eft/setupaccountstart/{policyNumber}")]
        Task<EftSetupAccountInfo> StartEftAccountSetup(string policyNumber);

        [Post("/eft/setupaccountsubmit")]
        Task<EftSetupAccountInfo> SubmitEftAccountSetup(EftSetupAccountInfo eftSetupAccountInfo);

        [Post("/eft/setupverifyaccountsubmit")]
        Task<EftSetupVerifyInfo> SetupVerifyAccountSubmit(EftSetupVerifyInfo eftSetupVerifyInfo);

        [Post("/eft/setupauthorizeaccountstart")]
        Task<EftSetupAuthorizeInfo> SetupAuthorizeAccountStart(EftSetupAuthorizeInfo eftSetupAuthorizeInfo);

        [Post("/eft/setupauthorizeaccountsubmit")]
        Task<EftSetupAuthorizeInfo> SetupAuthorizeAccountSubmit(EftSetupAuthorizeInfo eftSetupAuthorizeInfo);

        /// <summary>
        /// Start and submit for EFT removal share RemoveEftInfo, so the object returned here can be
        /// posted back to RemovEftSubmit.
        /// </summary>
        [Get("/eft/removeeftstart/{policyNumber}")]
        Task<RemoveEftInfo> RemovEftStart(string policyNumber);

        [Post("/eft/removeeftsubmit")]
        Task<RemoveEftInfo> RemovEftSubmit(RemoveEftInfo removeEftInfo);

        /// <summary>
        /// Unlike the other EFT submits this is a GET, so policyNumber in the path is its only
        /// input.
        /// </summary>
        [Get("/eft/cancelpendingsubmit/{policyNumber}")]
        Task<AccountFormSubmitResult> CancelPendingEftSubmit(string policyNumber);
        
        [Post("/profile/UpdateProfile")]
        Task<SubmitResult> UpdateProfile(UserProfile userProfile);

        /// <summary>
        /// UpdateProfile, UpdatePaperlessSettings, UpdateEmail and the other profile posts below
        /// all send a whole UserProfile as body; only the path tells the server which change is
        /// meant.
        /// </summary>
        [Post("/profile/UpdatePaperlessSettings")]
        Task<SubmitResult> UpdatePaperlessSettings(UserProfile userProfile);

        [Get("/profile/RemoveMobilePhoneNumber")]
        Task<SubmitResult> RemoveMobileNumber();

        [Post("/profile/UpdateEmail")]
        Task<SubmitResult> UpdateEmail(UserProfile userProfile);

        [Post("/profile/SendVerificationForMobileNumber")]
        Task<SubmitResult> SendVerificationForMobileNumber(UserProfile userProfile);

        [Post("/profile/SubmitVerificationForMobileNumber")]
        Task<SubmitResult> SubmitVerificationForMobileNumber(UserProfile userProfile);

        [Post("/profile/UpdateSecurity")]
        Task<SubmitResult> UpdateSecurity(UserProfile userProfile);

        [Post("/profile/UpdatePassword")]
        Task<SubmitResult> UpdatePassword(UserProfile userProfile);

        [Post("/profile/UpdatePreferences")]
        Task<SubmitResult> UpdatePreferences(UserProfile userProfile);

        [Post("/notifications/UpdateT")]
        Task<SubmitResult> UpdateT(TokenInfo tokenInfo);

        [Post("/notifications/SetUserPushTokenInfo")]
        Task<SubmitResult> SetUserPushTokenInfo(PushTokenInfo pushTokenInfo);

        [Get("/repairshop")]
        Task<List<RepairShopInformation>> GetRepairShops();

        [Get("/idcard/{policyNumber}")]
        Task<DocumentResponse> GetIdCard(string policyNumber);

        [Get("/idcarddata/{policyNumber}")]
        Task<IdCardData> GetIdCardData(string policyNumber);

        /// <summary>
        /// Both values go into the path in order: policyNumber "P1" and vin "V9" give
        /// /roadside/GetRoadsideData/P1/V9.
        /// </summary>
        [Get("/roadside/GetRoadsideData/{policyNumber}/{vin}")]
        Task<RoadsideData> GetRoadsideData(string policyNumber, string vin);

        [Get("/roadside/GetCoveragesUsages/{policyNumber}")]
        Task<PolicyCoveragesUsages> GetCoveragesUsages(string policyNumber);

        /// <summary>
        /// The path has no {id} placeholder, so id is sent as a query string: id "42" gives
        /// /lifepolicy?id=42.
        /// </summary>
        [Get("/lifepolicy")]
        Task<LifePolicyDetail> GetLifePolicy(string id);

        [Get("/claims")]
        Task<List<Claim>> GetClaims();

        [Get("/selectoptions")]
        Task<AppSelectOptions> GetSelectOptions();

        [Post("/feedback/submitstep")]
        Task<SubmitResult> SubmitFeedbackStep(Feedback feedback);

        [Get("/feedback/status")]
        Task<FeedbackStatus> GetFeedbackStatus();

        [Post("/logging")]
        Task<SubmitResult> SubmitLogging(Logging logging);

        [Post("/contactsubmission")]
        Task<SubmitResult> SubmitContact(ContactSubmission contactSubmission);

        [Post("/password/resetpassword")]
        Task<SubmitResult> ResetPassword(ForgotPasswordInfo forgotPasswordInfo);

        /// <summary>
        /// Returns a FirstNoticeOfLossSubmitResult instead of the plain SubmitResult most posts
        /// use.
        /// </summary>
        [Post("/fnol")]
        Task<FirstNoticeOfLossSubmitResult> SubmitClaim(FirstNoticeOfLoss firstNoticeOfLoss);

        [Get("/documents")]
        Task<List<PolicyDocuments>> GetPolicyDocuments();

        /// <summary>
        /// As with GetLifePolicy, id travels as ?id= and not in the path; GetApplePass below works
        /// the same way.
        /// </summary>
        [Get("/document")]
        Task<DocumentResponse> GetDocument(string id);

        [Get("/payment/{policyNumber}")]
        Task<PaymentStartResult> GetPaymentSubmissionDetails(string policyNumber);

        [Get("/applepass")]
        Task<ApplePassData> GetApplePass(string id);

        [Post("/registration/FindPolicy")]
        Task<FindPolicyRegistrationResult> FindPolicy(FindRegistration findRegistration);

        /// <summary>
        /// ValidateCustomer, ValidateLoginInfo and Register all post a RegistrationCustomerInfo, so
        /// one instance can be filled in across the steps and sent to each.
        /// </summary>
        [Post("/registration/ValidateCustomer")]
        Task<ValidateRegistrationResult> ValidateCustomer(RegistrationCustomerInfo customerIdentityInfo);

        [Post("/registration/ValidateLoginInfo")]
        Task<ValidateRegistrationResult> ValidateLoginInfo(RegistrationCustomerInfo customerLoginInfo);

        [Post("/registration/Register")]
        Task<SubmitResult> Register(RegistrationCustomerInfo customerLoginRecoveryInfo);

        [Post("/email/forgotemail")]
        Task<ForgotEmailSubmitResult> ForgotEmail(ForgotEmailInfo forgotEmailInfo);

        [Post("/email/verifyaccount")]
        Task<ForgotEmailSubmitResult> VerifyAccount(ForgotEmailInfo forgotEmailInfo);

        [Get("/billing/GetBillingHistory/{policyNumber}")]
        Task<BillingHistory> GetBillingHistory(string policyNumber);

        [Get("/billing/GetBillingSchedule/{policyNumber}")]
        Task<BillingSchedule> GetBillingSchedule(string policyNumber);

        [Get("/inspection/GetPhotoTypesAndCatgories")]
        Task<PhotoTypesCategories> GetPhotoTypesAndCatgories();

        [Get("/inspection/GetInspection/{policyNumber}")]
        Task<DiyInspectionDetail> GetInspection(string policyNumber);

        /// <summary>
        /// The int is formatted into the path, so photoId 7 requests /inspection/GetFullImage/7.
        /// </summary>
        [Get("/inspection/GetFullImage/{photoId}")]
        Task<Photo> GetFullImage(int photoId);

        /// <summary>
        /// A POST whose only argument goes into the path, so no request body is sent.
        /// </summary>
        [Post("/inspection/InspectionStarted/{inspectionId}")]
        Task<SubmitResult> InspectionStarted(int inspectionId);

        /// <summary>
        /// inspectionId 3 and photoId 7 give /inspection/RemoveImage/3/7.
        /// </summary>
        [Post("/inspection/RemoveImage/{inspectionId}/{photoId}")]
        Task<SubmitResult> RemoveImage(int inspectionId, int photoId);

        /// <summary>
        /// Returns UploadImageResult, while UpdateImage and SubmitInspection return a plain
        /// SubmitResult.
        /// </summary>
        [Post("/inspection/UploadImage")]
        Task<UploadImageResult> UploadImage(InspectionPhotoRequest inspectionPhotoRequest);

        [Post("/inspection/UpdateImage")]
        Task<SubmitResult> UpdateImage(InspectionPhotoUpdateRequest incInspectionPhotoUpdateRequest);

        [Post("/inspection/SubmitInspection/{inspectionId}")]
        Task<SubmitResult> SubmitInspection(int inspectionId);

    }
}
