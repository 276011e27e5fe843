using System;
using System.Globalization;
using Xamarin.Forms;

namespace DORDAVIO.Converters
{
    /// <summary>
    /// Text of a news card: grey once read (leida), black while unread.
    /// </summary>
    public class BooleanToReadedColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Color.FromHex("#767676") : Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
