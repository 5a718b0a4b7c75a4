using System;
using System.Collections.Generic;
using GalvoMex;

namespace ELROVAN.OperatingSystem.DriveManagement
{
    /// <summary>
    /// A drive letter that is made by the system from another location: a network share or a
    /// substituted folder.
    /// </summary>
    public abstract class VirtualDrive
    {
        protected VirtualDrive(string localDevice, string targetPath)
        {
            LocalDevice = localDevice != null ? Helper.MakeValidDriveLetter(localDevice, true) : null;
            TargetPath = targetPath;
        }

        /// <summary>
        /// The local name, such as "H:".
        /// </summary>
        public string LocalDevice { get; set; }

        /// <summary>
        /// The location the drive points at: a UNC path or a local folder.
        /// </summary>
        public string TargetPath { get; set; }

        public DeviceConnectMethod ConnectMethod { get; set; }

        /// <summary>
        /// The upper-case letter of LocalDevice, or '\0' when there is none.
        /// </summary>
        public char DriveLetter
        {
            get { return string.IsNullOrEmpty(LocalDevice) ? '\0' : char.ToUpperInvariant(LocalDevice[0]); }
        }

        /// <summary>
        /// The drive letters that must exist before this drive can be made: the drive of a local
        /// target path.
        /// </summary>
        public virtual IEnumerable<char> Dependencies
        {
            get
            {
                if (!string.IsNullOrEmpty(TargetPath) && TargetPath.Length >= 2 && TargetPath[1] == ':' && char.IsLetter(TargetPath[0]))
                {
                    yield return char.ToUpperInvariant(TargetPath[0]);
                }
            }
        }

        public abstract Result TryMake();

        public abstract Result TryUnMake(bool force);

        /// <summary>
        /// Makes the drive; throws when that fails.
        /// </summary>
        public Result Make()
        {
            return ThrowIfFailed(TryMake());
        }

        /// <summary>
        /// Removes the drive; throws when that fails.
        /// </summary>
        public Result Unmake(bool force)
        {
            return ThrowIfFailed(TryUnMake(force));
        }

        internal static Result ThrowIfFailed(Result result)
        {
            if (!result)
            {
                var failed = result as FailedResult;
                throw new InvalidOperationException(result.Error, failed != null ? failed.Exception : null);
            }
            return result;
        }
    }
}
