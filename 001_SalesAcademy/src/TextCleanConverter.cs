/*
 * A converter that strips trailing line breaks from bound strings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    public class TextCleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                // Only trailing carriage returns and line feeds are removed, so "abc\r\n\n"
                // becomes "abc". Leading and inner breaks stay.
                return ((string)value).TrimEnd(new char[]
                {
                    '\r',
                    '\n'
                });
            }
            // Non-string values, null included, pass through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
