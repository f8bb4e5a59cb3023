/*
 * Converts numeric timestamps to local DateTime values and produces epoch-based second and
 * millisecond timestamps. ConvertDateTimeAuto guesses the unit from the value's size. It takes the
 * span from January 1 of the base year to DateTime.MaxValue and tests the value against that span
 * in seconds, then milliseconds, then ticks, passing it to the matching private helper. Negative
 * or oversized values yield the current local time, and the oversized ones also write a trace
 * warning. The timestamp members subtract a fixed epoch tick count from UTC ticks and divide by
 * the unit size.
 */
using System;
using System.Diagnostics;

namespace Utilities.Converts
{
    public static class ConvertDateTime
    {
        /// <summary>  
        /// 日期格式化(美/英)，MM-dd-yyyy  
        /// </summary>  
        public const string dateFormat_EN = "MM-dd-yyyy";

        /// <summary>  
        /// 日期格式化(中/日/韩)，yyyy-MM-dd  
        /// </summary>  
        public const string dateFormat_CN = "yyyy-MM-dd";

        /// <summary>  
        /// 时间格式化(英)，MM-dd-yyyy HH:mm:ss  
        /// </summary>  
        public const string dateTimeFormat_EN = "MM-dd-yyyy HH:mm:ss";

        /// <summary>  
        /// 时间格式化(中/日/韩)，yyyy-MM-dd HH:mm:ss  
        /// </summary>  
        public const string dateTimeFormat_CN = "yyyy-MM-dd HH:mm:ss";

        /// <summary>  
        /// 时间戳转化成DateTime格式的时间  
        /// </summary>  
        /// <param name="value"></param>  
        /// <returns></returns>  
        public static DateTime ConvertDateTimeAuto(double value, int fromYear = 1970)
        {
            // The cast truncates toward zero, so 1570351800.9 is handled as 1570351800 and any
            // fraction is lost before the unit is detected.
            return ConvertDateTimeAuto((long)value, fromYear);
        }

        /// <summary>
        /// 自适应时间戳格式
        /// 若超出DateTime限制将返回时间戳当前时间
        /// </summary>
        /// <param name="value">时间戳值</param>
        /// <param name="fromYear"></param>
        /// <returns></returns>
        public static DateTime ConvertDateTimeAuto(long value, int fromYear = 1970)
        {
            // Negative values, meaning moments before January 1 of the base year, are not
            // converted; the current local time is returned instead.
            if (value < 0)
            {
                return DateTime.Now;
            }
            DateTime date = DateTime.Now;
            // This span sets the unit thresholds: for fromYear 1970 it is about 2.534e11 seconds,
            // 2.534e14 milliseconds or 2.534e18 ticks. So 1570351800 is read as seconds and
            // 1570351800031 as milliseconds, while a millisecond value below 2.534e11 (before
            // early 1978) is read as seconds. A fromYear outside 1..9999 makes the DateTime
            // constructor throw.
            TimeSpan span = DateTime.MaxValue - new DateTime(fromYear, 1, 1);
            //1. 时间戳格式秒，如:1570351800
            if (value <= span.TotalSeconds)
            {
                date = ConvertDateTimeFromSeconds(value, fromYear);
            }
            //2. 时间戳格式毫秒如:1570351800031
            else if (value <= span.TotalMilliseconds)
            {
                date = ConvertDateTimeFromMilliseconds(value, fromYear);
            }
            //3. 时间戳格式Ticks
            else if (value <= span.Ticks)
            {
                date = ConvertDateTimeFromTicks(value, fromYear);
            }
            else
            {
                Trace.TraceWarning($"convert datetime from <{value}> failed");
            }

            return date;
        }

        /// <summary>
        /// 从秒数获取DateTime
        /// </summary>
        /// <param name="seconds"></param>
        /// <param name="fromYear"></param>
        /// <returns></returns>
        private static DateTime ConvertDateTimeFromSeconds(long seconds, int fromYear = 1970)
        {
            DateTime startTime = new DateTime(fromYear, 1, 1);
            DateTime date = DateTime.Now;
            double span = (DateTime.MaxValue - startTime).TotalSeconds;
            if (seconds <= span)
            {
                // The base date has Unspecified kind, which ToLocalTime treats as UTC, so the
                // result is the local-time equivalent of a UTC offset counted from the base year.
                date = startTime.AddSeconds(seconds).ToLocalTime();
            }
            else
            {
                Trace.TraceWarning($"convert datetime from seconds of <{seconds}> failed");
            }
            return date;
        }

        /// <summary>
        /// 从毫秒数获取DateTime
        /// </summary>
        /// <param name="milliseconds"></param>
        /// <param name="fromYear"></param>
        /// <returns></returns>
        private static DateTime ConvertDateTimeFromMilliseconds(long milliseconds, int fromYear = 1970)
        {
            DateTime startTime = new DateTime(fromYear, 1, 1);
            DateTime date = DateTime.Now;
            double span = (DateTime.MaxValue - startTime).TotalMilliseconds;
            if (milliseconds <= span)
            {
                date = startTime.AddMilliseconds(milliseconds).ToLocalTime();
            }
            else
            {
                Trace.TraceWarning($"convert datetime from milliseconds of <{milliseconds}> failed");
            }
            return date;
        }

        /// <summary>
        /// 从Ticks获取DateTime
        /// </summary>
        /// <param name="ticks"></param>
        /// <param name="fromYear"></param>
        /// <returns></returns>
        private static DateTime ConvertDateTimeFromTicks(long ticks, int fromYear = 1970)
        {
            DateTime startTime = new DateTime(fromYear, 1, 1);
            DateTime date = DateTime.Now;
            double span = (DateTime.MaxValue - startTime).Ticks;
            if (ticks <= span)
            {
                date = startTime.AddTicks(ticks).ToLocalTime();
            }
            else
            {
                Trace.TraceWarning($"convert datetime from ticks of <{ticks}> failed");
            }

            return date;
        }

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public static long GetTimeStamp
        {
            get
            {
                // Converting back to UTC keeps the result independent of the machine's time zone.
                // Integer division drops the sub-second part, so 1.9 seconds past the epoch gives
                // 1.
                DateTime dateTime = System.DateTime.Now;
                //转为1970年1月1日以来的UTC时间
                dateTime = dateTime.ToUniversalTime();
                //1970-01-01T00:00:00
                return (dateTime.Ticks - 621355968000000000) / TimeSpan.TicksPerSecond;
            }
        }

        /// <summary>
        /// This is the same computation divided by TicksPerMillisecond; for current dates it gives
        /// a 13-digit value, which ConvertDateTimeAuto classifies as milliseconds.
        /// </summary>
        public static long GetTimeStampMs
        {
            get
            {
                DateTime dateTime = System.DateTime.Now;
                //转为1970年1月1日以来的UTC时间
                dateTime = dateTime.ToUniversalTime();
                //1970-01-01T00:00:00
                return (dateTime.Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond;
            }
        }
        /// <summary>
        /// ToUniversalTime treats Local and Unspecified values as local time and leaves Utc ones
        /// alone, so a UTC value must carry Utc kind. Dates before 1970 give negative results
        /// truncated toward zero.
        /// </summary>
        public static long GetDateTimeStamp(DateTime dateTime)
        {
            //转为1970年1月1日以来的UTC时间
            dateTime = dateTime.ToUniversalTime();
            //1970-01-01T00:00:00
            return (dateTime.Ticks - 621355968000000000) / TimeSpan.TicksPerSecond;
        }
    }
}
