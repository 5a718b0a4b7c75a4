/*
 * Defines the event data passed for window changes. The base type carries the handle, title,
 * bounds, raw region bytes and a creation time stamp. Each subclass adds the fields one kind of
 * event needs, such as the previous handle for replacement and activation, or maximized and
 * minimized flags for moves.
 */
using System;
using System.Drawing;

namespace ELROVAN.WindowManagement
{
    public class WindowEventArgs : EventArgs
    {
        /// <summary>
        /// Taken when the object is constructed, not when the event is raised or handled.
        /// </summary>
        private DateTime _timeStamp = DateTime.Now;

        public WindowEventArgs()
        {

        }

        public string TimeStamp
        {
            // The "o" round-trip format gives an ISO 8601 string with fractional seconds and,
            // since DateTime.Now is local, the UTC offset.
            get { return _timeStamp.ToString("o"); }
        }

        public IntPtr WindowHandle { get; set; }

        public string ClassName
        {
            // Gives the runtime type name, so a subclass instance reports e.g.
            // "WindowMovedEventArgs" rather than the base name.
            get { return GetType().Name; }
        }

        public string Title { get; set; }

        public Rectangle Bounds { get; set; }

        public byte[] RegionData { get; set; }
    }

    public class WindowCreatedEventArgs : WindowEventArgs
    {
        public bool ShowInTaskbar { get; set; }

        public IntPtr FirstParentlessOwnerWindowHandle { get; set; }
    }

    public class WindowDestroyedEventArgs : WindowEventArgs
    {
        public bool IsFakeDestroy { get; set; }
    }

    public class WindowMovedEventArgs : WindowEventArgs
    {
        public bool IsSuspicous { get; set; }

        public bool IsMaximized { get; set; }

        public bool IsMinimized { get; set; }
    }

    public class WindowTitleChangedEventArgs : WindowEventArgs
    {
    }

    public class WindowFlashedEventArgs : WindowEventArgs
    {
    }

    public class WindowReplacedEventArgs : WindowEventArgs
    {
        public IntPtr PreviousWindowHandle { get; set; }
    }

    public class WindowActivatedEventArgs : WindowEventArgs
    {
        public bool IsActive { get; set; }

        public IntPtr PreviousWindowHandle { get; set; }

    }
}
