/*
 * One-way binding converter that maps a numeric index from 0 to 4 onto a font weight from a fixed
 * table.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AllaZo.View.Windows
{
    public class IndexToFontWeightConverter : IValueConverter
    {
        /// <summary>
        /// SemiBold at both ends, Medium in between.
        /// </summary>
        private static readonly FontWeight[] _values = new[] { FontWeights.SemiBold, FontWeights.Medium, FontWeights.Medium, FontWeights.Medium, FontWeights.SemiBold };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                double num = (double)value;
                // Non-double values and indexes outside 0..4 give UnsetValue; fractions are
                // truncated, so 3.9 picks index 3 (Medium).
                if ((num >= 0.0) && (num < _values.Length))
                {
                    int index = (int)num;
                    return _values[index];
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
