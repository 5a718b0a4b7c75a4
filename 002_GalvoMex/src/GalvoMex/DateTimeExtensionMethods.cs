/*
 * Extension methods on DateTime: time-of-day extraction, a sortable string, and week numbers in
 * which weeks start on Monday and week 1 is the first week with at least four days in the year.
 * The year-week form builds its result from the plain week number.
 */
using System;
using System.Globalization;


namespace GalvoMex
{
    public static class DateTimeExtensionMethods
    {
        public static TimeOfDay Time(this DateTime dateTime)
        {
            return TimeOfDay.FromDateTime(dateTime);
        }
        public static string ToSortableString(this DateTime dateTime)
        {
            return dateTime.ToString(DateTimeFormat.SortableDateTimePattern);
        }

        public static int ToWeekNumber(this DateTime date)
        {
            return ToWeekNumber(date, CultureInfo.CurrentCulture);
        }

        public static int ToWeekNumber(this DateTime date, CultureInfo cultureInfo)
        {
            return cultureInfo.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        public static int ToYearWeekNumber(this DateTime date)
        {
            // Uses the week's year, so 1 January 2021 gives 2020 * 100 + 53 = 202053.
            return ToYearWeekNumber(date, CultureInfo.CurrentCulture);
        }

        public static int ToYearWeekNumber(this DateTime date, CultureInfo cultureInfo)
        {
            int week = ToWeekNumber(date, cultureInfo);
            // In January, week 52 or 53 belongs to the previous year, so the year is stepped back.
            // December dates keep their own year.
            int year = date.Month == 1 && week >= 52 ? date.Year - 1 : date.Year;
            return year * 100 + week;
        }
    }
}
