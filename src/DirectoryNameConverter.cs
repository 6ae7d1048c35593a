using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;

namespace SelleVan
{
    /// <summary>
    /// Provides value converter for getting the directory from a file path
    /// </summary>
    public class DirectoryNameConverter : IValueConverter
    {
        /// <summary>
        /// Converts the value
        /// </summary>
        /// <param name="value">The value being passed in</param>
        /// <param name="targetType">The ouput's type</param>
        /// <param name="parameter">The parameter passed in</param>
        /// <param name="culture">Culture info</param>
        /// <returns>Returns the directory from the path</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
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
            if (!String.IsNullOrEmpty(filePath))
            {
                // For example, "C:\Videos\clip.mp4" becomes "C:\Videos". A root such as "C:\"
                // gives null.
                return Path.GetDirectoryName(filePath);
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Converts a value. Not Supported.
        /// </summary>
        /// <param name="value">The value being passed in</param>
        /// <param name="targetType">The ouput's type</param>
        /// <param name="parameter">The parameter passed in</param>
        /// <param name="culture">Culture info</param>
        /// <returns>No return</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is only meant for one-way bindings.
            throw new NotSupportedException("DirectoryNameConverter only supports one way binding");
        }
    }
}
