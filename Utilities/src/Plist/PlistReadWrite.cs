using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Claunia.PropertyList;

namespace Utilities.Plist
{
    /// <summary>
    /// Reads property lists (XML or binary) into plain values and writes them back as binary:
    /// dictionaries as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, integers as long,
    /// reals as double, and booleans, strings, dates and data as themselves.
    /// </summary>
    public static class PlistReadWrite
    {
        /// <summary>
        /// Null when the file is missing or is not a property list.
        /// </summary>
        public static object readPlist(string path)
        {
            try
            {
                return ToValue(PropertyListParser.Parse(path));
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"read plist <{path}> failed: {ex.Message}");
                return null;
            }
        }

        public static void writeBinary(object value, string path)
        {
            PropertyListParser.SaveAsBinary(ToPlist(value), new FileInfo(path));
        }

        private static object ToValue(NSObject item)
        {
            switch (item)
            {
                case NSDictionary dictionary:
                    return dictionary.ToDictionary(p => p.Key, p => ToValue(p.Value));
                case NSArray array:
                    return array.Select(ToValue).ToList();
                case NSNumber number:
                    if (number.isBoolean()) return number.ToBool();
                    if (number.isInteger()) return number.ToLong();
                    return number.ToDouble();
                default:
                    return item?.ToObject();
            }
        }

        private static NSObject ToPlist(object value)
        {
            switch (value)
            {
                case IDictionary dictionary:
                    var result = new NSDictionary();
                    foreach (DictionaryEntry entry in dictionary) result.Add(entry.Key.ToString(), ToPlist(entry.Value));
                    return result;
                case string or byte[]:
                    return NSObject.Wrap(value);
                case IEnumerable items:
                    return new NSArray(items.Cast<object>().Select(ToPlist).ToArray());
                case Enum:
                    return new NSNumber(Convert.ToInt64(value));
                default:
                    return NSObject.Wrap(value);
            }
        }
    }
}
