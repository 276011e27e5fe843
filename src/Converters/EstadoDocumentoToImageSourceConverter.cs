/*
 * Maps a document state code to an embedded Base64 image from Base64StringImages and decodes it
 * into an ImageSource for display. Six states are recognised, and ConvertBack throws, so bindings
 * must be one-way.
 */
using DORDAVIO.Clases;
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace DORDAVIO.Converters
{
    public class EstadoDocumentoToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string StringBase64 = "";
            // The string switch is exact and case-sensitive, so "PAGO_CUPÓN" must carry the
            // accented Ó; a null or unknown code matches no case and keeps the initial value.
            switch ((string)value)
            {
                case "NO_PAGABLE":

                    StringBase64 = Base64StringImages.DocumentoNoPagable;
                    break;
                case "POR_PAGAR":
                    StringBase64 = Base64StringImages.DocumentoPorPagar;
                    break;
                case "EN_PROCESO":
                    StringBase64 = Base64StringImages.PagoEnProceso;
                    break;

                case "PAGADO":
                    StringBase64 = Base64StringImages.DocumentoPagado;
                    break;

                case "BLOQUEADO":
                    StringBase64 = Base64StringImages.PagoBloqueado;
                    break;

                case "PAGO_CUPÓN":
                    StringBase64 = Base64StringImages.CuponDePago;
                    break;
            }

            // FromStream takes a factory, so each time a stream is requested the Base64 text is
            // decoded again into a new MemoryStream rather than reusing one already read.
            return ImageSource.FromStream(() => new MemoryStream(System.Convert.FromBase64String(StringBase64)));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
