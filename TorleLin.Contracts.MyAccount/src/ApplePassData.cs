/*
 * Wraps one byte array of zip data as the only data-contract member, so serializers that honour
 * DataContract emit just ZipData.
 */
using System.Runtime.Serialization;

namespace TorleLin.Contracts.MyAccount
{
    [DataContract]
    public class ApplePassData
    {
        [DataMember()]
        public byte [] ZipData { get; set; }
    }
}
