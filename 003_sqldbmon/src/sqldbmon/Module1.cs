using System;

namespace sqldbmon
{
    public class DateUtils
    {
        /// <summary>
        /// Treats the input as seconds since 1970-01-01 UTC; 621355968000000000 is that instant in
        /// ticks. The result has Utc kind, not local time. Negative values give times before the
        /// epoch.
        /// </summary>
        public static DateTime ConvertUnixTimeToDateTime(int unixTime)
        {
            // Get unix epoch date and time value
            DateTime unixEpoch = new DateTime(621355968000000000L, DateTimeKind.Utc);

            // Convert unixTime value (which is in seconds) to ticks and add unix epoch ticks value
            DateTime localDateTime = unixEpoch.AddTicks(unixTime * TimeSpan.TicksPerSecond);

            return localDateTime;
        }

        /// <summary>
        /// Returns -1, 0 or 1 by comparing the calendar date first and then the time of day.
        /// DateTimeKind is not considered.
        /// </summary>
        public static int DateCompare(DateTime date1, DateTime date2)
        {
            if (date1.Date != date2.Date)
                return DateTime.Compare(date1.Date, date2.Date);
    
            TimeSpan timeSpan1 = date1.TimeOfDay;
            TimeSpan timeSpan2 = date2.TimeOfDay;
            if (timeSpan1 == timeSpan2)
                return 0;

            return (timeSpan1 < timeSpan2) ? -1 : 1;
        }
    }

    static class Module1
    {
        /// <summary>
        /// Comparison for List.Sort that orders sessions by ascending login time; equal times keep
        /// no set order.
        /// </summary>
        public static int CompareSessionLoginTimes(OracleServerSession sess1, OracleServerSession sess2)
        {
            return DateUtils.DateCompare(sess1.GetLoginTime(), sess2.GetLoginTime());
        }
        public static DateTime ConvertUnixTime(int epoch)
        {
            return DateUtils.ConvertUnixTimeToDateTime(epoch);
        }
    } // static class Module1

} // namespace sqldbmon
