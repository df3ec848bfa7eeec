/*
 * Wraps the account web service for one brand and one environment and reaches it through a single
 * shared HttpClient. Authenticate posts a password grant to the token endpoint and keeps the
 * returned access token. Every later call goes through GetService, which builds a Refit proxy over
 * that same HttpClient and attaches the token as a bearer header. Most public methods forward to
 * one IAccountProviderApi call, log any ApiException tagged with environment and brand, and
 * rethrow it. LogOut and Dispose release the client, and LogOut also drops the token and proxy so
 * the next call starts from a fresh, unauthenticated client.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.Contracts.MyAccount.Authentication;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.Contracts.MyAccount.Registration;
using Newtonsoft.Json;
using Refit;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorleLin.Data.MyAccount
{
    /// <summary>
    /// An instance is bound to one brand, one EnvironmentMode and one EnvironmentApi for its whole
    /// life, since those fields are readonly; switching any of them takes a new instance.
    /// </summary>
    public class AccountProvider : IMyAccountProvider, IDisposable
    {
        /// <summary>
        /// Created on demand by GetClient and shared by Authenticate and the Refit proxy; null
        /// until the first request and again after LogOut.
        /// </summary>
        private HttpClient _Client;
        private readonly EnvironmentMode _EnvironmentMode;
        private readonly EnvironmentApi _EnvironmentApi;
        /// <summary>
        /// True selects the plain base URLs and false the Integrity-suffixed ones; Log also reads
        /// it to tag exceptions with the brand.
        /// </summary>
        private readonly bool _IsBrameren;

        private readonly string _BaseUrlMDL = "https://testdata.carrier.example/MyAccountServices/";
        private readonly string _BaseUrlMDLIntegrity = "https://testdata.carrier.example/MyAccountServicesIntegrity/";
        private readonly string _BaseUrlUAT = "https://testdata.carrier.example/MyAccountServicesUAT/";
        private readonly string _BaseUrlUATIntegrity = "https://testdata.carrier.example/MyAccountServicesIntegrityUAT/";
        private readonly string _BaseUrlSIT = "https://testdata.carrier.example/MyAccountServicesC4/";
        private readonly string _BaseUrlSITIntegrity = "https://testdata.carrier.example/MyAccountServicesIntegrityC4/";
        private readonly string _BaseUrlMocked = "https://testdata.carrier.example/Prism/";
        private readonly string _BaseUrlDev = "https://testdata.carrier.example/MyAccountServicesDEV/";
        /// <summary>
        /// Read once when the instance is created, and the built-in default is used only when
        /// TORLELIN_LOCALHOST_URL is unset. The constructor wraps this value in a Uri, so a value
        /// that is not an absolute URI makes construction throw even when Localhost is never
        /// selected.
        /// </summary>
        private readonly string _BaseUrlLocalhost = Environment.GetEnvironmentVariable("TORLELIN_LOCALHOST_URL") ?? "http://192.168.101.119:80/MyAccountServices/";
        private readonly string _BaseUrlProd = "https://data.carrier.example/MyAccountServices/";
        private readonly string _BaseUrlProdIntegrity = "https://data.carrier.example/MyAccountServicesIntegrity/";

        /// <summary>
        /// Access token from the last successful Authenticate; null before login and after LogOut.
        /// Whether it is set is all that IsAuthenticated reports.
        /// </summary>
        private string _Token;
        private readonly ILog _Log;
        /// <summary>
        /// Refit proxy built over _Client on first use and then reused; LogOut clears it together
        /// with the client, so the two always refer to the same HttpClient.
        /// </summary>
        private IAccountProviderApi _Service;


        /// <summary>
        /// Built once in the constructor, after _IsBrameren is set, so the brand-dependent entries
        /// must be chosen there and cannot follow a later change of brand.
        /// </summary>
        private Dictionary<EnvironmentApi, Uri> _modelEnvironments;

        /// <summary>
        /// Maps each EnvironmentApi to its base URL; Default, UAT and SIT pick the Brameren or
        /// Integrity path by brand, while Mock, Development and Localhost share one URL for both
        /// brands.
        /// </summary>
        void MakeModelEnvironmentDictionary()
        {
            _modelEnvironments = new Dictionary<EnvironmentApi, Uri>
            {
                {EnvironmentApi.Default, new Uri(_IsBrameren ? _BaseUrlMDL : _BaseUrlMDLIntegrity) },
                {EnvironmentApi.Mock, new Uri(_BaseUrlMocked) },
                {EnvironmentApi.UAT, new Uri(_IsBrameren ? _BaseUrlUAT : _BaseUrlUATIntegrity) },
                {EnvironmentApi.SIT, new Uri(_IsBrameren ? _BaseUrlSIT : _BaseUrlSITIntegrity) },
                {EnvironmentApi.Development, new Uri(_BaseUrlDev) },
                {EnvironmentApi.Localhost, new Uri(_BaseUrlLocalhost) }
            };
        }

        /// <summary>
        /// The environment argument alone decides the Mock and Prod cases; the api argument only
        /// matters for the other modes, as GetBaseUrlAddress shows.
        /// </summary>
        public AccountProvider(ILog log, bool isBrameren, EnvironmentMode environment, EnvironmentApi api)
        {
            _Log = log;
            _IsBrameren = isBrameren;
            _EnvironmentMode = environment;
            _EnvironmentApi = api;
            // Must run after _IsBrameren is assigned, because the dictionary reads the brand flag
            // while it is built.
            MakeModelEnvironmentDictionary();

        }

        /// <summary>
        /// Returns a new base address on each call, so it reflects only the readonly settings.
        /// Example: mode neither Mock nor Prod, api UAT and _IsBrameren false gives the UAT
        /// Integrity URL; the same settings with mode Prod give the Prod Integrity URL, because the
        /// mode is checked first.
        /// </summary>
        Uri GetBaseUrlAddress()
        {
            // Only Mock and Prod return here; any other mode falls through to the api lookup
            // below.
            switch (_EnvironmentMode)
            {
                case EnvironmentMode.Mock:
                    return new Uri(_BaseUrlMocked);

                case EnvironmentMode.Prod:
                    return _IsBrameren ? new Uri(_BaseUrlProd) : new Uri(_BaseUrlProdIntegrity);
            }

            // An EnvironmentApi value that has no entry in the map skips this lookup and uses the
            // Default pair below.
            if (_modelEnvironments.ContainsKey(_EnvironmentApi))
            {
                return _modelEnvironments[_EnvironmentApi];
            }

            // Reached only for an api value outside the six mapped ones, and picks the same URL
            // that the Default entry would.
            return _IsBrameren ? new Uri(_BaseUrlMDL) : new Uri(_BaseUrlMDLIntegrity);
        }

        /// <summary>
        /// Appends the relative path as plain text, so "token" becomes the base address followed
        /// directly by "token". This relies on the base address ending with a slash, as every
        /// built-in URL does.
        /// </summary>
        string GetUrl(string service)
        {
            return GetBaseUrlAddress()?.ToString() + service;
        }



        /// <summary>
        /// Builds an absolute link on the same base address with the document id appended as is. It
        /// carries no token, so whatever opens the link must supply its own authorization.
        /// </summary>
        public string GetDocumentUrl(string documentId)
        {
            return GetBaseUrlAddress()?.ToString() + "document/GetPdf/" + documentId;
        }


        /// <summary>
        /// Never throws: any exception is logged and turned into a result with Success false and a
        /// generic message. A response with an error status instead returns the description the
        /// server sent.
        /// </summary>
        public async Task<AuthenticationResult> Authenticate(string username, string password, string versionNumber)
        {
            // Starts as a failure, so every path that does not reach the success branch returns
            // Success false.
            AuthenticationResult authenticationResult = new AuthenticationResult() { Success = false };

            try
            {
                // On a first login no token is held yet, so the client may be created here without
                // an Authorization header; GetClient adds the header on a later call once _Token
                // is set.
                var client = GetClient();
                var url = GetUrl("token");
                // Each value is URL-encoded as a form field, so a username "a b" is sent as "a+b",
                // and an "&" in the password cannot split the body into extra fields.
                var authenticationString = string.Format("grant_type=password&username={0}&password={1}&versionNumber={2}", WebUtility.UrlEncode(username), WebUtility.UrlEncode(password), WebUtility.UrlEncode(versionNumber));

                var response = await client.PostAsync(url, new StringContent(authenticationString));

                // The body is read before the status is checked, because both the success branch
                // and the error branch parse it.
                var content = await response.Content.ReadAsStringAsync();
                // Stays "false" when the server sends no Impersonation header; when the header has
                // several values, only the first one is used.
                var isImpersonationString = "false";

                if (response.Headers.TryGetValues("Impersonation", out var isImpersonations))
                {
                    isImpersonationString = System.Linq.Enumerable.First(isImpersonations);
                }

                if (response.IsSuccessStatusCode)
                {
                    // A successful response must hold a token body; its AccessToken and
                    // ExpiresInSeconds are copied into the result below.
                    TokenResult tokenResult = JsonConvert.DeserializeObject<TokenResult>(content);

                    authenticationResult.Token = tokenResult.AccessToken;
                    authenticationResult.Success = true;
                    authenticationResult.ExpiresInSeconds = tokenResult.ExpiresInSeconds;

                    // A blank header value leaves IsReadOnly at its default. Otherwise
                    // Convert.ToBoolean accepts "true" or "false" in any letter case, and any
                    // other text throws and lands in the catch below.
                    if (!string.IsNullOrWhiteSpace(isImpersonationString))
                    {
                        authenticationResult.IsReadOnly = Convert.ToBoolean(isImpersonationString);
                    }

                    // Stored only after the response has been parsed, so if parsing throws above,
                    // the provider stays unauthenticated.
                    _Token = tokenResult.AccessToken;
                }
                else
                {
                    // The error body is handed to ErrorResult, and only its ErrorDescription
                    // reaches the caller.
                    ErrorResult errorResult = new ErrorResult(content);
                    authenticationResult.FailureMessage = errorResult.ErrorDescription;
                }

            }
            catch (Exception ex)
            {
                // Network failures, a body that cannot be parsed and an invalid Impersonation
                // value all end here and are reported with the same fixed message.
                Log(ex);
                authenticationResult.FailureMessage = "Error communicating with host.";
            }

            return authenticationResult;
        }

        public void LoadAccount(List<PolicyAccountSummary> policies, bool roadsideEnabled)
        {

        }


        public bool IsAuthenticated()
        {
            // Only checks that a token is held. The expiry returned by Authenticate is not tracked
            // in this class, so the answer stays true until LogOut.
            return !string.IsNullOrEmpty(_Token);
        }

        public async Task LogOut()
        {
            // The work runs on a thread-pool task. Clearing both _Client and _Service means the
            // next call builds a new client with no Authorization header and a new Refit proxy
            // over it.
            await Task.Run(() =>
            {
                _Token = null;
                _Client?.Dispose();
                _Client = null;
                _Service = null;
            });
        }

        public Task<RoadsideData> GetExistingRoadsideData(string policyNumber, string vin)
        {
            return null;
        }



        public async Task ClearRoadside(RoadsideData roadsideData)
        {

        }



        /// <summary>
        /// Every forwarding method below follows this pattern: Refit raises ApiException for a
        /// response with an error status, which is logged with environment and brand and rethrown.
        /// Other exceptions, such as network failures, pass through without being logged.
        /// </summary>
        public async Task<List<RepairShopInformation>> GetRepairShops()
        {
            try
            {
                return await GetService().GetRepairShops();
            }
            catch (ApiException ex)
            {
                Log(ex);
                // A bare throw keeps the original stack trace, so callers see the Refit error as
                // it was raised.
                throw ;
            }
        }

        public async Task<UserProfile> GetProfile()
        {
            try
            {
                // Before login this request goes out without an Authorization header, because
                // GetClient only adds one when a token is held.
                return await GetService().GetProfile();
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> ResendEmailChange()
        {
            try
            {
                return await GetService().ResendEmailChange();
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> CancelEmailChange()
        {
            try
            {
                return await GetService().CancelEmailChange();
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> UpdateProfile(UserProfile userProfile)
        {
            try
            {
                return await GetService().UpdateProfile(userProfile);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> UpdatePaperlessSettings(UserProfile userProfile)
        {
            try
            {
                return await GetService().UpdatePaperlessSettings(userProfile);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> RemoveMobileNumber()
        {
            try
            {
                return await GetService().RemoveMobileNumber();
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> UpdateEmail(UserProfile userProfile)
        {
            try
            {
                return await GetService().UpdateEmail(userProfile);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }



        public async Task<SubmitResult> SendVerificationForMobileNumber(UserProfile userProfile)
        {
            try
            {
                return await GetService().SendVerificationForMobileNumber(userProfile);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> SubmitVerificationForMobileNumber(UserProfile userProfile)
        {
            try
            {
                return await GetService().SubmitVerificationForMobileNumber(userProfile);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> UpdateSecurity(UserProfile userProfile)
        {
            try
            {
                return await GetService().UpdateSecurity(userProfile);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> UpdatePassword(UserProfile userProfile)
        {
            try
            {
                return await GetService().UpdatePassword(userProfile);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> UpdatePreferences(UserProfile userProfile)
        {
            try
            {
                return await GetService().UpdatePreferences(userProfile);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> SetUserPushToken(PushTokenInfo pushTokenInfo)
        {
            try
            {
                return await GetService().SetUserPushTokenInfo(pushTokenInfo);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> UpdateToken(TokenInfo tokenInfo)
        {
            try
            {
                return await GetService().UpdateT(tokenInfo);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<IdCardData> GetIdCardData(string policyNumber)
        {
            try
            {
                var result = await GetService().GetIdCardData(policyNumber);
                // Set to the local time at which the data was fetched, replacing whatever the
                // service put in that field.
                result.LastUpdated = DateTime.Now;
                return result;
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<RoadsideData> GetRoadsideData(string policyNumber, string vin)
        {
            try
            {
                return await GetService().GetRoadsideData(policyNumber, vin);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<PolicyCoveragesUsages> GetCoveragesUsages(string policyNumber)
        {
            try
            {
                var result = await GetService().GetCoveragesUsages(policyNumber);
                return result;

            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<DocumentResponse> GetIdCard(string policyNumber)
        {
            try
            {
                var result = await GetService().GetIdCard(policyNumber);
                return result;
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<List<PolicyAccountSummary>> GetPolicyAccountSummary()
        {
            try
            {
                return await GetService().GetPolicyAccountSummary();
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the same EftSetupAccountInfo type that SubmitEftAccountSetup takes, so the
        /// result of this call can be filled in and passed on.
        /// </summary>
        public async Task<EftSetupAccountInfo> StartEftAccountSetup(string policyNumber)
        {
            try
            {
                return await GetService().StartEftAccountSetup(policyNumber);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the RemoveEftInfo type that RemovEftSubmit takes back for the second step.
        /// </summary>
        public async Task<RemoveEftInfo> RemovEftStart(string policyNumber)
        {
            try
            {
                return await GetService().RemovEftStart(policyNumber);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<RemoveEftInfo> RemovEftSubmit(RemoveEftInfo removeEftInfo)
        {
            try
            {
                return await GetService().RemovEftSubmit(removeEftInfo);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<EftSetupAccountInfo> SubmitEftAccountSetup(EftSetupAccountInfo eftSetupAccountInfo)
        {
            try
            {
                return await GetService().SubmitEftAccountSetup(eftSetupAccountInfo);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<EftSetupVerifyInfo> SetupVerifyAccountSubmit(EftSetupVerifyInfo eftSetupVerifyInfo)
        {
            try
            {
                return await GetService().SetupVerifyAccountSubmit(eftSetupVerifyInfo);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Both the start and the submit step exchange an EftSetupAuthorizeInfo, so one object can
        /// carry the state from the first call to the second.
        /// </summary>
        public async Task<EftSetupAuthorizeInfo> SetupAuthorizeAccountStart(EftSetupAuthorizeInfo eftSetupAuthorizeInfo)
        {
            try
            {
                return await GetService().SetupAuthorizeAccountStart(eftSetupAuthorizeInfo);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<EftSetupAuthorizeInfo> SetupAuthorizeAccountSubmit(EftSetupAuthorizeInfo eftSetupAuthorizeInfo)
        {
            try
            {
                return await GetService().SetupAuthorizeAccountSubmit(eftSetupAuthorizeInfo);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<AccountFormSubmitResult> CancelPendingEftSubmit(string policyNumber)
        {
            try
            {
                return await GetService().CancelPendingEftSubmit(policyNumber);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }



        public async Task<LifePolicyDetail> GetLifePolicy(string id)
        {
            try
            {
                return await GetService().GetLifePolicy(id);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<List<Claim>> GetClaims()
        {
            try
            {
                return await GetService().GetClaims();
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Fetches the document through the authorized client, whereas GetDocumentUrl only builds a
        /// link without the token.
        /// </summary>
        public async Task<DocumentResponse> GetDocument(string id)
        {
            try
            {
                return await GetService().GetDocument(id);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<ApplePassData> GetApplePass(string id)
        {
            try
            {
                return await GetService().GetApplePass(id);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }

        }

        /// <summary>
        /// Calls the same GetClaims endpoint as GetClaims and returns the fresh list; this class
        /// keeps no cache of its own.
        /// </summary>
        public async Task<List<Claim>> UpdateClaimsCache()
        {
            try
            {
                return await GetService().GetClaims();
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<AppSelectOptions> GetSelectOptions()
        {
            try
            {
                return await GetService().GetSelectOptions();
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<List<PolicyDocuments>> GetPolicyDocuments()
        {
            try
            {
                return await GetService().GetPolicyDocuments();
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<FirstNoticeOfLossSubmitResult> SubmitClaim(FirstNoticeOfLoss loss)
        {
            try
            {
                return await GetService().SubmitClaim(loss);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> SubmitFeedbackStep(Feedback feedback)
        {
            try
            {
                return await GetService().SubmitFeedbackStep(feedback);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<FeedbackStatus> GetFeedbackStatus()
        {
            try
            {
                return await GetService().GetFeedbackStatus();
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }


        /// <summary>
        /// Unlike the other calls, every exception is caught here, not only ApiException, and the
        /// result is null without going through Log. Callers must therefore treat null as a failed
        /// submission.
        /// </summary>
        public async Task<SubmitResult> SubmitLogging(Logging logging)
        {
            try
            {
                return await GetService().SubmitLogging(logging);
            }
            catch
            {
                return null;
            }
        }

        public async Task<SubmitResult> SubmitContact(ContactSubmission contactSubmission)
        {
            try
            {
                return await GetService().SubmitContact(contactSubmission);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }



        public async Task<SubmitResult> ResetPassword(ForgotPasswordInfo forgotPasswordInfo)
        {
            try
            {
                return await GetService().ResetPassword(forgotPasswordInfo);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }



        public async Task<PaymentStartResult> GetPaymentSubmissionDetails(string policyNumber)
        {
            try
            {
                return await GetService().GetPaymentSubmissionDetails(policyNumber);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }



        public async Task<BillingHistory> GetBillingHistory(string policyNumber)
        {
            try
            {
                return await GetService().GetBillingHistory(policyNumber);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<BillingSchedule> GetBillingSchedule(string policyNumber)
        {
            try
            {
                return await GetService().GetBillingSchedule(policyNumber);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Creates the shared client with the current base address and adds the bearer header at
        /// most once per client: only when no header is set yet and a token is held. A token stored
        /// after the header was set does not replace it; LogOut is what resets the client.
        /// </summary>
        HttpClient GetClient()
        {
            if (_Client == null)
            {
                _Client = new HttpClient();
                // The base address is fixed for this client's lifetime, so Refit's relative routes
                // and GetUrl's absolute URLs both resolve against the same server.
                _Client.BaseAddress = GetBaseUrlAddress();
            }

            if (_Client.DefaultRequestHeaders.Authorization == null && _Token != null)
            {
                _Client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _Token);
            }

            return _Client;
        }

        /// <summary>
        /// GetClient runs on every call, before the proxy cache is checked. That way a token
        /// obtained after the proxy was built is still attached to the shared client that the proxy
        /// sends through.
        /// </summary>
        IAccountProviderApi GetService()
        {
            var client = GetClient();
            if (_Service == null)
            {
                // Refit sends requests through this HttpClient, so they use its base address and
                // default headers, including an Authorization header added later.
                _Service = RestService.For<IAccountProviderApi>(client);
            }

            return _Service;
        }

        /// <summary>
        /// Adds the environment mode and the brand under fixed keys to the exception's Data before
        /// handing it to the logger. With no logger, the exception is left untouched and nothing is
        /// recorded.
        /// </summary>
        private void Log(Exception ex)
        {
            if (_Log != null)
            {
                ex.Data.Add("ErrorSource.Environment", _EnvironmentMode);
                // The brand is stored as a fixed label chosen by _IsBrameren, so logs can be split
                // by brand without reading the URLs.
                ex.Data.Add("ErrorSource.Company", _IsBrameren ? "Brameren" : "Integrity");

                _Log.Log(ex);
            }
        }



        /// <summary>
        /// Disposes only the HttpClient and, unlike LogOut, leaves _Token, _Client and _Service as
        /// they are.
        /// </summary>
        public void Dispose()
        {
            _Client?.Dispose();
        }

        /// <summary>
        /// Registration calls go through the same client as the rest, so before login they are sent
        /// without an Authorization header.
        /// </summary>
        public async Task<FindPolicyRegistrationResult> FindPolicy(FindRegistration findRegistration)
        {
            try
            {
                return await GetService().FindPolicy(findRegistration);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<ValidateRegistrationResult> ValidateCustomer(RegistrationCustomerInfo customerIdentityInfo)
        {
            try
            {
                return await GetService().ValidateCustomer(customerIdentityInfo);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<ValidateRegistrationResult> ValidateLoginInfo(RegistrationCustomerInfo customerLoginInfo)
        {
            try
            {
                return await GetService().ValidateLoginInfo(customerLoginInfo);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> Register(RegistrationCustomerInfo customerLoginRecoveryInfo)
        {
            try
            {
                return await GetService().Register(customerLoginRecoveryInfo);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Sends the ForgotEmailInfo to its own endpoint; VerifyAccount below takes the same type
        /// and returns the same ForgotEmailSubmitResult.
        /// </summary>
        public async Task<ForgotEmailSubmitResult> ForgotEmail(ForgotEmailInfo forgotEmailInfo)
        {
            try
            {
                return await GetService().ForgotEmail(forgotEmailInfo);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<ForgotEmailSubmitResult> VerifyAccount(ForgotEmailInfo forgotEmailInfo)
        {
            try
            {
                return await GetService().VerifyAccount(forgotEmailInfo);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<PasswordExpiredResult> GetPasswordExpired()
        {
            try
            {
                return await GetService().GetPasswordExpired();
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<PreferredEmail> GetPreferredEmail()
        {
            try
            {
                return await GetService().GetPreferredEmail();
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> SetPreferredEmail(PreferredEmail preferredEmail)
        {
            try
            {
                return await GetService().SetPreferredEmail(preferredEmail);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<PhotoTypesCategories> GetPhotoTypesAndCatgories()
        {
            try
            {
                return await GetService().GetPhotoTypesAndCatgories();
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<DiyInspectionDetail> GetInspection(string policyNumber)
        {
            try
            {
                return await GetService().GetInspection(policyNumber);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        /// <summary>
        /// The photo id is passed straight to the service, and the full image comes back in the
        /// returned Photo.
        /// </summary>
        public async Task<Photo> GetFullImage(int photoId)
        {
            try
            {
                return await GetService().GetFullImage(photoId);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> InspectionStarted(int inspectionId, string policyNumber)
        {
            try
            {
                return await GetService().InspectionStarted(inspectionId);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> RemoveImage(string policyNumber, int inspectionId, int photoId)
        {
            try
            {
                return await GetService().RemoveImage(inspectionId, photoId);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        /// <summary>
        /// The whole InspectionPhotoRequest is sent as one call, and any ApiException is logged and
        /// rethrown like the other inspection calls.
        /// </summary>
        public async Task<UploadImageResult> UploadImage(InspectionPhotoRequest inspectionPhotoRequest)
        {
            try
            {
                return await GetService().UploadImage(inspectionPhotoRequest);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> UpdateImage(InspectionPhotoUpdateRequest inspectionPhotoUpdateRequest)
        {
            try
            {
                return await GetService().UpdateImage(inspectionPhotoUpdateRequest);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }

        public async Task<SubmitResult> SubmitInspection(int inspectionId, string policyNumber)
        {
            try
            {
                return await GetService().SubmitInspection(inspectionId);
            }
            catch (ApiException ex)
            {
                Log(ex);
                throw;
            }
        }
    }
}
