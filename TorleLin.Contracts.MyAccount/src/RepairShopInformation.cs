/*
 * Plain data for one repair shop: its name, address lines, contact details, map coordinates, and a
 * distance held as text with a bool beside it.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class RepairShopInformation
    {
        public string Name { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string PhoneNumber { get; set; }
        public string WebsiteUrl { get; set; }
        public string Distance { get; set; }
        public bool ShowDistance { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
