/*
 * Picks a background colour for a numeric state, using the same codes 10, 30, 40 and 50 as
 * EstadoIntToTextConverter; ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DORDAVIO.Converters
{
	public class EstadoIntToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			// Unboxing needs a boxed int: null, or a long or string value, throws here.
			int EstadoInt = (int)value;
			switch (EstadoInt)
			{
				case 30:
					return Color.FromHex("#E3F0CA");
				case 50:
					return Color.FromHex("#FFE2D4");
				case 10:
					return Color.FromHex("#F9F0BA");
				case 40:
					return Color.FromHex("#F8A699");
				// Any other code, such as 20, gets the #CFEDFA default.
				default:
					return Color.FromHex("#CFEDFA");
			}
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
