using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ELROVAN.OperatingSystem.USBSupport
{
    /// <summary>
    /// Contains functions to detect USB drive devices insertions and removals.
    /// </summary>
    public class USBDriveDetector : IDisposable
    {
        /// <summary>
        /// The hidden form to catch windows of a USB drive device insertion or removal events.
        /// </summary>
        private readonly USBDriveDetectorForm _messageCatcherForm;

        /// <summary>
        /// Occurs when a drive is removed.
        /// </summary>
        public event DriveDetectorEventHandler DeviceRemoved;

        /// <summary>
        /// Occurs when a drive is inserted.
        /// </summary>
        public event DriveDetectorEventHandler DeviceArrived;

        /// <summary>
        /// DBT.DEVTYP_DEVICEINTERFACE (a.k.a. 5)
        /// </summary>
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;

        /// <summary>
        /// DBT.DEVTYP_HANDLE (a.k.a. 6)
        /// </summary>
        private const int DBT_DEVTYP_HANDLE = 6;

        /// <summary>
        /// Broadcast query deny (a.k.a. 0x424D5144).
        /// </summary>
        private const int BROADCAST_QUERY_DENY = 0x424D5144;
        /// <summary>
        /// WM_DEVICECHANGE carries the event kind in WParam, and LParam points to a structure that
        /// starts with a DEV_BROADCAST_HDR header.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x219;
        private const int DBT_DEVICEARRIVAL = 0x8000; //System detected a new device  
        private const int DBT_DEVICEQUERYREMOVE = 0x8001;    // Preparing to remove (any app can cancel)  
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004; // Device is gone  
        private const int DBT_DEVTYP_VOLUME = 0x00000002; // drive type is logical volume  

        /// <summary>
        /// Initializes a new instance of the <see cref="USBDriveDetector"/> class.
        /// </summary>
        public USBDriveDetector()
        {
            // Events are raised on the thread that owns the hidden form, not on the thread that
            // subscribed.
            _messageCatcherForm = new USBDriveDetectorForm(WndProc);
        }

        /// <summary>
        /// Disposes up resources.
        /// </summary>
        public void Dispose()
        {
            // Repeated Dispose calls are harmless, because a form that is already disposed is
            // skipped.
            if (_messageCatcherForm != null && !_messageCatcherForm.IsDisposed)
            {
                // Disposing is marshalled to the form's own thread, because a window handle must
                // be destroyed on the thread that created it.
                _messageCatcherForm.InvokeEx(() => _messageCatcherForm.Dispose());
            }
        }

        /// <summary>
        /// Processes the Windows messages.
        /// </summary>
        public void WndProc(Message m)
        {
            if (m.Msg == WM_DEVICECHANGE)
            {
                switch ((int)m.WParam)
                {
                    case DBT_DEVICEARRIVAL:
                        // The device type sits at byte offset 4, right after dbch_size, so it can
                        // be read before knowing which structure LParam points to. Only volume
                        // notices are marshalled as DEV_BROADCAST_VOLUME.
                        if (Marshal.ReadInt32(m.LParam, 4) == DBT_DEVTYP_VOLUME)
                        {
                            var vol = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_VOLUME));
                            // Only plain volume changes are reported. Notices that carry
                            // DBTF_MEDIA or DBTF_NET are dropped, so media swaps and network
                            // drives raise no event.
                            if (vol.dbcv_flags == DEV_BROADCAST_VOLUME_FLAGS.None)
                            {
                                var drive = DriveMaskToDriveRoot(vol.dbcv_unitmask);
                                #pragma warning disable IDE0350
                                // The delegate is copied to a local first, so a subscriber removed
                                // on another thread between the null check and the call cannot
                                // cause a null invocation.
                                var handler = DeviceArrived;
                                #pragma warning restore IDE0350
                                if (handler != null)
                                {
                                    var driveDetectorEventArgs = new DriveDetectorEventArgs {Drive = drive};
                                    handler(this, driveDetectorEventArgs);    
                                }
                            }
                        }
                        break;
                    case DBT_DEVICEREMOVECOMPLETE:
                        // This mirrors the arrival branch. DBT_DEVICEQUERYREMOVE is not handled,
                        // so subscribers hear of a drive only after it is already gone.
                        if (Marshal.ReadInt32(m.LParam, 4) == DBT_DEVTYP_VOLUME)
                        {
                            var vol = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_VOLUME));
                            if (vol.dbcv_flags == DEV_BROADCAST_VOLUME_FLAGS.None)
                            {
                                var drive = DriveMaskToDriveRoot(vol.dbcv_unitmask);
                                #pragma warning disable IDE0350
                                var handler = DeviceRemoved;
                                #pragma warning restore IDE0350
                                if (handler != null)
                                {
                                    var driveDetectorEventArgs = new DriveDetectorEventArgs {Drive = drive};
                                    handler(this, driveDetectorEventArgs);    
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Converts a "Drive Mask" to "Drive Name" (e.g. F:\)
        /// </summary>
        /// <param name="mask">The drive mask.</param>
        /// <returns>Drive name.</returns>
        private static string DriveMaskToDriveRoot(int mask)
        {
            var driveIndex = 0;
            // The highest set bit picks the letter, so a mask naming several drives reports only
            // the last one. For example, a mask of 32 (bit 5) gives index 5, which is F:\, and a
            // mask of 7 gives C:\. A mask of 0 or 1 both give A:\.
            var remaining = mask / 2;
            while (remaining != 0)
            {
                remaining /= 2;
                driveIndex++;
            }
            // Any index past the alphabet, which only a mask with bits above bit 25 produces,
            // gives the letter '?' rather than throwing.
            var driveLetter = driveIndex < "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length ? "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[driveIndex] : '?';
            return driveLetter + @":\";
        }

        /// <summary>
        /// The hidden form to catch windows of a USB drive device insertion or removal events.
        /// </summary>
        private class USBDriveDetectorForm : Form
        {
            private readonly Action<Message> _wndProc;

            /// <summary>
            /// Initializes a new instance of the <see cref="USBDriveDetectorForm"/> class.
            /// </summary>
            public USBDriveDetectorForm(Action<Message> wndProc)
            {
                // _wndProc is assigned first, because messages arrive during handle creation.
                _wndProc = wndProc;
                // The handle is created in the constructor so the window exists and can receive
                // broadcasts without ever being shown. The form belongs to the thread that builds
                // the detector, which needs a message loop for events to arrive.
                CreateHandle();
            }

            /// <summary>
            /// Override WM_DEVICECHANGE messages handling
            /// </summary>
            /// <param name="m"></param>
            protected override void WndProc(ref Message m)
            {
                // Every message goes through the detector first and then reaches default form
                // handling, so the detector observes messages and never consumes them.
                _wndProc(m);
                base.WndProc(ref m);
            }
        }

        #region DEV_BROADCAST_HANDLE structure

        /// dbch_devicetype values
        #pragma warning disable IDE1006 // Naming Styles
        internal struct DEV_BROADCAST_HANDLE
        #pragma warning restore IDE1006 // Naming Styles
        {
            #pragma warning disable IDE1006 // Naming Styles
            public int dbch_size;
            #pragma warning restore IDE1006 // Naming Styles

            #pragma warning disable IDE1006 // Naming Styles
            public int dbch_devicetype;
            #pragma warning restore IDE1006 // Naming Styles

            #pragma warning disable IDE1006 // Naming Styles
            public int dbch_reserved;
            #pragma warning restore IDE1006 // Naming Styles

            #pragma warning disable IDE1006 // Naming Styles
            public IntPtr dbch_handle;
            #pragma warning restore IDE1006 // Naming Styles

            #pragma warning disable IDE1006 // Naming Styles
            public IntPtr dbch_hdevnotify;
            #pragma warning restore IDE1006 // Naming Styles

            /// <summary>
            /// Guid for this device msg.
            /// </summary>
            #pragma warning disable IDE1006 // Naming Styles
            public Guid dbch_eventguid;
            #pragma warning restore IDE1006 // Naming Styles

            #pragma warning disable IDE1006 // Naming Styles
            /// <summary>
            /// This mirrors the native layout field by field. Sequential layout is the default for
            /// structs, so reordering or resizing a field breaks marshalling.
            /// </summary>
            public long dbch_nameoffset;
            #pragma warning restore IDE1006 // Naming Styles

            #pragma warning disable IDE1006 // Naming Styles
            // 1 or more; variable length name.
            public byte dbch_data;
            #pragma warning restore IDE1006 // Naming Styles

            #pragma warning disable IDE1006 // Naming Styles
            public byte dbch_data1;
            // Where the name of the device starts is found by retrieving the memory
            // address of dbch_data then adding the value found in dbch_nameoffset.
            #pragma warning restore IDE1006 // Naming Styles
        }
        #endregion

        #region DEV_BROADCAST_VOLUME structure

        /// flags values
        #pragma warning disable IDE1006 // Naming Styles
        [Flags]
        internal enum DEV_BROADCAST_VOLUME_FLAGS : short
        #pragma warning restore IDE1006 // Naming Styles
        {
            None = 0x0000,
            #pragma warning disable IDE1006 // Naming Styles
            DBTF_MEDIA = 0x0001, // change affects media in drive
            #pragma warning restore IDE1006 // Naming Styles
            #pragma warning disable IDE1006 // Naming Styles
            DBTF_NET = 0x0002, // change affects logical volume only
            #pragma warning restore IDE1006 // Naming Styles
        }

        /// <summary>
        /// This structure contains information about a logical volume
        /// </summary>
        /// <see cref="http://msdn.microsoft.com/en-us/library/aa363246(VS.85).aspx"/>
        #pragma warning disable IDE1006 // Naming Styles
        internal struct DEV_BROADCAST_VOLUME
        #pragma warning restore IDE1006 // Naming Styles
        {
            #pragma warning disable IDE1006 // Naming Styles
            public int dbcv_size;
            #pragma warning restore IDE1006 // Naming Styles
            #pragma warning disable IDE1006 // Naming Styles
            public int dbcv_devicetype;
            #pragma warning restore IDE1006 // Naming Styles
            #pragma warning disable IDE1006 // Naming Styles
            public int dbcv_reserved;
            #pragma warning restore IDE1006 // Naming Styles

            /// <summary>
            /// Bit mask of the drives that experienced the media change.
            /// For example, if drives A, B, C are present, the mask is 7. If drives A, C, D,
            /// E are present, the mask is 29.
            /// </summary>
            #pragma warning disable IDE1006 // Naming Styles
            public int dbcv_unitmask;
            #pragma warning restore IDE1006 // Naming Styles

            #pragma warning disable IDE1006 // Naming Styles
            /// <summary>
            /// This field is declared short to match the native 16-bit dbcv_flags. Widening it
            /// would shift the layout, and flag checks would read the wrong bytes.
            /// </summary>
            public DEV_BROADCAST_VOLUME_FLAGS dbcv_flags;
            #pragma warning restore IDE1006 // Naming Styles
        }
        #endregion

    }
}
