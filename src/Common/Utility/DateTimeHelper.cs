/*
 * Converts between .NET date values and Unix time in seconds or milliseconds, plus week numbers
 * and timestamp strings. Every Unix conversion adds to or subtracts from the shared UTC epoch held
 * in unixEpoche.
 */
using System;
using System.Globalization;

namespace Common.Utility
{
	public static class DateTimeHelper
	{
        private static DateTime unixEpoche = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        
        public static long Now()
        {
            // The cast truncates fractional milliseconds.
            return (long)(DateTime.UtcNow - unixEpoche).TotalMilliseconds;
        }

        public static int NowInSeconds()
        {
            return (int)System.Math.Floor((DateTime.UtcNow - unixEpoche).TotalSeconds);
        }

        public static long ToUnixTimeMs(long ticks)
        {                                                                       // ticks in a Milli-Second.
            // ticks are taken as DateTime.Ticks of a UTC value. Integer division truncates toward
            // zero, so epoch ticks plus 15,000 gives 1.
            long unixTime = ticks - unixEpoche.Ticks;                           //         10,000

            unixTime /= TimeSpan.TicksPerMillisecond;

            return unixTime;
        }

        public static int ToUnixTimeS(long ticks)
        {                                                                       // ticks in a Second.
            long unixTime = ticks - unixEpoche.Ticks;                           //         10,000,000

            // Truncation toward zero means one tick before the epoch still gives 0.
            unixTime /= TimeSpan.TicksPerSecond;
            
            return (int)unixTime;
        }

		/// <summary>
		/// Converts a unix time timestamp into a .Net DateTime instance.
		/// </summary>
		/// <param name="unixTimeSecs">Unix Timestamp in seconds.</param>
		/// <returns>.Net DateTime instance</returns>
		public static DateTime UnixTimeToDateTime(int unixTimeSecs)
		{
			var time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// The result has DateTimeKind.Utc.
			return time.AddSeconds(unixTimeSecs);
		}

        /// <summary>
        /// Converts the date and time to a UNIX timestamp in milliseconds.
        /// </summary>
        public static long ToUnixTimeMs(this DateTime date)
        {
            // ToUniversalTime treats Unspecified values as local time and leaves Utc values
            // unchanged.
            return (long)(date.ToUniversalTime() - unixEpoche).TotalMilliseconds;
        }

        /// <summary>
        /// Converts the date and time to a UNIX timestamp in seconds.
        /// </summary>
        public static int ToUnixTimeSecs(this DateTime date)
        {
            // Floor rounds pre-epoch times down, so half a second before the epoch gives -1, not
            // 0.
            return (int)System.Math.Floor((date.ToUniversalTime() - unixEpoche).TotalSeconds);
        }

        public static int GetWeekOfYear(this DateTime date)
        {
            // Weeks start on Sunday, and week 1 is the first full Sunday-started week; days before
            // it count in the previous year's last week.
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(
                date,
                CalendarWeekRule.FirstFullWeek,
                DayOfWeek.Sunday);
        }
        
        public static string ToShortTZStandardString(this DateTime date, int fractionalSecondsDigits = 3)
        {
            if (fractionalSecondsDigits > 7)
                throw new ArgumentOutOfRangeException("fractionalSecondsDigits");
            
            // The 3- and 7-digit cases use fixed patterns. "o" also appends "Z" or an offset
            // depending on the value's Kind, which the other branches never add. The unquoted ':'
            // in the 3-digit pattern is the culture's time separator, while the built pattern
            // quotes it.
            if (3 == fractionalSecondsDigits)
                return date.ToString("yyyy-MM-ddTHH:mm:ss.fff");
            else if (7 == fractionalSecondsDigits)
                return date.ToString("o");
            else
                return date.ToString(string.Format("yyyy-MM-ddTHH':'mm':'ss.{0}", new string('f', fractionalSecondsDigits)));
        }
	}
}
