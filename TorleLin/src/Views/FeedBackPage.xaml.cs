/*
 * Feedback popup page that binds to a view model built from its navigation and the given journey.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Rg.Plugins.Popup.Pages;

namespace TorleLin.Views
{
    public partial class FeedBackPage : PopupPage
    {
        private FeedBackViewModel _feedBackViewModel;
        public FeedBackPage(FeedbackJourney feedbackJourney)
        {
            InitializeComponent();
            _feedBackViewModel = new FeedBackViewModel(Navigation, feedbackJourney);
            BindingContext = _feedBackViewModel;
            // Called after binding, so the bound view sees the chosen step.
            _feedBackViewModel.SetDisplayStep();
        }
    }
}
