/*
 * Displays a claim form for one policy through a view model built with the page's navigation and
 * that policy, which fills its fields at construction. On leaving the screen after a submitted
 * claim, it may show a claims feedback popup.
 */
namespace TorleLin.Views
{
    using TorleLin.Contracts.MyAccount;
    using Rg.Plugins.Popup.Extensions;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public partial class SubmitClaimPage : ContentPage
    {
        private SubmitClaimViewModel _submitClaimViewModel;

        public SubmitClaimPage(PolicyAccountSummary policy)
        {
            InitializeComponent();

            _submitClaimViewModel = new SubmitClaimViewModel(this.Navigation, policy);
            this.BindingContext = _submitClaimViewModel;

            _submitClaimViewModel.PopulateFields();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Both the app-wide feedback setting and a completed submission are required.
            if (((App)App.Current).AllowFeedback && _submitClaimViewModel.ClaimSubmitted)
            {
                this.DisplayUserFeedback();
            }
        }

        private void DisplayUserFeedback()
        {
            this.Navigation.PushPopupAsync(new FeedBackPage(TorleLin.Contracts.MyAccount.FeedbackJourney.Claims));
        }
    }
}
