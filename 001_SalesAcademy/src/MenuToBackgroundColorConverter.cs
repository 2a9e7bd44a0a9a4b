/*
 * Returns the Primary resource colour when the bound int equals the parameter parsed as an int
 * (value 2 with parameter "2"), otherwise white. Conversion runs one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SalesAcademy
{
	public class MenuToBackgroundColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if ((int)value == int.Parse(parameter as string))
				return (Color)Application.Current.Resources["Primary"];
			else
				return Color.White;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
