using System;
using System.IO;

namespace Utilities.UnitConversion
{
    /// <summary>
    /// Storage units, each 1024 times the one before; the short names and MByte are the same units.
    /// </summary>
    public enum UnitType
    {
        B,
        KB,
        MB,
        GB,
        TB,
        K = KB,
        M = MB,
        G = GB,
        T = TB,
        MByte = MB,
    }

    public static class UnitTool
    {
        private static readonly string[] _unitNames = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// The size in the largest unit it reaches one of, rounded to the given digits; the unit
        /// comes back through unit.
        /// </summary>
        public static string GetFileSizeString(long size, int digits, ref UnitType unit)
        {
            double value = size;
            unit = UnitType.B;
            while (value >= 1024 && unit < UnitType.TB)
            {
                value /= 1024;
                unit++;
            }
            return Math.Round(value, digits).ToString();
        }

        /// <summary>
        /// The size with its unit, such as "1.5 GB".
        /// </summary>
        public static string GetFileSizeString(long size, int digits)
        {
            var unit = UnitType.B;
            var text = GetFileSizeString(size, digits, ref unit);
            return $"{text} {_unitNames[(int)unit]}";
        }

        /// <summary>
        /// A size in bytes read from a system query; "Null" when the query gave none.
        /// </summary>
        public static string GetStorageStandard(object bytes, ref UnitType unit)
        {
            return bytes == null ? "Null" : GetFileSizeString(Convert.ToInt64(bytes), 2, ref unit);
        }

        /// <summary>
        /// The file's size in the unit; 0 when there is no such file.
        /// </summary>
        public static double GetFileSize(string path, UnitType unit)
        {
            return File.Exists(path) ? new FileInfo(path).Length / Math.Pow(1024, (int)unit) : 0;
        }
    }
}
