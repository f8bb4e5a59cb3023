/*
 * One-way binding converter that maps a numeric index from 0 to 4 onto a number from a fixed
 * table.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AllaZo.View.Windows
{
    public class IndexToValueConverter : IValueConverter
    {
        private static readonly int[] _values = new[] { 18, 24, 27, 30, 34 };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                double num = (double)value;
                // Anything else, including non-double input, yields UnsetValue; 2.7 truncates to
                // index 2 and returns 27.0, boxed as a double rather than an int.
                if ((num >= 0.0) && (num < _values.Length))
                {
                    int index = (int)num;
                    return (double)_values[index];
                }
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
