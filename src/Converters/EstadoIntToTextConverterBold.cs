/*
 * Maps the state codes 10, 30, 40 and 50 to a Color, with one fallback colour for the rest;
 * ConvertBack throws, so only one-way bindings work.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DORDAVIO.Converters
{
	public class EstadoIntToTextConverterBold : IValueConverter
	{
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The same unboxing rule applies: anything but a boxed int throws.
            int EstadoInt = (int)value;
            switch (EstadoInt)
            {
                case 30:
				   return Color.FromHex("#55933A");
                case 50:
				   return Color.FromHex("#CB2B34");
                case 10:
				   return Color.FromHex("#B88D38");
                case 40:
				   return Color.FromHex("#9A001E");
                // Unlisted codes get #1177B1, the same case that EstadoIntToTextConverter labels
                // ENVIADA A GATEWAY.
                default:
				   return Color.FromHex("#1177B1");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
