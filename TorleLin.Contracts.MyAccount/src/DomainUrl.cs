/*
 * URL tagged with a UrlType, stored as one entry of AppSelectOptions.DomainUrls.
 */
using System;

namespace TorleLin.Contracts.MyAccount
{
    public class DomainUrl
    {
        public string Url { get; set; }
        public UrlType Type { get; set; }
    }
}
