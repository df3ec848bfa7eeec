/*
 * Inspection progress record as a data contract. Every date and flag is nullable, so an unknown
 * value is null rather than false or DateTime.MinValue, and a reader must handle null for each
 * one.
 */
using System;
using System.Runtime.Serialization;

namespace TorleLin.Contracts.MyAccount
{
    [DataContract]
    public class InspectionStatus
    {
        [DataMember]
        public string InspectionId { get; set; }
        [DataMember]
        public string PolicyNumber { get; set; }
        [DataMember]
        public DateTime? InspectionCreated { get; set; }
        [DataMember]
        public DateTime? InspectionEnding { get; set; }
        [DataMember]
        public bool? IsUserSubmitted { get; set; }
        [DataMember]
        public bool? IsCompleted { get; set; }
        [DataMember]
        public DateTime? DateUserSubmitted { get; set; }
        [DataMember]
        public DateTime? DateCompleted { get; set; }
    }
}
