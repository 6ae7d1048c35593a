using System;
using System.Globalization;
using System.Windows.Data;

namespace SelleVan
{
    /// <summary>
    /// True when the value equals the parameter; a radio button checked gives back its parameter.
    /// </summary>
    public class EqualityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? parameter : Binding.DoNothing;
        }
    }
}
