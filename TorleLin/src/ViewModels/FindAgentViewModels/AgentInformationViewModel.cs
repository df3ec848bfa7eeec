/*
 * Backs one agency's detail page. The constructor does three things in order: it copies the chosen
 * agency into a new one-item collection, loads the directions and monitor icons from the theme,
 * and sets an upper-case title. The three commands are rebuilt on every get and pass their binding
 * parameter on. The website and phone commands hand it to the inherited OpenWebsite and
 * CallPhoneNumber. The directions command hands it to DeviceHelper to open a map for an address
 * string.
 */
using TorleLin.Helpers;
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace TorleLin.ViewModels.FindAgentViewModels
{
    /// <summary>
    /// View model for the detail page of one chosen agency, shown as a one-item collection so the
    /// same list template can show it.
    /// </summary>
    public class AgentInformationViewModel : BaseViewModel
    {
        #region vars
        /// <summary>
        /// The collection is replaced as a whole rather than edited in place, so each new instance
        /// assigned through the setter raises a change notice.
        /// </summary>
        private ObservableCollection<AgencyInformation> agentInformation;
        private ImageSource directionsImage;
        private ImageSource monitorImage;
        #endregion

        #region properties
        public ObservableCollection<AgencyInformation> AgentInformation
        {
            get => agentInformation;
            set
            {
                // Equals on two collection instances compares references, so assigning the same
                // instance again raises no notice.
                if (Equals(agentInformation, value))
                    return;
                
                agentInformation = value;
                OnPropertyChanged();
            }
        }

        public ImageSource DirectionsImage
        {
            get => directionsImage;
            set
            {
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
                // A fresh Command is returned on each read, so a binding that reads the property
                // twice holds two different instances.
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
                    // For "+1 (800) 555-0100" the four Replace calls give "+18005550100"; the plus
                    // sign and any other characters stay.
                    string phoneNumber = $"{p.ToString().Replace("(", "").Replace(")", "").Replace("-", "").Replace(" ", "")}";
                    CallPhoneNumber(phoneNumber);
                });
            }
        }

        public Command ShowDirectionsCommand
        {
            get
            {
                // Unlike PhoneNumberCommand there is no null check, so a null parameter throws on
                // ToString before any map app opens.
                return new Command(p => DeviceHelper.OpenMapAppForAddress(p.ToString()));
            }
        }
        #endregion

        #region Constructors

        public AgentInformationViewModel(INavigation navigation, AgencyInformation selectedagency) : base(navigation)
        {
            // This runs before the images and title are set, so if it throws the page gets
            // neither.
            AgencyInformation(selectedagency);
            ViewCellImages();
            // ToUpper uses the current culture, giving "AGENCY INFORMATION" under English-language
            // cultures.
            PageDefaultTitle = "Agency information".ToUpper();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Copies the selected agency into a new item, turning a null Distance into an empty
        /// string; a null selectedagency throws.
        /// </summary>
        private void AgencyInformation(AgencyInformation selectedagency)
        { 
            var factoryRecords = new ObservableCollection<AgencyInformation>();
            // Set to an empty collection first, then replaced, so bound views get two change
            // notices.
            AgentInformation = new ObservableCollection<AgencyInformation>();

            // Only the nine listed properties are copied; any other property of AgencyInformation
            // keeps its default on the new item.
            var ShopInfoList = new AgencyInformation
            {
                Name = selectedagency.Name,
                AddressLine1 = selectedagency.AddressLine1,
                Distance = selectedagency.Distance ?? "",
                ShowDistance = selectedagency.ShowDistance,
                AddressLine2 = selectedagency.AddressLine2,
                PhoneNumber = selectedagency.PhoneNumber,
                WebsiteUrl = selectedagency.WebsiteUrl,
                Latitude = selectedagency.Latitude,
                Longitude = selectedagency.Longitude,
            };

            factoryRecords.Add(ShopInfoList);
            // The collection is assigned only after the item is added, so the second notice
            // delivers a collection that already holds one entry.
            AgentInformation = factoryRecords;
        }

        private void ViewCellImages()
        {
            DirectionsImage = Theme.GetImage(AppImage.LocationSmall);
            MonitorImage = Theme.GetImage(AppImage.MonitorSmall);
        }
        #endregion
    }
}
