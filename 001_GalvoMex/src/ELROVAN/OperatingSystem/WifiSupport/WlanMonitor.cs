/*
 * Wraps the native WLAN API to report whether wireless networking is present, list and scan
 * adapters, read the networks each one sees and its current connection, and raise WifiChanged when
 * the WLAN service sends notifications. The nested WlanInterop class holds the P/Invoke
 * declarations and native layouts, plus helpers that turn nonzero Win32 codes into a
 * Win32Exception or a trace entry. The monitor keeps one client handle in _clientHandle, and every
 * WlanInterface wrapper borrows it for its native calls. Those calls therefore need that handle
 * opened first, as TryInitializeHandle does, and not yet released by Close. Notifications use a
 * separate handle owned by WifiWatcher: the native callback reaches the watcher, which passes a
 * copy of the data to the monitor, which turns ACM and MSM notifications into WifiEventArgs for
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalvoMex;

namespace ELROVAN.OperatingSystem.WifiSupport
{
    public partial class WlanMonitor
    {
        #region Interop Structures, Enums, Functions

        /// <summary>
        /// P/Invoke surface for wlanapi.dll. Each native function returns a Win32 error code, where
        /// 0 means success, and ThrowIfError or TraceIfError turns that code into an exception or a
        /// trace line.
        /// </summary>
        internal static class WlanInterop
        {
            /// <summary>
            /// Client version requested from WlanOpenHandle; the service reports the version it
            /// accepts through negotiatedVersion.
            /// </summary>
            public const int WLAN_CLIENT_VERSION_LONGHORN = 2;

            /// <summary>
            /// With CharSet.Unicode the 256-character ByValTStr is stored inline as 512 bytes, so
            /// one entry is 16 (GUID) + 512 + 4 (state) = 532 bytes.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            internal struct WlanInterfaceInfo
            {
                /// <summary>
                /// GUID of the interface. This is the ID of an interface for a client.
                /// </summary>
                public Guid interfaceGuid;

                /// <summary>
                /// Description of the interface. This value contains the vendor and model name of the adapter,
                /// and a string that is unique to the adapter. This string supports a maximum length of 256
                /// characters. It may not be NULL-terminated if the description is 256 characters long.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
                public string interfaceDescription;

                /// <summary>
                /// Current state of the interface.
                /// </summary>
                public WlanInterfaceState isState;
            }

            /// <summary>
            /// Matches the two leading DWORDs of a native interface list; the WlanInterfaceInfo
            /// entries follow directly after this header in the same buffer.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            internal struct WlanInterfaceInfoListHeader
            {
                public uint numberOfItems;
                public uint index;
            }

            /// <summary>
            /// Leading fields of a native BSS list: the buffer's total byte size, then the entry
            /// count; the entries follow this header.
            /// </summary>
            internal struct WlanBssListHeader
            {
                internal uint totalSize;
                internal uint numberOfItems;
            }

            #region ENUMS
            /// <summary>
            /// Values after AutoconfEnabled count up from 1, so CurrentConnection is 7 and
            /// CurrentOperationMode is 12.
            /// </summary>
            public enum WlanIntfOpcode : int
            {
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
                /// <summary>
                /// RSSI follows Statistics and therefore equals 0x10000102.
                /// </summary>
                Statistics = 0x10000101,
                RSSI,
                SecurityStart = 0x20010000,
                SecurityEnd = 0x2FFFFFFF,
                IhvStart = 0x30000000,
                IhvEnd = 0x3fffffff
            }

            /// <summary>
            /// Returned by WlanQueryInterface to say where the queried value came from.
            /// </summary>
            public enum WlanOpcodeValueType : int
            {
                QueryOnly = 0,
                SetByGroupPolicy = 1,
                SetByUser = 2,
                Invalid = 3
            }

            /// <summary>
            /// All (0xFFFF) covers every low-order source bit, including the ACM (0x08) and MSM
            /// (0x10) bits that OnWlanNotification checks.
            /// </summary>
            [Flags]
            public enum WlanNotificationSource : int
            {
                None = 0,
                All = 0X0000ffff,
                ACM = 0X00000008,
                MSM = 0X00000010,
                Security = 0X00000020,
                IHV = 0X00000040
            }

            #endregion

            #region STRUCTS

            /// <summary>
            /// Field order mirrors the native notification record, which C# lays out sequentially
            /// by default; dataPtr points to native memory that is valid only during the callback.
            /// </summary>
            public struct WlanNotificationData
            {
                public WlanNotificationSource notificationSource;
                public int notificationCode;
                public Guid interfaceGuid;
                public int dataSize;
                public IntPtr dataPtr;
            }

            #endregion

            /// <summary>
            /// Invoked by the WLAN service on one of its own threads, not on the thread that
            /// registered.
            /// </summary>
            public delegate void WlanNotificationCallbackDelegate(ref WlanNotificationData notificationData, IntPtr context);

            /// <summary>
            /// With ignoreDuplicate set to false, repeated notifications are still delivered;
            /// prevNotifSource receives the sources that were registered before this call.
            /// </summary>
            [DllImport("wlanapi.dll")]
            public static extern int WlanRegisterNotification(
                [In] IntPtr clientHandle,
                [In] WlanNotificationSource notifSource,
                [In] bool ignoreDuplicate,
                [In] WlanNotificationCallbackDelegate funcCallback,
                [In] IntPtr callbackContext,
                [In] IntPtr reserved,
                out WlanNotificationSource prevNotifSource);

            /// <summary>
            /// On success clientHandle must later be passed to WlanCloseHandle; the negotiated
            /// version is written through the out parameter.
            /// </summary>
            [DllImport("wlanapi.dll")]
            public static extern int WlanOpenHandle(
                [In] uint clientVersion,
                [In, Out] IntPtr pReserved,
                out uint negotiatedVersion,
                out IntPtr clientHandle);

            [DllImport("wlanapi.dll")]
            public static extern int WlanCloseHandle(
                [In] IntPtr clientHandle,
                [In, Out] IntPtr pReserved);

            /// <summary>
            /// Releases buffers returned by WlanEnumInterfaces, WlanQueryInterface and
            /// WlanGetNetworkBssList.
            /// </summary>
            [DllImport("wlanapi.dll")]
            public static extern void WlanFreeMemory(
                IntPtr pMemory);

            [DllImport("wlanapi.dll")]
            public static extern int WlanEnumInterfaces(
                [In] IntPtr clientHandle,
                [In, Out] IntPtr pReserved,
                out IntPtr ppInterfaceList);

            /// <summary>
            /// LPStruct marshals the Guid as a pointer to a GUID; ppData must be released with
            /// WlanFreeMemory.
            /// </summary>
            [DllImport("wlanapi.dll")]
            public static extern int WlanQueryInterface(
                [In] IntPtr clientHandle,
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid interfaceGuid,
                [In] WlanIntfOpcode opCode,
                [In, Out] IntPtr pReserved,
                out int dataSize,
                out IntPtr ppData,
                out WlanOpcodeValueType wlanOpcodeValueType);

            [DllImport("wlanapi.dll")]
            public static extern int WlanScan(
                [In] IntPtr clientHandle,
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid interfaceGuid,
                [In] IntPtr pDot11Ssid,
                [In] IntPtr pIeData,
                [In, Out] IntPtr pReserved);

            [DllImport("wlanapi.dll")]
            public static extern int WlanGetNetworkBssList(
                [In] IntPtr clientHandle,
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid interfaceGuid,
                [In] IntPtr dot11SsidInt,
                [In] Dot11BssType dot11BssType,
                [In] bool securityEnabled,
                IntPtr reservedPtr,
                out IntPtr wlanBssList);


            /// <summary>
            /// Re-registering with source None and a null callback cancels delivery for the handle.
            /// </summary>
            public static int WlanUnregisterNotification(IntPtr clientHandle, out WlanNotificationSource prevNotifSource)
            {
                return WlanRegisterNotification(clientHandle, WlanNotificationSource.None,
                    false, null, IntPtr.Zero, IntPtr.Zero, out prevNotifSource);
            }

            /// <summary>
            /// DebuggerStepThrough keeps the debugger from stepping into this helper; the
            /// exception's Message comes from the system text for the code.
            /// </summary>
            [System.Diagnostics.DebuggerStepThrough()]
            internal static void ThrowIfError(int win32ErrorCode)
            {
                if (win32ErrorCode != 0)
                {
                    throw new Win32Exception(win32ErrorCode);
                }
            }

            /// <summary>
            /// Logs instead of throwing; for example, context "WlanScan" yields "WlanScan failed: "
            /// followed by the system message.
            /// </summary>
            [System.Diagnostics.DebuggerStepThrough()]
            internal static void TraceIfError(int win32ErrorCode, string context)
            {
                if (win32ErrorCode != 0)
                {
                    Tracer.TraceError("{0} failed: {1}", context, new Win32Exception(win32ErrorCode).Message);
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs before first use of WlanMonitor and routes tracing from all four types to the
        /// "Wi-Fi" category.
        /// </summary>
        static WlanMonitor()
        {
            Tracer.AddCategoryAssociation(typeof(WlanMonitor), "Wi-Fi");
            Tracer.AddCategoryAssociation(typeof(WlanInterface), "Wi-Fi");
            Tracer.AddCategoryAssociation(typeof(WlanInterop), "Wi-Fi");
            Tracer.AddCategoryAssociation(typeof(WifiWatcher), "Wi-Fi");
        }

        /// <summary>
        /// Opens and closes a temporary handle on every read, independent of any monitor instance.
        /// </summary>
        public static bool IsWlanAvailable
        {
            get
            {
                bool isAvailable;
                IntPtr clientHandle = IntPtr.Zero;
                try
                {
                    uint negotiatedVersion;
                    var result = WlanInterop.WlanOpenHandle(WlanInterop.WLAN_CLIENT_VERSION_LONGHORN, IntPtr.Zero, out negotiatedVersion, out clientHandle);
                    // A zero result alone is not enough; a negotiated version of 0 also counts as
                    // unavailable.
                    isAvailable = result == 0 && negotiatedVersion != 0;
                }
                catch
                {
                    // Covers runtime failures such as wlanapi.dll or its entry point not being
                    // found, which throw instead of returning a code.
                    isAvailable = false;
                }
                finally
                {
                    // Only a handle that was actually opened is closed, so a failed open does not
                    // reach WlanCloseHandle.
                    if (clientHandle != IntPtr.Zero)
                    {
                        WlanInterop.WlanCloseHandle(clientHandle, IntPtr.Zero);
                    }
                }

                return isAvailable;
            }
        }

        /// <summary>
        /// Raised only for ACM and MSM notifications; notifications from other sources never reach
        /// subscribers.
        /// </summary>
        public event EventHandler<WifiEventArgs> WifiChanged;

        /// <summary>
        /// Shared client handle borrowed by every WlanInterface; IntPtr.Zero means not opened or
        /// already closed.
        /// </summary>
        private IntPtr _clientHandle;
        private uint _negotiatedVersion;

        private readonly Dictionary<Guid, WlanInterface> _ifaces = new Dictionary<Guid, WlanInterface>();
        private WlanInterface[] _interfaces;
        /// <summary>
        /// Non-null while notifications are registered; owns its own native handle.
        /// </summary>
        private WifiWatcher _watcher;

        /// <summary>
        /// Safe to call repeatedly, because the field is cleared after disposal.
        /// </summary>
        public void Stop()
        {
            if (_watcher != null)
            {
                _watcher.Dispose();
                _watcher = null;
            }
        }

        /// <summary>
        /// Reflects only the shared client handle, not whether the notification watcher is running.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                return _clientHandle != IntPtr.Zero;
            }
        }

        public WlanInterface[] Interfaces
        {
            get
            {
                // Returns the cached array once it exists; otherwise RefreshInterfaces supplies
                // the result.
                return _interfaces ?? RefreshInterfaces();
            }
        }

        public void ScanAllInterfaces()
        {
            var interfaces = Interfaces;

            // Scans run in order, and a Win32Exception from one interface ends the loop, so later
            // interfaces are not scanned.
            for (int i = 0; i < interfaces.Length; i++)
            {
                WlanInterface iface = interfaces[i];

                iface.Scan();
            }
        }

        /// <summary>
        /// The opened handle goes to the caller through the out parameter rather than into
        /// _clientHandle, while _negotiatedVersion is written directly.
        /// </summary>
        private Result TryInitializeHandle(out IntPtr clientHandle)
        {
            var result = Result.OKResult;
            clientHandle = IntPtr.Zero;
            try
            {
                WlanInterop.ThrowIfError(WlanInterop.WlanOpenHandle(WlanInterop.WLAN_CLIENT_VERSION_LONGHORN, IntPtr.Zero, out _negotiatedVersion, out clientHandle));
            }
            catch (Exception ex)
            {
                // The exception message is logged as a warning and the error is returned as a
                // FailedResult instead of being thrown.
                Tracer.TraceWarning(ex.Message, new object[] { });
                result = new FailedResult(ex);
            }

            return result;
        }

        private void OnWlanNotification(WlanInterop.WlanNotificationData notifyData)
        {
            // Copying the delegate to a local keeps a concurrent unsubscribe from turning it null
            // between the check and the call.
            var eh = WifiChanged;
            if (eh != null)
            {
                WifiEventArgs eventArgs = null;
                // Equality rather than a flag test: a source value is matched only when it is
                // exactly ACM or exactly MSM.
                if (notifyData.notificationSource == WlanInterop.WlanNotificationSource.ACM)
                {
                    Tracer.TraceInfo("ACM notification triggered {0}", (WlanNotificationCodeAcm)notifyData.notificationCode);
                    eventArgs = new WifiEventArgs
                    {
                        InterfaceGuid = notifyData.interfaceGuid,
                        IsAcm = true,
                        NotificationCodeAcm = (WlanNotificationCodeAcm)notifyData.notificationCode
                    };
                }
                else if (notifyData.notificationSource == WlanInterop.WlanNotificationSource.MSM)
                {
                    Tracer.TraceInfo("MSM notification triggered {0}", (WlanNotificationCodeMsm)notifyData.notificationCode);
                    eventArgs = new WifiEventArgs
                    {
                        InterfaceGuid = notifyData.interfaceGuid,
                        IsMsm = true,
                        NotificationCodeMsm = (WlanNotificationCodeMsm)notifyData.notificationCode
                    };
                }
                
                // Other sources leave eventArgs null and are dropped without tracing.
                bool notifyApp = eventArgs != null;
                if (notifyApp)
                {
                    eh(this, eventArgs);
                }
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Releases only the shared client handle; the watcher's handle is released through Stop.
        /// </summary>
        public void Dispose()
        {
            Close();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clears subscribers first so no handler runs during finalization, then releases both the
        /// watcher and the client handle.
        /// </summary>
        ~WlanMonitor()
        {
            WifiChanged = null;
            Stop();
            Close();
        }

        /// <summary>
        /// Resetting the field makes repeated calls no-ops and makes IsStarted report false
        /// afterwards.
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

        #region WLAN notification handling

        public partial class WlanInterface
        {
            /// <summary>
            /// Owning monitor whose _clientHandle is read at each call, so a handle closed on the
            /// monitor affects every wrapper.
            /// </summary>
            private readonly WlanMonitor _client;
            private readonly WlanInterop.WlanInterfaceInfo _info;

            internal WlanInterface(WlanMonitor client, WlanInterop.WlanInterfaceInfo info)
            {
                _client = client;
                _info = info;
            }

            public string Description
            {
                get
                {
                    return _info.interfaceDescription;
                }
            }

            public Guid Guid
            {
                get
                {
                    return _info.interfaceGuid;
                }
            }

            /// <summary>
            /// A null SSID and null IE data request a scan of all networks; the call only starts
            /// the scan, and its completion arrives later as a notification.
            /// </summary>
            public void Scan()
            {
                WlanInterop.ThrowIfError(
                    WlanInterop.WlanScan(_client._clientHandle, _info.interfaceGuid, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero)
                    );
            }

            /// <summary>
            /// A null SSID with BSS type Any asks for every BSS entry the interface currently
            /// knows.
            /// </summary>
            public WlanBssEntry[] GetNetworkBssList()
            {
                IntPtr wlanBssListPtr;
                var error = WlanInterop.WlanGetNetworkBssList(
                    _client._clientHandle,
                    _info.interfaceGuid,
                    IntPtr.Zero,
                    Dot11BssType.Any,
                    /*securityEnabled:*/ false,
                    IntPtr.Zero,
                    out wlanBssListPtr);

                // The error check comes before the try, so a failed call does not reach
                // WlanFreeMemory.
                WlanInterop.ThrowIfError(error);

                try
                {
                    // ConvertBssListPtr must copy everything it needs, because the native buffer
                    // is freed as soon as it returns.
                    return ConvertBssListPtr(wlanBssListPtr);
                }
                finally
                {
                    WlanInterop.WlanFreeMemory(wlanBssListPtr);
                }
            }

            /// <summary>
            /// Each read queries the service again; a nonzero code throws Win32Exception.
            /// </summary>
            public WlanConnectionAttributes CurrentConnection
            {
                get
                {
                    int dataSize;
                    IntPtr ppData;
                    WlanInterop.WlanOpcodeValueType opcodeValueType;
                    var error = WlanInterop.WlanQueryInterface(_client._clientHandle, _info.interfaceGuid,
                        WlanInterop.WlanIntfOpcode.CurrentConnection,
                        IntPtr.Zero,
                        out dataSize,
                        out ppData,
                        out opcodeValueType);

                    WlanInterop.ThrowIfError(error);
                    try
                    {
                        // PtrToStructure makes a managed copy, so the value stays usable after the
                        // finally block frees the native buffer.
                        return (WlanConnectionAttributes)Marshal.PtrToStructure(ppData, typeof(WlanConnectionAttributes));
                    }
                    finally
                    {
                        WlanInterop.WlanFreeMemory(ppData);
                    }
                }
            }
        }

        private partial class WifiWatcher : IDisposable
        {
            private readonly WlanMonitor _notificationHandler;
            private IntPtr _clientHandle;
            private readonly uint _negotiatedVersion;
            /// <summary>
            /// Keeps the delegate reachable for the watcher's lifetime; if the garbage collector
            /// reclaimed it, the native side would call a dead function pointer.
            /// </summary>
            private readonly WlanInterop.WlanNotificationCallbackDelegate _wlanNotificationCallback;

            public WifiWatcher(WlanMonitor notificationHandler)
            {
                _notificationHandler = notificationHandler;

                // The watcher opens its own handle, so its registration lifetime is separate from
                // the monitor's shared handle.
                WlanInterop.ThrowIfError(WlanInterop.WlanOpenHandle(WlanInterop.WLAN_CLIENT_VERSION_LONGHORN, IntPtr.Zero, out _negotiatedVersion, out _clientHandle));

                try
                {
                    _wlanNotificationCallback = OnWlanNotification;
                    WlanInterop.WlanNotificationSource prevSource;
                    // Registers for every source; filtering down to ACM and MSM happens later in
                    // the monitor.
                    WlanInterop.ThrowIfError(WlanInterop.WlanRegisterNotification(_clientHandle, WlanInterop.WlanNotificationSource.All, false, _wlanNotificationCallback, IntPtr.Zero, IntPtr.Zero, out prevSource));
                }
                catch
                {
                    // No caller receives a half-built object to dispose, so cleanup runs here
                    // before the exception is rethrown.
                    Close();
                    throw;
                }
            }

            public void Dispose()
            {
                Close();
                GC.SuppressFinalize(this);
            }

            #region Destructor and Finalize

            ~WifiWatcher()
            {
                Close();
            }

            #endregion

            /// <summary>
            /// The record is passed on by value, so the monitor keeps a copy rather than the native
            /// reference.
            /// </summary>
            private void OnWlanNotification(ref WlanInterop.WlanNotificationData notifyData, IntPtr context)
            {
                try
                {
                    _notificationHandler.OnWlanNotification(notifyData);
                }
                catch (Exception ex)
                {
                    // catch any exception since this is being called from unmanaged code
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        #endregion
    }
}
