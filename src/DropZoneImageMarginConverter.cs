/*
 * Computes a top-left margin that centers an image inside its container. The values must arrive in
 * the order container width, container height, image width, image height.
 */
using System;
using System.Windows;

namespace SelleVan
{
    public class DropZoneImageMarginConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Any unset binding value yields a zero margin without converting the rest.
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] == System.Windows.DependencyProperty.UnsetValue)
                    {
                        return new System.Windows.Thickness(0,0,0,0);
                    }
                }
                
                double containerWidth = System.Convert.ToDouble(values[0]);
                double containerHeight = System.Convert.ToDouble(values[1]);
                double imageWidth = System.Convert.ToDouble(values[2]);
                double imageHeight = System.Convert.ToDouble(values[3]);
                // An image larger than its container in either dimension gets no offset.
                if (containerWidth < imageWidth || containerHeight < imageHeight)
                {
                    return new System.Windows.Thickness(0, 0, 0, 0);
                }

                // Offsets are half the differences, truncated to whole units; a 301x200 container
                // with a 100x50 image gives left 100 (100.5 truncated) and top 75.
                return new System.Windows.Thickness((int)((containerWidth - imageWidth) / 2), (int)((containerHeight - imageHeight) / 2), 0, 0);
            }
            catch (Exception)
            {
            }
            // Conversion failures, and binding fewer than four values, end here with a zero
            // margin.
            return new System.Windows.Thickness(0, 0, 0, 0);
        }

        public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
