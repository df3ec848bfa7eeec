/*
 * Holds the billing-history rows for one payment-history page and lets the view reorder them. The
 * constructor fills BillingHistoryList once from the BillingHistory it receives. After that, each
 * change to SortListSelection replaces the list with a sorted copy. Because the replacement is a
 * new list, PropertyChanged is raised and a bound list refreshes.
 */
using TorleLin.Contracts.MyAccount;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class BillingHistoryListViewModel: BaseViewModel
    {
        private List<BillingHistoryTable> _billingHistoryList;
        /// <summary>
        /// The comparison is by reference. Every new list built by loading or sorting raises
        /// PropertyChanged, but assigning the same instance again does not.
        /// </summary>
        public List<BillingHistoryTable> BillingHistoryList
        {
            get => _billingHistoryList;
            private set
            {
                if (Equals(_billingHistoryList, value)) { return; }
                _billingHistoryList = value;
                OnPropertyChanged();
            }
        }

        public BillingHistoryListViewModel(INavigation navigation, BillingHistory billingHistory)
            : base(navigation)
        {
            IsBusy = false;
            // The load runs synchronously and sets IsBusy true and then false again, so IsBusy
            // reads false when construction ends.
            PullBillingHistoryList(billingHistory);
            PageDefaultTitle = "Payment history".ToUpper();
        }

        /// <summary>
        /// If History is null or any step throws, the exception goes to HandlePageError and
        /// BillingHistoryList keeps its previous value, which is null on the first load.
        /// </summary>
        private void PullBillingHistoryList(BillingHistory billingHistory)
        {
            IsBusy = true;

            try
            {
                List<BillingHistoryTable> billingHistoryList = new List<BillingHistoryTable>();

                foreach (var entry in billingHistory.History)
                {
                    var billingHistoryTable = new BillingHistoryTable();

                    billingHistoryTable.TransactionDate = entry.TransactionDate;
                    billingHistoryTable.TransactionType = entry.TransactionType;
                    billingHistoryTable.PolicyNumber = entry.PolicyNumber;
                    billingHistoryTable.EffectiveOrDueDate = entry.EffectiveOrDueDate;
                    billingHistoryTable.Amount = entry.Amount;
                    billingHistoryTable.TotalDue = entry.TotalDue;
                    billingHistoryTable.MinimumDue = entry.MinimumDue;

                    billingHistoryList.Add(entry);
                }

                BillingHistoryList = billingHistoryList;
            }
            catch (Exception ex)
            {
                HandlePageError(ex);
            }

            // This line sits outside the try, but the catch takes every Exception, so it runs
            // after both success and failure.
            IsBusy = false;
        }

        private int _sortListSelection;
        /// <summary>
        /// The codes are: 0 sorts by transaction date, newest first; 1 sorts by transaction type, A
        /// to Z; 2 sorts by policy number, ascending; 3 sorts by effective or due date, latest
        /// first. Any other value is stored without re-sorting. The field starts at 0, so setting 0
        /// before any other value changes nothing and sorts nothing.
        /// </summary>
        public int SortListSelection
        {
            get => _sortListSelection;
            set
            {
                if(_sortListSelection != value)
                {
                    _sortListSelection = value;

                    OnPropertyChanged(nameof(SortListSelection));

                    // Each branch sorts the current list, so BillingHistoryList must not be null
                    // here. OrderBy on a null list throws ArgumentNullException, and this setter
                    // does not catch it.
                    if (SortListSelection == 0)
                    {
                        BillingHistoryList = BillingHistoryList.OrderByDescending(x => x.TransactionDate).ToList();
                        OnPropertyChanged("lstDocs");
                    }

                    if (SortListSelection == 1)
                    {
                        BillingHistoryList = BillingHistoryList.OrderBy(x => x.TransactionType).ToList();
                        OnPropertyChanged("lstDocs");
                    }

                    if (SortListSelection == 2)
                    {
                        BillingHistoryList = BillingHistoryList.OrderBy(x => x.PolicyNumber).ToList();
                        OnPropertyChanged("lstDocs");
                    }

                    if (SortListSelection == 3)
                    {
                        BillingHistoryList = BillingHistoryList.OrderByDescending(x => x.EffectiveOrDueDate).ToList();
                        OnPropertyChanged("lstDocs");
                    }
                }
            }
        }
    }
}
