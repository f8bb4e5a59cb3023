/*
 * Turns a bool-like binding value into Visibility: true shows, false collapses, and a parameter of
 * "true" swaps the two. The value and the parameter are both parsed from their ToString text, so a
 * value that is not a bool string, including null, gives Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Utilities.UI.Converters
{
	public class BooleanToVisibleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility visibility = Visibility.Collapsed;
			bool boolResult = false;
			string parameterString = parameter?.ToString();
			// A null or unparseable parameter leaves boolResult false, which means no inversion.
			bool.TryParse(parameterString, out boolResult);
			string sourceString = value?.ToString();
			bool sourceBool = false;
			if (bool.TryParse(sourceString, out sourceBool))
			{
				if (boolResult)
				{
					visibility = !sourceBool ? Visibility.Visible : Visibility.Collapsed;
				}
				else
				{
					visibility = sourceBool ? Visibility.Visible : Visibility.Collapsed;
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
