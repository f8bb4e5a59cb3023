using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Utilities.Extensions
{
    public static class StringExtension
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsExistsFile(this string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path);
        }

        public static bool IsExistsFolder(this string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        public static string Format(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// Formats with the invariant culture, for text that is sent or stored rather than shown.
        /// </summary>
        public static string FormatEx(this string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        public static string Combine(this string path, params string[] paths)
        {
            var parts = new string[paths.Length + 1];
            parts[0] = path;
            paths.CopyTo(parts, 1);
            return Path.Combine(parts);
        }

        public static bool TryToEnum<T>(this string value, ref T result) where T : struct
        {
            if (Enum.TryParse(value, true, out T parsed))
            {
                result = parsed;
                return true;
            }
            return false;
        }

        public static bool IsValidEmail_Web(this string email)
        {
            return !string.IsNullOrEmpty(email) && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// An activation code is letters and digits, optionally grouped with hyphens.
        /// </summary>
        public static bool IsValidEmail_ActiveCode(this string code)
        {
            return !string.IsNullOrEmpty(code) && Regex.IsMatch(code.Trim(), @"^[A-Za-z0-9]+(-[A-Za-z0-9]+)*$");
        }
    }
}
