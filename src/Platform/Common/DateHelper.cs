using System;

namespace IS.DaldeNia.Platform.Common
{
    /// <summary>
    /// Bounds of a day for period filters; null stays null.
    /// </summary>
    public static class DateHelper
    {
        public static DateTime? StartOfDay(this DateTime? date)
        {
            return date.HasValue ? date.Value.Date : (DateTime?)null;
        }

        /// <summary>
        /// The last instant of the day that the database's datetime holds (23:59:59.997).
        /// </summary>
        public static DateTime? EndOfDay(this DateTime? date)
        {
            return date.HasValue ? date.Value.Date.AddDays(1).AddMilliseconds(-3) : (DateTime?)null;
        }
    }
}
