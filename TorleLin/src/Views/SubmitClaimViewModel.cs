/*
 * Drives the claim-reporting screen for one policy. It exposes bindable fields for the policy
 * summary, contact details, loss location and an optional photo, plus commands that call the
 * claims line, take a photo and submit. The constructor wires the commands and stores the policy.
 * PopulateFields must run afterwards to fill the review fields and start a background load of the
 * profile and state list. Submitting checks validity flags set from outside this class, builds a
 * FirstNoticeOfLoss from the current field values and sends it through AccountProvider. On success
 * it refreshes the claims cache, shows a confirmation popup, records an event, sets ClaimSubmitted
 * and pops the page.
 */
namespace TorleLin.Views
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using TorleLin.Helpers;
    using TorleLin.ViewModels;
    using TorleLin.Contracts.MyAccount;
    using Rg.Plugins.Popup.Extensions;
    using Rg.Plugins.Popup.Pages;
    using Xamarin.Forms;

    /// <summary>
    /// The policy passed in and the profile loaded later are the shared state here. A submit reads
    /// the bound properties as they stand when it runs, not values captured when the page opened.
    /// </summary>
    public class SubmitClaimViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Only PopulateFields reads this, and it dereferences it, so a null policy fails there
        /// rather than in the constructor.
        /// </summary>
        private PolicyAccountSummary _policy;
        /// <summary>
        /// Stays null until GetData's profile request succeeds, and stays null for good if that
        /// request fails.
        /// </summary>
        private UserProfile _userProfile;
        /// <summary>
        /// A plain field that raises no change notification. It becomes true only on the Success
        /// branch of OnSubmit, just before the page is popped, and nothing here resets it to false.
        /// </summary>
        public bool ClaimSubmitted;

        #endregion

        #region Bindable Properties

        //Controls
        private ICommand lossReporting;
        /// <summary>
        /// Every setter in this class follows one pattern: it returns early when the new value
        /// equals the stored one, so PropertyChanged fires only on a real change and assigning the
        /// same value again raises nothing.
        /// </summary>
        public ICommand LossReportingTapped
        {
            get { return this.lossReporting; }
            private set
            {
                if (Equals(lossReporting, value))
                    return;

                lossReporting = value;
                OnPropertyChanged(nameof(LossReportingTapped));
            }
        }

        private ICommand submitCommand;
        public ICommand SubmitCommand
        {
            get { return this.submitCommand; }
            private set
            {
                if (Equals(submitCommand, value))
                    return;
                submitCommand = value;
                OnPropertyChanged(nameof(SubmitCommand));
            }
        }

        //Properties
        private string lossReportingNumber;
        /// <summary>
        /// Strings compare ordinally, so a change in letter case alone still counts as a change and
        /// raises the event.
        /// </summary>
        public string LossReportingNumber
        {
            get { return this.lossReportingNumber; }
            set
            {
                if (string.Equals(lossReportingNumber, value, StringComparison.Ordinal))
                    return;
                lossReportingNumber = value;
                OnPropertyChanged(nameof(LossReportingNumber));
            }
        }

        #region 2Review Fields

        private string name;
        public string Name
        {
            get { return this.name; }
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        private string number;
        public string Number
        {
            get { return this.number; }
            set
            {
                if (string.Equals(number, value, StringComparison.Ordinal))
                    return;
                number = value;
                OnPropertyChanged(nameof(Number));
            }
        }

        private string productIcon;
        public string ProductIcon
        {
            get { return this.productIcon; }
            set
            {
                if (string.Equals(productIcon, value, StringComparison.Ordinal))
                    return;
                productIcon = value;
                OnPropertyChanged(nameof(ProductIcon));
            }
        }

        #endregion
        #region 3Contact Info Fields

        private string phoneText;
        public string PhoneText
        {
            get { return this.phoneText; }
            set
            {
                if (string.Equals(phoneText, value, StringComparison.Ordinal))
                    return;
                phoneText = value;
                OnPropertyChanged(nameof(PhoneText));
            }
        }

        private string emailText;
        public string EmailText
        {
            get { return this.emailText; }
            set
            {
                if (string.Equals(emailText, value, StringComparison.Ordinal))
                    return;
                emailText = value;
                OnPropertyChanged(nameof(EmailText));
            }
        }

        /// <summary>
        /// This and the other Is…Valid flags are only read, by AllFieldsValid. Nothing in this
        /// class sets them, so they stay false, and Submit keeps showing the required-fields alert,
        /// until something outside writes them.
        /// </summary>
        private bool isPhoneNumberValid;
        public bool IsPhoneNumberValid
        {
            get { return this.isPhoneNumberValid; }
            set
            {
                if (isPhoneNumberValid == value)
                    return;
                isPhoneNumberValid = value;
                OnPropertyChanged(nameof(IsPhoneNumberValid));
            }
        }

        private bool isEmailValid;
        public bool IsEmailValid
        {
            get { return this.isEmailValid; }
            set
            {
                if (isEmailValid == value)
                    return;
                isEmailValid = value;
                OnPropertyChanged(nameof(IsEmailValid));
            }
        }

        #endregion
        #region 4Loss Details

        /// <summary>
        /// DateTime.Equals compares ticks only, so the same instant with a different Kind counts as
        /// equal and raises no event.
        /// </summary>
        private DateTime lossDate;
        public DateTime LossDate
        {
            get { return this.lossDate; }
            set
            {
                if (DateTime.Equals(lossDate, value))
                    return;
                lossDate = value;
                OnPropertyChanged(nameof(LossDate));
            }
        }

        private string cityText;
        public string CityText
        {
            get { return this.cityText; }
            set
            {
                if (string.Equals(cityText, value, StringComparison.Ordinal))
                    return;
                cityText = value;
                OnPropertyChanged(nameof(CityText));
            }
        }

        private bool isCityValid;
        public bool IsCityValid
        {
            get { return this.isCityValid; }
            set
            {
                if (isCityValid == value)
                    return;
                isCityValid = value;
                OnPropertyChanged(nameof(IsCityValid));
            }
        }

        private string countyText;
        public string CountyText
        {
            get { return this.countyText; }
            set
            {
                if (string.Equals(countyText, value, StringComparison.Ordinal))
                    return;
                countyText = value;
                OnPropertyChanged(nameof(CountyText));
            }
        }

        private bool isCountyValid;
        public bool IsCountyValid
        {
            get { return this.isCountyValid; }
            set
            {
                if (isCountyValid == value)
                    return;
                isCountyValid = value;
                OnPropertyChanged(nameof(IsCountyValid));
            }
        }

        /// <summary>
        /// Null until GetData finishes, which is why OnSubmit checks it before it reads the
        /// selected state.
        /// </summary>
        private ObservableCollection<SelectOption> states;
        public ObservableCollection<SelectOption> States
        {
            get { return this.states; }
            set
            {
                if (Equals(states, value))
                    return;
                states = value;
                OnPropertyChanged(nameof(States));
            }
        }

        private SelectOption selectedState;
        public SelectOption SelectedState
        {
            get { return this.selectedState; }
            set
            {
                if (Equals(selectedState, value))
                    return;
                selectedState = value;
                OnPropertyChanged(nameof(SelectedState));
            }
        }

        private int selectedStateIndex;
        public int SelectedStateIndex
        {
            get { return this.selectedStateIndex; }
            set
            {
                if (selectedStateIndex == value)
                    return;
                selectedStateIndex = value;
                OnPropertyChanged(nameof(SelectedStateIndex));
            }
        }

        private bool isStateValid;
        public bool IsStateValid
        {
            get { return this.isStateValid; }
            set
            {
                if (isStateValid == value)
                    return;
                isStateValid = value;
                OnPropertyChanged(nameof(IsStateValid));
            }
        }

        #endregion
        #region 5PhotoReview
        /// <summary>
        /// Holds the local file path of the last captured photo. A later capture that returns
        /// nothing keeps the previous path.
        /// </summary>
        private string photoTaken;
        public string PhotoTaken
        {
            get { return this.photoTaken; }
            set
            {
                if (string.Equals(photoTaken, value, StringComparison.Ordinal))
                    return;
                photoTaken = value;
                OnPropertyChanged(nameof(PhotoTaken));
            }
        }

        private ICommand photoCommand;
        public ICommand PhotoCommand
        {
            get { return this.photoCommand; }
            private set
            {
                if (Equals(photoCommand, value))
                    return;
                photoCommand = value;
                OnPropertyChanged(nameof(PhotoCommand));
            }
        }


        private bool photoVisible;
        public bool PhotoVisible
        {
            get { return this.photoVisible; }
            set
            {
                if (photoVisible == value)
                    return;
                photoVisible = value;
                OnPropertyChanged(nameof(PhotoVisible));
            }
        }

        private bool takePhotoVisible;
        public bool TakePhotoVisible
        {
            get { return this.takePhotoVisible; }
            set
            {
                if (takePhotoVisible == value)
                    return;
                takePhotoVisible = value;
                OnPropertyChanged(nameof(TakePhotoVisible));
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// The claims phone number is looked up here, but fields that depend on the policy wait for
        /// PopulateFields. The policy is only stored, not read.
        /// </summary>
        public SubmitClaimViewModel(INavigation navigation, PolicyAccountSummary policy) : base(navigation)
        {
            LossReportingTapped = new Command(async () => await OnLossReportingTapped());
            SubmitCommand = new Command(async () => await OnSubmit());
            PhotoCommand = new Command(async () => await OnPhotoCommand());

            // Reads .Phone directly off the lookup result, so LossReportingNumber is fixed when
            // the view model is built.
            LossReportingNumber = GetDomainPhone(PhoneType.Claims).Phone;

            _policy = policy;
        }

        /// <summary>
        /// Call this after construction and before the user can submit. It fills the review fields
        /// from the stored policy, stamps the loss date with the current local time, and starts
        /// GetData without waiting for it.
        /// </summary>
        public void PopulateFields()
        {
            IsBusy = false;

            // ToUpper with no culture argument uses the current culture, so the title's casing
            // follows the device's language settings.
            PageDefaultTitle = "Report a claim".ToUpper();

            //Review Tab
            ProductIcon = GetProductImageName(_policy.ProductIcon);
            Name = _policy.Name;
            Number = _policy.Number;

            //LossDetails Tab
            LossDate = DateTime.Now;

            // Profile and states load in the background without being awaited, so the contact
            // fields and the state list can show up after the screen does and can still be null
            // when the user first taps Submit. A failed profile request shows the page error.
            Task.Run(async () => await GetData());
            // Runs as soon as the background task is started, not when it ends, so the take-photo
            // option appears before the profile arrives.
            TakePhotoVisible = true;
        }



        /// <summary>
        /// If the profile request throws, the page error handler gets the exception and the method
        /// carries on. With no prior profile, the contact fields are left unfilled.
        /// </summary>
        private async Task GetData()
        {
            try
            {
                _userProfile = await AccountProvider.GetProfile();
            }
            catch (Exception ex)
            {
                HandlePageError(ex);
            }

            if (_userProfile != null)
            {
                // Email is copied as-is, even when the profile holds null or an empty value.
                EmailText = _userProfile.Email;

                // The preferred method is matched by exact, case-sensitive string. Any other
                // value, including null, leaves PhoneText unchanged, which on first load means
                // null.
                switch (_userProfile.PreferredContactMethod)
                {
                    case "HomePhone":
                        PhoneText = _userProfile.HomePhone;
                        break;
                    case "MobilePhone":
                        PhoneText = _userProfile.MobilePhone;
                        break;
                    case "WorkPhone":
                        PhoneText = _userProfile.WorkPhone;
                        break;
                }
            }
            
            // States is filled even when the profile comes back null or fails, so the state picker
            // still works when contact details cannot be prefilled.
            States = new ObservableCollection<SelectOption>(AppSelectOptions.AllUsStates);
        }

        /// <summary>
        /// Validation runs before IsBusy is set, so an incomplete form shows the alert without ever
        /// entering the busy state.
        /// </summary>
        private async Task OnSubmit()
        {
            if (!AllFieldsValid())
            {
                await DisplayAlertAsync("Report a claim", $"All fields are required, please review your entry and submit again.", "Ok");
                return;
            }

            IsBusy = true;

            try
            {
                var newLoss = new FirstNoticeOfLoss
                {
                    DateOfLoss = LossDate,
                    InsuredEmail = EmailText,
                    LossLocationCity = CityText,
                    LossLocationCounty = CountyText,
                    PhoneNumber = PhoneText,
                    PolicyNumber = Number
                };

                // AllFieldsValid already demands a selected state, so this normally assigns it.
                // The guard leaves LossLocationState unset if either the list or the selection is
                // missing.
                if (States != null && SelectedState != null)
                    newLoss.LossLocationState = SelectedState.Value;

                FirstNoticeOfLossSubmitResult lossResult = await AccountProvider.SubmitClaim(newLoss);

                // A null result is handled like an Error status. The early return still passes
                // through finally, which clears IsBusy.
                if (lossResult == null)
                {
                    HandlePageError(null);
                    return;
                }

                switch (lossResult.Status)
                {
                    case SubmitResultStatus.Error:
                        HandlePageError(null);
                        break;
                    // The cache refresh and popup are awaited before PopAsync, so this page is
                    // still on the stack when the popup is pushed. If UpdateClaimsCache throws,
                    // the catch shows the page error and ClaimSubmitted stays false even though
                    // the claim was already sent.
                    case SubmitResultStatus.Success:
                        await AccountProvider.UpdateClaimsCache();
                        await HandleClaimResultMessage(lossResult.ClaimNumber);

                        // The email is read with a null-conditional because the background profile
                        // load may not have finished or may have failed. In that case the event
                        // carries a null email.
                        TrackEvent("Submit Claim Success", new Dictionary<string, string> { { "userEmail", _userProfile?.Email }, { "claimNumber", lossResult.ClaimNumber } });
                        ClaimSubmitted = true;
                        await _navigation.PopAsync();
                        break;
                    // Any status other than Error or Success gets a generic alert and leaves the
                    // page open for another attempt with the same field values.
                    default:
                        await DisplayAlertAsync("Error", "There was an error submitting your Claim, please try again later or call in.", "Ok");
                        break;
                }
            }
            catch (Exception ex)
            {
                HandlePageError(ex);
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds a confirmation popup from the current Name, Number, ProductIcon and LossDate plus
        /// the claim number returned by the submit call, then pushes it with animation. The loss
        /// date is formatted month/day/four-digit year with the invariant culture, so the slashes
        /// and digit order do not change with the device's locale.
        /// </summary>
        private async Task HandleClaimResultMessage(string claimNumber)
        {
            var modal = new CustomPopupPage(new CustomPopupPageViewModel
            {
                LabelPopupHeading = "Your claim has been submitted",

                LabelPopupBody1 = "A claims representative will contact you to discuss your policy coverage and claim details. If you aren't contacted within the next 8 business hours, please call (800) 555 - 0100.",

                YesButtonText = "OK",
                ButtonYesVisible = true,
                YesButtonCommandString = "Yes",
                NoButtonCommandString = "No",
                HeaderImageSource = "checkmark_blue.png",
                ShowLabelPopupBody1 = true,
                ShowHeaderImage = true,

                ShowPolicyDetail = true,
                ShowLabelPolicyDetailHeader = true,
                LabelPolicyDetailHeader = "Your claim information:",
                ShowPolicyDetailProductInfo = true,
                PolicyDetailName = Name,
                PolicyDetailNumber = Number,
                PolicyDetailProductIcon = ProductIcon,

                ShowPolicyDetailLine1 = true,
                PolicyDetailLine1Label = "Status",
                PolicyDetailLine1Text = "Pending",

                ShowPolicyDetailLine2 = true,
                PolicyDetailLine2Label = "Date of loss",
                PolicyDetailLine2Text = LossDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),

                ShowPolicyDetailLine3 = true,
                PolicyDetailLine3Label = "Claim no.",
                PolicyDetailLine3Text = claimNumber,
            });

            await _navigation.PushPopupAsync(modal, true);
        }

        /// <summary>
        /// Only the validity flags and a non-null SelectedState are checked. LossDate is not
        /// checked, and the text values themselves are not looked at here.
        /// </summary>
        private bool AllFieldsValid()
        {
            return IsEmailValid && IsPhoneNumberValid && IsCityValid && SelectedState != null && IsCountyValid;
        }

        #region Methods

        /// <summary>
        /// Dials whatever LossReportingNumber holds at tap time, which is the claims-domain phone
        /// set in the constructor unless something has since assigned it.
        /// </summary>
        private async Task OnLossReportingTapped() { CallPhoneNumber(LossReportingNumber); }

        /// <summary>
        /// IsBusy stays set for the whole capture, and finally clears it whether the camera returns
        /// a picture, returns nothing or throws.
        /// </summary>
        private async Task OnPhotoCommand()
        {
            IsBusy = true;

            try
            {
                //grab photo snapshot
                var snapshot = await DeviceHelper.TakePicture("Claims", $"Claims_{DateTime.Now:yyyyMMdd_HHmmss}.jpg", true);

                // A null snapshot leaves PhotoTaken and PhotoVisible as they were, so an earlier
                // photo keeps showing.
                if (snapshot != null)
                {
                    PhotoTaken = snapshot.MediaFile.Path;
                    PhotoVisible = true;
                }
            }
            catch (Exception ex)
            {
                // Capture failures go to the same page error handler as the network calls, and the
                // busy state is still cleared afterwards.
                HandlePageError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion
    }
}
