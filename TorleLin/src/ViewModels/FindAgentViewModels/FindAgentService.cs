/*
 * Builds agent search requests from free text, a ZIP code, the user's position or a visible map
 * region. Each request is sent as a GET query to the agency-locator URL taken from the app's
 * select options, and the JSON reply is deserialized. Both GetAgents overloads start from
 * GetSearchRequest, which geocodes a ZIP when one is given and adds the user's coordinates. The
 * map overload then adds the map center and a north-east/south-west bounding box.
 * GenerateFindAgenciesParameters turns the request into a query string and leaves out coordinate
 * pairs whose tested value is zero.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Net.Http;
using TorleLin.Models;
using TorleLin.Helpers;
using Xamarin.Forms.Maps;
using TorleLin.Data.MyAccount;

namespace TorleLin.ViewModels.FindAgentViewModels
{
    public class FindAgentService
    {
        /// <summary>
        /// Text search. When no ZIP is found and a user position is given, that position is also
        /// sent as zipLat/zipLng.
        /// </summary>
        public async Task<FindAgentInformationResponse> GetAgents(int page, string searchText, Position? userPosition = null)
        {
            var parameters = await GetSearchRequest(page, searchText, userPosition);

            var response = await GetAgentsFromService(parameters);

            return response;
        }

        /// <summary>
        /// Map search. searchText is null here, so GetSearchRequest never looks up a ZIP.
        /// </summary>
        public async Task<FindAgentInformationResponse> GetAgents(int page, Position? userPosition, Position? mapCenterPosition = null, MapSpan mapSpan = null)
        {
            var parameters = await GetSearchRequest(page, null, userPosition);
            parameters.page = page;

            if (mapCenterPosition != null)
            {
                parameters.centerLat = mapCenterPosition.Value.Latitude;
                parameters.centerLng = mapCenterPosition.Value.Longitude;
            }

            if(mapSpan != null)
            {
                // A span centered at (40, -100) that covers 2 degrees of latitude and 4 of
                // longitude gives NE (41, -98) and SW (39, -102).
                var neCoordinates = CalculateBoundingNorthEast(mapSpan);
                parameters.neLat = neCoordinates.Latitude;
                parameters.neLng = neCoordinates.Longitude;

                var swCoordinates = CalculateBoundingSouthWest(mapSpan);
                parameters.swLat = swCoordinates.Latitude;
                parameters.swLng = swCoordinates.Longitude;
            }

            var response = await GetAgentsFromService(parameters);

            return response;
        }

        /// <summary>
        /// Top-right corner: the center plus half the span on each axis. Only longitude is wrapped;
        /// latitude is not clamped.
        /// </summary>
        private Position CalculateBoundingNorthEast(MapSpan region)
        {
            var center = region.Center;
            var halfHeightDegree = region.LatitudeDegrees / 2;
            var halfWidthDegrees = region.LongitudeDegrees / 2;

            var longitude = center.Longitude + halfWidthDegrees;
            var latitude = center.Latitude + halfHeightDegree;

            // wrap around if necessary
            if (longitude > 180.0)
            {
                // Subtracting 360 brings an east edge past the antimeridian back into range, so
                // 179 + 3 = 182 becomes -178.
                longitude = longitude - 180.0 - 180.0;
            }

            return new Position(latitude, longitude);
        }

        private Position CalculateBoundingSouthWest(MapSpan region)
        {
            var center = region.Center;
            var halfHeightDegree = region.LatitudeDegrees / 2;
            var halfWidthDegrees = region.LongitudeDegrees / 2;

            var longitude = center.Longitude - halfWidthDegrees;
            var latitude = center.Latitude - halfHeightDegree;

            // wrap around if necessary
            if (longitude < -180.0)
            {
                // Adding 360 wraps a west edge past -180, so -182 becomes 178.
                longitude = 180.0 + (180.0 + longitude);
            }

            return new Position(latitude, longitude);
        }

        private async Task<FindAgentInformationRequest> GetSearchRequest(int page, string searchText, Position? position)
        {
            var zip = 0;
            
            // zip stays 0 unless the text looks like a ZIP and also parses as an int. A ZIP+4 such
            // as "12345-6789" passes the regex but fails int.TryParse, so it goes on as plain
            // search text with zip 0.
            if (IsSearchingByZip(searchText) && int.TryParse(searchText, out zip))
            {
                var requestData = await GetLocationRequest(page, zip, searchText, position);
                return SetUserLocation(requestData, searchText, page, position);
            }
            else
            {
                var requestData = await GetLocationRequest(page, zip, searchText, position);
                return SetUserLocation(requestData, searchText, page, position);
            }
        }

        /// <summary>
        /// Adds the user's coordinates when they are known; searchText and page are not read here.
        /// </summary>
        private FindAgentInformationRequest SetUserLocation(FindAgentInformationRequest request, string searchText, int page, Position? position)
        {
            if (position is null)
            {
                return request;
            }

            request.userLat = position.Value.Latitude;
            request.userLng = position.Value.Longitude;

            return request;
        }

        /// <summary>
        /// With a non-zero zip, it geocodes the ZIP and stores zip, page and the first coordinates
        /// found. With no zip but a position, that position becomes zipLat/zipLng along with search
        /// and page. With neither, only search and page are set. If geocoding finds nothing, the
        /// request stays empty, and the query carries only search= and zip=0.
        /// </summary>
        private async Task<FindAgentInformationRequest> GetLocationRequest(int page, int zip, string searchText, Position? position)
        {
            var requestData = new FindAgentInformationRequest();

            var geoCoder = new Geocoder();

            if (position != null)
            {
                if (zip != 0)
                {
                    // "D5" pads with leading zeros, so the text "02134", parsed to 2134, is
                    // geocoded as "02134" again.
                    var possibleAddresses = (await geoCoder.GetPositionsForAddressAsync(zip.ToString("D5"))).ToList();

                    if (possibleAddresses.Any())
                    {
                        var zipCoordinates = possibleAddresses.FirstOrDefault();

                        requestData.zip = zip;
                        requestData.page = page;
                        requestData.zipLng = zipCoordinates.Longitude;
                        requestData.zipLat = zipCoordinates.Latitude;
                    }
                }
                else
                {
                    var mobileLocationCoordinates = position;

                    requestData.zipLng = mobileLocationCoordinates.Value.Longitude;
                    requestData.zipLat = mobileLocationCoordinates.Value.Latitude;
                    requestData.search = searchText;
                    requestData.page = page;
                }
            }
            else
            {
                if (zip != 0)
                {
                    var possibleAddresses = (await geoCoder.GetPositionsForAddressAsync(zip.ToString("D5"))).ToList();

                    if (possibleAddresses.Any())
                    {
                        var zipCoordinates = possibleAddresses.FirstOrDefault();

                        requestData.zip = zip;
                        requestData.page = page;
                        requestData.zipLng = zipCoordinates.Longitude;
                        requestData.zipLat = zipCoordinates.Latitude;
                    }
                }
                else
                {
                    if (Xamarin.Forms.DependencyService.Get<ICompanyService>().IsBrameren())
                    {
                        requestData.search = searchText;
                        requestData.page = page;
                    }
                    else
                    {
                        requestData.search = searchText;
                        requestData.page = page;
                    }
                }
            }

            return requestData;
        }

        /// <summary>
        /// Accepts a 5-digit ZIP or a ZIP+4, with optional surrounding whitespace, such as " 12345
        /// " or "12345-6789".
        /// </summary>
        private bool IsSearchingByZip(string searchText)
        {
            return (!string.IsNullOrEmpty(searchText) && Regex.IsMatch(searchText, @"^\s*(\d{5}|(\d{5}-\d{4}))\s*$"));
        }

        /// <summary>
        /// Requires Application.Current to be App. Picks the domain URL whose type is AgencyLocator
        /// and appends the generated query string to it.
        /// </summary>
        private async Task<FindAgentInformationResponse> GetAgentsFromService(FindAgentInformationRequest requestData)
        {
            var options = await (Xamarin.Forms.Application.Current as App).AccountProvider.GetSelectOptions();
            var baseUrl = options.DomainUrls.FirstOrDefault(x => x.Type == TorleLin.Contracts.MyAccount.UrlType.AgencyLocator);

            var url = $"{baseUrl.Url}{GenerateFindAgenciesParameters(requestData)}";

            var result = await FetchAgenciesAsync(url);

            return await Task.Factory.StartNew(() => JsonConvert.DeserializeObject<FindAgentInformationResponse>(result));
        }


        /// <summary>
        /// Reads and writes the mode on the current App instance; the service itself keeps no
        /// fields.
        /// </summary>
        public EnvironmentMode EnvironmentMode
        {
            set => (Xamarin.Forms.Application.Current as App).EnvironmentMode = value;
            get => (Xamarin.Forms.Application.Current as App).EnvironmentMode;
        }

        /// <summary>
        /// Creates a new HttpClient on each call. GetStringAsync throws HttpRequestException on a
        /// non-success status code.
        /// </summary>
        private async Task<string> FetchAgenciesAsync(string url)
        {
            HttpClient httpClient = new HttpClient();
            var httpResult = await httpClient.GetStringAsync(url);
            return httpResult;
        }

        /// <summary>
        /// search and zip are always written; each coordinate group and page are added only when
        /// their tested value is non-zero. Search "Main St" with zip 0 and page 2 gives
        /// "?search=Main%20St&amp;zip=0&amp;page=2".
        /// </summary>
        private static string GenerateFindAgenciesParameters(FindAgentInformationRequest parameters)
        {
            var result = "?";

            result += "search=" + Uri.EscapeDataString(parameters.search ?? string.Empty);

            result += "&zip=" + parameters.zip.ToString();

            // A value of exactly 0 counts as unset, so the whole pair is dropped.
            if(!parameters.zipLat.Equals(0))
            {
                // Invariant culture keeps a dot as the decimal separator whatever the device
                // locale.
                result += "&zipLat=" + parameters.zipLat.ToString(CultureInfo.InvariantCulture);
                result += "&zipLng=" + parameters.zipLng.ToString(CultureInfo.InvariantCulture);
            }

            if (!parameters.userLng.Equals(0))
            {
                result += "&userLng=" + parameters.userLng.ToString(CultureInfo.InvariantCulture);
                result += "&userLat=" + parameters.userLat.ToString(CultureInfo.InvariantCulture);
            }

            if (!parameters.centerLng.Equals(0))
            {
                result += "&centerLng=" + parameters.centerLng.ToString(CultureInfo.InvariantCulture);
                result += "&centerLat=" + parameters.centerLat.ToString(CultureInfo.InvariantCulture);
            }

            // neLng alone decides whether all four bounding values are sent.
            if (!parameters.neLng.Equals(0))
            {
                result += "&neLng=" + parameters.neLng.ToString(CultureInfo.InvariantCulture);
                result += "&neLat=" + parameters.neLat.ToString(CultureInfo.InvariantCulture);
                result += "&swLat=" + parameters.swLat.ToString(CultureInfo.InvariantCulture);
                result += "&swLng=" + parameters.swLng.ToString(CultureInfo.InvariantCulture);
            }

            if (!parameters.page.Equals(0))
            {
                result += "&page=" + parameters.page.ToString();
            }

            return result;
        }
    }
}
