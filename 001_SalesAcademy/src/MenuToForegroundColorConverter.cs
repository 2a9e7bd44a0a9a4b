/*
 * Returns white when the bound int equals the parsed parameter and black otherwise. Like the
 * background converter, it works one way only and throws if the value is not a boxed int.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SalesAcademy
{
	public class MenuToForegroundColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if ((int)value == int.Parse(parameter as string))
				return Color.White;
			else
				return Color.Black;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
