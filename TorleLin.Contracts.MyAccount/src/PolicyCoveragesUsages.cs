/*
 * Returned by GetCoveragesUsages for one policy: identity and status, past roadside losses by
 * date, contact details and vehicles.
 */
using System.Collections.Generic;
using System;

namespace TorleLin.Contracts.MyAccount
{   
    public class PolicyCoveragesUsages
    {
        public string PolicyNumber { get; set; }
        public string Symbol { get; set; }
        /// <summary>
        /// Non-nullable, so an unset date is DateTime.MinValue rather than null.
        /// </summary>
        public DateTime EffectiveDate { get; set; }
        public string Status { get; set; }
        
        public List<RoadsideLoss> RoadsideLoss { get; set; }
        public InsuredContactDetails InsuredContactDetails { get; set; }
        public PolicyholderContactDetails PolicyholderContactDetails { get; set; }
        public List<DriverContactDetail> DriverContactDetails { get; set; }
        public List<VehicleInfo> Vehicles { get; set; }
    }
    
    /// <summary>
    /// A loss entry holds only its date.
    /// </summary>
    public class RoadsideLoss
    {
        public DateTime LossDate { get; set; }
    }
}
