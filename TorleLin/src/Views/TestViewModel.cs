/*
 * Exposes one bindable image source and raises a property-change notification only when a
 * different value is assigned; the navigation object goes straight to the base view model.
 */
using System;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;

namespace TorleLin.Views
{
	public class TestViewModel : BaseViewModel
	{

        private ImageSource _ImageTest;
        public ImageSource ImageTest
        {
            get { return _ImageTest; }
            set
            {
                // Two nulls compare equal here, so clearing an already empty image notifies
                // nobody.
                if (object.Equals(_ImageTest, value))
                    return;

                _ImageTest = value;
                OnPropertyChanged();
            }
        }

        public TestViewModel(INavigation navigation) : base(navigation)
        {
        }
    }
}
