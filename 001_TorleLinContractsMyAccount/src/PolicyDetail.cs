namespace TorleLin.Contracts.MyAccount
{
    public class InsuredContactDetails
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string HomepPhone { get; set; }
    }

    public class PolicyholderContactDetails
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string HomePhone { get; set; }
    }

    public class DriverContactDetail
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string HomePhone { get; set; }
    }
}
