using System;
using System.Globalization;
using Xamarin.Forms;

namespace DORDAVIO.Converters
{
    /// <summary>
    /// Hides a counter that is zero or empty: true only for a non-zero count.
    /// </summary>
    public class ZeroToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return int.TryParse(value?.ToString(), out int cuenta) && cuenta != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
