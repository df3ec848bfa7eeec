/*
 * Drives the DIY inspection landing screen, which splits the inspection's photo types into an
 * exterior group and an interior group and shows the progress of each. The constructor only stores
 * the inspection detail and the photo type catalogue, so both requirement groups stay null until
 * PopulatePage or UpdateDIYDetailFromCache runs BuildRequirements. One of those two must therefore
 * run before anything reads ExteriorRequirements or InteriorRequirements. BuildRequirements then
 * derives the submit button visibility, tile images and text colours from the two groups.
 * Selecting a group pushes a category list page for that group, and the submit command posts the
 * inspection and opens a modal confirmation page on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount; 
using TorleLin.Contracts.MyAccount.Inspections; 
using TorleLin.UI;
using TorleLin.Models;
using TorleLin.Views;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class InspectionLandingViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as the detail passed to the constructor. UpdateDIYDetailFromCache replaces it
        /// with the result of GetInspection, and every later rebuild, submit and navigation uses
        /// that replacement.
        /// </summary>
        private DiyInspectionDetail _diyDetail;
        private PhotoTypesCategories _photoTypesCategories; 
        private PhotoRequirements _exteriorRequirments;
        private PhotoRequirements _interiorRequirements;
        private string _exteriorImageSource;
        private string _interiorImageSource;
        private bool _showSubmitButton;
        private string _exteriorTextColor;
        private string _interiorTextColor;
        private ICommand _submitCommand;

        /// <summary>
        /// Null until BuildRequirements runs, and each rebuild assigns a freshly built instance.
        /// Title is set after assignment, on the object already stored here.
        /// </summary>
        public PhotoRequirements ExteriorRequirements
        {
            get { return _exteriorRequirments; }
            set
            {
                if (Equals(_exteriorRequirments, value)) return;
                _exteriorRequirments = value;
                OnPropertyChanged();
            }
        }

        public PhotoRequirements InteriorRequirements
        {
            get { return _interiorRequirements; }
            set
            {
                if (Equals(_interiorRequirements, value)) return;
                _interiorRequirements = value;
                OnPropertyChanged();
            }
        }

        public string ExteriorImageSource
        {
            get { return _exteriorImageSource; }
            set
            {
                // Ordinal comparison means only an exact change of the file name raises a
                // notification.
                if (string.Equals(_exteriorImageSource, value, StringComparison.Ordinal))
                    return;
                _exteriorImageSource = value;
                OnPropertyChanged();
            }
        }

        public string InteriorImageSource
        {
            get { return _interiorImageSource; }
            set
            {
                if (string.Equals(_interiorImageSource, value, StringComparison.Ordinal))
                   return;
                _interiorImageSource = value;
                OnPropertyChanged();
            }
        }

        public bool ShowSubmitButton
        {
            get { return _showSubmitButton; }
            set
            {
                // Lets IsAllowedToSubmit be run on every rebuild without raising a notification
                // when the answer is unchanged.
                if (_showSubmitButton == value)
                    return;
                _showSubmitButton = value;
                OnPropertyChanged();
            }
        }

        public string ExteriorTextColor
        {
            get { return _exteriorTextColor; }
            set
            {
                if (string.Equals(_exteriorTextColor, value, StringComparison.Ordinal))
                    return;
                _exteriorTextColor = value;
                OnPropertyChanged();
            }
        }

        public string InteriorTextColor
        {
            get { return _interiorTextColor; }
            set
            {
                if (string.Equals(_interiorTextColor, value, StringComparison.Ordinal))
                   return;
                _interiorTextColor = value;
                OnPropertyChanged();
            }
        }

        public ICommand SubmitCommand
        {
            get { return _submitCommand; }
            private set
            {
                if (Equals(_submitCommand, value)) return;
                _submitCommand = value;
                OnPropertyChanged();
            }
        }

        public InspectionLandingViewModel(INavigation navigation, DiyInspectionDetail detail, PhotoTypesCategories photoTypeCategories) : base(navigation)
        {
            IsBusy = false;
            
            PageDefaultTitle = "DIY Inspection".ToUpper();
            
            _diyDetail = detail;
            _photoTypesCategories = photoTypeCategories;

            // The async lambda is wrapped as a plain action, so the command does not wait for the
            // submit to finish. SubmitCommandClicked therefore catches its own errors and clears
            // IsBusy itself.
            SubmitCommand = new Command(async () => await SubmitCommandClicked());

            // White matches the not-complete colour that BuildRequirements uses, so the text looks
            // the same before and after the first rebuild of an unfinished inspection.
            ExteriorTextColor = "White";
            InteriorTextColor = "White";
        }

        /// <summary>
        /// True only when both groups have no photos remaining, the user has started, and no
        /// submission time is recorded. For example, exterior remaining 0 and interior remaining 1
        /// gives false, and so does 0 and 0 with a submission time already set.
        /// </summary>
        private bool IsAllowedToSubmit()
        {
            if (ExteriorRequirements.PhotoRemaining == 0 && InteriorRequirements.PhotoRemaining == 0)
            {
                if (_diyDetail.HasUserStarted == true && _diyDetail.DateTimeUserSubmittedPhotos == null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends the inspection and reacts to the outcome. IsBusy is set before anything else and
        /// cleared in finally on every path, including the early return for a null result.
        /// </summary>
        private async Task SubmitCommandClicked()
        {
            IsBusy = true;           

            try
            {

                // The analytics event is sent before the submit call, so it is recorded even when
                // the submit fails or throws.
                var dict = new Dictionary<string, string>();
                dict.Add("inspectionId", _diyDetail.InspectionId.ToString());
                dict.Add("policyNumber", _diyDetail.PolicyNumber);
                this.TrackEvent("DIY Inspection Submit", dict);

                SubmitResult result = await AccountProvider.SubmitInspection(_diyDetail.InspectionId, _diyDetail.PolicyNumber);

                // A null result is handled like an invalid submission, with the generic page
                // error.
                if (result == null)
                {
                    await HandlePageError();
                    return;
                }

                // Only these three statuses are handled; any other status leaves the page as it
                // is, with no message.
                switch (result.Status)
                {
                    case SubmitResultStatus.InvalidSubmission:

                        //ERROR 
                        await HandlePageError();
                        break;
                    case SubmitResultStatus.Error:
                        // Unlike InvalidSubmission, an Error status shows the message returned by
                        // the server.
                        await DisplayAlertAsync("Error", result.Message, "Ok");
                        break;

                    case SubmitResultStatus.Success:
                        
                        // Passes the same detail and catalogue on, so the confirmation page can
                        // reopen these photos.
                        await _navigation.PushModalAsync(new InspectionSubmittedPage(_diyDetail, _photoTypesCategories)); 

                 
                        break;
                }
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

        /// <summary>
        /// Builds both groups from the one PhotoList, taking photo types with PhotoCategoryId 1 for
        /// the group titled EXTERIOR and 2 for INTERIOR. The last argument is false in the position
        /// where the gallery passes its IsPhotoReadOnlyMode flag.
        /// </summary>
        private void BuildRequirements()
        {
            
            ExteriorRequirements = new PhotoRequirements(_photoTypesCategories.PhotoTypes.Where(x => x.PhotoCategoryId == 1), _diyDetail.PhotoList, false);
            ExteriorRequirements.Title = "EXTERIOR";

            InteriorRequirements = new PhotoRequirements(_photoTypesCategories.PhotoTypes.Where(x => x.PhotoCategoryId == 2), _diyDetail.PhotoList, false);
            InteriorRequirements.Title = "INTERIOR";

            // Must come after both groups are assigned, because IsAllowedToSubmit reads their
            // PhotoRemaining values.
            ShowSubmitButton = IsAllowedToSubmit(); 

            // A complete group gets the "_complete" image and black text; any other group gets the
            // plain image and white text.
            ExteriorImageSource = ExteriorRequirements.IsComplete ? "exterior_complete.png" : "exterior.png";
            InteriorImageSource = InteriorRequirements.IsComplete ? "interior_complete.png" : "interior.png";

            // Mark text color
            ExteriorTextColor = ExteriorRequirements.IsComplete ? "Black" : "White";
            InteriorTextColor = InteriorRequirements.IsComplete ? "Black" : "White"; 

        }

        /// <summary>
        /// Compares the selection case-insensitively with "exterior". Any other value, including a
        /// misspelling, opens the interior group. A null selection throws in ToLower and ends in
        /// HandlePageError.
        /// </summary>
        public async Task OnDiyInspectionCategorySelected(string selectionType)
        {
            try
            {
                IsBusy = true;

                if (selectionType.ToLower() == "exterior")
                {
                    await _navigation.PushAsync(new InspectionCategoryListPage(_diyDetail, _photoTypesCategories, ExteriorRequirements));
                }
                else
                {
                    await _navigation.PushAsync(new InspectionCategoryListPage(_diyDetail, _photoTypesCategories, InteriorRequirements));
                }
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

        /// <summary>
        /// If GetInspection throws, _diyDetail keeps its previous value and the groups are not
        /// rebuilt, because BuildRequirements is skipped.
        /// </summary>
        public async Task UpdateDIYDetailFromCache()
        {
            try
            {
                IsBusy = true;
                _diyDetail = await AccountProvider.GetInspection(_diyDetail.PolicyNumber);
                BuildRequirements(); 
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

        /// <summary>
        /// Rebuilds from the detail already held, without fetching it again.
        /// </summary>
        public async Task PopulatePage()
        {
            try
            {
                IsBusy = true;
                BuildRequirements();    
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
    }
}
