/*
 * Agency display data: name, two address lines, phone, agency number and website, with
 * PhoneNumberVisible and WebsiteLinkVisible as flags set separately from the phone and website
 * values.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class AgencyView
    {
        public string Name { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string PhoneNumber { get; set; }
        public bool PhoneNumberVisible { get; set; }
        public string AgencyNumber { get; set; }
        public string WebsiteUrl { get; set; }
        public bool WebsiteLinkVisible { get; set; }
    }
}
