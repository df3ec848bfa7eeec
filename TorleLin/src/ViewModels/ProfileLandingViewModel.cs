/*
 * Backs a My Account landing page with three commands, each of which fetches the profile again
 * from AccountProvider and pushes its page. Each command sets IsBusy around the work and sends
 * failures to HandlePageError. The paperless entry starts visible, and a background task started
 * in the constructor can hide it once the profile loads. The userProfile field is shared and
 * overwritten by that task and by each command.
 */
using System;
using System.Collections.Generic;

using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;

 
namespace TorleLin.ViewModels
{
  public class ProfileLandingViewModel : BaseViewModel
  {
    UserProfile userProfile;
    public Command ProfileCommand { get; }
    public Command AlertsCommand { get; }
    public Command PaperlessCommand { get; }
    bool showPaperlessCommand;
    public bool ShowPaperlessCommand 
    { 
      get => showPaperlessCommand; 
      set
      {
        if (showPaperlessCommand == value) return;
        showPaperlessCommand = value;
        OnPropertyChanged("ShowPaperlessCommand");
      }
    }

    public ProfileLandingViewModel(INavigation navigation) : base(navigation)
    {
      IsBusy = false;
      PageDefaultTitle = "My Account".ToUpper();
      ProfileCommand = new Command(async () => await ProfileCommandClicked());
      AlertsCommand = new Command(async () =>  await AlertsCommandClicked());
      PaperlessCommand = new Command(async () => await PaperlessCommandClicked());
      ShowPaperlessCommand = true;
      // The constructor does not await this task and returns before the profile arrives. If
      // GetProfile returns null, the paperless entry stays visible.
      System.Threading.Tasks.Task.Run(  async () =>  {
        userProfile = await AccountProvider.GetProfile();
        if (userProfile != null)
        {
          // This runs after an await inside Task.Run, so the change notification is raised from a
          // thread-pool thread.
          ShowPaperlessCommand = userProfile.AllowPaperless;
        }
      });

    }

    async System.Threading.Tasks.Task PaperlessCommandClicked()
    {
      IsBusy = true;
      try
      {
        TrackEvent("Paperless Page Clicked");

        // Eligibility is checked against a freshly fetched profile, not the one the constructor
        // loaded.
        userProfile = await AccountProvider.GetProfile();
        // The account summaries are fetched before the check, so they are loaded even when the
        // ineligible alert is shown.
        List<TorleLin.Contracts.MyAccount.PolicyAccountSummary> policyAccounts = await AccountProvider.GetPolicyAccountSummary();

        if (userProfile.AllowPaperless)
          await _navigation.PushAsync(new TorleLin.Views.PaperlessSettingsPage(policyAccounts, userProfile));
        else
          await DisplayAlertAsync("My Account", "No eligible policies/accounts for paperless", "Ok");
      }
      catch (Exception ex)
      {
        await HandlePageError(TorleLin.UI.AppMessages.Error_General, ex);
      }
      finally
      {
        // The finally block clears IsBusy after navigation, the alert or an error alike.
        IsBusy = false;
      }
    }

    async System.Threading.Tasks.Task AlertsCommandClicked()
    { 
      IsBusy = true;
      try
      {
          TrackEvent("Alerts Page Clicked");
  
          userProfile = await  AccountProvider.GetProfile();
          await _navigation.PushAsync(new TorleLin.Views.AlertsPage(userProfile));
      }
      catch (Exception ex)
      {
        await HandlePageError(TorleLin.UI.AppMessages.Error_General, ex);
      }
      finally
      {
        IsBusy = false;
      }
    }
    async System.Threading.Tasks.Task ProfileCommandClicked()
    { 
      IsBusy = true;
      try
      {
          TrackEvent("Profile Page Clicked");
  
        userProfile = await  AccountProvider.GetProfile();
          await _navigation.PushAsync(new TorleLin.Views.ProfilePage(userProfile));
      }
      catch (Exception ex)
        {
            await HandlePageError(TorleLin.UI.AppMessages.Error_General, ex);
        }
        finally
        {
            IsBusy = false;
        }
    
  }
}
}
