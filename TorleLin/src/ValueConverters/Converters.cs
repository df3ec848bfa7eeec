/*
 * Value converters for XAML bindings: text presence to bool, bool inversion, upper-casing, and
 * photo bytes to an ImageSource. Only InverseBoolConverter converts back; the others throw
 * NotSupportedException, so they fit one-way bindings only.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace TorleLin.ValueConverters
{
    /// <summary>True when the text is not null or empty.</summary>
    public class StringtoBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class InverseBoolConverter : IValueConverter
    {
        /// <summary>
        /// Anything other than a boolean true, including null, converts to true. ConvertBack
        /// applies the same rule, so a two-way binding inverts in both directions.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    public class StringToUpperCaseConverter : IValueConverter
    {
        /// <summary>
        /// ToUpper uses the current thread culture, not the culture argument; a null or non-string
        /// value gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as string)?.ToUpper();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Photo bytes to an image. Without bytes, a Label parameter names the placeholder image file.
    /// </summary>
    public class ByteArrayToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty array counts as no photo. The stream factory makes a new MemoryStream over
            // the same bytes each time the image is loaded.
            if (value is byte[] bytes && bytes.Length > 0)
                return ImageSource.FromStream(() => new MemoryStream(bytes));
            // Without a Label parameter that has text, the result is null and no image is shown.
            return parameter is Label placeholder && !string.IsNullOrEmpty(placeholder.Text) ? ImageSource.FromFile(placeholder.Text) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
