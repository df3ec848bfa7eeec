using PropertyChanged;

namespace TorleLin.ViewModels.Partial
{
    /// <summary>
    /// The contact card header of the policy and billing details; the page sets the texts after the view is bound.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class ContactCardHeaderPartialViewModel
    {
        public string ContactCardHeaderText { get; set; }
        public string ContactCardDetailText { get; set; }
        public bool ShowContactCardForCancelled { get; set; }
    }
}
