/*
 * Converts a string to a nullable DateTime, reading a whole number as a Unix timestamp in local
 * time and other text with DateTime.TryParse, or giving null when neither works.
 */
namespace System
{
    static public class TimeExtensions
    {
        public static DateTime? ToDateTime(this string timeStamp)
        {
            long ticks = 0;
            if (long.TryParse(timeStamp, out ticks))
            {
                DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                // Over 10 characters counts as milliseconds, otherwise seconds.
                TimeSpan toNow = new TimeSpan(ticks * (timeStamp.Length > 10 ? TimeSpan.TicksPerMillisecond : TimeSpan.TicksPerSecond));
                return startTime.Add(toNow);
            }
            else
            {
                DateTime dt = DateTime.Now;
                if (DateTime.TryParse(timeStamp, out dt))
                {
                    return dt;
                }
                else
                {
                    return null;
                }
            }
        }

    }
}
