/*
 * Display models for a policy list shown two per row. PolicyRowListItem pairs two PolicyListItem
 * entries, with HasSecondItem set by whoever fills the row. Each item carries text, images and a
 * status color.
 */
using Xamarin.Forms;

namespace TorleLin.Models
{
    public class PolicyRowListItem
    {
        public PolicyListItem RowItemOne { get; set; }

        public PolicyListItem RowItemTwo { get; set; }

        public bool HasSecondItem { get; set; }
    }

    public class PolicyListItem
    {
        public string Name { get; set; }

        public string Status { get; set; }

        public string Number { get; set; }

        public ImageSource ImageSource { get; set; }

        public ImageSource BackgroundImageSource { get; set; }

        public Color StatusColor { get; set; }

        public bool IsLife { get; set; }
    }
}
