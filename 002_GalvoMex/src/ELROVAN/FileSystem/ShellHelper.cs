/*
 * Tells the Windows shell about file system changes through SHChangeNotify. A caller can send a
 * general event with no item, or a create, delete or update event for one path. For a path, the
 * string is copied into unmanaged UTF-16 memory, its pointer is passed with the wide-path flag,
 * and the copy is freed after the call. Every public method swallows exceptions, so callers never
 * learn whether a notification failed.
 */
using System;
using System.Runtime.InteropServices;

namespace ELROVAN.FileSystem
{
    public static class ShellHelper
    {
        /// <summary>
        /// SHChangeNotify notification signals
        /// </summary>
        [Flags]
        public enum ShellChangeNotificationEvents : uint
        {
            SHCNE_RENAMEITEM = 0x00000001,
            SHCNE_CREATE = 0x00000002,
            SHCNE_DELETE = 0x00000004,
            SHCNE_MKDIR = 0x00000008,
            SHCNE_RMDIR = 0x00000010,
            SHCNE_MEDIAINSERTED = 0x00000020,
            SHCNE_MEDIAREMOVED = 0x00000040,
            SHCNE_DRIVEREMOVED = 0x00000080,
            SHCNE_DRIVEADD = 0x00000100,
            SHCNE_NETSHARE = 0x00000200,
            SHCNE_NETUNSHARE = 0x00000400,
            SHCNE_ATTRIBUTES = 0x00000800,
            SHCNE_UPDATEDIR = 0x00001000,
            SHCNE_UPDATEITEM = 0x00002000,
            SHCNE_SERVERDISCONNECT = 0x00004000,
            SHCNE_UPDATEIMAGE = 0x00008000,
            SHCNE_DRIVEADDGUI = 0x00010000,
            SHCNE_RENAMEFOLDER = 0x00020000,
            SHCNE_FREESPACE = 0x00040000,
            SHCNE_EXTENDED_EVENT = 0x04000000,
            SHCNE_ASSOCCHANGED = 0x08000000,
            SHCNE_DISKEVENTS = 0x0002381F,
            SHCNE_GLOBALEVENTS = 0x0C0581E0,
            SHCNE_ALLEVENTS = 0x7FFFFFFF,
            SHCNE_INTERRUPT = 0x80000000
        }

        /// <summary>
        /// SHChangeNotify notification flags
        /// </summary>
        private enum ShellChangeNotificationFlags
        {
            /// <summary>
            /// With this flag, the two item pointers are read as ID lists; NotifyOfChange passes
            /// zero for both, so no item is named.
            /// </summary>
            SHCNF_IDLIST = 0x0000,
            SHCNF_PATHA = 0x0001,
            SHCNF_PRINTERA = 0x0002,
            SHCNF_DWORD = 0x0003,
            /// <summary>
            /// Tells the shell that the item pointers are UTF-16 path strings, which matches what
            /// Marshal.StringToHGlobalUni produces in the item methods.
            /// </summary>
            SHCNF_PATHW = 0x0005,
            SHCNF_PRINTERW = 0x0006,
            SHCNF_TYPE = 0x00FF,
            SHCNF_FLUSH = 0x1000,
            SHCNF_FLUSHNOWAIT = 0x2000
        }

        /// <summary>
        /// Notifies any interested shell process of a change to an item. This is primarily used to notify Explorer of a local change.
        /// </summary>
        /// <param name="eventType" />
        /// <param name="flags" />
        private static void NotifyOfChange(ShellChangeNotificationEvents eventType, ShellChangeNotificationFlags flags)
        {
            // Both item pointers are zero, so the event names no item and the flags only say how
            // the pointers would be read.
            Shell32Interop.SHChangeNotify((uint)eventType, (uint)flags, System.IntPtr.Zero, System.IntPtr.Zero);
        }

        /// <summary>
        /// Refreshes all desktop icons.
        /// </summary>
        public static void RefreshExplorerIcons(ShellChangeNotificationEvents reason)
        {
            try
            {
                // Any event value can be passed in, but it always goes out with no item. Any
                // exception from the interop call is discarded by the empty catch.
                NotifyOfChange(reason, ShellChangeNotificationFlags.SHCNF_IDLIST);
            }
            catch { }
        }

        public static void ItemCreated(string item)
        {
            try
            {
                // Copies the managed path into unmanaged memory, because the shell reads the item
                // as a raw pointer. The same copy, notify and free pattern repeats in ItemDeleted
                // and ItemUpdated.
                System.IntPtr itemPointer = Marshal.StringToHGlobalUni(item);
                Shell32Interop.SHChangeNotify((uint)ShellChangeNotificationEvents.SHCNE_CREATE, (uint)ShellChangeNotificationFlags.SHCNF_PATHW, itemPointer, System.IntPtr.Zero);
                // Freed only after SHChangeNotify returns, since the shell reads the string during
                // the call.
                Marshal.FreeHGlobal(itemPointer);
            }
            catch { }
        }

        public static void ItemDeleted(string item)
        {
            try
            {
                System.IntPtr itemPointer = Marshal.StringToHGlobalUni(item);
                // Same as ItemCreated, but sends the delete event for the path.
                Shell32Interop.SHChangeNotify((uint)ShellChangeNotificationEvents.SHCNE_DELETE, (uint)ShellChangeNotificationFlags.SHCNF_PATHW, itemPointer, System.IntPtr.Zero);
                Marshal.FreeHGlobal(itemPointer);
            }
            catch { }
        }

        public static void ItemUpdated(string item)
        {
            try
            {
                System.IntPtr itemPointer = Marshal.StringToHGlobalUni(item);
                // Same as ItemCreated, but sends the update event, telling the shell that the item
                // at this path has changed.
                Shell32Interop.SHChangeNotify((uint)ShellChangeNotificationEvents.SHCNE_UPDATEITEM, (uint)ShellChangeNotificationFlags.SHCNF_PATHW, itemPointer, System.IntPtr.Zero);
                Marshal.FreeHGlobal(itemPointer);
            }
            catch { }
        }
    }
}
