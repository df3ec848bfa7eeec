using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TorleLin.Contracts.MyAccount.Inspections;

namespace TorleLin.Models
{
    /// <summary>
    /// The photo requirements of one inspection category (or one photo type), in sort order, with
    /// how many required photos are still missing.
    /// </summary>
    public class PhotoRequirements
    {
        public PhotoRequirements(IEnumerable<PhotoType> photoTypes, List<Photo> photos, bool isReadOnly)
        {
            Requirements = new ObservableCollection<PhotoRequirement>(photoTypes
                .Select(x => new PhotoRequirement(x, photos) { IsReadOnly = isReadOnly })
                .OrderBy(x => x.Order));
        }

        public PhotoRequirements(PhotoRequirement requirement)
        {
            Requirements = new ObservableCollection<PhotoRequirement> { requirement };
        }

        public ObservableCollection<PhotoRequirement> Requirements { get; }
        public string Title { get; set; }
        public int PhotoRemaining => Requirements.Sum(x => x.Remaining);
        public bool IsComplete => PhotoRemaining == 0;
        public string RemainingText => IsComplete ? "Complete" : $"{PhotoRemaining} photo(s) remaining";
    }
}
