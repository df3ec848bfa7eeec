/*
 * A trigger action for an ImageButton that swaps the button's image between two icon strings and
 * flips a boolean flag each time it runs. ShowIcon, HideIcon and HidePassword raise
 * PropertyChanged only when their value really changes, so bindings see each toggle.
 */
using PropertyChanged;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace TorleLin.Triggers
{
    [AddINotifyPropertyChangedInterface]
    public class PasswordToggleTriggerAction : TriggerAction<ImageButton>, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true, so the first Invoke picks ShowIcon.
        /// </summary>
        private bool _hidePassword = true;
        private string showIcon;
        private string hideIcon;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ShowIcon
        {
            get => showIcon;
            set
            {
                // Ordinal comparison skips both the assignment and the notification when the same
                // icon string is set again.
                if (string.Equals(showIcon, value, StringComparison.Ordinal))
                    return;

                showIcon = value;
                OnPropertyChanged(nameof(ShowIcon));
            }
        }

        public string HideIcon
        {
            get => hideIcon;
            set
            {
                if (string.Equals(hideIcon, value, StringComparison.Ordinal))
                    return;

                hideIcon = value;
                OnPropertyChanged(nameof(HideIcon));
            }
        }

        public bool HidePassword
        {
            get
            {
                return _hidePassword;
            }
            set
            {
                if (_hidePassword != value)
                {
                    _hidePassword = value;
                    OnPropertyChanged(nameof(HidePassword));
                }
            }
        }

        protected override void Invoke(ImageButton sender)
        {
            // The icon is chosen from the state before the flip: from the default true, the first
            // call shows ShowIcon and leaves HidePassword false, and the second shows HideIcon and
            // sets it back to true.
            sender.Source = HidePassword ? ShowIcon : HideIcon;
            HidePassword = !HidePassword;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
