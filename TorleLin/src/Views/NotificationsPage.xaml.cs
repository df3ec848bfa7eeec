/*
 * Code-behind for a notification settings page: it builds a NotificationsViewModel from the given
 * user profile, binds the page to it, and sends every switch toggle to the view model's
 * UpdatePreferences. The IsConstructorCompleted flag gates those calls, so toggle events raised
 * before it is set are ignored.
 */
using System;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : ContentPage
	{
        private NotificationsViewModel notificationsViewModel;

        public NotificationsPage (UserProfile userProfile)
		{
			InitializeComponent ();

			notificationsViewModel = new NotificationsViewModel (Navigation, userProfile);
			BindingContext = notificationsViewModel;
            // Set only after BindingContext is assigned, so switch changes pushed in by the
            // binding do not trigger updates.
            notificationsViewModel.IsConstructorCompleted = true;
		}

        /// <summary>
        /// Unlike the other three handlers, this one awaits the update instead of going through
        /// UpdatePreference.
        /// </summary>
        async void OnBillingAlertToggled(object sender, ToggledEventArgs e)
        {
            if(notificationsViewModel.IsConstructorCompleted){
               await notificationsViewModel.UpdatePreferences();
            }
        }

        void UpdatePreference()
        {
            if (notificationsViewModel.IsConstructorCompleted)
            {
                // The returned task is not awaited, so the handler returns before the update
                // finishes.
                notificationsViewModel.UpdatePreferences();
            }
        }

        void OnPolicyCancelToggled(object sender, ToggledEventArgs e)
        {
            UpdatePreference();
        }

        void OnPaymentReceivedToggled(object sender, ToggledEventArgs e)
        {
            UpdatePreference();
        }

        void OnPaymentReminderToggled(object sender, ToggledEventArgs e)
        {
            UpdatePreference();
        }
    }
}
