/*
 * Drives a proof-of-insurance card screen. The constructor only stores the card data and the
 * account summary. PopulateFields must be called afterwards: it copies that data into bindable
 * properties and creates the three commands, and until then every command property is null. Each
 * property setter does nothing when the value is unchanged and otherwise raises a change
 * notification. The PDF command downloads the card through the proof-of-insurance service and
 * opens the saved file. The wallet command fetches a pass from AccountProvider and hands its zip
 * data to the platform file operations. Both close the modal before opening anything, and both
 * report exceptions through HandlePageError.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using TorleLin.Helpers;
using TorleLin.Contracts.MyAccount;
using TorleLin.Data.MyAccount;
using Xamarin.Forms;
using TorleLin.UI;

namespace TorleLin.ViewModels
{
    public class InsuranceCardViewModel : BaseViewModel
    {
        /// <summary>
        /// Source of every displayed card field; PopulateFields reads it without a null check, so
        /// it must be non-null before that call.
        /// </summary>
        private readonly IdCardData _idCardData;
        private readonly IProofOfInsuranceService _proofOfInsuranceService;
        /// <summary>
        /// May be null; PopulateFields then leaves both button visibility flags false, and the
        /// command handlers need its Number to build requests.
        /// </summary>
        private readonly PolicyAccountSummary _policyAccountSummary;

        private bool _isCachedVersion;
        public bool IsCachedVersion
        {
            get => _isCachedVersion;
            set
            {
                // Returning early on an unchanged value avoids a needless PropertyChanged event
                // and binding refresh; every setter below follows the same pattern.
                if(_isCachedVersion == value) return;
                _isCachedVersion = value;
                OnPropertyChanged();
            }
        }

        private string _companyNameText;
        public string CompanyNameText
        {
            get => _companyNameText;
            set
            {
                if(string.Equals(_companyNameText, value)) return;
                _companyNameText = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<string> _insureds;
        public ObservableCollection<string> Insureds
        {
            get => _insureds;
            set
            {
                // ObservableCollection does not override Equals, so this compares references and a
                // new collection with identical items still raises a notification.
                if(Equals(_insureds, value)) return;
                _insureds = value;
                OnPropertyChanged();
            }
        }

        private string _insuredsLabel;
        public string InsuredsLabel
        {
            get => _insuredsLabel;
            set
            {
                if(string.Equals(_insuredsLabel, value)) return;
                _insuredsLabel = value;
                OnPropertyChanged();
            }
        }

        private string _stateText;
        public string StateText
        {
            get => _stateText;
            set
            {
                if(string.Equals(_stateText, value)) return;
                _stateText = value;
                OnPropertyChanged();
            }
        }

        private string _policyNumberText;
        public string PolicyNumberText
        {
            get => _policyNumberText;
            set
            {
                if(string.Equals(_policyNumberText, value)) return;
                _policyNumberText = value;
                OnPropertyChanged();
            }
        }

        private string _policyEffectiveDateText;
        public string PolicyEffectiveDateText
        {
            get => _policyEffectiveDateText;
            set
            {
                if(string.Equals(_policyEffectiveDateText, value)) return;
                _policyEffectiveDateText = value;
                OnPropertyChanged();
            }
        }

        private string _policyExpirationDateText;
        public string PolicyExpirationDateText
        {
            get => _policyExpirationDateText;
            set
            {
                if(string.Equals(_policyExpirationDateText, value)) return;
                _policyExpirationDateText = value;
                OnPropertyChanged();
            }
        }

        private string _naicCodeText;
        public string NaicCodeText
        {
            get => _naicCodeText;
            set
            {
                if(string.Equals(_naicCodeText, value)) return;
                _naicCodeText = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<Vehicle> _vehiclesCollection;
        public ObservableCollection<Vehicle> VehiclesCollection
        {
            get => _vehiclesCollection;
            set
            {
                if(Equals(_vehiclesCollection, value)) return;
                _vehiclesCollection = value;
                OnPropertyChanged();
            }
        }

        private string _disclaimerText;
        public string DisclaimerText
        {
            get => _disclaimerText;
            set
            {
                if(string.Equals(_disclaimerText, value)) return;
                _disclaimerText = value;
                OnPropertyChanged();
            }
        }

        private string _lastUpdated;
        public string LastUpdated
        {
            get => _lastUpdated;
            set
            {
                if(string.Equals(_lastUpdated, value)) return;
                _lastUpdated = value;
                OnPropertyChanged();
            }
        }

        private bool _shouldGeneratePdfVisible;
        public bool ShouldGeneratePdfVisible
        {
            get => _shouldGeneratePdfVisible;
            set
            {
                if(_shouldGeneratePdfVisible == value) return;
                _shouldGeneratePdfVisible = value;
                OnPropertyChanged();
            }
        }

        private bool _shouldAddToWalletVisible;
        public bool ShouldAddToWalletVisible
        {
            get => _shouldAddToWalletVisible;
            set
            {
                if(_shouldAddToWalletVisible == value) return;
                _shouldAddToWalletVisible = value;
                OnPropertyChanged();
            }
        }

        private ICommand _pdfClicked;
        public ICommand PdfClicked
        {
            get => _pdfClicked;
            // The private setter means only this class, in PopulateFields, can assign the command.
            private set
            {
                if(Equals(_pdfClicked, value)) return;
                _pdfClicked = value;
                OnPropertyChanged();
            }
        }

        private ICommand _addToWalletClicked;
        public ICommand AddToWalletClicked
        {
            get => _addToWalletClicked;
            private set
            {
                if(Equals(_addToWalletClicked, value)) return;
                _addToWalletClicked = value;
                OnPropertyChanged();
            }
        }

        private ICommand _closeClicked;
        public ICommand CloseClicked
        {
            get => _closeClicked;
            private set
            {
                if(Equals(_closeClicked, value)) return;
                _closeClicked = value;
                OnPropertyChanged();
            }
        }

        public InsuranceCardViewModel(INavigation navigation, IdCardData idCardData, PolicyAccountSummary policyAccountSummary) : base(navigation)
        {
            // The service is built over the base class's AccountProvider, so it shares that
            // provider with the wallet handler.
            _proofOfInsuranceService = new ProofOfInsuranceService(AccountProvider);
            _idCardData = idCardData;
            _policyAccountSummary = policyAccountSummary;
        }

        /// <summary>
        /// Calling this again rebuilds Insureds and VehiclesCollection as new instances and creates
        /// new command objects, so bound views are notified even when the data is the same.
        /// </summary>
        public void PopulateFields()
        {
            IsBusy = false;

            PageDefaultTitle = "Proof of Insurance".ToUpper();
            CompanyNameText = _idCardData.CompanyName;
            var cultureInfo = CultureInfo.CurrentCulture;
            // Names are lowercased first because ToTitleCase leaves all-uppercase words unchanged,
            // e.g. "ABC DEF" becomes "Abc Def" only after ToLower. The first name is always added,
            // so CustomerName1 must not be null.
            Insureds = new ObservableCollection<string> { cultureInfo.TextInfo.ToTitleCase(_idCardData.CustomerName1.ToLower(cultureInfo))};
            if (!string.IsNullOrEmpty(_idCardData.CustomerName2))
            {
                Insureds.Add(cultureInfo.TextInfo.ToTitleCase(_idCardData.CustomerName2.ToLower(cultureInfo)));
            }
            // With one insured the label reads "Insured"; with a second non-empty name it reads
            // "Insureds".
            InsuredsLabel = $"Insured{(Insureds.Count > 1 ? "s" : "")}";

            StateText = _idCardData.CustomerState;
            PolicyNumberText = _idCardData.PolicyNumber;
            // Invariant culture keeps English month abbreviations whatever the device language,
            // and the dd pattern pads day 5 to "05", giving e.g. "Mar 05, ..." for a day in March.
            PolicyEffectiveDateText = _idCardData.PolicyEffectiveDate.ToString("MMM dd, yyyy", CultureInfo.InvariantCulture);
            PolicyExpirationDateText = _idCardData.PolicyExpirationDate.ToString("MMM dd, yyyy", CultureInfo.InvariantCulture);
            NaicCodeText = _idCardData.Naiccode;
            // The collection copies the items, so later changes to it leave the source list
            // untouched; a null Vehicles list throws here.
            VehiclesCollection = new ObservableCollection<Vehicle>(_idCardData.Vehicles);
            DisclaimerText = _idCardData.IDCardDisclaimer;

            LastUpdated = $"Last updated {_idCardData.LastUpdated.ToString("MMM dd, yyyy", CultureInfo.InvariantCulture)}";

            // Without an account summary both buttons stay hidden, which keeps the handlers that
            // read the policy number from being reachable through visible buttons.
            if(_policyAccountSummary != null)
            {
                ShouldGeneratePdfVisible = _policyAccountSummary.PolicyDetail.ViewIDCardVisible;
                // Wallet visibility depends only on the platform's IFileOperations implementation,
                // not on any policy field.
                ShouldAddToWalletVisible = DependencyService.Get<IFileOperations>().HasWalletCapabilities();
            }

            // Close only pops the modal and resets no state.
            CloseClicked = new Command(async () =>
            {
                await _navigation.PopModalAsync();
            });

            PdfClicked = new Command(OnPrintedPdfClicked);
            AddToWalletClicked = new Command(OnAddToWalletClicked);
        }

        /// <summary>
        /// This is async void because it is the Command's action, so no caller can observe its
        /// exceptions; the catch below is the only place they are handled.
        /// </summary>
        private async void OnPrintedPdfClicked()
        {
            IsBusy = true;

            try
            {
                TrackEvent("ID card PDF Clicked", _policyAccountSummary.Number);

                LoadProofOfInsuranceToDeviceResult result =
                    await _proofOfInsuranceService.LoadProofOfInsuranceToDevice(_policyAccountSummary.Number);

                // Busy is cleared before the error dialogs or navigation so the loader doesn't
                // cover them; finally clears it again when an exception skips this line.
                IsBusy = false;

                switch (result)
                {
                    case LoadProofOfInsuranceToDeviceResult.Failure:
                        // Failure carries no exception, so null is passed and HandlePageError
                        // shows its generic handling.
                        HandlePageError((Exception)null);
                        break;
                    case LoadProofOfInsuranceToDeviceResult.NotFound:
                        await HandlePageError(TorleLin.UI.AppMessages.NoIdCardFound, null);
                        break;    
                    // Any result other than Failure or NotFound counts as success: the modal is
                    // closed, then the file the service names for this policy number is opened.
                    default:
                        //Popping modal here to avoid user action that may crash the app when showing loader
                        await _navigation.PopModalAsync(true);
                        await DependencyService.Get<IFileOperations>().OpenFile(_proofOfInsuranceService.GetPolicyIdCardFileName(_policyAccountSummary.Number));
                        break;
                }
            }
            catch(Exception ex)
            {
                HandlePageError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnAddToWalletClicked()
        {
            IsBusy = true;
            // The policy number is used for tracking, the pass request and the file name alike.
            TrackEvent("Add To Wallet Clicked", _policyAccountSummary.Number);

            try
            {
                var policyId = _policyAccountSummary.Number;
                var appleIdCardPass = await AccountProvider.GetApplePass(policyId);
                // The name follows the policy number, e.g. policy 123 gives "IdCard_123.pkpass";
                // the extension tells the platform the data is a pass.
                var idCardFileName = "IdCard_" + policyId + ".pkpass";


                //Popping modal here to avoid user action that may crash the app when showing loader
                await _navigation.PopModalAsync(true);

                // Busy is cleared after the modal is gone and before the platform opens the pass,
                // so no loader remains while it is shown.
                IsBusy = false;

                //Open Pass File
                DependencyService.Get<IFileOperations>().OpenPassFile(idCardFileName, appleIdCardPass.ZipData);
            }
            catch(Exception ex)
            {
                HandlePageError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
