/*
 * Chooses a colour from a selected flag. True gives the app's "Primary" resource. Otherwise the
 * parameter "background" gives Transparent, and any other case gives Black.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAcademy
{
    public class SelectedToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value)
                return (Color)Application.Current.Resources["Primary"];

            // The parameter must be a string or null. Another type makes the cast throw.
            if (parameter != null && (string)parameter == "background")
                return Color.Transparent;

            return Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
