/*
 * Event argument classes carrying a window's handle, title, bounds and region bytes, plus a
 * creation timestamp and the runtime type name. Each subclass adds the fields specific to one kind
 * of window event.
 */
using System;
using System.Drawing;

using Native;

namespace BelreTro
{
    public class WindowEventArgs : EventArgs
    {
        public IntPtr WindowHandle { get; set; }

        public string Title { get; set; }

        public Rectangle Bounds { get; set; }

        public byte[] RegionData { get; set; }

        public string TimeStamp
        {
            // The "u" format is universal sortable, so the local time taken from
            // DateTime.Now is converted to UTC first.
            get { return _timeStamp.ToUniversalTime().ToString("u"); }
        }

        /// <summary>
        /// Returns the most derived type's name, e.g. "WindowMovedEventArgs", even when the object
        /// is held as WindowEventArgs.
        /// </summary>
        public string ClassName
        { 
            get { return this.GetType().Name; } 
        }

        /// <summary>
        /// Set by the field initializer when the object is constructed and never changed
        /// afterwards, so it records creation time, not the moment the window changed. TimeStamp
        /// renders it in the form "yyyy-MM-dd HH:mm:ssZ".
        /// </summary>
        private DateTime _timeStamp = DateTime.Now;
    }

    public class WindowCreatedEventArgs: WindowEventArgs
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
