/*
 * Extension methods on DateTime that give its time of day, a formatted string, or a week number in
 * which weeks start on Monday and week 1 is the first with at least four days in the year. The
 * week number can be joined with the year into one sortable integer. Overloads without a culture
 * use the current culture's calendar.
 */
using System;
using System.Globalization;

namespace GalvoMex
{
    public static class DateTimeExtensionMethods
    {
        #region Extensions

        public static TimeOfDay Time(this DateTime dateTime)
        {
            return TimeOfDay.FromDateTime(dateTime);
        }

        #endregion

        public static string ToSortableString(this DateTime dateTime)
        {
            return dateTime.ToString(dl.vr(46282));
        }

        public static int ToWeekNumber(this DateTime date)
        {
            return ToWeekNumber(date, CultureInfo.CurrentCulture);
        }
        public static int ToWeekNumber(this DateTime date, CultureInfo cultureInfo)
        {
            // With these rules, 1 January 2021 (a Friday) falls in week 53, because its
            // Monday-to-Sunday week has only three days in 2021.
            return cultureInfo.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        public static int ToYearWeekNumber(this DateTime date)
        {
            // Combines year with week number, so 15 March 2024 in week 11 gives 202411; early-January
            // days in the previous year's week 52 or 53 take the previous year.
            return ToYearWeekNumber(date, CultureInfo.CurrentCulture);
        }

        public static int ToYearWeekNumber(this DateTime date, CultureInfo cultureInfo)
        {
            int week = ToWeekNumber(date, cultureInfo);
            int year = date.Month == 1 && week >= 52 ? date.Year - 1 : date.Year;
            // Multiplying the year by 100 leaves two digits for the week, so 1 January 2021 in
            // week 53 gives 202053.
            return year * 100 + week;
        }
    }
}
