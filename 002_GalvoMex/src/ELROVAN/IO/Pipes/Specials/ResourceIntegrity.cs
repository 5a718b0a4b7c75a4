using System;
using System.Runtime.InteropServices;

namespace GalvoMex.Security
{
    /// <summary>
    /// Lowers the mandatory integrity label of a kernel object so that low-integrity processes can
    /// open it.
    /// </summary>
    internal static class ResourceIntegrity
    {
        private const string LOW_INTEGRITY_SDDL_SACL = "S:(ML;;NW;;;LW)";
        private const int SDDL_REVISION_1 = 1;
        private const int SE_KERNEL_OBJECT = 6;
        private const uint LABEL_SECURITY_INFORMATION = 0x00000010;
        private const uint ERROR_SUCCESS = 0;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ConvertStringSecurityDescriptorToSecurityDescriptor(string StringSecurityDescriptor, int StringSDRevision, out IntPtr SecurityDescriptor, out uint SecurityDescriptorSize);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool GetSecurityDescriptorSacl(IntPtr pSecurityDescriptor, out bool lpbSaclPresent, out IntPtr pSacl, out bool lpbSaclDefaulted);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern uint SetSecurityInfo(IntPtr handle, int ObjectType, uint SecurityInfo, IntPtr psidOwner, IntPtr psidGroup, IntPtr pDacl, IntPtr pSacl);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LocalFree(IntPtr hMem);

        public static bool AllowLowerIntegrityLevel(IntPtr handle)
        {
            bool ret = false;
            IntPtr securityDescriptor = IntPtr.Zero;

            try
            {
                uint securityDescriptorSize;
                if (ConvertStringSecurityDescriptorToSecurityDescriptor(LOW_INTEGRITY_SDDL_SACL, SDDL_REVISION_1, out securityDescriptor, out securityDescriptorSize))
                {
                    bool saclPresent;
                    bool saclDefaulted;
                    IntPtr sacl;

                    if (GetSecurityDescriptorSacl(securityDescriptor, out saclPresent, out sacl, out saclDefaulted))
                    {
                        ret = SetSecurityInfo(handle, SE_KERNEL_OBJECT, LABEL_SECURITY_INFORMATION, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, sacl) == ERROR_SUCCESS;
                    }
                }
            }
            finally
            {
                if (securityDescriptor != IntPtr.Zero)
                {
                    LocalFree(securityDescriptor);
                }
            }

            return ret;
        }
    }
}
