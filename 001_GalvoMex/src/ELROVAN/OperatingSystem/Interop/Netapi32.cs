/*
 * Wraps Windows netapi32 functions through P/Invoke to read the current user's logon domain, the
 * machine's workgroup or domain name, the local server-type bit mask, a user's global and local
 * group names, and a domain controller name. Each public method follows the same pattern: call a
 * native function that allocates a buffer and hands it back through an out pointer, copy the
 * needed values into managed objects with Marshal.PtrToStructure or PtrToStringAuto, then release
 * the buffer with NetApiBufferFree in a finally block. The methods are static and share no state,
 * so they can be called in any order. A nonzero native status yields an empty string, zero or an
 * empty list.
 */
using GalvoMex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace ELROVAN.OperatingSystem.Interop
{
    internal class Netapi32
    {
        /// <summary>
        /// Level 1 fills a WKSTA_USER_INFO_1 record for the user logged on to this workstation.
        /// </summary>
        [DllImport("netapi32.dll", SetLastError = true)]
        private static extern int NetWkstaUserGetInfo([MarshalAs(UnmanagedType.LPWStr)] string reserved, int level, out IntPtr lpBuffer);

        [DllImport("netapi32.dll", SetLastError = true)]
        private static extern int NetServerGetInfo(int lpServer, int level, out IntPtr lpBuffer);

        [DllImport("netapi32.dll", CharSet = CharSet.Auto)]
        private static extern int NetWkstaGetInfo([MarshalAs(UnmanagedType.LPWStr)] string server, int level, out IntPtr info);

        [DllImport("netapi32.dll", SetLastError = true)]
        private static extern int NetUserGetGroups([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string username, int level, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries);

        [DllImport("netapi32.dll", SetLastError = true)]
        private static extern int NetUserGetLocalGroups([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string username, int level, int flags, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern NetApiStatus NetGetDCName(String serverName, String domainName, out IntPtr buffer);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(WKSTA_INFO_100 info);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buf);

        /// <summary>
        /// Because the layout is sequential, the field order must match the native level-100 record
        /// exactly. PtrToStructure reads the fields in this order, so reordering or inserting a
        /// field would misread every field after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class WKSTA_INFO_100
        {
            public int wki100_platform_id;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string wki100_computername;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string wki100_langroup;
            public int wki100_ver_major;
            public int wki100_ver_minor;
        }

        /// <summary>
        /// C# structs default to sequential layout, so these four string pointers are read in
        /// declaration order, like the other records here.
        /// </summary>
        private struct WKSTA_USER_INFO_1
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string wkui1_username;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string wkui1_logon_domain;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string wkui1_oth_domains;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string wkui1_logon_server;
        }

        /// <summary>
        /// The name and comment stay as raw pointers, and only dw_type is read. Field order still
        /// matters because it sets the offset of dw_type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class SERVER_INFO_101
        {
            public int dw_platform = 0;
            public IntPtr lp_name = IntPtr.Zero;
            public int dw_major = 0;
            public int dw_minor = 0;
            public int dw_type = 0;
            public IntPtr lp_comment = IntPtr.Zero;
        }

        /// <summary>
        /// The record holds a single string pointer, so its marshaled size is the pointer size (4
        /// or 8 bytes). The group loops use this size as the step between entries.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct LOCALGROUP_USERS_INFO_0
        {
            public string groupname;
        }

        /// <summary>
        /// Return codes other than these two still cast to this enum as unnamed values; only
        /// Success is checked.
        /// </summary>
        private enum NetApiStatus
        {
            Success = 0,
            DCNotFound = 2453
        }

        public static string GetLogonDomain()
        {
            IntPtr bufPtr = IntPtr.Zero;
            string logonDomain = string.Empty;

            try
            {
                // A null reserved argument and level 1 are passed. On any nonzero status the
                // method returns string.Empty, and no exception is raised.
                if (NetWkstaUserGetInfo(null, 1, out bufPtr) == 0)
                {
                    var userInfo = (WKSTA_USER_INFO_1)Marshal.PtrToStructure(bufPtr, typeof(WKSTA_USER_INFO_1));

                    logonDomain = userInfo.wkui1_logon_domain;
                }
            }
            finally
            {
                // The buffer is freed only when the call produced one, and this also runs if
                // PtrToStructure throws.
                if (bufPtr != IntPtr.Zero)
                {
                    NetApiBufferFree(bufPtr);
                }
            }


            return logonDomain;
        }

        public static string GetMachineNetBiosDomain()
        {
            IntPtr buff = IntPtr.Zero;
            string machineDomain = string.Empty;

            try
            {
                 // A null server asks about the local computer; level 100 selects WKSTA_INFO_100.
                 int rc = NetWkstaGetInfo(null, 100, out buff);
                if (rc != 0)
                {
                    // The thrown exception is caught just below and traced, so callers still
                    // receive string.Empty instead of an exception.
                    throw new Win32Exception(rc);
                }

                WKSTA_INFO_100 info = (WKSTA_INFO_100)Marshal.PtrToStructure(buff, typeof(WKSTA_INFO_100));
                machineDomain = info.wki100_langroup;
            }
            catch (Exception ex)
            {
                Tracer.TraceError("Exception at Netapi32.GetMachineInfo(): {0}", ex);
            }
            finally
            {
                if (buff != IntPtr.Zero)
                {
                    NetApiBufferFree(buff);
                }
            }


            return machineDomain;
        }

        public static int GetMachineInfo()
        {
            IntPtr ptrInfo = IntPtr.Zero;
            try
            {
                // The int 0 is marshaled as a null server pointer, meaning the local machine, and
                // level 101 selects SERVER_INFO_101.
                int rc = NetServerGetInfo(0, 101, out ptrInfo);
                if (rc == 0)
                {
                    SERVER_INFO_101 serverinfo = (SERVER_INFO_101)System.Runtime.InteropServices.Marshal.PtrToStructure(ptrInfo, typeof(SERVER_INFO_101));
                    // The value is returned as a raw bit mask; decoding the individual role bits
                    // is left to callers.
                    int serverType = serverinfo.dw_type;
                    return serverType;
                }
                else
                {
                    // A failed call returns 0, which callers cannot tell apart from a mask with no
                    // bits set.
                    return 0;
                }

            }
            finally
            {
                if (ptrInfo != IntPtr.Zero)
                {
                    NetApiBufferFree(ptrInfo);
                }
            }
        }

        public static List<string> GetUserNetGroups(string serverName, string userName, int flags)
        {
            List<string> result = new List<string>();

            IntPtr buffer = IntPtr.Zero;
            try
            {
                int rc = NetUserGetGroups(serverName, userName, flags, out buffer, -1, out int entriesRead, out int totalEntries);
                // The list is filled only when the status is 0. Any nonzero status returns an
                // empty list, even if entriesRead is above zero. The buffer size is left to the
                // call.
                if ((entriesRead > 0) && (rc == 0))
                {
                    // Entries sit back to back in one native block, so they are copied one at a
                    // time.
                    LOCALGROUP_USERS_INFO_0[] info = new LOCALGROUP_USERS_INFO_0[entriesRead];
                    int listIterator = 0;
                    IntPtr entryPtr = buffer;
                    while (listIterator < entriesRead)
                    {
                        info[listIterator] = (LOCALGROUP_USERS_INFO_0)System.Runtime.InteropServices.Marshal.PtrToStructure(entryPtr, typeof(LOCALGROUP_USERS_INFO_0));
                        // The pointer moves by one record size. On a 64-bit process the third
                        // entry starts at buffer + 16.
                        entryPtr = entryPtr + System.Runtime.InteropServices.Marshal.SizeOf(typeof(LOCALGROUP_USERS_INFO_0));
                        result.Add(info[listIterator].groupname);
                        listIterator++;
                    }
                }
            }
            finally
            {
                // NetApiBufferFree runs whatever the status is.
                NetApiBufferFree(buffer);
            }

            return result;
        }

        public static List<string> GetUserNetLocalGroups(string serverName, string username, int flags)
        {
            List<string> result = new List<string>();

            IntPtr buffer = IntPtr.Zero;
            try
            {
                // Level 0 is fixed here to match the one-string record layout, while flags is
                // passed to the native call unchanged.
                int rc = NetUserGetLocalGroups(serverName, username, 0, flags, out buffer, -1, out int entriesRead, out int totalRead);
                // As in GetUserNetGroups, entries are read only when the status is 0 and at least
                // one entry was returned.
                if ((entriesRead > 0) && (rc == 0))
                {
                    LOCALGROUP_USERS_INFO_0[] info = new LOCALGROUP_USERS_INFO_0[entriesRead];
                    IntPtr entryPtr = buffer;
                    int listIterator = 0;
                    while (listIterator < entriesRead)
                    {
                        info[listIterator] = (LOCALGROUP_USERS_INFO_0)System.Runtime.InteropServices.Marshal.PtrToStructure(entryPtr, typeof(LOCALGROUP_USERS_INFO_0));
                        entryPtr = entryPtr + System.Runtime.InteropServices.Marshal.SizeOf(typeof(LOCALGROUP_USERS_INFO_0));
                        result.Add(info[listIterator].groupname);
                        listIterator++;
                    }
                }
            }
            finally
            {
                NetApiBufferFree(buffer);
            }

            return result;
        }

        public static String GetDCName(string serverName, string domainName)
        {
            IntPtr buffer = IntPtr.Zero;
            String dcName = string.Empty;

            try
            {
                // The lookup passes a null server, so the domain controller is found from the
                // local computer.
                var code = NetGetDCName(null, domainName, out buffer);

                // On any other status dcName stays string.Empty. PtrToStringAuto reads the name up
                // to its terminating null character.
                if (code == NetApiStatus.Success)
                    dcName = Marshal.PtrToStringAuto(buffer);
            }
            finally
            {
                // Runs even when the lookup fails, including the DCNotFound (2453) case.
                NetApiBufferFree(buffer);
            }

            return dcName;
        }
    }
}
