/*
 * Presents one claim's progress on a detail page. The constructor takes a ClaimDetailItem and
 * either shows a pending notice, or calls BuildSteps to turn each progress step into a
 * ClaimStepItem and copy the adjuster, loss-reporting and other-party details into bindable
 * properties. Every setter returns early when the value is unchanged and otherwise raises
 * OnPropertyChanged with its own name. The Show* flags say which sections apply: a pending claim
 * sets only ShowPending, and any other claim sets ShowClaimDetails and ShowContact. A phone tap
 * runs PhoneNumberCommand, which calls ContactClicked, which calls the base CallPhoneNumber.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount;
using TorleLin.Models;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class ClaimStepDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// The claim given to the constructor; every value this class shows is read from it, and
        /// nothing in the class assigns it again.
        /// </summary>
        private ClaimDetailItem _selectedClaim;
        private string _name;
        private string _adjusterName;
        private string _adjusterPhone;
        private string _adjusterPhoneFormatted;
        private string _lossReportingPhone;
        private string _otherParties;
        private string _pendingParagraph;
        private bool _showOtherParties;
        private string _otherPartiesSubHeader;
        private ICommand _phoneNumberCommand;
        /// <summary>
        /// Starts as an empty list so BuildSteps can add to it directly; for a pending claim it
        /// stays empty.
        /// </summary>
        private List<ClaimStepItem> _claimStepItems = new List<ClaimStepItem>();
        private bool _showClaimDetails;
        private bool _showPending;
        private bool _showContact;

        public List<ClaimStepItem> ClaimStepItems
        {
            get => _claimStepItems;
            set
            {
                // Equals compares references here, so the notification fires only when a different
                // list instance is assigned; items BuildSteps adds to the current list raise no
                // ClaimStepItems notification.
                if (Equals(_claimStepItems, value))
                {
                    return;
                }

                _claimStepItems = value;
                OnPropertyChanged(nameof(ClaimStepItems));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // string.Equals is an ordinal comparison and treats two nulls as equal, so
                // assigning null over null raises nothing.
                if (string.Equals(_name, value))
                {
                    return;
                }

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string AdjusterName
        {
            get => _adjusterName;
            set
            {
                if (string.Equals(_adjusterName, value))
                {
                    return;
                }

                _adjusterName = value;
                OnPropertyChanged(nameof(AdjusterName));
            }
        }

        /// <summary>
        /// Holds the number after GetCallablePhone has reduced it to digits and dots, while
        /// AdjusterPhoneFormatted keeps the claim's own text.
        /// </summary>
        public string AdjusterPhone
        {
            get => _adjusterPhone;
            set
            {
                if (string.Equals(_adjusterPhone, value))
                {
                    return;
                }

                _adjusterPhone = value;
                OnPropertyChanged(nameof(AdjusterPhone));
            }
        }

        public string AdjusterPhoneFormatted
        {
            get => _adjusterPhoneFormatted;
            set
            {
                if (string.Equals(_adjusterPhoneFormatted, value))
                {
                    return;
                }

                _adjusterPhoneFormatted = value;
                OnPropertyChanged(nameof(AdjusterPhoneFormatted));
            }
        }

        public string LossReportingPhone
        {
            get => _lossReportingPhone;
            set
            {
                if (string.Equals(_lossReportingPhone, value))
                {
                    return;
                }

                _lossReportingPhone = value;
                OnPropertyChanged(nameof(LossReportingPhone));
            }
        }

        public string OtherParties
        {
            get => _otherParties;
            set
            {
                if (string.Equals(_otherParties, value))
                {
                    return;
                }

                _otherParties = value;
                OnPropertyChanged(nameof(OtherParties));
            }
        }

        public string PendingParagraph
        {
            get => _pendingParagraph;
            set
            {
                if (string.Equals(_pendingParagraph, value))
                {
                    return;
                }

                _pendingParagraph = value;
                OnPropertyChanged(nameof(PendingParagraph));
            }
        }

        public bool ShowOtherParties
        {
            get => _showOtherParties;
            set
            {
                if (_showOtherParties == value)
                {
                    return;
                }

                _showOtherParties = value;
                OnPropertyChanged(nameof(ShowOtherParties));
            }
        }

        public string OtherPartiesSubHeader
        {
            get => _otherPartiesSubHeader;
            set
            {
                if (string.Equals(_otherPartiesSubHeader, value))
                {
                    return;
                }

                _otherPartiesSubHeader = value;
                OnPropertyChanged(nameof(OtherPartiesSubHeader));
            }
        }

        /// <summary>
        /// Assigned in SetLossReportingPhone, which only runs for non-pending claims, so it stays
        /// null while the claim is pending.
        /// </summary>
        public ICommand PhoneNumberCommand
        {
            get => _phoneNumberCommand;
            set
            {
                if (Equals(_phoneNumberCommand, value))
                {
                    return;
                }

                _phoneNumberCommand = value;
                OnPropertyChanged(nameof(PhoneNumberCommand));
            }
        }

        public bool ShowClaimDetails
        {
            get => _showClaimDetails;
            set
            {
                if (_showClaimDetails == value)
                {
                    return;
                }

                _showClaimDetails = value;
                OnPropertyChanged(nameof(ShowClaimDetails));
            }
        }

        public bool ShowPending
        {
            get => _showPending;
            set
            {
                if (_showPending == value)
                {
                    return;
                }

                _showPending = value;
                OnPropertyChanged(nameof(ShowPending));
            }
        }

        public bool ShowContact
        {
            get => _showContact;
            set
            {
                if (_showContact == value)
                {
                    return;
                }

                _showContact = value;
                OnPropertyChanged(nameof(ShowContact));
            }
        }

        /// <summary>
        /// selectedClaim must not be null, because IsPending is read from it straight away.
        /// </summary>
        public ClaimStepDetailViewModel(INavigation navigation, ClaimDetailItem selectedClaim) : base(navigation)
        {
            _selectedClaim = selectedClaim;
            PageDefaultTitle = "Claim details".ToUpper();

            // For a pending claim BuildSteps is skipped, so the step list stays empty and
            // ShowClaimDetails and ShowContact stay false.
            if (_selectedClaim.IsPending)
            {
                PendingParagraph = AppSelectOptions.ClaimPendingText;
                ShowPending = true;
            }
            else
            {
                BuildSteps();
            }

            // Set on both branches, so the claim number is shown whether or not the claim is
            // pending.
            Name = _selectedClaim.ClaimNumber;
            IsBusy = false;
        }

        private void BuildSteps()
        {
            ShowClaimDetails = true;
            ShowContact = true;

            // Adds one ClaimStepItem per step, in the claim's order; each ShowDescription flag is
            // true only for non-null, non-empty text, so a Description3 of "" gives
            // ShowDescription3 false.
            foreach (var claimProgressStep in _selectedClaim.Steps)
            {
                var step = new ClaimStepItem
                {
                    ClaimProgressStep = claimProgressStep,
                    StepIcon = GetStepIcon(claimProgressStep),
                    ShowDescription2 = !string.IsNullOrEmpty(claimProgressStep.Description2),
                    ShowDescription3 = !string.IsNullOrEmpty(claimProgressStep.Description3),
                    ShowDescription4 = !string.IsNullOrEmpty(claimProgressStep.Description4)
                };

                ClaimStepItems.Add(step);
            }

            AdjusterName = _selectedClaim.AdjusterName;
            // Example: an adjuster phone of "(555) 123-4567" is stored here as "5551234567", while
            // the formatted copy stays as the claim supplied it.
            AdjusterPhone = GetCallablePhone(_selectedClaim.AdjusterPhone);
            AdjusterPhoneFormatted = _selectedClaim.AdjusterPhoneFormatted;
            SetLossReportingPhone();

            // Parties are joined with a newline, so ["A", "B"] gives A and B on two lines; with no
            // parties ShowOtherParties stays false and only the sub-header text differs.
            if (_selectedClaim.OtherParties.Any())
            {
                ShowOtherParties = true;
                OtherParties = string.Join("\n", _selectedClaim.OtherParties);
                OtherPartiesSubHeader = "Please contact your adjuster for more information regarding this portion of your claim.";
            }
            else
            {
                OtherPartiesSubHeader = "There are no other parties claiming damage as a result of this incident.";
            }
        }

        /// <summary>
        /// Copies the loss-reporting number unchanged and creates the command whose string
        /// parameter is the number to call.
        /// </summary>
        private void SetLossReportingPhone()
        {
            LossReportingPhone = _selectedClaim.LossReportingPhone;
            PhoneNumberCommand = new Command<string>(ContactClicked);
        }

        /// <summary>
        /// A completed step gets the name step-completed and any other step gets step-progress; the
        /// base GetProductImageName turns that name into the ImageSource.
        /// </summary>
        private ImageSource GetStepIcon(ClaimProgressStep claimProgressStep)
        {
            var name = claimProgressStep.IsComplete ? "step-completed" : "step-progress";
            return GetProductImageName(name);
        }

        /// <summary>
        /// Target of PhoneNumberCommand; passes the number unchanged to the base CallPhoneNumber.
        /// </summary>
        public void ContactClicked(string phoneNumber)
        {
            CallPhoneNumber(phoneNumber);
        }

        /// <summary>
        /// Returns an empty string for null, empty or whitespace input; otherwise removes every
        /// character except digits and dots, so "555.123.4567 x9" becomes "555.123.45679".
        /// </summary>
        private string GetCallablePhone(string claimAdjusterPhone)
        {
            var number = "";
            if (!string.IsNullOrWhiteSpace(claimAdjusterPhone))
            {
                //Keep only digits and dots
                number = Regex.Replace(claimAdjusterPhone, "[^0-9.]", "");
            }

            return number;
        }
    }
}
