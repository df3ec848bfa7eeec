/*
 * Shows one existing inspection photo at full size and, unless opened read-only, lets the user
 * replace it. A retake captures new bytes and sends them through ProcessPhotoUpdate together with
 * the photo being replaced. The new bytes are then written into the matching entry of the shared
 * inspection photo list and into the requirement, and the view returns to the gallery.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.UI;
using TorleLin.Models;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class InspectionPhotoRetakeViewModel : BaseViewModel
    {
        private DiyInspectionDetail _diyInspectionDetail;
        private PhotoTypesCategories _photoTypesCategories;
        /// <summary>
        /// For a photo not yet in the API, the gallery builds this from the thumbnail bytes, so the
        /// full image starts as the thumbnail.
        /// </summary>
        private Photo _existingPhoto;
        private PhotoRequirement _existingPhotoRequirement;
        private string _imageLabel; 
        private bool _showRetake;
        private ICommand _retakeCommand;
        private byte[] _fullImageSource;

        public string ImageLabel
        {
            get { return _imageLabel; }
            set
            {
                if (string.Equals(_imageLabel, value, StringComparison.Ordinal))
                    return;
                _imageLabel = value;
                OnPropertyChanged();
            }
        }

        public bool ShowRetake
        {
            get { return _showRetake; }
            set
            {
                if (_showRetake == value)
                    return;
                _showRetake = value;
                OnPropertyChanged();
            }
        }

        public ICommand RetakeCommand
        {
            get { return _retakeCommand; }
            private set
            {
                if (Equals(_retakeCommand, value)) return;
                _retakeCommand = value;
                OnPropertyChanged();
            }
        }

        public byte[] FullImageSource
        {
            get { return _fullImageSource; }
            set
            {
                if (Equals(_fullImageSource, value)) return;
                _fullImageSource = value;
                OnPropertyChanged();
            }
        }

        public InspectionPhotoRetakeViewModel(INavigation navigation, DiyInspectionDetail detail, 
            PhotoTypesCategories photoTypesCategories, Photo existingPhoto, PhotoRequirement requirement, bool isReadonlyMode) : base(navigation)
        {
            IsBusy = false;

            _diyInspectionDetail = detail;
            _photoTypesCategories = photoTypesCategories;
            _existingPhoto = existingPhoto;
            _existingPhotoRequirement = requirement; 

            // Read-only mode, used for the gallery opened after submission, hides the retake
            // control.
            ShowRetake = !isReadonlyMode;
            ImageLabel = requirement.Label; 

            FullImageSource = _existingPhoto.PhotoBytes;

            // The async lambda is not awaited by the command; RetakeCommandClicked catches its own
            // errors and clears IsBusy.
            RetakeCommand = new Command(async () => await RetakeCommandClicked());

        }

        private async Task RetakeCommandClicked()
        {
            try
            {
                IsBusy = true;

                var photoBytes = await TakePhoto();

                var myPhoto = await ProcessPhotoUpdate(_existingPhotoRequirement, photoBytes, _diyInspectionDetail, _existingPhoto);

                // A null result from ProcessPhotoUpdate keeps this page open with the old image
                // and changes nothing.
                if (myPhoto != null)
                {
                    await RepopulateWithUpdates(myPhoto);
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


        private async Task RepopulateWithUpdates(Photo myPhoto)
        {
            // Matches on PhotoApiPhotoId. If nothing matches, the list and requirement stay as
            // they were, but the image below is still updated and the page still pops.
            var item = _diyInspectionDetail.PhotoList.FirstOrDefault(x => x.PhotoApiPhotoId == myPhoto.PhotoApiPhotoId);
            if (item != null)
            {
                item.PhotoBytes = myPhoto.PhotoBytes;

                // The photo type is looked up in the whole catalogue, not only in one category.
                _existingPhotoRequirement.UpdatePhoto(_photoTypesCategories.PhotoTypes.FirstOrDefault(x => x.PhotoTypeId == myPhoto.PhotoTypeId),_diyInspectionDetail.PhotoList, myPhoto);
            }

            FullImageSource = myPhoto.PhotoBytes;

            await _navigation.PopAsync();  // Go back to category photo gallery
        }
    }
}
