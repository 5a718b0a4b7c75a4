using System.ComponentModel;
using Microsoft.Win32;

namespace GalvoMex
{
    public static partial class RegistryOperations
    {
        public static string ConstructUniqueID(RegistryHive hive, RegistryView view, string key)
        {
            return string.Format(@"[{0}]{1}", view, ConstructFullRegKey(hive, (key ?? string.Empty).Trim('\\'))).ToUpperInvariant();
        }

        private static void CloseRegistryKey(ref RegistryKey registryKey)
        {
            if (registryKey != null)
            {
                registryKey.Close();
                registryKey = null;
            }
        }

        private static partial class NativeMethods
        {
            internal static RegKeyInfo QueryKeyInfo(RegistryKey registryKey)
            {
                int subKeys = 0;
                int values = 0;
                int result = RegQueryInfoKey(registryKey.Handle, null, null, System.IntPtr.Zero, ref subKeys, null, null, ref values, null, null, null, null);
                if (result != 0)
                {
                    throw new Win32Exception(result);
                }
                return new RegKeyInfo(subKeys, values);
            }
        }
    }
}
