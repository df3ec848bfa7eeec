/*
 * Drives the agent search page: it loads agencies near the device when built, runs text searches,
 * and pages through the results ten at a time. Both loaders call FindAgentService and turn the
 * response into AgencyInformation items through Translate. They then replace AgencyInfoList and
 * broadcast the new list over MessagingCenter, under "AgentsResults" for the nearby load and
 * "SearchResults" for a text search. Errors on either path go through ShowError, which swaps the
 * result count for a message. Both loaders share _page, and the paging command chooses between
 * them by whether SearchText is null.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorleLin.Helpers;
using TorleLin.Models;
using TorleLin.UI;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace TorleLin.ViewModels.FindAgentViewModels
{
    /// <summary>
    /// View model for the agent search page, shaped like the repair shop one: agencies near the
    /// device on open, text or ZIP searches, ten results a page.
    /// </summary>
    public class FindAgentPageViewModel : BaseViewModel
    {
        #region Variables
        private string _searchText;
        /// <summary>
        /// The string fields back CountStart and CountEnd, which the view shows; they are text
        /// copies of the integer range fields _countstart and _countend below.
        /// </summary>
        private string _countStart;
        private string _countEnd;
        private string _agenciesResponse;
        private int _page;
        /// <summary>
        /// Integer range of the current page, 1-based and inclusive: page 1 covers 1 to 10 and page
        /// 2 covers 11 to 20.
        /// </summary>
        private int _countstart;
        private int _countend;
        private bool _errorResult;
        private bool _isVisibleShowingResults;
        private bool _isVisibleBack;
        private bool _isVisibleNext;
        private bool _showMapStack;
        private bool _isShowingUser;
        private ObservableCollection<AgencyInformation> _agencyInfoList = new ObservableCollection<AgencyInformation>();
        /// <summary>
        /// Cached device position; once set, every later nearby load reuses it and each text search
        /// is given it.
        /// </summary>
        private Position? _userPosition;
        #endregion

        #region Properties
        public string SearchText
        {
            get => _searchText;
            set
            {
                // The comparison is ordinal and case-sensitive, so an unchanged value raises no
                // PropertyChanged, but a change from "ab" to "AB" still does.
                if (string.Equals(_searchText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _searchText = value;
                OnPropertyChanged();
            }
        }

        public string CountStart
        {
            get => _countStart;
            set
            {
                if (string.Equals(_countStart, value, StringComparison.Ordinal))
                {
                    return;
                }

                _countStart = value;
                OnPropertyChanged();
            }
        }

        public string CountEnd
        {
            get => _countEnd;
            set
            {
                if (string.Equals(_countEnd, value, StringComparison.Ordinal))
                {
                    return;
                }

                _countEnd = value;
                OnPropertyChanged();
            }
        }

        public string AgenciesResponse
        {
            get => _agenciesResponse;
            set
            {
                if (string.Equals(_agenciesResponse, value, StringComparison.Ordinal))
                {
                    return;
                }

                _agenciesResponse = value;
                OnPropertyChanged();
            }
        }

        public bool ErrorResult
        {
            get => _errorResult;
            set
            {
                if (_errorResult == value)
                {
                    return;
                }

                _errorResult = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisibleShowingResults
        {
            get => _isVisibleShowingResults;
            set
            {
                if (_isVisibleShowingResults == value)
                {
                    return;
                }

                _isVisibleShowingResults = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisibleBack
        {
            get => _isVisibleBack;
            set
            {
                if (_isVisibleBack == value)
                {
                    return;
                }

                _isVisibleBack = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisibleNext
        {
            get => _isVisibleNext;
            set
            {
                if (_isVisibleNext == value)
                {
                    return;
                }

                _isVisibleNext = value;
                OnPropertyChanged();
            }
        }

        public bool ShowMapStack
        {
            get => _showMapStack;
            set
            {
                if (_showMapStack == value)
                {
                    return;
                }

                _showMapStack = value;
                OnPropertyChanged();
            }
        }

        public bool IsShowingUser
        {
            get => _isShowingUser;
            set
            {
                if (_isShowingUser == value)
                {
                    return;
                }

                _isShowingUser = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<AgencyInformation> AgencyInfoList
        {
            get => _agencyInfoList;
            set
            {
                // ObservableCollection does not override Equals, so this compares references and a
                // new collection always notifies, even when its items match.
                if (Equals(_agencyInfoList, value))
                {
                    return;
                }

                _agencyInfoList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Translate sets this only when a response has locations; an empty response leaves the
        /// previous value in place.
        /// </summary>
        public bool MoreResultsAvailable { get; set; }

        public ImageSource PhoneNumberImage { get; }

        public ImageSource DirectionsImage { get; }

        public ImageSource MonitorImage { get; }

        public ICommand SearchButtonClicked { get; }

        public ICommand BackCommand { get; }

        public ICommand NextCommand { get; }

        /// <summary>
        /// Each read of these command properties builds a new Command, so the view gets a fresh
        /// instance on every binding read.
        /// </summary>
        public Command WebsiteUrCommand
        {
            get
            {
                return new Command(OpenWebsite);
            }
        }

        public Command PhoneNumberCommand
        {
            get
            {
                return new Command(p =>
                {
                    // A null parameter does nothing. Otherwise parentheses, dashes and spaces are
                    // stripped before dialing, so "(555) 123-4567" becomes "5551234567".
                    if (p != null)
                        CallPhoneNumber(p.ToString().Replace("(", "").Replace(")", "").Replace("-", "").Replace(" ", ""));
                });
            }
        }

        public Command ShowDirectionsCommand
        {
            get
            {
                return new Command(p => DeviceHelper.OpenMapAppForAddress(p.ToString()));
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The nearby load is started without being awaited, so the constructor goes on while the
        /// location lookup and the service call run. The range is set to 1-10 and Next is shown
        /// before any result arrives.
        /// </summary>
        public FindAgentPageViewModel(INavigation navigation) : base(navigation)
        {
            IsBusy = false;
            IsVisibleNext = true;
            ShowMapStack = true;
            AgentsTriggered();
            SetPageCount();
            _page = 1;
            PhoneNumberImage = Theme.GetImage(AppImage.PhoneSmall);
            DirectionsImage = Theme.GetImage(AppImage.LocationSmall);
            MonitorImage = Theme.GetImage(AppImage.MonitorSmall);
            SearchButtonClicked = new Command(OnSearchButtonClicked);
            PageDefaultTitle = "Find an agent".ToUpper();
            BackCommand = new Command(async () => await OnPageCommandClicked(-1));
            NextCommand = new Command(async () => await OnPageCommandClicked(1));
        }
        #endregion

        #region Private Methods
        private void SetPageCount()
        {
            _countstart = 1;
            _countend = 10;
            IsVisibleBack = false;
            CountStart = $"{_countstart}";
            CountEnd = $"{_countend}";
        }

        /// <summary>
        /// Steps one page forward (+1) or back (-1), reloads it, then shifts the range by ten.
        /// </summary>
        private async Task OnPageCommandClicked(int step)
        {
            // Busy stays on through the reload and the counter update, and is cleared only at the
            // end of this method.
            IsBusy = true;
            _page += step;
            try
            {
                // Any non-null SearchText, even an empty one, reloads through the text search;
                // only a null one reloads the nearby list.
                if (SearchText != null)
                    await DoSearch(_page);
                else
                    await AgentsTriggered();
            }
            catch (Exception)
            {
                ShowError(AppMessages.Error_General);
            }
            // This is computed from the range before it shifts. Forward from page 1 (1-10): step
            // is positive, so Back shows and the range becomes 11-20. Back from page 2:
            // _countstart is 11, not above 11, so Back hides and the range returns to 1-10. Back
            // from page 3: 21 is above 11, so Back stays and the range becomes 11-20.
            IsVisibleBack = step > 0 || _countstart > 11;
            IsVisibleNext = MoreResultsAvailable;
            // The compound assignment shifts the field and the displayed text together; the shift
            // runs even when the reload threw and was caught.
            CountStart = $"{_countstart += 10 * step}";
            CountEnd = $"{_countend += 10 * step}";
            IsBusy = false;
        }

        /// <summary>
        /// Being async void, nothing awaits this handler; the try keeps exceptions from leaving it.
        /// </summary>
        private async void OnSearchButtonClicked()
        {
            ErrorResult = false;
            // A new search always starts from page 1 and the range 1-10, whatever page was
            // showing.
            _page = 1;
            SetPageCount();
            try
            {
                await DoSearch(_page);
                // Translate leaves MoreResultsAvailable unchanged on an empty response, so the Any
                // check keeps Next hidden when nothing came back.
                IsVisibleNext = MoreResultsAvailable && AgencyInfoList.Any();
            }
            catch (Exception)
            {
                ShowError(AppMessages.Error_General);
            }
            finally
            {
                IsBusy = false;
                // The map stack is shown again after both success and failure.
                ShowMapStack = true;
            }
        }

        private async Task DoSearch(int page)
        {
            // DoSearch only sets busy; each caller clears it, in its finally block or at its end.
            IsBusy = true;
            // The search text and the cached position go to the service together; _userPosition is
            // still null if no nearby load ever found one.
            var response = await new FindAgentService().GetAgents(page, SearchText, _userPosition);
            AgencyInfoList = Translate(response);
            MessagingCenter.Send<object, ObservableCollection<AgencyInformation>>(this, "SearchResults", AgencyInfoList);
            // The results line shows only for a full page of ten or more; an empty result replaces
            // it with the no-agency message.
            if (AgencyInfoList.Any())
                IsVisibleShowingResults = AgencyInfoList.Count >= 10;
            else
                ShowError(AppMessages.NoAgencyFound);
        }

        /// <summary>
        /// Loads the agencies near the device; without a position it shows the no-location message.
        /// </summary>
        private async Task AgentsTriggered()
        {
            try
            {
                IsBusy = true;
                // Permission is checked and the position fetched only while none is cached, so
                // after the first success later calls go straight to the service.
                if (_userPosition == null && await DeviceHelper.CheckSetLocationPermissionStatus())
                    _userPosition = await DeviceHelper.CurrentPosition(10000);
                // Without a position, from a refused permission or a null lookup, nothing is
                // loaded and the previous list stays.
                if (_userPosition == null)
                {
                    ShowError(AppMessages.LocationServiceUnavailable);
                    return;
                }
                IsShowingUser = true;
                IsVisibleShowingResults = true;
                AgencyInfoList = Translate(await new FindAgentService().GetAgents(_page, _userPosition, null, null));
                MessagingCenter.Send<object, ObservableCollection<AgencyInformation>>(this, "AgentsResults", AgencyInfoList);
                ErrorResult = false;
            }
            catch (Exception)
            {
                // Any exception, including one from the service call after a position was found,
                // shows the location-unavailable message.
                ShowError(AppMessages.LocationServiceUnavailable);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Shared error path: it sets the error flag, hides the results count and loads the text
        /// for the given message key. It leaves AgencyInfoList as it was.
        /// </summary>
        private void ShowError(AppMessages message)
        {
            ErrorResult = true;
            IsVisibleShowingResults = false;
            AgenciesResponse = Theme.Text.GetMessage(message);
        }

        private ObservableCollection<AgencyInformation> Translate(FindAgentInformationResponse response)
        {
            var list = new ObservableCollection<AgencyInformation>();
            // A null or empty Locations returns an empty list and skips the MoreResultsAvailable
            // update.
            if (response.Locations == null || !response.Locations.Any())
                return list;
            MoreResultsAvailable = response.MoreResultsAvailable;
            foreach (var location in response.Locations)
            {
                // Distance becomes text with a " mi" suffix, so 2.5 gives "2.5 mi". ShowDistance
                // is false only when the distance equals exactly 0.0.
                list.Add(new AgencyInformation
                {
                    Name = location.Name,
                    AddressLine1 = location.AddressLine1,
                    AddressLine2 = location.AddressLine2,
                    PhoneNumber = location.PhoneNumber,
                    WebsiteUrl = location.WebsiteUrl,
                    Latitude = location.Latitude,
                    Longitude = location.Longitude,
                    Distance = $"{location.Distance} mi",
                    ShowDistance = !location.Distance.Equals(0.0)
                });
            }
            return list;
        }
        #endregion
    }
}
