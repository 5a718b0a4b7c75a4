using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using GalvoMex.Registry.Interop;

namespace GalvoMex.Registry
{
    /// <summary>
    /// Provides read-only operations for registry access.
    /// This class acts as a wrapper for the Win32Native class and provides additional functionality for extracting
    /// specific object formats.
    /// </summary>
    internal partial class RegistryKeyReadOperations: IRegistryKeyReadOperations, IDisposable
    {
        protected const int FILE_NOT_FOUND = 0x00000002; // Windows error code when the file or key is not found.
        
        protected readonly bool IsPerfData;
        protected readonly SafeRegistryHandle KeyHandle;

        public RegistryKeyReadOperations(RegistryLocation location) :
            this(location, false)
        { }

        public RegistryLocation RegistryLocation { get; private set; }

        protected RegistryKeyReadOperations(RegistryLocation registryLocation, bool writable, bool createIfNotExists = false, bool createVolatile = false)
        {
            this.RegistryLocation = registryLocation;
            // The PerformanceData hive is flagged once here because every native open and query is
            // told about it.
            IsPerfData = registryLocation.Hive == RegistryHive.PerformanceData;

            try
            {
                // A write open alone does not create the key. Creation happens only when both
                // writable and createIfNotExists are set; otherwise a missing key falls through to
                // the FILE_NOT_FOUND handling below.
                if (writable && createIfNotExists)
                {
                    KeyHandle = Win32Native.OpenRegKeyWrite(registryLocation, createIfNotExists, createVolatile, IsPerfData);
                }
                else
                {
                    KeyHandle = Win32Native.OpenRegKey(registryLocation, writable, IsPerfData);
                }
            }
            catch (Win32Exception ex)
            {
                // Only a missing key or subkey is tolerated. KeyHandle then stays null and IsValid
                // reports false, while any other Win32 error still reaches the caller.
                if (ex.NativeErrorCode != FILE_NOT_FOUND) throw;
                // Ignore errors about SubKeys not existing
            }
        }

        /// <summary>
        ///  Returns <c>True</c> if the registry key was successfully opened.
        ///  Returns <c>False</c> otherwise.
        /// </summary>
        public bool IsValid {
            get
            {
                return KeyHandle != null && !KeyHandle.IsInvalid;
            }
        }

        ~RegistryKeyReadOperations()
        {
            Dispose();
        }

        public bool SubKeyExists(string subKeyName)
        {
            bool isValid = IsValid;
            if (isValid)
            {
                // The child path is the parent key joined to subKeyName with Path.Combine. The
                // child is opened read-only and released before returning.
                var registryLocation = new RegistryLocation(this.RegistryLocation, Path.Combine(this.RegistryLocation.Key, subKeyName));
                using (var registryOperations = new RegistryKeyReadOperations(registryLocation))
                    return registryOperations.IsValid; 
            }
            // Here isValid is false, so a key that failed to open reports no subkeys without
            // trying to open them.
            return isValid;
        }
        
        public RegistryValueKind GetValueKind(string valueName)
        {
            if (!IsValid)
            {
                return RegistryValueKind.Unknown;
            }

            return Win32Native.RegQueryValueKind(KeyHandle, valueName);
        }

        public IEnumerable<string> GetValueNames()
        {
            // Because this is an iterator, the IsValid check runs when enumeration starts, not
            // when the method is called. An invalid key yields an empty sequence.
            if (!IsValid)
            {
                yield break;
            }

            foreach (var valueName in Win32Native.RegQueryValueNames(KeyHandle))
            {
                yield return valueName;
            }
        }

        public IEnumerable<RegistryValue> GetValues(bool doNotExpandStringValues)
        {
            // Like GetValueNames, an invalid key gives an empty sequence, and the check is
            // deferred until enumeration.
            if (!IsValid)
            {
                yield break;
            }

            foreach (var registryValue in Win32Native.RegQueryValues(KeyHandle, doNotExpandStringValues))
            {
                yield return registryValue;
            }
        }

        public int GetDWord(string valueName, int defaultValue)
        {
            int result = GetObjectAs<int>(valueName, defaultValue, RegistryValueOptions.None);
            return result;
        }

        public uint GetDWordUnsigned(string valueName, uint defaultValue)
        {
            uint result = GetObjectAs<uint>(valueName, defaultValue, RegistryValueOptions.None);
            return result;
        }

        public long GetQWord(string valueName, long defaultValue)
        {
            long result = GetObjectAs<long>(valueName, defaultValue, RegistryValueOptions.None);
            return result;
        }

        public ulong GetQWordUnsigned(string valueName, ulong defaultValue)
        {
            ulong result = GetObjectAs<ulong>(valueName, defaultValue, RegistryValueOptions.None);
            return result;
        }

        public bool GetBooleanFromString(string valueName, bool defaultValue)
        {
            // The default is turned into a string so that a missing or failed read returns text
            // that parses back to defaultValue.
            string defaultAsString = defaultValue.ToBoolString();
            string s = GetString(valueName, defaultAsString);
            bool result = s.ToBool(defaultValue);
            
            return result;
        }

        public bool GetBooleanFromDWord(string valueName, bool defaultValue)
        {
            // The default goes through GetDWord as an int, so a missing value converts back to the
            // same boolean.
            int defaultAsInt = defaultValue.ToInt();
            var result = this.GetDWord(valueName, defaultAsInt).ToBool();
            
            return result;
        }

        public byte[] GetBinary(string valueName, byte[] defaultValue)
        {
            byte[] result = GetObjectAs<byte[]>(valueName, defaultValue, RegistryValueOptions.None);

            return result;
        }

        public string GetString(string valueName, string defaultValue, RegistryValueOptions options = RegistryValueOptions.None)
        {
            string result = GetObjectAs<string>(valueName, defaultValue, options);

            return result;
        }

        public string[] GetMultiString(string valueName, string[] defaultValue)
        {
            var result = this.GetObjectAs<string[]>(valueName, defaultValue, RegistryValueOptions.None);
            
            return result;
        }

        /// <summary>
        ///  An overload of GetValue which provides an extra "RegistryValueOptions" parameter. Currently the only option
        ///  supported is DoNotExpandEnvironmentNames. Even though this won't do anything if the registry value is not
        ///  expandable (of kind REG_EXPAND_SZ), the method still won't expand any environment variables that are part
        ///  of a registry value normally is.  So it could still be called on a REG_SZ for values that may accidently
        ///  contain environment variables.
        /// </summary>
        public object GetObject(string valueName, object defaultValue, RegistryValueOptions options = RegistryValueOptions.None)
        {
            var result = GetObject(valueName, defaultValue, out _, options);

            return result;
        }
        
        /// <summary>
        /// Returns the type of the value associated to the name as an output in addition to the object.
        /// </summary>
        public object GetObject(string valueName, object defaultValue, out RegistryValueKind valueKind, RegistryValueOptions options = RegistryValueOptions.None)
        {
            // The default is returned unchanged when the key is not open or the query throws.
            var result = defaultValue;
            valueKind = RegistryValueKind.Unknown;

            if (!IsValid)
                return result;

            try
            {
                // Environment names are expanded unless this exact option is passed.
                bool doNotExpand = (options == RegistryValueOptions.DoNotExpandEnvironmentNames);
                result = Win32Native.RegQueryValue(KeyHandle, valueName, defaultValue, doNotExpand, IsPerfData, out valueKind);
            }
            catch (Exception e)
            {
                // The exception is logged rather than rethrown, so result keeps defaultValue and
                // valueKind stays Unknown. The caller cannot tell a failed read from an absent
                // value.
                string uniqueID = RegistryOperations.ConstructUniqueID(this.RegistryLocation.Hive, this.RegistryLocation.View, this.RegistryLocation.Key);

                ExceptionHandler.HandleException(e, "GetValue failed on registry key '{0}' for value '{1}'", uniqueID, valueName);
            }

            return result;
        }
    }
}
