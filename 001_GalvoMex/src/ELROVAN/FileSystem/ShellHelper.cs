using System;
using System.Runtime.InteropServices;

namespace ELROVAN.FileSystem
{
    /// <summary>
    /// Provides services to interact with the Windows shell (explorer) from Windows Forms applications.
    /// </summary>
    public static class ShellHelper
    {
        /// <summary>
        /// Describes the event that has occurred. Typically, only one event is specified at a time. 
        /// If more than one event is specified, the values contained in the <i>Item1</i> and <i>Item2</i> 
        /// parameters must be the same; otherwise, the result is unpredictable.
        /// </summary> 
        [Flags]
        public enum ShellChangeNotificationEvents : uint
        {
            /// <summary>
            /// The name of a nonfolder item has changed. SHCNE_RENAMEITEM is sent only when 
            /// dwItem1 and dwItem2 are both file system paths.
            /// </summary>
            SHCNE_RENAMEITEM = 0x00000001,

            /// <summary>
            /// A nonfolder item has been created.
            /// </summary>
            SHCNE_CREATE = 0x00000002,

            /// <summary>
            /// A nonfolder item has been deleted.
            /// </summary>
            SHCNE_DELETE = 0x00000004,

            /// <summary>
            /// A folder item has been created.
            /// </summary>
            SHCNE_MKDIR = 0x00000008,

            /// <summary>
            /// A folder item has been removed.
            /// </summary>
            SHCNE_RMDIR = 0x00000010,

            /// <summary>
            /// Storage media has been inserted into a drive.
            /// </summary>
            SHCNE_MEDIAINSERTED = 0x00000020,

            /// <summary>
            /// Storage media has been removed from a drive.
            /// </summary>
            SHCNE_MEDIAREMOVED = 0x00000040,

            /// <summary>
            /// A drive has been removed.
            /// </summary>
            SHCNE_DRIVEREMOVED = 0x00000080,

            /// <summary>
            /// A drive has been added.
            /// </summary>
            SHCNE_DRIVEADD = 0x00000100,

            /// <summary>
            /// A folder on the local computer is being shared via the network.
            /// </summary>
            SHCNE_NETSHARE = 0x00000200,

            /// <summary>
            /// A folder on the local computer is no longer being shared via the network.
            /// </summary>
            SHCNE_NETUNSHARE = 0x00000400,

            /// <summary>
            /// The attributes of an item or folder have changed.
            /// </summary>
            SHCNE_ATTRIBUTES = 0x00000800,

            /// <summary>
            /// The contents of an existing folder have changed, 
            /// but the folder still exists and has not been renamed.
            /// </summary>
            SHCNE_UPDATEDIR = 0x00001000,

            /// <summary>
            /// An existing nonfolder item has changed, but the item still exists and has not been renamed. 
            /// This event is not sent by SHChangeNotify.
            /// </summary>
            SHCNE_UPDATEITEM = 0x00002000,

            /// <summary>
            /// The computer has disconnected from a server.
            /// </summary>
            SHCNE_SERVERDISCONNECT = 0x00004000,

            /// <summary>
            /// An image in the system image list has changed. 
            /// </summary>
            SHCNE_UPDATEIMAGE = 0x00008000,

            /// <summary>
            /// A drive has been added and the Shell should create a new window for the drive.
            /// </summary>
            SHCNE_DRIVEADDGUI = 0x00010000,

            /// <summary>
            /// The name of a folder has changed. SHCNE_RENAMEFOLDER is sent only when 
            /// dwItem1 and dwItem2 are both file system paths.
            /// </summary>
            SHCNE_RENAMEFOLDER = 0x00020000,

            /// <summary>
            /// The amount of free space on a drive has changed.
            /// </summary>
            SHCNE_FREESPACE = 0x00040000,

            /// <summary>
            /// An event has occurred that was not uniquely defined in Windows versions prior to Windows XP. Note that this value is not supported until Windows XP.
            /// </summary>
            SHCNE_EXTENDED_EVENT = 0x04000000,

            /// <summary>
            /// A file type association has changed. SHCNF_IDLIST must be the only flag that is set.
            /// </summary>
            SHCNE_ASSOCCHANGED = 0x08000000,

            /// <summary>
            /// Specifies a combination of all of the disk event identifiers.
            /// </summary>
            SHCNE_DISKEVENTS = 0x0002381F,

            /// <summary>
            /// Specifies a combination of all of the global event identifiers. 
            /// </summary>
            SHCNE_GLOBALEVENTS = 0x0C0581E0,

            /// <summary>
            /// All events have occurred.
            /// </summary>
            SHCNE_ALLEVENTS = 0x7FFFFFFF,

            /// <summary>
            /// The specified event occurred as a result of a system interrupt. As this value modifies other event values, it cannot be used alone.
            /// </summary>
            SHCNE_INTERRUPT = 0x80000000
        }

        /// <summary>
        /// Flags that indicate the meaning of the <i>Item1</i> and <i>Item2</i> parameters.
        /// </summary>
        private enum ShellChangeNotificationFlags
        {
            /// <summary>
            /// <i>dwItem1</i> and <i>dwItem2</i> are the addresses of ITEMIDLIST structures that 
            /// represent the item(s) affected by the change. Each ITEMIDLIST must be relative to the desktop folder.
            /// </summary>
            SHCNF_IDLIST = 0x0000,

            /// <summary>
            /// <i>dwItem1</i> and <i>dwItem2</i> are the addresses of null-terminated strings of 
            /// MAX_PATH length that contain the full path names of the items affected by the change.
            /// </summary>
            SHCNF_PATHA = 0x0001,

            /// <summary>
            /// <term><i>dwItem1</i> and <i>dwItem2</i> are the addresses of null-terminated strings that
            /// represent the friendly names of the printer(s) affected by the change.
            /// </term></summary>
            SHCNF_PRINTERA = 0x0002,

            /// <summary>
            /// The <i>dwItem1</i> and <i>dwItem2</i> parameters are DWORD values.
            /// </summary>
            SHCNF_DWORD = 0x0003,

            /// <summary>
            /// <i>dwItem1</i> and <i>dwItem2</i> are the addresses of null-terminated strings of MAX_PATH length 
            /// and contain the full path names of the items affected by the change.
            /// </summary>
            SHCNF_PATHW = 0x0005,

            /// <summary>
            /// <i>dwItem1</i> and <i>dwItem2</i> are the addresses of null-terminated strings that 
            /// represent the friendly names of the printer(s) affected by the change.
            /// </summary>
            SHCNF_PRINTERW = 0x0006,

            /// <summary>
            /// The type of the items is the same, but the actual items are different.
            /// </summary>
            SHCNF_TYPE = 0x00FF,

            /// <summary>
            /// Flush the SHCNE_ notification queues after processing the current notification.
            /// </summary>
            SHCNF_FLUSH = 0x1000,

            /// <summary>
            /// Flush the SHCNE_ notification queues before returning from the function.
            /// </summary>
            SHCNF_FLUSHNOWAIT = 0x2000
        }

        /// <summary>
        /// Passes null for both items, so this suits only events that name no item. The flags just
        /// say how those null pointers would be read.
        /// </summary>
        private static void NotifyOfChange(ShellChangeNotificationEvents eventType, ShellChangeNotificationFlags flags)
        {
            Shell32Interop.SHChangeNotify(
                (uint)eventType,
                (uint)flags,
                IntPtr.Zero, IntPtr.Zero
            );
        }

        /// <summary>
        /// Every exception is swallowed, so the caller gets no sign of failure. SHCNF_IDLIST with
        /// null items suits global events such as SHCNE_ASSOCCHANGED, which requires SHCNF_IDLIST
        /// as the only flag.
        /// </summary>
        public static void RefreshExplorerIcons(ShellChangeNotificationEvents reason)
        {
            try
            {
                NotifyOfChange(reason, ShellChangeNotificationFlags.SHCNF_IDLIST);
            }
            catch { }
        }

        /// <summary>
        /// Tells the shell that a file was created at this full path, so open Explorer windows can
        /// show it without a manual refresh. Exceptions are swallowed.
        /// </summary>
        public static void ItemCreated(string item)
        {
            try
            {
                // The path is copied into unmanaged memory as a null-terminated UTF-16 string.
                // This matches SHCNF_PATHW, which expects the wide-character path form.
                IntPtr pidlItem = Marshal.StringToHGlobalUni(item);

                // Only the first item is used for a creation event, so the second is left null.
                Shell32Interop.SHChangeNotify(
                    (uint)ShellChangeNotificationEvents.SHCNE_CREATE,
                    (uint)(ShellChangeNotificationFlags.SHCNF_PATHW),
                    pidlItem, IntPtr.Zero
                );

                // The unmanaged copy is released only after SHChangeNotify has returned, because
                // the shell reads the string during the call.
                Marshal.FreeHGlobal(pidlItem);
            }
            catch { }
        }

        /// <summary>
        /// Tells the shell that the file at this full path was deleted, so Explorer can drop it
        /// from its views. Exceptions are swallowed.
        /// </summary>
        public static void ItemDeleted(string item)
        {
            try
            {
                // The shell expects a wide-character, null-terminated path here because of
                // SHCNF_PATHW.
                IntPtr pidlItem = Marshal.StringToHGlobalUni(item);

                Shell32Interop.SHChangeNotify(
                    (uint)ShellChangeNotificationEvents.SHCNE_DELETE,
                    (uint)(ShellChangeNotificationFlags.SHCNF_PATHW),
                    pidlItem, IntPtr.Zero
                );

                // The copy is freed after the notification call has returned. It must not be freed
                // earlier, while the shell still needs the path.
                Marshal.FreeHGlobal(pidlItem);
            }
            catch { }
        }

        /// <summary>
        /// Tells the shell that the file at this path changed in place, for example its contents or
        /// size. Exceptions are swallowed, so nothing is reported to the caller.
        /// </summary>
        public static void ItemUpdated(string item)
        {
            try
            {
                // The path is marshalled as UTF-16 to match SHCNF_PATHW. An ANSI copy would need
                // SHCNF_PATHA instead.
                IntPtr pidlItem = Marshal.StringToHGlobalUni(item);

                Shell32Interop.SHChangeNotify(
                    (uint)ShellChangeNotificationEvents.SHCNE_UPDATEITEM,
                    (uint)(ShellChangeNotificationFlags.SHCNF_PATHW),
                    pidlItem, IntPtr.Zero
                );

                // The unmanaged string is released once the call has returned, following the same
                // pattern as ItemCreated and ItemDeleted.
                Marshal.FreeHGlobal(pidlItem);
            }
            catch { }
        }
    }
}
