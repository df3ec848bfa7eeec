/*
 * Backs a repair-shop finder page. It loads shops near the device's position when constructed,
 * runs text searches from a search button, and pages through results with Next and Back commands.
 * Loaded lists are sent through MessagingCenter under "RepairShopResults" or "SearchResults". The
 * paging handlers and searches share the page number, the 10-step range labels, SearchText, the
 * stored coordinates and the static MoreResultsAvailable flag. The service's response decides when
 * Next is shown.
 */
using TorleLin.FindRepairShopViewModels;
using TorleLin.Helpers;
using TorleLin.Models;
using TorleLin.Contracts.MyAccount;
using TorleLin.Data.MyAccount;
using TorleLin.UI;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace TorleLin.ViewModels.FindRepairShopViewModels
{
    /// <summary>
    /// Every bindable property setter returns early when the value is unchanged, so
    /// OnPropertyChanged fires only on a real change.
    /// </summary>
    public class FindRepairShopPageViewModel : BaseViewModel
    {
        #region Variables
        /// <summary>
        /// Next and Back run a text search whenever this is non-null, and a location search
        /// otherwise.
        /// </summary>
        private string searchText;
        private string resultsCount;
        private string countstart;
        private string countend;
        /// <summary>
        /// Page number passed to the service. It is set to 1 by ResetPaging, raised by Next and
        /// lowered by Back.
        /// </summary>
        private int _page;
        /// <summary>
        /// Numeric range behind the CountStart and CountEnd labels. It starts at 1–10 and moves by
        /// 10 per page, whatever the number of results returned.
        /// </summary>
        private int _countstart;
        private int _countend;
        private bool errorResult;
        private bool isVisibleShowingResults;
        private bool isVisibleBack;
        private bool isVisibleNext;
        private string repairShopsResponse;
        /// <summary>
        /// Initialised here so that Clear can be called on it before the first load finishes.
        /// </summary>
        private ObservableCollection<RepairShopInformation> repairShopInfoList = new ObservableCollection<RepairShopInformation>();
        private ImageSource phoneNumberImage;
        private ImageSource directionsImage;
        private ImageSource monitorImage;
        /// <summary>
        /// Static, so it is shared by every instance. Only
        /// TranslateServiceLocationsToRepairShopInformationViewModel writes it, and only for a
        /// non-empty response, so an empty response leaves the previous value in place.
        /// </summary>
        public static bool MoreResultsAvailable { get; set; }
        private double? latitude;
        private double? longitude;
        private ICommand _backCommand;
        private ICommand _nextCommand;
        private bool showMapStack;
        private bool _isShowingUser;
        private ICommand _searchButtonClicked;
        /// <summary>
        /// Holds the first position obtained, so later location searches reuse it instead of asking
        /// the device again.
        /// </summary>
        private Position? _userPosition;
        #endregion

        #region Properties
        public ObservableCollection<RepairShopInformation> RepairShopInfoList
        {
            get => repairShopInfoList;
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check:
                // assigning a new collection always raises the notification, even when its items
                // match.
                if (Equals(repairShopInfoList, value))
                {
                    return;
                }

                repairShopInfoList = value;
                OnPropertyChanged();
            }
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                if (string.Equals(searchText, value, StringComparison.Ordinal))
                {
                    return;
                }

                searchText = value;
                OnPropertyChanged();
            }
        }

        public string ResultsCount
        {
            get => resultsCount;
            set
            {
                if (string.Equals(resultsCount, value, StringComparison.Ordinal))
                {
                    return;
                }

                resultsCount = value;
                OnPropertyChanged();
            }
        }

        public string CountStart
        {
            get => countstart;
            set
            {
                if (string.Equals(countstart, value, StringComparison.Ordinal))
                {
                    return;
                }

                countstart = value;
                OnPropertyChanged();
            }
        }

        public string CountEnd
        {
            get => countend;
            set
            {
                if (string.Equals(countend, value, StringComparison.Ordinal))
                {
                    return;
                }

                countend = value;
                OnPropertyChanged();
            }
        }

        public bool ErrorResult
        {
            get => errorResult;
            set
            {
                if (errorResult == value)
                {
                    return;
                }

                errorResult = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisibleShowingResults
        {
            get => isVisibleShowingResults;
            set
            {
                if (isVisibleShowingResults == value)
                {
                    return;
                }

                isVisibleShowingResults = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisibleBack
        {
            get => isVisibleBack;
            set
            {
                if (isVisibleBack == value)
                {
                    return;
                }

                isVisibleBack = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisibleNext
        {
            get => isVisibleNext;
            set
            {
                if (isVisibleNext == value)
                {
                    return;
                }

                isVisibleNext = value;
                OnPropertyChanged();
            }
        }

        public string RepairShopsResponse
        {
            get => repairShopsResponse;
            set
            {
                if (string.Equals(repairShopsResponse, value, StringComparison.Ordinal))
                {
                    return;
                }

                repairShopsResponse = value;
                OnPropertyChanged();
            }
        }

        public ImageSource PhoneNumberImage
        {
            get => phoneNumberImage;
            set
            {
                if (Equals(phoneNumberImage, value))
                {
                    return;
                }

                phoneNumberImage = value;
                OnPropertyChanged();
            }
        }

        public ImageSource DirectionsImage
        {
            get => directionsImage;
            set
            {
                if (Equals(directionsImage, value))
                {
                    return;
                }

                directionsImage = value;
                OnPropertyChanged();
            }
        }

        public ImageSource MonitorImage
        {
            get => monitorImage;
            set
            {
                if (Equals(monitorImage, value))
                {
                    return;
                }

                monitorImage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set only after a successful location lookup. DoSearch passes it to the text search, so
        /// typed searches are anchored to the last known user position when one exists.
        /// </summary>
        public double? Latitude
        {
            get => latitude;
            set
            {
                if (Equals(latitude, value))
                {
                    return;
                }

                latitude = value;
                OnPropertyChanged();
            }
        }

        public double? Longitude
        {
            get => longitude;
            set
            {
                if (Equals(longitude, value))
                {
                    return;
                }

                longitude = value;
                OnPropertyChanged();
            }
        }

        public bool ShowMapStack
        {
            get => showMapStack;
            set
            {
                if (showMapStack == value)
                {
                    return;
                }

                showMapStack = value;
                OnPropertyChanged();
            }
        }

        public ICommand BackCommand
        {
            get => _backCommand;
            private set
            {
                if (Equals(_backCommand, value))
                {
                    return;
                }

                _backCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand NextCommand
        {
            get => _nextCommand;
            private set
            {
                if (Equals(_nextCommand, value))
                {
                    return;
                }

                _nextCommand = value;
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

        /// <summary>
        /// A new Command is built on every get.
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
                    // Strips brackets, dashes and spaces, so "(555) 123-4567" becomes
                    // "5551234567"; other characters such as dots or a leading plus are kept. A
                    // null parameter is ignored.
                    if (p == null)
                        return;
                    string phoneNumber = $"{p.ToString().Replace("(", "").Replace(")", "").Replace("-", "").Replace(" ", "")}";
                    CallPhoneNumber(phoneNumber);
                });
            }
        }

        public Command ShowDirectionsCommand
        {
            get
            {
                // The command parameter's text is handed to DeviceHelper.OpenMapAppForAddress as
                // the address to open.
                return new Command(p => DeviceHelper.OpenMapAppForAddress(p.ToString()));
            }
        }

        public ICommand SearchButtonClicked
        {
            get => _searchButtonClicked;
            private set
            {
                if (Equals(_searchButtonClicked, value))
                {
                    return;
                }

                _searchButtonClicked = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Sets the starting visibility, starts the location search, resets the range labels to
        /// 1–10 and the page to 1, then wires the commands.
        /// </summary>
        public FindRepairShopPageViewModel(INavigation navigation) : base(navigation)
        {
            IsBusy = false;
            IsVisibleNext = true;
            ShowMapStack = true;
            // The returned task is not awaited. The constructor continues once this call reaches a
            // pending await, and the rest of the load finishes later.
            RepairShopsTriggered();
            SetPageCount();
            // Until this runs, _page holds its default of 0. The location load reads _page only
            // after its position lookup has been awaited.
            ResetPaging();
            ViewCellImages();
            SearchButtonClicked = new Command(() => { OnSearchButtonClicked(); });
            PageDefaultTitle = "Find a repair shop".ToUpper();
            BackCommand = new Command(async () => { await OnBackCommandClicked(); });
            NextCommand = new Command(async () => { await OnNextCommandClicked(); });
        }

        /// <summary>
        /// Resets only the numbers and the Back button; SetPageCount is what copies them to the
        /// labels.
        /// </summary>
        private void ResetCount()
        {
            _countstart = 1;
            _countend = 10;
            IsVisibleBack = false;
        }

        private void SetPageCount()
        {
            ResetCount();
            CountStart = $"{_countstart}";
            CountEnd = $"{_countend}";
        }

        private void ResetPaging()
        {
            _page = 1;
        }

        /// <summary>
        /// Loads the next page and then moves the range forward. From labels 1–10, _page goes from
        /// 1 to 2 and the labels become 11–20. Next is hidden when the service reports no more
        /// results.
        /// </summary>
        private async Task OnNextCommandClicked()
        {
            IsBusy = true;
            // After ResetPaging the page is at least 1, and Back is only shown from the second
            // page onward, so this fetch normally runs.
            if (_page != 0)
            {
                _page++;
                if (SearchText != null)
                {
                    await PageSearch();
                }
                else
                {
                    await RepairShopsTriggered();
                }
            }
            // On a first Next the range end is still 10, so this check passes and Back appears
            // before the labels move to 11–20.
            if (_countend >= 10)
            {
                IsVisibleBack = true;
            }
            // Next is only hidden here. Back or a new search is what shows it again.
            if (!MoreResultsAvailable)
            {
                IsVisibleNext = false;
            }
            // The compound assignment inside the interpolation yields the updated value: 1 becomes
            // 11 and is shown as "11".
            CountStart = $"{_countstart += 10}";
            CountEnd = $"{_countend += 10}";
            IsBusy = false;
        }

        /// <summary>
        /// Loads the previous page and moves the range back by 10. It hides Back when returning to
        /// the first range, and shows Next again if the latest response reported more results.
        /// </summary>
        private async Task OnBackCommandClicked()
        {
            IsBusy = true;
            if (_page != 0)
            {
                _page--;
                if (SearchText != null)
                {
                    await PageSearch();
                }
                else
                {
                    await RepairShopsTriggered();
                }
            }
            // Checked before the decrement. With labels 11–20, _countstart is 11, so Back is
            // hidden and the labels then become 1–10.
            if (_countstart <= 11)
            {
                IsVisibleBack = false;
            }
            if (MoreResultsAvailable)
            {
                IsVisibleNext = true;
            }
            CountStart = $"{_countstart -= 10}";
            CountEnd = $"{_countend -= 10}";
            IsBusy = false;
        }
        private void ViewCellImages()
        {
            PhoneNumberImage = Theme.GetImage(AppImage.PhoneSmall);
            DirectionsImage = Theme.GetImage(AppImage.LocationSmall);
            MonitorImage = Theme.GetImage(AppImage.MonitorSmall);
        }
        /// <summary>
        /// Starts a fresh text search from page 1 and range 1–10. Any failure of the load is shown
        /// as the general error message. IsBusy is cleared and the map shown in every case.
        /// </summary>
        private async void OnSearchButtonClicked()
        {
            ErrorResult = false;
            ResetPaging();
            SetPageCount();
            // Clearing first empties the collection the view is currently bound to, before the
            // empty replacement is assigned and announced.
            RepairShopInfoList.Clear();
            RepairShopInfoList = new ObservableCollection<RepairShopInformation>();
            try
            {
                await DoSearch(_page);
                // The Any check is needed because an empty response does not update
                // MoreResultsAvailable, which may still be true from an earlier search.
                IsVisibleNext = MoreResultsAvailable && RepairShopInfoList.Any();
            }
            catch (Exception)
            {
                ErrorResult = true;
                IsVisibleShowingResults = false;
                RepairShopsResponse = Theme.Text.GetMessage(AppMessages.Error_General);
            }
            finally
            {
                IsBusy = false;
                ShowMapStack = true;
            }
        }

        /// <summary>
        /// Paging's text search: a failed load shows the general error, as a new search does.
        /// </summary>
        private async Task PageSearch()
        {
            // Does not clear IsBusy itself; the Next and Back handlers that call this do so after
            // it returns.
            try
            {
                await DoSearch(_page);
            }
            catch (Exception)
            {
                ErrorResult = true;
                IsVisibleShowingResults = false;
                RepairShopsResponse = Theme.Text.GetMessage(AppMessages.Error_General);
            }
        }

        /// <summary>
        /// Fetches one page of text-search results, publishes them, and sets either the results
        /// line or the "no repair shop found" message. It leaves IsBusy set, so callers must clear
        /// it.
        /// </summary>
        private async Task DoSearch(int page)
        {
            IsBusy = true;
            RepairShopInfoList.Clear();
            RepairShopInfoList = await GetRepairShopInfoList(page, SearchText, Latitude, Longitude);
            var resultsCount = RepairShopInfoList.Count;
            // Sent under "SearchResults", distinct from "RepairShopResults" used by the location
            // search, so subscribers can tell the two sources apart.
            MessagingCenter.Send<object, ObservableCollection<RepairShopInformation>>(this, "SearchResults", RepairShopInfoList);
            if (RepairShopInfoList.Any())
            {
                // The "showing results" line appears only for a full page of 10 or more, for
                // example 10 results shows it and 7 hides it.
                if (resultsCount < 10)
                {
                    IsVisibleShowingResults = false;
                }
                else
                {
                    IsVisibleShowingResults = true;
                }
            }
            else
            {
                ErrorResult = true;
                IsVisibleShowingResults = false;
                RepairShopsResponse = Theme.Text.GetMessage(AppMessages.NoRepairShopFound);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs the location search and turns its failures into messages. A cancelled task shows
        /// the location-service-unavailable text, and any other exception shows the general error.
        /// IsBusy is cleared either way.
        /// </summary>
        private async Task RepairShopsTriggered()
        {
            try
            {
                IsBusy = true;
                await FindRepairShopsFromUserLocation();
            }
            catch (TaskCanceledException)
            {
                // This catch must come before the general Exception catch, or cancellations would
                // get the general message.
                ErrorResult = true;
                IsVisibleShowingResults = false;
                RepairShopsResponse = Theme.Text.GetMessage(AppMessages.ShopLocationServiceUnavailable);
            }
            catch (Exception)
            {
                ErrorResult = true;
                IsVisibleShowingResults = false;
                RepairShopsResponse = Theme.Text.GetMessage(AppMessages.Error_General);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Looks up the user's position and loads shops around it for the current page. On success
        /// it stores the coordinates for later text searches. Without a position it shows the
        /// location-service-unavailable message.
        /// </summary>
        private async Task FindRepairShopsFromUserLocation()
        {
            IsBusy = true;
            var userPosition = await GetUserPosition();
            if (userPosition != null)
            {
                IsShowingUser = true;
                // Set to true regardless of how many shops come back, unlike DoSearch, which
                // depends on the count.
                IsVisibleShowingResults = true;
                RepairShopInfoList.Clear();
                RepairShopInfoList = await GetRepairShopInfoList(_page, userPosition.Value);
                // Stored after the fetch, so text searches made later include these coordinates.
                Latitude = userPosition.Value.Latitude;
                Longitude = userPosition.Value.Longitude;
                MessagingCenter.Send<object, ObservableCollection<RepairShopInformation>>(this, "RepairShopResults", RepairShopInfoList);
                // Cleared on any response from the service, including an empty one.
                ErrorResult = false;
            }
            else
            {
                ErrorResult = true;
                IsVisibleShowingResults = false;
                RepairShopsResponse = Theme.Text.GetMessage(AppMessages.ShopLocationServiceUnavailable);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Returns the stored position if one exists. Otherwise it asks the device, but only when
        /// location permission is granted. A denied permission returns null without storing
        /// anything, so the next call checks again.
        /// </summary>
        private async Task<Position?> GetUserPosition()
        {
            try
            {
                if (_userPosition != null)
                {
                    return _userPosition.Value;
                }
                if (await DeviceHelper.CheckSetLocationPermissionStatus())
                {
                    Position? position = await DeviceHelper.CurrentPosition(10000);
                    _userPosition = position;
                }
            }
            catch
            {
                // Any exception from the permission check or the lookup is caught here, and null
                // is returned because nothing was stored.
                ErrorResult = true;
                RepairShopsResponse = Theme.Text.GetMessage(AppMessages.ShopLocationServiceUnavailable);
            }
            return _userPosition;
        }

        /// <summary>
        /// Text search. Coordinates are sent only when both are present; if either is null, the
        /// service gets no position.
        /// </summary>
        private static async Task<ObservableCollection<RepairShopInformation>> GetRepairShopInfoList(int page, string searchText, double? latitude, double? longitude)
        {
            FindRepairShopInformationResponse locationsResult = null;
            if (latitude.HasValue && longitude.HasValue)
            {
                locationsResult = await new FindRepairShopService().GetRepairShops(page, searchText, new Position(latitude.Value, longitude.Value));
            }
            else
            {
                locationsResult = await new FindRepairShopService().GetRepairShops(page, searchText, null);
            }
            return TranslateServiceLocationsToRepairShopInformationViewModel(locationsResult);
        }

        /// <summary>
        /// Location search. The shown caller passes only the page and the user position, so the map
        /// centre and span stay null.
        /// </summary>
        private static async Task<ObservableCollection<RepairShopInformation>> GetRepairShopInfoList(int page, Position? userPosition, Position? mapCenterPosition = null, MapSpan mapSpan = null)
        {
            var locationsResult = await new FindRepairShopService().GetRepairShops(page, userPosition, mapCenterPosition, mapSpan);
            return TranslateServiceLocationsToRepairShopInformationViewModel(locationsResult);
        }

        /// <summary>
        /// Copies each service location into a RepairShopInformation for the list. The distance is
        /// formatted as text, so 2.5 becomes "2.5 mi". ShowDistance is false only when the distance
        /// is exactly 0.0.
        /// </summary>
        public static ObservableCollection<RepairShopInformation> TranslateServiceLocationsToRepairShopInformationViewModel(FindRepairShopInformationResponse locationsResult)
        {
            var factoryRecords = new ObservableCollection<RepairShopInformation>();

            // An empty or null list returns early, before MoreResultsAvailable is updated.
            if (locationsResult.Locations == null || !locationsResult.Locations.Any())
            {
                return factoryRecords;
            }
            MoreResultsAvailable = locationsResult.MoreResultsAvailable;
            foreach (var location in locationsResult.Locations)
            {
                RepairShopInformation shopInfoList = new RepairShopInformation()
                {
                    AddressLine1 = location.AddressLine1,
                    AddressLine2 = location.AddressLine2,
                    PhoneNumber = location.PhoneNumber,
                    WebsiteUrl = location.WebsiteUrl,
                    Name = location.Name,
                    Latitude = location.Latitude,
                    Longitude = location.Longitude,
                    Distance = $"{location.Distance} mi",
                    ShowDistance = !location.Distance.Equals(0.0)
                };
                factoryRecords.Add(shopInfoList);
            }

            return factoryRecords;
        }

        #endregion
    }
}
