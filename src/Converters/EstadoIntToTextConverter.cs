/*
 * Turns a numeric state into its status label for one-way display, using the same codes as the two
 * colour converters.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DORDAVIO.Converters
{
	public class EstadoIntToTextConverter : IValueConverter
	{
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed int; null or a long throws before the switch is reached.
            int EstadoInt = (int)value;
            switch (EstadoInt)
            {
                case 30:
                   return "APROBADA";
                case 50:
                   return "RECHAZADA";
                case 10:
                   return "INICIADA";
                case 40:
                   return "FALLADA";
                // Every unlisted code, for example 0 or 20, reads as ENVIADA A GATEWAY, so new
                // states show this label until they get their own case.
                default:
                   return "ENVIADA A GATEWAY";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
