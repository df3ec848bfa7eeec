/*
 * Models one photo type's requirement for display: its label, its limits and thumbnails of the
 * photos of that type. The constructor, AddPhoto and UpdatePhoto filter the caller's photo list by
 * PhotoTypeId into Thumbnails and refresh FirstThumbnail and SecondImage from its first two
 * entries. The caller's list is kept by reference in _photos, which Remaining counts, so later
 * changes to that list show there. Each of these three ends by raising HasSecondImage, because
 * adding to Thumbnails raises no change for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace TorleLin.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using TorleLin.Contracts.MyAccount.Inspections;

    public class PhotoRequirement : INotifyPropertyChanged
    {
        /// <summary>
        /// A plain field, so changing it raises no notification; HasSecondImage reads it.
        /// </summary>
        public bool IsReadOnly;
        PhotoType _photoType;
        /// <summary>
        /// The caller's own list, replaced by each AddPhoto or UpdatePhoto call.
        /// </summary>
        List<Photo> _photos;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public PhotoRequirement(PhotoType photoType, List<Photo> diyDetailPhotoList)
        {
            Thumbnails = new ObservableCollection<Thumbnail>();
            _photoType = photoType;
            _photos = diyDetailPhotoList;
            TypeId = photoType.PhotoTypeId;
            // Only photos whose PhotoTypeId equals this type's become thumbnails, kept in list
            // order.
            foreach (
                var photo in
                    diyDetailPhotoList)
            {
                if (_photoType.PhotoTypeId == photo.PhotoTypeId)
                {
                    Thumbnails.Add(new Thumbnail
                    {
                        ImageBytes = photo.PhotoBytes,
                        Index = photo.PhotoApiPhotoId,
                        Label = photo.Label
                    });
                }
            }

            if (Thumbnails.Any())
            {
                FirstThumbnail = Thumbnails.First().ImageBytes;
            }

            if (Thumbnails.Count > 1)
            {
                SecondImage = Thumbnails[1].ImageBytes;
            }

            // Thumbnails was assigned before it was filled, so the count-dependent HasSecondImage
            // is raised again now.
            OnPropertyChanged(nameof(HasSecondImage));
        }

        /// <summary>
        /// Adds the new photo once when diyDetailPhotoList holds a photo of both this type and the
        /// new photo's type, so the caller's list should already hold the new photo; if nothing
        /// matches, nothing is added.
        /// </summary>
        public void AddPhoto(
            PhotoType photoType,
            List<Photo> diyDetailPhotoList,
            Photo newPhoto)
        {
            _photos = diyDetailPhotoList;
            foreach (
                var photo in
                diyDetailPhotoList)
            {
                if (_photoType.PhotoTypeId == photo.PhotoTypeId && newPhoto.PhotoTypeId == photo.PhotoTypeId)
                {
                    Thumbnails.Add(new Thumbnail
                    {
                        ImageBytes = newPhoto.PhotoBytes,
                        Index = newPhoto.PhotoApiPhotoId,
                        Label = newPhoto.Label
                    });
                    // Set only when empty, so a new photo becomes the first preview only when no
                    // thumbnail existed.
                    if (FirstThumbnail == null)
                    {
                        FirstThumbnail = Thumbnails.First().ImageBytes;
                    }

                    if (Thumbnails.Count > 1)
                    {
                        SecondImage = Thumbnails[1].ImageBytes;
                    }
                    // The break keeps the add to one thumbnail even when several listed photos
                    // match.
                    break;
                }
            }

            OnPropertyChanged(nameof(HasSecondImage));
        }


        /// <summary>Updates an existing Photo</summary>
        /// <remarks>Different from AddPhoto, since we reference an existing by apiPhotoId and update it's bytes.</remarks>
        /// <param name="photoType">Photo Type.</param>
        /// <param name="diyDetailPhotoList">Diy detail photo list.</param>
        /// <param name="updatedPhoto">Updated photo.</param>
        public void UpdatePhoto(
            PhotoType photoType,
            List<Photo> diyDetailPhotoList,
            Photo updatedPhoto)
        {
            _photos = diyDetailPhotoList;
            foreach (
                var photo in
                diyDetailPhotoList)
            {
                // Runs for every listed photo of the type, repeating the same lookup; repeats only
                // rewrite the same bytes.
                if (_photoType.PhotoTypeId == photo.PhotoTypeId && updatedPhoto.PhotoTypeId == photo.PhotoTypeId)
                {
                    //Find photo thumbnail for this photo request and update the thumbnail bytes.
                    var photoToUpdate =
                        Thumbnails.FirstOrDefault(x => x.Index == updatedPhoto.PhotoApiPhotoId);
                    if (photoToUpdate != null)
                    {
                        photoToUpdate.ImageBytes = updatedPhoto.PhotoBytes;

                        // Both preview slots are reassigned because the updated thumbnail may be
                        // the first or the second.
                        FirstThumbnail = Thumbnails.First().ImageBytes;

                        if (Thumbnails.Count > 1)
                        {
                            SecondImage = Thumbnails[1].ImageBytes;
                        }
                    }
                }
            }

            OnPropertyChanged(nameof(HasSecondImage));
        }

        public bool IsOptional => !IsRequired;

        /// <summary>
        /// A null IsMandatory counts as optional; Minimum, Maximum and Order likewise turn null
        /// into 0.
        /// </summary>
        public bool IsRequired => _photoType.IsMandatory ?? false;

        public int Minimum => _photoType.MinimumNumberPhotos ?? 0;

        public int Maximum => _photoType.MaximumNumberPhotos ?? 0;

        public int Remaining
        {
            get
            {
                // Counts _photos, not Thumbnails. Minimum 3 with 2 photos of the type gives 1, and
                // with 5 photos the -2 is clamped to 0.
                var remaining = Minimum - _photos.Count(x => x.PhotoTypeId == _photoType.PhotoTypeId);
                return remaining < 0 ? 0 : remaining;
            }
        }

        public string Label => _photoType.Name;

        public string SubText => _photoType.SubText;

        public int Order => _photoType.SortOrder ?? 0;

        byte[] _firstThumbnail;

        public byte[] FirstThumbnail
        {
            get => _firstThumbnail;
            set
            {
                // Equals on arrays compares references, so a new array holding the same bytes
                // still counts as a change.
                if (Equals(_firstThumbnail, value))
                {
                    return;
                }

                // A null value is ignored, but the change is still raised.
                if (value != null)
                {
                    _firstThumbnail = value;
                }

                OnPropertyChanged(nameof(FirstThumbnail));
            }
        }

        byte[] _secondImage;

        public byte[] SecondImage
        {
            get => _secondImage;
            set
            {
                if (Equals(_secondImage, value))
                {
                    return;
                }

                // Unlike FirstThumbnail, null is stored here; the methods assign it only when a
                // second thumbnail exists.
                _secondImage = value;
                OnPropertyChanged(nameof(SecondImage));
            }
        }

        public bool HasSecondImage
        {
            get
            {
                // Read-only with one thumbnail gives false. Editable with Maximum 2 and no
                // thumbnails gives true, and so does any case with two or more thumbnails.
                if (IsReadOnly && Thumbnails.Count <= 1)
                {
                    return false;
                }

                if (Thumbnails.Count > 1 || Maximum == 2)
                {
                    return true;
                }

                return false;
            }
        }

        private ObservableCollection<Thumbnail> _thumbnails;

        public ObservableCollection<Thumbnail> Thumbnails
        {
            get => _thumbnails;
            set
            {
                if (Equals(_thumbnails, value))
                {
                    return;
                }

                _thumbnails = value;
                // HasSecondImage depends on Thumbnails, so replacing the collection raises both.
                OnPropertyChanged(nameof(HasSecondImage));
                OnPropertyChanged(nameof(Thumbnails));
            }
        }

        private int? _typeId;

        public int? TypeId
        {
            get => _typeId;
            set
            {
                if (Equals(_typeId, value))
                {
                    return;
                }

                _typeId = value;
                OnPropertyChanged(nameof(TypeId));
            }
        }
    }

    /// <summary>
    /// One displayed photo; Index holds the photo's PhotoApiPhotoId, which UpdatePhoto matches on.
    /// </summary>
    public class Thumbnail
    {
        public byte[] ImageBytes { get; set; }

        public int Index { get; set; }

        public string Label { get; set; }
    }
}
