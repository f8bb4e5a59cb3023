/*
 * Turns a CornerRadius into a border Thickness that leaves off one side. The converter parameter
 * sets the width of the other three sides, and 1 is used when the parameter is missing or not a
 * number.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Resource.Converts
{
    public class ConvertCornerRadiusToThickness : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Thickness thickness = new Thickness(0);
            double width = 0;
            if (!double.TryParse(parameter?.ToString(), out width))
            {
                width = 1;
            }

            if (value is CornerRadius)
            {
                CornerRadius corner = (CornerRadius)value;
                // A square left corner drops the left edge; otherwise the right edge is dropped.
                // With parameter "2", CornerRadius(0,4,4,0) gives Thickness(0,2,2,2) and
                // CornerRadius(4,0,0,4) gives Thickness(2,2,0,2).
                if (corner.TopLeft == 0 || corner.BottomLeft == 0)
                {
                    thickness = new Thickness(0, width, width, width);
                }
                else
                {
                    thickness = new Thickness(width, width, 0, width);
                }
            }
            // A value that is not a CornerRadius yields a zero Thickness.
            return thickness;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
