/*
 * Manages one category of a DIY inspection's photo requirements. Tapping a requirement either
 * opens a gallery for it or takes a photo at once, and each new photo is added to the inspection's
 * list and then to the matching requirement.
 */
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.UI;
using TorleLin.Helpers;
using TorleLin.Models;
using TorleLin.Views;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class InspectionCategoryListViewModel : BaseViewModel
    {
        #region Binding Properties
        /// <summary>
        /// The requirement group for this category; its Title also decides the category id and the
        /// page title.
        /// </summary>
        private PhotoRequirements categoryRequirements;
        public PhotoRequirements CategoryRequirements
        {
            get => categoryRequirements;
            set
            {
                if (Equals(categoryRequirements, value))
                {
                    return;
                }
                categoryRequirements = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Constructors
        public InspectionCategoryListViewModel(INavigation navigation, DiyInspectionDetail detail, PhotoTypesCategories photoTypeCategories, PhotoRequirements requirements) : base(navigation)
        {
            IsBusy = false;

            PageDefaultTitle = requirements.Title;

            _diyDetail = detail;
            _photoTypesCategories = photoTypeCategories;
            CategoryRequirements = requirements;

            // "EXTERIOR" gives category 1 and any other title gives 2; the id filters photo types
            // in UpdateRequirements.
            _categoryId = requirements.Title == "EXTERIOR" ? 1 : 2;

        }

        #endregion

        #region Local Fields

        private DiyInspectionDetail _diyDetail;
        private PhotoTypesCategories _photoTypesCategories;
        private int _categoryId;
        #endregion


        #region Public Methods

        /// <summary>
        /// The photo must be added to PhotoList first, because UpdateRequirements passes that list
        /// on to AddPhoto.
        /// </summary>
        public void RepopulateWithUpdates(Photo result)
        {
            _diyDetail.PhotoList.Add(result);
            UpdateRequirements(result);
        }

        private void UpdateRequirements(Photo photo)
        {
            // Finds the requirement with the photo's type id; if none matches, nothing is updated.
            var requirement = CategoryRequirements.Requirements.FirstOrDefault(x => x.TypeId == photo.PhotoTypeId);
            requirement?.AddPhoto(_photoTypesCategories.PhotoTypes.Where(x => x.PhotoCategoryId == _categoryId).FirstOrDefault(y => y.PhotoTypeId == photo.PhotoTypeId), _diyDetail.PhotoList, photo);
        }

        /// <summary>
        /// A requirement that already has thumbnails or is optional opens the gallery page;
        /// otherwise the camera opens straight away and a processed photo is added directly.
        /// </summary>
        public async Task TypeSelected(PhotoRequirement photoRequirement)
        {
            if (IsReadOnly)
            {
                await DisplayAlertAsync("Message", "All data is read-only while impersonating users.", "Ok");
                return;
            }

            if (photoRequirement.Thumbnails.Any() || photoRequirement.IsOptional)
            {
                await _navigation.PushAsync(new InspectionPhotoGalleryPage(_diyDetail, _photoTypesCategories, this.CategoryRequirements, photoRequirement.TypeId));
            }
            else
            {
                IsBusy = true;

                try
                {
                    byte[] result = await TakePhoto();

                    var photo = await ProcessPhoto(photoRequirement, result, _diyDetail);
                    // A null photo from ProcessPhoto is skipped, so nothing is added.
                    if (photo != null)
                    {
                        RepopulateWithUpdates(photo);
                    }
                }
                catch (Exception ex)
                {
                    await HandlePageError(ex: ex);
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Shown only while the inspection has no photos, so the prompt appears before the first
        /// photo is taken.
        /// </summary>
        public async Task DisplaySafetyPopup()
        {
            if (!_diyDetail.PhotoList.Any())
            {
                IsBusy = true;
                try
                {
                    TrackEvent("DIY Inspection Safety Prompt");
                    await DisplayAlertAsync("DIY Inspection", "For your safety, please be cautious when taking photos.", "Ok");
                }
                catch (Exception ex)
                {
                    HandlePageError(ex);
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        #endregion
    }
}
