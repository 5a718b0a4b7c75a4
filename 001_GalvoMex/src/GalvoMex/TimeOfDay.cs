/*
 * Holds a clock time as a DateTime whose date is the local date at construction. Each component is
 * range-checked, and Now and UtcNow build values from the current clock. Formatting is passed
 * through to the DateTime.
 */
using System;

namespace GalvoMex
{
    public struct TimeOfDay
    {
        /// <summary>
        /// Only the time parts are exposed. default(TimeOfDay) skips the constructor and reads as
        /// 00:00:00.000.
        /// </summary>
        private DateTime _time;

        public static readonly TimeOfDay MaxValue;

        public static readonly TimeOfDay MinValue;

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

        static TimeOfDay()
        {
            // MaxValue is the last millisecond of a day.
            MaxValue = new TimeOfDay(23, 59, 59, 999);
            MinValue = new TimeOfDay(0, 0, 0, 0);
        }

        /// <summary>
        /// Missing parts become zero. For example, TimeOfDay(7, 30) chains through to 07:30:00.000.
        /// </summary>
        public TimeOfDay(int hour, int minute) : this(hour, minute, 0)
        {
        }

        public TimeOfDay(int hour, int minute, int second) : this(hour, minute, second, 0)
        {
        }

        public TimeOfDay(int hour, int minute, int second, int millisecond)
        {
            bool flag = hour < 0 || hour > 23;
            if (flag)
            {
                throw new ArgumentOutOfRangeException(dl.vr(47236));
            }
            bool flag2 = minute < 0 || minute > 59;
            if (flag2)
            {
                throw new ArgumentOutOfRangeException(dl.vr(47199));
            }
            bool flag3 = second < 0 || second > 59;
            if (flag3)
            {
                throw new ArgumentOutOfRangeException(dl.vr(48112));
            }
            // Hour, minute and second are checked first, so with several bad arguments the hour
            // error is the one reported. A valid millisecond builds the DateTime and returns;
            // otherwise the constructor throws.
            bool flag4 = millisecond >= 0 && millisecond <= 999;
            if (flag4)
            {
                // DateTime.Now supplies only the date. The time always comes from the arguments.
                DateTime now = DateTime.Now;
                _time = new DateTime(now.Year, now.Month, now.Day, hour, minute, second, millisecond);
                return;
            }
            throw new ArgumentOutOfRangeException(dl.vr(48009));
        }

        public static TimeOfDay Now
        {
            get
            {
                return FromDateTime(DateTime.Now);
            }
        }

        public static TimeOfDay UtcNow
        {
            get
            {
                // Only the UTC clock fields are used, and the constructor still stores today's
                // local date.
                return FromDateTime(DateTime.UtcNow);
            }
        }

        public static TimeOfDay FromDateTime(DateTime dateTime)
        {
            return new TimeOfDay(dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);
        }

        public string ToString(string format)
        {
            // The format applies to the whole DateTime, so date specifiers show the construction
            // date.
            return _time.ToString(format);
        }

        public override string ToString()
        {
            // The current culture's short time pattern drops seconds and milliseconds. For
            // example, 07:30:15 shows as 7:30 AM under en-US.
            return _time.ToShortTimeString();
        }
    }
}
