/*
 * Chooses one of three roadside assistance layouts and runs the digital roadside request. The
 * constructor fills the texts and images, then sets the three visibility flags from
 * AppSelectOptions.RoadsideClickToCallOnly and from whether vehicle data was passed.
 * RoadsideCommand can ask for a device position, fetches a roadside URL for the vehicle's policy
 * number and VIN, and then opens that URL in the browser or pushes an in-app page; an empty result
 * or any error goes to RoadsideErrorClickCall. FireUsagesPopup is public and is not called in this
 * class; when the vehicle's roadside uses are no longer eligible it switches to the no-coverage
 * call layout.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TorleLin.Views;
using Xamarin.Forms;

using TorleLin.UI;
using TorleLin.Models;
using TorleLin.Contracts.MyAccount;
using TorleLin.Helpers;

namespace TorleLin.ViewModels
{
    /// <summary>
    /// Decides which roadside layout to show. Exactly one of the three visibility flags ends up
    /// true: call-only mode, full digital request when vehicle data is present, or the no-coverage
    /// call layout otherwise.
    /// </summary>
    public class RoadsideLandingViewModel : BaseViewModel
    {
        /// <summary>
        /// Only the constructor and FireUsagesPopup write these visibility flags, and
        /// FireUsagesPopup can only clear this one.
        /// </summary>
        private bool _roadsideDetailVisible;
        public bool RoadsideDetailVisible
        {
            get { return _roadsideDetailVisible; }
            set
            {
                if (_roadsideDetailVisible == value) return;
                _roadsideDetailVisible = value;
                OnPropertyChanged(nameof(RoadsideDetailVisible));
            }
        }

        /// <summary>
        /// This flag is true from the start when no vehicle data is given, and FireUsagesPopup can
        /// turn it on later when the uses run out.
        /// </summary>
        private bool _clickToCallNoCoverageVisible;
        public bool ClickToCallNoCoverageVisible
        {
            get
            {
                return _clickToCallNoCoverageVisible;
            }
            set
            {
                if (_clickToCallNoCoverageVisible == value) return;
                _clickToCallNoCoverageVisible = value;
                OnPropertyChanged(nameof(ClickToCallNoCoverageVisible));
            }
        }

        /// <summary>
        /// Only the call-only branch of the constructor sets this true, and no later code changes
        /// it.
        /// </summary>
        private bool _clickToCallVisible;
        public bool ClickToCallVisible
        {
            get
            {
                return _clickToCallVisible;
            }
            set
            {
                if (_clickToCallVisible == value) return;
                _clickToCallVisible = value;
                OnPropertyChanged(nameof(ClickToCallVisible));
            }
        }

        private string  _roadsideButtonText;
        public string RoadsideButtonText
        {
            get
            {
                return _roadsideButtonText;
            }
            set
            {
                if (String.Equals(_roadsideButtonText, value, StringComparison.Ordinal)) return;
                _roadsideButtonText = value; OnPropertyChanged(nameof(RoadsideButtonText));
            }
        }

        /// <summary>
        /// Holds either a plain label or, in the digital layout, a label that includes the roadside
        /// phone number; FireUsagesPopup puts back the plain label.
        /// </summary>
        private string _callRoadsideButtonText;
        public string CallRoadsideButtonText
        {
            get
            {
                return _callRoadsideButtonText;
            }
            set
            {
                if (String.Equals(_callRoadsideButtonText, value, StringComparison.Ordinal)) return;
                _callRoadsideButtonText = value; OnPropertyChanged(nameof(CallRoadsideButtonText));
            }
        }

        /// <summary>
        /// Equals here is object.Equals, which compares references unless VehicleData overrides it.
        /// OnRoadsideCommandClicked and FireUsagesPopup read PolicyNumber and Vin from this
        /// property.
        /// </summary>
        private VehicleData _vehicleData;
        public VehicleData VehicleData
        {
            get
            {
                return _vehicleData;
            }
            set
            {
                if (Equals(_vehicleData, value)) return;
                _vehicleData = value;
                OnPropertyChanged(nameof(VehicleData));
            }
        }

        /// <summary>
        /// Both commands are get-only and assigned once in the constructor, so they need no change
        /// notification.
        /// </summary>
        public Command RoadsideCommand { get; }
        public Command CallRoadsideCommand { get; }

        /// <summary>
        /// The constructor gives all three image properties the same file name. Each layout has its
        /// own property, so one can change without affecting the others.
        /// </summary>
        private string _roadsideBackgroundImage;
        public string RoadsideBackgroundImage
        {
            get
            {
                return _roadsideBackgroundImage;
            }
            set
            {
                if (String.Equals(_roadsideBackgroundImage, value, StringComparison.Ordinal)) return;
                _roadsideBackgroundImage = value; OnPropertyChanged(nameof(RoadsideBackgroundImage));
            }
        }

        private string _roadsideClickCallImage;
        public string RoadsideClickCallImage
        {
            get
            {
                return _roadsideClickCallImage;
            }
            set
            {
                if (String.Equals(_roadsideClickCallImage, value, StringComparison.Ordinal)) return;
                _roadsideClickCallImage = value; OnPropertyChanged(nameof(RoadsideClickCallImage));
            }
        }

        private string _noCoverageHeaderText;
        public string NoCoverageHeaderText
        {
            get
            {
                return _noCoverageHeaderText;
            }
            set
            {
                if (String.Equals(_noCoverageHeaderText, value, StringComparison.Ordinal)) return;
                _noCoverageHeaderText = value; OnPropertyChanged(nameof(NoCoverageHeaderText));
            }
        }

        /// <summary>
        /// No other text changes after construction: FireUsagesPopup replaces this body text with
        /// the usages-exceeded wording.
        /// </summary>
        private string _noCoverageBodyText;
        public string NoCoverageBodyText
        {
            get
            {
                return _noCoverageBodyText;
            }
            set
            {
                if (String.Equals(_noCoverageBodyText, value, StringComparison.Ordinal)) return;
                _noCoverageBodyText = value; OnPropertyChanged(nameof(NoCoverageBodyText));
            }
        }

        private string _onlineHeaderText;
        public string OnlineHeaderText
        {
            get
            {
                return _onlineHeaderText;
            }
            set
            {
                if (String.Equals(_onlineHeaderText, value, StringComparison.Ordinal)) return;
                _onlineHeaderText = value; OnPropertyChanged(nameof(OnlineHeaderText));
            }
        }

        private string _onlineBodyText;
        public string OnlineBodyText
        {
            get
            {
                return _onlineBodyText;
            }
            set
            {
                if (String.Equals(_onlineBodyText, value, StringComparison.Ordinal)) return;
                _onlineBodyText = value; OnPropertyChanged(nameof(OnlineBodyText));
            }
        }

        private string _clickCallHeaderText;
        public string ClickCallHeaderText
        {
            get
            {
                return _clickCallHeaderText;
            }
            set
            {
                if (String.Equals(_clickCallHeaderText, value, StringComparison.Ordinal)) return;
                _clickCallHeaderText = value; OnPropertyChanged(nameof(ClickCallHeaderText));
            }
        }

        private string _clickCallBodyText;
        public string ClickCallBodyText
        {
            get
            {
                return _clickCallBodyText;
            }
            set
            {
                if (String.Equals(_clickCallBodyText, value, StringComparison.Ordinal)) return;
                _clickCallBodyText = value; OnPropertyChanged(nameof(ClickCallBodyText));
            }
        }


        private string _noCoverageBackgroundImage;
        public string NoCoverageBackgroundImage
        {
            get
            {
                return _noCoverageBackgroundImage;
            }
            set
            {
                if (String.Equals(_noCoverageBackgroundImage, value, StringComparison.Ordinal)) return;
                _noCoverageBackgroundImage = value; OnPropertyChanged(nameof(NoCoverageBackgroundImage));
            }
        }

        /// <summary>
        /// vehicleData may be null; it decides between the digital request layout and the
        /// no-coverage layout.
        /// </summary>
        public RoadsideLandingViewModel(INavigation navigation, VehicleData vehicleData = null) : base(navigation)
        {
            IsBusy           = false;
            PageDefaultTitle = "Roadside Assistance".ToUpper();

            // The branches below read the VehicleData property rather than the parameter, so the
            // value is stored first.
            VehicleData = vehicleData;

            // The async lambda lets the command run the Task-returning handler, whose try block
            // covers the request itself.
            RoadsideCommand     = new Command(async () => await OnRoadsideCommandClicked());
            CallRoadsideCommand = new Command(OnCallRoadsideCommandClicked);

            RoadsideButtonText = "Get Roadside Assistance";
            RoadsideBackgroundImage = "roadside_nocoverage.png";
            NoCoverageBackgroundImage = "roadside_nocoverage.png";
            RoadsideClickCallImage    = "roadside_nocoverage.png";

            NoCoverageHeaderText = "WE'RE HERE FOR YOU 24/7";
            OnlineHeaderText = "WE'RE HERE FOR YOU 24/7";
            ClickCallHeaderText = "WE'RE HERE FOR YOU 24/7";

            NoCoverageBodyText  = "We're sorry but you do not have Roadside Assistance coverage. We're happy to help, but you'll need to pay out-of-pocket for this service at a discounted rate.";
            OnlineBodyText  = "We can help with a flat tire, engine problems, locked out, out of fuel, and more. Check your policy for coverage. We're happy to offer assistance even if you don't have Roadside Assistance coverage, but you'll pay upfront and out-of-pocket at a discounted rate.";
            ClickCallBodyText = "We can help with a flat tire, engine problems, locked out, out of fuel, and more. Check your policy for coverage. We're happy to offer assistance even if you don't have Roadside Assistance coverage, but you'll pay upfront and out-of-pocket at a discounted rate.";

            // Call-only mode wins over vehicle data, and FireUsagesPopup also returns early in
            // this mode, so no usage check can change the layout.
            if (AppSelectOptions.RoadsideClickToCallOnly)
            {
                // This branch returns before the vehicle data check, so in call-only mode the
                // phone number is never read into the button text.
                CallRoadsideButtonText          = "Call Roadside Assistance";
                ClickToCallNoCoverageVisible    = false;
                RoadsideDetailVisible           = false;
                ClickToCallVisible              = true;
                return;
            }

            // Only null is tested. A VehicleData with an empty PolicyNumber or Vin still selects
            // the digital layout, and the request then fails later.
            if (VehicleData != null)
            {
                // The phone number is read once here, so the button text keeps whatever number was
                // current when the page was built.
                CallRoadsideButtonText          = $"Prefer to call? {GetDomainPhone(PhoneType.RoadsideAssistance).Phone}";
                // Every branch assigns all three flags, so the value one branch sets can never be
                // left over alongside another.
                RoadsideDetailVisible           = true;
                ClickToCallNoCoverageVisible    = false;
                ClickToCallVisible              = false;
            }
            else
            {
                // This branch does not call GetDomainPhone, so the label carries no number.
                CallRoadsideButtonText          = "Call Roadside Assistance";
                ClickToCallNoCoverageVisible    = true;
                RoadsideDetailVisible           = false;
                ClickToCallVisible              = false;
            }
        }

        private void OnCallRoadsideCommandClicked()
        {
            try
            {
                TrackEvent("Call Roadside Clicked on Roadside Screen");
                // The number is looked up again at tap time rather than reused from the label
                // built in the constructor.
                CallPhoneNumber(GetDomainPhone(PhoneType.RoadsideAssistance).Phone);
            }
            catch (Exception ex)
            {
                // The dial runs synchronously, so its errors are reported here rather than passed
                // to the call fallback used by the digital request.
                HandlePageError(ex);
            }
        }

        private async Task OnRoadsideCommandClicked()
        {
            // In impersonation mode the request is blocked before any location or network call.
            if (IsReadOnly)
            {
                // This path returns before IsBusy is set, so the busy state is left unchanged.
                await DisplayAlertAsync("Message", "All data is read-only while impersonating users.", "Ok");
                return;
            }

            // IsBusy is set again at several steps below, and the finally block clears it on every
            // path, including the call fallback.
            IsBusy = true;
            try
            {
                // checkLocaitonPermission
                const int locationRequestTime = 10000;
                // A position is only requested when location permission is granted; otherwise the
                // request goes on without it. The position result is not used here.
                if (await DeviceHelper.CheckSetLocationPermissionStatus())
                {
                    IsBusy = true;
                    // The position call is awaited, so a slow position lookup delays the roadside
                    // fetch that follows.
                    await DeviceHelper.CurrentPosition(locationRequestTime);
                }

                // VehicleData is assumed non-null here; when it is null the NullReferenceException
                // falls to the catch, which offers the call fallback.
                TrackEvent("Roadside Assistance Full Digital Clicked", VehicleData.PolicyNumber);
                IsBusy = true;
                // The policy number and VIN come from the same VehicleData object that chose the
                // digital layout in the constructor.
                var roadsideResult = await AccountProvider.GetRoadsideData(policyNumber: VehicleData.PolicyNumber, vin: VehicleData.Vin);
                IsBusy = true;
                if (roadsideResult != null && !string.IsNullOrEmpty(roadsideResult.RoadsideUrl))
                {
                    // GlobalInstance returns a shared service instance; if the service is null,
                    // the GetOsVersion call below throws into the catch and takes the call
                    // fallback.
                    var iFileService = DependencyService.Get<IFileOperations>(DependencyFetchTarget.GlobalInstance);
                    // lollipop = android os version 21
                    if (iFileService.GetOsVersion() < 21 && Device.RuntimePlatform == Device.Android)
                    {
                        // GetOsVersion is checked first in the condition, so it runs on every
                        // platform, not only on Android. On this path the user sees an alert, the
                        // system browser opens, and this page stays on the stack.
                        await DisplayAlertAsync("Roadside Assistance", "We will continue your roadside assistance request in your browser window.", "OK");
                        Device.OpenUri(new Uri(roadsideResult.RoadsideUrl));
                    }
                    else
                    {
                        // The in-app page receives the whole result, because RoadsideWebViewModel
                        // reads both RoadsideUrl and PolicyNumber from it.
                        await _navigation.PushAsync(new RoadsideWeb(roadsideResult));
                    }
                }
                else
                {
                    // A missing result or an empty URL takes the same call fallback as an
                    // exception.
                    await RoadsideErrorClickCall();
                }
            }
            catch (Exception ex)
            {
                // The exception is passed on here, while the empty-result path calls the same
                // fallback with no argument.
                await RoadsideErrorClickCall(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks coverage usages and, when this vehicle's roadside uses are used up, switches the
        /// page to the no-coverage call layout and alerts the user.
        /// </summary>
        public async Task FireUsagesPopup()
        {
            // Returning before IsBusy is set means the call-only layout can never be replaced by
            // the usages check.
            if (AppSelectOptions.RoadsideClickToCallOnly)
            {
                return;
            }

            IsBusy = true;
            try
            {
                // VehicleData is not checked for null; a null throws into the catch below and the
                // page offers the call fallback.
                PolicyCoveragesUsages usagesResult = await AccountProvider.GetCoveragesUsages(VehicleData.PolicyNumber);
                // A null usages result changes nothing and shows no alert.
                if (usagesResult != null)
                {
                    // The vehicle is matched by exact VIN; with no match vehicleInfo is null, and
                    // HasRoadsideCoverage receives that null.
                    var vehicleInfo = usagesResult.Vehicles.FirstOrDefault(x => x.Vin == VehicleData.Vin);

                    // For example, if coverage passes and Roadside.Eligible is false, the alert is
                    // shown and the layout switches; if Eligible is true, or the coverage check
                    // fails, the current layout stays.
                    if (HasRoadsideCoverage(vehicleInfo))
                    {
                        // Eligible is only checked when a Roadside entry exists; without one the
                        // layout is left as it was.
                        if (vehicleInfo.Roadside != null && !vehicleInfo.Roadside.Eligible)
                        {
                            // The alert is awaited before the flags change, so the layout switches
                            // only after the alert call completes.
                            await DisplayAlertAsync("Roadside usages exceeded for this term", "We're happy to help, but you'll need to pay out-of-pocket at a discounted rate.", "OK");
                            // Swaps the no-coverage text from "no coverage" to "usages exceeded"
                            // before that layout is made visible.
                            NoCoverageBodyText = "We're sorry but you have exceeded your Roadside Assistance coverage usages. We're happy to help, but you'll need to pay out-of-pocket for this service at a discounted rate.";
                            CallRoadsideButtonText = "Call Roadside Assistance";
                            // This matches the flag combination of the constructor's no-vehicle
                            // branch, so the view shows the no-coverage layout with the replaced
                            // body text.
                            ClickToCallNoCoverageVisible = true;
                            RoadsideDetailVisible        = false;
                            ClickToCallVisible           = false;
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                // A failure here offers the call fallback but leaves the visibility flags
                // unchanged, so the layout chosen earlier stays visible.
                await RoadsideErrorClickCall(ex);
            }
            finally
            {
                // This also runs after the alert path and after the null-result path.
                IsBusy = false;
            }
        }
    }
}
