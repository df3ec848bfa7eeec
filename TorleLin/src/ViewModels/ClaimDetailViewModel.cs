/*
 * Turns a user's policies and claims into flat ClaimDetailItem rows, one per claim. Each row
 * carries its policy's name and icon, the claims phone line and a command that dials a number. The
 * constructor keeps only policies that have at least one claim, and PopulateFields must then be
 * called to set the title and build the rows. Pending claims get only the basic fields.
 * Non-pending claims also get the claim number, adjuster details and other parties.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.Models;
using TorleLin.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class ClaimDetailViewModel : BaseViewModel
    {
        private List<PolicyAccountSummary> _policiesWithClaims;
        private List<Claim> _claims;

        private List<ClaimDetailItem> _claimDetailItems = new List<ClaimDetailItem>();
        /// <summary>
        /// SetClaimDetailItems changes this list in place, and List.Add raises no PropertyChanged
        /// for this property.
        /// </summary>
        public List<ClaimDetailItem> ClaimDetailItems
        {
            get => _claimDetailItems;
            set
            {
                if (Equals(_claimDetailItems, value)) { return; }
                _claimDetailItems = value;
                OnPropertyChanged();
            }
        }

        public ClaimDetailViewModel(INavigation navigation, List<PolicyAccountSummary> policies, List<Claim> claims)
                : base(navigation)
        {
            // This is assigned first because the filter below calls HasAnyClaims, which reads
            // _claims. With a null claims list, no policy is kept.
            this._claims = claims;
            this._policiesWithClaims = policies.Where(x =>  HasAnyClaims(x.Number)).ToList();
        }

        /// <summary>
        /// Each call appends a new set of rows without clearing the earlier ones, so calling it
        /// twice doubles every item.
        /// </summary>
        public void PopulateFields()
        {
            IsBusy = false;
            PageDefaultTitle = "Your claims".ToUpper();

            SetClaimDetailItems();
        }

        private bool HasAnyClaims(string policyNumber)
        {
            return _claims != null && _claims.Any(x => x.PolicyNumber == policyNumber);
        }

        private void SetClaimDetailItems()
        {
            // If a policy number appears twice in the input, its claims are added twice, once for
            // each matching policy.
            foreach (var policy in this._policiesWithClaims)
            {
                var policyClaims = this._claims.Where(x => x.PolicyNumber == policy.Number).ToList();

                foreach (var claim in policyClaims)
                {
                    var item = new ClaimDetailItem
                    {
                        PolicyNumber = policy.Number,
                        PolicyName = policy.Name,
                        ProductIcon = GetProductImageName(policy.ProductIcon),
                        ClaimStatus = claim.Status,
                        ClaimDateOfLoss = claim.DateOfLoss,
                        IsPending = claim.IsPending,
                        Steps = claim.Steps,
                        LossReportingPhone = GetDomainPhone(PhoneType.Claims).Phone,
                        PhoneNumberCommand = new Command<string>(ContactClicked)
                    };

                    if(!claim.IsPending)
                    {
                        // For non-pending claims, ClaimNumber and Steps must not be null, because
                        // Trim and Count are called on them.
                        item.ClaimNumber = claim.ClaimNumber.Trim();
                        item.NumberSteps = claim.Steps.Count;
                        item.Steps = claim.Steps;
                        item.AdjusterName = claim.AdjusterName;
                        item.AdjusterPhone = GetCallablePhone(claim.AdjusterPhone);
                        item.AdjusterPhoneFormatted = claim.AdjusterPhone;
                        item.OtherParties = claim.OtherParties;
                    }

                    ClaimDetailItems.Add(item);
                }
            }
        }

        public void ContactClicked(string phoneNumber)
        {
            CallPhoneNumber(phoneNumber);
        }

        private string GetCallablePhone(string claimAdjusterPhone)
        {
            // Removes every character except digits and dots. For example, "(800) 555-0100"
            // becomes "8005550100". A null or blank input returns an empty string.
            return !string.IsNullOrWhiteSpace(claimAdjusterPhone) ? (Regex.Replace(claimAdjusterPhone, "[^0-9.]", "")) : string.Empty;
        }
    }
}
