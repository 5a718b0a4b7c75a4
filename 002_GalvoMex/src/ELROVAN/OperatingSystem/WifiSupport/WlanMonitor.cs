/*
 * Wraps the native Windows WLAN API so the rest of the program can list wireless interfaces, start
 * scans, read connection and BSS data, and receive change events. The monitor opens a client
 * handle in Start and keeps it until Dispose, and each WlanInterface issues its native calls
 * through that shared handle. Start also creates a WifiWatcher, which opens a second handle of its
 * own and registers a native callback on it. Native notifications then pass from the watcher to
 * the monitor, which turns ACM and MSM notifications into WifiChanged events. RefreshInterfaces
 * keeps one WlanInterface object per interface GUID, so the same adapter maps to the same object
 * across refreshes.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using GalvoMex;

#endregion

namespace ELROVAN.OperatingSystem.WifiSupport
{
    public partial class WlanMonitor
    {
        /// <summary>
        /// Sends trace output from the monitor and all its nested helper types to one shared
        /// category name.
        /// </summary>
        static WlanMonitor()
        {
            Tracer.AddCategoryAssociation(typeof (WlanInterop), "WifiMonitorClass");
            Tracer.AddCategoryAssociation(typeof (WifiWatcher), "WifiMonitorClass");
            Tracer.AddCategoryAssociation(typeof (WlanInterface), "WifiMonitorClass");
            Tracer.AddCategoryAssociation(typeof (WlanMonitor), "WifiMonitorClass");
        }

        public static bool IsWlanAvailable
        {
            get
            {
                // Opens a throwaway handle only to probe for the service, then always closes it in
                // the finally block, so the probe holds no handle afterwards.
                var handle = IntPtr.Zero;

                try
                {
                    uint negotiatedVersion;
                    // A missing wlanapi.dll or any other failure to make the call ends up in the
                    // catch and reports false rather than throwing.
                    int result = WlanInterop.WlanOpenHandle(2, IntPtr.Zero, out negotiatedVersion, out handle);

                    return (result == 0) && (negotiatedVersion != 0);
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (handle != IntPtr.Zero)
                        WlanInterop.WlanCloseHandle(handle, IntPtr.Zero);
                }
            }
        }

        public event EventHandler<WifiEventArgs> WifiChanged;

        /// <summary>
        /// Cache keyed by interface GUID, which keeps one wrapper per adapter; RefreshInterfaces
        /// adds new GUIDs and drops GUIDs the system no longer reports.
        /// </summary>
        private readonly Dictionary<Guid, WlanInterface> _ifaces = new Dictionary<Guid, WlanInterface>();
        /// <summary>
        /// Last enumeration result, filled lazily by the Interfaces getter or explicitly by
        /// RefreshInterfaces.
        /// </summary>
        private WlanInterface[] _interfaces;
        private IntPtr _clientHandle;
        private uint _negotiatedVersion;
        private WifiWatcher _watcher;

        /// <summary>
        /// Can be called again: the client handle is opened only if it is still zero, but the
        /// watcher is rebuilt on every successful call.
        /// </summary>
        public Result Start(bool retrieveInterfaces = false)
        {
            Result result = Result.OKResult;

            if (_clientHandle == IntPtr.Zero)
                result = TryInitializeHandle(out _clientHandle);

            if (result)
            {
                if (retrieveInterfaces)
                    ScanAllInterfaces();

                // Disposing the old watcher first unregisters its callback, so a repeated Start
                // does not leave two registrations raising WifiChanged twice.
                if (_watcher != null)
                    _watcher.Dispose();

                // The WifiWatcher constructor throws if it cannot open its handle or register, and
                // Start lets that exception reach the caller.
                _watcher = new WifiWatcher(this);
            }

            return result;
        }

        /// <summary>
        /// Ends notifications only; the client handle stays open, so IsStarted remains true and
        /// interface calls keep working until Dispose.
        /// </summary>
        public void Stop()
        {
            if (_watcher != null)
            {
                _watcher.Dispose();
                _watcher = null;
            }
        }

        public bool IsStarted { get { return _clientHandle != IntPtr.Zero; } }

        public WlanInterface[] Interfaces
        {
            get
            {
                // Enumerates only on first use; later reads return the cached array until
                // RefreshInterfaces is called again.
                return _interfaces != null ? _interfaces : RefreshInterfaces();
            }
        }

        public WlanInterface[] RefreshInterfaces()
        {
            if (!IsStarted)
                throw new InvalidOperationException(StringResources.WifiNotInitialized);

            IntPtr ptr;
            // The native call allocates the list buffer, and the finally below frees it with
            // WlanFreeMemory once the records have been copied into managed structs.
            WlanInterop.ThrowIfError(WlanInterop.WlanEnumInterfaces(_clientHandle, IntPtr.Zero, out ptr));

            try
            {
                var header = (WlanInterop.WlanInterfaceInfoListHeader)Marshal.PtrToStructure(ptr, typeof(WlanInterop.WlanInterfaceInfoListHeader));

                // The buffer holds a two-uint header followed by numberOfItems fixed-size records;
                // for example, with two items the first record starts just after the header and
                // the second one record-size later.
                var itemPtr = ptr.ToInt64() + Marshal.SizeOf(header);
                var arr = new WlanInterface[header.numberOfItems];
                int i = 0;
                var guids = new List<Guid>();

                while (i < (long)header.numberOfItems)
                {
                    var info = (WlanInterop.WlanInterfaceInfo)Marshal.PtrToStructure(new IntPtr(itemPtr), typeof(WlanInterop.WlanInterfaceInfo));
                    itemPtr += Marshal.SizeOf(info);
                    WlanInterface iface;

                    guids.Add(info.interfaceGuid);

                    // Known GUIDs reuse their existing wrapper, so callers holding an older
                    // WlanInterface still see the same object after a refresh.
                    if (!_ifaces.TryGetValue(info.interfaceGuid, out iface))
                    {
                        iface = new WlanInterface(this, info);

                        _ifaces[info.interfaceGuid] = iface;
                    }

                    arr[i++] = iface;
                }

                // Stale keys are gathered first and removed afterwards, because removing from a
                // Dictionary while enumerating its Keys throws InvalidOperationException.
                var deletes = new Queue<Guid>();

                foreach (var guid in _ifaces.Keys)
                    if (!guids.Contains(guid))
                        deletes.Enqueue(guid);

                // Remove deleted interfaces
                while (deletes.Count > 0)
                {
                    var guid = deletes.Dequeue();
                    _ifaces.Remove(guid);
                }

                _interfaces = arr;
                return arr;
            }
            finally
            {
                WlanInterop.WlanFreeMemory(ptr);
            }
        }

        /// <summary>
        /// Uses the cached list when one exists, so an interface added since the last refresh is
        /// not scanned; the first Scan failure throws and skips the remaining interfaces.
        /// </summary>
        public void ScanAllInterfaces()
        {
            var ifaces = Interfaces;
            for (int i = 0; i < ifaces.Length; i++)
            {
                var iface = ifaces[i];

                iface.Scan();
            }
        }

        private Result TryInitializeHandle(out IntPtr clientHandle)
        {
            Result result = Result.OKResult;
            clientHandle = IntPtr.Zero;

            try
            {
                // Writes the negotiated version straight into the field; on any error the handle
                // stays zero and the exception comes back as a FailedResult.
                WlanInterop.ThrowIfError(WlanInterop.WlanOpenHandle(2, IntPtr.Zero, out _negotiatedVersion, out clientHandle));
            }
            catch (Exception ex)
            {
                Tracer.TraceWarning(ex.Message);
                result = new FailedResult(ex);
            }

            return result;
        }

        /// <summary>
        /// Runs on whatever thread the native callback uses. Copying the event into a local means
        /// an unsubscribe between the null check and the call cannot cause a null call.
        /// </summary>
        private void OnWlanNotification(WlanInterop.WlanNotificationData notifyData)
        {
            var handler = WifiChanged;

            if (handler != null)
            {
                EventArgs args = null;

                // Only ACM and MSM notifications raise WifiChanged; sources such as Security or
                // IHV produce no args and are dropped silently.
                switch (notifyData.notificationSource)
                {
                    case WlanInterop.WlanNotificationSource.ACM:
                        Tracer.TraceInfo("WlanNotificationSource.ACM = {0}", (WlanNotificationCodeAcm)notifyData.notificationCode);
                        args = new WifiEventArgs { InterfaceGuid = notifyData.interfaceGuid, IsAcm = true, NotificationCodeAcm = (WlanNotificationCodeAcm)notifyData.notificationCode };
                        break;
                    case WlanInterop.WlanNotificationSource.MSM:
                        Tracer.TraceInfo("WlanNotificationSource.MSM = {0}", (WlanNotificationCodeMsm)notifyData.notificationCode);
                        args = new WifiEventArgs { InterfaceGuid = notifyData.interfaceGuid, IsMsm = true, NotificationCodeMsm = (WlanNotificationCodeMsm)notifyData.notificationCode };
                        break;
                }

                if (args != null)
                    handler.Invoke(this, (WifiEventArgs)args);
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Suppresses finalization first, then stops the watcher before closing the client handle,
        /// the same order the finalizer uses.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Stop();
            Close();
        }

        /// <summary>
        /// Finalizer path: detaches subscribers and ends the watcher before closing the handle.
        /// Dispose also ends the watcher before closing the client handle.
        /// </summary>
        ~WlanMonitor()
        {
            WifiChanged = null;
            Stop();
            Close();
        }

        /// <summary>
        /// Resetting the field to zero makes a second call do nothing, so Dispose followed by a
        /// stray finalizer run cannot close the handle twice.
        /// </summary>
        private void Close()
        {
            if (_clientHandle != IntPtr.Zero)
            {
                WlanInterop.WlanCloseHandle(_clientHandle, IntPtr.Zero);
                _clientHandle = IntPtr.Zero;
            }
        }
        #endregion

        #region Native Wlan API

        internal static class WlanInterop
        {
            public const int WLAN_CLIENT_VERSION_LONGHORN = 2;

            [DllImport("wlanapi.dll")]
            public static extern int WlanRegisterNotification([In] IntPtr clientHandle, [In] WlanNotificationSource notifSource,[In] bool ignoreDuplicate, [In] WlanNotificationCallbackDelegate funcCallback, [In] IntPtr callbackContext, [In] IntPtr reserved, out WlanNotificationSource prevNotifSource);

            [DllImport("wlanapi.dll")]
            public static extern int WlanOpenHandle([In] UInt32 clientVersion, [In, Out] IntPtr pReserved, out UInt32 negotiatedVersion, out IntPtr clientHandle);

            [DllImport("wlanapi.dll")]
            public static extern int WlanCloseHandle([In] IntPtr clientHandle, [In, Out] IntPtr pReserved);

            [DllImport("wlanapi.dll")]
            public static extern void WlanFreeMemory(IntPtr pMemory);

            [DllImport("wlanapi.dll")]
            public static extern int WlanEnumInterfaces([In] IntPtr clientHandle, [In, Out] IntPtr pReserved, out IntPtr ppInterfaceList);

            [DllImport("wlanapi.dll")]
            public static extern int WlanQueryInterface([In] IntPtr clientHandle, [In, MarshalAs(UnmanagedType.LPStruct)] Guid interfaceGuid, [In] WlanIntfOpcode opCode, [In, Out] IntPtr pReserved, out int dataSize, out IntPtr ppData, out WlanOpcodeValueType wlanOpcodeValueType);

            [DllImport("wlanapi.dll")]
            public static extern int WlanScan([In] IntPtr clientHandle, [In, MarshalAs(UnmanagedType.LPStruct)] Guid interfaceGuid, [In] IntPtr pDot11Ssid, [In] IntPtr pIeData, [In, Out] IntPtr pReserved);

            [DllImport("wlanapi.dll")]
            public static extern int WlanGetNetworkBssList([In] IntPtr clientHandle, [In, MarshalAs(UnmanagedType.LPStruct)] Guid interfaceGuid, [In] IntPtr dot11SsidInt, [In] Dot11BssType dot11BssType, [In] bool securityEnabled, IntPtr reservedPtr, out IntPtr wlanBssList);

            /// <summary>
            /// Passing None with a null callback cancels the registration held on that handle.
            /// </summary>
            public static int WlanUnregisterNotification(IntPtr clientHandle, out WlanNotificationSource prevNotifSource)
            {
                int result = WlanRegisterNotification(clientHandle, WlanNotificationSource.None, false, null, IntPtr.Zero, IntPtr.Zero, out prevNotifSource);

                return result;
            }
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            internal struct WlanInterfaceInfo
            {
                public Guid interfaceGuid;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
                public string interfaceDescription;
                public WlanInterfaceState isState;
            }

            internal struct WlanInterfaceInfoListHeader
            {
                public uint numberOfItems;
                public uint index;
            }

            internal struct WlanBssListHeader
            {
                internal uint totalSize;
                internal uint numberOfItems;
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct WlanNotificationData
            {
                public WlanNotificationSource notificationSource;
                public int notificationCode;
                public Guid interfaceGuid;
                public int dataSize;
                public IntPtr dataPtr;

                /// <summary>
                /// Boxes the raw code as the enum that matches its source, so tracing shows a name;
                /// codes from any other source stay a plain int.
                /// </summary>
                public object NotificationCode
                {
                    get
                    {
                        return notificationSource == WlanNotificationSource.ACM 
                            ? (object)((WlanNotificationCodeAcm)notificationCode)
                            : (notificationSource == WlanNotificationSource.MSM 
                                ? (object)((WlanNotificationCodeMsm)notificationCode)
                                : notificationCode);
                    }
                }
            }

            public delegate void WlanNotificationCallbackDelegate(
                ref WlanNotificationData notificationData, IntPtr context);

            [Flags]
            public enum WlanNotificationSource
            {
                None = 0,

                /// <summary>
                /// All covers the low sixteen bits, so it includes ACM, MSM, Security and IHV
                /// together.
                /// </summary>
                All = 0X0000ffff,
                ACM = 0X00000008,
                MSM = 0X00000010,
                Security = 0X00000020,
                IHV = 0X00000040
            }

            public enum WlanIntfOpcode
            {
                /// <summary>
                /// Values after this one count up by one, so CurrentConnection is 7 and
                /// CurrentOperationMode is 12.
                /// </summary>
                AutoconfEnabled = 1,
                BackgroundScanEnabled,
                MediaStreamingMode,
                RadioState,
                BssType,
                InterfaceState,
                CurrentConnection,
                ChannelNumber,
                SupportedInfrastructureAuthCipherPairs,
                SupportedAdhocAuthCipherPairs,
                SupportedCountryOrRegionStringList,
                CurrentOperationMode,

                Statistics = 0x10000101,
                /// <summary>
                /// Counts on from Statistics, giving 0x10000102.
                /// </summary>
                RSSI,

                SecurityStart = 0x20010000,
                SecurityEnd = 0x2fffffff,
                IhvStart = 0x30000000,
                IhvEnd = 0x3fffffff
            }

            public enum WlanOpcodeValueType
            {
                QueryOnly = 0,
                SetByGroupPolicy = 1,
                SetByUser = 2,
                Invalid = 3
            }

            /// <summary>
            /// Zero means success for these calls; any other value becomes a Win32Exception that
            /// carries the system message text for that code.
            /// </summary>
            [DebuggerStepThrough]
            internal static void ThrowIfError(int win32ErrorCode)
            {
                if (win32ErrorCode != 0)
                    throw new Win32Exception(win32ErrorCode);
            }

            /// <summary>
            /// Logs instead of throwing, for cleanup paths where a failure should not stop the
            /// remaining cleanup steps.
            /// </summary>
            [DebuggerStepThrough]
            internal static void TraceIfError(int win32ErrorCode, string context)
            {
                if (win32ErrorCode != 0)
                    Tracer.TraceError("{0}: {1}", context, new Win32Exception(win32ErrorCode).Message);
            }
        }

        #endregion

        #region Wlan wrapper classes
        /// <summary>
        /// Holds its own client handle, separate from the monitor's, so stopping notifications
        /// never closes the handle that interface queries depend on.
        /// </summary>
        private class WifiWatcher : IDisposable
        {
            private readonly WlanMonitor _notificationHandler;
            private IntPtr _clientHandle;
            private readonly uint _negotiatedVersion;
            /// <summary>
            /// The delegate is kept in a field so the garbage collector cannot collect it while
            /// native code still holds the callback pointer.
            /// </summary>
            private readonly WlanInterop.WlanNotificationCallbackDelegate _wlanNotificationCallback;

            public WifiWatcher(WlanMonitor notificationHandler)
            {
                _notificationHandler = notificationHandler;

                // If opening the handle fails, nothing has been registered yet, so the exception
                // leaves without any cleanup.
                WlanInterop.ThrowIfError(
                    WlanInterop.WlanOpenHandle(WlanInterop.WLAN_CLIENT_VERSION_LONGHORN, IntPtr.Zero, out _negotiatedVersion, out _clientHandle));

                try
                {
                    _wlanNotificationCallback = OnWlanNotification;

                    WlanInterop.WlanNotificationSource prevNotifSource;

                    WlanInterop.ThrowIfError(
                        WlanInterop.WlanRegisterNotification(
                            _clientHandle, WlanInterop.WlanNotificationSource.All, false, _wlanNotificationCallback, IntPtr.Zero, IntPtr.Zero,
                            out prevNotifSource));
                }
                catch
                {
                    // Unregisters and closes the handle that was already opened before rethrowing,
                    // so a failed registration does not leak the handle.
                    Close();
                    throw;
                }
            }

            public void Dispose()
            {
                GC.SuppressFinalize(this);
                Close();
            }

            ~WifiWatcher()
            {
                Close();
            }

            private void Close()
            {
                // The zero check makes Close idempotent across Dispose and the finalizer.
                if (_clientHandle != IntPtr.Zero)
                {
                    WlanInterop.WlanNotificationSource prev;
                    // An unregister failure is only logged, so the handle is still closed
                    // afterwards.
                    WlanInterop.TraceIfError(
                        WlanInterop.WlanUnregisterNotification(_clientHandle, out prev),
                        "WlanRegisterNotification(Unregister)");

                    WlanInterop.WlanCloseHandle(_clientHandle, IntPtr.Zero);
                    _clientHandle = IntPtr.Zero;
                }
            }

            /// <summary>
            /// Catches everything so that no exception from a WifiChanged handler escapes back into
            /// the native caller.
            /// </summary>
            private void OnWlanNotification(ref WlanInterop.WlanNotificationData notifyData, IntPtr context)
            {
                try
                {
                    _notificationHandler.OnWlanNotification(notifyData);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        public partial class WlanInterface
        {
            private readonly WlanMonitor _client;
            private readonly WlanInterop.WlanInterfaceInfo _info;

            /// <summary>
            /// Holds the monitor so every call can use its client handle; the interface snapshot is
            /// taken once and never refreshed in this object.
            /// </summary>
            internal WlanInterface(WlanMonitor client, WlanInterop.WlanInterfaceInfo info)
            {
                _client = client;
                _info = info;
            }

            public string Description {get { return _info.interfaceDescription; }}
            public Guid Guid { get { return _info.interfaceGuid; } }

            /// <summary>
            /// Only starts a scan on this interface; WlanScan reports completion later through the
            /// notification path, not through this method's return value.
            /// </summary>
            public void Scan()
            {
                WlanInterop.ThrowIfError(
                    WlanInterop.WlanScan(_client._clientHandle, _info.interfaceGuid, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
            }

            public WlanBssEntry[] GetNetworkBssList()
            {
                IntPtr ptr;

                // Passes a null SSID and Dot11BssType.Any to request entries for every network the
                // interface currently knows about.
                WlanInterop.ThrowIfError(
                    WlanInterop.WlanGetNetworkBssList(_client._clientHandle, _info.interfaceGuid, IntPtr.Zero, Dot11BssType.Any, false, IntPtr.Zero, out ptr));

                try
                {
                    // The conversion must finish inside the try, because the finally frees the
                    // native buffer right after it returns.
                    return ConvertBssListPtr(ptr);
                }
                finally
                {
                    WlanInterop.WlanFreeMemory(ptr);
                }
            }

            public WlanConnectionAttributes CurrentConnection
            {
                get
                {
                    IntPtr ptr;
                    int dataSize;
                    WlanInterop.WlanOpcodeValueType opType;

                    // Each read makes a fresh native query, and any nonzero status surfaces as a
                    // Win32Exception.
                    WlanInterop.ThrowIfError(
                        WlanInterop.WlanQueryInterface(
                            _client._clientHandle, _info.interfaceGuid, WlanInterop.WlanIntfOpcode.CurrentConnection, IntPtr.Zero, out dataSize, out ptr, out opType));

                    try
                    {
                        // PtrToStructure copies the data into a managed value, so it remains valid
                        // after the buffer is freed below.
                        var attr = (WlanConnectionAttributes)Marshal.PtrToStructure(ptr, typeof(WlanConnectionAttributes));
                        return attr;
                    }
                    finally
                    {
                        WlanInterop.WlanFreeMemory(ptr);
                    }
                }
            }
        }
        #endregion
    }
}
