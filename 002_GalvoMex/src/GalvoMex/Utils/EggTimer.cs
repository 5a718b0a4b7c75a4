using System;
using System.Timers;

namespace GalvoMex.Utils
{
  /// <summary>
  /// EggTimer.
  /// </summary>
  public partial class EggTimer : IDisposable
  {
    private readonly Timer _timer;
    private TimeSpan _durationForReset;

    /// <summary>
    /// Occurs when the timer has run down.
    /// </summary>
    public event EventHandler TimerDone;

    /// <summary>
    /// Occurs on every tick of the timer.
    /// </summary>
    public event EventHandler<EggTimerEventArgs> TimerElapsing;

    /// <summary>
    /// Gets the minutes.
    /// </summary>
    /// <value>
    /// The minutes.
    /// </value>
    public int Minutes { get; private set; }

    /// <summary>
    /// Gets the seconds.
    /// </summary>
    /// <value>
    /// The seconds.
    /// </value>
    public int Seconds { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="EggTimer" /> class.
    /// </summary>
    /// <param name="totalTime">The total time.</param>
    public EggTimer(TimeSpan totalTime) : this() => Reset(totalTime);

    /// <summary>
    /// Initializes a new instance of the <see cref="EggTimer" /> class.
    /// </summary>
    /// <param name="seconds">The seconds.</param>
    public EggTimer(int seconds) : this(0, seconds)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EggTimer" /> class.
    /// </summary>
    /// <param name="minutes">The minutes.</param>
    /// <param name="seconds">The seconds.</param>
    public EggTimer(int minutes, int seconds) : this()
    {
      if (minutes < 0)
      {
        minutes = 0;
      }

      if (seconds < 0)
      {
        seconds = 0;
      }

      // TimeSpan carries surplus seconds, so (2, 75) starts at 3:15.
      Reset(new TimeSpan(0, minutes, seconds));
    }

    private EggTimer()
    {
      // The timer fires every second until stopped, raising Elapsed on a thread-pool thread.
      _timer = new Timer(1000)
      {
        AutoReset = true
      };
      _timer.Elapsed += TimerElapsed;
    }

    private void TimerElapsed(object sender, ElapsedEventArgs e)
    {
      var hasMinutes = Minutes > 0;
      // Finishing is checked before counting down, so a tick at 0:01 ends the countdown straight
      // to 0:00 rather than passing through it.
      var hasSeconds = Seconds > 1;

      if (!hasMinutes && !hasSeconds)
      {
        _timer.Stop();
        Seconds = 0;
        Minutes = 0;

        var hasEvent = TimerDone != null;
        if (hasEvent)
          TimerDone(this, new EventArgs());
      }
      else
      {
        var remainingSeconds = Seconds;
        if (remainingSeconds == 0)
        {
          var remainingMinutes = Minutes;
          Minutes = remainingMinutes - 1;
          Seconds = 59;
        }
        else
        {
          Seconds = remainingSeconds - 1;
        }
      }

      // The local copy keeps the handler from turning null between the check and the call if a
      // subscriber leaves meanwhile.
      var timerElapsingHandler = TimerElapsing;
      var eventAssigned = timerElapsingHandler != null;

      // This also fires after TimerDone, reporting 0:00.
      if (eventAssigned)
        timerElapsingHandler(this, new EggTimerEventArgs(Minutes, Seconds));
    }

    /// <summary>
    /// Starts this instance.
    /// </summary>
    public void Start() => _timer.Start();

    /// <summary>
    /// Stops this instance.
    /// </summary>
    public void Stop() => _timer.Stop();

    /// <summary>
    /// Resets this instance.
    /// </summary>
    public void Reset()
    {
      Reset(_durationForReset);
    }

    /// <summary>
    /// Resets the specified total time.
    /// </summary>
    /// <param name="duration">The total time.</param>
    public void Reset(TimeSpan duration)
    {
      var totalSeconds = duration.TotalSeconds;
      // Hours fold into minutes and fractions are dropped, so 1 h 30.7 s gives 60:30.
      Minutes = (int) (totalSeconds / 60);
      Seconds = (int) (totalSeconds % 60);
      // Kept so the parameterless Reset restores this duration. Resetting does not stop a running
      // timer.
      _durationForReset = duration;
    }

    /// <summary>
    /// Gets a value indicating whether this instance is running.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is running; otherwise, <c>false</c>.
    /// </value>
    public bool IsRunning => _timer.Enabled;

    /// <summary>
    /// Finalizes an instance of the <see cref="EggTimer" /> class.
    /// </summary>
    ~EggTimer() => Dispose();

    public void Dispose()
    {
      _timer.Stop();
      _timer.Elapsed -= TimerElapsed;
      _timer.Dispose();
      GC.SuppressFinalize(this);
    }
  }
}
