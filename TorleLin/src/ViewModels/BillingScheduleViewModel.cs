/*
 * Exposes a billing schedule to its page as heading text, a service-charge message and an
 * ObservableCollection of schedule items. Everything is copied once from the BillingSchedule
 * passed to the constructor. Nothing in this class changes those values later.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class BillingScheduleViewModel : BaseViewModel
    {
        /// <summary>
        /// Only BuildBillingSchedule reads this field, so it must be assigned before that call.
        /// </summary>
        BillingSchedule _billingSchedule;

        private List<BillingScheduleItem> _billingScheduleList;
        public List<BillingScheduleItem> BillingScheduleList
        {
            get => _billingScheduleList;
            private set
            {
                if (Equals(_billingScheduleList, value)) { return; }
                _billingScheduleList = value;
                OnPropertyChanged();
            }
        }

        private string _headingInfo;
        /// <summary>
        /// The comparison is ordinal, so a value that differs only in letter case still counts as a
        /// change and raises PropertyChanged.
        /// </summary>
        public string HeadingInfo
        {
            get => _headingInfo;
            private set
            {
                if (string.Equals(_headingInfo, value, StringComparison.Ordinal)) { return; }
                _headingInfo = value;
                OnPropertyChanged();
            }
        }

        private string _serviceChargeMessage;
        public string ServiceChargeMessage
        {
            get => _serviceChargeMessage;
            private set
            {
                if (string.Equals(_serviceChargeMessage, value, StringComparison.Ordinal)) { return; }
                _serviceChargeMessage = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<BillingScheduleItem> _billingScheduleItemCollection;
        public ObservableCollection<BillingScheduleItem> BillingScheduleItemCollection
        {
            get => _billingScheduleItemCollection;
            private set
            {
                if (Equals(_billingScheduleItemCollection, value)) { return; }
                _billingScheduleItemCollection = value;
                OnPropertyChanged();
            }
        }

        public BillingScheduleViewModel(INavigation navigation, BillingSchedule billingSchedule)
                : base(navigation)
        {
            IsBusy = false;

            _billingSchedule = billingSchedule;
            // Exceptions here are not caught, such as those from a null schedule or null Items, so
            // they propagate out of the constructor.
            BuildBillingSchedule();

            PageDefaultTitle = "Billing schedule".ToUpper();
        }

        #region Helpers

        private void BuildBillingSchedule()
        {
            HeadingInfo = _billingSchedule.HeadingInfo;
            ServiceChargeMessage = _billingSchedule.ServiceChargeMessage;

            // Keeps at most the first 12 items, in their given order. A schedule of 20 items shows
            // items 1 to 12, and a schedule of 5 shows all 5.
            BillingScheduleItemCollection = new ObservableCollection<BillingScheduleItem>(_billingSchedule.Items.Take(12));
        }

        #endregion
    }
}
