/*
 * Picks the image name for a checkbox-like view from a boolean binding. Only a boxed true gives
 * "check_on"; false, null or any non-bool value gives "check_off". ConvertBack throws, so this
 * suits only one-way bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    public class CheckImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value)
            {
                return "check_on";
            }
            else
            {
                return "check_off";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
