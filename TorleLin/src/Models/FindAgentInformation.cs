using System.Collections.Generic;

namespace TorleLin.Models
{
    /// <summary>
    /// Query of the agency locator; zero means unset (see FindAgentService).
    /// </summary>
    public class FindAgentInformationRequest
    {
        public string search;
        public int zip, page;
        public double zipLat, zipLng, userLat, userLng, centerLat, centerLng, neLat, neLng, swLat, swLng;
    }

    /// <summary>
    /// One page of agency locator results, nearest first.
    /// </summary>
    public class FindAgentInformationResponse
    {
        public bool MoreResultsAvailable { get; set; }
        public List<LocationInformation> Locations { get; set; }
    }
}
