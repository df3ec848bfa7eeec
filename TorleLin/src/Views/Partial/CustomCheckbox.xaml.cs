/*
 * A reusable checkbox view whose appearance is driven entirely by bindable properties: label text,
 * flags for showing the checked or unchecked box, flags for showing the text first or last, an
 * info text with its own flag, and a command. Each property setter returns early when the value is
 * unchanged; otherwise it stores the value through its BindableProperty and raises a change
 * notification for that property's name. The constructor loads the XAML and then points the named
 * child elements at the control itself, so their bindings read these properties instead of the
 * page's context.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomCheckbox : ContentView
    {
        /// <summary>
        /// Defaults to an empty string and flows one way, from a binding source into the control.
        /// </summary>
        public static readonly BindableProperty CheckBoxLabelTextProperty =
            BindableProperty.Create(nameof(CheckBoxLabelText), typeof(string), typeof(CustomCheckbox), "", BindingMode.OneWay);

        /// <summary>
        /// This flag and ShowCheckedBox both default to false, so neither box image is requested
        /// until a consumer sets one; TwoWay lets a change made on the control reach the bound
        /// source.
        /// </summary>
        public static readonly BindableProperty ShowUnCheckedBoxProperty =
            BindableProperty.Create(nameof(ShowUnCheckedBox), typeof(bool), typeof(CustomCheckbox), false, BindingMode.TwoWay);

        public static readonly BindableProperty ShowCheckedBoxProperty =
            BindableProperty.Create(nameof(ShowCheckedBox), typeof(bool), typeof(CustomCheckbox), false, BindingMode.TwoWay);

        /// <summary>
        /// Typed as the concrete Command class rather than ICommand, so a binding must supply a
        /// Command instance; defaults to null.
        /// </summary>
        public static readonly BindableProperty CheckedChangedCommandProperty =
            BindableProperty.Create(nameof(CheckedChangedCommand), typeof(Command), typeof(CustomCheckbox), null, BindingMode.TwoWay);

        /// <summary>
        /// With these defaults (first false, last true) the "last" label is the one selected for
        /// display.
        /// </summary>
        public static readonly BindableProperty ShowTextFirstProperty =
            BindableProperty.Create(nameof(ShowTextFirst), typeof(bool), typeof(CustomCheckbox), false, BindingMode.TwoWay);

        public static readonly BindableProperty ShowTextLastProperty =
            BindableProperty.Create(nameof(ShowTextLast), typeof(bool), typeof(CustomCheckbox), true, BindingMode.TwoWay);

        public static readonly BindableProperty InfoTextProperty =
            BindableProperty.Create(nameof(InfoText), typeof(string), typeof(CustomCheckbox), "", BindingMode.OneWay);
        /// <summary>
        /// Defaults to false, so InfoText stays hidden until this is turned on.
        /// </summary>
        public static readonly BindableProperty ShowInfoTextProperty =
            BindableProperty.Create(nameof(ShowInfoText), typeof(bool), typeof(CustomCheckbox), false, BindingMode.TwoWay);


        public string CheckBoxLabelText
        {
            get => (string)GetValue(CheckBoxLabelTextProperty);
            set
            {
                // Ordinal comparison, so texts differing only in case or culture still count as a
                // change; two nulls count as equal and return early.
                if (string.Equals(CheckBoxLabelText, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(CheckBoxLabelTextProperty, value);
                // With no argument the caller's member name is used, so the notification is raised
                // for "CheckBoxLabelText".
                OnPropertyChanged();
            }
        }

        public bool ShowUnCheckedBox
        {
            get => (bool)GetValue(ShowUnCheckedBoxProperty);
            set
            {
                if (ShowUnCheckedBox == value)
                {
                    return;
                }
                SetValue(ShowUnCheckedBoxProperty, value);
                OnPropertyChanged();
            }
        }

        public bool ShowCheckedBox
        {
            get => (bool)GetValue(ShowCheckedBoxProperty);
            set
            {
                if (ShowCheckedBox == value)
                {
                    return;
                }
                SetValue(ShowCheckedBoxProperty, value);
                OnPropertyChanged();
            }
        }

        public Command CheckedChangedCommand
        {
            get => (Command)GetValue(CheckedChangedCommandProperty);
            set
            {
                // Uses object.Equals, so two distinct Command instances count as different and the
                // new one is stored; null against null returns early.
                if (Equals(CheckedChangedCommand, value))
                {
                    return;
                }
                SetValue(CheckedChangedCommandProperty, value);
                OnPropertyChanged();
            }
        }

        public bool ShowTextFirst
        {
            get => (bool)GetValue(ShowTextFirstProperty);
            set
            {
                if (ShowTextFirst == value)
                {
                    return;
                }
                SetValue(ShowTextFirstProperty, value);
                OnPropertyChanged();
            }
        }

        public bool ShowTextLast
        {
            get => (bool)GetValue(ShowTextLastProperty);
            set
            {
                if (ShowTextLast == value)
                {
                    return;
                }
                SetValue(ShowTextLastProperty, value);
                OnPropertyChanged();
            }
        }

        public string InfoText
        {
            get => (string)GetValue(InfoTextProperty);
            set
            {
                if (string.Equals(InfoText, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(InfoTextProperty, value);
                OnPropertyChanged();
            }
        }

        public bool ShowInfoText
        {
            get => (bool)GetValue(ShowInfoTextProperty);
            set
            {
                if (ShowInfoText == value)
                {
                    return;
                }
                SetValue(ShowInfoTextProperty, value);
                OnPropertyChanged();
            }
        }

        public CustomCheckbox()
        {
            // Must run first: the named elements assigned below are created while the XAML loads.
            InitializeComponent();
            // Setting each element's BindingContext to this control lets its bindings resolve
            // against these properties rather than whatever context the host page passes down.
            imageUnchecked.BindingContext = this;
            imageChecked.BindingContext = this;
            lblCheckboxTextFirst.BindingContext = this;
            lblCheckboxTextLast.BindingContext = this;
            stkCheckbox.BindingContext = this;
            lblInfoText.BindingContext = this;
            stkInfo.BindingContext = this;
        }
    }
}
