/*
 * Shows insurance ID cards in a swipeable carousel, with one view model per card filled in when
 * the page is built, and offers a feedback popup when the page disappears if the app allows
 * feedback.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsuranceCardPage : ContentPage
    {
        private readonly IList<InsuranceCardViewModel> _insuranceCardViewModels;

        /// <summary>
        /// Chains to the full constructor with no account summary, so the list is already built
        /// when this body marks every card as a cached version.
        /// </summary>
        public InsuranceCardPage(IList<IdCardData> idCardData) : this(idCardData, null)
        {
            _insuranceCardViewModels.ForEach(model => model.IsCachedVersion =  true);
        }

        public InsuranceCardPage(IList<IdCardData> idCardData, PolicyAccountSummary policyAccountSummary)
        {
            InitializeComponent();
            
            _insuranceCardViewModels = idCardData.Select(data => new InsuranceCardViewModel(Navigation, data, policyAccountSummary)).ToList();
            _insuranceCardViewModels.ForEach(model => model.PopulateFields());            
            // The indicator only appears for two or more cards.
            indicatorView.IsVisible = _insuranceCardViewModels.Count > 1;
            CarouselCards.ItemsSource = _insuranceCardViewModels;
            // Pixel height divided by density gives device-independent units, e.g. 2400 px at
            // density 3 gives 800.
            CarouselCards.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if(((App)Application.Current).AllowFeedback)
            {
                DisplayUserFeedback();
            }
        }

        private void DisplayUserFeedback()
        {            
            Navigation.PushPopupAsync(new FeedBackPage(FeedbackJourney.IDCardView));
        }
    }
}
