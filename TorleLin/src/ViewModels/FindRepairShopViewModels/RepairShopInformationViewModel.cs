/*
 * Backs one repair shop's detail page. The constructor copies the chosen shop into a new
 * single-item collection, then loads the location and monitor icons through Theme.GetImage and
 * sets the upper-case title. Its commands are created anew on each get. The website one wraps the
 * inherited OpenWebsite, and the phone one cleans the number before calling the inherited
 * CallPhoneNumber. The directions one sends the parameter's text to
 * DeviceHelper.OpenMapAppForAddress.
 */
using TorleLin.Helpers;
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace TorleLin.ViewModels.FindRepairShopViewModels
{
    /// <summary>
    /// View model for the detail page of one chosen repair shop, exposed as a one-item collection
    /// so the same list template can show it.
    /// </summary>
    public class RepairShopInformationViewModel : BaseViewModel
    {
        #region vars
        /// <summary>
        /// Holds exactly one item once the constructor returns; the setter only reports a change
        /// when a different collection instance is assigned.
        /// </summary>
        private ObservableCollection<RepairShopInformation> shopInformation;
        private ImageSource directionsImage;
        private ImageSource monitorImage;
        #endregion

        #region properties
        public ObservableCollection<RepairShopInformation> ShopInformation
        {
            get => shopInformation;
            set
            {
                if (Equals(shopInformation, value))
                    return;
                
                shopInformation = value;
                OnPropertyChanged();
            }
        }

        public ImageSource DirectionsImage
        {
            get => directionsImage;
            set
            {
                // A reassignment that Equals reports as equal to the current image is dropped
                // without a PropertyChanged event.
                if (Equals(directionsImage, value))
                    return;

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
                    return;

                monitorImage = value;
                OnPropertyChanged();
            }
        }

        public Command WebsiteUrCommand
        {
            get
            {
                // Each read yields a new Command wrapping OpenWebsite, so no command state
                // survives between reads.
                return new Command(OpenWebsite);
            }
        }

        public Command PhoneNumberCommand
        {
            get
            {
                return new Command(p =>
                {
                    // Removes brackets, dashes and spaces before dialling; a null parameter
                    // is ignored.
                    if (p == null)
                        return;
                    // For example, "(212) 555 0100" becomes "2125550100"; only brackets, dashes
                    // and spaces are stripped.
                    string phoneNumber = $"{p.ToString().Replace("(", "").Replace(")", "").Replace("-", "").Replace(" ", "")}";
                    CallPhoneNumber(phoneNumber);
                });
            }
        }

        public Command ShowDirectionsCommand
        {
            get
            {
                // There is no null guard, so a null parameter makes p.ToString() throw inside
                // Execute.
                return new Command(p => DeviceHelper.OpenMapAppForAddress(p.ToString()));
            }
        }
        #endregion

        #region Constructors

        public RepairShopInformationViewModel(INavigation navigation, RepairShopInformation selectedRepairShop) : base(navigation)
        {
            // A null selectedRepairShop throws on its first property read inside this call, so the
            // images and title are never set.
            RepairShopInformation(selectedRepairShop);
            ViewCellImages();
            PageDefaultTitle = "Repair shop information".ToUpper();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Copies the selected shop into a new item; a null Distance becomes an empty string so the
        /// view never binds null.
        /// </summary>
        private void RepairShopInformation(RepairShopInformation selectedRepairShop)
        { 
            var factoryRecords = new ObservableCollection<RepairShopInformation>();
            // ShopInformation is briefly an empty collection before the filled one replaces it, so
            // bound views see two changes.
            ShopInformation = new ObservableCollection<RepairShopInformation>();

            // Nine properties are copied one by one onto a new object; properties not listed keep
            // their defaults.
            var ShopInfoList = new RepairShopInformation
            {
                Name = selectedRepairShop.Name,
                AddressLine1 = selectedRepairShop.AddressLine1,
                Distance = selectedRepairShop.Distance ?? "",
                ShowDistance = selectedRepairShop.ShowDistance,
                AddressLine2 = selectedRepairShop.AddressLine2,
                PhoneNumber = selectedRepairShop.PhoneNumber,
                WebsiteUrl = selectedRepairShop.WebsiteUrl,
                Latitude = selectedRepairShop.Latitude,
                Longitude = selectedRepairShop.Longitude,
            };

            factoryRecords.Add(ShopInfoList);
            // The filled collection replaces the empty one and raises the second change notice,
            // now with the single shop in it.
            ShopInformation = factoryRecords;
        }

        private void ViewCellImages()
        {
            // Both icons are set once here during construction and nothing else in this class
            // changes them.
            DirectionsImage = Theme.GetImage(AppImage.LocationSmall);
            MonitorImage = Theme.GetImage(AppImage.MonitorSmall);
        }
        #endregion
    }
}
