/*
 * Lists agencies and plots them as pins on a map for a search. The view model does the searching,
 * and its results arrive as "AgentsResults" or "SearchResults" messages. Both messages go to
 * ShowMapAfterSearch, which replaces the pins and centres the map. Tapping a pin or a list row
 * opens AgencyInformationPage for that agency. Size changes flip the layout between a row and a
 * column, and focusing the search box hides the map.
 */
using System;
using System.Linq;
using TorleLin.Contracts.MyAccount;
using TorleLin.Data.MyAccount;
using TorleLin.Helpers;
using TorleLin.ViewModels.FindAgentViewModels;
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

namespace TorleLin.Views.FindAgentViews
{
	public partial class FindAgentPage : ContentPage
	{
		double _height;
		double _width;
		FindAgentPageViewModel _findAgentPageViewModel;
		public FindAgentPage ()
		{
			InitializeComponent ();
			SetDefaultLocation();
			_findAgentPageViewModel = new FindAgentPageViewModel(Navigation);
			BindingContext = _findAgentPageViewModel;
			// Each message name gets its own subscription, with this page as the subscriber, and
			// both feed the same pin-drawing path.
			MessagingCenter.Subscribe<object, ObservableCollection<AgencyInformation>>(this, "AgentsResults",
				(sender, agencies) =>
				{
					ShowMapAfterSearch(agencies);
				});
			MessagingCenter.Subscribe<object, ObservableCollection<AgencyInformation>>(this, "SearchResults",
				(sender, searchResults) =>
				{
					ShowMapAfterSearch(searchResults);
				});
			// The navigation handler is subscribed before the un-highlight handler, so it runs
			// first. The un-highlight then sets SelectedItem to null, which raises ItemSelected
			// again with a null item, and the null check stops a second push.
			ListItemSeleted();
			lstAgencies.ItemSelected += (sender, args) =>
			{
				//un-highlight selected item
				lstAgencies.SelectedItem = null;
			};

		}
		
		public void SetDefaultLocation()
		{
			var isBrameren = DependencyService.Get<ICompanyService>().IsBrameren();
			
			// MoveToRegion is used here with 4 degrees of latitude and 7 of longitude around one
			// of two fixed centres, chosen by the company service's flag.
			agentsMap.MoveToRegion(isBrameren ?
				//Brameren is ohio
				new MapSpan(new Position(39.9624142, -83.1194929), 4, 7) :
				//otherwise wisconsin
				new MapSpan(new Position(44.2933459, -88.3741943), 4, 7));
		}

		public void SetScroll()
		{
			var firstElement = lstAgencies.ItemsSource.Cast<object>().FirstOrDefault();
			lstAgencies.ScrollTo(firstElement, ScrollToPosition.End, animated:false);
		}



		public void ShowMapAfterSearch(ObservableCollection<AgencyInformation> searchResults)
		{
			
			try
			{
				
					agentsMap.Pins.Clear();

					// The map centres on the first result within a 5-mile radius, before the zero
					// filter is applied. An empty collection throws here, and the catch then
					// leaves the map with no pins.
					agentsMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(searchResults[0].Latitude, searchResults[0].Longitude), Distance.FromMiles(5)));
					// A latitude or longitude of exactly 0 is treated as having no location, so
					// that agency gets no pin.
					var filteredAgencies = searchResults.Where(a => a.Latitude.Equals(0) == false && a.Longitude.Equals(0) == false);
					foreach (var agent in filteredAgencies)
					{


						var pinCenter = new Position(agent.Latitude, agent.Longitude);

						var pin = new Pin
						{
							Type = PinType.SearchResult,

							Position = pinCenter,
							Label = agent.Name,
							Address = agent.AddressLine1 +
							          Environment.NewLine +
							          agent.AddressLine2
						};
						// The pin's BindingContext carries the agency, so the click handler can
						// get it back from the sender.
						pin.BindingContext = agent;
						pin.Clicked += (s, a) =>
						{
							var mappedPin = (s as Pin).BindingContext;
							var mappedAgency = mappedPin as AgencyInformation;
							Navigation.PushAsync(new AgencyInformationPage(mappedAgency));
						};
						agentsMap.Pins.Add(pin);
					}

					SetScroll();
			}

		catch 
			{
				//ignored
			}

		}

		public void ListItemSeleted()
		{
			lstAgencies.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem == null)
					return;

				var selected = (e.SelectedItem as AgencyInformation);
				Navigation.PushAsync(new AgencyInformationPage(selected));
			};
		}
		
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			// Size can be allocated many times with the same values, so the layout is only reset
			// on a real change, for example 800 by 400 giving a horizontal row.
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
		

		

		private void SearchAgencies_OnFocused(object sender, FocusEventArgs e)
		{
			// Hides the map while the search box has focus, and the unfocus handler restores it.
			_findAgentPageViewModel.ShowMapStack = false;
		}
     
		

		private void SearchAgencies_OnUnfocused(object sender, FocusEventArgs e)
		{
			_findAgentPageViewModel.ShowMapStack = true;
		}

	}
}
