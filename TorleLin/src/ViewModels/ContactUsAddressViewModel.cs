/*
 * Supplies the mailing and payment addresses for the address section of the contact page. The
 * constructor fills every property once through PopulateAddressContactsFields. That method reads
 * the address text from AppSelectOptions and uses the base IsBrameren flag to choose the payee
 * name and the two mail flags. Each setter returns early on an unchanged value and otherwise
 * raises OnPropertyChanged with its own name. ContactUsLandingViewModel creates one instance of
 * this class as a child view model.
 */
using System;
using TorleLin.Contracts.MyAccount;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class ContactUsAddressViewModel : BaseViewModel
    {
        private string _mailingAddress;
        private string _mortgageBillPayments;
        private string _lifePayments;
        private string _ga_ky_Customers;
        private string _overnightPayments;
        private string _il_mi_Customers;
        private string _checksPayableTo;
        /// <summary>
        /// These two flags are set as opposites, so exactly one of them is true once construction
        /// is done.
        /// </summary>
        private bool _isBramerenMail;
        private bool _isIntegrityMail;
        private string _mailPaymentsTo;
        private string _corporateHeadquarters;

        public string MailingAddress
        {
            get => _mailingAddress;
            set
            {
                // string.Equals is ordinal and treats two nulls as equal, so an option value of
                // null assigned over the initial null field raises no notification.
                if (string.Equals(_mailingAddress, value))
                {
                    return;
                }

                _mailingAddress = value;
                OnPropertyChanged(nameof(MailingAddress));
            }
        }


        public string MortgageBillPayments
        {
            get => _mortgageBillPayments;
            set
            {
                if (string.Equals(_mortgageBillPayments, value))
                {
                    return;
                }

                _mortgageBillPayments = value;
                OnPropertyChanged(nameof(MortgageBillPayments));
            }
        }

        public string LifePayments
        {
            get => _lifePayments;
            set
            {
                if (string.Equals(_lifePayments, value))
                {
                    return;
                }

                _lifePayments = value;
                OnPropertyChanged(nameof(LifePayments));
            }
        }

        public string GA_KY_Customers
        {
            get => _ga_ky_Customers;
            set
            {
                if (string.Equals(_ga_ky_Customers, value))
                {
                    return;
                }

                _ga_ky_Customers = value;
                OnPropertyChanged(nameof(GA_KY_Customers));
            }
        }


        public string OvernightPayments
        {
            get => _overnightPayments;
            set
            {
                if (string.Equals(_overnightPayments, value))
                {
                    return;
                }

                _overnightPayments = value;
                OnPropertyChanged(nameof(OvernightPayments));
            }
        }

        public string IL_MI_Customers
        {
            get => _il_mi_Customers;
            set
            {
                if (string.Equals(_il_mi_Customers, value))
                {
                    return;
                }

                _il_mi_Customers = value;
                OnPropertyChanged(nameof(IL_MI_Customers));
            }
        }

        public string ChecksPayableTo
        {
            get => _checksPayableTo;
            set
            {
                if (string.Equals(_checksPayableTo, value))
                {
                    return;
                }

                _checksPayableTo = value;
                OnPropertyChanged(nameof(ChecksPayableTo));
            }
        }

        public bool IsBramerenMail
        {
            get => _isBramerenMail;
            set
            {
                if (_isBramerenMail == value)
                {
                    return;
                }

                _isBramerenMail = value;
                OnPropertyChanged(nameof(IsBramerenMail));
            }
        }

        public bool IsIntegrityMail
        {
            get => _isIntegrityMail;
            set
            {
                if (_isIntegrityMail == value)
                {
                    return;
                }

                _isIntegrityMail = value;
                OnPropertyChanged(nameof(IsIntegrityMail));
            }
        }

        public string MailPaymentsTo
        {
            get => _mailPaymentsTo;
            set
            {
                if (string.Equals(_mailPaymentsTo, value))
                {
                    return;
                }

                _mailPaymentsTo = value;
                OnPropertyChanged(nameof(MailPaymentsTo));
            }
        }

        public string CorporateHeadquarters
        {
            get => _corporateHeadquarters;
            set
            {
                if (string.Equals(_corporateHeadquarters, value))
                {
                    return;
                }

                _corporateHeadquarters = value;
                OnPropertyChanged(nameof(CorporateHeadquarters));
            }
        }


        /// <summary>
        /// Every property is filled before the constructor returns.
        /// </summary>
        public ContactUsAddressViewModel(INavigation navigation) : base(navigation)
        {
            IsBusy = false;
            PageDefaultTitle = "Contact address".ToUpper();
            PopulateAddressContactsFields();
        }

        /// <summary>
        /// Reads AppSelectOptions as they stand at construction; this private method is only called
        /// from the constructor, so later changes to the options are not picked up.
        /// </summary>
        private void PopulateAddressContactsFields()
        {
            // The payee is one of two fixed names picked by IsBrameren; it is the only text value
            // here that does not come from AppSelectOptions.
            ChecksPayableTo = IsBrameren ? "Brameren Insurance Companies" : "Fairhaven Insurance Company";
            MailingAddress = AppSelectOptions.MailingAddress;
            MortgageBillPayments = AppSelectOptions.PayByMailMortgageBilledAddress;

            LifePayments = AppSelectOptions.PayByMailLifeAddress;
            GA_KY_Customers = AppSelectOptions.PayByGaAndKyPaymentAddress;

            OvernightPayments = AppSelectOptions.PayByMailOvernightPaymentAddress;
            IL_MI_Customers = AppSelectOptions.PayByIlAndMiPaymentAddress;

            // Both flags come from the same IsBrameren read: when IsBrameren is true,
            // IsBramerenMail is true and IsIntegrityMail false, and the reverse when it is false.
            IsBramerenMail = IsBrameren;
            IsIntegrityMail = !IsBrameren;
            // MailPaymentsTo and CorporateHeadquarters come from the Integrity-named options
            // whatever IsBrameren holds; only the flags above show which set applies.
            MailPaymentsTo = AppSelectOptions.IntegrityMailPaymentsTo;

            CorporateHeadquarters = AppSelectOptions.IntegrityCorporateOffice;
        }
    }
}
