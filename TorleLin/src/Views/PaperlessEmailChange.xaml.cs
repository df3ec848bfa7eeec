/*
 * Builds a Xamarin.Forms page that binds to a view model built from its navigation, the user
 * profile and the paperless settings it is given.
 */
using TorleLin.ViewModels;
using TorleLin.Contracts.MyAccount;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaperlessEmailChange : ContentPage
    {
        PaperlessEmailChangeViewModel paperlessEmailChangeViewModel;

        public PaperlessEmailChange(UserProfile userProfile, ItemPaperlessSettings itemPaperlessSettings)
        {
            InitializeComponent();

            paperlessEmailChangeViewModel = new PaperlessEmailChangeViewModel(Navigation, userProfile, itemPaperlessSettings);
            // Making the view model the BindingContext lets the page's XAML bindings resolve
            // against it.
            BindingContext = paperlessEmailChangeViewModel;
        }
    }
}
