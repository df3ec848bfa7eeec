/*
 * Roadside link for one policy and vehicle, returned by the roadside lookups and passed back to
 * ClearRoadside. All four properties are serialized data members.
 */
using System;
using System.Runtime.Serialization;

namespace TorleLin.Contracts.MyAccount
{   
    [DataContract]
    public class RoadsideData
    {
        [DataMember]
        public string RoadsideUrl { get; set; }

        [DataMember]
        public string PolicyNumber { get; set; }

        [DataMember]
        public string Vin { get; set; }
        
        /// <summary>
        /// Non-nullable, so an unset expiry is DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime TokenExpirationDateTime { get; set; }
    }
}
