#region Base Support Code
namespace GalvoMex
{
    public interface IAssemblyInfo
    {
        string Title { get; }
        string Copyright { get; }
        string FileVersion { get; }
        string Product { get; }
        string Company { get; }
        string Description { get; }
        string Trademark { get; }
        string InformationalVersion { get; }
        string Version { get; }
        string Location { get; }
        string Directory { get; }
        string FileName { get; }
    }
}
#endregion
#region Registry
namespace GalvoMex
{
    using Microsoft.Win32;
    using System;

    public interface IRegistryKeyDeleteOperations : IRegistryKeyReadOperations
    {
        Result DeleteSubKey(string subKeyName);

        Result DeleteValue(string valueName);
    }

    public interface IRegistryKeyModifyOperations : IRegistryKeyDeleteOperations
    {
        /// <summary>
        /// Volatile keys live only in memory and disappear at the next restart.
        /// </summary>
        IRegistryKeyModifyOperations CreateSubKey(string name, bool createVolatile = false);
        Result SetDWord(string valueName, int value);

        Result SetDWord(string valueName, uint value);

        Result SetBooleanAsDWord(string valueName, bool value);

        Result SetQWord(string valueName, long value);

        Result SetQWord(string valueName, ulong value);

        Result SetMultiString(string valueName, string[] value);

        Result SetString(string valueName, string value);

        Result SetExpandString(string valueName, string value);

        Result SetBooleanAsString(string valueName, bool value, ExtensionMethods.BooleanStringRepresentation representation);

        Result SetBinary(string valueName, byte[] value);

        Result SetRegistryObject(string valueName, object value, RegistryValueKind valueKind);
    }

    /// <summary>
    /// Implementations hold a registry key, so whoever obtains one must dispose it.
    /// </summary>
    public interface IRegistryKeyReadOperations : IDisposable
    {
        RegistryLocation RegistryLocation { get; }

        bool IsValid { get; }

        bool ValueExists(string valueName);

        bool SubKeyExists(string subKeyName);

        RegistryValueKind GetValueKind(string valueName);

        int GetDWord(string valueName, int defaultValue = 0);

        uint GetDWordUnsigned(string valueName, uint defaultValue = 0);

        long GetQWord(string valueName, long defaultValue = 0);

        ulong GetQWordUnsigned(string valueName, ulong defaultValue = 0);

        bool GetBooleanFromString(string valueName, bool defaultValue = false);

        bool GetBooleanFromDWord(string valueName, bool defaultValue = false);

        byte[] GetBinary(string valueName, byte[] defaultValue = null);

        /// <summary>
        /// With RegistryValueOptions.DoNotExpandEnvironmentNames, expandable strings come back with
        /// their %NAME% references left in place.
        /// </summary>
        string GetString(string valueName, string defaultValue = null, RegistryValueOptions options = RegistryValueOptions.None);

        string[] GetMultiString(string valueName, string[] defaultValue = null);

        object GetObject(string valueName, object defaultValue, RegistryValueOptions options = RegistryValueOptions.None);

        object GetObject(string valueName, object defaultValue, out RegistryValueKind valueKind, RegistryValueOptions options = RegistryValueOptions.None);

        RegKeyInfo GetKeyInfo();

        string[] GetSubKeyNames();

        System.Collections.Generic.IEnumerable<string> GetValueNames();

        System.Collections.Generic.IEnumerable<Registry.RegistryValue> GetValues(bool doNotExpandStringValues);
    }
}
#endregion
#region Reporting
namespace GalvoMex
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public delegate void ReportProgress(Int32 percentageCompleted, IProgressInfo progressInfo);

    public interface IReportable
    {
        void ReportToXml(XmlNode parentNode);
    }

    public interface IProgressInfo
    {
        Guid ID { get; }
        string Description { get; }
        Result Result { get; }
    }
}
#endregion
#region Services
namespace GalvoMex
{
    using System;
    using System.Runtime.InteropServices;

    internal enum SC_ACTION_TYPE : uint
    {
        /// <summary>
        /// No action.
        /// </summary>
        SC_ACTION_NONE = 0,

        /// <summary>
        /// Restart the service.
        /// </summary>
        SC_ACTION_RESTART = 1,

        /// <summary>
        /// Reboot the computer.
        /// </summary>
        SC_ACTION_REBOOT = 2,

        /// <summary>
        /// Run a command.
        /// </summary>
        SC_ACTION_RUN_COMMAND = 3
    };

    /// <summary>
    /// Two 32-bit fields, the action and its delay in milliseconds, matching the native SC_ACTION
    /// record that lpsaActions points into.
    /// </summary>
    internal struct SC_ACTION
    {
        [MarshalAs(UnmanagedType.U4)]
        public SC_ACTION_TYPE Type;

        [MarshalAs(UnmanagedType.U4)]
        public UInt32 Delay;
    }

    /// <summary>
    /// Field order and sizes must match the Win32 SERVICE_FAILURE_ACTIONS layout, because the
    /// struct is marshaled as a block for the failure-actions info level.
    /// </summary>
    internal struct SERVICE_FAILURE_ACTIONS
    {
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwResetPeriod;

        /// <summary>
        /// Both strings are marshaled as ANSI char pointers, so this struct only fits the ANSI
        /// variant of the service configuration call. A Unicode entry point would misread them.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpRebootMsg;

        [MarshalAs(UnmanagedType.LPStr)]
        public string lpCommand;

        [MarshalAs(UnmanagedType.U4)]
        public UInt32 cActions;

        /// <summary>
        /// Points to cActions consecutive SC_ACTION records of 8 bytes each; for example, 3 actions
        /// need a 24-byte block. The block must stay allocated until the native call returns, and
        /// cActions must not exceed what was written there.
        /// </summary>
        public IntPtr lpsaActions;
    };

    [Flags]
    internal enum ServiceAccessRights
    {
        SERVICE_QUERY_CONFIG = 0x00000001,
        SERVICE_CHANGE_CONFIG = 0x00000002,
        SERVICE_QUERY_STATUS = 0x00000004,
        SERVICE_ENUMERATE_DEPENDENTS = 0x00000008,
        SERVICE_START = 0x00000010,
        SERVICE_STOP = 0x00000020,
        SERVICE_PAUSE_CONTINUE = 0x00000040,
        SERVICE_INTERROGATE = 0x00000080,
        SERVICE_USER_DEFINED_CONTROL = 0x00000100,
        /// <summary>
        /// Evaluates to 0x000F0000 | 0x1FF = 0xF01FF. The mask needs STANDARD_RIGHTS_REQUIRED as
        /// well as every service-specific bit.
        /// </summary>
        SERVICE_ALL_ACCESS = (0x000F0000 | // STANDARD_RIGHTS_REQUIRED
                              SERVICE_QUERY_CONFIG |
                              SERVICE_CHANGE_CONFIG |
                              SERVICE_QUERY_STATUS |
                              SERVICE_ENUMERATE_DEPENDENTS |
                              SERVICE_START |
                              SERVICE_STOP |
                              SERVICE_PAUSE_CONTINUE |
                              SERVICE_INTERROGATE |
                              SERVICE_USER_DEFINED_CONTROL)
    }

    internal enum ServiceConfig2InfoLevel
    {
        SERVICE_CONFIG_DESCRIPTION = 1,
        /// <summary>
        /// Passed as the info level. Level 2 expects a SERVICE_FAILURE_ACTIONS buffer and level 1 a
        /// description buffer, so the level and the struct must agree.
        /// </summary>
        SERVICE_CONFIG_FAILURE_ACTIONS = 2
    };

    [Flags]
    public enum ServiceControlAccessRights
    {
        SC_MANAGER_CONNECT = 0x0001,
        SC_MANAGER_CREATE_SERVICE = 0x0002,
        SC_MANAGER_ENUMERATE_SERVICE = 0x0004,
        SC_MANAGER_LOCK = 0x0008,
        SC_MANAGER_QUERY_LOCK_STATUS = 0x0010,
        SC_MANAGER_MODIFY_BOOT_CONFIG = 0x0020,
        /// <summary>
        /// Evaluates to 0x000F0000 | 0x3F = 0xF003F, which is every manager right listed above plus
        /// the standard required rights.
        /// </summary>
        SC_MANAGER_ALL_ACCESS = 0x000F0000 | //STANDARD_RIGHTS_REQUIRED |
                                0x0001 | // SC_MANAGER_CONNECT |
                                0x0002 | // SC_MANAGER_CREATE_SERVICE |
                                0x0004 | // SC_MANAGER_ENUMERATE_SERVICE |
                                0x0008 | // SC_MANAGER_LOCK |
                                0x0010 | // SC_MANAGER_QUERY_LOCK_STATUS |
                                0x0020 // SC_MANAGER_MODIFY_BOOT_CONFIG
    }

    public enum ServiceErrorTypes : uint
    {
        /// <summary>
        /// Do not report this error.
        /// </summary>
        SERVICE_ERROR_IGNORE = 0x00000000,

        /// <summary>
        /// Report error when starting the service.
        /// </summary>
        SERVICE_ERROR_NORMAL = 0x00000001,

        /// <summary>
        /// Report error when starting the service via the Last Known Good method.
        /// </summary>
        SERVICE_ERROR_SEVERE = 0x00000002,

        /// <summary>
        /// Report error when starting the service via the Last Known Good method and perform a system reboot.
        /// </summary>
        SERVICE_ERROR_CRITICAL = 0x00000003,
    }

    public enum ServiceStartOptions : uint
    {
        /// <summary>
        /// A device driver started by the system loader. This value is valid only for driver services.
        /// </summary>
        SERVICE_BOOT_START = 0x00000000,

        /// <summary>
        /// A device driver started by the IoInitSystem function. This value is valid only for driver services.
        /// </summary>
        SERVICE_SYSTEM_START = 0x00000001,

        /// <summary>
        /// A service started automatically by the service control manager during system startup. For more information, see Automatically Starting Services.
        /// </summary>
        SERVICE_AUTO_START = 0x00000002,

        /// <summary>
        /// A service started by the service control manager when the StartService function is called. This is one of the most commonly used values. For more information, see Starting Services on Demand.
        /// </summary>
        SERVICE_DEMAND_START = 0x00000003,

        /// <summary>
        /// A service that cannot be started. Attempts to start the service result in the error code ERROR_SERVICE_DISABLED. 
        /// </summary>
        SERVICE_DISABLED = 0x00000004
    }

    /// <summary>
    /// SERVICE_INTERACTIVE_PROCESS is only meaningful combined with SERVICE_WIN32_OWN_PROCESS or
    /// SERVICE_WIN32_SHARE_PROCESS.
    /// </summary>
    [Flags]
    public enum ServiceTypes : uint
    {
        /// <summary>
        /// Driver service.
        /// </summary>
        SERVICE_KERNEL_DRIVER = 0x00000001,

        /// <summary>
        /// File system driver service.
        /// </summary>
        SERVICE_FILE_SYSTEM_DRIVER = 0x00000002,

        /// <summary>
        /// Service that runs in its own process.
        /// </summary>
        SERVICE_WIN32_OWN_PROCESS = 0x00000010,

        /// <summary>
        /// Service that shares a process with other services.
        /// </summary>
        SERVICE_WIN32_SHARE_PROCESS = 0x00000020,

        /// <summary>
        /// The service can interact with the desktop
        /// </summary>
        SERVICE_INTERACTIVE_PROCESS = 0x00000100,
    }
}
#endregion
#region Tracing
namespace GalvoMex.Diagnostics.Tracing
{
    public enum LocalGlobal
    {
        Local,
        Global
    }
}
#endregion
#region XML
namespace GalvoMex
{
    public enum XmlEncodingType
    {
        UTF_8,
        UTF_16,
        ISO_10646_UCS_2,
        ISO_10646_UCS_4,
        ISO_8859_1,
        ISO_8859_2,
        ISO_8859_3,
        ISO_8859_4,
        ISO_8859_5,
        ISO_8859_6,
        ISO_8859_7,
        ISO_8859_8,
        ISO_8859_9,
        ISO_2022_JP,
        Shift_JIS,
        EUC_JP
    }
}
namespace GalvoMex.Xml
{
    using System.Xml;

    public interface ISerializeXML
    {
        string RootNodeName { get; }
        bool FromXml(XmlNode rootNode);

        XmlDocument ToXmlDocument();

        XmlNode ToXmlNode();
    }
}
#endregion
#region ELROVAN.RelationalData
namespace GalvoMex.Collections
{
    using System.Collections.Generic;

    /// <summary>
    /// Because TSubject is contravariant and TKey covariant, a provider written for a base subject
    /// type, or one that yields a derived key type, can be assigned where a narrower provider is
    /// expected.
    /// </summary>
    public interface IRelationalKeyProvider<in TSubject, out TKey>
        where TSubject : class
    {
        TKey GetParentKeyValueFor(TSubject child);

        TKey GetKeyValueFor(TSubject item);

        TKey GetRootKey();
    }
}
#endregion
#region Dependencies
namespace GalvoMex.Collections
{
    using System.Collections.Generic;

    public interface IDependency<T>
    {
        IEnumerable<T> Dependencies { get; }

        bool IdentifiesDependency(T other);
    }
}
#endregion
#region GalvoMex.ExtensionMethods
namespace GalvoMex.ExtensionMethods
{
    public enum BooleanStringRepresentation
    {
        YesNo,
        OneZero,
        TrueFalse,
        YN,
        OnOff,
        EnabledDisabled
    };
}
#endregion


#region ELROVAN.OperatingSystem.DriveManagement
namespace ELROVAN.OperatingSystem.DriveManagement
{
    public enum DriveType
    {
        /// <summary>
        /// -1 lies outside the range 0 to 6 used by the other members, so it never collides with
        /// them.
        /// </summary>
        Unknown = -1,
        UnknownSubst = 0,
        Floppy = 1,
        Removeable = 2,
        Fixed = 3,
        Remote = 4,
        CdDvd = 5,
        RamDisk = 6
    }

    public enum MappingActionType
    {
        Map,
        Unmap,
        Skip
    }
}
#endregion
#region ELROVAN.IPCMessaging
namespace ELROVAN.IPCMessaging
{
    public enum IPCMessageResult
    {
        OK,
        NOT_EXIST,
        RETRY
    }
}
#endregion
#region ELROVAN.IPCMessaging.Messages
namespace ELROVAN.IPCMessaging.Messages
{
    public enum IPCMessageType
    {
        Unknown,
        ChangeWindowTitle,
        WindowFlash,
        DroneConnected,
        DroneClosingEvent,
        ServerConnect,
        Close,
        WindowActivated,
        WindowDeactivated,
        SystemMenuRequest,
        WindowResized,
        LaunchRequest,
        CopyCat,
        DroneClosed,
        Silhouette,
        WindowBoundsChanged,
        WindowPropertiesChanged,
        KeyMessage,
        /// <summary>
        /// Members up to KeyMessage take implicit values 0 through 17, so BlockShutdown = 18 sits
        /// right after KeyMessage, 19 is unused and ShellExecute is 20. These numbers travel
        /// between processes as they stand. Adding or moving a member above KeyMessage shifts the
        /// implicit values and can collide with 18 or 20.
        /// </summary>
        ShellExecute=20,
        BlockShutdown=18,
        StartProcessWithElevatedPrivileges = LaunchRequest,
    }
}
#endregion
#region ELROVAN.IO.Pipes
namespace ELROVAN.IO.Pipes
{
    #region PipeIDGenerators
    internal interface IPipeIDGenerator
    {
        int MaxPipeInstances { get; }
        System.Guid InitialID { get; }
        System.Guid NextID();
    }
    #endregion

}
#endregion


#region ELROVAN.OperatingSystem
namespace ELROVAN.OperatingSystem.Interop
{
    using System;

    internal enum HeaderSignatures
    {
        /// <summary>
        /// The values are little-endian reads of the ASCII signature bytes. 0x5A4D read as 16 bits
        /// gives the bytes 4D 5A, which is "MZ" in file order.
        /// </summary>
        IMAGE_DOS_SIGNATURE = 0x5A4D,   // MZ
        IMAGE_OS2_SIGNATURE = 0x454E,   // NE
        /// <summary>
        /// Compared as a 32-bit read, giving the bytes 50 45 00 00. A 16-bit comparison would not
        /// match.
        /// </summary>
        IMAGE_NT_SIGNATURE = 0x00004550 // PE00
    }


    internal struct ICONINFO
    {
        /// <summary>
        /// The default bool marshaling is a 4-byte Win32 BOOL, which keeps the later fields at the
        /// offsets the native ICONINFO uses.
        /// </summary>
        internal bool fIcon;
        /// <summary>
        /// For icons the system uses the image centre, so the hotspot only matters for cursors.
        /// </summary>
        internal UInt32 xHotspot;
        internal UInt32 yHotspot;
        internal IntPtr hbmMask;
        internal IntPtr hbmColor;
    }

    internal enum IconImageFormat
    {
        /// <summary>
        /// BMP image type. Resource type derived from header 0x28000000.
        /// </summary>
        BMP = 0,

        /// <summary>
        /// PNG image type. Resource type derived from header 0x89504E47.
        /// </summary>
        PNG = 0x5,

        /// <summary>
        /// Unknown image type. This imiplies an error occured when parsing the data.
        /// </summary>
        UNKNOWN = 0xFF,
    }
}
#endregion
