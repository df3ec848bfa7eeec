// Stand-in for the Xamarin.Forms.Maps package: the map view and its pins, shown as text by the device stand-in.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum PinType { SearchResult }

    public class Pin : Element
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }

        public event EventHandler Clicked;

        // The device stand-in calls this when the user taps the pin.
        public bool SendMarkerClick()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            return Clicked != null;
        }
    }

    public class Map : View
    {
        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public bool IsShowingUser
        {
            get { return (bool)GetValue(IsShowingUserProperty); }
            set { SetValue(IsShowingUserProperty, value); }
        }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        // The host shows the pins, not the region.
        public void MoveToRegion(MapSpan mapSpan)
        {
            if (mapSpan == null) throw new ArgumentNullException(nameof(mapSpan));
        }
    }
}
