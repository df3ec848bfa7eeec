/*
 * Backs the confirmation page shown after a successful submit. The constructor sets
 * UserJustSubmitted on the shared detail, and the gallery copies that flag when it is built.
 * ViewCommand opens the gallery modally inside its own navigation page and passes null
 * requirements and a null category, which puts the gallery in read-only mode listing every
 * photographed type. OkCommand replaces the application's main page with a new MainTabbed, which
 * drops the whole inspection navigation stack.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.UI;
using TorleLin.Views;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class InspectionSubmittedViewModel : BaseViewModel
    {
        private DiyInspectionDetail _diyDetail;
        private PhotoTypesCategories _photoTypesCategories;

        private ICommand _viewCommand;
        private ICommand _okCommand;

        public ICommand ViewCommand
        {
            get { return _viewCommand; }
            private set
            {
                if (Equals(_viewCommand, value)) return;
                _viewCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand OkCommand
        {
            get { return _okCommand; }
            private set
            {
                if (Equals(_okCommand, value)) return;
                _okCommand = value;
                OnPropertyChanged();
            }
        }

        public InspectionSubmittedViewModel(INavigation navigation, DiyInspectionDetail detail, PhotoTypesCategories photoTypeCategories) : base(navigation)
        {

            IsBusy = false;
            PageDefaultTitle = "DIY Inspection".ToUpper();
            _diyDetail = detail;
            _photoTypesCategories = photoTypeCategories;
            ViewCommand = new Command(async () => await ViewCommandClicked());
            OkCommand = new Command(async () => await OkCommandClicked());

            // Set on the same detail object that the landing page passed in.
            _diyDetail.UserJustSubmitted = true;
        }

        private async Task ViewCommandClicked()
        {
            IsBusy = true;

            try
            {
                await _navigation.PushModalAsync(new NavigationPage(new InspectionPhotoGalleryPage(_diyDetail, _photoTypesCategories, null, null))); 

            }
            catch (Exception e)
            {
                await HandlePageError(default(AppMessages), e);

            }
            finally
            {
                IsBusy = false;

            }
        }

        private async Task OkCommandClicked()
        {
            App.Current.MainPage = new MainTabbed(); 

        }
    }
}
