using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Timers;
using ELROVAN.WindowManagement;

namespace ELROVAN.WindowManagement
{
    /// <summary>
    /// Class to provide desktop WorkArea's (Bounds - Taskbar) only if the collection changed.
    /// </summary>
    public class WorkAreaMonitor : IDisposable
    {
        private EventHandler<WorkAreaChangedEventArgs> WorkAreaChangedEvent;
        private readonly System.Timers.Timer _timer = new System.Timers.Timer(1000);

        /// <summary>
        /// The desktop WorkAreas.
        /// </summary>
        /// <remarks>Updated only when desktop workareas get changed. (eg by resolution update)</remarks>
        public List<Rectangle> WorkAreas { get; private set; }

        public WorkAreaMonitor(Boolean autostart = false)
        {
            // Get current Workareas
            WorkAreas = FetchWorkAreas();

            _timer.Elapsed += _timer_Elapsed;
            // Fires once per Start. The handler restarts it after its work, so ticks never overlap
            // even when fetching or a listener is slow.
            _timer.AutoReset = false;
            if (autostart)
            {
                _timer.Start();
            }
        }

        /// <summary>
        /// (Re-)Start Monitoring if they changed
        /// </summary>
        public void Start()
        {
            _timer.Start();
        }

        /// <summary>
        /// Stop Monitoring if they changed
        /// </summary>
        public void Stop()
        {
            _timer.Stop();
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            EventHandler<WorkAreaChangedEventArgs> changed = null;

            try
            {
                _timer.Stop();

                // Get current Workareas
                var workAreas = FetchWorkAreas();

                // Counts as changed when the fetched and stored lists differ in either direction,
                // but an empty fetch never replaces the stored areas.
                if (workAreas.Count > 0 &&
                    (workAreas.Any(r => !WorkAreas.Contains(r)) || WorkAreas.Any(r => !workAreas.Contains(r))))
                {
                    // save for Event
                    changed = WorkAreaChangedEvent;

                    // save new WorkAreas
                    WorkAreas = workAreas;
                }

                if (changed != null)
                {
                    var args = new WorkAreaChangedEventArgs
                    {
                        WorkAreas = workAreas,
                    };

                    try
                    {
                        changed(this, args);
                    }
                    catch (Exception ex)
                    {
                        GalvoMex.ExceptionHandler.HandleException(ex);
                    }
                    finally
                    {
                        // Restart monitoring unless a handler asked to stop
                        if (!args.StopMonitoring)
                        {
                            _timer.Start();
                        }
                    }
                }
                else 
                {
                    // With no listener the new areas are still stored and checking goes on.
                    _timer.Start();
                }
            }
            catch (Exception ex)
            {
                // take Exception only if it's not ObjectDisposedException because this are uninteresting
                if (!(ex is ObjectDisposedException))
                {
                    GalvoMex.Tracer.TraceWarning(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Blocks for at least 100 ms, including when called from the constructor. Returns an empty
        /// list if the cache field is not found, and skips screens with a zero handle.
        /// </summary>
        public List<Rectangle> FetchWorkAreas()
        {
            var result = new List<Rectangle>();
            Type screenType = typeof(Screen);

            // Clear the cached screen collection (private static field), so Screen.AllScreens gets rebuilt.
            var _screenCacheField = screenType.GetField(ey.acf(9630), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            if (_screenCacheField != null)
            {
                // Without this, Screen.AllScreens keeps returning the screens from its first call
                // and misses resolution or monitor changes.
                _screenCacheField.SetValue(null, null);

                // Pause briefly to let the display cards catch up
                System.Threading.Thread.Sleep(100);

                try
                {
                    // Get the refreshed screen collection
                    Screen[] screens = Screen.AllScreens;

                    foreach (var screen in screens)
                    {
                        // Get the screen handle (field is private)
                        var handleField = screenType.GetField(ey.acf(9638), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        if (handleField != null)
                        {
                            object value = handleField.GetValue(screen);
                            if (value != null)
                            {
                                var handle = (IntPtr)value;
                                var info = new MONITORINFOEX();

                                // Check for 0 handle
                                if (handle == IntPtr.Zero)
                                {
                                    GalvoMex.Tracer.TraceCritical(ey.acf(9649));
                                    continue;
                                }

                                // Get screen info from HMONITOR handle
                                GetMonitorInfo(new HandleRef(null, handle), info);

                                Rectangle bounds;
                                // Work Area (without Taskbar) from Monitor Info
                                bounds = Rectangle.FromLTRB(info.rcWork.Left, info.rcWork.Top, info.rcWork.Right,
                                    info.rcWork.Bottom);

                                // Remember Space with Offset
                                result.Add(bounds);
                            }
                        }
                        else
                        {
                            GalvoMex.Tracer.TraceCritical(ey.acf(9803));
                        }
                    }
                }
                catch (Exception ex)
                {
                    GalvoMex.ExceptionHandler.HandleException(ex);
                }
            }
            else
            {
                GalvoMex.Tracer.TraceCritical(ey.acf(9772));
                return result;
            }

            return result;
        }


        #region Windows API Standard

        // Signatur for external Function in C# version
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool GetMonitorInfo(HandleRef hmonitor, [In, Out] MONITORINFOEX info);

        // Monitor information structure
        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Auto)]
        class MONITORINFOEX
        {
            /// <summary>
            /// Must hold the struct size before the call so GetMonitorInfo fills the extended
            /// fields including szDevice.
            /// </summary>
            internal int cbSize = Marshal.SizeOf(typeof(MONITORINFOEX));
            internal RECT rcMonitor = new RECT();
            internal RECT rcWork = new RECT();
            internal int dwFlags = 0;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            internal char[] szDevice = new char[32];
        }

        // RECT structure to get Monitor size
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        #endregion Windows API Standart

        /// <summary>
        /// Dispose this class.
        /// </summary>
        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }
        }
    }
}
