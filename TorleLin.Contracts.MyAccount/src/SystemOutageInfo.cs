/*
 * Outage notices, each pairing message text with a SupportingSystem value.
 */
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public class SystemOutageInfo
    {
        public List<OutageInfo> SystemOutages { get; set; }
    }

    public class OutageInfo
    {
        public string MessageText { get; set; }
        public SupportingSystem System { get; set; }
    }
}
