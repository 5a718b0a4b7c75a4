namespace ELROVAN.OperatingSystem.USBSupport
{
    using System;

    #region DriveDetectorEventArgs class

    /// <summary>
    /// Drive detector event arguments class
    /// </summary>
    public class DriveDetectorEventArgs : EventArgs
    {
        /// <summary>The drive</summary>
        public string Drive;

        /// <summary>
        /// Initializes a new instance of the <see cref="DriveDetectorEventArgs" /> class.
        /// </summary>
        public DriveDetectorEventArgs()
        {
            // Starts as an empty string rather than null, so handlers can read Drive before it has
            // been assigned.
            this.Drive = "";
        }
    }
    #endregion
}
