using System;
using System.Globalization;
using DORDAVIO.Model;
using Xamarin.Forms;

namespace DORDAVIO.Converters
{
    /// <summary>
    /// Pin image of a payment point, looked up by its id in App.PuntosResources like
    /// EsPuntoPagoToStringConverter looks up its name; none when the id is unknown.
    /// </summary>
    public class EsPuntoPagoToImagenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (PuntoPagoResource item in App.PuntosResources)
            {
                if (item.id_PuntoPago.ToString() == (string)value)
                {
                    return ImageSource.FromFile(item.RutaImagenPin);
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
