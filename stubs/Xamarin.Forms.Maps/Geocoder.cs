// Stand-in for the Xamarin.Forms.Maps package: the geocoder, resolving addresses from a table the device stand-in supplies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
    public class Geocoder
    {
        // Hook set by the device stand-in: the addresses (e.g. ZIP codes, cities) the device can
        // resolve, matched ignoring case and surrounding spaces. An address not in it resolves to nothing.
        public static Dictionary<string, Position> Table { get; set; } = new Dictionary<string, Position>(StringComparer.OrdinalIgnoreCase);

        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            var key = (address ?? "").Trim();
            var found = Table.Where(e => string.Equals(e.Key.Trim(), key, StringComparison.OrdinalIgnoreCase)).Select(e => e.Value).ToList();
            return Task.FromResult<IEnumerable<Position>>(found);
        }
    }
}
