/*
 * Shows a billing history page whose XAML bindings resolve against a view model built from this
 * page's navigation and the supplied history.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillingHistoryListPage : ContentPage
    {
        public BillingHistoryListPage(BillingHistory billingHistory)
        {
            InitializeComponent();

            // Set after InitializeComponent so the XAML-created controls exist when their bindings
            // pick up this context.
            BindingContext = new BillingHistoryListViewModel(Navigation, billingHistory);
        }
    }
}
