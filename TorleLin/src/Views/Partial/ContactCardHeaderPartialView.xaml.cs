/*
 * Code-behind for a XAML view, compiled at build time, that only loads its markup.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views.Partial
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ContactCardHeaderPartialView : ContentView
	{
		public ContactCardHeaderPartialView()
		{
			// Without this call the view shows no content.
			InitializeComponent ();
		}
	}
}
