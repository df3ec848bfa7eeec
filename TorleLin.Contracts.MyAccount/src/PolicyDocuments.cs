/*
 * Groups the DocumentInfo entries for one policy number.
 */
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public class PolicyDocuments
    {
        public string PolicyNumber { get; set; }
        public List<DocumentInfo> Docs { get; set; }
    }
}
