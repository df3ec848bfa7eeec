using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public class PaymentStartResult
        : SubmitResult
    {
        public bool PaymentAllowed { get; set; }
        public string PaymentUrl { get; set; }
        /// <summary>
        /// the vendor requires URL Encoded Form data as List of Key/Value Pairs like &1stKey=1stValue&2ndKey=2ndValue&3rdKey=3rdValue
        /// </summary>
        public string VendorPostData { get; set; }
    }
}
