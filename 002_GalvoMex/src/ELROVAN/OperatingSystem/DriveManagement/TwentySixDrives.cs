using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using GalvoMex;
using GalvoMex.Collections;
using ELROVAN.OperatingSystem.DriveManagement;
using ELROVAN.Logging;

namespace ELROVAN.OperatingSystem.DriveManagement
{
    /// <summary>
    /// A list of a few, alphebetically ordered drives (the letters A-Z)
    /// </summary>
    public partial class TwentySixDrives
    {
        private readonly List<DriveInfo> _drives = new List<DriveInfo>();
        public DriveInfo this[char driveLetter]
        {
            get
            {
                // The letter is not upper-cased here, so a lower-case letter finds nothing and
                // null is returned.
                var retVal = _drives.FirstOrDefault(d => d.DriveLetter == driveLetter);
                return retVal;
            }
        }

        /// <summary>
        /// Constructor. Fill list of drives.
        /// </summary>
        public TwentySixDrives(bool fill)
        {
            if (fill)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Updates the list. Useful if something major has happened, like a loss of connection
        /// </summary>
        public void Refresh()
        {
            _drives.Clear();
            // Mapped drives are read once per refresh and shared by every letter's lookup.
            VirtualDriveList virtList = DriveManager.GetMappedDrives();
            for (char c = 'A'; c <= 'Z'; c++)
            {
                // Get info about drive, add it to list.
                DriveInfo info = GetDriveInfo(c, virtList);
                _drives.Add(info);
            }
        }

        /// <summary>
        /// Refreshes only the given drive(s)
        /// </summary>
        /// <param name="driveletters">A list of drive letters to update, case ignored</param>
        public void Refresh(params char[] driveletters)
        {
            if (driveletters == null || driveletters.Length == 0)
            {
                return;
            }
            // An empty list has no slots to update, so a full refresh of all 26 letters is done
            // instead of adding only the requested drives.
            if (_drives.Count == 0)
            {
                Refresh();
                return;
            }
            VirtualDriveList virtList = DriveManager.GetMappedDrives();
            // Distinct is case-sensitive, so 'c' and 'C' both pass and the same drive is fetched
            // twice; the second result simply overwrites the first.
            foreach (char c in driveletters.Distinct())
            {
                DriveInfo info = GetDriveInfo(c, virtList);
                // DriveInfo upper-cases its letter, so the search compares against the upper-cased
                // input; a lower-case argument therefore replaces the existing entry instead of
                // adding a second one.
                int index = _drives.FindIndex(d => d.DriveLetter == Char.ToUpperInvariant(c));
                if (index >= 0)
                {
                    _drives[index] = info;
                }
                else
                {
                    // A letter outside A-Z has no slot and is appended, so the list can grow past
                    // 26 entries.
                    _drives.Add(info);
                }
            }
        }

        //Make this a list with the references instead of making the subsystem have to carry around the extra references
        public List<DriveInfo> Drives
        {
            get
            {
                try
                {
                    // Reading Drives on an empty list triggers a full refresh, so the result is
                    // never empty after construction with fill set to false.
                    if (_drives.Count == 0)
                    {
                        Refresh();
                    }
                    // Each drive is placed after the drive letters its virtual properties depend
                    // on; a dependency cycle surfaces as InvalidOperationException, which is
                    // logged and rethrown.
                    var sorted = TopologicalSorter.Sort<char>(_drives, false, false);
                    return sorted.Cast<DriveInfo>().ToList();
                }
                catch (InvalidOperationException ioe)
                {
                    Tracer.TraceErrorWithCategory(LogCategory.DriveManagement, "Failed to sort drives!", ioe);
                    throw; 
                }
            }
        }

        /// <summary>
        /// The state of one drive letter: a virtual drive from the list takes its type from what
        /// it is (a mapping is Remote, a substitute UnknownSubst); any other letter gets the type
        /// the system reports for its root, or Unknown when there is no such drive.
        /// </summary>
        public static DriveInfo GetDriveInfo(char driveLetter, VirtualDriveList virtualDrives)
        {
            var info = new DriveInfo(driveLetter);
            var virtualDrive = virtualDrives != null ? virtualDrives[driveLetter] : null;
            if (virtualDrive != null)
            {
                info.VirtualProperties = virtualDrive;
                info.DriveType = virtualDrive is DriveSubstitute ? DriveType.UnknownSubst : DriveType.Remote;
            }
            else
            {
                try
                {
                    switch (new System.IO.DriveInfo(info.DriveLetter + @":\").DriveType)
                    {
                        case System.IO.DriveType.Removable:
                            info.DriveType = DriveType.Removeable;
                            break;
                        case System.IO.DriveType.Fixed:
                            info.DriveType = DriveType.Fixed;
                            break;
                        case System.IO.DriveType.Network:
                            info.DriveType = DriveType.Remote;
                            break;
                        case System.IO.DriveType.CDRom:
                            info.DriveType = DriveType.CdDvd;
                            break;
                        case System.IO.DriveType.Ram:
                            info.DriveType = DriveType.RamDisk;
                            break;
                        default:
                            info.DriveType = DriveType.Unknown;
                            break;
                    }
                }
                catch (ArgumentException)
                {
                    info.DriveType = DriveType.Unknown;
                }
            }
            return info;
        }

        public class DriveInfo : IDependency<char>
        {
            private char _driveLetter;

            public char DriveLetter
            {
                get { return _driveLetter; }
                private set { _driveLetter = Char.ToUpperInvariant(value); }
            }

            public DriveType DriveType { get; set; }

            /// <summary>
            /// Additional Virutal information, for Drives that are not actually directly accessible via the filesystem
            /// </summary>
            public VirtualDrive VirtualProperties { get; set; }


            public DriveInfo(char driveLetter)
            {
                DriveLetter = driveLetter;
            }

            public override string ToString()
            {
                var retVal = String.Format("{0} - {1} - {2}\r\n",
                    DriveLetter, DriveType, (VirtualProperties != null)?VirtualProperties.ToString():String.Empty);
                return retVal;
            }

            #region IDependency<char> Members

            public char ID { get { return DriveLetter; } }

            public bool IdentifiesDependency(char other)
            {
                var retVal = (DriveLetter == other);
                return retVal;
            }

            public IEnumerable<char> Dependencies
            {
                get
                {
                    // Only virtual or mapped drives report dependencies; a plain drive has none.
                    if (VirtualProperties != null)
                    {
                        foreach (char c in VirtualProperties.Dependencies)
                        {
                            yield return c;
                        }
                    }
                }
            }

            #endregion
        }
    }
}
