/*
 * Turns a payment point id, bound as a string, into its display name by scanning
 * App.PuntosResources; ConvertBack throws, so only one-way bindings work.
 */
using DORDAVIO.Model;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DORDAVIO.Converters
{
    public class EsPuntoPagoToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (PuntoPagoResource item in App.PuntosResources)
            {
                // Casting value throws unless it is a string or null; if ids repeat, the first
                // match wins.
                if (item.id_PuntoPago.ToString() == (string)value)
                {
                 return  item.nm_PuntoPago;
                }
            }
            // No match, a null value or an empty list yields an empty name.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
