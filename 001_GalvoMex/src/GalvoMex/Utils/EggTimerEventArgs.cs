/*
 * Carries the remaining time of a countdown as a TimeSpan built from minutes and seconds.
 */
using System;

namespace GalvoMex.Utils
{
    public class EggTimerEventArgs : EventArgs
    {
        public TimeSpan TimeLeft { get; private set; }

        public EggTimerEventArgs(int minutesLeft, int secondsLeft)
        {
            TimeLeft = new TimeSpan(0, minutesLeft, secondsLeft);
        }
    }
}
