/*
 * Countdown timer driven by a one-second repeating System.Timers.Timer. Each tick lowers Minutes
 * and Seconds and raises SecondElapsed; at the end it stops and raises TimerFinished first. Events
 * arrive on timer threads. Reset stores the duration so that a later parameterless Reset can
 * restore it.
 */
using System;
using System.Timers;

namespace GalvoMex.Utils
{
    public class EggTimer : IDisposable
    {
        private readonly Timer _timer;
        private TimeSpan _durationForReset;

        public int Minutes { get; private set; }
        public int Seconds { get; private set; }

        public event EventHandler TimerFinished;
        public event EventHandler<EggTimerEventArgs> SecondElapsed;

        public EggTimer(TimeSpan totalTime) : this()
        {
            Reset(totalTime);
        }

        public EggTimer(int seconds) : this(0, seconds)
        {
        }

        public EggTimer(int minutes, int seconds) : this()
        {
            // Negative parts are clamped, and seconds over 59 carry over: (-3, 90) becomes 1
            // minute 30 seconds.
            if (minutes < 0)
                minutes = 0;
            if (seconds < 0)
                seconds = 0;

            Reset(new TimeSpan(0, minutes, seconds));
        }

        private EggTimer()
        {
            // Shared by the public constructors: the timer fires every 1000 ms until stopped.
            _timer = new Timer(1000)
                        {
                            AutoReset = true
                        };
            _timer.Elapsed += TimerElapsed;
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // A tick at 0:01 finishes at once, so 1:00 takes 60 ticks. A timer started at 0:00
            // finishes on its first tick.
            if (Minutes > 0 || Seconds > 1)
            {
                // Borrows a minute, for example 2:00 becomes 1:59.
                if (Seconds == 0)
                {
                    Minutes--;
                    Seconds = 59;
                }
                else
                {
                    Seconds--;
                }
            }
            else
            {
                _timer.Stop();
                Seconds = 0;
                Minutes = 0;

                // The local copy keeps an unsubscribe between the check and the call from causing
                // a null invocation.
                var timerFinishedHandler = TimerFinished;

                if (timerFinishedHandler != null)
                    timerFinishedHandler(this, EventArgs.Empty);
            }

            // The final tick also raises this event, with 0 and 0, after TimerFinished.
            var elapsedHandler = SecondElapsed;

            if (elapsedHandler != null)
                elapsedHandler(this, new EggTimerEventArgs(Minutes, Seconds));
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        public void Reset()
        {
            // Does not stop or start the timer.
            Reset(_durationForReset);
        }

        public void Reset(TimeSpan duration)
        {
            _durationForReset = duration;
            double totalSeconds = duration.TotalSeconds;
            // Hours fold into minutes, and fractions are truncated: 3750.7 seconds gives 62
            // minutes and 30 seconds.
            Minutes = (int)(totalSeconds / 60);
            Seconds = (int)(totalSeconds % 60);
        }

        public bool IsRunning => _timer.Enabled;

        ~EggTimer()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            // The handler is detached before disposal, and finalization is suppressed so cleanup
            // runs once.
            _timer.Stop();
            _timer.Elapsed -= TimerElapsed;
            _timer.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
