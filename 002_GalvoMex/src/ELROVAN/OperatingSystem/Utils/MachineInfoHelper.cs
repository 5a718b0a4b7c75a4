/*
 * Gathers facts about the local Windows machine and the current user through P/Invoke into
 * Kernel32 and advapi32, and through calls into the Netapi32 interop helpers. GetAccountSID
 * resolves an account name with LookupAccountName, first asking for buffer sizes and then filling
 * the buffers, and turns the binary SID into its string form with ConvertSidToStringSid.
 * GetUserSID and GetMachineSID both go through GetAccountSID. IsDomainUser compares their results
 * by prefix and consults IsDomainController, which reads the product type from OSVERSIONINFOEX.
 * The static constructor links the class to the operating-system trace category before any member
 * runs.
 */
using System;
using System.Runtime.InteropServices;
using GalvoMex;

namespace ELROVAN.OperatingSystem.Utils
{
    public static partial class MachineInfoHelper
    {
        /// <summary>
        /// Possible values of wProductType; IsDomainController compares against
        /// VER_NT_DOMAIN_CONTROLLER.
        /// </summary>
        private const int VER_NT_WORKSTATION = 1;
        private const int VER_NT_DOMAIN_CONTROLLER = 2;
        private const int VER_NT_SERVER = 3;

        private const int VER_SUITE_TERMINAL = 0x00000010;
        private const int VER_SUITE_EMBEDDEDNT = 0x00000040;
        private const int VER_SUITE_SINGLEUSERTS = 0x00000100;

        /// <summary>
        /// Win32 error codes; GetAccountSID tests the same numbers as literals.
        /// </summary>
        private const int NO_ERROR = 0;
        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        private const int ERROR_INVALID_FLAGS = 1004;

        //
        // OSVERSIONINFOEX Struct
        //
        [StructLayout(LayoutKind.Sequential)]
        public struct OSVersionInfoEX
        {
            /// <summary>
            /// Must hold the marshalled size of this struct before the call, which GetOSVersionInfo
            /// sets with Marshal.SizeOf.
            /// </summary>
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;

            /// <summary>
            /// Fixed inline buffer of 128 characters, matching the native szCSDVersion field so the
            /// fields after it line up.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;

            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            /// <summary>
            /// Read by IsDomainController to detect a domain controller.
            /// </summary>
            public byte wProductType;
            public byte wReserved;
        }

        //
        // NativeMethods Class
        //
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, EntryPoint="GetVersionExA")]
        public extern static uint GetVersionEx(ref OSVersionInfoEX osVersionInfo);

        /// <summary>
        /// With a null or too-small Sid buffer the call fails and writes the needed sizes back into
        /// cbSid and cchReferencedDomainName; SetLastError lets Marshal.GetLastWin32Error read the
        /// reason.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool LookupAccountName(
            string lpSystemName,
            string lpAccountName,
            [MarshalAs(UnmanagedType.LPArray)] byte[] Sid,
            ref uint cbSid,
            System.Text.StringBuilder ReferencedDomainName,
            ref uint cchReferencedDomainName,
            out SIDNameUseType peUse);

        /// <summary>
        /// On success ptrSid points to a string allocated by the system, which the caller releases
        /// with LocalFree.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool ConvertSidToStringSid(
            [MarshalAs(UnmanagedType.LPArray)] byte[] pSID,
            out IntPtr ptrSid);

        [DllImport("Kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr hMem);

        #region Constructor
        /// <summary>
        /// Runs once before the first use of the class, so trace output from every member is filed
        /// under the operating-system plugin.
        /// </summary>
        static MachineInfoHelper()
        {
            Tracer.AddCategoryAssociation(typeof(MachineInfoHelper), PluginIds.OPERATING_SYSTEM);
        }
        #endregion


        public static OSVersionInfoEX GetOSVersionInfo()
        {
            OSVersionInfoEX osVersionInfo = new OSVersionInfoEX();
            OSVersionInfoEX returnVal = new OSVersionInfoEX();

            osVersionInfo = new OSVersionInfoEX();

            // The API reads this size to tell which struct version it was given.
            osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(osVersionInfo);

            // GetVersionEx returns nonzero on success; the struct is returned here whatever that
            // value is.
            uint ret = GetVersionEx(ref osVersionInfo);


            returnVal = osVersionInfo;

            return returnVal;
        }

        /// <summary>
        /// Return the Domain that the current user is logged on to
        /// </summary>
        /// <returns></returns>
        public static string GetUserLogonDomainName()
        {
            string logonDomain = ELROVAN.OperatingSystem.Interop.Netapi32.GetLogonDomain();
            return logonDomain;
        }

        [Obsolete("Method was renamed to better indicate its purpose: Use GetUserLogonDomainName instead.")]
        public static string GetUserDomainName()
        {
            string logonDomain = ELROVAN.OperatingSystem.Interop.Netapi32.GetLogonDomain();
            return logonDomain;
        }

        /// <summary>
        /// Return the Domain of the current Computer
        /// </summary>
        /// <returns></returns>
        public static string GetComputerDomainName()
        {
            string domain = ELROVAN.OperatingSystem.Interop.Netapi32.GetMachineNetBiosDomain();
            return domain;
        }

        /// <summary>
        /// Return the name of the computer
        /// </summary>
        /// <returns></returns>
        public static string GetComputerName()
        {
            string machineName = System.Environment.MachineName;
            return machineName;
        }

        public static string GetFullComputerName()
        {
            string fullComputerName = null;
            try
            {
                // Produces DOMAIN\MACHINE, e.g. domain CORP and machine PC01 give "CORP\PC01".
                fullComputerName = string.Format(@"{0}\{1}", GetComputerDomainName(), System.Environment.MachineName);
            }
            catch (Exception ex)
            {
                // If the domain lookup throws, the exception goes to the shared handler and the
                // bare machine name is returned instead.
                ExceptionHandler.HandleException(ex);
                fullComputerName = System.Environment.MachineName;
            }

            return fullComputerName;
        }

        public static int GetMachineInfo()
        {
            int machineType = ELROVAN.OperatingSystem.Interop.Netapi32.GetMachineInfo();

            return machineType;
        }

        public static bool IsDomainController()
        {
            bool isDc = false;

            uint retVal;
            OSVersionInfoEX osVersionInfoEx = GetOSVersionInfo();
            // The already-sized struct is queried again so the return value can gate the check; a
            // zero return leaves the result false.
            retVal = GetVersionEx(ref osVersionInfoEx);
            if (retVal != 0)
            {
                isDc = osVersionInfoEx.wProductType == VER_NT_DOMAIN_CONTROLLER;
            }
            return isDc;
        }

        public static SIDInfo GetMachineSID()
        {
            string machineName = GetComputerName();
            SIDInfo machineSID = GetAccountSID(machineName);

            if (machineSID == null)
            {
                // If the plain machine name does not resolve, the lookup is retried with a
                // trailing $, e.g. PC01$, the form a computer account name can take.
                machineSID = GetAccountSID(string.Format("{0}$", machineName));
            }

            return machineSID;
        }

        /// <summary>
        /// The logged-on user as DOMAIN\user, the form LookupAccountName resolves.
        /// </summary>
        public static string GetWindowsUserName()
        {
            // WindowsIdentity holds a token handle, so it is disposed once Name has been read.
            using (var identity = System.Security.Principal.WindowsIdentity.GetCurrent())
            {
                return identity.Name;
            }
        }

        public static SIDInfo GetUserSID()
        {
            string accountName = GetWindowsUserName();

            SIDInfo sidInfo = GetAccountSID(accountName);

            return sidInfo;
        }

        public static SIDInfo GetAccountSID(string accountName)
        {
            // The first call passes a null buffer with size zero so that LookupAccountName reports
            // the sizes it needs.
            byte[] Sid = null;
            uint cbSid = 0;
            System.Text.StringBuilder referencedDomainName = new System.Text.StringBuilder();
            // Starts at the builder's default capacity; the first call may replace this count with
            // the length the domain name needs.
            uint cchReferencedDomainName = (uint)referencedDomainName.Capacity;
            SIDNameUseType sidUse;

            int err = 0;
            if (!LookupAccountName(null, accountName, Sid, ref cbSid, referencedDomainName, ref cchReferencedDomainName, out sidUse))
            {
                err = Marshal.GetLastWin32Error();
                // Only these two errors lead to a second call with buffers sized from the counts
                // the first call wrote back; any other error skips the retry and is traced below.
                if (err == 122 || err == 1004)
                {
                    // InsufficientBuffer
                    // Invalid Flags
                    err = 0;

                    // given the buffer's
                    // initial size stored in cbSid, attempt to look up the 
                    // account's SID. If the lookup fails, the GetLastError
                    // function will return ERROR_INSUFFICIENT_BUFFER.
                    // This also sets the size of the returned array in
                    // the global SID variable.
                    Sid = new byte[cbSid];
                    // Grows the domain-name builder to the character count reported by the first
                    // call.
                    referencedDomainName.EnsureCapacity((int)cchReferencedDomainName);

                    // If this second call also fails, its error replaces the cleared err and no
                    // SID is produced.
                    if (!LookupAccountName(null, accountName, Sid, ref cbSid, referencedDomainName, ref cchReferencedDomainName, out sidUse))
                        err = Marshal.GetLastWin32Error();
                }
            }

            SIDInfo sidInfo = null;

            #region Debugging
            // A nonzero err means no usable SID, so the method traces the code and returns null.
            if (err != 0)
            {
                Tracer.TraceError(string.Format(@"LookupAccountName failed: {0}", err));
            }
            #endregion

            else if (ConvertSidToStringSid(Sid, out IntPtr ptrSid))
            {
                // The string is copied into managed memory before the native buffer is freed.
                var stm = Marshal.PtrToStringAuto(ptrSid);

                // sidUse comes from the successful lookup and tells what kind of account the SID
                // names.
                sidInfo = new SIDInfo() { SID = stm, SIDNameUseType = sidUse };

                // Free SID buffer
                LocalFree(ptrSid);
            }
            else
            {
                // A failed conversion also yields null, after tracing its error code.
                err = Marshal.GetLastWin32Error();
                Tracer.TraceError(string.Format(@"ConvertSidToStringSid failed: {0}", err));
            }

            return sidInfo;
        }

        public static bool IsDomainUser()
        {
            bool isInDomain = false;

            SIDInfo userSID = GetUserSID();
            // If either SID cannot be resolved, the method reports false.
            if (userSID != null)
            {
                SIDInfo machineSID = GetMachineSID();
                if (machineSID != null)
                {
                    // A local account's SID is the machine SID plus a relative ID, so a prefix
                    // match marks the user as local, e.g. S-1-5-21-1-2-3-1001 starts with
                    // S-1-5-21-1-2-3.
                    bool isLocalUser = userSID.SID.StartsWith(machineSID.SID, StringComparison.InvariantCultureIgnoreCase);

                    // A local match counts as non-domain only off a domain controller; on a domain
                    // controller the same match yields true.
                    if (isLocalUser /* test for local user */
                        && !MachineInfoHelper.IsDomainController()/* just to be save */)
                    {
                        isInDomain = false;
                    }
                    else
                    {
                        isInDomain = true;
                    }
                }
            }

            return isInDomain;
        }
    }
}
