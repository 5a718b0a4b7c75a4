/*
 * Classifies a Version, or the running system's version when null is passed, as a specific Windows
 * desktop or server release. Each check pairs a major/minor comparison with whether this machine
 * reports a workstation product type. That product type is read once through the native
 * GetVersionEx call and cached in a static field. The workstation flag always describes the
 * current machine, even when a different Version is passed in. Exact checks match Major and Minor
 * only, while "OrGreater" checks use Version ordering against a two-part Version.
 */
using System;
using System.Runtime.InteropServices;

namespace GalvoMex
{
    public static partial class VersionExtensionMethods
    {
        /// <summary>
        /// Cache behind IsWorkStation: null until the first read, then it holds the result for the
        /// rest of the process. Read it only through IsWorkStation.
        /// </summary>
        private static bool? _IsWorkStationDoNotUse;

        private static partial class Interop
        {
            [DllImport("kernel32.dll", EntryPoint = "GetVersionEx")]
            private static extern int GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

            /// <summary>
            /// Casts the wProductType byte straight to ProductType. A value outside 0–3 still casts
            /// without error and compares unequal to VER_NT_WORKSTATION.
            /// </summary>
            public static ProductType GetProductType()
            {
                return (ProductType)(GetOSVersionInfo().wProductType);
            }

            /// <summary>
            /// Marshaled by field order, since C# structs default to sequential layout. Reordering
            /// or retyping a field changes which bytes the native call writes into each member.
            /// </summary>
            private struct OSVERSIONINFOEX
            {
                public int dwOSVersionInfoSize;
                public int dwMajorVersion;
                public int dwMinorVersion;
                public int dwBuildNumber;
                public int dwPlatformId;
                /// <summary>
                /// Marshaled inline as a fixed 128-character buffer, not as a pointer, so it
                /// contributes directly to the struct's size.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string szCSDVersion;
                public short wServicePackMajor;
                public short wServicePackMinor;
                public short wSuiteMask;
                public byte wProductType;
                public byte wReserved;
            }

            /// <summary>
            /// Numeric values match the byte stored in wProductType.
            /// </summary>
            internal enum ProductType : int
            {
                VER_UNKNOWN = 0,
                VER_NT_WORKSTATION = 1,
                VER_NT_DOMAIN_CONTROLLER = 2,
                VER_NT_SERVER = 3
            }
        }

        public static bool IsWinSrv2008OrGreater(this Version osVersion)
        {
            // Null means "check the running system"; every public method here repeats this
            // substitution.
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            // False on any workstation, whatever the version. On a server, 6.1 gives true because
            // 6.1 >= 6.0.
            return IsWorkStation == false && osVersion.IsVersionOrGreater(6, 0);
        }

        public static bool IsWinSrv2008OrWinVista(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            // True when either the workstation form (IsWinVista, exactly 6.0) or IsWinSrv2008
            // matches.
            return osVersion.IsWinVista() || osVersion.IsWinSrv2008();
        }

        public static bool IsWinSrv2008OrWinVistaOrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return osVersion.IsWinVistaOrGreater() || osVersion.IsWinSrv2008OrGreater();
        }

        public static bool IsWinSrv2008R2OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            // On a server, 6.2 gives true, while 6.0 gives false because 6.0 < 6.1.
            return IsWorkStation == false && osVersion.IsVersionOrGreater(6, 1);
        }

        public static bool IsWinSrv2008R2OrWin7(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return osVersion.IsWin7() || osVersion.IsWinSrv2008R2();
        }

        public static bool IsWinSrv2008R2OrWin7OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return osVersion.IsWin7OrGreater() || osVersion.IsWinSrv2008R2OrGreater();
        }

        public static bool IsWinSrv2012OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return IsWorkStation == false && osVersion.IsVersionOrGreater(6, 2);
        }

        public static bool IsWinSrv2012R2OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return IsWorkStation == false && osVersion.IsVersionOrGreater(6, 3);
        }

        public static bool IsWinSrv2012OrWin8(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return osVersion.IsWin8() || osVersion.IsWinSrv2012();
        }

        public static bool IsWinSrv2012R2OrWin81(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return osVersion.IsWin81() || osVersion.IsWinSrv2012R2();
        }

        public static bool IsWinSrv2012R2OrWin81OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return osVersion.IsWin81OrGreater() || osVersion.IsWinSrv2012R2OrGreater();
        }

        /// <summary>
        /// Build and Revision are ignored, so 6.3.9600 matches (6, 3).
        /// </summary>
        private static bool IsVersion(this Version osVersion, int major, int minor)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return osVersion.Major == major && osVersion.Minor == minor;
        }

        public static bool IsWinVista(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            // Requires a workstation product type, so a server reporting 6.0 gives false here.
            return IsWorkStation == true && osVersion.IsVersion(6, 0);
        }

        public static bool IsWin8(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return IsWorkStation == true && osVersion.IsVersion(6, 2);
        }

        public static bool IsWin8OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            // On a workstation, 6.3 and 10.0 both pass, since each compares >= 6.2.
            return IsWorkStation == true && osVersion.IsVersionOrGreater(6, 2);
        }

        public static bool IsWin81(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return IsWorkStation == true && osVersion.IsVersion(6, 3);
        }

        private static bool IsVersionOrGreater(this Version osVersion, int major, int minor)
        {
            // The two-argument constructor leaves Build and Revision at -1. Any defined build
            // therefore compares greater, so 6.2.9200 passes a (6, 2) check, and plain 6.2 passes
            // as equal.
            var checkingVersion = new Version(major, minor);
            // No null substitution happens here. A null osVersion compares as less than any
            // Version and yields false.
            return osVersion >= checkingVersion;
        }

        private static bool IsWorkStation
        {
            get
            {
                // Only the first read makes the native call. Later reads return the cached
                // comparison.
                if (!_IsWorkStationDoNotUse.HasValue)
                {
                    // Only VER_NT_WORKSTATION counts as a workstation. Servers, domain controllers
                    // and VER_UNKNOWN all give false, so the server checks treat an unknown
                    // product type as a server.
                    _IsWorkStationDoNotUse = Interop.GetProductType() == Interop.ProductType.VER_NT_WORKSTATION;
                }

                return _IsWorkStationDoNotUse.Value;
            }
        }
    }
}
