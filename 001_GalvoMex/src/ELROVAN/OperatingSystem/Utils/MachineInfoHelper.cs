using System;
using System.Runtime.InteropServices;
using System.Text;
using GalvoMex;
using ELROVAN.OperatingSystem.Interop;

namespace ELROVAN.OperatingSystem.Utils
{
	public static partial class MachineInfoHelper
	{
		private const int VER_NT_WORKSTATION = 1;
		private const int VER_NT_DOMAIN_CONTROLLER = 2;
		private const int VER_NT_SERVER = 3;
		private const int VER_SUITE_TERMINAL = 16;
		private const int VER_SUITE_EMBEDDEDNT = 64;
		private const int VER_SUITE_SINGLEUSERTS = 256;
		private const int NO_ERROR = 0;
		private const int ERROR_INSUFFICIENT_BUFFER = 122;
		private const int ERROR_INVALID_FLAGS = 1004;

		/// <summary>
		/// Structure that is used with GetVersionEx
		/// </summary>
		public struct OSVersionInfoEX
		{
			/// <summary>
			/// Field order and sizes must match the native OSVERSIONINFOEX layout, because the
			/// struct is marshalled by position.
			/// </summary>
			public int dwOSVersionInfoSize;
			public int dwMajorVersion;
			public int dwMinorVersion;
			public int dwBuildNumber;
			public int dwPlatformId;

			/// <summary>
			/// The service pack text is stored inline as a fixed block of 128 characters, as the
			/// native struct expects, so this length must not change.
			/// </summary>
			[MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string szCSDVersion;

			public Int16 wServicePackMajor;
			public Int16 wServicePackMinor;
			public Int16 wSuiteMask;
			public byte wProductType;
			public byte wReserved;
		}


		/// <summary>
		/// Contains information about the computer's current operating system.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetVersionExA", CharSet = CharSet.Auto)]
		public static extern uint GetVersionEx(ref OSVersionInfoEX osVersionInfo);

		/// <summary>
		/// Returns true if successful. Use GetLastError to get the error code.
		/// </summary>
		[DllImport("advapi32.dll", EntryPoint = "LookupAccountName", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool LookupAccountName(string lpSystemName, string lpAccountName, [MarshalAs(UnmanagedType.LPArray)] byte[] Sid, ref UInt32 cbSid, StringBuilder ReferencedDomainName, ref UInt32 cchReferencedDomainName, out SIDNameUseType peUse);

		[DllImport("advapi32.dll", EntryPoint = "ConvertSidToStringSid", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool ConvertSidToStringSid([MarshalAs(UnmanagedType.LPArray)] byte[] pSID, out IntPtr ptrSid);

		[DllImport("kernel32.dll", EntryPoint = "LocalFree")]
		private static extern IntPtr LocalFree(IntPtr hMem);

		/// <summary>
		/// Registers the diagnostics category once, before any member of this class is used.
		/// </summary>
		static MachineInfoHelper()
		{
			Tracer.AddCategoryAssociation(typeof(MachineInfoHelper), "OperatingSystem.Utils");
		}

		/// <summary>
		/// Use GetVersionEx to get what version of Windows is running. Returns struct with dwPlatformId and dwVersion set to values as documented in
		/// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/winui/winui/windowsuserinterface/userinput/systeminformation/aboutsystem.asp.
		/// </summary>
		/// <returns>Struct with dwPlatformId and dwVersion set to values as documented in
		/// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/winui/winui/windowsuserinterface/userinput/systeminformation/aboutsystem.asp.</returns>
		public static OSVersionInfoEX GetOSVersionInfo()
		{
			OSVersionInfoEX osver = new OSVersionInfoEX();
			// The size field must be set before the call, because the API reads it to decide which
			// structure version to fill.
			osver.dwOSVersionInfoSize = Marshal.SizeOf(osver);
			uint retval = GetVersionEx(ref osver);

			return osver;
		}

		/// <summary>
		/// Returns the name of the domain of the user attempting to logon to computer.
		/// </summary>
		public static string GetUserLogonDomainName()
		{
			string domain = Netapi32.GetLogonDomain();

			return domain;
		}

		/// <summary>
		/// Returns the name of the domain of the user attempting to logon to computer.
		/// </summary>
		[Obsolete("Method was renamed to better indicate its purpose: Use GetUserLogonDomainName instead.")]
		public static string GetUserDomainName()
		{
			string domain = Netapi32.GetLogonDomain();

			return domain;
		}

		/// <summary>
		/// Returns the name of the domain of the current computer running the code.
		/// </summary>
		public static string GetComputerDomainName()
		{
			string domain = Netapi32.GetMachineNetBiosDomain();

			return domain;
		}

		/// <summary>
		/// Returns the name of the current computer running the code (not fully qualified - see GetFullComputerName).
		/// </summary>
		public static string GetComputerName()
		{
			string machineName = Environment.MachineName;

			return machineName;
		}

		/// <summary>
		/// Returns the fully qualified name of the computer.
		/// </summary>
		public static string GetFullComputerName()
		{
			string fullComputerName = null;

			try
			{
				// Produces "DOMAIN\HOST" from the NetBIOS domain and the machine name.
				fullComputerName = string.Format(@"{0}\{1}", GetComputerDomainName(), Environment.MachineName);
			}
			catch (Exception ex)
			{
				// Domain lookup failures are reported and then downgraded to the bare machine
				// name, so callers still get a usable value.
				ExceptionHandler.HandleException(ex);
				fullComputerName = Environment.MachineName;
			}

			return fullComputerName;
		}

		/// <summary>
		/// Returns if the machine is part of a domain or not.
		/// </summary>
		public static int GetMachineInfo()
		{
			// The returned code comes straight from Netapi32 and is passed through unchanged.
			int key = Netapi32.GetMachineInfo();

			return key;
		}

		public static bool IsDomainController()
		{
			bool isDC = false;

			MachineInfoHelper.OSVersionInfoEX versionInfo = GetOSVersionInfo();
			// A zero return means the call failed, and the result then stays false instead of
			// reading unfilled fields.
			uint retVal = GetVersionEx(ref versionInfo);
			if (retVal != 0)
			{
				// Product type 2 marks a domain controller; 1 is a workstation and 3 is a member
				// server.
				isDC = versionInfo.wProductType == VER_NT_DOMAIN_CONTROLLER;
			}

			return isDC;
		}

		public static SIDInfo GetMachineSID()
		{
			string machineName = GetComputerName();
			SIDInfo machineSID = GetAccountSID(machineName);

			if (machineSID == null)
			{
				// Domain computer accounts carry a trailing "$" (for example "PC01$"), so that
				// form is tried when the plain name yields no SID.
				machineSID = GetAccountSID(string.Format("{0}$", machineName));
			}

			return machineSID;
		}

		public static SIDInfo GetUserSID()
		{
			string windowsUserName = GetWindowsUserName();
			// The result is whatever GetAccountSID returns for the name, including null when the
			// lookup finds nothing.
			SIDInfo userSid = GetAccountSID(windowsUserName);

			return userSid;
		}
	}
}
