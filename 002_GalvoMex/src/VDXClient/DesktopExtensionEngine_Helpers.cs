/*
 * Holds snapshots of a window's placement and visibility that compare by value, and queues window
 * events for the desktop extension engine. WindowLocationInfo and WindowVisibilityInfo are fixed
 * once built and override Equals and GetHashCode, so two snapshots can be compared by content.
 * WindowEventQueueMonitor pairs each event type with its arguments when queued. When an entry is
 * dequeued, it is sent to the engine's matching Process method, subject to the engine's state.
 */
namespace VDXClient
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using GalvoMex;
    using GalvoMex.Collections;

    /// <summary>
    /// This class captures the position of a window along with it's current state.
    /// </summary>
    class WindowLocationInfo
    {
        /// <summary>
        /// Sets every field once; no property has a public setter. Screen must be non-null, or
        /// Equals and GetHashCode later throw NullReferenceException.
        /// </summary>
        public WindowLocationInfo(Rectangle bounds, bool isMinimized, bool isMaximized, bool isKiosk, Screen screen)
        {
            Bounds = bounds;
            IsMinimized = isMinimized;
            IsMaximized = isMaximized;
            IsKiosk = isKiosk;
            Screen = screen;
        }

        /// <summary>
        /// Bounds, flags and Screen have private setters; only the constructor sets them.
        /// </summary>
        public Rectangle Bounds { get; private set; }
        public bool IsMinimized { get; private set; }
        public bool IsMaximized { get; private set; }
        public bool IsWindowed
        {
            // Derived from the two flags and not stored. A window that is neither minimized nor
            // maximized counts as windowed, whatever IsKiosk says.
            get { return ((IsMinimized == false) && (IsMaximized == false)); }
        }
        public bool IsKiosk { get; private set; }
        public Screen Screen { get; private set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            var other = obj as WindowLocationInfo;
            if (other == null) return false;

            // Compares Bounds, the three stored flags and Screen, but compares Screen by hash code
            // rather than with Equals. IsWindowed is left out because it follows from the flags.
            return ((Bounds.Equals(other.Bounds) == true)
                && (other.IsMaximized == IsMaximized)
                && (other.IsKiosk == IsKiosk)
                && (other.IsMinimized == IsMinimized)
                && (other.Screen.GetHashCode() == Screen.GetHashCode()));
        }

        public override int GetHashCode()
        {
            // Adds the component hashes. Equal snapshots give equal sums. A bool hashes to 1 or 0,
            // so two snapshots that differ only in which of IsMinimized and IsMaximized is true
            // get the same sum.
            return (Bounds.GetHashCode() +
                    IsMaximized.GetHashCode() +
                    IsMinimized.GetHashCode() +
                    IsKiosk.GetHashCode() +
                    Screen.GetHashCode());
        }
    }

    /// <summary>
    /// Records whether a window is visible and enabled. Unlike WindowLocationInfo, its setters are
    /// internal, so code in the same assembly can change it after construction.
    /// </summary>
    class WindowVisibilityInfo
    {
        public WindowVisibilityInfo(bool isVisible, bool isEnabled)
        {
            IsVisible = isVisible;
            Enabled = isEnabled;
        }

        public bool IsVisible { get; internal set; }
        public bool Enabled { get; internal set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            var other = obj as WindowVisibilityInfo;
            if (other == null) return false;

            return ((other.IsVisible == IsVisible) && (other.Enabled == Enabled));
        }

        public override int GetHashCode()
        {
            // The sum is 0, 1 or 2. (true, false) and (false, true) both give 1, so Equals tells
            // them apart.
            return IsVisible.GetHashCode() + Enabled.GetHashCode();
        }
    }

    class WindowEventQueueMonitor : MonitoredQueue<WindowEventQueueMonitor.WindowEvent>
    {
        private DesktopExtensionEngine _engine;

        public WindowEventQueueMonitor(DesktopExtensionEngine engine)
        {
            _engine = engine;
        }

        /// <summary>
        /// The arguments must be the WindowEventArgs subtype that ItemDequeued casts to for this
        /// event type, or that cast throws InvalidCastException.
        /// </summary>
        public void Enqueue(WindowEventTypes windowEventType, ELROVAN.WindowManagement.WindowEventArgs windowEventArgs)
        {
            base.Enqueue(new WindowEvent() { WindowEventType = windowEventType, WindowEventArgs = windowEventArgs });
        }
            
        public class WindowEvent
        {
            public WindowEventTypes WindowEventType { get; set; }
            public ELROVAN.WindowManagement.WindowEventArgs WindowEventArgs { get; set; }
        }

        protected override void ItemDequeued(WindowEvent entry)
        {
            // Drops every event unless the engine is connected and running. Events are thrown
            // away, not kept for later.
            if (DesktopExtensionEngine.VDXState != DesktopExtensionEngine.VDXStates.ConnectedEngineRunning) return;

            switch (entry.WindowEventType)
            {
                case WindowEventTypes.WindowCreated:
                    // Created, destroyed and moved/sized events return here whatever the
                    // full-screen mode.
                    _engine.ProcessWindowCreatedEvent((ELROVAN.WindowManagement.WindowCreatedEventArgs) entry.WindowEventArgs);
                    return;

                case WindowEventTypes.WindowDestroyed:
                    _engine.ProcessWindowDestroyedEvent((ELROVAN.WindowManagement.WindowDestroyedEventArgs) entry.WindowEventArgs);
                    return;

                case WindowEventTypes.WindowMovedSized:
                    _engine.ProcessWindowMovedSizedEvent((ELROVAN.WindowManagement.WindowEventArgs) entry.WindowEventArgs);
                    return;
            }

            // The remaining types (activated, flashed, replaced, title changed) reach the engine
            // only while it runs full screen. Otherwise they are dropped.
            if ((_engine.RunningFullScreen) == false) return;

            switch (entry.WindowEventType)
            {
                case WindowEventTypes.WindowActivated:
                    _engine.ProcessWindowActivatedEvent((ELROVAN.WindowManagement.WindowActivatedEventArgs) entry.WindowEventArgs);
                    break;

                case WindowEventTypes.WindowFlashed:
                    _engine.ProcessWindowFlashedEvent((ELROVAN.WindowManagement.WindowEventArgs) entry.WindowEventArgs);
                    break;

                case WindowEventTypes.WindowReplaced:
                    _engine.ProcessWindowReplacedEvent((ELROVAN.WindowManagement.WindowReplacedEventArgs) entry.WindowEventArgs);
                    break;

                case WindowEventTypes.WindowTitleChanged:
                    _engine.ProcessWindowTitleChangedEvent((ELROVAN.WindowManagement.WindowEventArgs) entry.WindowEventArgs);
                    break;
            }
        }

        public enum WindowEventTypes
        {
            WindowCreated,
            WindowDestroyed,
            WindowActivated,
            WindowFlashed,
            WindowMovedSized,
            WindowReplaced,
            WindowTitleChanged
        }
    }
}
