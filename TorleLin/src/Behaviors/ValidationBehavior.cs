/*
 * Validates a Xamarin.Forms Entry against an ordered list of validators and exposes the outcome as
 * the read-only bindable IsValid. Attaching subscribes to text changes, unfocus and
 * binding-context changes, and detaching removes those three handlers. Each text change or unfocus
 * reruns the validators on the Entry's property named by PropertyName. It then recolors the text
 * and shows or clears an error message through the error style. The behavior copies the Entry's
 * BindingContext so that its own properties can be bound.
 */
using TorleLin.Validation;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace TorleLin.Behaviors
{
    public class ValidationBehavior : Behavior<Entry>
    {
        private readonly IErrorStyle _style = new BasicErrorStyle();
        private string _propertyName;
        private ObservableCollection<IValidator> _validators = new ObservableCollection<IValidator>();

        public ValidationBehavior()
        {
        }

        /// <summary>
        /// Only code holding this key can set the value, so IsValid can be assigned solely from
        /// inside this class.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly(
            "IsValid",
            typeof(bool),
            typeof(EmailValidatorBehavior),
            default(bool));

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        public string PropertyName
        {
            get => _propertyName;

            set
            {
                if (string.Equals(_propertyName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _propertyName = value;

                OnPropertyChanged(nameof(PropertyName));
            }
        }

        public ObservableCollection<IValidator> Validators
        {
            get => _validators;

            set
            {
                if (Equals(_validators, value))
                {
                    return;
                }

                _validators = value;

                OnPropertyChanged(nameof(Validators));
            }
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);

            private set
            {
                // Returning early keeps PropertyChanged from firing when a revalidation gives the
                // same result.
                if (IsValid == value)
                {
                    return;
                }

                SetValue(IsValidPropertyKey, value);

                OnPropertyChanged(nameof(IsValid));
            }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            // Transfers over the target elements BindingContext
            bindable.BindingContextChanged += Bindable_BindingContextChanged;

            bindable.TextChanged += HandleTextChanged;
            bindable.Unfocused += Bindable_Unfocused;

            // With null text at attach time nothing is checked here; the first text (typed or bound)
            // is checked as it changes.
            if (bindable.Text != null)
            {
                IsValid = Validate(bindable);
            }
        }

        private void Bindable_Unfocused(object sender, FocusEventArgs e)
        {
            IsValid = Validate((Entry)sender);
            SetColor((Entry)sender, IsValid);
        }

        private void Bindable_BindingContextChanged(object sender, EventArgs e)
        {
            // Mirroring the Entry's context lets bindings on PropertyName or Validators resolve
            // against the same source as the Entry.
            BindingContext = ((BindableObject)sender).BindingContext; // sender is the this.Target element
        }

        private void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            IsValid = Validate((Entry)sender);
            SetColor((Entry)sender, IsValid);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
            bindable.Unfocused -= Bindable_Unfocused;
            bindable.BindingContextChanged -= Bindable_BindingContextChanged;
        }

        public bool Validate(Entry entry)
        {
            var isValid = true;
            var message = "";

            foreach (var validator in Validators)
            {
                // PropertyName must name a public instance property of the Entry's runtime type,
                // such as "Text". A value that is not a string reaches the validator as null.
                var result = validator.Check(entry.GetType().GetProperty(PropertyName).GetValue(entry) as string);
                isValid &= result;

                // The loop stops at the first failure, so the message comes from that validator.
                // If A passes and B fails, C never runs and B's message is shown.
                if (!result)
                {
                    message = validator.Message;
                    break;
                }
            }

            // Coloring happens here as well, so a call from OnAttachedTo also updates the text
            // color.
            SetColor(entry, isValid);

            if (!isValid)
            {
                _style.ShowError(entry, message);
                return false;
            }

            _style.RemoveError(entry);

            return true;
        }

        private void SetColor(Entry entry, bool isValid)
        {
            // A null entry is skipped. Otherwise valid text is black and invalid text is red.
            if (entry != null)
                entry.TextColor = isValid ? Color.Black : Color.Red;
        }
    }
}
