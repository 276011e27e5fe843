/*
 * Decodes the bound base64 string once per conversion. The image source opens a fresh stream over
 * those bytes each time it is read.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace DORDAVIO.Converters
{
    /// <summary>
    /// Image from base64 data (a saving tip's imagen); none when empty.
    /// </summary>
    public class Base64ToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string base64 = value as string;
            if (string.IsNullOrEmpty(base64))
                return null;
            // Text that is not valid base64 throws FormatException here, during binding, not later
            // when the image loads.
            byte[] datos = System.Convert.FromBase64String(base64);
            return ImageSource.FromStream(() => new MemoryStream(datos));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
