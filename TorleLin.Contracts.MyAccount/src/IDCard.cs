/*
 * ID card data for a policy. IdCardData is a data contract in which every property is a
 * DataMember, covering agency, company, customer name and address, policy identifiers and dates,
 * card text and a Vehicles list. Vehicle has no DataContract attribute and builds a one-line
 * Description from three of its fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorleLin.Contracts.MyAccount
{
    [DataContract]
    public class IdCardData
    {
        [DataMember]
        public string AgencyName { get; set; }
        [DataMember]
        public string AgencyPhone { get; set; }
        [DataMember]
        public string AgencyId { get; set; }
        [DataMember]
        public string CompanyName { get; set; }
        [DataMember]
        public string CustomerAddress1 { get; set; }
        [DataMember]
        public string CustomerAddress2 { get; set; }
        [DataMember]
        public string CustomerCity { get; set; }
        [DataMember]
        public string CustomerName1 { get; set; }
        [DataMember]
        public string CustomerName2 { get; set; }
        [DataMember]
        public string CustomerState { get; set; }
        [DataMember]
        public string CustomerZip { get; set; }
        [DataMember]
        public string IDCardBlurb { get; set; }
        [DataMember]
        public string IDCardDisclaimer { get; set; }
        [DataMember]
        public string MasterCompanyNumber { get; set; }
        [DataMember]
        public string Naiccode { get; set; }
        /// <summary>
        /// PolicyEffectiveDate, PolicyExpirationDate and LastUpdated are non-nullable, so an unset
        /// value reads as DateTime.MinValue rather than null.
        /// </summary>
        [DataMember]
        public DateTime PolicyEffectiveDate { get; set; }
        [DataMember]
        public DateTime PolicyExpirationDate { get; set; }
        [DataMember]
        public string PolicyModule { get; set; }
        [DataMember]
        public string PolicyNumber { get; set; }
        [DataMember]
        public string PolicySymbol { get; set; }
        [DataMember]
        public List<Vehicle> Vehicles { get; set; }
        [DataMember]
        public DateTime LastUpdated { get; set; }
    }

    public class Vehicle
    {
        public string NcicMake { get; set; }
        public string UnitNumber { get; set; }
        public string VehicleModel { get; set; }
        public string Vin { get; set; }
        public string YearMake { get; set; }

        [IgnoreDataMember]
        public string Description => $"{YearMake.Trim()} {NcicMake.Trim()} {VehicleModel.Trim()}";
    }
}
