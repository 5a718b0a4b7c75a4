/*
 * Wraps advapi32 registry calls in managed methods that open or create keys, read, write and
 * delete values, delete keys, and list names. The opening methods build a handle for the hive from
 * a RegistryLocation, combine access rights with the chosen view, and return an open key handle
 * that the other methods take as their first argument. Reads first ask the native call for a
 * value's type and byte size, then pass both to a private reader that sizes a buffer and converts
 * the bytes by kind. Native error codes become Win32Exception, while value reads outside
 * performance keys fall back to the caller's default instead.
 */
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace GalvoMex.Registry.Interop
{
    static partial class Win32Native
    {
        #region Enums

        const int KEY_READ = 0x20019;

        const int KEY_WRITE = 0x20006;

        /// <summary>
        /// Union of the read and write masks, used whenever a key is opened for writing so the same
        /// handle can also be read.
        /// </summary>
        const int KEY_READWRITE = 0x20006 | 0x20019;

        const int ERROR_MORE_DATA = 0xea;

        internal const int ERROR_NO_MORE_ITEMS = 0x103;

        internal const int ERROR_SUCCESS = 0;

        /// <summary>
        /// RegistryValueKind has no member for this native type, so the number is cast in to let
        /// the reader's switch treat such values as raw bytes.
        /// </summary>
        const RegistryValueKind REG_DWORD_BIG_ENDIAN = (RegistryValueKind)5;

        #endregion

        #region P/Invoke methods

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegOpenKeyEx(SafeRegistryHandle hKey, [MarshalAs(UnmanagedType.LPTStr)] string lpSubKey, Int32 ulOptions, int samDesired, out SafeRegistryHandle hkResult);

        /// <summary>
        /// The RegQueryValueEx overloads differ only in the data parameter, so one native function
        /// can fill a byte array, a char array or a single integer in place; passing a null byte
        /// array with a zero size asks only for the type and required size.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegQueryValueEx(SafeRegistryHandle hKey, string lpValueName, int[] lpReserved, ref int lpType, [Out] byte[] lpData, ref int lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegQueryValueEx(SafeRegistryHandle hKey, string lpValueName, int[] lpReserved, ref int lpType, ref Int64 lpData, ref int lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegQueryValueEx(SafeRegistryHandle hKey, string lpValueName, int[] lpReserved, ref int lpType, ref UInt64 lpData, ref int lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegQueryValueEx(SafeRegistryHandle hKey, string lpValueName, int[] lpReserved, ref int lpType, [Out] Char[] lpData, ref int lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegQueryValueEx(SafeRegistryHandle hKey, string lpValueName, int[] lpReserved, ref int lpType, ref int lpData, ref int lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegQueryValueEx(SafeRegistryHandle hKey, string lpValueName, int[] lpReserved, ref int lpType, ref UInt32 lpData, ref int lpcbData);

        /// <summary>
        /// The security attributes argument is a class, so passing null sends a null pointer and
        /// the key gets default security.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegCreateKeyEx(SafeRegistryHandle hKey, string lpSubKey, int reserved, string lpClass, int dwOptions, int samDesired, SECURITY_ATTRIBUTES lpSecurityAttributes, out SafeRegistryHandle hkResult, out int lpdwDisposition);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegSetValueEx(SafeRegistryHandle hKey, string lpValueName, Int32 reserved, RegistryValueKind dwType, string lpData, int cbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegSetValueEx(SafeRegistryHandle hKey, string lpValueName, Int32 reserved, RegistryValueKind dwType, ref Int32 lpData, int cbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegSetValueEx(SafeRegistryHandle hKey, string lpValueName, Int32 reserved, RegistryValueKind dwType, ref UInt32 lpData, int cbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegSetValueEx(SafeRegistryHandle hKey, string lpValueName, Int32 reserved, RegistryValueKind dwType, ref Int64 lpData, int cbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegSetValueEx(SafeRegistryHandle hKey, string lpValueName, Int32 reserved, RegistryValueKind dwType, ref UInt64 lpData, int cbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegSetValueEx(SafeRegistryHandle hKey, string lpValueName, Int32 reserved, RegistryValueKind dwType, byte[] lpData, int cbData);

        /// <summary>
        /// The view is passed where the native call expects an access mask, which is how the 32- or
        /// 64-bit view is chosen for the deletion.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegDeleteKeyEx(SafeRegistryHandle hKey, string lpSubKey, RegistryView samDesired, int reserved);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegDeleteKey(SafeRegistryHandle hKey, string lpSubKey);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegDeleteValue(SafeRegistryHandle hKey, string lpValueName);

        /// <summary>
        /// Only the subkey and value counts are passed by reference; the other out parameters are
        /// arrays so callers can pass null for fields they do not need.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegQueryInfoKey(SafeRegistryHandle hKey, [Out] StringBuilder lpClass, int[] lpcbClass, IntPtr lpReserved, ref int lpcSubKeys, int[] lpcbMaxSubKeyLen, int[] lpcbMaxClassLen, ref int lpcValues, int[] lpcbMaxValueNameLen, int[] lpcbMaxValueLen, int[] lpcbSecurityDescriptor, int[] lpftLastWriteTime);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegEnumKeyEx(SafeRegistryHandle hKey, int dwIndex, StringBuilder lpName, ref int lpcbName, int[] lpReserved, [Out] StringBuilder lpClass, int[] lpcbClass, long[] lpftLastWriteTime);

        /// <summary>
        /// This overload passes zero pointers for type and data so only the value name is fetched;
        /// the next one also returns the type and data size.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegEnumValue(SafeRegistryHandle hKey, int dwIndex, StringBuilder lpValueName, ref int lpcValueName, IntPtr lpReserved, IntPtr lpType, IntPtr lpData, IntPtr lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        static extern int RegEnumValue(SafeRegistryHandle hKey, int dwIndex, StringBuilder lpValueName, ref int lpcValueName, IntPtr lpReserved, ref RegistryValueKind lpType, IntPtr lpData, ref int lpcbData);

        #endregion

        #region OpenRegKey

        /// <summary>
        /// Opens or creates the key for read and write access. The caller owns and must dispose the
        /// returned handle.
        /// </summary>
        public static SafeRegistryHandle OpenRegKeyWrite(RegistryLocation registryLocation, bool createIfNotExists, bool createVolatile, bool isPerfData)
        {
            int hr;
            SafeRegistryHandle result;
            // Casting the hive through int keeps it sign-extended when it becomes a pointer-sized
            // handle. isPerfData is passed as the ownsHandle flag, so leaving the using block
            // releases the hive handle only when it is true.
            using (SafeRegistryHandle parentKeyHandle = new SafeRegistryHandle((IntPtr)(int)registryLocation.Hive, isPerfData))
            {
                RegistryView view = registryLocation.View;
                string key = registryLocation.Key;

                // OR-ing the view into the access mask selects the 32- or 64-bit registry view;
                // the default view adds no bits.
                int samDesired = KEY_READWRITE | (int)view;

                // A volatile key is created only when createIfNotExists is true; opening an
                // existing key ignores this option.
                RegistryOptions options = createVolatile ? RegistryOptions.Volatile : RegistryOptions.None;

                // The disposition that reports whether the key was created or already existed is
                // received and discarded.
                hr = createIfNotExists
                    ? RegCreateKeyEx(parentKeyHandle, key, 0, null, (int)options, samDesired, null, out result, out int creationResult)
                    : RegOpenKeyEx(parentKeyHandle, key, 0, samDesired, out result);
                // Both checks are needed: a zero code with an invalid handle still throws, with
                // the Win32Exception built from that zero code.
                if ((hr != 0) || result.IsInvalid)
                {
                    throw new Win32Exception(hr);
                }
            }

            return result;
        }

        public static SafeRegistryHandle OpenRegKey(RegistryLocation registryLocation, bool writable, bool isPerfData)
        {
            int hr;
            IntPtr parentKeyHandleValue = (IntPtr)(int)registryLocation.Hive;
            RegistryView view = registryLocation.View;
            string key = registryLocation.Key;
            // Read-only callers get only KEY_READ, so later writes through this handle are refused
            // by the system.
            int samDesired = (writable ? KEY_READWRITE : KEY_READ) | (int)view;

            using (SafeRegistryHandle parentKeyHandle = new SafeRegistryHandle(parentKeyHandleValue, isPerfData))
            {
                hr = RegOpenKeyEx(parentKeyHandle, key, 0, samDesired, out SafeRegistryHandle result);
                if ((hr != 0) || result.IsInvalid)
                {
                    throw new Win32Exception(hr);
                }

                return result;
            }
        }

        #endregion

        #region RegQueryValue

        /// <summary>
        /// Returns the value converted by its kind, or defaultValue when the value cannot be read,
        /// and always reports the native type in valueKind. The first native call passes no buffer,
        /// so it only learns the type and the byte size the data needs.
        /// </summary>
        public static object RegQueryValue(SafeRegistryHandle hkey, string name, object defaultValue, bool doNotExpand, bool isPerfDataKey, out RegistryValueKind valueKind)
        {
            object value;

            int type = 0;
            int datasize = 0;
            int result = RegQueryValueEx(hkey, name, null, ref type, (byte[])null, ref datasize);

            valueKind = (RegistryValueKind)type;

            // Success on a size-only query means the size is known, so the typed reader can
            // allocate exactly.
            if (result == 0)
            {
                value = RegQueryValue(hkey, name, valueKind, datasize, defaultValue, doNotExpand);
            }
            else if (isPerfDataKey)
            {
                int bufferSize = 65000;
                datasize = bufferSize;

                byte[] blob = new byte[bufferSize];
                // Each ERROR_MORE_DATA doubles the buffer: 65000, 130000, 260000 and so on. Once
                // it passes half of int.MaxValue it jumps straight to int.MaxValue, and a further
                // ERROR_MORE_DATA at that size throws.
                while (ERROR_MORE_DATA == (result = RegQueryValueEx(hkey, name, null, ref type, blob, ref datasize)))
                {
                    if (bufferSize == int.MaxValue)
                    {
                        throw new Win32Exception(result);
                    }
                    else if (bufferSize > (Int32.MaxValue / 2))
                    {
                        bufferSize = Int32.MaxValue;
                    }
                    else
                    {
                        bufferSize *= 2;
                    }

                    datasize = bufferSize;
                    blob = new byte[bufferSize];
                }

                if (result != 0)
                {
                    throw new Win32Exception(result);
                }

                // The whole allocated buffer is returned as raw bytes without conversion by kind;
                // datasize holds the number of bytes the call filled.
                value = blob;
            }
            else if (result != ERROR_MORE_DATA)
            {
                value = defaultValue;
            }
            else
            {
                // ERROR_MORE_DATA on the size query still reports the needed size, so the value is
                // read the same way as on success.
                value = RegQueryValue(hkey, name, valueKind, datasize, defaultValue, doNotExpand);
            }
            return value;
        }

        /// <summary>
        /// Allocates a buffer of the reported size, reads the value again and converts it according
        /// to valueKind. result starts as defaultValue, so a failed native read or an unhandled
        /// kind returns the default unchanged.
        /// </summary>
        static object RegQueryValue(SafeRegistryHandle hkey, string name, RegistryValueKind valueKind, int requiredBufferSize, object defaultValue, bool doNotExpand)
        {
            if (requiredBufferSize < 0)
            {
                requiredBufferSize = 0;
            }

            object result = defaultValue;

            int type = 0;

            byte[] blob;
            char[] blob_string;
            switch (valueKind)
            {
                case RegistryValueKind.Unknown:
                case RegistryValueKind.Binary:
                case REG_DWORD_BIG_ENDIAN:
                    // Unknown, binary and big-endian DWORD values are returned as the raw byte
                    // array with no byte reordering.
                    blob = new byte[requiredBufferSize];
                    int errorCode = RegQueryValueEx(hkey, name, null, ref type, blob, ref requiredBufferSize);
                    if (errorCode == 0)
                    {
                        result = blob;
                    }
                    break;

                case RegistryValueKind.ExpandString:
                case RegistryValueKind.String:
                    // Sizes are in bytes but the buffer holds UTF-16 chars, so an odd size is
                    // rounded up; for example 7 bytes becomes 8 bytes, which is 4 chars.
                    if (requiredBufferSize % 2 == 1)
                    {
                        requiredBufferSize++;
                    }
                    blob_string = new char[requiredBufferSize / 2];

                    errorCode = RegQueryValueEx(hkey, name, null, ref type, blob_string, ref requiredBufferSize);
                    if (errorCode == 0)
                    {
                        // Only one trailing null char is dropped, so data ending in two nulls
                        // keeps one in the returned string.
                        if (blob_string.Length > 0 && blob_string[blob_string.Length - 1] == (char)0)
                        {
                            result = new string(blob_string, 0, blob_string.Length - 1);
                        }
                        else
                        {
                            result = new string(blob_string);
                        }

                        // Expansion replaces %NAME% references with the current process's
                        // environment values; doNotExpand returns the stored text as written.
                        bool expand = doNotExpand == false && valueKind == RegistryValueKind.ExpandString;
                        if (expand)
                        {
                            result = Environment.ExpandEnvironmentVariables((string)result);
                        }
                    }
                    break;

                case RegistryValueKind.DWord:
                case RegistryValueKind.QWord:
                    const int DWORDSIZE = 4;
                    const int QWORDSIZE = 8;

                    // The branch is chosen by the reported size rather than the kind: up to 4
                    // bytes is read as a 32-bit integer, 5 to 8 bytes as 64-bit, and anything
                    // larger as raw bytes.
                    bool exceedsDWORD = requiredBufferSize > DWORDSIZE;
                    if (exceedsDWORD)
                    {
                        bool exceedsQWORD = requiredBufferSize > QWORDSIZE;
                        if (exceedsQWORD)
                        {
                            blob = new byte[requiredBufferSize];
                            errorCode = RegQueryValueEx(hkey, name, null, ref type, blob, ref requiredBufferSize);
                            if (errorCode == 0)
                            {
                                result = blob;
                            }
                        }
                        else if (defaultValue is long || defaultValue is Int32)
                        {   // caller wants Int64
                            Int64 data_int64 = 0;

                            errorCode = RegQueryValueEx(hkey, name, null, ref type, ref data_int64, ref requiredBufferSize);
                            if (errorCode == 0)
                            {
                                result = data_int64;
                            }
                        }
                        else
                        {   // caller wants UInt64
                            UInt64 data_uint64 = 0;

                            errorCode = RegQueryValueEx(hkey, name, null, ref type, ref data_uint64, ref requiredBufferSize);
                            if (errorCode == 0)
                            {
                                result = data_uint64;
                            }
                        }
                    }
                    else
                    {
                        // For example, a 4-byte DWORD read with a null default comes back as
                        // UInt32, while an int default such as 0 gives Int32.
                        if ((defaultValue is Int32) || (defaultValue is long))
                        {   // caller wants Int32, dword is native format
                            Int32 data_int32 = 0;

                            errorCode = RegQueryValueEx(hkey, name, null, ref type, ref data_int32, ref requiredBufferSize);
                            if (errorCode == 0)
                            {
                                result = data_int32;
                            }
                        }
                        else
                        {   // caller wants UInt32, dword is native format
                            UInt32 data_uint32 = 0;

                            errorCode = RegQueryValueEx(hkey, name, null, ref type, ref data_uint32, ref requiredBufferSize);
                            if (errorCode == 0)
                            {
                                result = data_uint32;
                            }
                        }
                    }

                    break;

                case RegistryValueKind.MultiString:
                    List<string> sb;

                    if (requiredBufferSize % 2 == 1)
                    {
                        requiredBufferSize++;
                    }
                    blob_string = new char[requiredBufferSize / 2];

                    errorCode = RegQueryValueEx(hkey, name, null, ref type, blob_string, ref requiredBufferSize);
                    if (errorCode == 0)
                    {
                        // A missing final terminator is added so the split loop below always finds
                        // a null after the last string.
                        if (blob_string.Length > 0 && blob_string[blob_string.Length - 1] != (char)0)
                        {
                            char[] tempBuffer = new char[blob_string.Length + 1];
                            Array.Copy(blob_string, tempBuffer, blob_string.Length);
                            tempBuffer[tempBuffer.Length - 1] = '\0';
                            blob_string = tempBuffer;
                        }

                        sb = new List<string>();
                        int lastPosition = 0;
                        int blob_string_length = blob_string.Length;
                        // Splits the chars at each null. Tracing a\0\0b\0\0 gives "a", then an
                        // empty string for the null at index 2, then "b", and the null at the last
                        // index is skipped, so the result is {"a", "", "b"}.
                        while ((errorCode == 0) && (lastPosition < blob_string_length))
                        {
                            int nullTerminatorPos = lastPosition;
                            const char NullTerm = '\0';
                            while (nullTerminatorPos < blob_string_length && blob_string[nullTerminatorPos] != NullTerm)
                            {
                                nullTerminatorPos++;
                            }

                            if (nullTerminatorPos < blob_string_length)
                            {
                                int substringLength = nullTerminatorPos - lastPosition;
                                if (substringLength > 0)
                                {
                                    // normal, non-empty string
                                    sb.Add(new string(blob_string, lastPosition, substringLength));
                                }
                                else if (nullTerminatorPos != (blob_string_length - 1))
                                {
                                    sb.Add(string.Empty);
                                }
                                else
                                {
                                    // Avoid adding empty string at the end, for example in 'a\0b\0\0'
                                }
                            }
                            else
                            {
                                // If str is not null terminated, ignore the final partial string
                                sb.Add(new string(blob_string, lastPosition, blob_string_length - lastPosition));
                            }

                            // Moving one past the terminator starts the next string; after the
                            // last null this reaches the array length and ends the loop.
                            lastPosition = nullTerminatorPos + 1;
                        }

                        result = new string[sb.Count];
                        sb.CopyTo((string[])result, 0);
                    }
                    break;

                default:
                    break;
            }

            return result;
        }

        #endregion

        #region SetValue

        /// <summary>
        /// Writes value under valueName with the given kind, casting or converting value to the
        /// native layout that kind needs. A wrong runtime type for the byte array or string array
        /// cases throws InvalidCastException before any native call.
        /// </summary>
        public static void SetValue(SafeRegistryHandle hkey, string valueName, object value, RegistryValueKind valueKind)
        {
            int errorCode;
            switch (valueKind)
            {
                case RegistryValueKind.None:
                case RegistryValueKind.Binary:
                    byte[] data = (byte[])value;
                    // None has no native type code of its own, so it is written as Unknown, whose
                    // value is 0.
                    errorCode = RegSetValueEx(hkey, valueName, 0, (valueKind == RegistryValueKind.None ? RegistryValueKind.Unknown : RegistryValueKind.Binary), data, data.Length);
                    break;

                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString:
                    string stringToWrite = value.ToString();
                    // The byte count covers the UTF-16 text plus a 2-byte terminator; for example
                    // "abc" gives 3 * 2 + 2 = 8 bytes.
                    errorCode = RegSetValueEx(hkey, valueName, 0, valueKind, stringToWrite, stringToWrite.Length * 2 + 2);
                    break;

                case RegistryValueKind.MultiString:
                    // The array is cloned so the lengths measured here match the strings written
                    // below even if the caller changes its array meanwhile.
                    string[] stringsToWrite = (string[])(((string[])value).Clone());

                    int dataLength = 0;
                    for (int i = 0; i < stringsToWrite.Length; i++)
                    {
                        // A null element throws before anything is written, so a partial value is
                        // never stored.
                        if (stringsToWrite[i] == null)
                        {
                            throw new ArgumentNullException("value", Sr.GetString(Sr.ArgumentNull_ArrayValue));
                        }

                        // Each string takes its UTF-16 bytes plus a 2-byte null, and the extra 2
                        // bytes below end the list; {"ab", "c"} gives 6 + 4 + 2 = 12 bytes.
                        dataLength += ((stringsToWrite[i].Length + 1) * 2);
                    }

                    dataLength += 2;
                    byte[] dataToWrite = new byte[dataLength];

                    // The stream wraps the fixed array, so the bytes written must match dataLength
                    // exactly.
                    using (MemoryStream stream = new MemoryStream(dataToWrite))
                    {
                        using (BinaryWriter bw = new BinaryWriter(stream))
                        {
                            foreach (string item in stringsToWrite)
                            {
                                bw.Write(Encoding.Unicode.GetBytes(item));
                                bw.Write((short)0);
                            }

                            // This second null ends the whole list after the null that ends the
                            // last string.
                            bw.Write((short)0);
                        }
                    }

                    errorCode = RegSetValueEx(hkey, valueName, 0, RegistryValueKind.MultiString, dataToWrite, dataLength);

                    break;

                case RegistryValueKind.DWord:
                    // A UInt32 is passed unchanged so values above int.MaxValue keep their bits;
                    // other inputs go through Convert.ToInt32.
                    if (value is UInt32)
                    {
                        uint uintData = (uint)value;
                        errorCode = RegSetValueEx(hkey, valueName, 0, RegistryValueKind.DWord, ref uintData, 4);
                    }
                    else
                    {
                        // Convert with the invariant culture accepts numeric strings such as "42"
                        // and throws OverflowException for numbers outside the Int32 range.
                        int intData = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                        errorCode = RegSetValueEx(hkey, valueName, 0, RegistryValueKind.DWord, ref intData, 4);
                    }
                    break;

                case RegistryValueKind.QWord:
                    // The same split as DWord: UInt64 is written as is, and anything else is
                    // converted to a signed 64-bit number.
                    if (value is UInt64)
                    {
                        UInt64 ulongData = (UInt64)value;
                        errorCode = RegSetValueEx(hkey, valueName, 0, RegistryValueKind.QWord, ref ulongData, 8);
                    }
                    else
                    {
                        long longData = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                        errorCode = RegSetValueEx(hkey, valueName, 0, RegistryValueKind.QWord, ref longData, 8);
                    }
                    break;

                default:
                    // Any other kind is written as raw bytes tagged with the given type code, so
                    // value must be a byte array.
                    byte[] data2 = (byte[])value;
                    errorCode = RegSetValueEx(hkey, valueName, 0, valueKind, data2, data2.Length);
                    break;
            }

            if (errorCode != 0)
            {
                throw new Win32Exception(errorCode);
            }
        }

        #endregion

        #region DeleteRegKey

        /// <summary>
        /// Deletes the named subkey of hkey within the given view and throws Win32Exception on any
        /// nonzero code, for example when the key still has subkeys or does not exist.
        /// </summary>
        public static void DeleteRegKey(SafeRegistryHandle hkey, RegistryView view, string name)
        {
            int hr = 0;

            try
            {
                // RegDeleteKeyEx is not supported in Windows XP x64.
                hr = RegDeleteKeyEx(hkey, name, view, 0);
            }
            catch (EntryPointNotFoundException)
            {
                // The fallback call takes no view argument, so on this path the deletion uses the
                // default view.
                hr = RegDeleteKey(hkey, name);
            }

            if (hr != 0)
            {
                throw new Win32Exception(hr);
            }
        }

        #endregion

        #region DeleteRegValue

        public static void DeleteRegValue(SafeRegistryHandle hKey, string valueName)
        {
            // Any nonzero code, such as a missing value, is turned into Win32Exception.
            int hr = RegDeleteValue(hKey, valueName);

            if (hr != 0)
            {
                throw new Win32Exception(hr);
            }
        }

        #endregion

        #region RegQueryValueNames

        /// <summary>
        /// An iterator, so no native call runs until the caller enumerates it, and a failure is
        /// thrown only when enumeration reaches it. Names are fetched by index, starting at 0,
        /// until the system reports no more items.
        /// </summary>
        public static IEnumerable<string> RegQueryValueNames(SafeRegistryHandle hkey)
        {
            int index = 0;
            StringBuilder name = new StringBuilder(260);
            int result;

            do
            {
                int namelength;
                do
                {
                    // namelength is both the buffer capacity passed in and the name length
                    // returned, so it is reset before every attempt.
                    namelength = name.Capacity;
                    result = RegEnumValue(hkey, index,
                        name,
                        ref namelength,
                        IntPtr.Zero,
                        IntPtr.Zero,
                        IntPtr.Zero,
                        IntPtr.Zero);

                    bool retryNextSize = result == ERROR_MORE_DATA;
                    if (retryNextSize)
                    {
                        // A name longer than the buffer gives ERROR_MORE_DATA; the buffer is
                        // rebuilt one char larger than the returned length and the same index is
                        // retried.
                        name = new StringBuilder(namelength + 1);
                    }
                }
                while (result == ERROR_MORE_DATA);

                if (result == 0)
                {
                    yield return name.ToString();
                }

                index++;
            }
            while (result == 0);

            // ERROR_NO_MORE_ITEMS is the normal end of the list; any other code that stopped the
            // loop is thrown.
            if (result != ERROR_NO_MORE_ITEMS)
            {
                throw new Win32Exception(result);
            }
        }

        #endregion

        #region RegQueryValues

        /// <summary>
        /// Lazily yields each value's name, kind and converted data, using the same index and retry
        /// loop as RegQueryValueNames.
        /// </summary>
        public static IEnumerable<RegistryValue> RegQueryValues(SafeRegistryHandle hkey, bool doNotExpandStringValues)
        {
            int index = 0;
            StringBuilder name = new StringBuilder(260);
            int result;

            do
            {
                RegistryValueKind valueKind = RegistryValueKind.Unknown;
                // Reset for each index so the type and size reported by the enumeration belong to
                // the current value.
                int valueSize = 0;
                int namelength;
                do
                {
                    namelength = name.Capacity;
                    result = RegEnumValue(hkey, index,
                                          name,
                                          ref namelength,
                                          IntPtr.Zero,
                                          ref valueKind,
                                          IntPtr.Zero,
                                          ref valueSize);

                    bool retryNextSize = result == ERROR_MORE_DATA;
                    if (retryNextSize)
                    {
                        name = new StringBuilder(namelength + 1);
                    }
                }
                while (result == ERROR_MORE_DATA);

                if (result == 0)
                {
                    string valueName = name.ToString();
                    // A null default means integers come back unsigned and a failed read yields
                    // null, because the reader returns its default on failure.
                    object value = RegQueryValue(hkey, valueName, valueKind, valueSize, null, doNotExpandStringValues);
                    RegistryValue entry = new RegistryValue(valueName, valueKind, value);
                    yield return entry;
                }

                index++;
            }
            while (result == 0);

            if (result != ERROR_NO_MORE_ITEMS)
            {
                throw new Win32Exception(result);
            }
        }

        #endregion

        #region RegQuerySubKeyNames

        public static string[] RegQuerySubKeyNames(SafeRegistryHandle hkey)
        {
            // The count is taken once up front, so the array has exactly that many slots; zero
            // subkeys returns an empty array without calling RegEnumKeyEx.
            int count = RegQueryKeyInfo(hkey).SubKeyCount;

            string[] names = new string[count];

            if (count > 0)
            {
                // One builder is reused for every index, and its length is reset to 256 before
                // each call because the call overwrites it with the name's length.
                StringBuilder name = new StringBuilder(256);
                for (int index = 0; index < count; index++)
                {
                    int namelength = 256;
                    int result = RegEnumKeyEx(hkey, index, name, ref namelength, null, null, null, null);
                    // Any nonzero code throws, including ERROR_NO_MORE_ITEMS when fewer subkeys
                    // remain than were counted.
                    if (result != 0)
                    {
                        throw new Win32Exception(result);
                    }
                    names[index] = name.ToString();
                }
            }

            return names;
        }

        #endregion
    }
}
