using System;

namespace IS.DaldeNia.Platform.Common
{
    /// <summary>
    /// Bounds of a day or a month for period filters; null stays null.
    /// </summary>
    public static class DateHelper
    {
        public static DateTime? StartOfDay(this DateTime? date)
        {
            return date.HasValue ? date.Value.StartOfDay() : (DateTime?)null;
        }

        public static DateTime? EndOfDay(this DateTime? date)
        {
            return date.HasValue ? date.Value.EndOfDay() : (DateTime?)null;
        }

        public static DateTime StartOfDay(this DateTime date)
        {
            return date.Date;
        }

        /// <summary>
        /// The last instant of the day that the database's datetime holds (23:59:59.997).
        /// </summary>
        public static DateTime EndOfDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddMilliseconds(-3);
        }

        /// <summary>
        /// The first day of the month.
        /// </summary>
        public static DateTime GetStartMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// The last day of the month.
        /// </summary>
        public static DateTime GetEndMonth(DateTime date)
        {
            return GetStartMonth(date).AddMonths(1).AddDays(-1);
        }
    }
}
