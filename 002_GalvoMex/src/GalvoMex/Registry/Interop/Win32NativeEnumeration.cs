using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.ComponentModel;
using System.Text;

namespace GalvoMex.Registry.Interop
{
    static partial class Win32Native
    {
        internal enum Win32ErrorCode
        {
            SystemFileNotFoundError = 2
        }

        public static RegKeyInfo RegQueryKeyInfo(SafeRegistryHandle hkey)
        {
            int subKeys = 0;
            int values = 0;
            int result = RegQueryInfoKey(hkey, null, null, System.IntPtr.Zero, ref subKeys, null, null, ref values, null, null, null, null);
            if (result != ERROR_SUCCESS)
            {
                throw new Win32Exception(result);
            }
            return new RegKeyInfo(subKeys, values);
        }

        public static RegistryValueKind RegQueryValueKind(SafeRegistryHandle hkey, string valueName)
        {
            int type = 0;
            int size = 0;
            int result = RegQueryValueEx(hkey, valueName, null, ref type, (byte[])null, ref size);
            if (result != ERROR_SUCCESS)
            {
                throw new Win32Exception(result);
            }
            return (RegistryValueKind)type;
        }

        public static bool RegValueExists(SafeRegistryHandle hkey, string valueName)
        {
            int type = 0;
            int size = 0;
            return RegQueryValueEx(hkey, valueName, null, ref type, (byte[])null, ref size) == ERROR_SUCCESS;
        }

        public static int RegEnumValueName(SafeRegistryHandle hkey, uint index, out string name)
        {
            StringBuilder nameBuffer = new StringBuilder(260);
            int result;
            do
            {
                int namelength = nameBuffer.Capacity;
                result = RegEnumValue(hkey, (int)index, nameBuffer, ref namelength, System.IntPtr.Zero, System.IntPtr.Zero, System.IntPtr.Zero, System.IntPtr.Zero);
                if (result == ERROR_MORE_DATA)
                {
                    nameBuffer = new StringBuilder(namelength + 1);
                }
            }
            while (result == ERROR_MORE_DATA);

            name = result == ERROR_SUCCESS ? nameBuffer.ToString() : null;
            return result;
        }

        public static int RegEnumValue(SafeRegistryHandle hkey, uint index, bool doNotExpand, bool isPerfData, out string name, out object value, out RegistryValueKind valueKind)
        {
            value = null;
            valueKind = RegistryValueKind.Unknown;
            int result = RegEnumValueName(hkey, index, out name);
            if (result == ERROR_SUCCESS)
            {
                value = RegQueryValue(hkey, name, null, doNotExpand, isPerfData, out valueKind);
            }
            return result;
        }
    }

    internal static class Sr
    {
        internal const string ArgumentNull_ArrayValue = "Found a null value within an array.";

        internal static string GetString(string name)
        {
            return name;
        }
    }
}
