using System;
using System.Runtime.InteropServices;

namespace GalvoMex
{
    public static partial class VersionExtensionMethods
    {
        /// <summary>
        /// Nullable so that a missing value can be told apart from a real false; the name says to
        /// go through IsWorkStation rather than read this field directly.
        /// </summary>
        private static bool? _IsWorkStationDoNotUse;

        /// <summary>
        /// Determines whether Version is Windows Server 2008.  Note, this method doesn't differentiate between Windows Server 2008 and its variants (R2, EBS, DC, Web, etc).  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Vista / Srv2008 and Win7 / Srv2008R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Server 2008.</returns>
        public static bool IsWinSrv2008(this Version osVersion)
        {
            // A null version means the running machine's own version is checked, so calling on a
            // null Version reference is allowed and does not throw.
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // The server-or-workstation part comes from IsWorkStation, which takes no argument and
            // so never depends on osVersion. Passing some other machine's version still uses the
            // local product type. A workstation at 6.0 gives false here and true from IsWinVista.
            return !IsWorkStation && IsVersion(osVersion, 6, 0);
        }

        /// <summary>
        /// Determines whether Version is Windows Server 2008 or greater editions.  Note, this method doesn't differentiate between Windows Server editions (R2, EBS, DC, Web, etc).  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Vista / Srv2008 and Win7 / Srv2008R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Server 2008 or greater.</returns>
        public static bool IsWinSrv2008OrWinVistaOrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // IsWinVistaOrGreater only admits workstations, so the server check is what lets 6.0
            // and later server machines pass as well.
            return IsWinVistaOrGreater(osVersion) || IsWinSrv2008OrGreater(osVersion);
        }

        /// <summary>
        /// Determines whether Version is Windows Server 2008 R2.  Note, this method doesn't differentiate between Windows Server 2008 R2 and its variants (EBS, DC, Web, etc).  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Vista / Srv2008 and Win7 / Srv2008R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Server 2008 R2.</returns>
        public static bool IsWinSrv2008R2(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // 6.1 is shared with Windows 7. Only the local product type separates the two, so this
            // is false on any workstation whatever version is passed.
            return !IsWorkStation && IsVersion(osVersion, 6, 1);
        }

        /// <summary>
        /// Determines whether Version is Windows Server 2008 R2 or greater editions.  Note, this method doesn't differentiate between Windows Server 2008 R2 editions (EBS, DC, Web, etc).  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Vista / Srv2008 and Win7 / Srv2008R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Server 2008 R2 or greater editions.</returns>
        public static bool IsWinSrv2008R2OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // This is a minimum check, so 6.2, 6.3 and later server versions also pass, not just
            // 6.1.
            return !IsWorkStation && IsVersionOrGreater(osVersion, 6, 1);
        }

        /// <summary>
        /// Determines whether Version is Windows Server 2008 R2 or Windows 7.  Note that Vista / Srv2008 and Win7 / Srv2008R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Server 2008 R2 or Windows 7.</returns>
        public static bool IsWinSrv2008R2OrWin7(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // The two checks split 6.1 by product type, so at most one of them can be true on a
            // given machine. Either one makes the result true.
            return IsWin7(osVersion) || IsWinSrv2008R2(osVersion);
        }

        /// <summary>
        /// Determines whether Version is Windows Server 2012.  Note, this method doesn't differentiate between Windows Server 2012 and its variants (R2, EBS, DC, Web, etc).  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Win 8 / Srv 2012 and Win8.1 / Srv2012R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Server 2012.</returns>
        public static bool IsWinSrv2012(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // 6.2 is shared with Windows 8. An exact match on 6.2 means 6.3 (2012 R2) gives false
            // here.
            return !IsWorkStation && IsVersion(osVersion, 6, 2);
        }

        /// <summary>
        /// Determines whether Version is Windows Server 2012 R2.  Note, this method doesn't differentiate between Windows Server 2012 R2 and its variants (EBS, DC, Web, etc).  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Win 8 / Srv 2012 and Win8.1 / Srv2012R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Server 2012 R2.</returns>
        public static bool IsWinSrv2012R2(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // 6.3 is shared with Windows 8.1 and is told apart only by the local product type.
            return !IsWorkStation && IsVersion(osVersion, 6, 3);
        }

        /// <summary>
        /// Determines whether Version is Windows Server 2012 or greater editions.  Note, this method doesn't differentiate between Windows Server 2012 editions (R2, EBS, DC, Web, etc).  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Win 8 / Srv 2012 and Win8.1 / Srv2012R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Server 2012 or greater editions.</returns>
        public static bool IsWinSrv2012OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // Minimum check, so 6.2, 6.3 and any later server version pass.
            return !IsWorkStation && IsVersionOrGreater(osVersion, 6, 2);
        }

        /// <summary>
        /// Determines whether Version Windows Server 2012 or Win 8.  Note that Win 8 / Srv 2012 and Win8.1 / Srv2012R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Server 2012 or Win 8.</returns>
        public static bool IsWinSrv2012OrWin8(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // Same 6.2 pair, split by product type. The result depends only on the version,
            // whichever machine type is running.
            return IsWin8(osVersion) || IsWinSrv2012(osVersion);
        }

        /// <summary>
        /// Determines whether Version Windows Server 2012 R2 or Win 8.1.  Note that Win 8 / Srv 2012 and Win8.1 / Srv2012R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Server 2012 R2 or Win 8.1.</returns>
        public static bool IsWinSrv2012R2OrWin81(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // Same 6.3 pair, split by product type.
            return IsWin81(osVersion) || IsWinSrv2012R2(osVersion);
        }

        /// <summary>
        /// Determines whether Version is Windows Server 2012 and above or Windows 8 and above. Note that Win 8 / Srv 2012 and Win8.1 / Srv2012R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Server 2012 or greater or Windows 8 or greater.</returns>
        public static bool IsWinSrv2012OrWin8OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // One side covers workstations and the other covers servers, so together they accept
            // 6.2 and later on either kind of machine.
            return IsWin8OrGreater(osVersion) || IsWinSrv2012OrGreater(osVersion);
        }

        /// <summary>
        /// Determines whether Version is Windows Server 2012 R2 and above or Windows 8.1 and above. Note that Win 8 / Srv 2012 and Win8.1 / Srv2012R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Server 2012 R2 or greater or Windows 8.1 or greater.</returns>
        public static bool IsWinSrv2012R2OrWin81OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // Same as above, with a floor of 6.3.
            return IsWin81OrGreater(osVersion) || IsWinSrv2012R2OrGreater(osVersion);
        }

        /// <summary>
        /// Determines whether Version is Windows Vista.  Note, this method doesn't differentiate between Windows Vista and its variants (Server 2008, etc).  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Vista / Srv2008 and Win7 / Srv2008R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Vista.</returns>
        public static bool IsWinVista(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // The exact 6.0 match means Windows 7 (6.1) gives false here.
            return IsWorkStation && IsVersion(osVersion, 6, 0);
        }

        /// <summary>
        /// Determines whether Version is Windows Vista or greater editions.  Note, this method doesn't differentiate between Windows Vista and its variants (Server 2008, etc).  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Vista / Srv2008 and Win7 / Srv2008R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows Vista or greater editions.</returns>
        public static bool IsWinVistaOrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // Minimum check on workstations only. On a server machine this is false even for a 6.0
            // version.
            return IsWorkStation && IsVersionOrGreater(osVersion, 6, 0);
        }

        /// <summary>
        /// Determines whether Version is Windows 7.  Note, this method doesn't differentiate between Windows 7 and its variants (Server 2008 R2, etc).  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Vista / Srv2008 and Win7 / Srv2008R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows 7.</returns>
        public static bool IsWin7(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // Exact 6.1 on a workstation. A server machine at 6.1 is reported by IsWinSrv2008R2
            // instead.
            return IsWorkStation && IsVersion(osVersion, 6, 1);
        }

        /// <summary>
        /// Determines whether Version is Windows 8.  Note, this method doesn't differentiate between Windows 8 and its variants.  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Win 8 / Srv 2012 and Win8.1 / Srv2012R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows 8.</returns>
        public static bool IsWin8(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // Exact 6.2 on a workstation. 8.1 (6.3) gives false here.
            return IsWorkStation && IsVersion(osVersion, 6, 2);
        }

        /// <summary>
        /// Determines whether Version is Windows 8 or greater editions.  Note, this method doesn't differentiate between Windows 8 and its variants.  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Win 8 / Srv 2012 and Win8.1 / Srv2012R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows 8 or greater editions.</returns>
        public static bool IsWin8OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // Minimum check, so 6.2, 6.3 and later workstation versions pass.
            return IsWorkStation && IsVersionOrGreater(osVersion, 6, 2);
        }

        /// <summary>
        /// Determines whether Version is Windows 8.1.  Note, this method doesn't differentiate between Windows 8.1 and its variants.  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Win 8 / Srv 2012 and Win8.1 / Srv2012R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows 8.1.</returns>
        public static bool IsWin81(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // Exact 6.3 on a workstation.
            return IsWorkStation && IsVersion(osVersion, 6, 3);
        }

        /// <summary>
        /// Determines whether Version is Windows 8.1 or greater editions.  Note, this method doesn't differentiate between Windows 8.1 and its variants.  Version data can be determined from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx.  Note that Win 8 / Srv 2012 and Win8.1 / Srv2012R2 have identical version numbers.
        /// </summary>
        /// <param name="osVersion">OS version</param>
        /// <returns>Whether version is Windows 8.1 or greater editions.</returns>
        public static bool IsWin81OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }
            // Minimum check from 6.3 on workstations.
            return IsWorkStation && IsVersionOrGreater(osVersion, 6, 3);
        }

        /// <summary>
        /// Checks whether the version is the given major and minor version or greater
        /// </summary>
        private static bool IsVersionOrGreater(this Version osVersion, int major, int minor)
        {
            // The two-part constructor leaves build and revision undefined. An undefined part
            // compares lower than any defined one, so 6.1.7601 >= 6.1 is true and 6.0.6002 >= 6.1
            // is false.
            Version minimum = new Version(major, minor);
            // The comparison orders by major, then minor, then the later parts. A version of 10.0
            // therefore passes every minimum used in this class.
            return osVersion >= minimum;
        }

        public static bool IsWinSrv2008OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return IsWorkStation == false && osVersion.IsVersionOrGreater(6, 0);
        }

        public static bool IsWinSrv2008R2OrWin7OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return osVersion.IsWin7OrGreater() || osVersion.IsWinSrv2008R2OrGreater();
        }

        public static bool IsWinSrv2012R2OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return IsWorkStation == false && osVersion.IsVersionOrGreater(6, 3);
        }

        public static bool IsWin7OrGreater(this Version osVersion)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return IsWorkStation == true && osVersion.IsVersionOrGreater(6, 1);
        }

        private static bool IsVersion(this Version osVersion, int major, int minor)
        {
            if (osVersion == null)
            {
                osVersion = Environment.OSVersion.Version;
            }

            return osVersion.Major == major && osVersion.Minor == minor;
        }

        private static bool IsWorkStation
        {
            get
            {
                if (!_IsWorkStationDoNotUse.HasValue)
                {
                    _IsWorkStationDoNotUse = Interop.GetProductType() == Interop.ProductType.VER_NT_WORKSTATION;
                }

                return _IsWorkStationDoNotUse.Value;
            }
        }

        private static partial class Interop
        {
            private static OSVERSIONINFOEX GetOSVersionInfo()
            {
                var osVersionInfo = new OSVERSIONINFOEX();
                osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
                GetVersionEx(ref osVersionInfo);
                return osVersionInfo;
            }

            //
            // Summary:
            //     Contains product-type information for the operating system running on the local
            //     computer.
            internal enum ProductType
            {
                //
                // Summary:
                //     VER_UNKNOWN.
                VER_UNKNOWN = 0,
                //
                // Summary:
                //     VER_NT_WORKSTATION.
                VER_NT_WORKSTATION = 1,
                //
                // Summary:
                //     VER_NT_DOMAIN_CONTROLLER.
                VER_NT_DOMAIN_CONTROLLER = 2,
                //
                // Summary:
                //     VER_NT_SERVER.
                VER_NT_SERVER = 3
            }

            /// <summary>
            /// Definition taken from MSDN:
            /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms724833(v=vs.85).aspx
            /// </summary>
            private struct OSVERSIONINFOEX
            {
                /// <summary>
                /// GetVersionEx requires this field to hold the structure's size before the call,
                /// or the call fails and the remaining fields are not filled.
                /// </summary>
                public int dwOSVersionInfoSize;

                /// <summary>
                /// The field order and widths must match the native OSVERSIONINFOEX layout, because
                /// the marshaller copies the fields in declaration order. Reordering or resizing
                /// any field moves the offset of wProductType.
                /// </summary>
                public int dwMajorVersion;

                public int dwMinorVersion;

                public int dwBuildNumber;

                public int dwPlatformId;

                /// <summary>
                /// Inlined as a fixed 128-character buffer to match the native array. Changing
                /// SizeConst shifts every field after it.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string szCSDVersion;

                /// <summary>
                /// The native WORD fields are 16 bits, so short keeps the layout width.
                /// </summary>
                public short wServicePackMajor;

                public short wServicePackMinor;

                public short wSuiteMask;

                /// <summary>
                /// Declared as a byte, matching the native BYTE. Widening it would break the
                /// offsets of this field and of wReserved.
                /// </summary>
                public byte wProductType;

                public byte wReserved;
            }

            /// <summary>
            /// The return value is nonzero on success and zero on failure, following the Win32 BOOL
            /// convention.
            /// </summary>
            [DllImport("Kernel32.dll", EntryPoint = "GetVersionEx")]
            private static extern int GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

            /// <summary>
            /// Uses the Kernel32 GetVersionEx method to retrieve version information about the OS. The wProductType is a part of the OSVERSIONINFOEX structure.
            /// Compared to System.Environment.OSVersion, you won't have to worry about your applications manifest being misconfigured for a platform if you use this method,
            /// albeit the other properties this method retrieves are not useful -- just wProductType.
            /// </summary>
            /// <returns>The product type of the OS as retrieved from GetVersionEx in Kernel32.dll. The type will be 1 for Workstation, 2 for Domain Controller and 3 for Server.</returns>
            public static ProductType GetProductType()
            {
                // The cast does no range check. A byte outside 0 to 3 becomes an unnamed
                // ProductType value instead of throwing, so a comparison against
                // VER_NT_WORKSTATION is false for it.
                return (ProductType)GetOSVersionInfo().wProductType;
            }
        }
    }
}
