using System;
using System.Globalization;
using Xamarin.Forms;

namespace DORDAVIO.Converters
{
    /// <summary>
    /// Only a bill whose Estado is "POR_PAGAR" can be selected and paid.
    /// </summary>
    public class EstadoToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == "POR_PAGAR";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
