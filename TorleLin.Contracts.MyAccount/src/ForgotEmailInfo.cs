/*
 * Identity details for recovering an email address: name, policy number, zip code and a single
 * DateTime BirthEffectiveDate.
 */
using System;

namespace TorleLin.Contracts.MyAccount
{
    public class ForgotEmailInfo
    {
        public string Name { get; set; }
        public string PolicyNumber { get; set; }
        public DateTime BirthEffectiveDate { get; set; }
        public string ZipCode { get; set; }
    }
}
