using System;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    /// <summary>
    /// When user makes a roadside assist request in the Find a Local Policy page,
    /// this page is where they submit that request.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoadsideWeb : ContentPage
    {
        /// <summary>
        /// The actual ViewModel for the page. This is contains methods to allow creation
        /// and maintainence of the web view for the request in the RoadsideWeb class
        /// </summary>
        RoadsideWebViewModel roadsideWebViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:TorleLin.Views.RoadsideWeb"/> class.
        /// Creates a new web view viewmodel class to assist in all the needed functionality.
        /// Sets the binding context.
        /// </summary>
        /// <param name="roadsideData">Roadside data model, contains address and phone.</param>
        public RoadsideWeb (RoadsideData roadsideData)
		{
			InitializeComponent ();

            roadsideWebViewModel = new RoadsideWebViewModel(Navigation, roadsideData);

            BindingContext = roadsideWebViewModel;
        }

        /// <summary>
        /// When webview tries to navigate to another url, call this first, the way in which
        /// this webview functions, it will have to redirect to specific urls, the urls are 
        /// testable (/close-no-page.asp is one of such which is just an empity close request
        /// so long as it has a 'close' in the url, it can be cancelled, nothing will be 
        /// actually done since there is no associated page.) Any other method of when to
        /// cancel a page request have been unable to get consistant results on the different
        /// platforms.
        /// If it passes all the tests, then redirect kindly.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            roadsideWebViewModel.IsBusy = true;

            // Lower-cased so the checks below ignore the letter case of the URL.
            var path = e.Url.ToLower();

            // If it has any of these tests it is definitely a cancel event
            var test1 = path.Contains("close");
            var test2 = path.Contains("cancel");
            var test3 = path.Contains("policy-detail");
            var test4 = path.Contains("brameren_done");
            var test5 = path.Contains("app_brameren");

            // Any match is an exit request: navigation is cancelled, so the busy overlay stays up
            // until the page is popped. Matching is plain substring on the lower-cased URL, so a
            // query string or another path containing one of these words also exits.
            if (test1 || test2 || test3 || test4 || test5)
            {
                // Set before the first await; once the handler yields, the web view has already
                // acted on the event, so a later Cancel would not stop the load.
                e.Cancel = true;

                await DisplayAlert("Roadside Assistance", "Exiting Roadside Request.",
                    "Ok");
                // Saved request data is cleared before popping, so the start screen never sees a
                // stale request.
                await roadsideWebViewModel.ClearRoadsideCache();
                await Navigation.PopToRootAsync();

                return;
            }

            // Only non-exit URLs reach here; OnNavigated clears the flag again when the load
            // finishes.
            roadsideWebViewModel.IsBusy = false;

            return;
        }

        /// <summary>
        /// To trigger a cancel event, the url request has 'policy-detail' in it.
        /// This one simply exits the page since some devices don't like to cancel
        /// a web page request, it is underneath the cancel check before actually
        /// cancelling the request, then it exits the page.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Cleared on every completed load, including loads that end in an exit.
            roadsideWebViewModel.IsBusy = false;

            // Backup exit for a policy-detail page that loaded anyway; OnNavigating may already
            // have shown the alert and popped for the same URL.
            var test1 = e.Url.ToLower().Contains("policy-detail");

            if (test1)
            {
                await DisplayAlert("Roadside Assistance", "Exiting Roadside Request.",
                    "Ok");
                await roadsideWebViewModel.ClearRoadsideCache();
                await Navigation.PopToRootAsync();

                return;
            }
        }

        /// <summary>
        /// Generic load on appearing, marks the page as busy the first time
        /// it appears and records that it has loaded.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // HasLoaded lives on the view model, so returning to this page does not show the
            // overlay again.
            if (!roadsideWebViewModel.HasLoaded)
            {
                roadsideWebViewModel.IsBusy = true;
                roadsideWebViewModel.HasLoaded = true;
            }
        }
    }
}
