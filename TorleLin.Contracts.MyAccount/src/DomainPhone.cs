/*
 * Phone number tagged with a PhoneType, stored as one entry of AppSelectOptions.DomainPhones.
 */
using System;

namespace TorleLin.Contracts.MyAccount
{
    public class DomainPhone
    {
        public string Phone { get; set; }
        public PhoneType Type { get; set; }
    }
}
