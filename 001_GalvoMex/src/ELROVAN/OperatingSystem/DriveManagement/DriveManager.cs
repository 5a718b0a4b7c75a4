namespace ELROVAN.OperatingSystem.DriveManagement {
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Linq;
    using System.Text;
    using System.Management;
    using System.IO;
    using System.Globalization;
    using System.Runtime.InteropServices;

    using Microsoft.Win32;

    using GalvoMex;
    using ELROVAN.OperatingSystem;

    //------------------------------------------------------------------------
    public static partial class DriveManager {
        //PUBLIC INTERFACE ---------------------------------------------------
        public static List<string> MappedDrives {
            get {
                // Only logical drives that the shell reports as network paths are listed.
                return Directory.GetLogicalDrives().Where(PathIsNetworkPathAPI).ToList();
            }
        }

        public static bool IsDriveMapped(string localPath) {
            return PathIsNetworkPathAPI(localPath);
        }

        /// <summary>
        /// Sets the drives which shold not be mapped or visible to the system
        /// </summary>
        /// <param name="fixedDrives">A list of FIXED drives to set as fixed even if they are not physically so</param>
        public static void SetFixedDrives(List<char> fixedDrives) {
            // The list is replaced, not merged, on each call.
            _FixedDrives.Clear();
            _FixedDrives.AddRange(fixedDrives);
        }

        /// <summary>
        /// <para>Ensures that only the given drives are visible for the system and that the drives given in param 'drives' are visible</para>
        /// </summary>
        /// <param name="drives">A list of virtualized drive mappings</param>
        public static VirtualDriveList MapDrives(VirtualDriveList drives, bool keepExisting) {
            return MapDrives(drives,keepExisting,null);
        }

        /// <summary>
        /// <para>Ensures that only the given drives are visible for the system and that the drives given in param 'drives' are visible</para>
        /// </summary>
        /// <param name="drives">A list of virtualized drive mappings</param>
        public static VirtualDriveList MapDrives(VirtualDriveList drives, bool keepExisting, MapDrivesProgress mapDrivesProgressCallback) {
            VirtualDriveList newDrives = new VirtualDriveList();
            VirtualDriveList currentDrives;

            // A null list is treated as empty. With keepExisting false, this unmaps every current
            // drive letter.
            if (drives == null) {
                drives = new VirtualDriveList();
            }

            // The current mappings are read once, before any change. Both MakeDrive and the
            // cleanup below compare against this snapshot, not against the state after each drive
            // is made.
            currentDrives = GetMappedDrives();
            // Null entries are skipped and get no progress callbacks. Every other entry gets one
            // callback before and one after, even when its action is Skip.
            foreach (VirtualDrive drive in drives.Where(d => d != null)) {
                if (mapDrivesProgressCallback != null) {
                    mapDrivesProgressCallback(new MapDrivesProgressInfo(drive,MapDrivesProgressInfo.MapDriveState.BeforeMap));
                }

                if (drive is DriveMapping) {
                    DriveMapping map = (DriveMapping)drive;
                    MappingActionType mappingAction = map.MappingActionType;

                    switch (mappingAction) {

                        case MappingActionType.Map: {
                            MakeDrive(keepExisting, currentDrives, newDrives, drive);
                            break;
                        }
                        case MappingActionType.Unmap: {
                            map.Unmake(true);
                            break;
                        }
                        case MappingActionType.Skip: {
                            break;
                        }
                    }
                } else {
                    MakeDrive(keepExisting, currentDrives, newDrives, drive);
                }

                if (mapDrivesProgressCallback != null) {
                    mapDrivesProgressCallback(new MapDrivesProgressInfo(drive,MapDrivesProgressInfo.MapDriveState.AfterMap));
                }
            }

            // Cleanup runs after all requested drives are processed and only when existing
            // mappings are not to be kept.
            if (!keepExisting && currentDrives != null) {
                // Remove all old drive maps
                foreach (VirtualDrive drive in currentDrives.Where(d => d != null)) {
                    // The lookup is by letter in the full requested list, so a letter whose entry
                    // is marked Unmap or Skip also counts as wanted and is not unmapped here.
                    bool wasFound = drives.ContainsDrive(drive.DriveLetter);

                    if (!wasFound)
                        drive.Unmake(true);
                }
            }

            return (newDrives);
        }

        /// <summary>
        /// <para>Checks what the current requests are with the given parameters and makes a drive
        /// if neccessary.</para>
        /// </summary>
        /// <param name="keepExisting">Whether to keep existing mappings.</param>
        /// <param name="currentDrives">The current operational state of the drives in the system.</param>
        /// <param name="result">If a new drive is made it will be added to the list in this parameter</param>
        /// <param name="drive">The drive to check</param>
        private static void MakeDrive(bool keepExisting, VirtualDriveList currentDrives, VirtualDriveList result, VirtualDrive drive) {
            VirtualDrive currentDrive = null;
            if (currentDrives != null) {
                if (currentDrives.ContainsDrive(drive.DriveLetter)) {
                    currentDrive = currentDrives[drive.DriveLetter];
                }
            }

            // With keepExisting false, an existing mapping on the same letter is replaced only if
            // it differs from the request. An equal mapping is left alone and is not added to the
            // result.
            if (currentDrive != null && !keepExisting) {
                if (!currentDrive.Equals(drive)) {
                    Tracer.TraceInfo("Mapping drive {0} to {1} does not equal current mapping", drive.LocalDevice, drive.TargetPath);
                    currentDrive.Unmake(true);
                    drive.Make();
                    // Only drives actually made are added, so the returned list holds just the new
                    // or changed mappings.
                    result.Add(drive);
                }
            } else {
                // It does not exist or keepExisting is true
                if (currentDrive == null) {
                    drive.Make();
                    result.Add(drive);
                }
            }
        }

        public static void UnmapDrives(VirtualDriveList drives,bool force) {
            VirtualDriveList currentDrives = GetMappedDevices();
            if (currentDrives != null && drives != null) {
                foreach (VirtualDrive d in drives) {
                    VirtualDrive currentDrive = null;
                    if (d != null) {
                        bool wasRemoved = false;
                        // Only letters that are currently mapped are unmapped. The requested drive
                        // object itself is unmade, not the one found in the current list.
                        if (currentDrives.ContainsDrive(d.DriveLetter)) {
                            currentDrive = d;
                            wasRemoved = currentDrives.ContainsDrive(currentDrive.DriveLetter);
                        }

                        if (wasRemoved)
                            currentDrive.Unmake(force);
                    }
                }
            }
        }
        //--------------------------------------------------------------------
        public static string NextFreeDrive() {
            // The search starts at C, so A and B are never offered. It returns null when every
            // letter from C to Z is in use.
            int driveLetterInt = (int)'C';
            bool isNoRootDir;
            string result = null;
            while (driveLetterInt <= (int)'Z') {
                string driveLetterString;
                char driveLetterChar = (char)driveLetterInt;

                driveLetterString = Helper.MakeValidDriveLetter(
                    driveLetterChar.ToString(CultureInfo.InvariantCulture), true);
                // DRIVE_NO_ROOT_DIR means the root path does not exist, which is taken to mean the
                // letter is unused.
                isNoRootDir = GetDriveTypeAPI(driveLetterString) == GetDriveTypeResult.DRIVE_NO_ROOT_DIR;
                if (isNoRootDir) {
                    result = driveLetterString;
                    break;
                }

                driveLetterInt++;
            }

            return (result);
        }
        /// <summary>
        /// Gets all drives mapped to folders
        /// </summary>
        /// <returns>A list of the mapped devices which are drive letters</returns>
        public static VirtualDriveList GetMappedDrives() {
            VirtualDriveList newMappedDriveList = GetMappedDevices();
            // Only devices whose local name is two characters long, such as "X:", count as drives.
            // Connections without a letter are dropped.
            return (new VirtualDriveList(newMappedDriveList.Where(d => {
               if (d != null && d.LocalDevice != null) {
                    return (d.LocalDevice.Length == 2);
                }
                else {
                    return (false);
                }
            })));
        }

        private static IEnumerable<DriveMapping> GetMappedDrivesFromRegistry() {
            // retrieve all drives mapped to folders
            List<DriveMapping> result = new List<DriveMapping>();

            try {
                List<string> driveLetters = RegistryOperations.GetSubKeyNames(RegistryHive.CurrentUser, "");
                foreach (string driveLetter in driveLetters) {
                    if (!String.IsNullOrEmpty(driveLetter)) {
                        string targetPath = RegistryOperations.GetString(RegistryHive.CurrentUser, "" + driveLetter, "", "");
                        if (!String.IsNullOrEmpty(targetPath)) {
                            // It is the length of a drive letter
                            if (driveLetter.Length == 1) {
                                if (char.IsLetter(driveLetter,0)) {
                                    result.Add(new DriveMapping(driveLetter,targetPath,DriveMapping.GetFriendlyName(targetPath),DeviceConnectMethod.Fast));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // A failure is handled here, and the mappings collected so far are still returned.
                ExceptionHandler.HandleException(ex);
            }

            return (result);
        }

        public static bool IsDriveSubsted(char driveLetter) {
            return IsDriveSubsted(driveLetter, out _, out _);
        }


        public static bool IsDriveSubsted(char driveLetter, out char realDriveLetter, out string realPath) {
            bool result = false;
            // The out values are set before the query so callers get '\0' and an empty path
            // whenever the drive is not substed or an exception is handled.
            realDriveLetter = '\0';
            realPath = String.Empty;

            // The buffer and the limit passed to the query must stay the same size, 250
            // characters.
            StringBuilder tBuffer = new StringBuilder(250);
            try {
                int nRet = QueryDosDeviceAPI(string.Format("{0}:", driveLetter), tBuffer, 250);
                // A return of 0 means the query failed. Only a trace is written; the method goes
                // on and returns false because the buffer stays empty.
                if (nRet == 0) {
                    Tracer.TraceError("Cannot check if the drive '{0}' is substed", driveLetter);
                }

                string path = tBuffer.ToString();
                // Substituted drives report a target with the "\??\" prefix. Anything else,
                // including the empty buffer left by a failed query, is not treated as substed.
                if (path.StartsWith(@"\??\")) {
                    // This strips the four-character prefix. For example, "\??\C:\data" becomes
                    // "C:\data", and the real drive letter is then 'C'.
                    realPath = path.Remove(0, 4);
                    result = true;

                    // check the end of the real path and add a backslash char when it matches
                    bool endsWithBackSlash = realPath.EndsWith(@"\");
                    if (endsWithBackSlash) {
                        realPath = realPath + @"\";
                    }

                    // A target that still starts with the prefix after stripping is reduced to a
                    // single leading backslash. Such a target has no drive letter, so '\\' is
                    // reported in its place.
                    if (realPath.StartsWith(@"\??\")) {
                        realPath = realPath.Replace(@"\??\", @"\");
                        realDriveLetter = '\\';
                    } else {
                        realDriveLetter = realPath[0];
                    }
                }
            }
            catch (Exception ex) {
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }

        //MISCELANEOUS-------------------------------------------------------
        /// <summary>
        /// Returns the amount of available disk space at the given path on a disk
        /// </summary>
        /// <param name="path">A path to a fixed harddrive which to check for available disk space</param>
        /// <returns></returns>
        public static string GetAvailableFreeSpaceAsString(string path) {
            string result;
            // DriveInfo takes the drive from the start of the path, so any path on the drive gives
            // that drive's free space.
            DriveInfo driveInfo = new DriveInfo(path);
            result = driveInfo.AvailableFreeSpace.FormatMemoryBytesString();
            return (result);
        }
        //--------------------------------------------------------------------
        /// <summary>
        /// Formats a long amount of memory bytes as bytes, kilobytes, megabytes or gigabytes
        /// </summary>
        /// <param name="numberOfBytes"></param>
        /// <returns></returns>
        public static string FormatMemoryBytesString(this long numberOfBytes) {
            string result;
            // The sign is kept and only the magnitude picks the unit, so negative sizes get the
            // same unit as positive ones. For example, 5,000 gives "4KB", 500 gives "500B" and
            // 3,145,728 gives "3MB".
            long lng = Math.Abs(numberOfBytes);
            if (lng >= 1048576L) {
                // We should attempt to display the size as megabytes
                numberOfBytes /= 1048576L;
                lng = Math.Abs(numberOfBytes);
                if (lng >= 1024L) {   // If size is greater equal than 1024 megabytes divide once more
                    result = String.Format("{0:N0}GB", numberOfBytes / 1024L);
                } else {    // Not greater return just the number of megabytes
                    result = String.Format("{0:N0}MB", numberOfBytes);
                }
            } else {    // We should display it as kilobytes. If it is less display as bytes
                // Below 1,048,576 bytes the value is still in bytes, so it is shown as truncated
                // kilobytes or as plain bytes.
                lng = Math.Abs(numberOfBytes);
                if (lng >= 1024L) {
                    result = String.Format("{0:N0}KB", numberOfBytes / 1024L);
                } else {
                    result = String.Format("{0:N0}B", numberOfBytes);
                }
            }

            return (result);
        }

        /// <summary>
        /// Gets a list of drive substitutions. A drive substitution consists of a drive letter and a path which the drive letter points to.
        /// </summary>
        /// <returns></returns>
        private static IEnumerable<DriveSubstitute> GetSubstDrives() {
            List<DriveSubstitute> result = new List<DriveSubstitute>();
            try {
                foreach (string drive in Directory.GetLogicalDrives()) {
                    string realPath;
                    char realDriveLetter;
                    // This turns a root such as "C:\" into "C:", so its first character is the
                    // letter.
                    string driveLetter = drive.Replace(@"\", "");
                    if (IsDriveSubsted(driveLetter[0],out realDriveLetter,out realPath)) {
                        result.Add(new DriveSubstitute(driveLetter.Substring(0, 1),realPath));
                    }
                }
            }
            catch (Exception ex) {
                // If any drive check throws, the remaining drives are not checked, and the
                // substitutes found so far are returned.
                ExceptionHandler.HandleException(ex);
            }

            return (result);
        }

        private static bool IsFastConnected(char driveLetter) {
            return RegistryOperations.GetString(RegistryHive.CurrentUser, string.Format("", driveLetter), "", string.Empty) != string.Empty;
        }

        //Shows up the system windows connection dialog.
        //IMPORTS
        [DllImport("mpr", EntryPoint = "WNetConnectionDialog", SetLastError = true)]
        private static extern int WNetConnectionDialogAPI(IntPtr hWnd, int type);

        //IMPLEMENTATION
        public static void ShowConnectDialog() {
            ShowConnectDialog(IntPtr.Zero);
        }

        //IMPORT
        [DllImport("mpr", EntryPoint = "WNetDisconnectDialog", SetLastError = true)]
        private static extern int WNetDisconnectDialogAPI(IntPtr hWnd, int type);

        //IMPLEMENTATION
        public static void ShowDisconnectDialog() {
            ShowDisconnectDialog(IntPtr.Zero);
        }

        // IMPORT
        [DllImport("shlwapi.dll", EntryPoint = "PathIsNetworkPath", SetLastError = true)]
        private static extern bool PathIsNetworkPathAPI(string localDrive);

        //--------------------------------------------------------------------
        //IMPORT
        [DllImport("kernel32.dll", EntryPoint = "GetDriveType", SetLastError = true)]
        private static extern GetDriveTypeResult GetDriveTypeAPI(string localDrive);
        [DllImport("kernel32.dll", EntryPoint = "QueryDosDevice", SetLastError = true)]
        private static extern int QueryDosDeviceAPI(string lpDeviceName, StringBuilder lpTargetPath, int ucchMax);

        private static readonly List<char> _FixedDrives = new List<char>();
        /// <summary>
        /// This registers the diagnostics category once, before the first use of the class.
        /// </summary>
        static DriveManager() {
            Tracer.AddCategoryAssociation(typeof(DriveManager), @"VDX");
        }

        /// <summary>
        /// Callback for detailed progress while mapping drives
        /// </summary>
        /// <param name="info"></param>
        public delegate void MapDrivesProgress(MapDrivesProgressInfo info);
        public class MapDrivesProgressInfo {
            public MapDrivesProgressInfo(VirtualDrive drive,MapDriveState state) {
                Drive = drive;
                State = state;
            }

            public VirtualDrive Drive {get;private set;}
            public MapDriveState State {get;private set;}

            public enum MapDriveState
            {
                BeforeMap,
                AfterMap
            }
        }
        //--------------------------------------------------------------------
        /// <summary>
        /// Used by GetDriveType.
        /// </summary>
        private enum GetDriveTypeResult {
            /// <summary>
            /// These values are the return codes of the Win32 GetDriveType call, which is why the
            /// P/Invoke can return this enum directly.
            /// </summary>
            DRIVE_ERROR = -1,
            DRIVE_UNKNOWN = 0,
            DRIVE_NO_ROOT_DIR = 1,
            DRIVE_REMOVABLE = 2,
            DRIVE_FIXED = 3,
            DRIVE_REMOTE = 4,
            DRIVE_CDROM = 5,
            DRIVE_RAMDISK = 6,
        }
    }
}
