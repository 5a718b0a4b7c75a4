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
                return GalvoMex.Registry.Interop.Win32Native.RegQueryKeyInfo(registryKey.Handle);
            }
        }
    }
}
