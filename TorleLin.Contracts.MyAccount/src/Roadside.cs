/*
 * Vehicle record with an attached Roadside usage summary of Used count, Eligible flag and Limit
 * display text, plus a TowingAndLabor flag on the vehicle itself.
 */
using System;

namespace TorleLin.Contracts.MyAccount
{
    public class Roadside
    {
        /// <summary>
        /// Used is a plain int count, and nothing here bounds it against Limit, which is held as
        /// text.
        /// </summary>
        public int Used { get; set; }
        public bool Eligible { get; set; } // dervied from vehicle/amount  > 0
        public string Limit { get; set; } // display value 0=""
    }

    public class VehicleInfo {
        public string Vin { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Year { get; set; }
        public string Type { get; set; }
        public string Class { get; set; }
        public Roadside Roadside { get; set; }
        public bool TowingAndLabor { get; set; }
    }
}
