/*
 * Backs a photo gallery that runs in one of two modes, chosen at construction. Given a
 * requirements group and a selected id, it shows only the matching requirement and lets the user
 * take photos. If either is missing, it switches to read-only mode and lists every photo type in
 * the catalogue that already has a thumbnail. Tapping a filled slot opens the retake page,
 * fetching the full image first when the thumbnail has a positive index. Tapping an empty slot
 * captures and processes a photo and records it in the shared inspection detail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.UI;
using TorleLin.Models;
using TorleLin.Views;
using Xamarin.Forms;


namespace TorleLin.ViewModels
{
    public class InspectionPhotoGalleryViewModel : BaseViewModel
    {
        private DiyInspectionDetail _diyDetail;
        private PhotoTypesCategories _photoTypesCategories;
        /// <summary>
        /// Compared with requirement TypeId in BuildCategories and with photo type PhotoCategoryId
        /// in UpdateRequirements.
        /// </summary>
        private int? _categoryId; 
        private PhotoRequirements _categoryRequirements;
        private string _placeHolderImageName; 

        /// <summary>
        /// A plain field without change notification. It is set true only in the read-only branch
        /// of BuildCategories, and is passed on to every retake page opened from here.
        /// </summary>
        public bool IsPhotoReadOnlyMode;
        /// <summary>
        /// Copied from the detail, on which the confirmation view model sets UserJustSubmitted to
        /// true.
        /// </summary>
        public bool UserJustSubmitted = false;

        public PhotoRequirements CategoryRequirements
        {
            get { return _categoryRequirements; }
            set
            {
                if (Equals(_categoryRequirements, value)) return;
                _categoryRequirements = value;
                OnPropertyChanged();
            }
        }

        public string PlaceHolderImageName
        {
            get { return _placeHolderImageName; }
            set
            {
                if (string.Equals(_placeHolderImageName, value, StringComparison.Ordinal))
                    return;
                _placeHolderImageName = value;
                OnPropertyChanged();
            }
        }


        public InspectionPhotoGalleryViewModel(INavigation navigation, DiyInspectionDetail detail, PhotoTypesCategories photoTypesCategories, PhotoRequirements requirements, int? selectedCategory) : base(navigation)
        {
            IsBusy = false;
            
            PageDefaultTitle = "My Photos".ToUpper();
            
            _diyDetail = detail;
            _photoTypesCategories = photoTypesCategories;
            _categoryId = selectedCategory; 

            PlaceHolderImageName = "cameraplaceholder.png";

            UserJustSubmitted = detail.UserJustSubmitted;

            BuildCategories(requirements); 

        }

        private void BuildCategories(PhotoRequirements requirements)
        {

            if (requirements != null && _categoryId.HasValue)
            {

                // Wraps the single requirement whose TypeId equals the selected id. If none
                // matches, FirstOrDefault passes null to the constructor.
                CategoryRequirements = new PhotoRequirements(requirements.Requirements.FirstOrDefault(x => x.TypeId == _categoryId));
            }
            else
            {
                IsPhotoReadOnlyMode = true;
                var categories = new PhotoRequirements(_photoTypesCategories.PhotoTypes, _diyDetail.PhotoList,
                    IsPhotoReadOnlyMode);

                // ToList takes a snapshot first, so removing items does not change the collection
                // while it is being enumerated.
                var itemsWithNoThumbNails = categories.Requirements.Where(x => !x.Thumbnails.Any()).ToList();

                foreach (var item in itemsWithNoThumbNails)
                {
                    categories.Requirements.Remove(item); 
                }

                CategoryRequirements = categories;
            }

        }

        /// <summary>
        /// isFirst chooses between slot 0 and slot 1, so only the first two thumbnails of a
        /// requirement can be opened or filled from here.
        /// </summary>
        public async Task ItemSelected(PhotoRequirement requirement, bool isFirst = false)
        {

            try
            {

                IsBusy = true;

                if (HasExistingImage(requirement, isFirst))
                {
                    var thumb = isFirst ? requirement.Thumbnails[0] : requirement.Thumbnails[1];

                    if (thumb != null)
                    {
                        // A positive index marks a photo already stored by the API, so the
                        // full-size image is fetched. A null fetch result leaves the user on this
                        // page.
                        if (thumb.Index > 0)
                        {
                            var photo = await AccountProvider.GetFullImage(thumb.Index);

                            if (photo != null)
                            {
                                await _navigation.PushAsync(new InspectionPhotoRetakePage(_diyDetail, _photoTypesCategories,
                                    photo, requirement, IsPhotoReadOnlyMode));
                            }
                        }
                        else 
                        {
                            // Reuses the thumbnail bytes as the full image, and carries over the
                            // zero or negative index unchanged.
                            var photo = new Photo()
                            {
                                Label = requirement.Label,
                                PhotoApiPhotoId = thumb.Index,
                                PhotoTypeId = requirement.TypeId.Value,
                                PhotoBytes = thumb.ImageBytes,
                            };

                            // We have just taken a photo and it is not in the api yet - therefore it has no api index
                            await _navigation.PushAsync(new InspectionPhotoRetakePage(_diyDetail, _photoTypesCategories,
                                photo, requirement, IsPhotoReadOnlyMode));
                        }

                    }
                }
                else
                {
                    // Read-only mode never captures; tapping an empty slot does nothing.
                    if (IsPhotoReadOnlyMode)
                        return;

                    var photoBytes = await TakePhoto();

                    var photoResult = await ProcessPhoto(requirement, photoBytes, _diyDetail);

                    // A null from ProcessPhoto leaves both the photo list and the requirements
                    // unchanged.
                    if (photoResult != null)
                        RepopulateWithUpdates(photoResult);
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
        /// True only when the chosen slot exists and holds non-empty bytes. For example, a
        /// requirement with one thumbnail and isFirst false gives false, so that tap captures a new
        /// photo.
        /// </summary>
        private bool HasExistingImage(PhotoRequirement requirement, bool isFirst)
        {
            if (isFirst)
            {
                if (requirement.Thumbnails.Count > 0)
                {
                    return requirement.Thumbnails.First() != null &&
                           requirement.Thumbnails.First().ImageBytes.Length > 0;
                }
            }
            else 
            {
                if (requirement.Thumbnails.Count > 1)
                {
                    if (requirement.Thumbnails[1].ImageBytes.Length > 0)
                        return true; 
                }


            }

            return false;
        }

        /// <summary>
        /// Adds the photo to the detail shared with the other inspection pages before updating the
        /// on-screen requirement.
        /// </summary>
        public void RepopulateWithUpdates(Photo result)
        {
            _diyDetail.PhotoList.Add(result);

            UpdateRequirements(result);
        }

        private void UpdateRequirements(Photo photo)
        {
            // If no shown requirement has this photo type, the photo is kept in PhotoList only and
            // the gallery is not updated.
            var requirement = CategoryRequirements.Requirements.FirstOrDefault(x => x.TypeId == photo.PhotoTypeId);
            if (requirement != null)
            {
                // Looks up the type within the selected category; if none matches, a null item is
                // passed to AddPhoto.
                var item = _photoTypesCategories.PhotoTypes.Where(x => x.PhotoCategoryId == _categoryId)
                    .FirstOrDefault(y => y.PhotoTypeId == photo.PhotoTypeId);

                requirement.AddPhoto(item,_diyDetail.PhotoList, photo); 
            }


        }
    }
}
