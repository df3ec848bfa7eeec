using System.Collections.Generic;

namespace TorleLin.Models
{
    /// <summary>
    /// Query of the repair shop locator; zero means unset (see FindRepairShopService).
    /// </summary>
    public class FindRepairShopInformationRequest
    {
        public string search;
        public int zip, page;
        public double zipLat, zipLng, userLat, userLng, centerLat, centerLng, neLat, neLng, swLat, swLng;
    }

    /// <summary>
    /// One page of locator results, nearest first.
    /// </summary>
    public class FindRepairShopInformationResponse
    {
        public bool MoreResultsAvailable { get; set; }
        public List<LocationInformation> Locations { get; set; }
    }

    /// <summary>
    /// One place found by the agent or repair shop locator; Distance is in miles.
    /// </summary>
    public class LocationInformation
    {
        public string Name { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string PhoneNumber { get; set; }
        public string WebsiteUrl { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Distance { get; set; }
    }
}
