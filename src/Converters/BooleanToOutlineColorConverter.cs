using System;
using System.Globalization;
using Xamarin.Forms;

namespace DORDAVIO.Converters
{
    /// <summary>
    /// Outline of a news card: grey once read (leida), blue while unread.
    /// </summary>
    public class BooleanToOutlineColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Color.FromHex("#E5E5E5") : Color.FromHex("#61C4D6");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
