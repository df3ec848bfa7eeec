/*
 * Backs a roadside-assistance web page. The constructor exposes the URL from the given
 * RoadsideData when there is one. ClearRoadsideCache records a tracking event and asks
 * AccountProvider to clear roadside state for that same data. Failures go to
 * RoadsideErrorClickCall, and IsBusy is reset in finally. HasLoaded is a bindable flag that this
 * class never sets.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

using TorleLin.UI;
using TorleLin.Contracts.MyAccount;

namespace TorleLin.ViewModels
{
    public class RoadsideWebViewModel : BaseViewModel
    {
        private RoadsideData _roadsideData;
        private string _roadsideUrl;

        public string RoadsideUrl
        {
            get
            {
                return _roadsideUrl;
            }
            set
            {
                if (String.Equals(_roadsideUrl, value, StringComparison.Ordinal)) return;
                _roadsideUrl = value; OnPropertyChanged(nameof(RoadsideUrl));
            }
        }

        private bool _hasLoaded;
        public bool HasLoaded
        {
            get
            {
                return _hasLoaded;
            }
            set
            {
                if (_hasLoaded == value) return;
                _hasLoaded = value;
                OnPropertyChanged(nameof(HasLoaded));
            }
        }

        public RoadsideWebViewModel(INavigation navigation, RoadsideData roadsideData) : base(navigation)
        {
            PageDefaultTitle = "Roadside Assistance".ToUpper();
            _roadsideData = roadsideData;
            // If the data is null or its URL is empty, RoadsideUrl stays null.
            if (_roadsideData != null && !string.IsNullOrEmpty(_roadsideData.RoadsideUrl))
            {
                RoadsideUrl = roadsideData.RoadsideUrl;
            }
        }

        public async Task ClearRoadsideCache()
        {
            IsBusy = true;
            try
            {
                // If the constructor got null data, this line throws NullReferenceException, and
                // RoadsideErrorClickCall handles it like any other failure.
                TrackEvent("Roadside Assistance Full Digital Close Clicked", _roadsideData.PolicyNumber);
                await AccountProvider.ClearRoadside(_roadsideData);
            }
            catch (Exception x)
            {
                await RoadsideErrorClickCall(x);
            }
            finally
            {
                // The busy flag is cleared whether clearing succeeded or failed.
                IsBusy = false;
            }
        }
    }
}
