/*
 * Grants the Windows Everyone group full control over an existing file by adding an allow rule to
 * its access control list. The method returns whether the new list was written. Errors are passed
 * to ExceptionHandler and are not rethrown.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using GalvoMex;
using ELROVAN.OperatingSystem.FileSystem;

namespace ELROVAN.OperatingSystem.FileSystem
{
    public static class FileAccessHelper
    {
        public static bool AllowEveryOneFullControl(string file)
        {
            bool returnValue = false;
            if (FileOperations.FileExists(file) == true && returnValue == false)
            {
                FileSecurity fileSecurity;
                try
                {
                    fileSecurity = File.GetAccessControl(file);
                    // WorldSid is the well-known SID for Everyone; the domain argument is null
                    // because this SID is not tied to a domain.
                    SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    FileSystemAccessRule rule = new FileSystemAccessRule(everyone, FileSystemRights.FullControl, AccessControlType.Allow);
                    // The rule is merged into the file's existing rules without removing any, and
                    // it lives only in memory until SetAccessControl writes it back.
                    fileSecurity.AddAccessRule(rule);
                    File.SetAccessControl(file, fileSecurity);
                    // This line is reached only if SetAccessControl returned without throwing, so
                    // true means the changed list was written.
                    returnValue = true;
                }
                catch (Exception e)
                {
                    // Any failure, such as lacking permission to change the file's security, is
                    // reported with the path, and false is returned.
                    ExceptionHandler.HandleException(e, "AllowEveryOneFullControl failed for {0}", file);
                }
            } 

            return returnValue;
        }
    }
}
