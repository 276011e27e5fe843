/*
 * Chooses an icon for a two-letter document type code by picking a Base64 string from
 * Base64StringImages and decoding it into an ImageSource. Several codes share one image, and
 * ConvertBack throws, so bindings must be one-way.
 */
using DORDAVIO.Clases;
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace DORDAVIO.Converters
{
    public class TipoDocumentoToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string StringBase64 = "";
            // Codes match exactly and case-sensitively, so "fv" or a null value hits no case and
            // leaves the initial value.
            switch ((string)value)
            {
                // AN, SN, CN, FV and CC all resolve to FacturaCorriente; giving one of them its
                // own icon means changing only that case.
                case "AN":
                    StringBase64 = Base64StringImages.FacturaCorriente;
                    break;
                case "SN":
                    StringBase64 = Base64StringImages.FacturaCorriente;
                    break;
                case "CN":
                    StringBase64 = Base64StringImages.FacturaCorriente;
                    break;
                case "FV":
                    StringBase64 = Base64StringImages.FacturaCorriente;
                    break;
                case "CC":
                    StringBase64 = Base64StringImages.FacturaCorriente;
                    break;
                // CA and RC are the only codes with images of their own.
                case "CA":
                    StringBase64 = Base64StringImages.CuentaAgrupada;
                    break;
                case "RC":
                    StringBase64 = Base64StringImages.ReciboDeCaja;
                    break;
            }

            // The lambda runs whenever the image source asks for a stream, decoding the Base64
            // text into a fresh MemoryStream each time.
            return ImageSource.FromStream(() => new MemoryStream(System.Convert.FromBase64String(StringBase64)));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
