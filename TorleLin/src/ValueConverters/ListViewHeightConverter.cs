/*
 * Computes a list view height from the bound list's item count: rows times row height, plus
 * padding.
 */
using System;
using System.Collections;
using System.Globalization;

using Xamarin.Forms;

namespace TorleLin.ValueConverters
{
    public class ListViewHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var height = 1d;
            var totalRows = 1;
            var rowPadding = 1d;

            // A null value gives 1 * 1 + 1 = 2.
            if (value == null)
            {
                return totalRows * height + rowPadding;
            }

            // The value must implement IList. A parameter such as "40|10" gives row height 40 and
            // padding 10, parsed with invariant culture, so 3 items give 3 * 40 + 10 = 130.
            // Without a parameter both stay 1, giving count + 1.
            totalRows = (value as IList).Count;

            var stringParameter = parameter as string;
            if (!string.IsNullOrEmpty(stringParameter))
            {
                var parameters = stringParameter.Split('|');
                height = Double.Parse(parameters[0], CultureInfo.InvariantCulture);
                rowPadding = Double.Parse(parameters[1], CultureInfo.InvariantCulture);
            }

            return totalRows * height + rowPadding;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
