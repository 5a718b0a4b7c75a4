using System;

namespace ELROVAN.OperatingSystem.DriveManagement
{
    /// <summary>
    /// A DriveMapping defines a  UNC path (network share) to drive letter mapping.
    /// </summary>
    public partial class DriveMapping
    {
        /// <summary>
        /// The UNC path to map. The path should not have a trailing slash.
        /// </summary>
        public string UNCPath{get;set;}
        /// <summary>
        /// The username to use for authentication against a network share.
        /// </summary>
        public string UserName{get;set;}
        /// <summary>
        /// The plain text password to use for authentication against a network share.
        /// </summary>
        public string Password{get;set;}
}

}
