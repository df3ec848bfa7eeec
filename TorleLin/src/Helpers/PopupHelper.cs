/*
 * Builds CustomPopupPageViewModel instances for the app's popups by filling in their text,
 * visibility flags, images and button command strings. The payment popup picks its wording from a
 * payment type taken from PolicyAccountSummary. It then appends the agency's address and phone
 * through SetAgencyInfo. The claim popups read phone numbers, hours and a login URL from
 * AppSelectOptions, and put the agency in the secondary address block. The remaining factories
 * fill in fixed content for success, failure, glass-claim and check-image popups. Every method
 * returns a new view model and keeps no state between calls.
 */
using System.Linq;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;

namespace TorleLin.Helpers
{
    /// <summary>
    /// Creates the Popup ViewModels from the policy account summary and app options
    /// </summary>
    public static class PopupHelper
    {
        /// <summary>
        /// Explains why online payment cannot be entered for this policy or account. The content
        /// depends on GetPaymentInformationType. hexColor is read only in the two EFT branches, and
        /// options only in the Life branch. policyAccountSummary must be non-null, since every path
        /// dereferences it.
        /// </summary>
        public static CustomPopupPageViewModel GetNoPaymentPopupViewModel(
            PolicyAccountSummary policyAccountSummary,
            string hexColor,
            AppSelectOptions options)
        {
            var noPaymentPopupViewModel = new CustomPopupPageViewModel();
            // The payment type and the account flag are computed once and then drive the switch.
            // isAccount is false whenever BillingDetail is null, so policy wording is used in that
            // case.
            var paymentInformation = GetPaymentInformationType(policyAccountSummary);
            var isAccount = GetIsAccount(policyAccountSummary);
            switch (paymentInformation)
            {
                // Easy Pay
                case PaymentInformationType.EFTPolicy:
                    noPaymentPopupViewModel.LabelPopupHeading = "This policy is set up on the Easy Pay (EFT) program\u200B";
                    noPaymentPopupViewModel.HexColor = hexColor;
                    noPaymentPopupViewModel.ShowHeaderStackWebLink = true;
                    noPaymentPopupViewModel.HeaderStackWebLinkLeadingText =
                        "The Easy Pay (EFT) Program is an automated payment process. To update your payment information, ";
                    noPaymentPopupViewModel.HeaderStackWebLinkText = "click here.";
                    noPaymentPopupViewModel.HeaderStackWebLinkUrl = "EFT Navigation";
                    // Passing true adds the pretext sentence before the agency address, because
                    // the agent is offered as a second contact after the EFT link text.
                    SetAgencyInfo(noPaymentPopupViewModel, policyAccountSummary, true);
                    break;

                // Same content as EFTPolicy; only the heading says account instead of policy.
                case PaymentInformationType.EFTAccount:
                    noPaymentPopupViewModel.LabelPopupHeading = "This account is set up on the Easy Pay (EFT) program\u200B";
                    noPaymentPopupViewModel.HexColor = hexColor;
                    noPaymentPopupViewModel.ShowHeaderStackWebLink = true;
                    noPaymentPopupViewModel.HeaderStackWebLinkLeadingText =
                        "The Easy Pay (EFT) Program is an automated payment process. To update your payment information, ";
                    noPaymentPopupViewModel.HeaderStackWebLinkText = "click here.";
                    noPaymentPopupViewModel.HeaderStackWebLinkUrl = "EFT Navigation";
                    SetAgencyInfo(noPaymentPopupViewModel, policyAccountSummary, true);
                    break;

                // Life ACH
                case PaymentInformationType.Life:
                    noPaymentPopupViewModel.LabelPopupHeading = "How to make a life insurance payment\u200B";
                    noPaymentPopupViewModel.ShowLabelPopupSubHeading = true;
                    noPaymentPopupViewModel.LabelPopupSubHeading = "Pay by Mail";
                    noPaymentPopupViewModel.LabelPopupBody1 =
                        "Please include your policy number on your check and send to:";
                    noPaymentPopupViewModel.ShowLabelPopupBody1 = true;
                    // Life payments show a mail-to address from the app options instead of agency
                    // details. SetAgencyInfo is not called here, and the phone stack is hidden.
                    noPaymentPopupViewModel.LabelPopupAddressHeader = options.LifePopupAddressHeader;
                    noPaymentPopupViewModel.ShowLabelPopupAddress = true;
                    noPaymentPopupViewModel.LabelPopupAddress1 = options.LifePopupAddressLine1;
                    noPaymentPopupViewModel.LabelPopupAddress2 = options.LifePopupAddressLine2;
                    noPaymentPopupViewModel.ShowPhoneStack = false;
                    break;

                // ElectronicNotAllowedCancelled
                case PaymentInformationType.NoPaymentDueAccount:
                case PaymentInformationType.NoPaymentDuePolicy:
                    // Example: BillingDetail.IsAccount is true and PaymentInfo is
                    // NoPaymentDueAccount. This gives the account heading and the account
                    // paid-in-full body. With the same type but IsAccount false, the policy texts
                    // are used.
                    noPaymentPopupViewModel.LabelPopupHeading = isAccount
                        ? "Online payment entry not available for this account\u200B"
                        : "Online payment entry not available for this policy";
                    noPaymentPopupViewModel.LabelPopupBody1 = isAccount
                        ? "This billing account is paid in full. Please contact your agent for further assistance.\u200B"
                        : "This policy is paid in full. Please contact your agent for further assistance.";
                    noPaymentPopupViewModel.ShowLabelPopupBody1 = true;
                    SetAgencyInfo(noPaymentPopupViewModel, policyAccountSummary);
                    break;

                case PaymentInformationType.NotPayableAccount:
                case PaymentInformationType.NotPayablePolicy:
                    noPaymentPopupViewModel.LabelPopupHeading = isAccount
                        ? "Online payment entry not available for this account\u200B\u200B"
                        : "Online payment entry not available for this policy";
                    // The body text is the same for account and policy; only the heading changes.
                    noPaymentPopupViewModel.LabelPopupBody1 = "Please contact your agent for further assistance";
                    noPaymentPopupViewModel.ShowLabelPopupBody1 = true;
                    SetAgencyInfo(noPaymentPopupViewModel, policyAccountSummary);
                    break;

                // Cancelled
                case PaymentInformationType.CancelFutureEffectiveDateAccount:
                case PaymentInformationType.CancelFutureEffectiveDatePolicy:
                    noPaymentPopupViewModel.LabelPopupHeading = isAccount
                        ? "Online payment entry not available for this account\u200B\u200B"
                        : "Online payment entry not available for this policy";
                    noPaymentPopupViewModel.ShowLabelPopupBody1 = true;
                    // CancellationDate is placed into the sentence by string interpolation, so its
                    // default string conversion decides how the date looks.
                    noPaymentPopupViewModel.LabelPopupBody1 = isAccount
                        ? $"Your account is canceled effective {policyAccountSummary.CancellationDate}. Please contact you agent for further assistance."
                        : $"Your policy is canceled effective {policyAccountSummary.CancellationDate}. Please contact you agent for further assistance.";
                    SetAgencyInfo(noPaymentPopupViewModel, policyAccountSummary);
                    break;

                // Reached for PaymentInformationType.NotSet, which GetPaymentInformationType
                // returns when there is neither billing nor policy detail. Also reached for any
                // type not listed above.
                default:
                    noPaymentPopupViewModel.LabelPopupHeading = "Online payment entry not available for this policy\u200B";
                    noPaymentPopupViewModel.ShowLabelPopupBody1 = true;
                    noPaymentPopupViewModel.LabelPopupBody1 =
                        "We cannot accept your payment at this time. Please contact your agent for further assistance.\u200B";
                    SetAgencyInfo(noPaymentPopupViewModel, policyAccountSummary);
                    break;
            }

            // Runs after the switch, so it overrides the EFT branches that turned the web link on.
            // When billing detail says EFT can be neither edited nor signed up for, the update
            // link is hidden.
            if (policyAccountSummary.BillingDetail != null &&
                policyAccountSummary.BillingDetail.AllowEftEdit == false &&
                policyAccountSummary.BillingDetail.AllowEftSignup == false)
            {
                noPaymentPopupViewModel.ShowHeaderStackWebLink = false;
            }

            // Every branch ends with one visible OK button whose command string is "Yes Button
            // Clicked". The No text and command are set, but that button is hidden.
            noPaymentPopupViewModel.YesButtonText = "OK";
            noPaymentPopupViewModel.NoButtonText = "No, thanks";
            noPaymentPopupViewModel.ButtonNoVisible = false;
            noPaymentPopupViewModel.ButtonYesVisible = true;
            noPaymentPopupViewModel.YesButtonCommandString = "Yes Button Clicked";
            noPaymentPopupViewModel.NoButtonCommandString = "No Button Clicked";
            noPaymentPopupViewModel.CloseWhenBackIsClicked = true;

            return noPaymentPopupViewModel;
        }
        
        /// <summary>
        /// A missing BillingDetail counts as a policy, not an account.
        /// </summary>
        private static bool GetIsAccount(PolicyAccountSummary policyAccountSummary)
        {
            return policyAccountSummary.BillingDetail != null && policyAccountSummary.BillingDetail.IsAccount;
        }

        /// <summary>
        /// BillingDetail takes precedence. PolicyDetail.Mode is used only when there is no billing
        /// detail. Example: BillingDetail null and PolicyDetail.Mode Life returns Life; both null
        /// returns NotSet.
        /// </summary>
        private static PaymentInformationType GetPaymentInformationType(PolicyAccountSummary policyAccountSummary)
        {
            if (policyAccountSummary.BillingDetail == null && policyAccountSummary.PolicyDetail != null)
            {
                return policyAccountSummary.PolicyDetail.Mode;
            }

            if (policyAccountSummary.BillingDetail != null)
            {
                return policyAccountSummary.BillingDetail.PaymentInfo;
            }

            return PaymentInformationType.NotSet;
        }

        /// <summary>
        /// With no agency this does nothing, so the popup shows no agency block. PhoneNumberVisible
        /// controls both the phone stack and the second heading stack. showPretext adds the extra
        /// lead-in sentence above the address.
        /// </summary>
        private static void SetAgencyInfo(CustomPopupPageViewModel infoViewModel, PolicyAccountSummary policyAccountSummary, bool showPretext = false)
        {
            if (policyAccountSummary.Agency != null)
            {
                infoViewModel.LabelPopupAddressHeader = policyAccountSummary.Agency.Name;
                infoViewModel.ShowLabelPopupAddress = true;
                infoViewModel.LabelPopupAddress1 = policyAccountSummary.Agency.AddressLine1;
                infoViewModel.LabelPopupAddress2 = policyAccountSummary.Agency.AddressLine2;
                infoViewModel.ShowPhoneStack = policyAccountSummary.Agency.PhoneNumberVisible;
                infoViewModel.ShowLabelPopupHeading2Stack = policyAccountSummary.Agency.PhoneNumberVisible;
                infoViewModel.ShowPhoneLabel = false;
                infoViewModel.PhoneDisplay = policyAccountSummary.Agency.PhoneNumber;
                if (showPretext)
                {
                    infoViewModel.LabelPopupAddressPretext = "You may also contact your agent for further assistance.";
                    infoViewModel.ShowLabelPopupAddressPretext = true;
                }
            }
        }
        
        /// <summary>
        /// Writes the agency to the Second set of address and phone fields, so it can appear below
        /// a primary phone section such as the Loss Reporting Center. It has no pretext and does
        /// not change the second heading stack.
        /// </summary>
        private static void SetAgencyInfoInSecondaryAddress(CustomPopupPageViewModel infoViewModel, PolicyAccountSummary policyAccountSummary)
        {
            if (policyAccountSummary.Agency != null)
            {
                infoViewModel.LabelPopupAddressHeaderSecond = policyAccountSummary.Agency.Name;
                infoViewModel.ShowLabelPopupAddressSecond = true;
                infoViewModel.LabelPopupAddress1Second = policyAccountSummary.Agency.AddressLine1;
                infoViewModel.LabelPopupAddress2Second = policyAccountSummary.Agency.AddressLine2;
                infoViewModel.ShowPhoneStackSecond = policyAccountSummary.Agency.PhoneNumberVisible;
                infoViewModel.ShowPhoneLabelSecond = false;
                infoViewModel.PhoneDisplaySecond = policyAccountSummary.Agency.PhoneNumber;
            }
        }

        /// <summary>
        /// Shown when EFT cannot be modified. The heading and body come straight from
        /// eftInfo.ProcessBanner and StatusMessage. Both policyAccountSummary and eftInfo must be
        /// non-null.
        /// </summary>
        public static CustomPopupPageViewModel GetModifyEftNotAllowedPopupViewModel(
            PolicyAccountSummary policyAccountSummary,
            EftSetupAccountInfo eftInfo,
            string productIcon)
        {
            var infoViewModel = new CustomPopupPageViewModel();
            // A current account number decides the layout. With one, the existing EFT bank details
            // are shown; without one, the product icon with the policy number and name is shown
            // instead.
            if (!string.IsNullOrEmpty(eftInfo.CurrentAccountNumber))
            {
                // The policyholder name row appears only when PolicyDetail exists and has a
                // non-empty Policyholder.
                if (!string.IsNullOrEmpty(policyAccountSummary.PolicyDetail?.Policyholder))
                {
                    infoViewModel.EFTUserName = policyAccountSummary.PolicyDetail.Policyholder;
                    infoViewModel.ShowEftDetailName = true;                    
                }

                infoViewModel.EftAccountNumber = eftInfo.CurrentAccountNumber;
                infoViewModel.EftRoutingNumber = eftInfo.CurrentRoutingNumber;
                infoViewModel.EftAccountType = eftInfo.CurrentAccountType;
                infoViewModel.EftWithdrawalDay = eftInfo.CurrentWithdrawalDay;
                // Life policies label the day as a monthly withdrawal date; others use a plain
                // withdrawal day.
                infoViewModel.EftWithdrawalDayLabel = eftInfo.IsLifePolicy ? "Monthly withdrawal date" : "Withdrawal day";
                infoViewModel.ShowEftDetailSection = true;
            }
            else
            {
                infoViewModel.ShowProductIconStack = true;
                infoViewModel.ProductIcon = productIcon;
                infoViewModel.PolicyNumber = policyAccountSummary.Number;
                infoViewModel.PolicyName = policyAccountSummary.Name;
            }

            infoViewModel.LabelPopupHeading = eftInfo.ProcessBanner;
            infoViewModel.LabelPopupBody1 = eftInfo.StatusMessage;
            infoViewModel.ShowLabelPopupBody1 = true;

            // When eftInfo allows payment, the popup shows Cancel and Pay now, with "Pay" as the
            // yes command. Otherwise it shows a single OK button with "Yes" as the command.
            if (eftInfo.NotAllowedShowPaymentButton)
            {
                infoViewModel.ButtonNoVisible = true;
                infoViewModel.ButtonYesVisible = true;
                infoViewModel.NoButtonText = "Cancel";
                infoViewModel.YesButtonText = "Pay now";
                infoViewModel.YesButtonCommandString = "Pay";
            }
            else
            {
                infoViewModel.ButtonNoVisible = false;
                infoViewModel.ButtonYesVisible = true;
                infoViewModel.YesButtonText = "OK";
                infoViewModel.YesButtonCommandString = "Yes";
            }

            return infoViewModel;
        }

        /// <summary>
        /// Blocks EFT changes while activity is pending. It always shows the product header and the
        /// current EFT details, even when CurrentAccountNumber is empty, unlike the not-allowed
        /// popup.
        /// </summary>
        public static CustomPopupPageViewModel GetEftHasPendingChangesPopupViewModel(
            PolicyAccountSummary policyAccountSummary,
            EftSetupAccountInfo eftInfo,
            string productIcon)
        {
            var isAccount = GetIsAccount(policyAccountSummary);

            // isAccount only switches the word Account or Policy inside the body sentence.
            var popup = new CustomPopupPageViewModel
            {
                LabelPopupHeading = "Pending Easy Pay (EFT) Activity\u200B",
                ShowProductIconStack = true,
                ProductIcon = productIcon,
                PolicyNumber = policyAccountSummary.Number,
                PolicyName = policyAccountSummary.Name,
                LabelPopupBody1 = "This " + (isAccount ? "Account" : "Policy") + " has pending Easy Pay (EFT) activity.  You cannot make changes to Easy Pay (EFT) while there is outstanding activity. ",
            };

            if (!string.IsNullOrEmpty(policyAccountSummary.PolicyDetail?.Policyholder))
            {
                popup.EFTUserName = policyAccountSummary.PolicyDetail.Policyholder;
                popup.ShowEftDetailName = true;
            }
           
            popup.EftAccountNumber = eftInfo.CurrentAccountNumber;
            popup.EftRoutingNumber = eftInfo.CurrentRoutingNumber;
            popup.EftAccountType = eftInfo.CurrentAccountType;
            popup.EftWithdrawalDay = eftInfo.CurrentWithdrawalDay;
            popup.EftWithdrawalDayLabel = eftInfo.IsLifePolicy ? "Monthly withdrawal date" : "Withdrawal day";
            popup.ShowEftDetailSection = true;
                
            popup.ShowLabelPopupBody1 = true;
            // The only visible button is the No button, labelled Ok. Dismissing the popup
            // therefore sends the "No" command, not "Yes".
            popup.ButtonNoVisible = true;
            popup.NoButtonText = "Ok";
            popup.NoButtonCommandString = "No";
            popup.ButtonYesVisible = false;

            return popup;
        }

        /// <summary>
        /// Generic success popup with a 45 by 45 checkmark header image and a single Done button.
        /// allowCloseOnBackground goes to CloseWhenBackIsClicked and is false unless the caller
        /// passes true.
        /// </summary>
        public static CustomPopupPageViewModel GetSuccessPopup(string title, string message, bool allowCloseOnBackground = false)
        {
            return new CustomPopupPageViewModel
            {
                LabelPopupHeading = title,
                LabelPopupBody1 = message,
                ShowLabelPopupBody1 = true,
                ShowHeaderImage = true,
                YesButtonText = "Done",
                ButtonYesVisible = true,
                YesButtonCommandString = "Yes",
                NoButtonCommandString = "No",
                HeaderImageSource = "checkmark_blue.png",
                HeaderImageHeight = 45,
                HeaderImageWidth = 45,
                CloseWhenBackIsClicked = allowCloseOnBackground
            };
        }

        /// <summary>
        /// Same layout and commands as GetSuccessPopup; only the header image differs.
        /// </summary>
        public static CustomPopupPageViewModel GetFailurePopup(string title, string message, bool allowCloseOnBackground = false)
        {
            return new CustomPopupPageViewModel
            {
                LabelPopupHeading = title,
                LabelPopupBody1 = message,
                ShowLabelPopupBody1 = true,
                ShowHeaderImage = true,
                YesButtonText = "Done",
                ButtonYesVisible = true,
                YesButtonCommandString = "Yes",
                NoButtonCommandString = "No",
                HeaderImageSource = "error.png",
                HeaderImageHeight = 45,
                HeaderImageWidth = 45,
                CloseWhenBackIsClicked = allowCloseOnBackground
            };
        }

        /// <summary>
        /// Shows only an image. The header text stack and the yes/no button row are hidden, so
        /// CloseWhenBackIsClicked is set to true to give the popup a way to close.
        /// </summary>
        public static CustomPopupPageViewModel GetCheckImagePopup()
        {
            return new CustomPopupPageViewModel
            {
                ShowHeaderImage = true,
                HeaderImageSource = "checkaccounttip.jpg",
                HeaderImageHeight = 195,
                HeaderImageWidth = 374,
                ShowHeaderStack = false,
                CloseWhenBackIsClicked = true,
                StackYesNoButtonsVisible = false
            };
        }

        /// <summary>
        /// Failure popup with a contact stack for a phone header and number. CloseWhenBackIsClicked
        /// is not set, so it keeps the view model's own default.
        /// </summary>
        public static CustomPopupPageViewModel GetFailurePopupWithPhone(string title, string message, string phoneHeader, string phoneNumber)
        {
            return new CustomPopupPageViewModel
            {
                LabelPopupHeading = title,
                LabelPopupBody1 = message,
                ShowLabelPopupBody1 = true,
                ShowHeaderImage = true,
                YesButtonText = "Done",
                ButtonYesVisible = true,
                YesButtonCommandString = "Yes",
                NoButtonCommandString = "No",
                HeaderImageSource = "error.png",
                HeaderImageHeight = 45,
                HeaderImageWidth = 45,
                LabelPopupContactHeader = phoneHeader,
                LabelPopupContactNumber = phoneNumber,
                ShowContactStack = true
            };
        }

        /// <summary>
        /// A yes/no question whose answer is told apart by the "Yes" or "No" command string.
        /// </summary>
        public static CustomPopupPageViewModel GetGlassClaimPopup()
        {
            return new CustomPopupPageViewModel
            {
                LabelPopupHeading = "Is this a glass claim?\u200B",
                LabelPopupBody1 = "Select yes if the damage to your vehicle is limited to glass only.",
                ShowLabelPopupBody1 = true,
                ButtonNoVisible = true,
                ButtonYesVisible = true,
                ShowHeaderImage = true,
                YesButtonText = "Yes",
                NoButtonText = "No",
                YesButtonCommandString = "Yes",
                NoButtonCommandString = "No",
                HeaderImageSource = "auto.png",
                HeaderImageHeight = 45,
                HeaderImageWidth = 45
            };
        }

        /// <summary>
        /// Shows two routes: the claims phone in the main phone stack, and the life-claims number,
        /// extension and service hours in the contact stack. Each phone is the first DomainPhones
        /// entry of that PhoneType, so later duplicates are ignored.
        /// </summary>
        public static CustomPopupPageViewModel GetNonClaimEligiblePopup(AppSelectOptions options)
        {
            return new CustomPopupPageViewModel
            {
                // All Policies
                LabelPopupHeading = "Report a claim\u200B",
                ShowLabelPopupSubHeading = false,
                LabelPopupBody1 =
                    $"To report a claim, please contact your agent or call our 24-hour Loss Reporting Center.",
                ShowLabelPopupBody1 = true,
                LabelPopupHeading2 = "Loss Reporting Center",
                ShowLabelPopupHeading2 = true,
                ShowLabelPopupHeading2Stack = true,
                PhoneDisplay = options.DomainPhones
                    .FirstOrDefault(x => x.Type == PhoneType.Claims).Phone,
                LabelPopupBody2 = "If you have a Life or annuity claim, please contact your agent or call Life Policyholder Services.",
                LabelPopupContactHeader = "Life Insurance Claims",
                LabelPopupContactNumber = options.DomainPhones
                    .FirstOrDefault(x => x.Type == PhoneType.LifeClaims).Phone,
                LabelPopupContactExt = options.DomainPhones
                    .FirstOrDefault(x => x.Type == PhoneType.LifeClaimsExtension).Phone,
                LabelPopupContactAdditionalText = options.LifePolicyServicesHours,
                ShowLabelPopupContactAdditionalText = true,
                ShowPhoneStack = true,
                ShowContactStack = true,
                ButtonYesVisible = true,
                YesButtonText = "OK",
                YesButtonCommandString = "Yes Button Clicked",
                ButtonNoVisible = false,
                ShowHeaderImage = false,
                CloseWhenBackIsClicked = true
            };
        }

        /// <summary>
        /// The claims phone is the primary contact. The agency, when present, fills the secondary
        /// address block.
        /// </summary>
        public static CustomPopupPageViewModel GetNonOnlineClaimEligiblePopup(PolicyAccountSummary policyAccountSummary, AppSelectOptions options)
        {
            var popupPageViewModel = new CustomPopupPageViewModel
            {
                // All Policies
                LabelPopupHeading = "Report a claim\u200B",
                ShowLabelPopupSubHeading = false,
                LabelPopupBody1 = "To report a claim, please contact\u00A0our 24-hour Loss Reporting Center or contact your agent.",
                ShowLabelPopupBody1 = true,
                LabelPopupHeading2 = "24-Hour Loss Reporting Center",
                ShowLabelPopupHeading2 = true,
                ShowLabelPopupHeading2Stack = true,
                PhoneDisplay = options.DomainPhones.FirstOrDefault(x => x.Type == PhoneType.Claims).Phone,
                ShowPhoneStack = true,
                ButtonYesVisible = true,
                YesButtonText = "OK",
                YesButtonCommandString = "Yes Button Clicked",
                ButtonNoVisible = false,
                ShowHeaderImage = false,
                CloseWhenBackIsClicked = true,
            };

            SetAgencyInfoInSecondaryAddress(popupPageViewModel, policyAccountSummary);
            return popupPageViewModel;
        }

        /// <summary>
        /// The boolean flag chooses one of two account names and website link texts. The link URL
        /// is the first DomainUrls entry of type MainWebsiteLogin.
        /// </summary>
        public static CustomPopupPageViewModel GetOnlineClaimEligiblePopup(PolicyAccountSummary policyAccountSummary, bool isBrameren, AppSelectOptions options, string hexColor)
        {
            var popupPageViewModel = new CustomPopupPageViewModel
            {
                // All Policies
                LabelPopupHeading = "Report a claim\u200B",
                ShowLabelPopupSubHeading = false,
                LabelPopupBody1 = "To report a claim, please contact\u00A0our 24-hour Loss Reporting Center or contact your agent. You can also log into your ",
            };
            popupPageViewModel.LabelPopupBody1 += isBrameren ? "MyBrameren account from" : "MyNorthfield account from";
            // The body label is hidden because its text is reused below as the web link's leading
            // text. Showing both would print the sentence twice.
            popupPageViewModel.ShowLabelPopupBody1 = false;
            popupPageViewModel.LabelPopupHeading2 = "24-Hour Loss Reporting Center";
            popupPageViewModel.ShowLabelPopupHeading2 = true;
            popupPageViewModel.ShowLabelPopupHeading2Stack = true;
            popupPageViewModel.PhoneDisplay = options.DomainPhones.FirstOrDefault(x => x.Type == PhoneType.Claims).Phone;
            popupPageViewModel.ShowPhoneStack = true;
            popupPageViewModel.LabelPopupHeading3 = "Roadside Assistance";
            // The roadside heading, its stack and the third phone stack follow
            // options.RoadsideEnabled. PhoneDisplay3 is looked up whether or not roadside is
            // shown.
            popupPageViewModel.ShowLabelPopupHeading3 = options.RoadsideEnabled;
            popupPageViewModel.ShowLabelPopupHeading3Stack = options.RoadsideEnabled;
            popupPageViewModel.PhoneDisplay3 = options.DomainPhones.FirstOrDefault(x => x.Type == PhoneType.RoadsideAssistance).Phone;
            popupPageViewModel.ShowPhoneStack3 = options.RoadsideEnabled;
            popupPageViewModel.ButtonYesVisible = true;
            popupPageViewModel.YesButtonText = "OK";
            popupPageViewModel.YesButtonCommandString = "Yes Button Clicked";
            popupPageViewModel.ButtonNoVisible = false;
            popupPageViewModel.ShowHeaderImage = false;
            popupPageViewModel.CloseWhenBackIsClicked = true;

            SetAgencyInfoInSecondaryAddress(popupPageViewModel, policyAccountSummary);

            popupPageViewModel.ShowHeaderStackWebLink = true;
            popupPageViewModel.HexColor = hexColor;
            // Must come after the flag-dependent text is appended at the start of the method, so
            // the leading text ends with the account phrase that joins up with the link text.
            popupPageViewModel.HeaderStackWebLinkLeadingText = popupPageViewModel.LabelPopupBody1;
            popupPageViewModel.HeaderStackWebLinkText = isBrameren ? " Brameren's website." : "\u00A0Northfield's website.";
            var urlInfo = options.DomainUrls.FirstOrDefault(x => x.Type == UrlType.MainWebsiteLogin);
            popupPageViewModel.HeaderStackWebLinkUrl = urlInfo.Url;

            return popupPageViewModel;
        }

        /// <summary>
        /// Life-only claim popup. It gives the life-claims contact with extension and hours, and
        /// puts the agency in the secondary block. The main phone stack is not turned on.
        /// </summary>
        public static CustomPopupPageViewModel GetLifeClaimEligiblePopup(PolicyAccountSummary policyAccountSummary, AppSelectOptions options)
        {
            var popupPageViewModel = new CustomPopupPageViewModel
            {
                // All Policies
                LabelPopupHeading = "Report a claim\u200B",
                ShowLabelPopupSubHeading = false,
                LabelPopupBody1 = "If you have a Life or annuity claim, please contact your agent or call Brameren Life Policyholder Services.",
                ShowLabelPopupBody1 = true,
                ShowContactStack = true,
                LabelPopupContactHeader = "Life Insurance Claims",
                LabelPopupContactNumber = options.DomainPhones
                    .FirstOrDefault(x => x.Type == PhoneType.LifeClaims).Phone,
                LabelPopupContactExt = options.DomainPhones
                    .FirstOrDefault(x => x.Type == PhoneType.LifeClaimsExtension).Phone,
                LabelPopupContactAdditionalText = options.LifePolicyServicesHours,
                ShowLabelPopupContactAdditionalText = true,
                ButtonYesVisible = true,
                YesButtonText = "OK",
                YesButtonCommandString = "Yes Button Clicked",
                ButtonNoVisible = false,
                ShowHeaderImage = false,
                CloseWhenBackIsClicked = true
            };
            SetAgencyInfoInSecondaryAddress(popupPageViewModel, policyAccountSummary);
            return popupPageViewModel;
        }
    }
}
