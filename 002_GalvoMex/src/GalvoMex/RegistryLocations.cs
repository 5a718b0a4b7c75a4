using Microsoft.Win32;

namespace GalvoMex
{
    public partial class RegistryLocation
    {
        public static RegistryLocation LocalMachine_Software { get; } = new RegistryLocation(RegistryHive.LocalMachine, @"Software");

        public static RegistryLocation LocalMachine_Software_Wow6432Node { get; } = new RegistryLocation(RegistryHive.LocalMachine, @"Software\Wow6432Node");

        public static RegistryLocation CurrentUser { get; } = new RegistryLocation(RegistryHive.CurrentUser, @"Software");
    }
}
