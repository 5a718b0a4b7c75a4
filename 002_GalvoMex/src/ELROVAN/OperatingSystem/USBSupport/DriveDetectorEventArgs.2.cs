using System;

namespace ELROVAN.OperatingSystem.USBSupport
{
    /// <summary>
    /// Provides data for the <see cref="USBDriveDetector.DeviceArrived"/>
    /// and <see cref="USBDriveDetector.DeviceRemoved"/> events.
    /// </summary>
    /// <see cref="EventArgs" />
    public class DriveDetectorEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the drive letter.
        /// </summary>
        public string Drive { get; set; }
    }
}
