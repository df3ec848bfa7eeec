/*
 * Lists repair shops and shows them as pins on a map. The view model's results arrive through
 * "RepairShopResults" or "SearchResults" messages, and both call ShowMapAfterSearch. That method
 * clears the old pins, centres the map on the first shop and adds a clickable pin for each located
 * shop. A pin click or a list row tap opens RepairShopInformationPage. Layout direction follows
 * the page's width and height, and focusing search hides the map.
 */
using System;
using System.Linq;
using TorleLin.Contracts.MyAccount;
using TorleLin.Data.MyAccount;
using TorleLin.Helpers;
using TorleLin.ViewModels.FindRepairShopViewModels;
using TorleLin.Views.FindAgentViews;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Map = Xamarin.Forms.Maps.Map;
using Pin = Xamarin.Forms.Maps.Pin;
using PinType = Xamarin.Forms.Maps.PinType;
using System.Collections.ObjectModel;
using Position = Xamarin.Forms.Maps.Position;
using MapSpan = Xamarin.Forms.Maps.MapSpan;
using Distance = Xamarin.Forms.Maps.Distance;

namespace TorleLin.Views.FindRepairShopViews
{
	public partial class FindRepairShopPage : ContentPage
	{
		double _height;
		double _width;
		FindRepairShopPageViewModel _findRepairShopPageViewModel;
		
		public FindRepairShopPage()
		{
			InitializeComponent();
			SetDefaultLocation();
			_findRepairShopPageViewModel = new FindRepairShopPageViewModel(Navigation);
			BindingContext = _findRepairShopPageViewModel;
			MessagingCenter.Subscribe<object, ObservableCollection<RepairShopInformation>>(this, "RepairShopResults",
				(sender, repairShops) =>
				{
					ShowMapAfterSearch(repairShops);
				});
			// MessagingCenter matches on the argument type as well as the name, so only
			// "SearchResults" messages carrying RepairShopInformation collections reach this page.
			MessagingCenter.Subscribe<object, ObservableCollection<RepairShopInformation>>(this, "SearchResults",
				(sender, searchResults) =>
				{
					ShowMapAfterSearch(searchResults);
				});
			// This handler is subscribed first, so it navigates before the next handler nulls the
			// selection. The re-raised null selection then returns early.
			ListItemSeleted();
			lstRepairShops.ItemSelected += (sender, args) =>
			{
				//un-highlight selected item
				lstRepairShops.SelectedItem = null;
			};
			
		}
		public void SetDefaultLocation()
		{

			var isBrameren = DependencyService.Get<ICompanyService>().IsBrameren();
			// Picks one of two fixed regions spanning 4 by 7 degrees, based on the company
			// service's flag.
			repairShopsMap.MoveToRegion(isBrameren ?
				//Brameren is ohio
				new MapSpan(new Position(39.9624142,-83.1194929), 4, 7) :
				//otherwise wisconsin
				new MapSpan(new Position(44.2933459, -88.3741943), 4, 7));
			
		}
		public void ShowMapAfterSearch(ObservableCollection<RepairShopInformation> searchResults)
		{
			
			try
			{

				repairShopsMap.Pins.Clear();

				// The map is centred on the first shop with a 5-mile radius. An empty collection
				// throws here, and the catch below swallows it after the pins are already cleared.
				repairShopsMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(searchResults[0].Latitude, searchResults[0].Longitude),Distance.FromMiles(5)));
				// Shops at latitude or longitude 0 are skipped as having no location.
				foreach (var repairShop in searchResults
					.Where(a => a.Latitude.Equals(0) == false && a.Longitude.Equals(0) == false))
				{


					var pinCenter = new Position(repairShop.Latitude, repairShop.Longitude);

					var pin = new Pin
					{
						Type = PinType.SearchResult,

						Position = pinCenter,
						Label = repairShop.Name,
						Address = repairShop.AddressLine1 + Environment.NewLine +
						          repairShop.AddressLine2
					};
					// Stores the shop on the pin so the click handler can cast it back from the
					// sender.
					pin.BindingContext = repairShop;

							pin.Clicked += (s, a) =>
					{
						var mappedPin = (s as Pin).BindingContext;
						var mappedRepairShopPin = mappedPin as RepairShopInformation;

						 Navigation.PushAsync(new RepairShopInformationPage(mappedRepairShopPin));
					};
					repairShopsMap.Pins.Add(pin);
				}

			}
			catch 
			{
				//ignored
			}

		}
		

		public void ListItemSeleted()
		{
			lstRepairShops.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem == null)
					return;

				var selected = (e.SelectedItem as RepairShopInformation);
				 Navigation.PushAsync(new RepairShopInformationPage(selected));
			};
		}
		
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			// Only a real change in size re-sets the orientation; width greater than height gives
			// a horizontal layout.
			if (width.Equals(_width) && height.Equals(_height)) return;
			_width = width;
			_height = height;
			if (width > height)
			{
				//like landscape
				outerStack.Orientation = StackOrientation.Horizontal;
			}
			else
			{
				outerStack.Orientation = StackOrientation.Vertical;
			}
		}
		

		

		private void SearchRepairShips_OnFocused(object sender, FocusEventArgs e)
		{
			// Hides the map while the search box is focused.
			_findRepairShopPageViewModel.ShowMapStack = false;
		}
     
		

		private void SearchRepairShips_OnUnfocused(object sender, FocusEventArgs e)
		{
			_findRepairShopPageViewModel.ShowMapStack = true;
		}
	}
	
}
