/*
 * Code-behind for a page where the user picks one preferred email: the view model holds the
 * options, and a tap marks the tapped address as selected and all others as unselected, then
 * rebinds the list.
 */
using System;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaperlessSync
	{
        private PaperlessSyncViewModel _paperlessSyncViewModel;

		public PaperlessSync (PreferredEmail preferredEmail)
		{
			InitializeComponent ();
            _paperlessSyncViewModel = new PaperlessSyncViewModel(Navigation, preferredEmail);
            BindingContext = _paperlessSyncViewModel;
		}

        private void List_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection drops the row highlight, so the chosen option is shown only
            // through its Selected flag.
            listSync.SelectedItem = null;
        }

        private void Checked_OnTapped(object sender, EventArgs e)
        {
            PreferredEmailOption preferredEmailOption = (PreferredEmailOption)((TappedEventArgs)e).Parameter;

            foreach (var option in _paperlessSyncViewModel.PreferredEmailOptions)
            {
                // Matching is by Email, so every option sharing the tapped address ends up
                // selected.
                if (option.Email == preferredEmailOption.Email)
                {
                    option.Selected = true;
                }
                else
                {
                    option.Selected = false;
                }
            }

            // Resetting to null before reassigning makes the ListView rebuild its rows with the
            // new Selected values.
            listSync.ItemsSource = null;
            listSync.ItemsSource = _paperlessSyncViewModel.PreferredEmailOptions;
        }
    }
}
