using System;
using System.Diagnostics.CodeAnalysis;
using GalvoMex;

#pragma warning disable 1591

namespace GalvoMex
{
    /// <summary>
    /// Represents the time of day in a 24-hour clock.
    /// </summary>
    public struct TimeOfDay
    {
        /// <summary>
        /// Holds the creation day's date as well as the time; only the time parts are exposed, but
        /// the date still shows up in ToString(format).
        /// </summary>
        DateTime _time;
        public static readonly TimeOfDay MaxValue;
        public static readonly TimeOfDay MinValue;

        static TimeOfDay()
        {
            // The largest value the constructors accept. The default struct value is 00:00 on 1
            // January of year 1, which has the same time parts as MinValue.
            MaxValue = new TimeOfDay(23, 59, 59, 999);
            MinValue = new TimeOfDay(0, 0, 0, 0);
        }

        public int Hour
        {
            get
            {
                return _time.Hour;
            }
        }

        public int Minute
        {
            get
            {
                return _time.Minute;
            }
        }

        public int Second
        {
            get
            {
                return _time.Second;
            }
        }

        public int Millisecond
        {
            get
            {
                return _time.Millisecond;
            }
        }

        /// <summary>
        /// Initializes a instance of <see cref="TimeOfDay"/> using specified hour and minute.
        /// Second and millisecond values will be initialized to zero.
        /// </summary>
        /// <param name="hour">number in range [0, 23]</param>
        /// <param name="minute">number in range [0, 59]</param>
        public TimeOfDay(int hour, int minute) : this(hour, minute, 0) { }

        /// <summary>
        /// Initializes a instance of <see cref="TimeOfDay"/> using specified hour, minute and second.
        /// Millisecond value will be initialized to zero.
        /// </summary>
        /// <param name="hour">number in range [0, 23]</param>
        /// <param name="minute">number in range [0, 59]</param>
        /// <param name="second">number in range [0, 59]</param>
        public TimeOfDay(int hour, int minute, int second) : this(hour, minute, second, 0) { }

        /// <summary>
        /// Initializes a instance of <see cref="TimeOfDay"/> using specified hour, minute, second, and millisecond
        /// </summary>
        /// <param name="hour">number in range [0, 23]</param>
        /// <param name="minute">number in range [0, 59]</param>
        /// <param name="second">number in range [0, 59]</param>
        /// <param name="millisecond">number in range [0, 999]</param>
        public TimeOfDay(int hour, int minute, int second, int millisecond)
        {
            // Each argument is checked on its own range so the exception names the argument that
            // is wrong, even though the DateTime constructor would also reject these.
            if (hour > 23 || hour < 0)
                throw new ArgumentOutOfRangeException("hour");
            // Only the year, month and day of the current local date are used, so two values with
            // equal times made on different days hold different dates.
            DateTime time = DateTime.Now;
            if (minute < 0 || minute > 59)
                throw new ArgumentOutOfRangeException("minute");
            if (second < 0 || second > 59)
                throw new ArgumentOutOfRangeException("second");
            if (millisecond < 0 || millisecond > 999)
                throw new ArgumentOutOfRangeException("millisecond");

            // For example, (9, 5, 30, 250) made on a given day stores that day at 09:05:30.250,
            // and Hour returns 9.
            _time = new DateTime(time.Year, time.Month, time.Day, hour, minute, second, millisecond);
        }

        #region Static members

        /// <summary>
        /// Gets a <see cref="TimeOfDay"/> object that is set to the current time on this computer, expressed in the local time.
        /// </summary>
        public static TimeOfDay Now
        {
            get
            {
                // The time is read from the local clock; the date of dateTime is dropped and
                // replaced by today's date in the constructor.
                return TimeOfDay.FromDateTime(DateTime.Now);
            }
        }

        /// <summary>
        /// Gets a <see cref="TimeOfDay"/> object that is set to the current time on this computer, expressed in the Coordinated Universal Time (UTC).
        /// </summary>
        public static TimeOfDay UtcNow
        {
            get
            {
                // The time parts are UTC, but the constructor pairs them with today's local date,
                // which can differ from the UTC date near midnight.
                return TimeOfDay.FromDateTime(DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Creates a new <see cref="TimeOfDay"/> instance from a <see cref="DateTime"/>
        /// </summary>
        /// <param name="dateTime"><see cref="DateTime"/> to extract time. </param>
        /// <returns>New <see cref="TimeOfDay"/> instance that has the same time of the specified <see cref="DateTime"/></returns>
        public static TimeOfDay FromDateTime(DateTime dateTime)
        {
            return new TimeOfDay(dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converts the value of the current <see cref="TimeOfDay"/> to the string representation in the given format
        /// </summary>
        /// <param name="format">A datetime format string</param>
        /// <returns>A string representation of value of the current TimeOfDay object as specified by format.</returns>
        public string ToString(string format)
        {
            // A format with date specifiers such as "d" prints the stored creation date, not a
            // fixed date.
            return _time.ToString(format);
        }

        /// <summary>
        /// Converts the value of the current <see cref="TimeOfDay"/> to the string in a format that pretty similar to Windows Time
        /// </summary>
        /// <returns>A string containing time the current TimeOfDay object in format HH:mm</returns>
        public override string ToString()
        {
            // The short-time pattern follows the current culture, so it can include seconds or an
            // AM/PM marker rather than always being HH:mm.
            return _time.ToShortTimeString();
        }

        #endregion
    }
}
