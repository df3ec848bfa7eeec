/*
 * An Entry behavior that also serves as a validator: a value passes when it is null or empty, or
 * equals OtherValue exactly. OtherValue is backed by a bindable property with a one-way default
 * binding, and its setter is private.
 */
using PropertyChanged;
using System;
using Xamarin.Forms;

namespace TorleLin.Validation
{
    [AddINotifyPropertyChangedInterface]
    public class MatchValidator:Behavior<Entry>, IValidator
    {
        /// <summary>
        /// Defaults to an empty string, so until a binding supplies a value, any non-empty input
        /// fails.
        /// </summary>
        public static readonly BindableProperty OtherValueProperty =
            BindableProperty.Create(nameof(OtherValue), typeof(string), typeof(MatchValidator), defaultValue: string.Empty, defaultBindingMode: BindingMode.OneWay);

        private string message;
        public string Message
        {
            get => message;
            set
            {
                if (string.Equals(message, value, StringComparison.Ordinal))
                    return;

                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public string OtherValue
        {
            get => (string)GetValue(OtherValueProperty);
            private set
            {
                if (string.Equals(OtherValue, value, StringComparison.Ordinal))
                    return;

                SetValue(OtherValueProperty, value);
                OnPropertyChanged(nameof(OtherValue));
            }
        }

        public bool Check(string value)
        {
            // Empty input passes, so this check does not make a field required; with OtherValue
            // "abc", both "" and "abc" pass but "ABC" fails.
            return string.IsNullOrEmpty(value) || string.Equals(value, OtherValue, StringComparison.Ordinal);
        }
    }
}
