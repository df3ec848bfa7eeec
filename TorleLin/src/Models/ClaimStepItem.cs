using TorleLin.Contracts.MyAccount;
using Xamarin.Forms;

namespace TorleLin.Models
{
    /// <summary>
    /// One step of a claim's progress, with its icon and which extra description lines to show.
    /// </summary>
    public class ClaimStepItem
    {
        public ClaimProgressStep ClaimProgressStep { get; set; }
        public ImageSource StepIcon { get; set; }
        public bool ShowDescription2 { get; set; }
        public bool ShowDescription3 { get; set; }
        public bool ShowDescription4 { get; set; }
    }
}
