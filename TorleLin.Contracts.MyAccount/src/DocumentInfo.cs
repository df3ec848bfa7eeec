/*
 * Document list entry with two identifiers, a string Key and an int ID, a CreateDate kept beside
 * its preformatted DisplayDate, the owning policy or account number and a billing-document flag.
 */
using System;

namespace TorleLin.Contracts.MyAccount
{
    public class DocumentInfo
    {
        public string Name { get; set; }
        public string Key { get; set; }
        public int ID { get; set; }
        public DateTime CreateDate { get; set; }
        public string DisplayDate { get; set; }
        public string PolicyAccountNumber { get; set; }
        public bool IsBillingDocument { get; set; }
    }
}
