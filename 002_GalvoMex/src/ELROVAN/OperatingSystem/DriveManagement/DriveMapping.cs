/*
 * Connects a local device to a network share and disconnects it again, in one of two ways. For the
 * Normal connect method the mpr WNet functions are used; other connect methods write or delete
 * values under the current user's MountPoints2 registry key instead. Instance calls such as
 * TryMake and TryUnMake route into the static TryMapDrive and TryUnmapDrive, which pick the path
 * from ConnectMethod. After a successful map or unmap, a friendly-name subkey derived from the
 * share path is written or removed. When AutoFindNextFreeDrive is set, picking the letter and
 * adding the connection happen under one static lock shared by every instance.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Microsoft.Win32;
using GalvoMex;

namespace ELROVAN.OperatingSystem.DriveManagement
{
    /// <summary>
    /// Encapsulation of mapping a drive to a network share.
    /// </summary>
    public partial class DriveMapping : VirtualDrive
    {
        #region Private Fields

        /// <summary>
        /// Shared by all instances so that only one AutoFindNextFreeDrive mapping at a time can
        /// pick a letter and connect it.
        /// </summary>
        private static readonly object _NextFreeDriveLock = new object();

        public MappingActionType MappingActionType { set; get; } = MappingActionType.Map;

        /// <summary>
        /// Relative to HKEY_CURRENT_USER. Both the per-letter keys of the registry path and the
        /// friendly-name keys are created under it.
        /// </summary>
        private const string REG_MOUNTPOINTS2 = @"Software\Microsoft\Windows\CurrentVersion\Explorer\MountPoints2";
        /// <summary>
        /// Value name that holds the friendly name under a share's subkey.
        /// </summary>
        private const string FRIENDLY_NAME_VAL = "_LabelFromReg";
        /// <summary>
        /// Set only by the six-argument constructor. TryMap may replace an empty value with null.
        /// </summary>
        private SecureString _password;
        private string _username;

        /// <summary>
        /// These three flags are read only by TryMap, so they only affect the Normal connect
        /// method.
        /// </summary>
        public bool SaveCredentials { get; set; }
        public bool PromptForCredentials { get; set; }
        public bool AutoFindNextFreeDrive { get; set; }
        public string FriendlyName { get; set; }
        #endregion Private Fields

		#region DLL Imports
        /// <summary>
        /// Has no CharSet, so C# marshals it as ANSI. The caller decodes the byte buffer with code
        /// page 1252.
        /// </summary>
        [DllImport("mpr", SetLastError = true)]
        private static extern int WNetGetConnection(string localDrive, byte[] remoteName, ref int bufferLength);

        /// <summary>
        /// Uses the explicit ANSI entry point so the strings in NetResource and the arguments
        /// marshal as single-byte text.
        /// </summary>
        [DllImport("mpr", EntryPoint = "WNetAddConnection2A", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern int WNetAddConnection(ref NetResource netElrovanStruct, string password, string username, ShareFlags flags);

        [DllImport("mpr", EntryPoint = "WNetCancelConnection2A", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern int WNetCancelConnection(string name, ShareFlags flags, int force);

        /// <summary>
        /// A sequential struct passed by ref to WNetAddConnection. Its field order is the native
        /// layout, so reordering fields breaks the call. Comment and Provider are never assigned
        /// and stay null.
        /// </summary>
        private struct NetResource
        {
            public int Scope;
            public int Type;
            public int DisplayType;
            public int Usage;
            public string LocalDrive;
            public string RemoteName;
            public readonly string Comment;
            public readonly string Provider;
        }

        /// <summary>
        /// Combined with bitwise OR in TryMap. RestoreOnLogon is also the flag TryUnmapApi passes
        /// when cancelling.
        /// </summary>
        [Flags]
        private enum ShareFlags
        {
            None = 0,
            SaveCredentials = 0x00001000,
            RestoreOnLogon = 0x00000001,
            Interactive = 0x00000008,
            Prompt = 0x00000010,
        }
        #endregion DLL Imports

        #region Public Constructors

        /// <summary>
        /// The shorter constructors all end in the four-argument one, with Normal as the connect
        /// method and a null friendly name.
        /// </summary>
        public DriveMapping(string localDevice, string targetPath) : this(localDevice, targetPath, null, DeviceConnectMethod.Normal)
        {
        }

        public DriveMapping(string localDevice, string targetPath, DeviceConnectMethod connectMethod) : this(localDevice, targetPath, null, connectMethod)
        {
        }

        public DriveMapping(string localDevice, string targetPath, string friendlyName) : this(localDevice, targetPath, friendlyName, DeviceConnectMethod.Normal)
        {
        }

        public DriveMapping(string localDevice, string targetPath, string friendlyName, DeviceConnectMethod connectMethod) : base(localDevice, targetPath)
        {
            ConnectMethod = connectMethod;
            FriendlyName = friendlyName;
        }

        public DriveMapping(string localDevice, string targetPath, string friendlyName, DeviceConnectMethod connectMethod, string userName, SecureString password) : this(localDevice, targetPath, friendlyName, connectMethod)
        {
            _username = userName;
            _password = password;
        }
        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Produces text such as "Z:=\\srv\data", which the unmap trace messages use.
        /// </summary>
        public override string ToString() => $"{LocalDevice}={TargetPath}";

        /// <summary>
        /// Compares the other mapping's FriendlyName with the friendly name stored in the registry
        /// for this instance's TargetPath, not with this.FriendlyName. The result can therefore
        /// change when the registry changes. Passwords are compared with object.Equals on the
        /// SecureString instances.
        /// </summary>
        public override bool Equals(object obj)
        {
            var result = false;
            if (obj is DriveMapping mapping &&
                string.Equals(mapping.LocalDevice, LocalDevice, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(mapping.TargetPath, TargetPath, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(mapping._username, _username, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(mapping.FriendlyName, GetFriendlyName(TargetPath), StringComparison.InvariantCultureIgnoreCase) &&
                object.Equals(mapping._password, _password) &&
                object.Equals(mapping.ConnectMethod, ConnectMethod) &&
                object.Equals(mapping.PromptForCredentials, PromptForCredentials))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Concatenates the fields into one string and hashes that string, so any null field adds
        /// nothing to it.
        /// </summary>
        public override int GetHashCode() => (LocalDevice + TargetPath + FriendlyName + _username + _password + ConnectMethod + PromptForCredentials.ToString()).GetHashCode();

        /// <summary>
        /// Try to map a drive to a share.
        /// The share is not reconnected at logon.
        /// </summary>
        public override Result TryMake()
        {
            Result result;

            // Never overwrites an existing connection.
            result = TryMake(false);

            return (result);
        }

        public Result TryMake(bool overrite)
        {
            Result result;

            // The overwrite flag only matters for the Normal connect method. See TryMapDrive.
            result = TryMapDrive(this, overrite);

            return (result);
        }

        /// <summary>
        /// Map a drive to a share.
        /// </summary>
        public Result Make(bool overwrite)
        {
            Result result;

            // Goes through the static overload that turns a failed result into an exception.
            result = MapDrive(this,
                               overwrite);

            return (result);
        }

        /// <summary>
        /// Disconnect the network share.
        /// </summary>
        public override Result TryUnMake(bool force)
        {
            Result result;

            // The force flag is used only where the WNet cancel call runs.
            result = TryUnmapDrive(this, force);

            return (result);
        }

        #endregion Public Methods

        #region Static Methods

        /// <summary>
        /// Map a drive to a network share.
        /// </summary>
        public static Result MapDrive(DriveMapping driveMapping)
        {
            Result result;

            // Does not overwrite a letter that is already mapped.
            result = MapDrive(driveMapping, false);

            return result;
        }

        /// <summary>
        /// Map a drive to a network share; throws when the mapping fails.
        /// </summary>
        public static Result MapDrive(DriveMapping driveMapping, bool overwrite)
        {
            // Same path as TryMapDrive. ThrowIfFailed decides whether the result becomes an
            // exception.
            return ThrowIfFailed(TryMapDrive(driveMapping, overwrite));
        }

        /// <summary>
        /// Try to map a drive to a share.
        /// </summary>
        public static Result TryMapDrive(DriveMapping driveMapping, bool overwrite)
        {
            // The exception names the parameter "mapping", not driveMapping.
            if (driveMapping == null)
            {
                throw new ArgumentNullException("mapping");
            }

            // Any ConnectMethod other than Normal takes the registry path, and the overwrite
            // argument is ignored there.
            bool isMSTDC = driveMapping.ConnectMethod != DeviceConnectMethod.Normal;
            Result result;
            if (!isMSTDC)
            {
                // The existing connection is cancelled only when a fixed LocalDevice is requested
                // and already mapped. The result of that forced cancel is discarded, and mapping
                // proceeds either way.
                if (overwrite && !driveMapping.AutoFindNextFreeDrive && driveMapping.LocalDevice != null && DriveManager.IsDriveMapped(driveMapping.LocalDevice))
                {
                    //Delete the currently used Drive
                    TryNetUseDelete(driveMapping, true);
                }
                // No persistent argument, so RestoreOnLogon is never set on this path.
                result = TryNetUse(driveMapping);
            }
            else
            {
                result = TryNetUseFast(driveMapping, true);
            }
            // The friendly name is written only after success, and only when the stored name
            // differs from the requested one, ignoring case. A null or empty FriendlyName reaches
            // CreateFriendlyName, which then does nothing.
            if (result && !string.Equals(GetFriendlyName(driveMapping.TargetPath), driveMapping.FriendlyName, StringComparison.InvariantCultureIgnoreCase))
            {
                CreateFriendlyName(driveMapping.TargetPath, driveMapping.FriendlyName);
            }

            return result;
        }

        /// <summary>
        /// Try to unmap a drive.
        /// </summary>
        public static Result TryUnmapDrive(DriveMapping driveMapping, bool force)
        {
            if (driveMapping == null)
            {
                throw new ArgumentNullException("mapping");
            }

            Tracer.TraceInfo("Trying to unmap drive {0} shared to {1}", driveMapping.LocalDevice, driveMapping.TargetPath);

            Result result;
            // Only Fast takes the registry path. Every other method, Normal included, unmaps
            // through WNetCancelConnection.
            if (driveMapping.ConnectMethod == DeviceConnectMethod.Fast)
            {
                result = TryNetUseDeleteFast(driveMapping);

                // also remove a network connection that still exists for the drive
                try
                {
                    // After the registry key is deleted, a live network connection on the same
                    // letter is also cancelled. Its result replaces the registry result.
                    var mappedSharePath = GetMappedShareName(driveMapping.LocalDevice);
                    if (!string.IsNullOrWhiteSpace(mappedSharePath))
                    {
                        result = TryNetUseDelete(driveMapping, force);
                    }
                }
                catch (System.Exception ex)
                {
                    // GetMappedShareName throws for a letter that has no connection, for example
                    // code 2250. That throw lands here and the registry result is kept.
                    Tracer.TraceInfo("No network connection found for drive {0}: {1}", driveMapping.LocalDevice, ex.Message);
                }
            }
            else
            {
                result = TryNetUseDelete(driveMapping, force);
            }

            // The friendly-name subkey is removed only when the final result is a success.
            if (result)
            {
                RemoveFriendlyName(driveMapping.TargetPath);
            }

            return result;
        }

        /// <summary>
        /// Get share sharedPath from drive letter.
        /// </summary>
        /// <param name="localDrive">Drive letter to look up.</param>
        /// <returns>Sharedpath of the drive.</returns>
        public static string GetMappedShareName(string localDrive)
        {
            // Null and empty input both throw here, before the letter is normalized.
            if (string.IsNullOrEmpty(localDrive))
                throw new Exception("localDrive cannot be empty");

            // The normalized value from MakeValidDriveLetter is what gets passed to
            // WNetGetConnection.
            localDrive = Helper.MakeValidDriveLetter(localDrive, true);

            // The buffer is 255 bytes and starts zero-filled. length is passed by ref and may be
            // changed by the call.
            var length = 255;
            var data = new byte[length];
            var result = WNetGetConnection(localDrive, data, ref length);

            // Only the listed codes throw. Any other return value continues to the decoding step.
            switch (result)
            {
                case 234:
                    throw new Exception("The share name does not fit in the buffer.");
                case 1200:
                    throw new Exception("The specified device name is invalid.");
                case 1201:
                    throw new Exception("The device is not currently in use.");
                case 1203:
                case 1222:
                    throw new Exception("No network provider accepted the given network path.");
                case 1208:
                    throw new Exception($"An extended error has occurred [{result}].");
                case 2250:
                    throw new Exception("The device is not a network connection.");
            }

            // Decodes the first length bytes as code page 1252. TrimEnd strips the NUL bytes that
            // remain from the zero-filled buffer after the share name.
            return Encoding.GetEncoding(1252).GetString(data, 0, length).TrimEnd((char)0);
        }

        #endregion Static Methods

        #region Private Methods
        /// <summary>
        /// The caller chooses persistent. TryNetUse passes false unless told otherwise.
        /// </summary>
        private Result TryMap(bool persistent)
        {
            Result result;
            int retVal;

            // other threads may access free drives previously returned by NextFreeDrive()
            // since VDX plugin can be called by parallel threads let's synchronize access
            lock (AutoFindNextFreeDrive ? _NextFreeDriveLock : new object())
            {
                // The enclosing lock uses the shared static object only when auto-finding.
                // Otherwise each call locks a new object, so those calls are not serialized.
                if (AutoFindNextFreeDrive)
                {
                    // Overwrites this instance's LocalDevice. The connection is added before the
                    // lock is released, so the next waiting caller looks for a free drive only
                    // after this letter has been used.
                    LocalDevice = DriveManager.NextFreeDrive();
                    if (string.IsNullOrEmpty(LocalDevice))
                    {
                        // Returning here leaves the lock normally, and nothing is connected.
                        result = new FailedResult(new Exception("Not possible to get next free drive."));
                        return result;

                    }
                }
                // Scope, DisplayType and Usage are fixed values. Type comes from
                // DetermineResourceType, applied to the LocalDevice just chosen.
                var productInfo = new NetResource
                                      {
                    Scope = 2,
                                          Type = (int)DetermineResourceType(LocalDevice),
                                          DisplayType = 3,
                    Usage = 1,
                                          LocalDrive = LocalDevice,
                                          RemoteName = TargetPath
                };

                // Set up the flags for creating the connection.
                var flags = ShareFlags.None;
                // Example: SaveCredentials and PromptForCredentials both true with persistent
                // false gives 0x1000 | 0x8 | 0x10 = 0x1018.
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
                    flags |= ShareFlags.Interactive | ShareFlags.Prompt;
                }

                // An empty password is dropped and Interactive is added, even when
                // PromptForCredentials is false.
                if (_password.ToNormalString() == string.Empty)
                {
                    _password = null;
                    flags |= ShareFlags.Interactive;
                }

                // Username and password should be either both empty or non-empty, there is no mix between them
                if (string.IsNullOrEmpty(_username))
                {
                    _username = null;
                }
                // Empty strings are replaced by null, so the API receives null rather than an
                // empty username or password.
                if (string.IsNullOrEmpty(_password.ToNormalString()))
                {
                    _password = null;
                }

                // Both flags and credentials are final at this point. The call returns 0 on
                // success or a Win32 error code.
                retVal = WNetAddConnection(ref productInfo, _password.ToNormalString(), _username, flags);

                if (retVal == 0)
                {
                    Tracer.TraceInfo("Drive {0} successfully shared to {1}", LocalDevice, TargetPath);
                    result = Result.OKResult;
                }
                else
                {
                    // Win32Exception turns the code into a readable message for the trace. The
                    // exception is also kept in the failed result.
                    var win32Exception = new Win32Exception(retVal);
                    var errorString = win32Exception.ToString();
                    Tracer.TraceError("Error mapping drive {0} to {1}. \r\nError: {2}", LocalDevice, TargetPath, errorString);

                    result = new FailedResult(win32Exception);
                }
            }
            // result is assigned on every path inside the lock before the local function reads it.
            return createResult();

			#region Nested Functions
            Result createResult() => result;
			#endregion Nested Functions
        }

        private static Result TryUnmapApi(DriveMapping mapping, bool force)
        {
            Result result;
            int retVal;
            // RestoreOnLogon is passed on every cancel. force becomes 1 or 0 below.
            var flags = ShareFlags.RestoreOnLogon;

            // Disconnect by local name if there is one, otherwise by remote name
            if (mapping.LocalDevice != null)
            {
                // Cancels by local name whenever LocalDevice is set. TargetPath is used only when
                // LocalDevice is null.
                retVal = WNetCancelConnection(mapping.LocalDevice, flags, Convert.ToInt32(force));
            }
            else
            {
                retVal = WNetCancelConnection(mapping.TargetPath, flags, Convert.ToInt32(force));
            }

            // Any non-zero return becomes a failure that wraps the code in a Win32Exception.
            if (retVal != 0)
            {
                result = new FailedResult(new Win32Exception(retVal));
            }
            else
            {
                result = Result.OKResult;
            }

            return result;
        }

        /// <summary>
        /// The instance TryMap does the work, because it needs the credentials and flags held in
        /// the object.
        /// </summary>
        private static Result TryNetUse(DriveMapping driveMapping, bool persistent = false) => driveMapping.TryMap(persistent);

        private static Result TryNetUseFast(DriveMapping driveMapping, bool createVolatile = true)
        {
            Result result;

            try
            {
                bool succeeded = true;

                // The key is MountPoints2 joined with the form of LocalDevice that
                // MakeValidDriveLetter returns when passed false.
                string shareKey = Path.Combine(REG_MOUNTPOINTS2, Helper.MakeValidDriveLetter(driveMapping.LocalDevice, false));

                // The compound &= evaluates its right side every time, so all four values are
                // written even if an earlier write fails. The final flag is true only if every
                // write succeeded.
                succeeded &= RegistryOperations.SetString(RegistryHive.CurrentUser, shareKey, "_LabelFromReg", driveMapping.TargetPath, false);

                succeeded &= RegistryOperations.SetString(RegistryHive.CurrentUser, shareKey, "_username", driveMapping._username ?? string.Empty, false);

                succeeded &= RegistryOperations.SetDWord(RegistryHive.CurrentUser,
                                                                     shareKey,
                                                                     "ProviderFlags",
                                                                     0x00020000, false);

                succeeded &= RegistryOperations.SetDWord(RegistryHive.CurrentUser,
                                                                     shareKey,
                                                                     "ConnectionType",
                                                                     0x00000001, false);

                if (!succeeded)
                {
                    // Index 0 of the format string is the hive and index 1 is the key.
                    result = new FailedResult(String.Format("Mapping drive with key: {1} of hive {0} failed", RegistryHive.CurrentUser, shareKey));
                }
                else
                {
                    result = Result.OKResult;
                }
            }
            catch (System.Exception ex)
            {
                // An exception from any registry write becomes a failed result instead of
                // propagating.
                result = new FailedResult(ex);
            }

            if (!result)
            {
                // Both outcomes are traced here, so callers do not trace them again.
                Tracer.TraceError("Error mapping drive {0} to {1}. \r\nError: {2}", driveMapping.LocalDevice, driveMapping.TargetPath, result.Error);
            }
            else
            {
                Tracer.TraceInfo("Drive {0} successfully shared to {1} using Device Mapper Service", driveMapping.LocalDevice, driveMapping.TargetPath);
            }

            return result;
        }

        private static Result TryNetUseDelete(DriveMapping driveMapping, bool force)
        {
            Result result;

            try
            {
                // Exceptions from the P/Invoke call are caught and turned into a failed result.
                result = TryUnmapApi(driveMapping, force);
            }
            catch (System.Exception ex)
            {
                result = new FailedResult(ex);
            }

            // Exactly one of the two local functions writes a trace, depending on the result.
            if (!result) 
                createTraceError();

            resultCreated();

			#region Nested Functions
            void createTraceError() => Tracer.TraceError(@"Failed to remove mapping for {0} - DorveLio couldn't unmap the drive connected to computer network resource, please check the computer network connections and network status. A disconnect operation failed, detailed error is: {1}", driveMapping.ToString(), result.Error);

            void resultCreated()
            {
                if (result)
                {
                    Tracer.TraceInfo(@"Successfully unmapped drive {0}", driveMapping.ToString());
                }
            }

			#endregion Nested Functions
            return result;
        }

        /// <summary>
        /// Accepts any VirtualDrive, because only LocalDevice is needed.
        /// </summary>
        private static Result TryNetUseDeleteFast(VirtualDrive driveMapping)
        {
            Result result;

            var localDevice = Helper.MakeValidDriveLetter(driveMapping.LocalDevice, false);

            try
            {
                // Deletes the whole per-letter subtree that TryNetUseFast created.
                bool succeeded = RegistryOperations.DeleteKey(RegistryHive.CurrentUser, Path.Combine(REG_MOUNTPOINTS2, localDevice));

                if (!succeeded)
                {
                    // The message joins hive name, MountPoints2 path and letter into one path-like
                    // string.
                    result = new FailedResult(String.Format("Delete of subtree {0} failed or it did not exist", Path.Combine(RegistryHive.CurrentUser.ToString(), REG_MOUNTPOINTS2, localDevice)));
                }
                else
                {
                    result = Result.OKResult;
                }
            }
            catch (System.Exception ex)
            {
                result = new FailedResult(ex);
            }

            if (!result)
            {
                Tracer.TraceError("Error removing mapping of {0}. \r\nError: {1}", localDevice, result.Error);
            }
            else
            {
                Tracer.TraceInfo("Successfully removed mapping of {0} using Device Mapper Service", localDevice);
            }

            return result;
        }

        /// <summary>
        /// Determine the resource type based on the local device or remote path of the mapping.
        /// </summary>
        /// <param name="localDevice">The local device name.</param>
        /// <returns>
        /// A ResourceType value representing the type of resource.
        /// </returns>
        private ResourceType DetermineResourceType(string localDevice)
        {
            // Disk is the default and is kept for ordinary drive letters such as "Z:".
            ResourceType resourceType = ResourceType.Disk;

            // Applies only when there is no local device and TargetPath matches the wildcard
            // pattern. A local device checked below can still override it.
            if (string.IsNullOrEmpty(localDevice) && StringLike.Like(TargetPath, @"*\*\*\**"))
            {
                resourceType = ResourceType.Any;
            }

            // A local device that starts with two backslashes is treated as Print. StartsWith here
            // is case-sensitive.
            if (!string.IsNullOrEmpty(localDevice) && localDevice.StartsWith(@"\\"))
            {
                resourceType = ResourceType.Print;
            }
            else if (!string.IsNullOrEmpty(localDevice) && localDevice.StartsWith("LPT"))
            {
                // Example: "LPT1" gives Any, and "Z:" stays Disk.
                resourceType = ResourceType.Any;
            }

            return resourceType;
        }
        #endregion Private Methods

        #region Friendly Name Support
        /// <summary>
        /// Create friendly name for volume specified.
        /// </summary>
        /// <param name="shareName">
        /// The UNC name of volume represented in \\server\share format.
        /// </param>
        /// <param name="friendlyName">Friendly name associated with shareName.</param>
        /// <remarks>
        /// This method creates friendly name under subkey named after url format conversion "##server#share" of shareName
        /// with string valure "_LabelFromReg".
        /// </remarks>
        public static void CreateFriendlyName(string shareName, string friendlyName)
        {
            // Does nothing unless both the share name and the friendly name are non-empty.
            if (!string.IsNullOrEmpty(shareName) && !string.IsNullOrEmpty(friendlyName))
            {
                // Every backslash is replaced, so a deeper path such as \\srv\data\sub becomes
                // ##srv#data#sub.
                string url = shareName.Replace(@"\", "#"); // convert is \\SERVER\SHARE to ##SERVER#SHARE
                string name = string.Format(@"{0}\{1}", REG_MOUNTPOINTS2, url);
                // Creates the subkey first if it is missing, then writes the value.
                if (!RegistryOperations.KeyExists(RegistryHive.CurrentUser, name))
                {
                    RegistryOperations.CreateKey(RegistryHive.CurrentUser, name, false);
                }
                RegistryOperations.SetString(RegistryHive.CurrentUser, name, FRIENDLY_NAME_VAL, friendlyName, false);
            }
        }

        /// <summary>
        /// Get friendly name for volume specified.
        /// </summary>
        /// <param name="shareName">
        /// The UNC name of volume represented in \\server\share format.
        /// </param>
        /// <returns>
        /// Friendly name associated with volume if any, returns null otherwise.
        /// </returns>
        /// <remarks>
        /// This method looks in registry for string value "_LabelFromReg" under
        /// the subkey named after shareName with "\"converted to "#".
        /// </remarks>
        public static string GetFriendlyName(string shareName)
        {
            // Stays null for an empty share name or when no value is stored.
            String retval = null;

            if (!string.IsNullOrEmpty(shareName))
            {
                string url = shareName.Replace(@"\", "#"); // convert is \\SERVER\SHARE to ##SERVER#SHARE
                string name = string.Format(@"{0}\{1}", REG_MOUNTPOINTS2, url);
                // null is the default the call returns when the value is absent.
                object val = RegistryOperations.GetString(RegistryHive.CurrentUser, name, FRIENDLY_NAME_VAL, null);
                if (val != null)
                {
                    retval = (String)val;
                }
            }
            return retval;
        }
        /// <summary>
        /// Removes the key that holds the friendly name of the volume, the one CreateFriendlyName
        /// writes.
        /// </summary>
        public static void RemoveFriendlyName(string shareName)
        {
            // An empty share name leaves the registry untouched.
            if (!string.IsNullOrEmpty(shareName))
            {
                string url = shareName.Replace(@"\", "#"); // convert is \\SERVER\SHARE to ##SERVER#SHARE
                string subKey = string.Format(@"{0}\{1}", REG_MOUNTPOINTS2, url);

                // Checked first so that a missing subkey is simply skipped.
                bool keyExists = RegistryOperations.KeyExists(RegistryHive.CurrentUser, subKey);

                if (keyExists)
                {
                    // Deletes the whole subkey, including any other values stored under it, not
                    // only the friendly-name value.
                    RegistryOperations.DeleteKey(RegistryHive.CurrentUser, subKey);
                }
            }
        }
        #endregion Friendly Name Support
    }
}
