/*
 * Builds the roadside vehicle list through SetVehicles, which the constructor does not call.
 * SetVehicles reads the policy summary and keeps the roadside-eligible policies, only the given
 * one when a number was passed. It loads each policy's ID card and looks up any open roadside
 * request for each vehicle. The result is one flat list for the page. ItemSelected then opens the
 * web page for an open request or the landing page otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount;
using TorleLin.Models;
using TorleLin.Views;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    /// <summary>
    /// Lists the vehicles of the roadside-eligible policies (or of the one policy given); a vehicle
    /// with a roadside request still open is offered to resume.
    /// </summary>
    public class VehicleSelectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Null or empty means no filter, so every eligible policy is listed.
        /// </summary>
        private readonly string _policyNumber;
        private List<VehicleData> _vehicleList;
        private bool _showVehicles;

        public List<VehicleData> VehicleList
        {
            get => _vehicleList;
            set { _vehicleList = value; OnPropertyChanged(); }
        }

        public bool ShowVehicles
        {
            get => _showVehicles;
            set { _showVehicles = value; OnPropertyChanged(); }
        }

        public string IntroText { get; } = "Select the vehicle that needs assistance.";
        public string NoVehicleText { get; } = "Vehicle not listed? Call";
        public string RoadsideNumber { get; }
        public ICommand RoadsideTapped { get; }

        public VehicleSelectionViewModel(INavigation navigation, string policyNumber) : base(navigation)
        {
            IsBusy = false;
            PageDefaultTitle = "Roadside Assistance".ToUpper();
            _policyNumber = policyNumber;
            // Read once at construction; RoadsideTapped dials this stored number.
            RoadsideNumber = GetDomainPhone(PhoneType.RoadsideAssistance).Phone;
            RoadsideTapped = new Command(() => CallPhoneNumber(RoadsideNumber));
        }

        public async Task SetVehicles()
        {
            IsBusy = true;
            try
            {
                var vehicles = new List<VehicleData>();
                // With policies A and B both eligible, a null number keeps both, "B" keeps only B,
                // and the number of an ineligible policy keeps none.
                var policies = (await AccountProvider.GetPolicyAccountSummary())
                    .Where(x => x.IsRoadsideEligiblePolicy && (string.IsNullOrEmpty(_policyNumber) || x.Number == _policyNumber));
                foreach (var policy in policies)
                {
                    var idCard = await AccountProvider.GetIdCardData(policy.Number);
                    // A null ID card or a null vehicle list adds nothing for that policy.
                    foreach (var vehicle in idCard?.Vehicles ?? new List<Vehicle>())
                    {
                        // The lookups are awaited one vehicle at a time, so a policy with three
                        // vehicles makes three lookups in sequence.
                        var existing = await AccountProvider.GetExistingRoadsideData(policy.Number, vehicle.Vin);
                        vehicles.Add(new VehicleData
                        {
                            PolicyNumber = policy.Number,
                            Vin = vehicle.Vin,
                            NcicMake = vehicle.NcicMake,
                            VehicleModel = vehicle.VehicleModel,
                            YearMake = vehicle.YearMake,
                            UnitNumber = vehicle.UnitNumber,
                            ExistingRoadsideData = existing,
                            DisplayResume = existing != null
                        });
                    }
                }
                // Assigned even when empty, so a reload always replaces the earlier list.
                VehicleList = vehicles;
                ShowVehicles = vehicles.Any();
            }
            catch (Exception ex)
            {
                // On failure, VehicleList keeps its earlier value.
                await RoadsideErrorClickCall(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// A request in progress resumes on its web page; otherwise the vehicle's landing page opens.
        /// </summary>
        public async Task ItemSelected(VehicleData vehicleData)
        {
            // The policy number is recorded with each selection.
            TrackEvent("Roadside Vehicle Selected", vehicleData.PolicyNumber);
            if (vehicleData.DisplayResume)
                await _navigation.PushAsync(new RoadsideWeb(vehicleData.ExistingRoadsideData));
            else
                await _navigation.PushAsync(new RoadsideLanding(vehicleData));
        }
    }
}
