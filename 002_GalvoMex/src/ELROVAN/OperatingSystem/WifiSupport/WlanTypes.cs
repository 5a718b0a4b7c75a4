using System;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.WifiSupport
{
    /// <summary>
    /// DOT11_BSS_TYPE of wlanapi.
    /// </summary>
    public enum Dot11BssType
    {
        Infrastructure = 1,
        Independent = 2,
        Any = 3
    }

    /// <summary>
    /// DOT11_PHY_TYPE of wlanapi.
    /// </summary>
    public enum Dot11PhyType : uint
    {
        Unknown = 0,
        Any = Unknown,
        FHSS = 1,
        DSSS = 2,
        IrBaseband = 3,
        OFDM = 4,
        HRDSSS = 5,
        ERP = 6,
        HT = 7,
        IHV_Start = 0x80000000,
        IHV_End = 0xffffffff
    }

    public enum Dot11AuthAlgorithm : uint
    {
        IEEE80211_Open = 1,
        IEEE80211_SharedKey = 2,
        WPA = 3,
        WPA_PSK = 4,
        WPA_None = 5,
        RSNA = 6,
        RSNA_PSK = 7,
        IHV_Start = 0x80000000,
        IHV_End = 0xffffffff
    }

    public enum Dot11CipherAlgorithm : uint
    {
        None = 0x00,
        WEP40 = 0x01,
        TKIP = 0x02,
        CCMP = 0x04,
        WEP104 = 0x05,
        WPA_UseGroup = 0x100,
        RSN_UseGroup = 0x100,
        WEP = 0x101,
        IHV_Start = 0x80000000,
        IHV_End = 0xffffffff
    }

    /// <summary>
    /// WLAN_INTERFACE_STATE of wlanapi.
    /// </summary>
    public enum WlanInterfaceState
    {
        NotReady = 0,
        Connected = 1,
        AdHocNetworkFormed = 2,
        Disconnecting = 3,
        Disconnected = 4,
        Associating = 5,
        Discovering = 6,
        Authenticating = 7
    }

    public enum WlanConnectionMode
    {
        Profile = 0,
        TemporaryProfile,
        DiscoverySecure,
        DiscoveryUnsecure,
        Auto,
        Invalid
    }

    /// <summary>
    /// Notification codes of the auto-configuration module (WLAN_NOTIFICATION_ACM).
    /// </summary>
    public enum WlanNotificationCodeAcm
    {
        AutoconfEnabled = 1,
        AutoconfDisabled,
        BackgroundScanEnabled,
        BackgroundScanDisabled,
        BssTypeChange,
        PowerSettingChange,
        ScanComplete,
        ScanFail,
        ConnectionStart,
        ConnectionComplete,
        ConnectionAttemptFail,
        FilterListChange,
        InterfaceArrival,
        InterfaceRemoval,
        ProfileChange,
        ProfileNameChange,
        ProfilesExhausted,
        NetworkNotAvailable,
        NetworkAvailable,
        Disconnecting,
        Disconnected,
        AdhocNetworkStateChange
    }

    /// <summary>
    /// Notification codes of the media-specific module (WLAN_NOTIFICATION_MSM).
    /// </summary>
    public enum WlanNotificationCodeMsm
    {
        Associating = 1,
        Associated,
        Authenticating,
        Connected,
        RoamingStart,
        RoamingEnd,
        RadioStateChange,
        SignalQualityChange,
        Disassociating,
        Disconnected,
        PeerJoin,
        PeerLeave,
        AdapterRemoval,
        AdapterOperationModeChange
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct Dot11Ssid
    {
        public uint SSIDLength;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] SSID;

        public string SSIDString
        {
            get { return SSID == null ? string.Empty : System.Text.Encoding.ASCII.GetString(SSID, 0, (int)Math.Min(SSIDLength, (uint)SSID.Length)); }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WlanRateSet
    {
        public uint rateSetLength;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 126)]
        public ushort[] rateSet;
    }

    /// <summary>
    /// WLAN_BSS_ENTRY of wlanapi.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WlanBssEntry
    {
        public Dot11Ssid dot11Ssid;
        public uint phyId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] dot11Bssid;
        public Dot11BssType dot11BssType;
        public Dot11PhyType dot11BssPhyType;
        public int rssi;
        public uint linkQuality;
        [MarshalAs(UnmanagedType.U1)]
        public bool inRegDomain;
        public ushort beaconPeriod;
        public ulong timestamp;
        public ulong hostTimestamp;
        public ushort capabilityInformation;
        public uint chCenterFrequency;
        public WlanRateSet wlanRateSet;
        public uint ieOffset;
        public uint ieSize;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WlanAssociationAttributes
    {
        public Dot11Ssid dot11Ssid;
        public Dot11BssType dot11BssType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] dot11Bssid;
        public Dot11PhyType dot11PhyType;
        public uint dot11PhyIndex;
        public uint wlanSignalQuality;
        public uint rxRate;
        public uint txRate;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WlanSecurityAttributes
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool securityEnabled;
        [MarshalAs(UnmanagedType.Bool)]
        public bool oneXEnabled;
        public Dot11AuthAlgorithm dot11AuthAlgorithm;
        public Dot11CipherAlgorithm dot11CipherAlgorithm;
    }

    /// <summary>
    /// WLAN_CONNECTION_ATTRIBUTES of wlanapi.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WlanConnectionAttributes
    {
        public WlanInterfaceState isState;
        public WlanConnectionMode wlanConnectionMode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string profileName;
        public WlanAssociationAttributes wlanAssociationAttributes;
        public WlanSecurityAttributes wlanSecurityAttributes;
    }

    public partial class WlanMonitor
    {
        public partial class WlanInterface
        {
            /// <summary>
            /// Copies the entries of a native WLAN_BSS_LIST, which follow its 8-byte header.
            /// </summary>
            private static WlanBssEntry[] ConvertBssListPtr(IntPtr bssListPtr)
            {
                var header = (WlanInterop.WlanBssListHeader)Marshal.PtrToStructure(bssListPtr, typeof(WlanInterop.WlanBssListHeader));
                long itemPtr = bssListPtr.ToInt64() + Marshal.SizeOf(typeof(WlanInterop.WlanBssListHeader));
                var entries = new WlanBssEntry[header.numberOfItems];
                for (int i = 0; i < header.numberOfItems; i++)
                {
                    entries[i] = (WlanBssEntry)Marshal.PtrToStructure(new IntPtr(itemPtr), typeof(WlanBssEntry));
                    itemPtr += Marshal.SizeOf(typeof(WlanBssEntry));
                }
                return entries;
            }
        }
    }

    internal static class StringResources
    {
        internal const string WifiNotInitialized = "The WLAN monitor is not started.";
    }
}
