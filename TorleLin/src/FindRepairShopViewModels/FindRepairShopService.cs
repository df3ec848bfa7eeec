/*
 * Builds a query for a repair-shop lookup and fetches the results as JSON from a locator URL read
 * from the account's options. Callers search either by text, where a five-digit ZIP is first
 * geocoded to coordinates, or by map, where the visible span is turned into north-east and
 * south-west corners. GetSearchRequest fills the base request, SetUserLocation adds the user's
 * position, and GetRepairShopsFromService turns the request into a query string, downloads it and
 * deserializes the response. The class holds no fields, so each lookup builds a new request and a
 * new HttpClient.
 */
using TorleLin.Models;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace TorleLin.FindRepairShopViewModels
{
    public class FindRepairShopService
    {
        /// <summary>
        /// Text or ZIP search: GetSearchRequest handles the page and user position, and no map
        /// center or corners are sent.
        /// </summary>
        public async Task<FindRepairShopInformationResponse> GetRepairShops(int page, string searchText, Position? userPosition = null)
        {
            var requestData = await GetSearchRequest(page, searchText, userPosition);

            return await GetRepairShopsFromService(requestData);
        }

        /// <summary>
        /// Map search starts from null search text, so it never takes the ZIP path. The map center
        /// and span corners are then added on top. The center is set only when one is given, and
        /// the corners only when a span is passed.
        /// </summary>
        public async Task<FindRepairShopInformationResponse> GetRepairShops(int page, Position? userPosition, Position? mapCenterPosition = null, MapSpan mapSpan = default)
        {
            var requestData = await GetSearchRequest(page, null, userPosition);

            // A page of 0 is left out of the query.
            requestData.page = page;

            if (mapCenterPosition.HasValue)
            {
                requestData.centerLat = mapCenterPosition.Value.Latitude;
                requestData.centerLng = mapCenterPosition.Value.Longitude;
            }
            if (mapSpan != default)
            {
                var northEastRegion = CalculateBoundingNorthEast(mapSpan);
                requestData.neLat = northEastRegion.Latitude;
                requestData.neLng = northEastRegion.Longitude;

                var southWestRegion = CalculateBoundingSouthWest(mapSpan);
                requestData.swLat = southWestRegion.Latitude;
                requestData.swLng = southWestRegion.Longitude;
            }

            return await GetRepairShopsFromService(requestData);
        }

        /// <summary>
        /// Subtracts half of each span from the center and wraps longitude below -180. For example,
        /// a center longitude of -170 with a 30-degree longitude span gives -185, which is stored
        /// as 175.
        /// </summary>
        private Position CalculateBoundingSouthWest(MapSpan region)
        {
            var centerPosition = region.Center;

            double halfDistanceX = region.LatitudeDegrees / 2;
            double halfDistanceY = region.LongitudeDegrees / 2;
            double boundingLong = centerPosition.Longitude - halfDistanceY;
            double boundingLat = centerPosition.Latitude - halfDistanceX;

            if (boundingLong < -180)
            {
                boundingLong = 180 + (180 + boundingLong);
            }

            return new Position(boundingLat, boundingLong);
        }

        /// <summary>
        /// Adds half of each span to the center and wraps longitude above 180 by 360. For example,
        /// a center longitude of 170 with a 30-degree span gives 185, which is stored as -175.
        /// </summary>
        private Position CalculateBoundingNorthEast(MapSpan region)
        {
            var centerPosition = region.Center;

            double halfDistanceX = region.LatitudeDegrees / 2;
            double halfDistanceY = region.LongitudeDegrees / 2;
            double boundingLong = centerPosition.Longitude + halfDistanceY;
            double boundingLat = centerPosition.Latitude + halfDistanceX;

            if (boundingLong > 180)
            {
                boundingLong = boundingLong - 180 - 180;
            }

            return new Position(boundingLat, boundingLong);
        }

        /// <summary>
        /// The ZIP path is taken only when the text matches the ZIP pattern and also parses as an
        /// int; otherwise the raw text is sent as the search. Either way, the user position is
        /// added afterwards.
        /// </summary>
        private async Task<FindRepairShopInformationRequest> GetSearchRequest(int page, string searchText, Position? position)
        {
            int zip = 0;
            // A ZIP+4 such as "12345-6789" passes the pattern but not int.TryParse, so it is sent
            // as plain search text.
            if (IsSearchingByZip(searchText) && int.TryParse(searchText, out zip))
            {
                var requestData = await GetLocationRequest(page, zip);

                return SetUserLocation(requestData, position);
            }

            return SetUserLocation(new FindRepairShopInformationRequest
            {
                search = searchText,
                page = page
            }, position);
        }

        /// <summary>
        /// Changes and returns the same request object. With no position, the user coordinates stay
        /// 0, which later keeps them out of the query string.
        /// </summary>
        private FindRepairShopInformationRequest SetUserLocation(FindRepairShopInformationRequest request, Position? position)
        {
            if (position == null )
            {
                return request;
            }

            request.userLat = position.Value.Latitude;
            request.userLng = position.Value.Longitude;
            return request;
        }

        /// <summary>
        /// The zip is an int, so leading zeros are dropped when stored: "02134" is geocoded as
        /// "02134" but sent as 2134.
        /// The first geocoder match is used. With no match, an empty request comes back (zip 0,
        /// page 0, no search text).
        /// </summary>
        private async Task<FindRepairShopInformationRequest> GetLocationRequest(int page, int zip)
        {
            var requestData = new FindRepairShopInformationRequest();
            var possiblePositions = (await new Geocoder().GetPositionsForAddressAsync(zip.ToString("D5"))).ToList();

            if (possiblePositions.Any())
            {
                // Any() was already checked, so this always yields a real geocoder result.
                var position = possiblePositions.FirstOrDefault();

                requestData.zip = zip;
                requestData.page = page;
                requestData.zipLng = position.Longitude;
                requestData.zipLat = position.Latitude;
            }

            return requestData;
        }

        private bool IsSearchingByZip(string searchText)
        {
            // Accepts five digits or five-dash-four digits, with optional whitespace around them;
            // null or empty text never counts as a ZIP.
            return !string.IsNullOrEmpty(searchText) && Regex.IsMatch(searchText, @"^\s*(\d{5}|(\d{5}-\d{4}))\s*$");
        }

        private async Task<FindRepairShopInformationResponse> GetRepairShopsFromService(FindRepairShopInformationRequest requestData)
        {
            // The base URL is the first domain URL of type RepairShopLocator in the account's
            // select options. The query string, which already begins with "?", is appended
            // directly to it.
            var repairShopsUrl = (await (Xamarin.Forms.Application.Current as App).AccountProvider.GetSelectOptions()).DomainUrls
                                        .FirstOrDefault(x => x.Type == TorleLin.Contracts.MyAccount.UrlType.RepairShopLocator).Url +
                                         GenerateFindRepairShopsParameters(requestData);

            var responseContent = await FetchRepairShopsAsync(repairShopsUrl);

            return await Task.Factory.StartNew(() => JsonConvert.DeserializeObject<FindRepairShopInformationResponse>(responseContent));
        }

        private async Task<string> FetchRepairShopsAsync(string url)
        {
            var client = new HttpClient();
            // GetStringAsync returns the body as a string and throws HttpRequestException on a
            // non-success status, so failures surface to callers of GetRepairShops.
            return await client.GetStringAsync(url);
        }

        private string GenerateFindRepairShopsParameters(FindRepairShopInformationRequest parameters)
        {
            // search and zip are always present, as an empty string and 0 when unset. Every other
            // pair is added only when its checked value is nonzero. Decimals use the invariant
            // culture, so a decimal point is written whatever the device locale.
            string GETvariables = "?";

            GETvariables += "search=" + Uri.EscapeDataString(parameters.search ?? string.Empty);
            GETvariables += "&zip=" + parameters.zip.ToString();

            if (!parameters.zipLat.Equals(0))
            {
                GETvariables += "&zipLat=" + parameters.zipLat.ToString(CultureInfo.InvariantCulture);
                GETvariables += "&zipLng=" + parameters.zipLng.ToString(CultureInfo.InvariantCulture);
            }

            if (!parameters.userLng.Equals(0))
            {
                GETvariables += "&userLng=" + parameters.userLng.ToString(CultureInfo.InvariantCulture);
                GETvariables += "&userLat=" + parameters.userLat.ToString(CultureInfo.InvariantCulture);
            }

            if (!parameters.centerLng.Equals(0))
            {
                GETvariables += "&centerLng=" + parameters.centerLng.ToString(CultureInfo.InvariantCulture);
                GETvariables += "&centerLat=" + parameters.centerLat.ToString(CultureInfo.InvariantCulture);
            }

            // The south-west corner is sent together with the north-east one, both gated on neLng,
            // since the map overload always fills all four together.
            if (!parameters.neLng.Equals(0))
            {
                GETvariables += "&neLng=" + parameters.neLng.ToString(CultureInfo.InvariantCulture);
                GETvariables += "&neLat=" + parameters.neLat.ToString(CultureInfo.InvariantCulture);
                GETvariables += "&swLat=" + parameters.swLat.ToString(CultureInfo.InvariantCulture);
                GETvariables += "&swLng=" + parameters.swLng.ToString(CultureInfo.InvariantCulture);
            }

            // Example: page 3 with the user at latitude 10.5, longitude 20.25 and nothing else set
            // gives "?search=&zip=0&userLng=20.25&userLat=10.5&page=3".
            if (!parameters.page.Equals(0))
            {
                GETvariables += "&page=" + parameters.page.ToString();
            }

            return GETvariables;
        }
    }
}
