using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ELROVAN.OperatingSystem.DriveManagement
{
    /// <summary>
    /// An ordered list of virtual drives that can be looked up by drive letter.
    /// </summary>
    public class VirtualDriveList : IEnumerable<VirtualDrive>
    {
        private readonly List<VirtualDrive> _drives = new List<VirtualDrive>();

        public VirtualDriveList()
        {
        }

        public VirtualDriveList(IEnumerable<VirtualDrive> drives)
        {
            _drives.AddRange(drives);
        }

        public int Count
        {
            get { return _drives.Count; }
        }

        /// <summary>
        /// The first drive with the given letter (case ignored), or null.
        /// </summary>
        public VirtualDrive this[char driveLetter]
        {
            get { return _drives.FirstOrDefault(d => d != null && d.DriveLetter == char.ToUpperInvariant(driveLetter)); }
        }

        public void Add(VirtualDrive drive)
        {
            _drives.Add(drive);
        }

        public bool ContainsDrive(char driveLetter)
        {
            return this[driveLetter] != null;
        }

        public IEnumerator<VirtualDrive> GetEnumerator()
        {
            return _drives.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
