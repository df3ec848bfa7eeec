/*
 * Backs the paperless settings screen, where the user chooses which documents stop arriving by
 * paper mail. All paths share the user profile held in _userProfile: PopulateFields turns its
 * paperless settings into PaperlessItem rows for display, and UpdateSettingBasedOnSwitch writes
 * switch changes back into the matching settings entries on that profile. SubmitPaperlessUpdate
 * then sends the whole edited profile, so toggles only take effect once it is called.
 * RepopulatePageWithProfile fetches a fresh profile and rebuilds the rows. Other actions open the
 * email change page, the terms popup or the terms URL, and most of them toggle IsBusy around the
 * call.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using TorleLin.Models;
using TorleLin.Views;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class PaperlessSettingsViewModel : BaseViewModel
    {
        private bool _hasLoaded;
        private UserProfile _userProfile;
        private string _headerText;
        private List<PaperlessItem> _listOfPaperlessItems;
        private List<PolicyAccountSummary> _policies;
        private bool _showAgreedTermsConditions;
        private bool _billingToggleIgnore;
        private bool _policyDocToggleIgnore;
        private bool _allSelected;
        private string _selectAllText;
        public bool HasLoaded
        {
            get => _hasLoaded;
            set
            {
                if (_hasLoaded == value)
                {
                    return;
                }

                _hasLoaded = value;
                OnPropertyChanged(nameof(HasLoaded));
            }
        }

        public string HeaderText
        {
            get => _headerText;
            set
            {
                if (string.Equals(_headerText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _headerText = value;
                OnPropertyChanged(nameof(HeaderText));
            }
        }

        public List<PaperlessItem> ListOfPaperlessItems
        {
            get => _listOfPaperlessItems;
            set
            {
                if (Equals(_listOfPaperlessItems, value))
                {
                    return;
                }

                _listOfPaperlessItems = value;
                OnPropertyChanged(nameof(ListOfPaperlessItems));
            }
        }
        public bool ShowAgreedTermsConditions
        {
            get => _showAgreedTermsConditions;
            set
            {
                if (_showAgreedTermsConditions == value)
                {
                    return;
                }

                _showAgreedTermsConditions = value;
                OnPropertyChanged(nameof(ShowAgreedTermsConditions));
            }
        }
        public ICommand TermsConditionsLinkCommand { get; }

        public ICommand SelectAllLinkCommand { get; }

        public bool BillingToggleIgnore
        {
            get => _billingToggleIgnore;
            set
            {
                if (_billingToggleIgnore == value)
                {
                    return;
                }

                _billingToggleIgnore = value;
                OnPropertyChanged(nameof(BillingToggleIgnore));
            }
        }
        public bool PolicyDocToggleIgnore
        {
            get => _policyDocToggleIgnore;
            set
            {
                if (_policyDocToggleIgnore == value)
                {
                    return;
                }

                _policyDocToggleIgnore = value;
                OnPropertyChanged(nameof(PolicyDocToggleIgnore));
            }
        }
        public bool AllSelected
        {
            get => _allSelected;
            set
            {
                if (_allSelected == value)
                {
                    return;
                }

                _allSelected = value;
                OnPropertyChanged(nameof(AllSelected));
            }
        }

        public string SelectAllText
        {
            get => _selectAllText;
            set
            {
                if (string.Equals(_selectAllText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _selectAllText = value;
                OnPropertyChanged(nameof(SelectAllText));
            }
        }
        /// <summary>
        /// A new FormattedString is built on every read; its second span is coloured with the base
        /// class's HexColor value.
        /// </summary>
        public FormattedString AgreedTermsConditionsLinkText => new FormattedString()
        {
            Spans = {
                        new Span { Text = "You have agreed to the " },
                        new Span { Text = "Paperless Terms & Conditions", ForegroundColor = Color.FromHex(HexColor) }
                    }
        };
        /// <summary>
        /// Only stores the policies and profile and sets the fixed texts; the rows stay empty until
        /// PopulateFields or RepopulatePageWithProfile is called.
        /// </summary>
        public PaperlessSettingsViewModel(INavigation navigation, List<PolicyAccountSummary> policies, UserProfile userProfile) : base(navigation)
        {
            IsBusy = false;
            PageDefaultTitle = "Paperless".ToUpper();
            _policies = policies;
            _userProfile = userProfile;
            HeaderText = "Select the documents you want to stop receiving via paper mail.";
            // Only the terms command is created here, so SelectAllLinkCommand stays null for this
            // object.
            TermsConditionsLinkCommand = new Command(TermsConditionsLinkCommandTapped);
        }

        /// <summary>
        /// Fetches the profile and repopulates fields with the latest data
        /// </summary>
        public async Task RepopulatePageWithProfile()
        {
            try
            {
                // The fetched profile replaces the stored one before the rows are rebuilt, so
                // later switch updates and submits work on the fresh copy.
                _userProfile = await AccountProvider.GetProfile();
                PopulateFields();
            }
            catch (Exception ex)
            {
                await HandlePageError(DefaultErrorMess, ex);
            }
            finally
            {
                // IsBusy is cleared on success and after an error alike, even though this method
                // never sets it.
                IsBusy = false;
            }
        }
        public void PopulateFields()
        {
            // When paperless is not allowed or there are no settings, the list is not touched and
            // keeps whatever it held before.
            if (_userProfile.AllowPaperless && _userProfile.PaperlessSettings.Any())
            {
                // A new list instance is assigned first, so its setter raises the change once; the
                // Add calls that follow raise no further notifications.
                ListOfPaperlessItems = new List<PaperlessItem>();
                foreach (var paperItem in _userProfile.PaperlessSettings)
                {
                    var model = new PaperlessItem();
                    model.Name = paperItem.Name;
                    model.Number = paperItem.Number;
                    model.ProductIcon = GetProductImageName(paperItem.ProductIcon);
                    model.ShowPolicyLabel = !paperItem.IsAccount;
                    model.IsAccount = paperItem.IsAccount;
                    model.AccountEmail = GetEmailForAccount(paperItem.AccountEmail);
                    model.HasPaperlessBilling = paperItem.HasPaperlessBilling;
                    model.HasPaperlessPolicyDocs = paperItem.HasPaperlessPolicyDocs;
                    // An option can only be switched when the setting both offers it and permits
                    // changes; for example AllowPaperlessBilling true with AllowPaperlessChange
                    // false gives false.
                    model.AllowPaperlessBilling = paperItem.AllowPaperlessBilling && paperItem.AllowPaperlessChange;
                    model.AllowPaperlessChange = paperItem.AllowPaperlessChange;
                    model.AllowPaperlessPolicyDocs = paperItem.AllowPaperlessPolicyDocs && paperItem.AllowPaperlessChange;
                    // Picks one message to show: the docs message wins when the billing message is
                    // empty or when the docs message is longer. For example, billing "Not allowed"
                    // (11 chars) and docs "Call us to change" (17 chars) gives the docs message;
                    // with equal lengths the billing message stays.
                    var message = paperItem.PaperlessBillingChangeNotAllowedMessage;
                    if (!string.IsNullOrEmpty(paperItem.PaperlessDocsChangeNotAllowedMessage))
                    {
                        if (string.IsNullOrEmpty(message) ||
                            paperItem.PaperlessDocsChangeNotAllowedMessage.Length >
                            paperItem.PaperlessBillingChangeNotAllowedMessage.Length)
                        {
                            message = paperItem.PaperlessDocsChangeNotAllowedMessage;
                        }
                    }
                    model.PaperlessChangeNotAllowedMessage = message;
                    // Keeps the source setting on the row so the email change page can be opened
                    // for it.
                    model.ItemPaperlessSettings = paperItem;
                    
                    ListOfPaperlessItems.Add(model);
                }
            }
            // Recomputed even when no rows were built: the notice shows if any setting has
            // paperless billing or paperless policy docs switched on.
            ShowAgreedTermsConditions = _userProfile.PaperlessSettings.Any(x => x.HasPaperlessBilling || x.HasPaperlessPolicyDocs);
        }
        /// <summary>
        /// A null, empty or whitespace-only account email falls back to the profile's own Email.
        /// </summary>
        private string GetEmailForAccount(string email)
        {
            if (!string.IsNullOrWhiteSpace(email))
            {
                return email;
            }
            return _userProfile.Email;
        }
        public void UpdateSettingBasedOnSwitch(PaperlessItem selectedPaperlessItem, PaperlessPrefType prefType, bool isToggled)
        {
            if (selectedPaperlessItem == null)
                return;

            // The row is matched to its profile setting by Number, and the first match is used;
            // when nothing matches, the toggle is ignored.
            var paperlessOptionToUpdate = _userProfile.PaperlessSettings.FirstOrDefault(x => x.Number == selectedPaperlessItem.Number);
            if (paperlessOptionToUpdate != null)
            {
                switch (prefType)
                {
                    case PaperlessPrefType.Billing:
                        // A billing change also copies the row's email onto the setting, so the
                        // address shown on the row is the one submitted.
                        paperlessOptionToUpdate.HasPaperlessBilling = isToggled;
                        paperlessOptionToUpdate.AccountEmail = selectedPaperlessItem.AccountEmail;
                        break;
                    case PaperlessPrefType.PolicyDoc:
                        paperlessOptionToUpdate.HasPaperlessPolicyDocs = isToggled;
                        break;
                }
            }
            
        }
        /// <summary>
        /// Opens the email change page with the current profile and the chosen setting; any
        /// navigation error is routed to the standard error handling.
        /// </summary>
        public async Task EmailChangeCommandClicked(ItemPaperlessSettings itemPaperlessSettings)
        {
            IsBusy = true;
            try
            {
                await _navigation.PushAsync(new PaperlessEmailChange(_userProfile, itemPaperlessSettings));
            }
            catch (Exception ex)
            {
                await HandlePageError(DefaultErrorMess, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Sends the profile with all toggles made since the last load.
        /// </summary>
        public async Task SubmitPaperlessUpdate()
        {
            IsBusy = true;

            try
            {
                TrackEvent("Update Paperless Save Clicked");
                var result = await AccountProvider.UpdatePaperlessSettings(_userProfile);

                // Set before the result is checked, so the notice follows the local toggles
                // whether or not the server accepted them.
                ShowAgreedTermsConditions = _userProfile.PaperlessSettings.Any(x => x.HasPaperlessBilling || x.HasPaperlessPolicyDocs);

                if (result == null)
                {
                    HandlePageError();
                    return;
                }
                // Success and any other status need no action here; only errors and invalid
                // submissions are shown to the user.
                switch (result.Status)
                {
                    case SubmitResultStatus.Error:
                        await HandlePageError(DefaultErrorMess);
                        break;
                    case SubmitResultStatus.InvalidSubmission:
                        await DisplayAlertAsync("Error", result.Message, "Ok");
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                await HandlePageError(DefaultErrorMess, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }


        //For terms & conditions link
        void TermsConditionsLinkCommandTapped()
        {
            // A missing terms URL becomes an empty string, and then nothing is opened.
            var termsUrl = GetDomainUrl(UrlType.Terms).Url ?? "";
            // Relative or malformed URLs fail here too, so only an absolute URI is ever opened.
            if (!Uri.TryCreate(termsUrl, UriKind.Absolute, out var newEmailUrl))
                return;
            Device.OpenUri(newEmailUrl);
        }
        /// <summary>
        /// Shows the terms as a popup over the current page and passes it the profile; any failure
        /// is routed to the standard error handling.
        /// </summary>
        public async Task ShowTermsPopup()
        {
            IsBusy = true;

            try
            {
                await _navigation.PushPopupAsync(new TermsPopup(_userProfile));
            }
            catch (Exception ex)
            {
                await HandlePageError(DefaultErrorMess, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
