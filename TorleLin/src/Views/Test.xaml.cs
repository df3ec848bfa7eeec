/*
 * Xamarin.Forms page, bound to its own view model, that lets the user pick a picture from the
 * device and show it through the view model's ImageTest.
 */
using System;
using TorleLin.Helpers;
using TorleLin.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Test : ContentPage
	{
		private TestViewModel TestViewModel;

		public Test ()
		{
			InitializeComponent ();

			NavigationPage.SetBackButtonTitle (this, "");
			NavigationPage.SetHasNavigationBar (this, false);

			// The same instance is kept in the field so the click handler updates what the page is
			// bound to.
			TestViewModel = new TestViewModel (Navigation);
			BindingContext = TestViewModel;
		}

		void DevPasswordTextChanged (object sender, TextChangedEventArgs e)
		{
		}

		void EmailTextChanged (object sender, TextChangedEventArgs e)
		{
		}

		async void Btn_test_OnClicked (object sender, EventArgs e)
		{
			if (!DeviceHelper.CanChoosePicture ()) {
				await TestViewModel.DisplayErrorPopupAsync ("Photo gallery", "not available", true);
				return;
			}

			MediaFile file = await DeviceHelper.ChoosePicture ();
			// A null file means no picture was picked, so ImageTest keeps its previous value.
			if (file == null)
				return;
			
			// The stream is fetched through the callback whenever the image source reads it.
			TestViewModel.ImageTest = ImageSource.FromStream (() => {
				return file.GetStream ();
			});
		}
	}
}
