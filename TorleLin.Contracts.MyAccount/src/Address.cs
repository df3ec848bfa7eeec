/*
 * Postal address model whose ToString joins the parts into one display line; Zip4 and StateCode
 * are stored but not used in that text.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class Address
    {
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
        public string Zip4 { get; set; }
        public int StateCode { get; set; }
        public string StateAbbreviation { get; set; }

        /// <summary>
        /// Builds "Line1[ Line2], City, State  Zip" with two spaces before ZipCode, and adds Line2
        /// only when it is non-empty; e.g. "1 Main St", empty Line2, "Erie", "PA", "16501" gives "1
        /// Main St, Erie, PA  16501". Null parts concatenate as empty text.
        /// </summary>
        public override string ToString()
        {
            return Line1 + (string.IsNullOrEmpty(Line2) ? "" : " " + Line2) + ", " + City + ", " + StateAbbreviation+ "  " + ZipCode;
        }
    }
}
