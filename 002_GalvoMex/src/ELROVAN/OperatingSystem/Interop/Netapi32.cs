/*
 * Wraps netapi32 calls that report the local workstation's logon domain, its NetBIOS domain, its
 * server type flags, a user's global and local group names, and a domain controller name. Each
 * public method follows one pattern. It calls the native function with an out buffer pointer and
 * checks for a zero status. It then copies the data into managed values with
 * Marshal.PtrToStructure or PtrToStringAuto, and releases the native buffer with NetApiBufferFree
 * in a finally block. A failing status yields an empty string, 0 or an empty list, and the methods
 * share no state.
 */
using GalvoMex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace ELROVAN.OperatingSystem.Interop
{
	internal class Netapi32
	{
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
		private static extern Netapi32.NetApiStatus NetGetDCName(string serverName, string domainName, out IntPtr buffer);
		[DllImport("netapi32.dll")]
		private static extern int NetApiBufferFree(Netapi32.WKSTA_INFO_100 info);
		[DllImport("netapi32.dll")]
		private static extern int NetApiBufferFree(IntPtr buf);
		public static string GetLogonDomain()
		{
			// Marshaling copies the LPWStr fields into managed strings, so the returned domain
			// stays valid after the finally block frees the native buffer.
			Netapi32.WKSTA_USER_INFO_1 userInfo = default(Netapi32.WKSTA_USER_INFO_1);
			IntPtr zero = IntPtr.Zero;
			IntPtr ptr = zero;
			string result;
			try
			{
				// Level 1 selects the WKSTA_USER_INFO_1 layout; any nonzero status skips the copy
				// and falls through to an empty string.
				int status = Netapi32.NetWkstaUserGetInfo(null, 1, out ptr);
				if (status == 0)
				{
					userInfo = (Netapi32.WKSTA_USER_INFO_1)Marshal.PtrToStructure(ptr, typeof(Netapi32.WKSTA_USER_INFO_1));
					result = userInfo.wkui1_logon_domain;
					return result;
				}
			}
			finally
			{
				if (ptr != IntPtr.Zero)
				{
					Netapi32.NetApiBufferFree(ptr);
				}
			}
			result = string.Empty;
			return result;
		}
		public static string GetMachineNetBiosDomain()
		{
			IntPtr zero = IntPtr.Zero;
			IntPtr ptr = zero;
			string result;
			try
			{
				try
				{
					// Level 100 matches WKSTA_INFO_100; a nonzero status is turned into a
					// Win32Exception so the catch below logs it with its system message.
					int status = Netapi32.NetWkstaGetInfo(null, 100, out ptr);
					if (status != 0)
					{
						throw new Win32Exception(status);
					}
					Netapi32.WKSTA_INFO_100 workstationInfo = (Netapi32.WKSTA_INFO_100)Marshal.PtrToStructure(ptr, typeof(Netapi32.WKSTA_INFO_100));
					result = workstationInfo.wki100_langroup;
					return result;
				}
				catch (Exception ex)
				{
					// Every exception, including marshaling errors, is traced and swallowed rather
					// than rethrown.
					Tracer.TraceError("Error get machine domain. Exception: {0}", new object[]
					{
						ex
					});
				}
				// Reached only after the catch, so a failed lookup returns an empty string once
				// the buffer is freed.
				result = string.Empty;
			}
			finally
			{
				if (ptr != IntPtr.Zero)
				{
					Netapi32.NetApiBufferFree(ptr);
				}
			}
			return result;
		}
		public static int GetMachineInfo()
		{
			int result = 0;
			IntPtr zero = IntPtr.Zero;
			IntPtr ptr = zero;
			try
			{
				// Level 101 matches SERVER_INFO_101; on a nonzero status the result stays 0.
				int status = Netapi32.NetServerGetInfo(0, 101, out ptr);
				if (status == 0)
				{
					// SERVER_INFO_101 declares its name and comment as IntPtr, so the layout matches
					// the native one in any process width; dw_type is read at that offset.
					Netapi32.SERVER_INFO_101 serverInfo = (Netapi32.SERVER_INFO_101)Marshal.PtrToStructure(ptr, typeof(Netapi32.SERVER_INFO_101));
					// The type field is returned unchanged as a bit mask of server role flags.
					result = serverInfo.dw_type;
				}
			}
			finally
			{
				if (ptr != IntPtr.Zero)
				{
					Netapi32.NetApiBufferFree(ptr);
				}
			}
			return result;
		}
		public static List<string> GetUserNetGroups(string serverName, string userName, int flags)
		{
			Netapi32.LOCALGROUP_USERS_INFO_0[] groups = null;
			IntPtr current = IntPtr.Zero;
			int index = 0;
			List<string> groupNames = new List<string>();
			IntPtr bufptr = IntPtr.Zero;
			try
			{
				int totalentries;
				int entriesread;
				// Level is taken from the flags argument; a prefmaxlen of -1 (MAX_PREFERRED_LENGTH)
				// lets the call allocate room for every group.
				int status = Netapi32.NetUserGetGroups(serverName, userName, flags, out bufptr, -1, out entriesread, out totalentries);
				// If the call fails or finds no groups, the loop is skipped and an empty list is
				// returned.
				if (entriesread > 0 && status == 0)
				{
					current = bufptr;
					// The array is only a staging copy; the list of names is what leaves the
					// method.
					groups = new Netapi32.LOCALGROUP_USERS_INFO_0[entriesread];
					do
					{
						groups[index] = (Netapi32.LOCALGROUP_USERS_INFO_0)Marshal.PtrToStructure(current, typeof(Netapi32.LOCALGROUP_USERS_INFO_0));
						// The address is widened to long before adding the entry size, so the
						// arithmetic fits any process width; each entry is one string pointer, so the step is
						// the pointer size of the process.
						current = (IntPtr)((long)current + Marshal.SizeOf(typeof(Netapi32.LOCALGROUP_USERS_INFO_0)));
						groupNames.Add(groups[index].groupname);
						index++;
					}
					while (index < entriesread);
				}
			}
			finally
			{
				// Runs after every name is already a managed string, whatever the status was.
				Netapi32.NetApiBufferFree(bufptr);
			}
			return groupNames;
		}
		public static List<string> GetUserNetLocalGroups(string serverName, string username, int flags)
		{
			Netapi32.LOCALGROUP_USERS_INFO_0[] groups = null;
			IntPtr current = IntPtr.Zero;
			int index = 0;
			List<string> groupNames = new List<string>();
			IntPtr bufptr = IntPtr.Zero;
			try
			{
				int totalentries;
				int entriesread;
				// Unlike GetUserNetGroups, the level is fixed at 0 here and the flags argument
				// goes to the native flags parameter.
				int status = Netapi32.NetUserGetLocalGroups(serverName, username, 0, flags, out bufptr, -1, out entriesread, out totalentries);
				if (entriesread > 0 && status == 0)
				{
					current = bufptr;
					groups = new Netapi32.LOCALGROUP_USERS_INFO_0[entriesread];
					do
					{
						groups[index] = (Netapi32.LOCALGROUP_USERS_INFO_0)Marshal.PtrToStructure(current, typeof(Netapi32.LOCALGROUP_USERS_INFO_0));
						// Same stepping as in GetUserNetGroups: one pointer-sized entry per group.
						current = (IntPtr)((long)current + Marshal.SizeOf(typeof(Netapi32.LOCALGROUP_USERS_INFO_0)));
						groupNames.Add(groups[index].groupname);
						index++;
					}
					while (index < entriesread);
				}
			}
			finally
			{
				Netapi32.NetApiBufferFree(bufptr);
			}
			return groupNames;
		}
		public static string GetDCName(string serverName, string domainName)
		{
			IntPtr zero = IntPtr.Zero;
			IntPtr ptr = zero;
			string result;
			try
			{
				// The serverName argument is not passed on; the call always sends null as the
				// server, so only domainName selects the domain.
				Netapi32.NetApiStatus netApiStatus = Netapi32.NetGetDCName(null, domainName, out ptr);
				if (netApiStatus == Netapi32.NetApiStatus.Success)
				{
					// The name is copied into a managed string before the finally block frees the
					// buffer; any status other than Success, such as DCNotFound, gives an empty
					// string.
					result = Marshal.PtrToStringAuto(ptr);
					return result;
				}
			}
			finally
			{
				Netapi32.NetApiBufferFree(ptr);
			}
			result = string.Empty;
			return result;
		}
		/// <summary>
		/// A class rather than a struct, so PtrToStructure creates a new instance; field order
		/// mirrors the native record.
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
		/// The two IntPtr fields keep every offset correct; the strings they point to are never
		/// read.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private class SERVER_INFO_101
		{
			public int dw_platform;
			public IntPtr lp_name;
			public int dw_major;
			public int dw_minor;
			public int dw_type;
			public IntPtr lp_comment;
		}
		/// <summary>
		/// With a single string field, Marshal.SizeOf gives the pointer size, which is the step
		/// used when walking the group buffers.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct LOCALGROUP_USERS_INFO_0
		{
			public string groupname;
		}
		/// <summary>
		/// Only these two codes are named; any other status value still compares unequal to
		/// Success.
		/// </summary>
		private enum NetApiStatus
		{
			Success = 0,
			DCNotFound = 2453
		}
		/// <summary>
		/// Declared without StructLayout, so the struct's default sequential layout holds the four
		/// string pointers in native order.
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
	}
}
