/*
 * Shows an element when the bound value has content and hides it otherwise, using Hidden so the
 * element keeps its layout space; a parameter of "true" swaps the two. Null and the empty string
 * count as no content, and any other object counts as content, including a whitespace-only string.
 * ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Utilities.UI.Converters
{
	public class NullToHiddenConvert : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{

			Visibility val = Visibility.Hidden;
			bool parameterResult = false;
			 bool.TryParse(parameter?.ToString(),out parameterResult);
			bool hasValue = false;
			if (value != null)
			{
				string text = value as string;
				if (text != null)
				{
					if (!string.IsNullOrEmpty(text))
					{
						hasValue = true;
					}
				}
				else
				{
					hasValue = true;
				}
			}
			if (!parameterResult)
			{
				val = (hasValue ? Visibility.Visible : Visibility.Hidden);
			}
			else
			{
				val = (hasValue ? Visibility.Hidden : Visibility.Visible);
			}
			return val;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
