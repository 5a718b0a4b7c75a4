/*
 * Event data holding a remaining time span built from separate minute and second counts.
 */
using System;
using System.Timers;

namespace GalvoMex.Utils
{
    public class EggTimerEventArgs : EventArgs
    {
        public TimeSpan TimeLeft { get; private set; }

        public EggTimerEventArgs(int minutesLeft, int secondsLeft)
        {
            // TimeSpan carries excess seconds into minutes, so (1, 90) gives 2 minutes 30 seconds.
            TimeLeft = new TimeSpan(0, minutesLeft, secondsLeft);
        }
    }

}
