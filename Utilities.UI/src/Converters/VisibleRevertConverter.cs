/*
 * Inverts a Visibility binding value: Visible becomes Collapsed, or Hidden when the parameter
 * parses as true, and Hidden or Collapsed become Visible. The value is parsed from its ToString
 * text with Enum.TryParse, so null or text that is not a Visibility name gives Collapsed.
 * ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Utilities.UI.Converters
{
	public class VisibleRevertConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility visibility = Visibility.Collapsed;
			bool boolResult = false;
			string parameterString = parameter?.ToString();
			bool.TryParse(parameterString, out boolResult);
			Visibility visibilityResult = Visibility.Visible;
			string sourceString = value?.ToString();
			if (Enum.TryParse(sourceString, out visibilityResult))
			{
				if (boolResult)
				{
					visibility = visibilityResult == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
				}
				else
				{
					visibility = visibilityResult == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
				}

			}
			return visibility;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
