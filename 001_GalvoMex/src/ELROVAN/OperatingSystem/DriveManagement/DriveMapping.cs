/*
 * Connects and disconnects Windows drive mappings in two ways, and keeps an Explorer display label
 * for each share. The Normal connect method calls WNetAddConnection2 through mpr; any other method
 * writes the mapping values under the current user's MountPoints2 registry key instead.
 * TryMapDrive is the entry point: it may drop an existing connection first, then takes one of the
 * two paths. After a successful map it stores FriendlyName under the share's own MountPoints2
 * subkey. Credentials live in private fields that the constructors set and TryMap normalizes right
 * before the API call.
 */
using Microsoft.Win32;
using GalvoMex;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ELROVAN.OperatingSystem.DriveManagement
{
	/// <summary>
	/// DriveMapping is very similar to a Virtual Drive with the extension of
	/// supporting extra properties such as FriendlyName and Credentials
	/// </summary>
	public partial class DriveMapping : VirtualDrive
	{
		#region Constructors
		public DriveMapping(string localDevice, string targetPath) : this(localDevice, targetPath, null, DeviceConnectMethod.Normal)
		{
		}

		public DriveMapping(string localDevice, string targetPath, DeviceConnectMethod connectMethod) : this(localDevice, targetPath, null, connectMethod)
		{
		}

		public DriveMapping(string localDevice, string targetPath, string friendlyName) : this(localDevice, targetPath, friendlyName, DeviceConnectMethod.Normal)
		{
		}

		/// <summary>
		/// All shorter constructors chain here: FriendlyName defaults to null and ConnectMethod to
		/// Normal. MappingActionType always starts as Map.
		/// </summary>
		public DriveMapping(string localDevice, string targetPath, string friendlyName, DeviceConnectMethod connectMethod) : base(localDevice, targetPath)
		{
			// Set Action Type by default
			MappingActionType = MappingActionType.Map;
			FriendlyName = friendlyName;
			ConnectMethod = connectMethod;
		}

		/// <summary>
		/// Credentials can only be supplied through this constructor. They are read, and may be
		/// reset to null, by TryMap.
		/// </summary>
		public DriveMapping(string localDevice, string targetPath, string friendlyName, DeviceConnectMethod connectMethod, string userName, System.Security.SecureString password) : this(localDevice, targetPath, friendlyName, connectMethod)
		{
			_username = userName;
			_password = password;
		}
		#endregion

		#region Members
		/// <summary>
		/// Explorer's per-user mount point key. Drive-letter subkeys are written by the registry
		/// path, and share subkeys with '#' for '\' hold the label.
		/// </summary>
		private const string REG_MOUNTPOINTS2 = @"Software\Microsoft\Windows\CurrentVersion\Explorer\MountPoints2";
		private const string FRIENDLY_NAME_VAL = "_LabelFromReg";

		#region Public
		public MappingActionType MappingActionType { get; set; }

		/// <summary>
		/// If true, will remember the user/pass credentials.
		/// </summary>
		public bool SaveCredentials { get; set; }

		public bool PromptForCredentials { get; set; }

		/// <summary>
		/// If true, the next free drive letter is used for the mapping.
		/// </summary>
		public bool AutoFindNextFreeDrive { get; set; }

		/// <summary>
		/// Optional. Displayed in explorer as the share Name.
		/// </summary>
		public string FriendlyName { get; set; }
		#endregion

		#region Private
		private System.Security.SecureString _password;
		private string _username;
		/// <summary>
		/// Static, so every instance that searches for a free letter takes the same lock.
		/// </summary>
		private static readonly object _NextFreeDriveLock = new object();
		#endregion
		#endregion

		#region Windows API calls
		// Pass the NETRESOURCE structure around
		[StructLayout(LayoutKind.Sequential)]
		private struct NetResource
		{
			/// <summary>
			/// Sequential layout must follow the native NETRESOURCE field order, since the struct
			/// is passed by reference to WNetAddConnection2W.
			/// </summary>
			public int Scope;
			public int Type;
			public int DisplayType;
			public int Usage;
			/// <summary>
			/// LocalDrive and RemoteName are the only string fields TryMap fills; Comment and
			/// Provider are left null.
			/// </summary>
			[MarshalAs(UnmanagedType.LPTStr)]
  public string LocalDrive;

			[MarshalAs(UnmanagedType.LPTStr)]
  public string RemoteName;

			[MarshalAs(UnmanagedType.LPTStr)]
  public readonly string Comment;

			[MarshalAs(UnmanagedType.LPTStr)]
  public readonly string Provider;
		}

		/// <summary>
		/// Values are single bits, so TryMap ORs them together. For example, SaveCredentials with
		/// PromptForCredentials gives 0x1000 | 0x8 | 0x10 = 0x1018.
		/// </summary>
		[Flags]
		private enum ShareFlags : int
		{
			None = 0,
			RestoreOnLogon = 0x00000001,
			// do restore at next login
			Interactive = 0x00000008,
			// prompt me for credentials when the share is not available
			Prompt = 0x00000010,
			// even if _username or password is supplied, I want the window to prompt the user.
			SaveCredentials = 4096
			// If credentials are used, do save them to cred-manager  (SLOW!)
		}

		#endregion

		#region Private methods
		#region DLL Imports
		// Get WNetGetConnection from the Multiple Provider Router DLL
		[DllImport("mpr", EntryPoint = "WNetGetConnection", SetLastError = true)]
		private static extern int WNetGetConnection(string localDrive, byte[] remoteName, ref int bufferLength);

		// Add a new connection
		[DllImport("mpr", EntryPoint = "WNetAddConnection2W", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern int WNetAddConnection(ref NetResource netElrovanStruct, string password, string username, ShareFlags flags);

		// Drop a current connection
		[DllImport("mpr", EntryPoint = "WNetCancelConnection2A", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern int WNetCancelConnection(string name, ShareFlags flags, int force);
		#endregion
		#endregion

		#region Public methods
		public override string ToString()
		{
			return string.Format("{0}={1}", LocalDevice, TargetPath);
		}

		/// <summary>
		/// The hash is taken from one concatenated string, so mappings whose listed fields give the
		/// same text share a hash. SaveCredentials, AutoFindNextFreeDrive and MappingActionType are
		/// not part of it.
		/// </summary>
		public override int GetHashCode()
		{
			return (LocalDevice + TargetPath + FriendlyName + _username + _password + ConnectMethod + PromptForCredentials.ToString()).GetHashCode();
		}
		#region Try*
		public override Result TryMake()
		{
			return TryMake(false);
		}

		/// <summary>
		/// Routes through the static TryMapDrive, so overwrite and FriendlyName handling apply to
		/// instance calls as well.
		/// </summary>
		public Result TryMake(bool overrite)
		{
			return TryMapDrive(this, overrite);
		}
		#endregion

		public Result Make(bool overwrite)
		{
			return MapDrive(this, overwrite);
		}

		#region TryUnmake
		public override Result TryUnMake(bool force)
		{
			return TryUnmapDrive(this, force);
		}
		#endregion
		#endregion

		#region Static methods
		#region Map
		/// <summary>
		/// Maps the Specified Network Drive.
		/// </summary>
		/// <param name="driveMapping">Network Drive of type <see cref="DriveMapping"/></param>
		public static Result MapDrive(DriveMapping driveMapping)
		{
			return MapDrive(driveMapping, false);
		}

		/// <summary>
		/// Only the Normal path honours overwrite. It unmaps first only when a fixed letter is
		/// given and DriveManager reports it as already mapped. With AutoFindNextFreeDrive, the
		/// letter is chosen later inside TryMap.
		/// </summary>
		public static Result TryMapDrive(DriveMapping driveMapping, bool overwrite)
		{
			if (driveMapping == null) throw new ArgumentNullException(nameof(driveMapping));

			bool defaultConnectMethod = driveMapping.ConnectMethod == DeviceConnectMethod.Normal;

			Result result = null;

			if (defaultConnectMethod)
			{
				if (overwrite)
				{
					if (!driveMapping.AutoFindNextFreeDrive && driveMapping.LocalDevice != null && DriveManager.IsDriveMapped(driveMapping.LocalDevice))
					{
						TryNetUseDelete(driveMapping, true);
					}
				}

				// TryNetUse is called without persistent, so mappings made here never get
				// RestoreOnLogon.
				result = TryNetUse(driveMapping);
			}
			else
			{
				result = TryNetUseFast(driveMapping);
			}

			// Result is used as a bool here. The label is rewritten only on success and only when
			// it differs, ignoring case, from what is stored. If FriendlyName is null and a label
			// is stored, CreateFriendlyName leaves the stored label in place.
			bool updateFriendlyName = result && !(string.Equals(GetFriendlyName(driveMapping.TargetPath), driveMapping.FriendlyName, StringComparison.InvariantCultureIgnoreCase));

			if (updateFriendlyName)
			{
				CreateFriendlyName(driveMapping.TargetPath, driveMapping.FriendlyName);
			}

			return result;
		}

		/// <summary>
		/// Disconnects the specified Network Share.
		/// </summary>
		/// <param name="driveMapping">Share to be deleted</param>
		public static Result UnmapDrive(DriveMapping driveMapping, bool force)
		{
			// Unlike TryUnmapDrive, this throws the wrapped exception when the failure carries
			// one. A failure without an exception is returned as is.
			var result = TryUnmapDrive(driveMapping, force);

			if (!result)
			{
				FailedResult failedResult = (FailedResult)result;

				if (failedResult.Exception != null)
				{
					throw failedResult.Exception;
				}
			}

			return result;
		}
		#endregion

		#region Get
		public static string GetMappedShareName(string localDrive)
		{
			if (string.IsNullOrEmpty(localDrive))
			{
				throw new Exception("Could not get mapped share name. Local Drive is null");
			}
			else
			{
				// The drive letter is normalized by the helper before the lookup; the true
				// argument is passed as is.
				localDrive = Helper.MakeValidDriveLetter(localDrive, true);

				// A fixed 255-byte buffer. Error 234 means the remote name did not fit.
				var sb = new byte[255];
				int length = 255;

				var connResult = WNetGetConnection(localDrive, sb, ref length);

				// Codes not listed here, besides NO_ERROR, do not throw and fall through to
				// decoding the buffer.
				switch (connResult)
				{
					case 1200:
						throw new Exception("1200 could not connect to drive");
					case 1201:
						throw new Exception("1201 inconsistent connection profile");
					case 1203:
					case 1222:
						throw new Exception("1203 no network provider accepted the given network path");
					case 1208:
						throw new Exception(string.Format("1208 An extended error has occurred, use GetLastErrorDescription({0})", connResult));
					case 2250:
						throw new Exception("2250 This network connection does not exist");
					case 234:
						throw new Exception("234 More Data");
					case (int)Win32Errors.NO_ERROR:
						break;
				}

				// The import has no CharSet, so the remote name comes back as single-byte text. It
				// is decoded as code page 1252, and trailing NULs from the unused buffer are
				// trimmed.
				return Encoding.GetEncoding(1252).GetString(sb, 0, length).TrimEnd('\0');
			}
		}
		#endregion

		#region Try

		private Result TryMap(bool persistent)
		{
			Result result = null;
			// Only with AutoFindNextFreeDrive is the shared static lock taken. This serializes
			// picking the next free letter and connecting to it, so two instances cannot claim the
			// same letter. Otherwise a fresh object is locked and callers do not wait on each
			// other.
			lock (AutoFindNextFreeDrive ? _NextFreeDriveLock : new object())
			{
				if (AutoFindNextFreeDrive)
				{
					// Overwrites LocalDevice on the instance, so after this call the object
					// reports the letter that was actually used.
					LocalDevice = DriveManager.NextFreeDrive();
					if (string.IsNullOrEmpty(LocalDevice))
					{
						return new FailedResult(new Exception("No free drives found."));
					}
				}

				// Resource type is chosen from the device name before it goes into the struct.
				var resourceType = DetermineResourceType(LocalDevice);

				var nr = new NetResource
				{
					Type = (int)resourceType,
					LocalDrive = LocalDevice,
					RemoteName = TargetPath,
					Scope = 2,
					DisplayType = 3,
					Usage = 1
				};

				var flags = ShareFlags.None;

				if (SaveCredentials)
				{
					flags |= ShareFlags.SaveCredentials;
				}

				if (persistent)
				{
					flags |= ShareFlags.RestoreOnLogon;
				}

				if (PromptForCredentials)
				{
					// if they are also specified here, the window will not prompt the user
					flags |= ShareFlags.Interactive | ShareFlags.Prompt;
				}

				// An empty password is dropped and Interactive is added, so the system may ask for
				// credentials instead of sending an empty one.
				if (_password.ToNormalString() == string.Empty)
				{
					_password = null;
					flags |= ShareFlags.Interactive;
				}

				// Empty user names and passwords are turned into null before the call. The native
				// side then receives null instead of an empty string.
				if (!string.IsNullOrEmpty(_username))
				{
				}
				else
				{
					_username = null;
				}

				if (!string.IsNullOrEmpty(_password.ToNormalString()))
				{
				}
				else
				{
					_password = null;
				}

				// Zero means success. Any other return value is a Win32 error code, which is
				// wrapped in a Win32Exception so the FailedResult carries its system message.
				int errorCode = WNetAddConnection(ref nr, _password.ToNormalString(), _username, flags);

				if (errorCode != 0)
				{
					var lastError = new Win32Exception(errorCode);

					result = new FailedResult(lastError);
					var lastExceptionMessage = lastError.ToString();
					Tracer.TraceError("Could not map Network drive {0}={1}\r\n{2}", LocalDevice, TargetPath, lastExceptionMessage);
				}
				else
				{
					result = Result.OKResult;
					Tracer.TraceInfo("Successfully mapped network drive {0}={1}", LocalDevice, TargetPath);
				}
			}

			return result;
		}

		private static Result TryNetUse(DriveMapping driveMapping, bool persistent = false)
		{
			Result result = null;

			result = driveMapping.TryMap(persistent);

			return result;
		}

		/// <summary>
		/// The registry path only writes values; it opens no connection through the network API.
		/// </summary>
		private static Result TryNetUseFast(DriveMapping driveMapping, bool createVolatile = true)
		{
			Result result = null;

			try
			{
				// Normalized with false, unlike GetMappedShareName, because the result becomes a
				// subkey name under MountPoints2.
				var localDrive = Helper.MakeValidDriveLetter(driveMapping.LocalDevice, false);

				bool isSuccess = true;
				var urlValue = driveMapping.TargetPath;
				const string VALUE_NAME = "_username";
				var value = driveMapping._username ?? string.Empty;

				var subKey = Path.Combine(REG_MOUNTPOINTS2, localDrive);

				// '&=' on bools does not short-circuit, so all four writes are attempted even
				// after one fails. Success requires every write to succeed.
				isSuccess &= RegistryOperations.SetString(RegistryHive.CurrentUser, subKey, "RemotePath", urlValue);
				isSuccess &= RegistryOperations.SetString(RegistryHive.CurrentUser, subKey, VALUE_NAME, value);

				isSuccess &= RegistryOperations.SetDWord(RegistryHive.CurrentUser, subKey, "_ProviderFlags", 1);
				isSuccess &= RegistryOperations.SetDWord(RegistryHive.CurrentUser, subKey, "ProviderFlags", 0x00020000);

				if (isSuccess)
				{
					result = Result.OKResult;
				}
				else
				{
					result = new FailedResult(string.Format(@"Could not set [{0}\{1}]", RegistryHive.CurrentUser, subKey));
				}
			}
			catch (Exception ex)
			{
				result = new FailedResult(ex);
			}

			if (!result)
			{
				Tracer.TraceError("Could not map Network drive {0}={1}\r\n{2}", driveMapping.LocalDevice, driveMapping.TargetPath, result.Error);
			}
			else
			{
				Tracer.TraceInfo("Successfully mapped network drive {0}={1}", driveMapping.LocalDevice, driveMapping.TargetPath);
			}

			return result;
		}

		/// <summary>
		/// Using Windows API - fast
		/// </summary>
		private static Result TryNetUseDelete(DriveMapping driveMapping, bool force)
		{
			Result result;

			try
			{
				// Exceptions from the unmap call are caught and turned into a FailedResult, so
				// overwrite in TryMapDrive cannot throw from here.
				result = TryUnmapApi(driveMapping, force);
			}
			catch (Exception ex)
			{
				result = new FailedResult(ex);
			}

			if (!result)
			{
				Tracer.TraceError("Could not UnMap Network drive {0}\r\n{1}", driveMapping.ToString(), result.Error);
			}
			else
			{
				Tracer.TraceInfo("Successfully UnMapped network drive {0}", driveMapping.ToString());
			}

			return result;
		}

		/// <summary>
		/// Using the registry to unmap the value
		/// </summary>
		private static Result TryNetUseDeleteFast(VirtualDrive driveMapping)
		{
			Result result;

			var localMapping = Helper.MakeValidDriveLetter(driveMapping.LocalDevice, false);

			try
			{
				// Deletes the whole drive-letter subkey that TryNetUseFast writes, not single
				// values.
				var isKeySuccessfullyDeleted = RegistryOperations.DeleteKey(RegistryHive.CurrentUser, Path.Combine(REG_MOUNTPOINTS2, localMapping));

				if (isKeySuccessfullyDeleted)
				{
					result = Result.OKResult;
				}
				else
				{
					// The path in the message is built with Path.Combine from the hive name, the
					// key constant and the letter, for logging only.
					result = new FailedResult(string.Format(@"Could not delete registry key {0}", System.IO.Path.Combine(RegistryHive.CurrentUser.ToString(), REG_MOUNTPOINTS2, localMapping)));
				}
			}
			catch (Exception ex)
			{
				result = new FailedResult(ex);
			}

			if (!result)
			{
				Tracer.TraceError("Could not UnMap Network drive {0}\r\n{1}", localMapping, result.Error);
			}
			else
			{
				Tracer.TraceInfo("Successfully UnMapped network drive {0}", localMapping);
			}

			return result;
		}
		#endregion

		/// <summary>
		/// "LPT…" devices map as Print and "COM…" devices as Any. Other named devices, such as
		/// "Z:", stay Disk. With no device, a target matching the pattern becomes Any, and anything
		/// else stays Disk.
		/// </summary>
		private ResourceType DetermineResourceType(string localDevice)
		{
			var resourceType = ResourceType.Disk;

			if (string.IsNullOrEmpty(localDevice))
			{
				bool isPrinter = TargetPath.Like(@"\\\\*\\*");

				if (isPrinter)
				{
					resourceType = ResourceType.Any;
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(localDevice) && localDevice.StartsWith("LPT"))
				{
					resourceType = ResourceType.Print;
				}
				else
				{
					if (!string.IsNullOrEmpty(localDevice) && localDevice.StartsWith("COM"))
					{
						resourceType = ResourceType.Any;
					}
				}
			}

			return resourceType;
		}

		public static void CreateFriendlyName(string shareName, string friendlyName)
		{
			if (!string.IsNullOrEmpty(shareName) && !string.IsNullOrEmpty(friendlyName))
			{
				// MountPoints2 keys cannot contain '\' inside a name, so "\\server\share" becomes
				// "##server#share". The same encoding is used by RemoveFriendlyName and
				// GetFriendlyName.
				var shareNameReplaced = shareName.Replace("\\", "#");

				var subKey = string.Format(@"{0}\{1}", REG_MOUNTPOINTS2, shareNameReplaced);

				// The key is created only when missing, so other values already under an existing
				// key are kept.
				bool keyExists = RegistryOperations.KeyExists(RegistryHive.CurrentUser, subKey);

				if (!keyExists)
				{
					RegistryOperations.CreateKey(RegistryHive.CurrentUser, subKey, false);
				}

				RegistryOperations.SetString(RegistryHive.CurrentUser, subKey, FRIENDLY_NAME_VAL, friendlyName);
			}
		}

		public static void RemoveFriendlyName(string shareName)
		{
			if (!string.IsNullOrEmpty(shareName))
			{
				var shareNameReplaced = shareName.Replace("\\", "#");

				var subKey = string.Format(@"{0}\{1}", REG_MOUNTPOINTS2, shareNameReplaced);

				bool keyExists = RegistryOperations.KeyExists(RegistryHive.CurrentUser, subKey);

				// Removes the share's whole subkey, not just the label value.
				if (keyExists)
				{
					RegistryOperations.DeleteKey(RegistryHive.CurrentUser, subKey);
				}
			}
		}

		/// <summary>
		/// Returns null for an empty share name. Otherwise it returns whatever
		/// RegistryOperations.GetString yields for the label value, which TryMapDrive compares with
		/// FriendlyName.
		/// </summary>
		public static string GetFriendlyName(string shareName)
		{
			string result = null;

			if (!string.IsNullOrEmpty(shareName))
			{
				var shareNameReplaced = shareName.Replace("\\", "#");

				var subKey = string.Format(@"{0}\{1}", REG_MOUNTPOINTS2, shareNameReplaced);

				string s = RegistryOperations.GetString(RegistryHive.CurrentUser, subKey, FRIENDLY_NAME_VAL);
				result = s;
			}

			return result;
		}
		#endregion
	}
}
