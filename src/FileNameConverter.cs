using System;
using System.IO;
using System.Windows;
using System.Windows.Data;

namespace SelleVan
{
    /// <summary>
    /// Provides value converter for getting the file name with extension from a file path
    /// </summary>
    public class FileNameConverter : IValueConverter
    {
        /// <summary>
        /// Converts the value
        /// </summary>
        /// <param name="value">The value being passed in</param>
        /// <param name="targetType">The ouput's type</param>
        /// <param name="parameter">The parameter passed in</param>
        /// <param name="culture">culture info</param>
        /// <returns>Returns the file name from the path</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue arrives while the binding has no resolved source value. Returning null
            // leaves the target without a value.
            if (value == DependencyProperty.UnsetValue)
            {
                return null;
            }
            
            // A non-string value throws here. A null value casts fine and ends up as an empty
            // string.
            var filePath = (string)value;
            if (!string.IsNullOrEmpty(filePath))
            {
                // For example, "C:\Videos\clip.mp4" becomes "clip.mp4". A path ending in a
                // separator gives "".
                return Path.GetFileName(filePath);
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value being passed in</param>
        /// <param name="targetType">The ouput's type</param>
        /// <param name="parameter">The parameter passed in</param>
        /// <param name="culture">Culture info</param>
        /// <returns>Not Supported</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is only meant for one-way bindings.
            throw new NotSupportedException("FileNameConverter only supports one way binding");
        }
    }
}
