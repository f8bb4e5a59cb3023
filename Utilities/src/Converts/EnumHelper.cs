/*
 * Parses strings into enum values, ignoring case by default. TryParse holds the one check; the
 * other two methods differ only in whether a failure gives a default or an exception.
 */
using System;

namespace Utilities.Converts
{
    /// <summary>
    /// 枚举
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// 尝试解析枚举
        /// </summary>
        public static bool TryParse<T>(string value, out T result, bool ignoreCase = true)
            where T : struct, Enum
        {
            // Enum.TryParse also accepts numeric text like "42" and comma-joined names, so
            // IsDefined rejects any result that is not itself a declared member value.
            return Enum.TryParse(value, ignoreCase, out result) && Enum.IsDefined(typeof(T), result );
        }

        /// <summary>
        /// 解析枚举，失败返回默认值
        /// </summary>
        public static T ParseOrDefault<T>(string value, T defaultValue = default, bool ignoreCase = true)
            where T : struct, Enum
        {
            return TryParse<T>(value, out T result, ignoreCase) ? result : defaultValue;
        }

        /// <summary>
        /// 解析枚举，失败抛异常
        /// </summary>
        public static T ParseOrThrow<T>(string value, bool ignoreCase = true)
            where T : struct, Enum
        {
            if (TryParse<T>(value, out T result, ignoreCase))
                return result;

            throw new ArgumentException($"无法将 '{value}' 转换为枚举类型 {typeof(T).Name}");
        }
    }

}
