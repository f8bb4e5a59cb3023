/*
 * Shows a long byte count as a short size string with a unit letter from B to T, using
 * UnitTool.GetFileSizeString with a second argument that defaults to 2 and is replaced by the
 * parameter when the parameter parses as an int. Negative sizes show "--", and a value that is not
 * a long comes back as its ToString text.
 */
using System;
using System.Windows.Data;
using Utilities.UnitConversion;

namespace Utilities.UI.Converters
{
	public class ConvertNumToDataFormate : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			int nameInt = 2;
			string result = value.ToString();
			if (parameter!=null)
			{
				int adjId = 0;
				if (int.TryParse(parameter.ToString(), out adjId))
				{
					nameInt = adjId;
				}
				
			}
			if (value is long)
			{
				long sizeInBytes = (long)value;
				if (sizeInBytes < 0)
				{
					result = "--";
				}
				else
				{
					UnitType unit = UnitType.B;
					// The unit goes in as B and is passed by ref, and the switch appends the
					// letter for the unit it holds afterwards; a unit outside these five cases
					// leaves result as the plain ToString text.
					var sizeString = UnitTool.GetFileSizeString(sizeInBytes, nameInt, ref unit);
					switch (unit)
					{
						case UnitType.B:
							result = sizeString + "B";
							break;
						case UnitType.K:
							result = sizeString + "K";
							break;
						case UnitType.M:
							result = sizeString + "M";
							break;
						case UnitType.G:
							result = sizeString + "G";
							break;
						case UnitType.T:
							result = sizeString + "T";
							break;
					}
				}
			}
			
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
