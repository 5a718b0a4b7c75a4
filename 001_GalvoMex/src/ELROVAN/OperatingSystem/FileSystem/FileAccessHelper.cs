namespace ELROVAN.OperatingSystem.FileSystem
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;

    using Core;

    public static class FileAccessHelper
    {
        /// <summary>
        /// Ensures that each and every user have permission to the application.
        /// </summary>
        /// <param name="file">Path to the application you want to work on.</param>
        public static Boolean AllowEveryOneFullControl(String file)
        {
            Boolean ret = false;

            // The do/while(false) lets each check break out to the single return.
            do
            {
                // A missing file returns false without logging.
                if (false == FileOperations.FileExists(file))
                {
                    break;
                }

                FileSecurity fSecurity;

                try
                {
                    fSecurity = File.GetAccessControl(file);
                    SecurityIdentifier worldSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    FileSystemAccessRule accessRule = new FileSystemAccessRule(worldSid, FileSystemRights.FullControl, AccessControlType.Allow);
                    // AddAccessRule merges the new rule with the existing ones. The rule only
                    // takes effect once SetAccessControl writes it back.
                    fSecurity.AddAccessRule(accessRule);
                    File.SetAccessControl(file, fSecurity);
                    ret = true;
                }
                catch (Exception e)
                {
                    // Any failure is logged, and the method returns false.
                    ExceptionHandler.HandleException(e, "Could not set permissions for file {0}", file);
                }
            }
            while (false);

            return ret;
        }
    }
}
