/*
 * Drives the verification step of an EFT setup flow, showing the banking details gathered earlier
 * so the user can confirm them before authorization. The constructor only stores the policy
 * summary, EFT type, account info and verify info, and builds the commands; PopulateFields must be
 * called afterwards to copy those objects into the bindable properties. Continue sends an
 * authorize request built from the account info to AccountProvider and opens the step-three page
 * with the service's reply, while Cancel leaves the flow entirely. Every property setter raises a
 * change notification only when the new value differs from the stored one.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.Models;
using TorleLin.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorleLin.ViewModels {
  public class EftStepTwoViewModel : BaseViewModel {
    /// <summary>
    /// Set once in the constructor and read later by PopulateFields, SetView and Continue.
    /// </summary>
    private EftType _eftType;
    private PolicyAccountSummary _policyAccountSummary;
    private EftSetupAccountInfo _eftSetupAccountInfo;
    private EftSetupVerifyInfo _eftSetupVerifyInfo;
    /// <summary>
    /// Stays null until Continue runs, which then replaces it with the object returned by the
    /// service.
    /// </summary>
    private EftSetupAuthorizeInfo _eftSetupAuthorizeInfo;
    #region Properties
    string _stepNameText;
    public string StepNameText
    {
      get
      {
        return _stepNameText;
      }
      set
      {
        // Returning early on an equal value avoids a redundant PropertyChanged; string.Equals
        // treats two nulls as equal.
        if (string.Equals(_stepNameText, value))
        {
          return;
        }

        _stepNameText = value;
        OnPropertyChanged();
      }
    }
    string _name;
    public string Name {
      get {
        return _name;
      }
      set {
        if (String.Equals(_name, value)) {
          return;
        }

        _name = value;
        OnPropertyChanged();
      }
    }

    string _number;
    public string Number {
      get {
        return _number;
      }
      set {
        if (String.Equals(_number, value)) {
          return;
        }

        _number = value;
        OnPropertyChanged();
      }
    }

    string _productIcon;
    public string ProductIcon {
      get {
        return _productIcon;
      }
      set {
        if (String.Equals(_productIcon, value)) {
          return;
        }

        _productIcon = value;
        OnPropertyChanged();
      }
    }


    bool _showAccountPolicies;
    public bool ShowAccountPolicies {
      get {
        return _showAccountPolicies;
      }
      set {
        var changed = _showAccountPolicies != value;
        if (!changed) return;

        _showAccountPolicies = value;
        OnPropertyChanged();
      }
    }
    /// <summary>
    /// Equals here compares list references, so assigning the same list instance, or changing its
    /// contents in place, raises no notification.
    /// </summary>
    List<BillingAccountPolicy> _billingAccountPolicies;
    public List<BillingAccountPolicy> BillingAccountPolicies {
      get {
        return _billingAccountPolicies;
      }
      set {
        if (Equals(_billingAccountPolicies, value)) {
          return;
        }

        _billingAccountPolicies = value;
        OnPropertyChanged();
      }
    }

    Command _cancelCommand;
    public Command CancelCommand {
      get {
        return _cancelCommand;
      }
      set {
        if (Equals(_cancelCommand, value)) {
          return;
        }

        _cancelCommand = value;
        OnPropertyChanged();
      }
    }

    Command _continueCommand;
    public Command ContinueCommand {
      get {
        return _continueCommand;
      }
      set {
        if (Equals(_continueCommand, value)) {
          return;
        }

        _continueCommand = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// SetView resets this to null so the verify screen opens with no message.
    /// </summary>
    string _messages;
    public string Messages {
      get {
        return _messages;
      }
      set {
        if (String.Equals(_messages, value)) {
          return;
        }

        _messages = value;
        OnPropertyChanged();
      }
    }

    //EFT fields
    string _eftBillingMethod;

    public string EftBillingMethod {
      get {
        return _eftBillingMethod;
      }
      set {
        if (String.Equals(_eftBillingMethod, value)) {
          return;
        }

        _eftBillingMethod = value;
        OnPropertyChanged();
      }
    }

    string _eftRoutingNumber;

    public string EftRoutingNumber {
      get {
        return _eftRoutingNumber;
      }
      set {
        if (String.Equals(_eftRoutingNumber, value)) {
          return;
        }

        _eftRoutingNumber = value;
        OnPropertyChanged();
      }
    }

    string _eftAccountNumber;

    public string EftAccountNumber {
      get {
        return _eftAccountNumber;
      }
      set {
        if (String.Equals(_eftAccountNumber, value)) {
          return;
        }

        _eftAccountNumber = value;
        OnPropertyChanged();
      }
    }

    string _eftAccountType;

    public string EftAccountType {
      get {
        return _eftAccountType;
      }
      set {
        if (String.Equals(_eftAccountType, value)) {
          return;
        }

        _eftAccountType = value;
        OnPropertyChanged();
      }
    }

    string _eftWithdrawalDay;

    public string EftWithdrawalDay {
      get {
        return _eftWithdrawalDay;
      }
      set {
        if (String.Equals(_eftWithdrawalDay, value)) {
          return;
        }

        _eftWithdrawalDay = value;
        OnPropertyChanged();
      }
    }
    /// <summary>
    /// Text chosen in SetView from whether the account info marks a life policy.
    /// </summary>
    string _withdrawalDayLabel;
    public string WithdrawalDayLabel {
      get {
        return _withdrawalDayLabel;
      }
      set {
        if (String.Equals(_withdrawalDayLabel, value)) {
          return;
        }

        _withdrawalDayLabel = value;
        OnPropertyChanged();
      }
    }
    string _eftVerifyText;

    public string EftVerifyText {
      get {
        return _eftVerifyText;
      }
      set {
        if (String.Equals(_eftVerifyText, value)) {
          return;
        }

        _eftVerifyText = value;
        OnPropertyChanged();
      }
    }

    string _submitButtonText;
    public string SubmitButtonText {
      get {
        return _submitButtonText;
      }
      set {
        if (String.Equals(_submitButtonText, value)) {
          return;
        }

        _submitButtonText = value;
        OnPropertyChanged();
      }
    }
    #endregion

    /// <summary>
    /// Only stores inputs and wires commands; the bound properties stay empty until PopulateFields
    /// runs.
    /// </summary>
    public EftStepTwoViewModel(INavigation navigation, 
      PolicyAccountSummary policyAccountSummary, 
      EftType eftType,
      EftSetupAccountInfo eftSetupAccountInfo,
      EftSetupVerifyInfo eftSetupVerifyInfo) : base (navigation){
      _eftType = eftType;
      _policyAccountSummary = policyAccountSummary;
      _eftSetupAccountInfo = eftSetupAccountInfo;
      _eftSetupVerifyInfo = eftSetupVerifyInfo;
      SetPageTitle(_eftType);

      IsBusy = false;
      // Both commands wrap async methods, so Execute returns before the awaited work finishes.
      CancelCommand = new Command(async () => await Cancel());

      ContinueCommand = new Command(async () => await Continue());
    }

    /// <summary>
    /// SetView runs first so the step texts and bank fields are filled before the header
    /// properties.
    /// </summary>
    public void PopulateFields() {
      SetView();
      ProductIcon = GetProductImageName(_policyAccountSummary.ProductIcon);
      Name = _policyAccountSummary.Name;
      Number = _policyAccountSummary.Number;
      // The && short-circuits, so Any() is only evaluated when policies are marked visible; a
      // visible but empty list still gives false.
      ShowAccountPolicies = (_eftSetupAccountInfo.AccountPoliciesVisible && _eftSetupAccountInfo.AccountPolicies.Any());
      // When false, BillingAccountPolicies is not cleared and keeps whatever it held before.
      if (ShowAccountPolicies) {
        BillingAccountPolicies = _eftSetupAccountInfo.AccountPolicies;
      }
    }
    void SetView() {
      // The switch has only a default branch, so every EftType gets the same texts.
      switch (_eftType) {
        default:
          StepNameText = "Step 2 of 3: Verify";
          SubmitButtonText = "Continue";
          EftVerifyText = "Please verify banking information.";
          EftBillingMethod = "Easy Pay (EFT)";
          EftRoutingNumber = _eftSetupVerifyInfo.RoutingNumber;
          EftAccountNumber = _eftSetupVerifyInfo.AccountNumber;
          EftAccountType = _eftSetupVerifyInfo.AccountType;
          EftWithdrawalDay = _eftSetupVerifyInfo.WithdrawalDay;
          // For example, IsLifePolicy true shows "Monthly withdrawal date", otherwise "Withdrawal
          // day".
          WithdrawalDayLabel = _eftSetupAccountInfo.IsLifePolicy ? "Monthly withdrawal date" : "Withdrawal day";
          Messages = null;
          break;
      }
    }

    async Task Continue() {
      // IsBusy stays true while the request and navigation are in flight.
      IsBusy = true;
      try {
        TrackEvent("Authorize EFT Continue Clicked", _policyAccountSummary.Number);
        // The request carries only the setup ID and policy account number; the displayed bank
        // fields are not sent.
        _eftSetupAuthorizeInfo = new EftSetupAuthorizeInfo {
          SetupID = _eftSetupAccountInfo.SetupID,
          PolicyAccountNumber = _eftSetupAccountInfo.PolicyAccountNumber
        };
        // The reply overwrites the request object, and that reply is what the step-three page
        // receives along with the original account info.
        _eftSetupAuthorizeInfo = await AccountProvider.SetupAuthorizeAccountStart(_eftSetupAuthorizeInfo);
        await _navigation.PushAsync(new EftStepThreePage(_policyAccountSummary, _eftType, _eftSetupAccountInfo, _eftSetupAuthorizeInfo));
      }
      catch(Exception ex) {
        // A failure in tracking, the service call or navigation lands here, and the step-three
        // page is not pushed when the service call fails.
        HandlePageError(ex);
      }
      finally {
        // Runs on both success and error, so the busy state is always cleared.
        IsBusy = false;
      }
    }

    async Task Cancel() {
      // Pops every page above the root, discarding the whole EFT flow rather than just this step.
      await _navigation.PopToRootAsync();
    }
  }
}
