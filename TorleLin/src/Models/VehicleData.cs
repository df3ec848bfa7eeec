/*
 * Holds one vehicle's policy and identification details for display. VinDisplay and DetailDisplay
 * are computed on every read, and null parts concatenate as empty, so a null Vin gives "VIN ".
 */
using TorleLin.Contracts.MyAccount;

namespace TorleLin.Models
{
    public class VehicleData
    {
        public string PolicyNumber { get; set; }
        public string NcicMake { get; set; }
        public string UnitNumber { get; set; }
        public string VehicleModel { get; set; }
        public string Vin { get; set; }
        public string YearMake { get; set; }
        public string VinDisplay => "VIN " + Vin;
        public string DetailDisplay => NcicMake + " " + VehicleModel;
        public RoadsideData ExistingRoadsideData { get; set; }
        public bool DisplayResume { get; set; }
    }
}
