/*
 * Reads, creates and removes the current user's network drive connections and substituted (subst)
 * drives through Win32 calls in mpr, kernel32 and shlwapi. GetMappedDevices lists every connected
 * network resource and then adds the subst drives found by querying each logical drive's DOS
 * device target. GetMappedDrives narrows that list to plain drive-letter devices. MapDrives and
 * UnmapDrives compare that snapshot with a requested VirtualDriveList and call Make or Unmake on
 * the drive objects, and MapDrives can report each drive to a callback before and after handling
 * it. Smaller helpers find a free letter, test network paths, format byte counts and show the
 * system connect and disconnect dialogs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using GalvoMex;
using ELROVAN.Logging;

namespace ELROVAN.OperatingSystem.DriveManagement
{
    public static partial class DriveManager
    {
        /// <summary>
        /// The list object lives for the whole process; SetFixedDrives only replaces its contents.
        /// </summary>
        private static readonly List<char> _FixedDrives = new List<char>();

        /// <summary>
        /// Runs once before the class is first used and ties this type to the DriveManagement log
        /// category in Tracer.
        /// </summary>
        static DriveManager()
        {
            Tracer.AddCategoryAssociation(typeof(DriveManager), LogCategory.DriveManagement);
        }

        [DllImport("mpr", EntryPoint = "WNetConnectionDialog", SetLastError = true)]
        private static extern int WNetConnectionDialogAPI(IntPtr hWnd, int type);

        [DllImport("mpr", EntryPoint = "WNetDisconnectDialog", SetLastError = true)]
        private static extern int WNetDisconnectDialogAPI(IntPtr hWnd, int type);

        [DllImport("shlwapi.dll", EntryPoint = "PathIsNetworkPath", SetLastError = true)]
        private static extern bool PathIsNetworkPathAPI(string localDrive);

        [DllImport("Kernel32.dll", EntryPoint = "GetDriveType", SetLastError = true)]
        private static extern GetDriveTypeResult GetDriveTypeAPI(string localDrive);

        [DllImport("Kernel32.dll", EntryPoint = "QueryDosDevice", SetLastError = true)]
        private static extern int QueryDosDeviceAPI(string lpDeviceName, StringBuilder lpTargetPath, int ucchMax);

        [DllImport("mpr", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WNetOpenEnum(int dwScope, int dwType, int dwUsage, IntPtr lpNetResource, out IntPtr lphEnum);

        [DllImport("mpr", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WNetEnumResource(IntPtr hEnum, ref int lpcCount, IntPtr lpBuffer, ref int lpBufferSize);

        [DllImport("mpr", SetLastError = true)]
        private static extern int WNetCloseEnum(IntPtr hEnum);

        /// <summary>
        /// Matches the Win32 NETRESOURCE layout with Unicode strings, the same CharSet as
        /// WNetOpenEnum and WNetEnumResource, so Marshal.PtrToStructure can read entries straight
        /// from the enumeration buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NETRESOURCE
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        /// <summary>
        /// RESOURCE_CONNECTED makes WNetOpenEnum list only connections that are currently made.
        /// WNetEnumResource returns 259 once the enumeration has no more entries.
        /// </summary>
        private const int RESOURCE_CONNECTED = 1;
        private const int ERROR_NO_MORE_ITEMS = 259;

        public static List<string> MappedDrives
        {
            // Keeps only the logical drive roots, such as "H:\", that PathIsNetworkPath reports as
            // network paths.
            get { return Directory.GetLogicalDrives().Where(PathIsNetworkPathAPI).ToList(); }
        }

        #region Public Methods

        /// <summary>
        /// Determines if a path is a network path.
        /// </summary>
        public static bool IsDriveMapped(string localPath)
        {
            return PathIsNetworkPathAPI(localPath);
        }

        /// <summary>
        /// Clears the stored letters and then copies in the items of the given list, so the
        /// caller's list is not kept. A null argument makes AddRange throw.
        /// </summary>
        public static void SetFixedDrives(List<char> fixedDrives)
        {
            _FixedDrives.Clear();
            _FixedDrives.AddRange(fixedDrives);
        }

        public static VirtualDriveList MapDrives(VirtualDriveList drives, bool keepExisting)
        {
            return MapDrives(drives, keepExisting, null);
        }

        public delegate void MapDrivesProgress(MapDrivesProgressInfo info);

        /// <summary>
        /// Sent to the MapDrives callback twice for each non-null drive, first with BeforeMap and
        /// then with AfterMap.
        /// </summary>
        public class MapDrivesProgressInfo
        {
            public VirtualDrive Drive { get; private set; }

            public MapDriveState State { get; private set; }

            public MapDrivesProgressInfo(VirtualDrive drive, MapDriveState state)
            {
                Drive = drive;
                State = state;
            }

            public enum MapDriveState
            {
                BeforeMap,
                AfterMap
            }
        }

        /// <summary>
        /// Returns only the drives this call actually created. Drives that already existed
        /// unchanged, drives that were unmapped and existing drives that were removed are left out.
        /// A null request is treated as an empty list, so with keepExisting false every current
        /// drive is removed.
        /// </summary>
        public static VirtualDriveList MapDrives(VirtualDriveList drives, bool keepExisting, MapDrivesProgress mapDrivesProgressCallback)
        {
            bool invokeCallback = mapDrivesProgressCallback != null;
            var result = new VirtualDriveList();
            if (drives == null)
            {
                drives = new VirtualDriveList();
            }
            // The snapshot is taken once, before any change. Later comparisons and removals use
            // this state and not what the loop produces.
            var currentDrives = GetMappedDrives();

            foreach (var drive in drives.Where(d => d != null))
            {
                if (invokeCallback)
                {
                    mapDrivesProgressCallback(new MapDrivesProgressInfo(drive, MapDrivesProgressInfo.MapDriveState.BeforeMap));
                }

                // A DriveMapping whose action is neither Map nor Unmap is passed over, though the
                // callback still reports it. Any other kind of VirtualDrive is always made.
                var networkDrive = drive as DriveMapping;
                if (networkDrive != null)
                {
                    switch (networkDrive.MappingActionType)
                    {
                        case MappingActionType.Map:
                            MakeDrive(keepExisting, currentDrives, result, drive);
                            break;

                        case MappingActionType.Unmap:
                            networkDrive.Unmake(true);
                            break;
                    }
                }
                else
                {
                    MakeDrive(keepExisting, currentDrives, result, drive);
                }

                if (invokeCallback)
                {
                    mapDrivesProgressCallback(new MapDrivesProgressInfo(drive, MapDrivesProgressInfo.MapDriveState.AfterMap));
                }
            }

            // if we keep existing, leave the other drives alone
            if (!keepExisting && currentDrives != null)
            {
                // Removes each drive that existed before the call when the request has no drive
                // with its letter. Requested drives marked Unmap still count as listed here.
                foreach (var currentDrive in currentDrives.Where(d => d != null))
                {
                    var remove = false;
                    if (!drives.ContainsDrive(currentDrive.DriveLetter))
                    {
                        remove = true;
                    }
                    if (remove)
                    {
                        currentDrive.Unmake(true);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Example: if H: currently points to one share and the request points it to another, then
        /// with keepExisting false the old mapping is unmade, the new one is made and it is added
        /// to the result. If the two are Equal, nothing happens. With keepExisting true an existing
        /// letter is never touched. A letter not in use is always made and added.
        /// </summary>
        private static void MakeDrive(bool keepExisting, VirtualDriveList currentDrives, VirtualDriveList result, VirtualDrive drive)
        {
            var currentDrive = currentDrives != null && currentDrives.ContainsDrive(drive.DriveLetter)
                                   ? currentDrives[drive.DriveLetter]
                                   : null;

            if (currentDrive != null && !keepExisting)
            {
                // if not missing and not the same as existing, remove existing
                if (!currentDrive.Equals(drive))
                {
                    Tracer.TraceInfo("Remapping drive {0} to {1}", drive.LocalDevice, drive.TargetPath);
                    currentDrive.Unmake(true);
                    drive.Make();
                    result.Add(drive);
                }
            }
            else if (currentDrive == null)
            {
                drive.Make();
                result.Add(drive);
            }
        }

        public static void UnmapDrives(VirtualDriveList drives, bool force)
        {
            // Compares against every connected device, not only letter drives. A requested drive
            // is unmade only when its letter is currently connected; the others are ignored.
            var currentDrives = GetMappedDevices();
            if (currentDrives != null && drives != null)
            {
                foreach (var drive in drives)
                {
                    if (drive != null)
                    {
                        var unmapDrive = drive;
                        bool containsDrive = currentDrives.ContainsDrive(unmapDrive.DriveLetter);
                        if (containsDrive)
                        {
                            unmapDrive.Unmake(force);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when every letter is in use.
        /// </summary>
        public static string NextFreeDrive()
        {
            string drive = null;
            bool inUse = true;
            // Scans the letters 'C' (67) through 'Z' (90) and stops at the first one GetDriveType
            // reports as having no root directory. Example: with C:, D: and E: present, the loop
            // ends at F and returns the candidate built from it.
            for (int i = 67; (i <= 90) && inUse; i++)
            {
                var currentChar = (char)i;
                var candidate = Helper.MakeValidDriveLetter(currentChar.ToString(CultureInfo.InvariantCulture), true);
                inUse = GetDriveTypeAPI(candidate) != GetDriveTypeResult.DRIVE_NO_ROOT_DIR;
                if (!inUse)
                {
                    drive = candidate;
                }
            }
            return drive;
        }

        /// <summary>
        /// Every current network connection of this user (with a local name such as "H:" or
        /// "LPT1:", or none for a plain UNC connection), followed by the substituted drives.
        /// </summary>
        public static VirtualDriveList GetMappedDevices()
        {
            var devices = new VirtualDriveList();
            IntPtr handle;
            // Opens an enumeration of all current connections of any resource type. A failure is
            // raised as a Win32Exception before any buffer is allocated.
            int result = WNetOpenEnum(RESOURCE_CONNECTED, (int)ResourceType.Any, 0, IntPtr.Zero, out handle);
            if (result != 0)
            {
                throw new System.ComponentModel.Win32Exception(result);
            }

            // One 16 KB unmanaged buffer is reused for every WNetEnumResource call.
            const int bufferSize = 16384;
            IntPtr buffer = Marshal.AllocHGlobal(bufferSize);
            try
            {
                while (true)
                {
                    // A count of -1 asks for as many entries as fit in the buffer. On return,
                    // count holds the number actually written, and size must be reset each round.
                    int count = -1;
                    int size = bufferSize;
                    result = WNetEnumResource(handle, ref count, buffer, ref size);
                    if (result == ERROR_NO_MORE_ITEMS)
                    {
                        break;
                    }
                    if (result != 0)
                    {
                        throw new System.ComponentModel.Win32Exception(result);
                    }

                    for (int i = 0; i < count; i++)
                    {
                        // Entries lie back to back at fixed NETRESOURCE strides. Their strings
                        // point into the same buffer, so they are copied into managed strings
                        // here, before the next call overwrites it.
                        var resource = (NETRESOURCE)Marshal.PtrToStructure(buffer + i * Marshal.SizeOf(typeof(NETRESOURCE)), typeof(NETRESOURCE));
                        // Only an entry with a local name can be checked for a fast connection; a
                        // plain UNC connection gets Normal.
                        var connectMethod = !string.IsNullOrEmpty(resource.lpLocalName) && IsFastConnected(resource.lpLocalName[0])
                                                ? DeviceConnectMethod.Fast
                                                : DeviceConnectMethod.Normal;
                        devices.Add(new DriveMapping(resource.lpLocalName, resource.lpRemoteName, connectMethod));
                    }
                }
            }
            finally
            {
                // Freeing the buffer and closing the handle here also happens when
                // WNetEnumResource throws partway through.
                Marshal.FreeHGlobal(buffer);
                WNetCloseEnum(handle);
            }

            // Subst drives are added after every network entry, so network connections come first
            // in the list.
            foreach (var substitute in GetSubstDrives())
            {
                devices.Add(substitute);
            }
            return devices;
        }

        public static VirtualDriveList GetMappedDrives()
        {
            var results = GetMappedDevices();
            // A length of exactly 2 keeps names like "H:" and drops null UNC connections as well
            // as longer device names such as "LPT1:".
            var filtered = new VirtualDriveList(results.Where(d => d != null && d.LocalDevice != null && d.LocalDevice.Length == 2));
            return filtered;
        }

        public static bool IsDriveSubsted(char driveLetter)
        {
            string path;
            char letter;
            return IsDriveSubsted(driveLetter, out letter, out path);
        }

        /// <summary>
        /// The out values start as '\0' and an empty path, and stay that way unless the device
        /// target is a subst target.
        /// </summary>
        public static bool IsDriveSubsted(char driveLetter, out char realDriveLetter, out string realPath)
        {
            bool result = false;
            realDriveLetter = '\0';
            realPath = string.Empty;
            var sb = new StringBuilder(250);
            try
            {
                int bytesWritten = QueryDosDeviceAPI(string.Format(@"{0}:", driveLetter), sb, 250);
                // On failure the failure is only logged; the empty builder then fails the prefix
                // test below, so the method returns false.
                if (bytesWritten == 0)
                {
                    Tracer.TraceError("QueryDosDevice failed for drive {0}", driveLetter);
                }
                string targetPath = sb.ToString();
                // Example: a target of "\??\C:\Temp" gives realPath "C:\Temp" and realDriveLetter
                // 'C'.
                if (targetPath.StartsWith(@"\??\"))
                {
                    result = true;
                    realPath = targetPath.Remove(0, 4);
                    if (realPath.EndsWith(":.zip"))
                        realPath = realPath + @"\";
                    // A target naming a volume rather than a letter gets its "Volume{" text
                    // replaced by a backslash and reports '\' as its drive letter.
                    if (realPath.StartsWith(@"Volume{"))
                    {
                        realPath = realPath.Replace(@"Volume{", @"\");
                        realDriveLetter = '\\';
                    }
                    else
                    {
                        realDriveLetter = realPath[0];
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are handed to the shared handler rather than thrown; the result stays
                // false unless it was already set.
                GalvoMex.ExceptionHandler.HandleException(ex);
            }
            return result;
        }

        public static string GetAvailableFreeSpaceAsString(string path)
        {
            var drive = new DriveInfo(path);
            return drive.AvailableFreeSpace.FormatMemoryBytesString();
        }

        /// <summary>
        /// Uses integer division, so values are cut down, not rounded. Example: 3,221,225,472 bytes
        /// divided by 1,048,576 is 3072, which is at least 1024, so the result is "3 GB". A value
        /// of 5000 gives "4 KB". The sign is kept: -2048 gives "-2 KB".
        /// </summary>
        public static string FormatMemoryBytesString(this long numberOfBytes)
        {
            var absNum = Math.Abs(numberOfBytes);
            if (absNum >= 1048576)
            {
                // More then 1MB?
                numberOfBytes = (numberOfBytes / 1048576);
                absNum = Math.Abs(numberOfBytes);
                if (absNum >= 1024)
                {
                    return string.Format("{0} GB", numberOfBytes / 1024);
                }
                return string.Format("{0} MB", numberOfBytes);
            }
            if (absNum >= 1024)
            {
                return string.Format("{0} KB", numberOfBytes / 1024);
            }

            return string.Format("{0} bytes", numberOfBytes);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Any exception stops the scan and returns the subst drives collected before it.
        /// </summary>
        private static IEnumerable<DriveSubstitute> GetSubstDrives()
        {
            string path;
            bool isSubsted;
            char driveLetter;

            var substDrives = new List<DriveSubstitute>();
            try
            {
                var externalSystemDrives = Directory.GetLogicalDrives();
                for (int i = 0; i < externalSystemDrives.Length; i++)
                {
                    string drive = externalSystemDrives[i];
                    // A root such as "D:\" becomes "D:"; the drive is then created from the single
                    // letter "D" and the resolved real path.
                    string letter = drive.Replace(@"\", "");
                    isSubsted = IsDriveSubsted(letter[0], out driveLetter, out path);
                    if (isSubsted)
                    {
                        substDrives.Add(new DriveSubstitute(letter.Substring(0, 1), path));
                    }
                }
            }
            catch (System.Exception ex)
            {
                GalvoMex.ExceptionHandler.HandleException(ex);
            }
            return substDrives;
        }

        /// <summary>
        /// A drive counts as fast when HKCU\Network\&lt;letter&gt; has a non-empty ConnectionType
        /// value. A missing value defaults to an empty string and gives false.
        /// </summary>
        private static bool IsFastConnected(char driveLetter)
        {
            return RegistryOperations.GetString(RegistryHive.CurrentUser, string.Format(@"Network\{0}", driveLetter),
                                                "ConnectionType", string.Empty) != string.Empty;
        }

        #endregion

        #region System Windows

        public static void ShowConnectDialog()
        {
            ShowConnectDialog(IntPtr.Zero);
        }

        public static void ShowConnectDialog(IntPtr parentFormHandle)
        {
            // Type 1 asks for disk resources. Zero or a negative result, which includes the user
            // cancelling, counts as success; any positive code is raised as a Win32Exception.
            int result = WNetConnectionDialogAPI(parentFormHandle, 1);
            bool success = (result <= 0);

            if (!success)
            {
                throw new System.ComponentModel.Win32Exception(result);
            }
        }

        public static void ShowDisconnectDialog()
        {
            ShowDisconnectDialog(IntPtr.Zero);
        }

        public static void ShowDisconnectDialog(IntPtr parentFormHandle)
        {
            // Uses the same disk type and the same success test as the connect dialog.
            int result = WNetDisconnectDialogAPI(parentFormHandle, 1);
            bool sucess = (result <= 0);

            if (!sucess)
            {
                throw new System.ComponentModel.Win32Exception(result);
            }
        }

        #endregion System Windows

        /// <summary>
        /// Values GetDriveType returns for a root path. NextFreeDrive uses only DRIVE_NO_ROOT_DIR,
        /// to spot an unused letter.
        /// </summary>
        private enum GetDriveTypeResult
        {
            DRIVE_ERROR = -1,
            DRIVE_UNKNOWN = 0,
            DRIVE_NO_ROOT_DIR = 1,
            DRIVE_REMOVABLE = 2,
            DRIVE_FIXED = 3,
            DRIVE_REMOTE = 4,
            DRIVE_CDROM = 5,
            DRIVE_RAMDISK = 6
        }
    }
}
