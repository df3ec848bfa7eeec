/*
 * Drives a policy picker that serves several flows: payment, payment history, billing documents,
 * billing details and claim reporting. The page type is fixed in the constructor. It decides which
 * policy summaries become display rows and what selecting a row does, from fetching data and
 * pushing a page to showing a popup whose answer picks the next step. On claim pages
 * PopulateFields loads the contact phone numbers and link texts that the tap commands dial or
 * open, so it must run before those commands are useful.
 */
namespace TorleLin.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows.Input;

	using TorleLin.Contracts.MyAccount;

	using TorleLin.Helpers;
	using TorleLin.Models;
	using TorleLin.Views;

	using Rg.Plugins.Popup.Extensions;

	using Xamarin.Forms;

	/// <summary>
	/// One display row built from a policy summary; Number is the key that ItemSelected uses to
	/// find the summary again.
	/// </summary>
	public class PolicyListPageItem
	{
		public string Number { get; set; }
		public string Name { get; set; }
		public string ProductIcon { get; set; }
		public string BackgroundImageSource { get; set; }
		public Color StatusColor { get; set; }
		public string Status { get; set; }
		public bool IsLife { get; set; }
	}

	public class PolicyListViewModel : BaseViewModel
	{
		private PolicyListPageDisplayType _pageType;
		public PolicyListPageDisplayType PageType
		{
			get { return _pageType; }
			set
			{
				if (_pageType == value) return;
				_pageType = value;
				OnPropertyChanged(nameof(PageType));
			}
		}

		private List<PolicyListPageItem> _policyList;
		public List<PolicyListPageItem> PolicyList
		{
			get { return _policyList; }
			set
			{
				if (Equals(_policyList, value)) return;
				_policyList = value;
				OnPropertyChanged(nameof(PolicyList));
			}
		}

		private bool _showClaimsContactNumbers;
		public bool ShowClaimsContactNumbers
		{
			get { return _showClaimsContactNumbers; }
			set
			{
				if (_showClaimsContactNumbers == value) return;
				_showClaimsContactNumbers = value;
				OnPropertyChanged(nameof(ShowClaimsContactNumbers));
			}
		}

		private string _lossReporting;
		public string LossReportingNumber
		{
			get { return _lossReporting; }
			set
			{
				if (string.Equals(_lossReporting, value, StringComparison.Ordinal)) return;
				_lossReporting = value;
				OnPropertyChanged(nameof(LossReportingNumber));
			}
		}

		private string _roadsideNumber;
		public string RoadsideNumber
		{
			get => _roadsideNumber;
			set
			{
				if (string.Equals(_roadsideNumber, value, StringComparison.Ordinal))
					return;

				_roadsideNumber = value;
				OnPropertyChanged(nameof(RoadsideNumber));
			}
		}

		private string _lifeReporting;
		public string LifeClaimNumber 
		{
			get { return _lifeReporting; }
			set
			{
				if (string.Equals(_lifeReporting, value, StringComparison.Ordinal)) return;
				_lifeReporting = value;
				OnPropertyChanged(nameof(LifeClaimNumber));
			}
		}

		private string _lifeExtension;
		public string LifeClaimsExtension
		{
			get => _lifeExtension;
			set
			{
				if (string.Equals(_lifeExtension, value, StringComparison.Ordinal))
					return;
				_lifeExtension = value;
				OnPropertyChanged(nameof(LifeClaimsExtension));
			}
		}

		private string _glassClaim;
		public string GlassClaimNumber
		{
			get { return _glassClaim; }
			set
			{
				if (string.Equals(_glassClaim, value, StringComparison.Ordinal)) return;
				_glassClaim = value;
				OnPropertyChanged(nameof(GlassClaimNumber));
			}
		}

		private bool _showPolicyList = true;
		public bool ShowPolicyList
		{
			get { return _showPolicyList; }
			set
			{
				if (_showPolicyList == value) return;
				_showPolicyList = value;
				OnPropertyChanged(nameof(ShowPolicyList));
			}
		}

		/// <summary>
		/// The full, unfiltered summaries given to the constructor; ItemSelected searches these by
		/// policy number, not the filtered rows.
		/// </summary>
		private readonly List<PolicyAccountSummary> _policies;

		private ICommand _lossReportingTapped;
		public ICommand LossReportingTapped
		{
			get { return _lossReportingTapped; }
			set
			{
				if (Equals(_lossReportingTapped, value)) return;
				_lossReportingTapped = value;
				OnPropertyChanged(nameof(LossReportingTapped));
			}
		}

		private ICommand _roadsideTapped;
		public ICommand RoadsideTapped
		{
			get => _roadsideTapped;
			set
			{
				if (Equals(_roadsideTapped, value)) return;
				_roadsideTapped = value;
				OnPropertyChanged(nameof(RoadsideTapped));
			}
		}

		private ICommand _lifeClaimTapped;
		public ICommand LifeClaimTapped
		{
			get { return _lifeClaimTapped; }
			set
			{
				if (Equals(_lifeClaimTapped, value)) return;
				_lifeClaimTapped = value;
				OnPropertyChanged(nameof(LifeClaimTapped));
			}
		}

		private ICommand _glassClaimTapped;
		public ICommand GlassClaimTapped
		{
			get { return _glassClaimTapped; }
			set
			{
				if (Equals(_glassClaimTapped, value)) return;
				_glassClaimTapped = value;
				OnPropertyChanged(nameof(GlassClaimTapped));
			}
		}

		private ICommand _glassClaimCommand;
		public ICommand GlassClaimCommand
		{
			get => _glassClaimCommand;
			set
			{
				if (Equals(_glassClaimCommand, value)) return;
				_glassClaimCommand = value;
				OnPropertyChanged(nameof(GlassClaimCommand));
			}
		}

		private ICommand _websiteCommand;
		public ICommand WebsiteCommand
		{
			get => _websiteCommand;
			set
			{
				if (Equals(_websiteCommand, value)) return;
				_websiteCommand = value;
				OnPropertyChanged(nameof(WebsiteCommand));
			}
		}

		private string _websiteLinkLeadingText;
		public string WebsiteLinkLeadingText
		{
			get => _websiteLinkLeadingText;
			set
			{
				if (string.Equals(_websiteLinkLeadingText, value, StringComparison.Ordinal))
					return;
				_websiteLinkLeadingText = value;
				OnPropertyChanged(nameof(WebsiteLinkLeadingText));
			}
		}

		private string _websiteLinkText;
		public string WebsiteLinkText
		{
			get => _websiteLinkText;
			set
			{
				if (string.Equals(_websiteLinkText, value, StringComparison.Ordinal))
					return;
				_websiteLinkText = value;
				OnPropertyChanged(nameof(WebsiteLinkText));
			}
		}

		private string _glassClaimLeadingText;
		public string GlassClaimLeadingText
		{
			get => _glassClaimLeadingText;
			set
			{
				if (string.Equals(_glassClaimLeadingText, value, StringComparison.Ordinal))
					return;
				_glassClaimLeadingText = value;
				OnPropertyChanged(nameof(GlassClaimLeadingText));
			}
		}

		private string _glassClaimLinkText;
		public string GlassClaimLinkText
		{
			get => _glassClaimLinkText;
			set
			{
				if (string.Equals(_glassClaimLinkText, value, StringComparison.Ordinal))
					return;
				_glassClaimLinkText = value;
				OnPropertyChanged(nameof(GlassClaimLinkText));
			}
		}

		/// <summary>
		/// Order matters: _policies and PageType must be set before BuildPoliciesList, which reads
		/// both to filter rows. The phone numbers are not loaded here; the commands only wrap
		/// handlers that read them when tapped.
		/// </summary>
		public PolicyListViewModel(INavigation navigation, List<PolicyAccountSummary> policies, PolicyListPageDisplayType pageType) : base(navigation)
		{
			IsBusy = false;
			_policies = policies;
			PageType = pageType;
			BuildPoliciesList();
			SwitchPolicySelectionTypeTo(pageType);
			LossReportingTapped = new Command(OnLossReportingTapped);
			LifeClaimTapped = new Command(OnLifeClaimTapped);
			GlassClaimTapped = new Command(OnGlassClaimTapped);
			GlassClaimCommand = new Command(DoGlassClaimCommand);
			WebsiteCommand = new Command(DoWebsiteCommand);
			RoadsideTapped = new Command(OnRoadsideTapped);
		}

		/// <summary>
		/// Fills contact numbers and link texts only when the page type is ReportClaim, and does
		/// nothing on other pages. The roadside number is set only when the app options exist and
		/// enable roadside help, so otherwise it keeps its earlier value, which is null by default.
		/// </summary>
		public void PopulateFields()
		{
			if (PageType == PolicyListPageDisplayType.ReportClaim)
			{
				LossReportingNumber = GetDomainPhone(PhoneType.Claims).Phone;
				LifeClaimNumber = GetDomainPhone(PhoneType.LifeClaims).Phone;
				LifeClaimsExtension = GetDomainPhone(PhoneType.LifeClaimsExtension).Phone;
				GlassClaimNumber = GetDomainPhone(PhoneType.GlassClaims).Phone;
				if (AppSelectOptions != null && AppSelectOptions.RoadsideEnabled)
				{
					RoadsideNumber = GetDomainPhone(PhoneType.RoadsideAssistance).Phone;
				}

				// web link info
				WebsiteLinkLeadingText = $"Log into your My {AppSelectOptions.CompanyName} account from\u00A0"; // \u00A0 = &nbsp; HTML Unicode Value
				WebsiteLinkText = $"{AppSelectOptions.CompanyName}'s website";

				// safelite glass claims
				GlassClaimLeadingText = $"Visit {AppSelectOptions.CompanyName}’s ";
				GlassClaimLinkText = "Safelite website"; // always the same
			}
		}

		/// <summary>
		/// Rebuilds the rows from scratch on each call and skips summaries that ShouldDisplayPolicy
		/// rejects for the current page type. It then replaces PolicyList in one assignment, so the
		/// view gets a single change notice.
		/// </summary>
		private void BuildPoliciesList() 
		{
			var list = new List<PolicyListPageItem>();
			foreach (var policy in _policies)
			{
				if (!ShouldDisplayPolicy(PageType, policy)) continue;

				var item = new PolicyListPageItem();
				item.Name = policy.Name;
				item.Number = policy.Number;
				item.Status = policy.Status;
				// The first color is used only for a warning with non-empty status text; a warning
				// with an empty status, or no warning at all, gets the second color.
				if (policy.HasWarning && !string.IsNullOrEmpty(policy.Status))
				{
					item.StatusColor = Color.FromHex("#cc092f");
				}
				else 
				{
					item.StatusColor = Color.FromHex("#737577");
				}

				// Both images come from the same ProductIcon value, which is mapped once to an
				// icon name and once to a background name.
				item.ProductIcon = GetProductImageName(policy.ProductIcon);
				item.BackgroundImageSource = GetProductBackgroundImageName(policy.ProductIcon);
				item.IsLife = policy.IsLifePolicy;

				list.Add(item);
			}
			PolicyList = list;

			// The life disclaimer is shown only if the options carry non-empty text and at least
			// one displayed row is a life policy; life policies that were filtered out don't
			// count. With no text, neither value is touched.
			if (AppSelectOptions != null && !string.IsNullOrEmpty(AppSelectOptions.LifeDisclaimerText)) 
			{
				LifeDisclaimer = AppSelectOptions.LifeDisclaimerText;
				ShowLifeDisclaimer = list.Any(x => x.IsLife);
			}
		}

		private bool ShouldDisplayPolicy(PolicyListPageDisplayType pageType, PolicyAccountSummary policy)
		{
			// MakeAPayment and BillingDetail use the same flag, as do billing history and billing
			// documents; page types not listed show every policy.
			switch (pageType)
			{
				case PolicyListPageDisplayType.ReportClaim:
					return policy.AllowReportClaim;
				case PolicyListPageDisplayType.BillingHistory:
				case PolicyListPageDisplayType.BillingDocuments:
					return policy.AllowViewBillingDocumentsAndHistory;
				case PolicyListPageDisplayType.MakeAPayment:
					return policy.IncludeInBillingDetailsList;
				case PolicyListPageDisplayType.BillingDetail:
					return policy.IncludeInBillingDetailsList;
				default:
					return true;
			}
		}

		/// <summary>
		/// Looks the summary up by number among all policies, then acts by page type; page types
		/// without a case do nothing. IsBusy is raised for the work and always dropped in finally.
		/// Some branches drop it earlier so it is already off while a toast or popup is shown. Any
		/// exception goes to HandlePageError.
		/// </summary>
		public async Task ItemSelected(string policyNumber) 
		{
			IsBusy = true;
			try
			{
				var policyChosen = _policies.FirstOrDefault(x => x.Number == policyNumber);
				switch (PageType) 
				{
					case PolicyListPageDisplayType.MakeAPayment:
						await HandleMakePaymentAction(policyChosen);
						break;
					case PolicyListPageDisplayType.BillingHistory:
						var history = await AccountProvider.GetBillingHistory(policyNumber);
						// Only a non-null, non-empty history opens the list page; otherwise a
						// toast is shown and nothing is pushed.
						if (history.History != null && history.History.Count > 0)
						{
							TrackEvent("View Payment History For Policy Clicked", policyNumber);
							await _navigation.PushAsync(new BillingHistoryListPage(history));
						}
						else
						{
							IsBusy = false;
							ShowToast("No payment history available", 3000);
						}
						break;
					case PolicyListPageDisplayType.BillingDocuments:

						var data = await AccountProvider.GetPolicyDocuments();
						if (data != null && data.Any())
						{
							// Takes the first document group whose PolicyNumber matches and keeps
							// only its billing documents. For example, a group with three
							// documents, one of them a billing document, yields a one-item list.
							var docList = data.FirstOrDefault(x => x.PolicyNumber == policyNumber).Docs.Where(x => x.IsBillingDocument).ToList();
							TrackEvent("View Billing Documents For Policy Clicked", policyNumber);
							if (docList.Any())
							{
								await _navigation.PushAsync(new PolicyDocumentsPage(docList, DocumentListType.BillingDocuments));
							}
							else
							{
								ShowToast("No documents available for this policy.", 3000);
							}
						}
						else
						{
							ShowToast("No documents available for this policy.", 3000);
						}

						break;
					case PolicyListPageDisplayType.ReportClaim:
						// Policies that allow glass claims get the glass-claim question popup; all
						// others get the not-eligible popup and no claim form.
						if (policyChosen.AllowGlassClaim)
						{
							IsBusy = false;
							await BuildAndDisplayPopupThenReportClaimWorkFlowCompletion(policyChosen);
						}
						else
						{
							IsBusy = false;
							await BuildAndDisplayPopupForNonClaimEligible();
						}
						break;
					case PolicyListPageDisplayType.BillingDetail:
						if (policyChosen.IncludeInBillingDetailsList)
						{
							TrackEvent("View Billing Details For Policy Clicked", policyNumber);
							await _navigation.PushAsync(new BillingDetailPage(policyChosen, false));
						}
						else
						{
							IsBusy = false;
							ShowToast("No Details Available for this policy", 3000);
						}
						break;
				}
			}
			catch (Exception ex)
			{
				HandlePageError(ex);
			}
			finally
			{
				IsBusy = false;
			}
		}

		/// <summary>
		/// When payment is not allowed, a popup is shown instead. Only if that popup shows its
		/// header web link does its event lead on to PopupCompleted_ContinueEFT for this policy.
		/// Otherwise the billing detail page opens with true as its second argument, unlike the
		/// BillingDetail flow, which passes false.
		/// </summary>
		private async Task HandleMakePaymentAction(PolicyAccountSummary policyChosen) 
		{
			if (!policyChosen.BillingDetail.AllowPayment) 
			{
				var noMakePayment = PopupHelper.GetNoPaymentPopupViewModel(policyChosen, HexColor, AppSelectOptions);
				var popup = new CustomPopupPage(noMakePayment);
				if (noMakePayment.ShowHeaderStackWebLink)
				{
					// continue to payment popup
					popup.OnNewEventTriggered += async (sender, commandString) => 
					{
						await PopupCompleted_ContinueEFT(sender, commandString, policyChosen);	
					};
				}
				await _navigation.PushPopupAsync(popup);
			}
			else
			{
				await _navigation.PushAsync(new BillingDetailPage(policyChosen, true));
			}
		}

		/// <summary>
		/// The handler is attached before the popup is pushed, and it captures policyChosen so the
		/// answer can be applied to the policy that was picked.
		/// </summary>
		private async Task BuildAndDisplayPopupThenReportClaimWorkFlowCompletion(PolicyAccountSummary policyChosen) 
		{
			var popupPage = new CustomPopupPage(PopupHelper.GetGlassClaimPopup());

			popupPage.OnNewEventTriggered += (sender, commandString) => 
			{
				PopupCompleted_ContinueReportClaim(sender, commandString, policyChosen);
			};
			await _navigation.PushPopupAsync(popupPage);
		}

		private async void PopupCompleted_ContinueReportClaim(object sender, string commandString, PolicyAccountSummary policyChosen)
		{
			// Only the exact answer "Yes" opens the glass claim site. Any other answer opens the
			// claim form.
			if (commandString == "Yes")
			{
				TrackEvent("Submit Claim Page Clicked", policyChosen.Number);
				// Hands the glass-claim address from the domain URL list to the platform to open;
				// no page is pushed on this path.
				Device.OpenUri(new Uri(GetDomainUrl(UrlType.GlassClaim).Url));
			}
			else 
			{
				IsBusy = false;
				await _navigation.PushAsync(new SubmitClaimPage(policyChosen));
			}
		}

		private async Task BuildAndDisplayPopupForNonClaimEligible() 
		{
			var popupPage = new CustomPopupPage(PopupHelper.GetNonClaimEligiblePopup(AppSelectOptions));
			await _navigation.PushPopupAsync(popupPage);
		}

		/// <summary>
		/// Sets the page title for each page type. Only the claim page also shows the contact
		/// numbers.
		/// </summary>
		void SwitchPolicySelectionTypeTo(PolicyListPageDisplayType pageType)
		{
			// Page types without a case leave the title as it was and keep the contact numbers
			// hidden.
			switch (pageType)
			{
				case PolicyListPageDisplayType.MakeAPayment:
					PageDefaultTitle = "Make a payment".ToUpper();
					break;
				case PolicyListPageDisplayType.BillingHistory:
					PageDefaultTitle = "Payment history".ToUpper();
					break;
				case PolicyListPageDisplayType.BillingDocuments:
					PageDefaultTitle = "Billing documents".ToUpper();
					break;
				case PolicyListPageDisplayType.ReportClaim:
					PageDefaultTitle = "Report a claim".ToUpper();
					ShowClaimsContactNumbers = true;
					break;
				case PolicyListPageDisplayType.BillingDetail:
					PageDefaultTitle = "Billing details".ToUpper();
					break;
			}
		}

		/// <summary>
		/// Each tap handler dials the number last stored by PopulateFields; on pages other than
		/// ReportClaim those numbers stay unset.
		/// </summary>
		void OnLifeClaimTapped() 
		{
			CallPhoneNumber(LifeClaimNumber);
		}

		void OnLossReportingTapped() 
		{
			CallPhoneNumber(LossReportingNumber);
		}

		void OnRoadsideTapped() 
		{
			CallPhoneNumber(RoadsideNumber);
		}

		void OnGlassClaimTapped() 
		{
			CallPhoneNumber(GlassClaimNumber);
		}

		/// <summary>
		/// Opens the same glass-claim address as the popup's Yes answer, but tracks the event
		/// without a policy number.
		/// </summary>
		public void DoGlassClaimCommand()
		{
			TrackEvent("Submit Claim Page Clicked");
			Device.OpenUri(new Uri(GetDomainUrl(UrlType.GlassClaim).Url));
		}

		/// <summary>
		/// Tracks the tap, then opens the main website login address from the domain URL list.
		/// </summary>
		public void DoWebsiteCommand()
		{
			TrackEvent("Website Login Link Clicked");
			Device.OpenUri(new Uri(GetDomainUrl(UrlType.MainWebsiteLogin).Url));
		}
	}
}
