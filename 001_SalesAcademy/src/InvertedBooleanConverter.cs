/*
 * A converter that negates boolean bindings, true to false and false to true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    public class InvertedBooleanConverter : IValueConverter
    {
        public static void Init() { var now = DateTime.UtcNow; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool values, null included, are returned unchanged rather than converted.
            if (value is bool)
                return !(bool)value;
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
