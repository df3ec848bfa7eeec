/*
 * A Button that draws its text bold and swaps its whole Style when IsEnabled changes, choosing
 * between two bindable styles the page supplies. The constructor subscribes to its own
 * PropertyChanged event, and the handler applies a style only when both styles are set; a button
 * with only one style, or none, keeps whatever Style it had.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace TorleLin.UI.CustomUI
{
    public class CustomButton : Button
    {
        public Style DisabledStyle
        {
            get { return (Style)GetValue(DisabledStyleProperty); }
            set { SetValue(DisabledStyleProperty, value); }
        }

        public Style ReEnabledStyle
        {
            get { return (Style)GetValue(ReEnabledStyleProperty); }
            set { SetValue(ReEnabledStyleProperty, value); }
        }

        public CustomButton()
        {
            this.PropertyChanged += CustomButton_PropertyChanged;
            this.FontAttributes = FontAttributes.Bold;
        }

        void CustomButton_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a later IsEnabled change triggers the swap. Assigning the styles alone, or the
            // enabled state at creation, applies nothing until IsEnabled next changes.
            if (e.PropertyName == "IsEnabled" && this.DisabledStyle != null && this.ReEnabledStyle != null)
            {
                if (this.IsEnabled) { this.Style = this.ReEnabledStyle; }
                else { this.Style = this.DisabledStyle; }
            }
        }
        /// <summary>
        /// Both properties default to null and have empty change callbacks, so setting a new style
        /// takes effect only on the next IsEnabled change.
        /// </summary>
        public static readonly BindableProperty DisabledStyleProperty =
           BindableProperty.Create("DisabledStyle", typeof(Style), typeof(CustomButton), default(Style), BindingMode.TwoWay, null, (obj, oldValue, newValue) => { });
        public static readonly BindableProperty ReEnabledStyleProperty =
          BindableProperty.Create("ReEnabledStyle", typeof(Style), typeof(CustomButton), default(Style), BindingMode.TwoWay, null, (obj, oldValue, newValue) => { });
    }
}
