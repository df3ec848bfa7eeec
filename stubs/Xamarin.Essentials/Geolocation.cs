// Stand-in for the Xamarin.Essentials package: the device's location and the permission API the app names.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy { Default, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        // Hook set by the device stand-in: the device's current fix, or null when it has none
        // (it may also throw, as the package does when location services are off).
        public static Func<Location> Current { get; set; } = () => null;

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            return Task.FromResult(Current());
        }
    }

    // The app imports this class's members (`using static`) but calls none of them; its permission
    // checks go through Plugin.Permissions.
    public static class Permissions
    {
    }
}
