/*
 * Turns Windows device-change messages into events for removable drives being added or removed.
 * The detector creates a hidden form, and the form's window handle receives the system messages.
 * The form passes each message to the detector's WndProc before its own default handling. WndProc
 * acts only on arrival and completed-removal messages whose payload is a volume with no flags. It
 * turns the volume's unit mask into a drive root with DriveMaskToDriveRoot, then raises
 * DeviceArrived or DeviceRemoved. Dispose disposes the form through InvokeEx.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ELROVAN.OperatingSystem.USBSupport
{
    /// <summary>
    /// Contains informations about the recieved event.
    /// </summary>
    public class DriveDetectorEventArgs : EventArgs
    {
        /// <summary>
        /// The drive.
        /// </summary>
        public string Drive = "";
    }

    /// <summary>
    /// Class for detecting when a removable media has been added or removed to the system.
    /// </summary>
    public class USBDriveDetector : IDisposable
    {
        /// <summary>
        /// Hidden form which is used to catch the WndProc messages.
        /// </summary>
        private readonly USBDriveDetectorForm _messageCatcherForm;

        /// <summary>
        /// Called when a new drive is connected to the system.
        /// </summary>
        public event DriveDetectorEventHandler DeviceArrived;

        /// <summary>
        /// Called when a drive is removed from the system.
        /// </summary>
        public event DriveDetectorEventHandler DeviceRemoved;

        #region Win32 api constants.

        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;

        private const int DBT_DEVTYP_HANDLE = 6;

        private const int BROADCAST_QUERY_DENY = 1112363332;

        #endregion

        #region

        private const int WM_DEVICECHANGE = 0x0219;

        private const int DBT_DEVICEARRIVAL = 0x8000;

        private const int DBT_DEVICEQUERYREMOVE = 0x8001;

        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        /// <summary>
        /// Device type read from byte offset 4 of the broadcast header; only this type leads to a
        /// DEV_BROADCAST_VOLUME read and an event.
        /// </summary>
        private const int DBT_DEVTYP_VOLUME = 0x00000002;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses"), StructLayout(LayoutKind.Sequential)]
        internal struct DEV_BROADCAST_HANDLE
        {
            public int dbch_size;
            public int dbch_devicetype;
            public int dbch_reserved;
            public IntPtr dbch_handle;
            public IntPtr dbch_hdevnotify;
            public Guid dbch_eventguid;
            public long dbch_nameoffset;
            public byte dbch_data;
            public byte dbch_data1;
        }

        /// <summary>
        /// Managed layout of the Win32 volume broadcast that lParam points to. The device type is
        /// the second Int32, at byte offset 4, which WndProc reads before marshaling the whole
        /// struct.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses"), StructLayout(LayoutKind.Sequential)]
        internal struct DEV_BROADCAST_VOLUME
        {
            public int dbcv_size;
            public int dbcv_devicetype;
            public int dbcv_reserved;
            /// <summary>
            /// Bitmask of affected drive letters, with bit 0 for A. For example, 0x10 has only bit
            /// 4 set, which is drive E.
            /// </summary>
            public int dbcv_unitmask;
            /// <summary>
            /// Marshaled as two bytes to match the 16-bit flags field of the Win32 structure; the
            /// enum's short base type agrees with this.
            /// </summary>
            [MarshalAs(UnmanagedType.I2)]
            public DEV_BROADCAST_VOLUME_FLAGS dbcv_flags;
        }

        /// <summary>
        /// Win32 volume flags: DBTF_MEDIA marks a media change in an existing drive, and DBTF_NET
        /// marks a network volume. WndProc raises events only when neither is set.
        /// </summary>
        [Flags]
        internal enum DEV_BROADCAST_VOLUME_FLAGS : short
        {     
            None = 0x0000,
            DBTF_MEDIA = 0x0001,
            DBTF_NET = 0x0002,
        }

        #endregion

        public USBDriveDetector()
        {
            // The form creates its handle in its own constructor, so messages can reach WndProc
            // from construction onward.
            this._messageCatcherForm = new USBDriveDetectorForm(WndProc);
        }

        public void Dispose()
        {
            // The IsDisposed check makes a second Dispose call do nothing.
            if (this._messageCatcherForm != null && !this._messageCatcherForm.IsDisposed)
            {
                this._messageCatcherForm.InvokeEx(() => this._messageCatcherForm.Dispose());
            }
        }

        /// <summary>
        /// Here we receive and proceed the messages.
        /// </summary>
        public void WndProc(Message m)
        {
            String drive;
            if (m.Msg == WM_DEVICECHANGE)
            {
                // For WM_DEVICECHANGE, WParam holds the event code. Any other code, including
                // DBT_DEVICEQUERYREMOVE, falls through to default and is ignored.
                switch (m.WParam.ToInt32())
                {
                    case DBT_DEVICEARRIVAL:
                        // lParam points to a broadcast header whose layout depends on the device
                        // type, so the type is checked before the whole structure is marshaled.
                        int devType = Marshal.ReadInt32(m.LParam, 4);
                        if (devType == DBT_DEVTYP_VOLUME)
                        {
                            DEV_BROADCAST_VOLUME deviceInfo = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_VOLUME));
                            // Requiring no flags means media swaps in an existing drive and
                            // network volumes raise no event.
                            if (deviceInfo.dbcv_flags == DEV_BROADCAST_VOLUME_FLAGS.None)
                            {
                                drive = DriveMaskToDriveRoot(deviceInfo.dbcv_unitmask);
                                // The delegate is copied to a local so an unsubscribe between the
                                // null check and the call cannot leave it null.
                                DriveDetectorEventHandler handler = this.DeviceArrived;
                                bool hasHandle = handler != null;
                                if (hasHandle)
                                {
                                    DriveDetectorEventArgs e = new DriveDetectorEventArgs() {Drive = drive};
                                    handler(this, e);
                                }
                            }
                        }
                        break;

                    // Sent after the device has gone; this handles the payload the same way as
                    // arrival but raises DeviceRemoved.
                    case DBT_DEVICEREMOVECOMPLETE:
                        int eType = Marshal.ReadInt32(m.LParam, 4);
                        if (eType == DBT_DEVTYP_VOLUME)
                        {
                            var volumeInfo = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_VOLUME));
                            if (volumeInfo.dbcv_flags == DEV_BROADCAST_VOLUME_FLAGS.None)
                            {
                                drive = DriveMaskToDriveRoot(volumeInfo.dbcv_unitmask);
                                DriveDetectorEventHandler handler = this.DeviceRemoved;
                                bool hasHandle = handler != null;
                                if (hasHandle)
                                {
                                    DriveDetectorEventArgs e = new DriveDetectorEventArgs() { Drive = drive };
                                    handler(this, e);
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Invisible form, used to catch the Win32 messages.
        /// </summary>
        private class USBDriveDetectorForm : Form
        {
            private readonly Action<Message> _wndProc;

            public USBDriveDetectorForm(Action<Message> wndProc)
            {
                _wndProc = wndProc;
                // Creating the handle without showing the form gives it a window that receives
                // WM_DEVICECHANGE while it stays invisible.
                this.CreateHandle();
            }

            protected override void WndProc(ref Message m)
            {
                // The detector sees each message first, then the base Form handles it as usual.
                _wndProc(m);
                base.WndProc(ref m);
            }
        }
    }
}
