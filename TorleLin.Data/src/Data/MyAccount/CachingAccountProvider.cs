/*
 * Wraps an AccountProvider and answers several read calls from an in-memory cache: account-wide
 * data under CacheKeyType keys, per-policy data under string keys built from a prefix and the
 * policy number. Calls without caching pass straight to the provider. After a successful profile
 * or inspection write, the wrapper refetches from the provider and replaces the affected cache
 * entries so later reads see the change. Roadside data is kept through the cache's user-account
 * object calls and has its own expiry check. LoadAccount starts many cached reads without awaiting
 * them so they warm the cache, and LogOut empties the cache before logging the provider out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount;
using TorleLin.Contracts.MyAccount.Authentication;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.Contracts.MyAccount.Registration;
using Xamarin.Forms; 

namespace TorleLin.Data.MyAccount
{
	/// <summary>
	/// Each instance owns both its cache and its inner provider, so two instances share no cached
	/// data through these fields.
	/// </summary>
	public class CachingAccountProvider : IMyAccountProvider, IDisposable
	{
		private AccountProvider _Provider;
		private ICacheProvider _Cache = new CacheProvider();
		private ILog _Log;
		private bool _IsBrameren;
        /// <summary>
        /// The inner AccountProvider is built here from the same arguments rather than passed in,
        /// so the caller cannot swap or share it.
        /// </summary>
        public CachingAccountProvider(ILog log, bool isBrameren, EnvironmentMode environment,EnvironmentApi api)
        {
            _Log = log;
            _IsBrameren = isBrameren;
            _Provider = new AccountProvider(log, isBrameren, environment, api);
		}

		public Task<AuthenticationResult> Authenticate(string username, string password, string versionNumber)
		{
			return _Provider.Authenticate(username, password, versionNumber);
		}

		public string GetDocumentUrl(string documentId)
		{
			return _Provider.GetDocumentUrl(documentId);
		}

		public async Task<List<RepairShopInformation>> GetRepairShops()
		{
			DebugUtil.Start("GetRepairShops");
			// The provider method is passed as a delegate, so it runs only when the cache has no
			// GetRepairShops entry.
			var result = await GetOrFetchInMemoryCache(CacheKeyType.GetRepairShops, _Provider.GetRepairShops);
			DebugUtil.End("GetRepairShops");
			return result;
		}
		public async Task<List<Claim>> GetClaims()
		{
			DebugUtil.Start("GetClaims");
			var result = await GetOrFetchInMemoryCache(CacheKeyType.GetClaims, _Provider.GetClaims);
			DebugUtil.End("GetClaims");
			return result;
		}

		public async Task<DocumentResponse> GetDocument(string id)
		{
			return await _Provider.GetDocument(id);
		}

		public async Task<ApplePassData> GetApplePass(string id)
		{
			return await _Provider.GetApplePass(id);
		}
		/// <summary>
		/// Clearing the claims entry before calling GetClaims makes that call miss the cache, fetch
		/// from the provider and store the fresh list. The refreshed list is what the method
		/// returns.
		/// </summary>
		public async Task<List<Claim>> UpdateClaimsCache()
		{
			await _Cache.ClearInMemoryCache(CacheKeyType.GetClaims);
			return await GetClaims();
		}
		public async Task<DocumentResponse> GetIdCard(string policyNumber)
		{
			return await _Provider.GetIdCard(policyNumber);
		}

		public async Task<IdCardData> GetIdCardData(string policyNumber)
		{
			DebugUtil.Start("GetIdCardData");
			// The key is per policy, e.g. policy "P100" gives "IdCardData_P100", so each policy's
			// ID card data is cached separately.
			var result = await GetOrFetchInMemoryCache("IdCardData_" + policyNumber, () => _Provider.GetIdCardData(policyNumber));
			DebugUtil.End("GetIdCardData");
			return result;
		}

		/// <summary>
		/// Only reads the stored entry and never fetches, so it returns null when nothing is stored
		/// for this policy and VIN. An entry whose TokenExpirationDateTime is earlier than the
		/// local DateTime.Now is invalidated and also reported as null.
		/// </summary>
		public async Task<RoadsideData> GetExistingRoadsideData(string policyNumber, string vin)
		{
			var result = await _Cache.GetUserAccountObject<RoadsideData>("Roadside_" + policyNumber + "_" + vin);

			if (result != null)
			{
				if (result.TokenExpirationDateTime < DateTime.Now)
				{
					await ClearRoadside(result);
					return null;
				}
			}

			return result;
		}

		public async Task<RoadsideData> GetRoadsideData(string policyNumber, string vin)
		{
			DebugUtil.Start("GetRoadsideData");
			// Uses the user-account object calls rather than the in-memory ones, under the same
			// "Roadside_{policy}_{vin}" key that GetExistingRoadsideData and ClearRoadside use.
			// For example, "P100" and "VIN1" give "Roadside_P100_VIN1".
			var result = await _Cache.GetOrFectchUserAccountObject("Roadside_" + policyNumber + "_" + vin, () => _Provider.GetRoadsideData(policyNumber, vin));
			DebugUtil.End("GetRoadsideData");
			return result;
		}

		public async Task<PolicyCoveragesUsages> GetCoveragesUsages(string policyNumber)
		{
			DebugUtil.Start("GetCoveragesUsages");
			var result = await GetOrFetchInMemoryCache("CoveragesUsages_" + policyNumber, () => _Provider.GetCoveragesUsages(policyNumber));
			DebugUtil.End("GetCoveragesUsages");
			return result;
		}

		/// <summary>
		/// Rebuilds the key from the object's own PolicyNumber and Vin, so those must match the
		/// values used when the entry was stored or a different entry is targeted.
		/// </summary>
		public async Task ClearRoadside(RoadsideData roadsideData)
		{
            await _Cache.InvalidateUserAccountObject<RoadsideData>("Roadside_" + roadsideData.PolicyNumber + "_" + roadsideData.Vin);
		}

		public async Task<List<PolicyAccountSummary>> GetPolicyAccountSummary()
		{
			DebugUtil.Start("GetPolicyAccountSummary");
            var result = await GetOrFetchInMemoryCache(CacheKeyType.GetPolicyAccountSummary, _Provider.GetPolicyAccountSummary);
			DebugUtil.End("GetPolicyAccountSummary");
			return result;
		}

		/// <summary>
		/// Unlike most getters here, life policy details are not cached and are fetched on every
		/// call.
		/// </summary>
		public async Task<LifePolicyDetail> GetLifePolicy(string id)
		{
			DebugUtil.Start("GetLifePolicy");
			var lp = await _Provider.GetLifePolicy(id);
			DebugUtil.End("GetLifePolicy");
			return lp;
		}

		public async Task<UserProfile> GetProfile()
		{
			DebugUtil.Start("GetProfile");
            var result = await GetOrFetchInMemoryCache(CacheKeyType.GetProfile, _Provider.GetProfile);
			DebugUtil.End("GetProfile");
			return result;
		}

		public async Task<AppSelectOptions> GetSelectOptions()
		{
			DebugUtil.Start("GetSelectOptions");
			var result = await GetOrFetchInMemoryCache(CacheKeyType.GetSelectOptions, _Provider.GetSelectOptions);
			DebugUtil.End("GetSelectOptions");
			return result;
		}

        public async Task<List<PolicyDocuments>> GetPolicyDocuments()
		{
			DebugUtil.Start("GetPolicyDocuments");
			var result = await GetOrFetchInMemoryCache(CacheKeyType.PolicyDocuments, _Provider.GetPolicyDocuments);
			DebugUtil.End("GetPolicyDocuments");
			return result;
		}

		public async Task<FirstNoticeOfLossSubmitResult> SubmitClaim(FirstNoticeOfLoss loss)
		{
			return await _Provider.SubmitClaim(loss);
		}

		public async Task<SubmitResult> ResendEmailChange()
		{
			return await _Provider.ResendEmailChange();
		}

		public async Task<SubmitResult> CancelEmailChange()
		{
			var result = await _Provider.CancelEmailChange();
           // A successful cancel changes the profile, so the cached profile is replaced before the
           // result is returned.
           return await UpdateProfileCache(result);
		}

		public async Task<PasswordExpiredResult> GetPasswordExpired()
		{
			return await _Provider.GetPasswordExpired();
		}

		public async Task<PreferredEmail> GetPreferredEmail()
		{
			return await _Provider.GetPreferredEmail();
		}

		public async Task<SubmitResult> SetPreferredEmail(PreferredEmail preferredEmail)
		{
			SubmitResult result = await _Provider.SetPreferredEmail(preferredEmail);
            return await UpdateProfileCache(result);
		}

		public async Task<SubmitResult> SubmitFeedbackStep(Feedback feedback)
		{
			return await _Provider.SubmitFeedbackStep(feedback);
		}

		public async Task<FeedbackStatus> GetFeedbackStatus()
		{
			return await _Provider.GetFeedbackStatus();
		}

        public async Task<SubmitResult> SubmitLogging(Logging logging)
        {
			return await _Provider.SubmitLogging(logging);
		}

        public async Task<SubmitResult> SubmitContact(ContactSubmission contactSubmission)
        {
			return await _Provider.SubmitContact(contactSubmission);
		}

		public async Task<SubmitResult> ResetPassword(ForgotPasswordInfo forgotPasswordInfo)
		{
			var result = await _Provider.ResetPassword(forgotPasswordInfo);
			return result;
		}

		public bool IsAuthenticated()
		{
			return _Provider.IsAuthenticated();
		}

		/// <summary>
		/// Prefetches account data into the cache: select options, then per-policy ID card data,
		/// coverage usage and inspections, then claims, profile and documents. The method never
		/// awaits the tasks it starts, so it returns while they still run. The catch therefore only
		/// sees exceptions thrown before a call's first await, and later failures stay on the
		/// discarded tasks.
		/// </summary>
		public void LoadAccount(List<PolicyAccountSummary> policies, bool roadsideEnabled)
		{
			DebugUtil.Start("LoadAccount");

			try
			{
				GetSelectOptions().ConfigureAwait(false);

				if (policies != null && policies.Any())
				{
					// Only policies flagged as eligible for an ID card are prefetched, and
					// coverage usage is fetched for such a policy only when roadside is enabled
					// and the policy is roadside-eligible.
					foreach (var pol in policies.Where(x => x.IsEligibleToHaveIDCard == true))
					{
						GetIdCardData(pol.Number).ConfigureAwait(false);

						if (roadsideEnabled && pol.IsRoadsideEligiblePolicy)
						{
							GetCoveragesUsages(pol.Number).ConfigureAwait(false);
						}
					}

					// Photo types are shared by all inspections, so they are requested once if at
					// least one eligible policy has an inspection summary, not once per policy.
					bool hasRecentInspection = policies.Any(x => x.IsDiyInspectionEligiblePolicy && x.DiyInspectionSummary != null);

					if (hasRecentInspection)
					{
						GetPhotoTypesAndCatgories().ConfigureAwait(false);
					}

					foreach (var pol in policies.Where(x => x.IsDiyInspectionEligiblePolicy))
					{
						if (pol.DiyInspectionSummary != null)
						{
							GetInspection(pol.Number).ConfigureAwait(false);
						}
					}
				}

				// These run even when policies is null or empty, since they are not tied to any
				// policy.
				GetClaims().ConfigureAwait(false);

				GetProfile().ConfigureAwait(false);
				GetPolicyDocuments().ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				_Log.Log(ex);
			}

			DebugUtil.End("LoadAccount");
		}

		public async Task LogOut()
		{
            // The in-memory entries are cleared and the cache flushed before the provider logs
            // out, so no data from this session is served after logout.
            await _Cache.ClearAllInMemoryCache();
			await _Cache.Flush();
			await _Provider.LogOut();
		}

		public async Task<SubmitResult> UpdateProfile(UserProfile userProfile)
		{
			SubmitResult result = await _Provider.UpdateProfile(userProfile);
            return await UpdateProfileCache(result);
		}
        /// <summary>
        /// Unlike the other profile writes, this checks for a null result before refreshing the
        /// profile cache. It returns the provider's result itself, not the value UpdateProfileCache
        /// gives back.
        /// </summary>
        public async Task<SubmitResult> UpdatePaperlessSettings(UserProfile userProfile)
        {
			SubmitResult result = await _Provider.UpdatePaperlessSettings(userProfile);
			if(result != null)
			{
                await UpdateProfileCache(result);
        }
			return result;
        }
        public async Task<SubmitResult> RemoveMobileNumber()
        {
			SubmitResult result = await _Provider.RemoveMobileNumber();
			return await UpdateProfileCache(result);
		}

		public async Task<SubmitResult> UpdateEmail(UserProfile userProfile)
		{
			SubmitResult result = await _Provider.UpdateEmail(userProfile);
			return await UpdateProfileCache(result);
		}

        public async Task<SubmitResult> SendVerificationForMobileNumber(UserProfile userProfile)
        {
			SubmitResult result = await _Provider.SendVerificationForMobileNumber(userProfile);
			return await UpdateProfileCache(result);
		}
		public async Task<SubmitResult> SubmitVerificationForMobileNumber(UserProfile userProfile)
		{
			SubmitResult result = await _Provider.SubmitVerificationForMobileNumber(userProfile);
			return await UpdateProfileCache(result);
		}
		public async Task<SubmitResult> UpdateSecurity(UserProfile userProfile)
        {
			SubmitResult result = await _Provider.UpdateSecurity(userProfile);
			return await UpdateProfileCache(result);
		}
		public async Task<SubmitResult> SetUserPushToken(PushTokenInfo pushTokenInfo)
		{
			return await _Provider.SetUserPushToken(pushTokenInfo);
		}
        public async Task<SubmitResult> UpdateToken(TokenInfo tokenInfo)
		{
			return await _Provider.UpdateToken(tokenInfo);
		}
		public async Task<SubmitResult> UpdatePassword(UserProfile userProfile)
		{
            SubmitResult result = await _Provider.UpdatePassword(userProfile);
			return await UpdateProfileCache(result);
		}

		public async Task<SubmitResult> UpdatePreferences(UserProfile userProfile)
        {
			SubmitResult result = await _Provider.UpdatePreferences(userProfile);
			return await UpdateProfileCache(result);
		}

		/// <summary>
		/// On Success, fetches the profile straight from the provider rather than through
		/// GetProfile, because GetProfile would return the stale cached copy. It then clears the
		/// old entry and inserts the new one under the key's string name. Any other status leaves
		/// the cache untouched, and the result is passed through unchanged either way.
		/// </summary>
		private async Task<SubmitResult> UpdateProfileCache(SubmitResult result)
        {
			if (result.Status == SubmitResultStatus.Success)
			{
				UserProfile profile = await _Provider.GetProfile();
				await _Cache.ClearInMemoryCache(CacheKeyType.GetProfile);
				await _Cache.InsertInMemoryObject(CacheKeyType.GetProfile.ToString(), profile);
			}

			return result;
		}

        public async Task<PaymentStartResult> GetPaymentSubmissionDetails(string policyNumber)
        {
			return await _Provider.GetPaymentSubmissionDetails(policyNumber);
		}

		#region cache manager stuff

		/// <summary>
		/// Two overloads: CacheKeyType keys serve account-wide data, and string keys serve entries
		/// built per policy such as "Inspection_" plus a policy number. Both defer to the cache's
		/// get-or-fetch, which runs fetchFunc only on a miss.
		/// </summary>
		private async Task<T> GetOrFetchInMemoryCache<T>(CacheKeyType key, Func<Task<T>> fetchFunc)
		{
			return await _Cache.GetOrFetchInMemoryObject(key, fetchFunc);
		}

		private async Task<T> GetOrFetchInMemoryCache<T>(string key, Func<Task<T>> fetchFunc)
		{
			return await _Cache.GetOrFetchInMemoryObject(key, fetchFunc);
		}
		#endregion

		/// <summary>
		/// The flush is started but not awaited, so the provider is disposed while the flush may
		/// still be running.
		/// </summary>
		public void Dispose()
		{
			_Cache.Flush().ConfigureAwait(false);
			_Provider.Dispose();
		}

		#region Registration Stuff

		public async Task<EftSetupAccountInfo> StartEftAccountSetup(string policyNumber)
		{
			return await _Provider.StartEftAccountSetup(policyNumber);
		}

		public async Task<RemoveEftInfo> RemovEftStart(string policyNumber)
		{
			return await _Provider.RemovEftStart(policyNumber);
		}

		public async Task<RemoveEftInfo> RemovEftSubmit(RemoveEftInfo removeEftInfo)
		{
			return await _Provider.RemovEftSubmit(removeEftInfo);
		}

		public async Task<EftSetupAccountInfo> SubmitEftAccountSetup(EftSetupAccountInfo eftSetupAccountInfo)
		{
			return await _Provider.SubmitEftAccountSetup(eftSetupAccountInfo);
		}

		public async Task<EftSetupVerifyInfo> SetupVerifyAccountSubmit(EftSetupVerifyInfo eftSetupVerifyInfo)
		{
			return await _Provider.SetupVerifyAccountSubmit(eftSetupVerifyInfo);
		}

		public async Task<EftSetupAuthorizeInfo> SetupAuthorizeAccountStart(EftSetupAuthorizeInfo eftSetupAuthorizeInfo)
		{
			return await _Provider.SetupAuthorizeAccountStart(eftSetupAuthorizeInfo);
		}

		public async Task<EftSetupAuthorizeInfo> SetupAuthorizeAccountSubmit(EftSetupAuthorizeInfo eftSetupAuthorizeInfo)
		{
			return await _Provider.SetupAuthorizeAccountSubmit(eftSetupAuthorizeInfo);
		}

		public async Task<AccountFormSubmitResult> CancelPendingEftSubmit(string policyNumber)
		{
			return await _Provider.CancelPendingEftSubmit(policyNumber);
		}

		public async Task<FindPolicyRegistrationResult> FindPolicy(FindRegistration findRegistration)
		{
			return await _Provider.FindPolicy(findRegistration);
		}

		public async Task<ValidateRegistrationResult> ValidateCustomer(RegistrationCustomerInfo customerIdentityInfo)
		{
			return await _Provider.ValidateCustomer(customerIdentityInfo);
		}

		public async Task<ValidateRegistrationResult> ValidateLoginInfo(RegistrationCustomerInfo customerLoginInfo)
		{
			return await _Provider.ValidateLoginInfo(customerLoginInfo);
		}

		public async Task<SubmitResult> Register(RegistrationCustomerInfo customerLoginRecoveryInfo)
		{
			return await _Provider.Register(customerLoginRecoveryInfo);
		}


		public async Task<ForgotEmailSubmitResult> ForgotEmail(ForgotEmailInfo forgotEmailInfo)
		{
			return await _Provider.ForgotEmail(forgotEmailInfo);
		}

		public async Task<ForgotEmailSubmitResult> VerifyAccount(ForgotEmailInfo forgotEmailInfo)
		{
			return await _Provider.VerifyAccount(forgotEmailInfo);
		}

		#endregion

		public async Task<BillingHistory> GetBillingHistory(string policyNumber)
		{
			return await _Provider.GetBillingHistory(policyNumber);
		}


		public async Task<BillingSchedule> GetBillingSchedule(string policyNumber)
		{
			return await _Provider.GetBillingSchedule(policyNumber);
		}

		public async Task<PhotoTypesCategories> GetPhotoTypesAndCatgories()
		{
			DebugUtil.Start("GetPhotoTypesAndCatgories");
			var result = await GetOrFetchInMemoryCache(CacheKeyType.GetPhotoTypesAndCatgories, _Provider.GetPhotoTypesAndCatgories);
			DebugUtil.End("GetPhotoTypesAndCatgories");
			return result;
		}

		public async Task<DiyInspectionDetail> GetInspection(string policyNumber)
		{
			DebugUtil.Start("GetInspection");
			// Cached per policy under "Inspection_{policy}", the same key that both refresh
			// helpers below overwrite after inspection changes.
			var result = await GetOrFetchInMemoryCache("Inspection_" + policyNumber, () => _Provider.GetInspection(policyNumber));
			DebugUtil.End("GetInspection");
			return result;
		}

		public async Task<Photo> GetFullImage(int photoId)
		{
			return await _Provider.GetFullImage(photoId);
		}

		/// <summary>
		/// The refresh is awaited here, so the caller gets the result only after the inspection and
		/// summary cache entries have been replaced. ConfigureAwait(false) lets the rest of the
		/// method continue off the caller's context.
		/// </summary>
		public async Task<SubmitResult> InspectionStarted(int inspectionId, string policyNumber)
        {
			SubmitResult result = await _Provider.InspectionStarted(inspectionId, policyNumber);

			if (result.Status == SubmitResultStatus.Success)
			{
				await UpdateAccountSummaryCache(policyNumber).ConfigureAwait(false);
			}

			return result;
		}

        public async Task<SubmitResult> RemoveImage(string policyNumber, int inspectionId, int photoId)
        {
			var result = await _Provider.RemoveImage(policyNumber, inspectionId, photoId);

			if (result.Status == SubmitResultStatus.Success)
			{
				// The refresh is started but not awaited, so the result can reach the caller
				// before the cache holds the updated inspection.
				UpdateAccountSummaryCache(policyNumber).ConfigureAwait(false);
			}

			return result;
		}

        public async Task<UploadImageResult> UploadImage(InspectionPhotoRequest inspectionPhotoRequest)
        {
			var result = await _Provider.UploadImage(inspectionPhotoRequest);

				// Unlike the other image calls, the refresh is started without checking the
				// result's status and is not awaited.
				UpdateAccountSummaryCache(inspectionPhotoRequest.PolicyNumber).ConfigureAwait(false);

			return result;
		}

        public async Task<SubmitResult> UpdateImage(InspectionPhotoUpdateRequest inspectionPhotoUpdateRequest)
        {
			var result = await _Provider.UpdateImage(inspectionPhotoUpdateRequest);

			if (result.Status == SubmitResultStatus.Success)
			{
				UpdateAccountSummaryCache(inspectionPhotoUpdateRequest.PolicyNumber).ConfigureAwait(false);
			}

			return result;
		}

        public async Task<SubmitResult> SubmitInspection(int inspectionId, string policyNumber)
        {
			SubmitResult result = await _Provider.SubmitInspection(inspectionId, policyNumber);

			if (result.Status == SubmitResultStatus.Success)
			{
				// A submit uses the variant that refreshes the account summary before the
				// inspection detail.
				await UpdateAccountSummaryCacheAfterSubmit(policyNumber);
			}

			return result;
		}

		/// <summary>
		/// Refetches the account summary and this policy's inspection detail from the provider, and
		/// replaces each cache entry by clearing and then inserting. It then sends a
		/// "RefreshDetail" message with the string "DIYInspection" as sender through Xamarin.Forms
		/// MessagingCenter, so subscribers can reload from the updated cache.
		/// </summary>
		private async Task UpdateAccountSummaryCacheAfterSubmit(string policyNumber)
		{
			var policyAccountSummary = await _Provider.GetPolicyAccountSummary();

			await _Cache.ClearInMemoryCache(CacheKeyType.GetPolicyAccountSummary);
			await _Cache.InsertInMemoryObject(CacheKeyType.GetPolicyAccountSummary.ToString(), policyAccountSummary);

			var diyDetail = await _Provider.GetInspection(policyNumber);
			await _Cache.ClearInMemoryCache("Inspection_" + policyNumber);
			await _Cache.InsertInMemoryObject("Inspection_" + policyNumber, diyDetail);

			Xamarin.Forms.MessagingCenter.Send("DIYInspection", "RefreshDetail");
		}

		/// <summary>
		/// Does the same work as UpdateAccountSummaryCacheAfterSubmit in the opposite order,
		/// refreshing the inspection detail first and the account summary second. Subscribers to
		/// the message receive it only after both entries have been replaced.
		/// </summary>
		private async Task UpdateAccountSummaryCache(string policyNumber)
		{
			var diyDetail = await _Provider.GetInspection(policyNumber);
			await _Cache.ClearInMemoryCache("Inspection_" + policyNumber);
			await _Cache.InsertInMemoryObject("Inspection_" + policyNumber, diyDetail);

			var policyAccountSummary = await _Provider.GetPolicyAccountSummary();

			await _Cache.ClearInMemoryCache(CacheKeyType.GetPolicyAccountSummary);
			await _Cache.InsertInMemoryObject(CacheKeyType.GetPolicyAccountSummary.ToString(), policyAccountSummary);

			Xamarin.Forms.MessagingCenter.Send("DIYInspection", "RefreshDetail");
		}

	}
}
