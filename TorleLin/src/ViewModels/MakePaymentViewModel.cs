/*
 * Backs a payment page that loads a given URL and can show optional payment text above it. The
 * constructor sets the page title, the URL and the text, and each property notifies bindings only
 * when its value really changes.
 */
using System;
using Xamarin.Forms;
namespace TorleLin.ViewModels
{
    public class MakePaymentViewModel : BaseViewModel
    {
        private string _makePaymentUrl;
        public string MakePaymentUrl
        {
            get
            {
                return _makePaymentUrl;
            }
            set
            {
                // An ordinal comparison skips the assignment and notification when the new string
                // matches the current one exactly, case included.
                if (string.Equals(_makePaymentUrl, value, StringComparison.Ordinal)) return;
                _makePaymentUrl = value;
                this.OnPropertyChanged("MakePaymentUrl");
            }
        }

        private string _paymentText;
        public string PaymentText
        {
            get
            {
                return _paymentText;
            }
            set
            {
                if (string.Equals(_paymentText, value, StringComparison.Ordinal)) return;
                _paymentText = value;
                this.OnPropertyChanged("PaymentText");
            }
        }

        private bool _showPaymentText;
        public bool ShowPaymentText
        {
            get
            {
                return _showPaymentText;
            }
            set
            {
                if (_showPaymentText == value) return;
                _showPaymentText = value;
                this.OnPropertyChanged("ShowPaymentText");
            }
        }



        /// <summary>
        /// urlToNavigateTo must not be null, since it is turned into a string with ToString.
        /// </summary>
        public MakePaymentViewModel(INavigation navigation, Uri urlToNavigateTo, string paymentText) : base(navigation)
        {
            PageDefaultTitle = "Make a payment".ToUpper();
            MakePaymentUrl = urlToNavigateTo.ToString();
            // With a null or empty paymentText, ShowPaymentText stays at its default of false and
            // PaymentText stays null.
            if (!string.IsNullOrEmpty(paymentText))
            {
                ShowPaymentText = true;
                PaymentText = paymentText;
            }
        }
    }
}
