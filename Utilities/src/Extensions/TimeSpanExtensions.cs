/*
 * Compares TimeSpans at 10 ms or 1 ms resolution and rescales the millisecond field between a 0–59
 * scale and a 0–999 scale. Each comparison first reduces both values to whole units of total
 * milliseconds with a truncating cast, then compares the two longs, so differences finer than the
 * unit are ignored. To100Radix and To60Radix rebuild a TimeSpan from its day, hour, minute and
 * second components with only the millisecond part replaced, and ToStringEX formats whole minutes
 * and seconds.
 */
using System;
using System.Diagnostics;

namespace Utilities.Extensions
{
    public static class TimeSpanExtensions
    {
        #region Two Digit Milliseconds
        /// <summary>
        /// Truncates toward zero: 1,234 ms and 1,239 ms both give 123 and compare equal, while
        /// 1,239 and 1,240 give 123 and 124; -9 ms and 9 ms both give 0.
        /// </summary>
        private static long ToTenMilliseconds(this TimeSpan ts)
        {
            return (long)(ts.TotalMilliseconds / 10d);
        }

        /// <summary>
        /// 判断两个时间是否相等（显示值一样，例如2:45时 11.11.111和11.11.123），精确到10毫秒
        /// </summary>
        public static bool EqualsTwoDigitsMilliseconds(this TimeSpan t1, TimeSpan t2)
        {
            return (t1.ToTenMilliseconds() == t2.ToTenMilliseconds());
        }

        /// <summary>
        /// 判断o1是否比o2小（小于2:45时，13.xx.xx 会算成13.0.0）。精确到10毫秒
        /// </summary>
        public static bool LessThanTwoDigitsMilliseconds(this TimeSpan t1, TimeSpan t2)
        {
            return (t1.ToTenMilliseconds() < t2.ToTenMilliseconds());
        }

        /// <summary>
        /// 判断o1是否比o2小或者相等（小于等于2:45时，13.xx.xx 会算成13.0.0）。精确到10毫秒
        /// </summary>
        public static bool LessThanOrEqualTwoDigitsMilliseconds(this TimeSpan t1, TimeSpan t2)
        {
            return (t1.ToTenMilliseconds() <= t2.ToTenMilliseconds());
        }

        /// <summary>
        /// 判断o1是否比o2大。精确到10毫秒
        /// </summary>
        public static bool GreaterThanTwoDigitsMilliseconds(this TimeSpan t1, TimeSpan t2)
        {
            return (t1.ToTenMilliseconds() > t2.ToTenMilliseconds());
        }

        /// <summary>
        /// 判断o1是否比o2大或者相等。精确到10毫秒
        /// </summary>
        public static bool GreaterThanOrEqualTwoDigitsMilliseconds(this TimeSpan t1, TimeSpan t2)
        {
            return (t1.ToTenMilliseconds() >= t2.ToTenMilliseconds());
        }

        /// <summary>
        /// 同Compare方法。精确到10毫秒
        /// </summary>
        public static int CompareToTwoDigitsMilliseconds(this TimeSpan t1, TimeSpan t2)
        {
            return t1.ToTenMilliseconds().CompareTo(t2.ToTenMilliseconds());
        }
        #endregion

        #region Milliseconds
        /// <summary>
        /// Drops sub-millisecond ticks the same way, so 1.0 ms and 1.9 ms are equal.
        /// </summary>
        private static long ToMilliseconds(this TimeSpan ts)
        {
            return (long)ts.TotalMilliseconds;
        }

        /// <summary>
        /// 判断两个时间是否相等（显示值一样，例如2:45时 11.11.111和11.11.123，但时间不相等）。精确到1毫秒
        /// </summary>
        public static bool EqualsMilliseconds(this TimeSpan t1, TimeSpan t2)
        {
            return (t1.ToMilliseconds() == t2.ToMilliseconds());
        }

        /// <summary>
        /// 判断o1是否比o2小（小于2:45时，13.xx.xx 会算成13.0.0）。精确到1毫秒
        /// </summary>
        public static bool LessThanMilliseconds(this TimeSpan t1, TimeSpan t2)
        {
            return (t1.ToMilliseconds() < t2.ToMilliseconds());
        }

        /// <summary>
        /// 判断o1是否比o2小或者相等（小于等于2:45时，13.xx.xx 会算成13.0.0）。精确到1毫秒
        /// </summary>
        public static bool LessThanOrEqualMilliseconds(this TimeSpan t1, TimeSpan t2)
        {
            return (t1.ToMilliseconds() <= t2.ToMilliseconds());
        }

        /// <summary>
        /// 判断o1是否比o2大. 精确到1毫秒
        /// </summary>
        public static bool GreaterThanMilliseconds(this TimeSpan t1, TimeSpan t2)
        {
            return (t1.ToMilliseconds() > t2.ToMilliseconds());
        }

        /// <summary>
        /// 判断o1是否比o2大或者相等。精确到1毫秒
        /// </summary>
        public static bool GreaterThanOrEqualMilliseconds(this TimeSpan t1, TimeSpan t2)
        {
            return (t1.ToMilliseconds() >= t2.ToMilliseconds());
        }

        /// <summary>
        /// 同Compare方法。精确到1毫秒
        /// </summary>
        public static int CompareToMilliseconds(this TimeSpan t1, TimeSpan t2)
        {
            return t1.ToMilliseconds().CompareTo(t2.ToMilliseconds());
        }
        #endregion

        /// <summary>
        /// 把毫秒从60进制转为100进制。适用于5-1的需求
        /// </summary>
        public static TimeSpan To100Radix(this TimeSpan source)
        {
            try
            {
                var ms = source.Milliseconds;
                // Reads the millisecond field as a count out of 60 and scales it to thousandths:
                // 30 becomes 500 and 45 becomes 750. Values above 60 are capped, and 60 gives
                // 1000, which the TimeSpan constructor carries into the next second; ticks below
                // one millisecond are dropped.
                var msx = (int)Math.Round(Math.Min(60, ms) / 60d * 1000d);
                return new TimeSpan(source.Days, source.Hours, source.Minutes, source.Seconds, msx);
            }
            catch (Exception ex)
            {
                // The constructor throws only when the total overflows TimeSpan's range, and the
                // input is then returned unchanged.
                Trace.TraceWarning("To100Radix (from 60) failed: " + ex.Message);
                return source;
            }
        }

        /// <summary>
        /// 把毫秒从100进制转为60进制。适用于5-1的需求
        /// </summary>
        public static TimeSpan To60Radix(this TimeSpan source)
        {
            // Math.Round uses banker's rounding: 500 ms gives 30, 75 ms gives 4.5 and rounds to 4,
            // and 999 ms gives 59.94, which rounds to 60.
            var msx = (int)Math.Round(source.Milliseconds * 60d / (double)1000);
            // Clamping keeps the field within 0–59, so 999 ms ends at 59 instead of rolling into
            // the next second, and negative fields become 0.
            msx = Math.Min(59, Math.Max(0, msx));
            return new TimeSpan(source.Days, source.Hours, source.Minutes, source.Seconds, msx);
        }

        /// <summary>
        /// "m" gives whole minutes and seconds, such as "3m7s"; any other unit gives seconds.
        /// </summary>
        public static string ToStringEX(this TimeSpan source, string unit)
        {
            // TotalMinutes is truncated and Seconds is only the seconds component, so 1 h 2 min 5
            // s gives "62m5s", and 187.9 s with any other unit gives "187s".
            return unit == "m" ? $"{(int)source.TotalMinutes}m{source.Seconds}s" : $"{(int)source.TotalSeconds}s";
        }
    }
}
