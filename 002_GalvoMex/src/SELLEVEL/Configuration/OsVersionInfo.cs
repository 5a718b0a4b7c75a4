using System;

namespace SELLEVEL.Configuration
{
    public static class OsVersionInfo
    {
        public static int MajorVersion
        {
            get { return Environment.OSVersion.Version.Major; }
        }

        public static int MinorVersion
        {
            get { return Environment.OSVersion.Version.Minor; }
        }
    }
}
