using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using GalvoMex.ExtensionMethods;
using GalvoMex.Registry;
using GalvoMex.Properties;

namespace GalvoMex
{
    /// <summary>
    /// Class for providing registry data operations
    /// </summary>
    public static partial class RegistryOperations
    {
        #region Public methods

        /// <summary>
        /// Creates an instance of the RegistryKeyReadOperations class for performing read operations on
        /// the registry.
        /// </summary>
        /// <param name="location">The <see cref="RegistryLocation"/> providing the information required
        /// to locate a registry key to perform read operations on.</param>
        /// <returns>Returns an instance of the <see cref="RegistryKeyReadOperations"/> class for performing
        /// read operations on the registry. If the specified registry location cannot be opened in read-only mode,
        /// this method returns null.</returns>
        public static IRegistryKeyReadOperations OpenKeyForReadOperations(RegistryLocation location)
        {
            // Each call builds a new wrapper for the location. What opens the key, and when, is
            // decided by that class's constructor.
            IRegistryKeyReadOperations result = new RegistryKeyReadOperations(location);

            return result;
        }

        /// <summary>
        /// Creates an instance of the RegistryKeyModifyOperations class for performing modify operations on
        /// the registry.
        /// </summary>
        /// <param name="location">The <see cref="RegistryLocation"/> providing the information required
        /// to locate a registry key to perform modify (write) operations on.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns an instance of the <see cref="RegistryKeyModifyOperations"/> class for performing
        /// modify (write) operations on the registry. If the specified registry location cannot be opened for
        /// write operations, this method returns null.</returns>
        public static IRegistryKeyModifyOperations OpenKeyForModifyOperations(RegistryLocation location, bool createVolatile = false)
        {
            // createVolatile is handed to the wrapper unchanged. It only matters for keys the
            // wrapper creates.
            IRegistryKeyModifyOperations result = new RegistryKeyModifyOperations(location, createVolatile);

            return result;
        }

        /// <summary>
        /// Creates an instance of the RegistryKeyDeleteOperations class for performing delete operations on
        /// the registry.
        /// </summary>
        /// <param name="location">The <see cref="RegistryLocation"/> providing the information required
        /// to locate a registry key to perform delete operations on.</param>
        /// <returns>Returns an instance of the <see cref="RegistryKeyDeleteOperations"/> class for performing
        /// delete operations on the registry. If the specified registry location cannot be opened for
        /// delete operations, this method returns null.</returns>
        public static IRegistryKeyDeleteOperations OpenKeyForDeleteOperations(RegistryLocation location)
        {
            // Returns a new delete wrapper for the given location on every call.
            IRegistryKeyDeleteOperations result = new RegistryKeyDeleteOperations(location);

            return result;
        }

        /// <summary>
        /// Gets information for the specified registry key.
        /// </summary>
        /// <param name="location">The <see cref="RegistryLocation"/> providing the information required to locate
        /// the registry key.</param>
        /// <returns>Returns an instance of the <see cref="RegKeyInfo"/> class containing information for the
        /// specified registry key. This method will return null if the specified registry key does not exist.</returns>
        public static RegKeyInfo GetKeyInfo(RegistryLocation location)
        {
            // Returns null both for a missing key and for a failed query. Callers cannot tell the
            // two cases apart from the result.
            string uID = null;

            RegistryKey regKey = null;

            RegKeyInfo regKeyInfo = null;

            try
            {
                // Read-only open. When the key is missing, regKeyInfo stays null, and any
                // exception leaves it null too after logging.
                bool keyExists = OpenRegKey(location.Hive, location.View, location.Key, false, out regKey);
                
                if (keyExists)
                {
                    // The query uses the open key's handle, so it must run before CloseRegistryKey
                    // in the finally block.
                    regKeyInfo = NativeMethods.QueryKeyInfo(regKey);
                }
            }
            catch(Exception ex)
            {
                uID = ConstructUniqueID(location.Hive, location.View, location.Key);
                ExceptionHandler.HandleException(ex, Resources.REGOPS_SET_OBJECT_EXC, uID);
            }
            finally
            {
                // Clean up.
                CloseRegistryKey(ref regKey);
            }

            return regKeyInfo;
        }

        #region string and hive functions

        /// <summary>
        /// Creates a full regekey out of the regkey and the hive parameter
        /// </summary>
        /// <param name="hive">The hive to add</param>
        /// <param name="key">The regkey to add</param>
        /// <returns></returns>
        public static string ConstructFullRegKey(RegistryHive hive, string key)
        {
            // The hive's display name is prefixed with a single backslash, e.g. hive text "H" and
            // key "Software\App" give "H\Software\App". The key is not trimmed, so a leading
            // backslash in key produces a double separator.
            return String.Format(@"{0}\{1}", HiveToString(hive), key);
        }

        public static bool TryParseHive(string hive, out RegistryHive registryHive)
        {
            bool retVal = false;
            registryHive = 0;
            try
            {
                switch (hive.ToUpperInvariant())
                {
                    case @"HKEY_CLASSES_ROOT":
                    case @"HKCR":
                        registryHive = RegistryHive.ClassesRoot;
                        retVal = true;
                        break;
                    case @"HKEY_CURRENT_USER":
                    case @"HKCU":
                        registryHive = RegistryHive.CurrentUser;
                        retVal = true;
                        break;
                    case @"HKEY_LOCAL_MACHINE":
                    case @"HKLM":
                        registryHive = RegistryHive.LocalMachine;
                        retVal = true;
                        break;
                    case @"HKU":
                        registryHive = RegistryHive.Users;
                        retVal = true;
                        break;
                    case @"HKCC":
                        registryHive = RegistryHive.CurrentConfig;
                        retVal = true;
                        break;
                }
            }
            catch (Exception) { }

            return retVal;
        }

        /// <summary>
        /// Splits the registry key in its key and hive parts
        /// </summary>
        /// <param name="fullRegKey">The full registry key with HIVE and KEY</param>
        /// <param name="hive">The registryhive portion of the fullRegKey</param>
        /// <param name="registryKey">The key/subkey portion of the fullRegKey</param>
        /// <returns></returns>
        public static bool SplitFullRegKey(string fullRegKey, out RegistryHive hive, out string registryKey)
        {
            bool retVal = false;

            // Both outputs are set before the try block, so every false return leaves hive at its
            // default value and registryKey empty.
            hive = default(RegistryHive);
            registryKey = string.Empty;

            try
            {
                // Null, empty or whitespace-only input returns false without logging.
                if (string.IsNullOrWhiteSpace(fullRegKey)) { return false; }

                // Only the first segment is parsed as the hive. The rest is rejoined with
                // backslashes, e.g. "X\Software\App" gives key "Software\App" when "X" parses as a
                // hive, and a lone "X" gives an empty key.
                string[] returnValues = fullRegKey.Split('\\');
                if (TryParseHive(returnValues[0], out hive))
                {
                    registryKey = String.Join(@"\", returnValues, 1, returnValues.Length - 1);
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Get the Registry hive as string from it's enum
        /// </summary>
        /// <param name="registryHive"></param>
        /// <returns></returns>
        public static string HiveToString(RegistryHive registryHive)
        {
            string retVal;
            switch (registryHive)
            {
                case RegistryHive.Users:
                    retVal = Resources.REGOPS_REGHIVE_USERS;
                    break;
                case RegistryHive.LocalMachine:
                    retVal = Resources.REGOPS_REGHIVE_LOCALMACHINE;
                    break;
                case RegistryHive.CurrentUser:
                    retVal = Resources.REGOPS_REGHIVE_CURRENTUSER;
                    break;
                case RegistryHive.ClassesRoot:
                    retVal = Resources.REGOPS_REGHIVE_CLASSESROOT;
                    break;
                case RegistryHive.CurrentConfig:
                    retVal = Resources.REGOPS_REGHIVE_CURRENTCONFIG;
                    break;
                // Every hive without its own case, such as PerformanceData, falls back to the
                // Users text. Such hives are therefore named as Users in full key strings and log
                // IDs.
                default:
                    retVal = Resources.REGOPS_REGHIVE_USERS;
                    break;
            }
            return retVal;
        }

        #endregion

        #region Registry copy functions

        /// <summary>
        /// Copies the full contents of a registry key, including all subkeys, to a location in the registry.
        /// </summary>
        /// <param name="sourceLocation">The source <see cref="RegistryLocation"/>.</param>
        /// <param name="targetLocation">The target <see cref="RegistryLocation"/>.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <param name="excludeSourceKeys">Specifies <see cref="IEnumerable{String}">sub-keys</see> of the
        /// <param name="sourceLocation"/> that should be excluded from the copy.</param>
        /// <returns>True is returned if the registry key copy processing completed without errors, or false if
        /// any errors occurred.</returns>
        public static bool CopySubKeyTree(RegistryLocation sourceLocation, RegistryLocation targetLocation,
            bool createVolatile = false, IEnumerable<string> excludeSourceKeys = null)
        {
            // A null location is thrown to the caller rather than logged. Unlike the other failure
            // paths in this class, it does not turn into a false return.
            if (sourceLocation == null)
            {
                throw new ArgumentNullException(Resources.REGOPS_COPY_SUBKEYTREE_EXC);
            }

            if (targetLocation == null)
            {
                throw new ArgumentNullException(Resources.REGOPS_RENAME_REGKEY_EXC);
            }

            // Unpacks both locations and delegates to the view-aware overload. That overload
            // normalizes the exclude list before any registry access.
            bool result = CopySubKeyTree(sourceLocation.Hive, sourceLocation.View, sourceLocation.Key,
                targetLocation.Hive, targetLocation.View, targetLocation.Key, 
                createVolatile, excludeSourceKeys);

            return result;
        }

        /// <summary>
        /// Copies the full contents of a registry key, including all subkeys, to a location in the registry across hives.
        /// </summary>
        /// <param name="sourceHive">The source hive for the move.</param>
        /// <param name="registryFromKeyName">The source key for the move.</param>
        /// <param name="targetHive">The target hive for the move.</param>
        /// <param name="targetKeyName">The target key for the move.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <param name="excludeSourceKeys">Specifies <see cref="IEnumerable{String}">sub-keys</see> of the
        /// <param name="registryFromKeyName"/> that should be excluded from the copy.</param>
        /// <remarks>Use the Default view for this overload.</remarks>
        /// <returns>True is returned if the registry key copy processing completed without errors, or false if
        /// any errors occurred.</returns>
        public static bool CopySubKeyTree(RegistryHive sourceHive, string registryFromKeyName, RegistryHive targetHive, string targetKeyName,
            bool createVolatile = false, IEnumerable<string> excludeSourceKeys = null)
        {
            // Both sides use RegistryView.Default, so on a 64-bit OS the view follows the bitness
            // of the running process.
            return CopySubKeyTree(sourceHive, RegistryView.Default, registryFromKeyName, targetHive, RegistryView.Default, targetKeyName,
                createVolatile, excludeSourceKeys);
        }

        /// <summary>
        /// Copies the full contents of a registry key, including all subkeys, to a location in the registry.
        /// </summary>
        /// <param name="sourceHive">The source hive for the move.</param>
        /// <param name="sourceView">The source registry view to use while copying the source registry keys.</param>
        /// <param name="sourceKeyName">The source key for the move.</param>
        /// <param name="targetHive">The target hive for the move.</param>
        /// <param name="targetView">The target registry view to use while copying the source registry keys.</param>
        /// <param name="targetKeyName">The target key for the move.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <param name="excludeSourceKeys">Specifies <see cref="IEnumerable{String}">sub-keys</see> of the
        /// <param name="sourceKeyName"/> that should be excluded from the copy.</param>
        /// <returns>True is returned if the registry key copy processing completed without errors, or false if
        /// any errors occurred.</returns>
        public static bool CopySubKeyTree(RegistryHive sourceHive, RegistryView sourceView, string sourceKeyName,
            RegistryHive targetHive, RegistryView targetView, string targetKeyName, 
            bool createVolatile = false, IEnumerable<string> excludeSourceKeys = null)
        {
            IEnumerable<string> excludeSourceKeysLowerCase;

            if (excludeSourceKeys != null)
            {
                // Lowercasing happens once here rather than on every comparison. ToList
                // materializes the result, so a lazy caller sequence is enumerated only once, not
                // again for every subkey checked during the recursion.
                excludeSourceKeysLowerCase = excludeSourceKeys.Select(s =>
                    s.ToLowerInvariant())
                    .ToList();
            }
            else
            {
                // An empty sequence stands in for null, so the recursion can call Any on the list
                // without null checks. With no exclusions, every subkey is copied.
                excludeSourceKeysLowerCase = Enumerable.Empty<string>();
            }

            bool result = CopySubKeyTreePrivate(sourceHive, sourceView, sourceKeyName,
                targetHive, targetView, targetKeyName,
                createVolatile, excludeSourceKeysLowerCase);

            return result;
        }

        /// <summary>
        /// Recursive worker for the copy. The exclude list it receives must already be lowercased,
        /// because only the candidate paths are lowercased inside. For each key, values are written
        /// before recursing into subkeys, so a parent's values exist in the target before its
        /// children are created.
        /// </summary>
        private static bool CopySubKeyTreePrivate(RegistryHive sourceHive, RegistryView sourceView, string sourceKeyName,
            RegistryHive targetHive, RegistryView targetView, string targetKeyName,
            bool createVolatile, IEnumerable<string> excludeSourceKeysLowerCase)
        {
            bool retVal = true;
            string uIDSource = null;
            string uIDTarget = null;

            RegistryKey sourceKey = null;
            RegistryKey regKeyTarget = null;

            try
            {
                // The comparison is ordinal and case-sensitive. "Software\App" and "software\app"
                // count as different here, so that pair is not caught by this check.
                if (sourceHive == targetHive && sourceView == targetView && sourceKeyName == targetKeyName)
                {
                    Tracer.TraceWarning(Resources.REGOPS_SRC_EQUALS_TRG, sourceKeyName);
                    retVal = false;
                    return retVal;
                }

                try
                {
                    bool keyExists = OpenRegKey(sourceHive, sourceView, sourceKeyName, false, out sourceKey);
                    if (!keyExists)
                    {
                        Tracer.TraceWarning(Resources.REGOPS_COPYSUBKEYTREE_SOURCEKEY_NOTFOUND, sourceKeyName);
                        retVal = false;
                        return retVal;
                    }
                }
                catch (Exception ex)
                {
                    uIDSource = ConstructUniqueID(sourceHive, sourceView, sourceKeyName);
                    ExceptionHandler.HandleException(ex, Resources.REGOPS_SET_OBJECT_EXC, uIDSource);
                    retVal = false;
                    return retVal;
                }

                try
                {
                    // The target is opened with create set, so a missing target path is created.
                    // With createVolatile, only keys created by this call become volatile.
                    // Existing target keys keep their current storage type.
                    bool keyExists = OpenRegKey(targetHive, targetView, targetKeyName, true, out regKeyTarget, createVolatile);
                    if (!keyExists)
                    {
                        string err = String.Format(Resources.REGOPS_COPYSUBKEYTREE_NO_VALUE_READ, targetView, targetHive, targetKeyName);
                        // The exception is thrown inside its own try block so it lands in the
                        // catch below. There it is logged with the target's unique ID and the
                        // method returns false, like any other open failure.
                        throw new ArgumentException(err, Resources.REGOPS_COPYSUBKEYTREE_PARAM_NAME_TARGETKEY);
                    }
                }
                catch (Exception ex)
                {
                    uIDTarget = ConstructUniqueID(targetHive, targetView, targetKeyName);
                    ExceptionHandler.HandleException(ex, Resources.REGOPS_SET_OBJECT_EXC, uIDTarget);
                    retVal = false;
                    return retVal;
                }

                // Copy the values over to the target key.
                string[] valueNames = sourceKey.GetValueNames();
                for (int i = 0; i < valueNames.Length; i++)
                {
                    string valueName = valueNames[i];
                    // DoNotExpandEnvironmentNames keeps REG_EXPAND_SZ data as its raw text, e.g.
                    // "%SystemRoot%\x" stays unexpanded. Without it, the copy would hold the
                    // expanded path, resolved against the current environment.
                    object value = sourceKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    // Despite its name, this flag is only true when the value read back is not
                    // null. Any value that reads as null is not copied.
                    bool isDefaultValue = value != null;
                    if (isDefaultValue)
                    {
                        // Retrieve the value kind.
                        RegistryValueKind valueKind = sourceKey.GetValueKind(valueName);

                        // Copy over to the target key.
                        regKeyTarget.SetValue(valueName, value, valueKind);
                    }
                }

                string[] subkeyNames = sourceKey.GetSubKeyNames();
                for (int i = 0; i < subkeyNames.Length; i++)
                {
                    string subkeyName = subkeyNames[i];
                    // The subkey path is built with backslashes, e.g. "Software\App" plus "Cache"
                    // gives "Software\App\Cache". Exclusions are matched against this full path
                    // from the hive root, not against the bare subkey name.
                    string sourceSubKey = System.IO.Path.Combine(sourceKeyName, subkeyName);
                    // The exclude list was lowercased once by the public overload. Only the
                    // candidate path is lowercased here, so the match ignores case for both sides.
                    // For example, an exclusion "SOFTWARE\App\Cache" matches the source subkey
                    // "Software\App\cache".
                    bool skipKey = excludeSourceKeysLowerCase.Any(s => 
                        String.Equals(s, sourceSubKey.ToLowerInvariant()));
                    // An excluded subkey is skipped together with its whole subtree. Nothing below
                    // it is copied, even if deeper keys are not excluded.
                    if (skipKey)
                    {
                        continue;
                    }

                    // The target path mirrors the source subkey name under the target key. The
                    // target tree therefore keeps the source's structure below the copied root.
                    string targetSubKey = System.IO.Path.Combine(targetKeyName, subkeyName);

                    // Recursively copy sub-keys.
                    retVal = CopySubKeyTreePrivate(sourceHive, sourceView, sourceSubKey, 
                        targetHive, targetView, targetSubKey, createVolatile, 
                        excludeSourceKeysLowerCase);

                    // The first failing subtree stops the copy of its remaining siblings, and the
                    // false result bubbles up through every caller level. Keys and values already
                    // written stay in the target, so a false result can leave a partial copy
                    // behind.
                    if (!retVal)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                retVal = false;
            }
            finally
            {
                // Both handles are closed here even on the early returns above. Either may still
                // be null when the failure happened before it was opened, so CloseRegistryKey has
                // to accept a null key.
                CloseRegistryKey(ref regKeyTarget);
                CloseRegistryKey(ref sourceKey);
            }

            return retVal;
        }

        #endregion

        #region Rename functions

        /// <summary>
        /// Renames a registrykey in the registry
        /// Caution: if the sourcekey has subkeys the subkeys and values will not be copied!
        /// Only the key itself will be moved!
        /// </summary>
        /// <param name="sourceHive"></param>
        /// <param name="sourceKeyName"></param>
        /// <param name="targetHive"></param>
        /// <param name="targetKeyName"></param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <remarks>Use the Default view for this overload.</remarks>
        /// <returns></returns>
        public static bool RenameRegistrykey(RegistryHive sourceHive, string sourceKeyName, RegistryHive targetHive, string targetKeyName,
            bool createVolatile = false)
        {
            // Both keys use RegistryView.Default on each side. Use the view-aware overload to move
            // keys between the 32-bit and 64-bit views.
            return RenameRegistrykey(sourceHive, RegistryView.Default, sourceKeyName, targetHive, RegistryView.Default, targetKeyName,
                createVolatile);
        }

        /// <summary>
        /// Renames a registrykey in the registry
        /// Caution: if the sourcekey has subkeys the subkeys and values will not be copied!
        /// Only the key itself will be moved!
        /// </summary>
        /// <param name="sourceHive"></param>
        /// <param name="sourceView">The source registry view to use while copying the source registry keys.</param>
        /// <param name="sourceKeyName"></param>
        /// <param name="targetHive"></param>
        /// <param name="targetView">The target registry view to use while copying the source registry keys.</param>
        /// <param name="targetKeyName"></param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns></returns>
        public static bool RenameRegistrykey(RegistryHive sourceHive, RegistryView sourceView, string sourceKeyName,
            RegistryHive targetHive, RegistryView targetView, string targetKeyName,
            bool createVolatile = false)
        {
            // Any exception in the copy or the delete is swallowed, and the method then returns
            // false. Nothing is logged at this level.
            bool retVal = false;
            try
            {
                // A failed copy returns false and leaves the source in place. Otherwise the result
                // depends on whether the delete of the source reports success.
                bool copied = CopySubKeyTree(sourceHive, sourceView, sourceKeyName, targetHive, targetView, targetKeyName, createVolatile);
                // The source is deleted with no exclusions, so its whole subtree is removed. This
                // call runs only after a successful copy.
                if (copied && DeleteKey(sourceHive, sourceView, sourceKeyName))
                {
                    retVal = true;
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        #endregion

        #region Set registry values

        #region String

        /// <summary>
        /// Sets a string in the given regkey and hive = REG_SZ
        /// </summary>
        /// <param name="hive">The Hive</param>
        /// <param name="key">The key to store the string in</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The string</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <remarks>Use the Default view for this overload.</remarks>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetString(RegistryHive hive, string key, string valueName, string value,
             bool createVolatile = false)
        {
            return SetString(hive, RegistryView.Default, key, valueName, value, createVolatile);
        }

        /// <summary>
        /// Sets a string in the given regkey and hive = REG_SZ
        /// </summary>
        /// <param name="hive">The hive</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key to store the string in</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The string</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetString(RegistryHive hive, RegistryView view, string key, string valueName, string value,
             bool createVolatile = false)
        {
            bool retVal = false;

            try
            {
                // REG_SZ is forced. A null value makes SetValue throw, and the resulting exception
                // is logged and reported as false.
                retVal = SetRegistryObject(hive, view, key, valueName, value, RegistryValueKind.String, createVolatile);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Sets a string in the given regkey and hive = REG_SZ
        /// </summary>
        /// <param name="registryLocation">Location information</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The string</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetString(RegistryLocation registryLocation, string valueName, string value,
             bool createVolatile = false)
        {
            return SetString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value,
                createVolatile);
        }

        #endregion

        #region DWord

        /// <summary>
        /// Sets an int in the given regkey and hive = REG_DWORD
        /// </summary>
        /// <param name="hive">The hive</param>
        /// <param name="key">The key to store the int in</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The int</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <remarks>Use the Default view for this overload.</remarks>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetDWord(RegistryHive hive, string key, string valueName, int value,
             bool createVolatile = false)
        {
            return SetDWord(hive, RegistryView.Default, key, valueName, value, createVolatile);            
        }

        /// <summary>
        /// Sets an int in the given regkey and hive = REG_DWORD
        /// </summary>
        /// <param name="hive">The hive</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key to store the int in</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The int</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetDWord(RegistryHive hive, RegistryView view, string key, string valueName, int value,
             bool createVolatile = false)
        {
            bool retVal = false;

            try
            {
                // The int is stored bit for bit as REG_DWORD, so negative numbers round-trip. For
                // example, -1 is stored as 0xFFFFFFFF and GetDWord reads it back as -1.
                retVal = SetRegistryObject(hive, view, key, valueName,
                    value, RegistryValueKind.DWord, createVolatile);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Sets a uint in the given regkey and hive = REG_DWORD
        /// </summary>
        /// <param name="registryLocation">Location information</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The int</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetDWord(RegistryLocation registryLocation, string valueName, int value,
             bool createVolatile = false)
        {
            return SetDWord(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value,
                createVolatile);
        }
        #endregion

        #region Boolean numeric

        /// <summary>
        /// Sets Boolean's numeric representation in the given regkey and hive = REG_DWORD- False: "0", True: "1"
        /// </summary>
        /// <param name="hive">The hive</param>
        /// <param name="key">The key to store the numeric Boolean reprentation in.</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The Boolean value</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetBooleanAsDWord(RegistryHive hive, string key, string valueName, bool value,
             bool createVolatile = false)
        {
            return SetBooleanAsDWord(hive, RegistryView.Default, key, valueName, value, createVolatile);
        }

        /// <summary>
        /// Sets Boolean's numeric representation in the given regkey and hive = REG_DWORD- False: "0", True: "1"
        /// </summary>
        /// <param name="registryLocation">Location information</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The Boolean value</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetBooleanAsDWord(RegistryLocation registryLocation, string valueName, bool value,
             bool createVolatile = false)
        {
            return SetBooleanAsDWord(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName,
                value, createVolatile);
        }

        /// <summary>
        /// Sets Boolean's numeric representation in the given regkey and hive = REG_DWORD- False: "0", True: "1"
        /// </summary>
        /// <param name="hive">The hive</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key to store the numeric Boolean reprentation in.</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The Boolean value</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetBooleanAsDWord(RegistryHive hive, RegistryView view, string key, string valueName, bool value,
            bool createVolatile = false)
        {
            int tmpValue;
            bool retVal;

            // The Boolean is converted to an int before it is stored as REG_DWORD. The doc comment
            // pairs False with 0 and True with 1.
            tmpValue = value.ToInt();
            retVal = SetDWord(hive, view, key, valueName, tmpValue, createVolatile);

            return retVal;
        }

        #endregion

        #region Boolean string        

        /// <summary>
        /// Sets a Boolean's string representation using the default set of tokens (YesNo) in the given regkey and hive = REG_SZ
        /// </summary>
        /// <param name="hive">The hive</param>
        /// <param name="key">The key to store the string Boolean reprentation in.</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The Boolean value</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetBooleanAsString(RegistryHive hive, string key, string valueName, bool value,
             bool createVolatile = false)
        {
            return SetBooleanAsString(hive, RegistryView.Default, key, valueName, value, createVolatile);
        }

        /// <summary>
        /// Sets a Boolean's string representation using the specified set of tokens (YesNo, OnOff, EnableDisable, TrueFalse) in the given regkey and hive = REG_SZ
        /// </summary>
        /// <param name="hive">The hive</param>
        /// <param name="key">The key to store the string Boolean reprentation in.</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The Boolean value</param>
        /// <param name="representation">The <see cref="BooleanStringRepresentation"/> to use for the token representation of
        /// the Boolean value.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetBooleanAsString(RegistryHive hive, string key, string valueName, bool value,
            ExtensionMethods.BooleanStringRepresentation representation,
            bool createVolatile = false)
        {
            return SetBooleanAsString(hive, RegistryView.Default, key, valueName, value, representation, createVolatile);
        }

        /// <summary>
        /// Sets a Boolean's string representation using the default set of tokens (YesNo) in the given regkey and hive = REG_SZ
        /// </summary>
        /// <param name="registryLocation">Location information</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The Boolean value</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetBooleanAsString(RegistryLocation registryLocation, string valueName, bool value,
             bool createVolatile = false)
        {
            return SetBooleanAsString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName,
                value, createVolatile);
        }

        /// <summary>
        /// Sets a Boolean's string representation using the specified set of tokens (YesNo, OnOff, EnableDisable, TrueFalse) in the given regkey and hive = REG_SZ
        /// </summary>
        /// <param name="registryLocation">Location information</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The Boolean value</param>
        /// <param name="representation">The <see cref="BooleanStringRepresentation"/> to use for the token representation of
        /// the Boolean value.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetBooleanAsString(RegistryLocation registryLocation, string valueName, bool value,
            ExtensionMethods.BooleanStringRepresentation representation,
            bool createVolatile = false)
        {
            return SetBooleanAsString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName,
                value, representation, createVolatile);
        }

        /// <summary>
        /// Sets a Boolean's string representation using the default set of tokens (YesNo) in the given regkey and hive = REG_SZ
        /// </summary>
        /// <param name="hive">The hive</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key to store the string Boolean reprentation in.</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The Boolean value</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetBooleanAsString(RegistryHive hive, RegistryView view, string key, string valueName, bool value,
             bool createVolatile = false)
        {
            // YesNo is the token set for every overload that does not take a representation.
            return SetBooleanAsString(hive, view, key, valueName, value, BooleanStringRepresentation.YesNo,
                createVolatile);            
        }

        /// <summary>
        /// Sets a Boolean's string representation using the specified set of tokens (YesNo, OnOff, EnableDisable, TrueFalse) in the given regkey and hive = REG_SZ
        /// </summary>
        /// <param name="hive">The hive</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key to store the string Boolean reprentation in.</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The Boolean value</param>
        /// <param name="representation">The <see cref="BooleanStringRepresentation"/> to use for the token representation of
        /// the Boolean value.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetBooleanAsString(RegistryHive hive, RegistryView view, string key, string valueName, bool value, 
            ExtensionMethods.BooleanStringRepresentation representation,
            bool createVolatile = false)
        {
            string tmpValue;
            bool retVal;

            // The token set chosen here must match the one used when reading. GetBooleanFromString
            // parses with ToBool, so the chosen tokens must be ones it recognizes.
            tmpValue = value.ToBoolString(representation);
            retVal = SetString(hive, view, key, valueName, tmpValue, createVolatile);

            return retVal;
        }

        #endregion

        #region Expanded string

        /// <summary>
        /// Sets an expanded string in the given regkey and hive = REG_EXPAND_SZ
        /// </summary>
        /// <param name="hive">The Hive</param>
        /// <param name="key">The key to store the string in</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The string</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetExpandString(RegistryHive hive, string key, string valueName, string value,
             bool createVolatile = false)
        {
            return SetExpandString(hive, RegistryView.Default, key, valueName, value, createVolatile);
        }

        /// <summary>
        /// Sets an expanded string in the given regkey and hive = REG_EXPAND_SZ
        /// </summary>
        /// <param name="hive">The Hive</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key to store the string in</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The string</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetExpandString(RegistryHive hive, RegistryView view, string key, string valueName, string value,
             bool createVolatile = false)
        {
            bool retVal = false;

            try
            {
                // REG_EXPAND_SZ stores the text unexpanded. Expansion happens on read unless the
                // reader passes DoNotExpandEnvironmentNames.
                retVal = SetRegistryObject(hive, view, key, valueName, value,
                    RegistryValueKind.ExpandString, createVolatile);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Sets an expanded string in the given regkey and hive = REG_EXPAND_SZ
        /// </summary>
        /// <param name="registryLocation">Location information</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The string</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetExpandString(RegistryLocation registryLocation, string valueName, string value,
             bool createVolatile = false)
        {
            return SetExpandString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value,
                createVolatile);
        }

        #endregion

        #region Multi string

        /// <summary>
        /// Sets an array of string (multistring) in the given regkey and hive = REG_MULTI_SZ
        /// </summary>
        /// <param name="hive">The Hive</param>
        /// <param name="key">The key to store the mutliple strings in</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The string</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetMultiString(RegistryHive hive, string key, string valueName, string[] value,
             bool createVolatile = false)
        {
            return SetMultiString(hive, RegistryView.Default, key, valueName, value, createVolatile);            
        }

        /// <summary>
        /// Sets an array of string (multistring) in the given regkey and hive = REG_MULTI_SZ
        /// </summary>
        /// <param name="hive">The Hive</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key to store the mutliple strings in</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The string</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetMultiString(RegistryHive hive, RegistryView view, string key, string valueName, string[] value,
            bool createVolatile = false)
        {
            bool retVal = false;

            try
            {
                // REG_MULTI_SZ needs a string[]. Each element becomes one string in the stored
                // list.
                retVal = SetRegistryObject(hive, view, key, valueName, value,
                    RegistryValueKind.MultiString, createVolatile);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Sets an array of string (multistring) in the given regkey and hive = REG_MULTI_SZ
        /// </summary>
        /// <param name="registryLocation">Location information</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The string</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetMultiString(RegistryLocation registryLocation, string valueName, string[] value,
            bool createVolatile = false)
        {
            return SetMultiString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value,
                createVolatile);
        }

        #endregion

        #region Binary

        /// <summary>
        /// Sets an array of bytes in the given regkey and hive = REG_BINARY
        /// </summary>
        /// <param name="hive">The Hive</param>
        /// <param name="key">The key to store the bytes in</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The string</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetBinary(RegistryHive hive, string key, string valueName, byte[] value,
             bool createVolatile = false)
        {
            return SetBinary(hive, RegistryView.Default, key, valueName, value, createVolatile);            
        }

        /// <summary>
        /// Sets an array of bytes in the given regkey and hive = REG_BINARY
        /// </summary>
        /// <param name="hive">The Hive</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key to store the bytes in</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The string</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetBinary(RegistryHive hive, RegistryView view, string key, string valueName, byte[] value,
             bool createVolatile = false)
        {
            bool retVal = false;

            try
            {
                // REG_BINARY needs a byte[]. The bytes are stored unchanged.
                retVal = SetRegistryObject(hive, view, key, valueName, value,
                    RegistryValueKind.Binary, createVolatile);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Sets an array of bytes in the given regkey and hive = REG_BINARY
        /// </summary>
        /// <param name="registryLocation">Location information</param>
        /// <param name="valueName">The value to set</param>
        /// <param name="value">The string</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if it succeeded otherwise false</returns>
        public static bool SetBinary(RegistryLocation registryLocation, string valueName, byte[] value,
             bool createVolatile = false)
        {
            return SetBinary(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value, createVolatile);
        }

        #endregion

        #endregion

        #region Get registry values

        #region Subkeys

        /// <summary>
        /// Gets a list of subkey names in the key
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="key">Key</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>List of subkeys</returns>
        public static List<string> GetSubKeyNames(RegistryHive hive, string key)
        {
            return GetSubKeyNames(hive, RegistryView.Default, key);
        }

        /// <summary>
        /// Gets a list of subkey names in the key
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <returns>List of subkeys</returns>
        public static List<string> GetSubKeyNames(RegistryHive hive, RegistryView view, string key)
        {
            string uID = null;

            List<string> result = new List<string>();

            RegistryKey registryKey = null;

            try
            {
                // A missing key gives an empty list, not null. Open errors are logged and also
                // give an empty list.
                bool keyExists = OpenRegKey(hive, view, key, false, out registryKey);

                if (keyExists)
                {
                    // AddRange copies the names, so the list stays usable after the key handle is
                    // closed in finally.
                    result.AddRange(registryKey.GetSubKeyNames());
                }
            }
            catch (Exception ex)
            {
                uID = ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(ex, Resources.REGOPS_SET_OBJECT_EXC, uID);
            }
            finally
            {
                // Clean up.
                CloseRegistryKey(ref registryKey);
            }

            return result;            
        }

        /// <summary>
        /// Gets a list of subkey names in the key
        /// </summary>
        /// <param name="registryLocation">The registry location with hive, view and key to get.</param>
        /// <returns>The list of subkeys.</returns>
        public static List<string> GetSubKeyNames(RegistryLocation registryLocation)
        {
            return GetSubKeyNames(registryLocation.Hive, registryLocation.View, registryLocation.Key);
        }

        #endregion

        #region Value names

        /// <summary>
        /// Gets a list of value names in the key
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="key">Key</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>List of value names</returns>
        public static List<string> GetValueNames(RegistryHive hive, string key)
        {
            return GetValueNames(hive, RegistryView.Default, key);
        }

        /// <summary>
        /// Gets a list of value names in the key
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <returns>List of value names</returns>
        public static List<string> GetValueNames(RegistryHive hive, RegistryView view, string key)
        {
            string uID = null;

            List<string> result = new List<string>();

            RegistryKey registryKey = null;

            try
            {
                // An empty list can mean a missing key, an open error, or a key with no values.
                bool keyExists = OpenRegKey(hive, view, key, false, out registryKey);

                if (keyExists)
                {
                    result.AddRange(registryKey.GetValueNames());
                }
            }
            catch (Exception ex)
            {
                uID = ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(ex, Resources.REGOPS_SET_OBJECT_EXC, uID);
            }
            finally
            {
                // Clean up.
                CloseRegistryKey(ref registryKey);
            }

            return result;            
        }

        /// <summary>
        /// Gets a list of value names in the key
        /// </summary>
        /// <param name="registryLocation">The registry location with hive, view and key to get.</param>
        /// <returns>The list of value names.</returns>
        public static List<string> GetValueNames(RegistryLocation registryLocation)
        {
            return GetValueNames(registryLocation.Hive, registryLocation.View, registryLocation.Key);
        }

        #endregion

        #region Value kind

        /// <summary>
        /// Gets the registry 'kind' for the given key and value
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns><see cref="RegistryValueKind"/> for the given value</returns>
        public static RegistryValueKind GetValueKind(RegistryHive hive, string key, string valueName)
        {
            return GetValueKind(hive, RegistryView.Default, key, valueName);
        }

        /// <summary>
        /// Gets the registry 'kind' for the given key and value
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <returns><see cref="RegistryValueKind"/> for the given value</returns>
        public static RegistryValueKind GetValueKind(RegistryHive hive, RegistryView view, string key, string valueName)
        {
            string uID = null;

            // Unknown doubles as the "not found or failed" result, so callers cannot tell a
            // missing value from an error.
            RegistryValueKind result = RegistryValueKind.Unknown;

            RegistryKey registryKey = null;

            try
            {
                bool keyExists = OpenRegKey(hive, view, key, false, out registryKey);

                if (keyExists)
                {
                    // GetValueKind throws when the value is missing. That exception is logged, and
                    // Unknown is returned. Unknown is also returned when the key itself is
                    // missing.
                    result = registryKey.GetValueKind(valueName);
                }
            }
            catch (Exception ex)
            {
                uID = ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(ex, Resources.REGOPS_SET_OBJECT_EXC, uID, valueName);
            }
            finally
            {
                // Clean up.
                CloseRegistryKey(ref registryKey);
            }

            return result;            
        }

        /// <summary>
        /// Gets the registry 'kind' for the given key and value
        /// </summary>
        /// <param name="registryLocation">The registry location with hive, view and key to get.</param>
        /// <param name="valueName">The value name to get the kind for.</param>
        /// <returns><see cref="RegistryValueKind"/> for the given value</returns>
        public static RegistryValueKind GetValueKind(RegistryLocation registryLocation, string valueName)
        {
            return GetValueKind(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName);
        }

        #endregion

        #region DWord

        /// <summary>
        /// Gets a DWord from a collection of <paramref name="registryLocations"/>.
        /// </summary>
        /// <param name="registryLocations">A collection of registry locations to retrieve the dword from.</param>
        /// <param name="valueName">The value name to get the dword for.</param>
        /// <param name="defaultValue">The default dword to return if the registry value could not
        /// be retrieved.</param>
        /// <returns>Returns the dword value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        public static int GetDWord(IEnumerable<RegistryLocation> registryLocations, 
            string valueName, int defaultValue)
        {
            // Locations are tried in the given order, and the first one where the value exists
            // wins. Later locations are never read, even when the winning value fails to convert.
            // An empty collection returns defaultValue.
            foreach (RegistryLocation registryLocation in registryLocations)
            {
                bool valueExists = ValueExists(registryLocation, valueName);
                if (valueExists)
                {
                    // The value exists, but the DWord read can still fall back to defaultValue if
                    // the stored kind is not REG_DWORD. The search does not move on to the next
                    // location in that case.
                    int result = GetDWord(registryLocation, valueName, defaultValue);
                    return result;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a <paramref name="registryLocation"/>'s dword for the specified value.
        /// </summary>
        /// <param name="registryLocation">The registry location to get the dword for.</param>
        /// <param name="valueName">The value name to get the dword for.</param>
        /// <param name="defaultValue">The default dword to return if the registry value could not
        /// be retrieved.</param>
        /// <returns>Returns the dword value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        public static int GetDWord(RegistryLocation registryLocation, string valueName, int defaultValue)
        {
            int result = GetDWord(registryLocation.Hive, registryLocation.View, registryLocation.Key,
                valueName, defaultValue);

            return result;
        }

        /// <summary>
        /// Gets the integer at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load this string as default</param>
        /// <remarks>Use the Default view for this overload.</remarks>
        /// <returns>Int value from the given location</returns>
        public static int GetDWord(RegistryHive hive, string key, string valueName, int defaultValue)
        {
            return GetDWord(hive, RegistryView.Default, key, valueName, defaultValue);
        }

        /// <summary>
        /// Gets the integer at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load this string as default</param>
        /// <returns>Int value from the given location</returns>
        public static int GetDWord(RegistryHive hive, RegistryView view, string key, string valueName, int defaultValue)
        {
            int retVal = defaultValue;

            try
            {
                // The stored object is cast directly, so only REG_DWORD, which reads back as a
                // boxed int, succeeds. A REG_QWORD (boxed long) or a REG_SZ such as "5" throws
                // InvalidCastException. That exception is logged, and defaultValue is returned.
                retVal = (int)GetObject(hive, view, key, valueName, defaultValue);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return retVal;
        }

        #endregion

        #region Boolean as DWord

        /// <summary>
        /// Gets a <paramref name="registryLocations"/>'s dword for the specified value and casts it to a
        /// Boolean value.
        /// </summary>
        /// <param name="registryLocations">The set of registry locations to get the dword for.</param>
        /// <param name="valueName">The value name to get the dword for.</param>
        /// <param name="defaultValue">The default value to return if the registry value could not
        /// be retrieved.</param>
        /// <returns>Returns the Boolean value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        public static bool GetBooleanFromDWord(IEnumerable<RegistryLocation> registryLocations, 
            string valueName, bool defaultValue)
        {
            // First match in collection order wins, as in GetDWord. With no match, or an empty
            // collection, the method returns defaultValue unchanged.
            foreach (RegistryLocation registryLocation in registryLocations)
            {
                bool valueExists = ValueExists(registryLocation, valueName);
                if (valueExists)
                {
                    bool result = GetBooleanFromDWord(registryLocation, valueName, defaultValue);
                    return result;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a <paramref name="registryLocation"/>'s dword for the specified value and casts it to a
        /// Boolean value.
        /// </summary>
        /// <param name="registryLocation">The registry location to get the dword for.</param>
        /// <param name="valueName">The value name to get the dword for.</param>
        /// <param name="defaultValue">The default value to return if the registry value could not
        /// be retrieved.</param>
        /// <returns>Returns the Boolean value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        public static bool GetBooleanFromDWord(RegistryLocation registryLocation, string valueName, bool defaultValue)
        {
            bool result = GetBooleanFromDWord(registryLocation.Hive, registryLocation.View, registryLocation.Key,
                valueName, defaultValue);

            return result;
        }

        /// <summary>
        /// Gets the boolean at the given hive, key and valuename. A boolean (Integer representation) is stored in the registry as 0 = False and 1 = True
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load this value as default and return it</param>
        /// <remarks>Use the Default view for this overload.</remarks>
        /// <returns>Boolean value from the given location</returns>
        public static bool GetBooleanFromDWord(RegistryHive hive, string key, string valueName, bool defaultValue)
        {
            return GetBooleanFromDWord(hive, RegistryView.Default, key, valueName, defaultValue);
        }

        /// <summary>
        /// Gets the boolean at the given hive, key and valuename. A boolean (Integer representation) is stored in the registry as 0 = False and 1 = True
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load this value as default and return it</param>
        /// <returns>Boolean value from the given location</returns>
        public static bool GetBooleanFromDWord(RegistryHive hive, RegistryView view, string key, string valueName, bool defaultValue)
        {
            bool retVal = defaultValue;

            // The default goes through the same int conversion as the stored value. When the value
            // is missing, the result comes from converting defaultValue to an int and back.
            int tmpDefaultValue = defaultValue.ToInt();
            // Any stored REG_DWORD is passed through ToBool. The doc comment's 0 = False and 1 =
            // True describe only the values this class writes, not every value another writer may
            // have stored.
            int output = GetDWord(hive, view, key, valueName, tmpDefaultValue);
            retVal = output.ToBool();

            return retVal;
        }

        #endregion

        #region Boolean as string

        /// <summary>
        /// Gets a <paramref name="registryLocations"/>'s string for the specified value and casts it to a
        /// Boolean value.
        /// </summary>
        /// <param name="registryLocations">The set of registry locations to get the string for.</param>
        /// <param name="valueName">The value name to get the string for.</param>
        /// <param name="defaultValue">The default value to return if the registry value could not
        /// be retrieved.</param>
        /// <returns>Returns the Boolean value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        public static bool GetBooleanFromString(IEnumerable<RegistryLocation> registryLocations,
            string valueName, bool defaultValue)
        {
            // The first location holding the value decides the result. If its text cannot be read
            // as a Boolean, ToBool supplies defaultValue, and no other locations are tried.
            foreach (RegistryLocation registryLocation in registryLocations)
            {
                bool valueExists = ValueExists(registryLocation, valueName);
                if (valueExists)
                {
                    bool result = GetBooleanFromString(registryLocation, valueName, defaultValue);
                    return result;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a <paramref name="registryLocation"/>'s string for the specified value and casts it to a
        /// Boolean value.
        /// </summary>
        /// <param name="registryLocation">The registry location to get the string for.</param>
        /// <param name="valueName">The value name to get the string for.</param>
        /// <param name="defaultValue">The default value to return if the registry value could not
        /// be retrieved.</param>
        /// <returns>Returns the Boolean value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        public static bool GetBooleanFromString(RegistryLocation registryLocation, string valueName, bool defaultValue)
        {
            bool result = GetBooleanFromString(registryLocation.Hive, registryLocation.View, registryLocation.Key,
                valueName, defaultValue);

            return result;
        }

        /// <summary>
        /// Gets the boolean at the given hive, key and valuename. A boolean (Strng representation) is stored in the registry as "False" and "True"
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load this value as default and return it</param>
        /// <remarks>Use the Default view for this overload.</remarks>
        /// <returns>Boolean value from the given location</returns>
        public static bool GetBooleanFromString(RegistryHive hive, string key, string valueName, bool defaultValue)
        {
            return GetBooleanFromString(hive, RegistryView.Default, key, valueName, defaultValue);
        }

        /// <summary>
        /// Gets the boolean at the given hive, key and valuename. A boolean (Strng representation) is stored in the registry as "False" and "True"
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load this value as default and return it</param>
        /// <returns>Boolean value from the given location</returns>
        public static bool GetBooleanFromString(RegistryHive hive, RegistryView view, string key, string valueName, bool defaultValue)
        {
            bool retVal = defaultValue;

            // The default is converted to its string token and read back through ToBool. When the
            // value is missing, the result comes from that round trip.
            string tmpDefaultValue = defaultValue.ToBoolString();
            // Strings are read with RegistryValueOptions.None, so a REG_EXPAND_SZ token is
            // expanded before it is parsed.
            string output = GetString(hive, view, key, valueName, tmpDefaultValue);
            // ToBool is given defaultValue for text it cannot map to a Boolean. Unknown strings
            // therefore yield the caller's default rather than throwing.
            retVal = output.ToBool(defaultValue);

            return retVal;
        }

        #endregion

        #region String

        #region Get all values overloads without options.

        /// <summary>
        /// Gets a string from a collection of <paramref name="registryLocations"/>.
        /// </summary>
        /// <param name="registryLocations">A collection of registry locations to retrieve the string from.</param>
        /// <param name="valueName">The value name to get the string for.</param>
        /// <param name="defaultValue">The default string to return if the registry value could not
        /// be retrieved.</param>
        /// <returns>Returns the string value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        public static string GetString(IEnumerable<RegistryLocation> registryLocations,
            string valueName, string defaultValue)
        {
            string result = GetString(registryLocations, valueName, defaultValue, RegistryValueOptions.None);

            return result;
        }

        /// <summary>
        /// Gets a string from a <paramref name="registryLocation"/>.
        /// </summary>
        /// <param name="registryLocation">The registry location to retrieve the string for.</param>
        /// <param name="valueName">The value name to get the string for.</param>
        /// <param name="defaultValue">The default string to return if the registry value could not
        /// be retrieved.</param>
        /// <returns>Returns the string value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        public static string GetString(RegistryLocation registryLocation, string valueName, string defaultValue)
        {
            string result = GetString(registryLocation, valueName, defaultValue, RegistryValueOptions.None);

            return result;
        }

        /// <summary>
        /// Gets the string at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load the default string</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>The string value from the given location</returns>
        public static string GetString(RegistryHive hive, string key, string valueName, string defaultValue)
        {
            return GetString(hive, RegistryView.Default, key, valueName, defaultValue);
        }

        /// <summary>
        /// Gets the string at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load the default string</param>
        /// <returns>The string value from the given location</returns>
        public static string GetString(RegistryHive hive, RegistryView view, string key, string valueName, string defaultValue)
        {
            return GetString(hive, view, key, valueName, defaultValue, RegistryValueOptions.None);
        }

        #endregion

        #region Get all values overloads with options.

        /// <summary>
        /// Gets the string contained by a collection of <paramref name="registryLocations"/>.
        /// </summary>
        /// <param name="registryLocations">The registry locations to retrieve the string from.</param>
        /// <param name="valueName">The value name to get the string for.</param>
        /// <param name="defaultValue">The default string to return if the registry value could not
        /// be retrieved.</param>
        /// <param name="options">One of the <see cref="RegistryValueOptions"/> values that specifies optional retrieval for the value.</param>
        /// <returns>Returns the string value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        /// <see cref="RegistryValueOptions"/>
        public static string GetString(IEnumerable<RegistryLocation> registryLocations, string valueName,
            string defaultValue, RegistryValueOptions options)
        {
            // Existence is checked without options, and then the value is read with them. The
            // options therefore only change how a found value is returned, not which location is
            // chosen.
            foreach (RegistryLocation registryLocation in registryLocations)
            {
                bool valueExists = ValueExists(registryLocation, valueName);
                if (valueExists)
                {
                    string result = GetString(registryLocation, valueName, defaultValue, options);
                    return result;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets the string contained by a <paramref name="registryLocation"/>.
        /// </summary>
        /// <param name="registryLocation">The registry locations to retrieve the string from.</param>
        /// <param name="valueName">The value name to get the string for.</param>
        /// <param name="defaultValue">The default string to return if the registry value could not
        /// be retrieved.</param>
        /// <param name="options">One of the <see cref="RegistryValueOptions"/> values that specifies optional retrieval for the value.</param>
        /// <returns>Returns the string value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        /// <see cref="RegistryValueOptions"/>
        public static string GetString(RegistryLocation registryLocation, string valueName,
            string defaultValue, RegistryValueOptions options)
        {
            string result = GetString(registryLocation.Hive, registryLocation.View, registryLocation.Key,
                valueName, defaultValue, options);

            return result;
        }

        /// <summary>
        /// Gets the string at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load the default string</param>
        /// <param name="options">One of the <see cref="RegistryValueOptions"/> values that specifies optional retrieval for the value.</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>The string value from the given location</returns>
        /// <see cref="RegistryValueOptions"/>
        public static string GetString(RegistryHive hive, string key, string valueName, string defaultValue,
            RegistryValueOptions options)
        {
            return GetString(hive, RegistryView.Default, key, valueName, defaultValue, options);
        }

        /// <summary>
        /// Gets the string at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load the default string</param>
        /// <param name="options">One of the <see cref="RegistryValueOptions"/> values that specifies optional retrieval for the value.</param>
        /// <returns>The string value from the given location</returns>
        /// <see cref="RegistryValueOptions"/>
        public static string GetString(RegistryHive hive, RegistryView view, string key, string valueName,
            string defaultValue, RegistryValueOptions options)
        {
            // The default is returned when the key or value is missing, when the read throws, and
            // when the cast fails.
            string retVal = defaultValue;

            try
            {
                // The cast fails for non-string kinds such as REG_DWORD or REG_MULTI_SZ. The
                // exception is logged with a path built from hive, key and value name, and
                // defaultValue is returned.
                retVal = (string)GetObject(hive, view, key, valueName, defaultValue, options);
            }
            catch (Exception ex)
            {
                // Path.Combine joins the hive name, key and value name with backslashes only to
                // label the log entry. Nothing is opened with this path.
                ExceptionHandler.HandleException(ex, Path.Combine(hive.ToString(), key, valueName));
            }
            return retVal;
        }

        #endregion
        #endregion

        #region Multistring

        /// <summary>
        /// Gets a string array at the given hive, key and valuename
        /// </summary>
        /// <param name="registryLocations">The registry locations to get the string array for.</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load the default string array</param>
        /// <returns>Returns the string array value from the given location, or the defaultValue if none could be
        /// retrieved</returns>
        public static string[] GetMultiString(IEnumerable<RegistryLocation> registryLocations,
            string valueName, string[] defaultValue)
        {
            // First location with the value wins. A wrong-kind value there still returns
            // defaultValue, and later locations are not searched.
            foreach (RegistryLocation registryLocation in registryLocations)
            {
                bool valueExists = ValueExists(registryLocation, valueName);
                if (valueExists)
                {
                    string[] result = GetMultiString(registryLocation, valueName, defaultValue);
                    return result;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a string array at the given hive, key and valuename
        /// </summary>
        /// <param name="registryLocation">The registry location to get the string array for.</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load the default string array</param>
        /// <returns>Returns the string array value from the given location, or the defaultValue if none could be
        /// retrieved</returns>
        public static string[] GetMultiString(RegistryLocation registryLocation, string valueName, string[] defaultValue)
        {
            string[] result = GetMultiString(registryLocation.Hive, registryLocation.View, registryLocation.Key,
                valueName, defaultValue);

            return result;
        }

        /// <summary>
        /// Gets a string array at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load the default string array</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>String array value from the given location</returns>
        public static string[] GetMultiString(RegistryHive hive, string key, string valueName, string[] defaultValue)
        {
            return GetMultiString(hive, RegistryView.Default, key, valueName, defaultValue);
        }

        /// <summary>
        /// Gets a string array at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load the default string array</param>
        /// <returns>String array value from the given location</returns>
        public static string[] GetMultiString(RegistryHive hive, RegistryView view, string key, string valueName, string[] defaultValue)
        {
            string[] retVal = defaultValue;

            try
            {
                // Only REG_MULTI_SZ reads back as string[]. Any other kind fails the cast and
                // yields defaultValue after logging.
                retVal = (string[])GetObject(hive, view, key, valueName, defaultValue);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return retVal;
        }

        #endregion

        #region Byte array

        /// <summary>
        /// Gets a byte array at the given hive, key and valuename
        /// </summary>
        /// <param name="registryLocations">The registry locations to get the byte array for.</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load the default bytes array</param>
        /// <returns>Returns the byte array value from the given location, or the default value
        /// if the value could not be retrieved.</returns>
        public static byte[] GetBinary(IEnumerable<RegistryLocation> registryLocations,
            string valueName, byte[] defaultValue)
        {
            // Order-dependent, as in the other multi-location getters: only the first location
            // that holds the value is read.
            foreach (RegistryLocation registryLocation in registryLocations)
            {
                bool valueExists = ValueExists(registryLocation, valueName);
                if (valueExists)
                {
                    byte[] result = GetBinary(registryLocation, valueName, defaultValue);
                    return result;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a byte array at the given hive, key and valuename
        /// </summary>
        /// <param name="registryLocation">The registry location to get the byte array for.</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load the default bytes array</param>
        /// <returns>Returns the byte array value from the given location, or the default value
        /// if the value could not be retrieved.</returns>
        public static byte[] GetBinary(RegistryLocation registryLocation, string valueName, byte[] defaultValue)
        {
            byte[] result = GetBinary(registryLocation.Hive, registryLocation.View, registryLocation.Key,
                valueName, defaultValue);
            return result;
        }

        /// <summary>
        /// Gets a byte array at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load the default bytes array</param>
        /// <remarks>Use the default view for the overload.</remarks>
        /// <returns>Bytearray value from the given location</returns>
        public static byte[] GetBinary(RegistryHive hive, string key, string valueName, byte[] defaultValue)
        {
            return GetBinary(hive, RegistryView.Default, key, valueName, defaultValue);
        }

        /// <summary>
        /// Gets a byte array at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value not exists then load the default bytes array</param>
        /// <returns>Bytearray value from the given location</returns>
        public static byte[] GetBinary(RegistryHive hive, RegistryView view, string key, string valueName, byte[] defaultValue)
        {
            byte[] retVal = defaultValue;

            try
            {
                // Only REG_BINARY reads back as byte[] here. Other kinds fail the cast, and
                // defaultValue is returned after logging.
                retVal = (byte[])GetObject(hive, view, key, valueName, defaultValue);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }

        #endregion

        #endregion

        #region Utility functions
        /// <summary>
        /// Determines if the given value exists or not
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="key">Key</param>
        /// <param name="value">Value name</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>If the value exists in the given hive and key</returns>
        public static bool ValueExists(RegistryHive hive, string key, string value)
        {
            return (ValueExists(hive, RegistryView.Default, key, value));
        }

        /// <summary>
        /// Determines if the given value exists or not
        /// </summary>
        /// <param name="registryLocation">The registry location with hive, view and key to check.</param>
        /// <param name="valueName">The value name to check existence for.</param>
        /// <returns>Returns true if the value name exists, or false if it does not.</returns>
        public static bool ValueExists(RegistryLocation registryLocation, string valueName)
        {
            bool result = ValueExists(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName);
            return result;
        }

        /// <summary>
        /// Determines if the given value exists or not
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">Value name</param>
        /// <returns>True if the value exists, else False.</returns>
        public static bool ValueExists(RegistryHive hive, RegistryView view, string key, string valueName)
        {
            // Opens the key read-only. Access-denied and similar errors are logged, and the method
            // then returns false, the same result as a missing value.
            string uID = null;

            bool retVal = false;

            RegistryKey tempKey = null;

            try
            {
                bool keyExists = OpenRegKey(hive, view, key, false, out tempKey);
                if (keyExists)
                {
                    // This loop runs at most once, since both paths break out of it. It only
                    // serves as a block that can be left early.
                    while (true)
                    {
                        // GetValue returns null for a missing name, so a missing value and a
                        // missing key both read as false. A null or empty valueName checks the
                        // key's default value.
                        bool valueExists = (tempKey.GetValue(valueName) != null);
                        if (!valueExists)
                        {
                            break;
                        }

                        retVal = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                uID = ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(ex, Resources.REGOPS_VALUE_EXISTS_EXC, uID, valueName);
            }
            finally
            {
                // Clean up.
                CloseRegistryKey(ref tempKey);
            }

            return retVal;
        }

        /// <summary>
        /// Determines if a key exists.
        /// </summary>
        /// <param name="hive">The registry hive of the key.</param>
        /// <param name="key">The key to check.</param>
        /// <returns>True if the key exists, or false if it does not exist.</returns>
        public static bool KeyExists(RegistryHive hive, string key)
        {
            return KeyExists(hive, RegistryView.Default, key);
        }

        /// <summary>
        /// Determines if a key exists.
        /// </summary>
        /// <param name="registryLocation">The registry location to check.</param>
        /// <returns>True if the key exists, or false if it does not exist.</returns>
        public static bool KeyExists(RegistryLocation registryLocation)
        {
            return KeyExists(registryLocation.Hive, registryLocation.View, registryLocation.Key);
        }

        /// <summary>
        /// Determines if a subkey exists.
        /// </summary>
        /// <param name="registryLocation">The parent registry location to check.</param>
        /// <param name="subkeyName">The subkey to check.</param>
        /// <returns>True if the key exists, or false if it does not exist.</returns>
        public static bool SubkeyExists(RegistryLocation registryLocation, string subkeyName)
        {
            // The subkey name is appended with a backslash, e.g. key "Software\App" and subkey
            // "Cache" check "Software\App\Cache".
            return KeyExists(registryLocation.Hive, registryLocation.View,
                System.IO.Path.Combine(registryLocation.Key, subkeyName));
        }

        /// <summary>
        /// Determines if a key exists.
        /// </summary>
        /// <param name="hive">The registry hive of the key.</param>
        /// <param name="view">The registry view to check.</param>
        /// <param name="key">The key to check.</param>
        /// <returns>True if the key exists, or false if it does not exist.</returns>
        public static bool KeyExists(RegistryHive hive, RegistryView view, string key)
        {
            string uID = null;

            bool result = false;

            RegistryKey registryKey = null;

            try
            {
                // Opened read-only. A key that exists but cannot be opened, for example because of
                // access denied, is logged and reported as false, the same as a missing key.
                bool keyExists = OpenRegKey(hive, view, key, false, out registryKey);
                if (keyExists)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                uID = ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(ex, Resources.REGOPS_SET_OBJECT_EXC, uID);
            }
            finally
            {
                // Clean up.
                CloseRegistryKey(ref registryKey);
            }

            return result;            
        }

        /// <summary>
        /// Creates the specified key.
        /// </summary>
        /// <param name="registryLocation">The registry location to create.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>True if the key was created, or false if it could not be created.</returns>
        public static bool CreateKey(RegistryLocation registryLocation, bool createVolatile = false)
        {
            return CreateKey(registryLocation.Hive, registryLocation.View, registryLocation.Key, createVolatile);
        }

        /// <summary>
        /// Creates the specified key.
        /// </summary>
        /// <param name="hive">The registry hive of the key to create.</param>
        /// <param name="key">The key to create.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>True if the key was created, or false if it could not be created.</returns>
        public static bool CreateKey(RegistryHive hive, string key, bool createVolatile = false)
        {
            return CreateKey(hive, RegistryView.Default, key, createVolatile);
        }

        /// <summary>
        /// Creates the specified key.
        /// </summary>
        /// <param name="hive">The registry hive of the key to create.</param>
        /// <param name="view">The registry view to create.</param>
        /// <param name="key">The key to create.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>True if the key was created, or false if it could not be created.</returns>
        public static bool CreateKey(RegistryHive hive, RegistryView view, string key, bool createVolatile = false)
        {
            string uID = null;

            bool result = false;

            RegistryKey registryKey = null;

            try
            {
                // CreateSubKey also succeeds for an existing key, so true means "exists now", not
                // "newly created". createVolatile only affects path segments that are created by
                // this call.
                bool keyExists = OpenRegKey(hive, view, key, true, out registryKey, createVolatile);

                if (keyExists)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                uID = ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(ex, Resources.REGOPS_SET_OBJECT_EXC, uID);
            }
            finally
            {
                // Clean up.
                CloseRegistryKey(ref registryKey);
            }

            return result;
        }

        /// <summary>
        /// Removes a specified branch of registry keys, or a leaf key along with all of its subkeys from the specified registry hive.
        /// </summary>
        /// <remarks>This is a recursive operation that will delete the sub key plus all keys and values below it.</remarks>
        /// <param name="hive">The hive to get the keys and child keys from</param>
        /// <param name="key">The key/subkey to delete</param>
        /// <param name="excludeKeys">Specifies sub-keys of the <paramref name="key"/> that should be excluded
        /// from deletion.</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>If the delete operation was successful or not</returns>
        public static bool DeleteKey(RegistryHive hive, string key, IEnumerable<string> excludeKeys = null)
        {
            return DeleteKey(hive, RegistryView.Default, key, excludeKeys);
        }

        public static bool DeleteKey(RegistryHive hive, RegistryView view, string key, IEnumerable<string> excludeKeys = null)
        {
            bool deleted;
            List<string> excludeKeysLowerCase = null;
            if (excludeKeys != null)
            {
                excludeKeysLowerCase = excludeKeys.Select(s => s.ToLowerInvariant()).ToList();
            }

            bool retVal = DeleteKeyPrivate(hive, view, key, excludeKeysLowerCase, out deleted);
            return retVal;
        }

        /// <summary>
        /// Removes a specified branch of registry keys, or a leaf key along with all of its subkeys from the specified registry hive.
        /// </summary>
        /// <remarks>This is a recursive operation that will delete the sub key plus all keys and values below it.</remarks>
        /// <param name="registryLocation">The registry location to delete.</param>
        /// <param name="excludeKeys">Specifies sub-keys of the <paramref name="registryLocation"/> key that should
        /// be excluded from deletion.</param>
        /// <returns>Returns true if the key was successfully deleted, and false if it could not be deleted.</returns>
        public static bool DeleteKey(RegistryLocation registryLocation, IEnumerable<string> excludeKeys = null)
        {
            return DeleteKey(registryLocation.Hive, registryLocation.View, registryLocation.Key, excludeKeys);
        }

        /// <summary>
        /// Performs registry key deletion.
        /// </summary>
        /// <param name="hive">The hive to get the keys and child keys from</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key/subkey to delete</param>
        /// <param name="excludeKeysLowerCase">Specifies sub-keys of the <paramref name="key"/> that should be excluded
        /// from deletion.</param>
        /// <param name="deleted">Whether the specified key was deleted.</param>
        /// <returns>If the delete operation was successful or not</returns>
        private static bool DeleteKeyPrivate(RegistryHive hive, RegistryView view, 
            string key, List<string> excludeKeysLowerCase, out bool deleted)
        { 
            // Recursive worker for DeleteKey. The return value reports whether the operation ran
            // without errors, and deleted reports whether this exact key is gone. A key kept
            // because of an exclusion returns true with deleted set to false.
            bool retVal = false;

            deleted = false;

            try
            {
                // With no exclusions, the whole tree goes in one call. DeleteSubKeyTree with
                // throwOnMissingSubKey false does not throw for a missing key, so deleting an
                // absent key counts as success and deleted is set to true.
                if (excludeKeysLowerCase == null || excludeKeysLowerCase.Count == 0)
                {
                    // The base key is disposed by the using block. If GetHiveRegKey returned null
                    // after logging, the call below throws, and the outer catch logs it again and
                    // returns false.
                    using (RegistryKey registryKey = GetHiveRegKey(hive, view))
                    {
                        registryKey.DeleteSubKeyTree(key, false);
                        deleted = true;
                        retVal = true;
                    }

                    return retVal;
                }

                // The key's full path from the hive root is compared in lowercase. Entries in
                // excludeKeysLowerCase must therefore be full paths such as "software\app\keep",
                // already lowercased.
                string keyLower = key.ToLowerInvariant();
                bool keyExcluded = excludeKeysLowerCase.Any(s =>
                    String.Equals(keyLower, s));
                // An excluded key is kept whole, with its values and subkeys. It still counts as
                // success, and deleted stays false so that the parent knows not to remove itself.
                if (keyExcluded)
                {
                    // Key is in the exclude list. Keep the key.
                    retVal = true;
                    return retVal;
                }

                // GetSubKeyNames returns an empty list for a missing or unreadable key. Such a key
                // is then treated as a leaf and passed to the tree delete below, which tolerates a
                // missing key.
                List<string> subKeys = GetSubKeyNames(hive, view, key);

                bool subKeysEmpty = subKeys.Count == 0;
                if (subKeysEmpty)
                {
                    // No sub-keys. Delete the key.
                    retVal = DeleteKeyPrivate(hive, view, key, null, out deleted);
                    return retVal;
                }

                // Both flags start true and are combined with &= so that every child is visited.
                // One failure or one kept child cannot stop the remaining siblings from being
                // processed.
                bool recursiveResult = true;
                // We have some sub-keys. Recursively call delete to check for any sub-key exclusions.
                bool allSubKeysDeleted = true;
                foreach (string subKey in subKeys)
                {
                    string keyPath = Path.Combine(key, subKey);
                    bool subKeyDeleted;

                    // Each child is checked against the same exclude list. This lets an exclusion
                    // several levels deep protect its whole chain of ancestors from removal.
                    recursiveResult &= DeleteKeyPrivate(hive, view, keyPath, 
                        excludeKeysLowerCase, out subKeyDeleted);

                    // A child is counted as deleted only when it was actually removed. A child
                    // kept through an exclusion makes this false, so the parent key must stay in
                    // place.
                    allSubKeysDeleted &= subKeyDeleted;
                }

                // retVal is still false at this point, so any child error makes the whole call
                // fail. In that case this key's values are left untouched.
                if (!recursiveResult)
                {
                    // There were errors. Don't delete the key's values.
                    return retVal;
                }

                if (allSubKeysDeleted)
                {
                    // All sub-keys were deleted. Delete the key.
                    retVal = DeleteKeyPrivate(hive, view, key, null, out deleted);
                    return retVal;
                }

                // There was a least one sub-key not deleted. Delete the key's values.
                retVal = true;
                List<string> valueNames = GetValueNames(hive, view, key);

                foreach (string valueName in valueNames)
                {
                    retVal &= DeleteValue(hive, view, key, valueName);
                }
            }
            catch (Exception ex)
            {
                // Just report any un-handled errors.
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Deletes the value and name present in the given hive and key
        /// </summary>
        /// <param name="hive">The hive to get the keys and child keys from</param>
        /// <param name="key">The key/subkey to delete</param>
        /// <param name="valueName">The name of the value you want to delete</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>Returns true if successful/found else false.</returns>
        public static bool DeleteValue(RegistryHive hive, string key, string valueName)
        {
            return DeleteValue(hive, RegistryView.Default, key, valueName);
        }

        /// <summary>
        /// Deletes the value and name present in the given hive and key
        /// </summary>
        /// <param name="registryLocation">The registry location to delete.</param>
        /// <param name="valueName">The value name to delete.</param>
        /// <returns>Returns true if successful/found else false.</returns>
        public static bool DeleteValue(RegistryLocation registryLocation, string valueName)
        {
            return DeleteValue(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName);
        }

        /// <summary>
        /// Deletes the value and name present in the given hive and key
        /// </summary>
        /// <param name="hive">The hive to get the keys and child keys from</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key/subkey to delete</param>
        /// <param name="valueName">The name of the value you want to delete</param>
        /// <returns>Returns true if successful/found else false.</returns>
        public static bool DeleteValue(RegistryHive hive, RegistryView view, string key, string valueName)
        {
            // Deletes one value and leaves the key and its subkeys in place. Returns false only
            // when an exception occurs, for example access denied or the value vanishing between
            // the check and the delete.
            string uID = null;

            bool retVal = false;

            RegistryKey regKey = null;

            try
            {
                // The existence check opens and closes the key once, and the open below opens it a
                // second time. If the value disappears between the two opens, DeleteValue throws
                // and the exception is logged as a failure.
                if (ValueExists(hive, view, key, valueName))
                {
                    // Opened without create but with write access, so deleting a value never
                    // creates the key. A read-only open would make DeleteValue throw.
                    bool keyExists = OpenRegKey(hive, view, key, false, true, out regKey);
                    if (keyExists)
                    {
                        regKey.DeleteValue(valueName);
                        retVal = true;
                    }
                }
                else
                {
                    // If the value didn't exist then the result is that it wasn't deleted by us, but it does not exist
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                uID = ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(ex, Resources.REGOPS_VALUE_EXISTS_EXC, uID, valueName);
            }
            finally
            {
                // Clean up.
                CloseRegistryKey(ref regKey);
            }
            return retVal;
        }
        #endregion

        #region Generic get/set

        /// <summary>
        /// Gets an object from a <paramref name="registryLocation"/>.
        /// </summary>
        /// <param name="registryLocation">The registry location to retrieve any value from.</param>
        /// <param name="valueName">The value name to get the object for.</param>
        /// <param name="defaultValue">The default object to return if a value could not
        /// be retrieved for the specified <paramref name="valueName"/>.</param>
        /// <returns>Returns the object value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        public static object GetObject(RegistryLocation registryLocation, string valueName, object defaultValue)
        {
            object result = GetObject(registryLocation.Hive, registryLocation.View, registryLocation.Key,
                valueName, defaultValue);
            return result;
        }

        /// <summary>
        /// Gets an object from a <paramref name="registryLocation"/>.
        /// </summary>
        /// <param name="registryLocation">The registry location to retrieve any value from.</param>
        /// <param name="valueName">The value name to get the object for.</param>
        /// <param name="defaultValue">The default object to return if a value could not
        /// be retrieved for the specified <paramref name="valueName"/>.</param>
        /// <param name="valueKind">On return, contains the value type.</param>
        /// <returns>Returns the object value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        public static object GetObject(RegistryLocation registryLocation, string valueName, object defaultValue, 
            out RegistryValueKind valueKind)
        {
            object result = GetObject(registryLocation.Hive, registryLocation.View, registryLocation.Key,
                valueName, defaultValue, RegistryValueOptions.None, out valueKind);
            return result;
        }

        /// <summary>
        /// Gets an object from a <paramref name="registryLocation"/>.
        /// </summary>
        /// <param name="registryLocation">The registry location to retrieve any value from.</param>
        /// <param name="valueName">The value name to get the object for.</param>
        /// <param name="defaultValue">The default object to return if a value could not
        /// be retrieved for the specified <paramref name="valueName"/>.</param>
        /// <param name="options">One of the <see cref="RegistryValueOptions"/> values that specifies optional retrieval for the value.</param>
        /// <param name="valueKind">On return, contains the value type.</param>
        /// <returns>Returns the object value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        public static object GetObject(RegistryLocation registryLocation, string valueName, object defaultValue, 
            RegistryValueOptions options, out RegistryValueKind valueKind)
        {
            object result = GetObject(registryLocation.Hive, registryLocation.View, registryLocation.Key,
                valueName, defaultValue, options, out valueKind);
            return result;
        }

        /// <summary>
        /// Gets a generic object from a collection of <paramref name="registryLocations"/>.
        /// </summary>
        /// <param name="registryLocations">A collection of registry locations to retrieve any value from.</param>
        /// <param name="valueName">The value name to get the object for.</param>
        /// <param name="defaultValue">The default object to return if the registry value could not
        /// be retrieved.</param>
        /// <returns>Returns the object value, or <paramref name="defaultValue"/> if the value could
        /// not be retrieved.</returns>
        public static object GetObject(IEnumerable<RegistryLocation> registryLocations,
            string valueName, object defaultValue)
        {
            // The first location whose value exists is read through GetObject. The object is
            // returned with whatever type it was stored as.
            foreach (RegistryLocation registryLocation in registryLocations)
            {
                bool valueExists = ValueExists(registryLocation, valueName);
                if (valueExists)
                {
                    object result = GetObject(registryLocation, valueName, defaultValue);
                    return result;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets a generic object at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value does not exist this is returned</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>The generic object gathered from the given location</returns>
        public static object GetObject(RegistryHive hive, string key, string valueName, object defaultValue)
        {
            return GetObject(hive, RegistryView.Default, key, valueName, defaultValue);
        }

        /// <summary>
        /// Gets a generic object at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value does not exist this is returned</param>
        /// <param name="options">One of the <see cref="RegistryValueOptions"/> values that specifies optional retrieval for the value.</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>The generic object gathered from the given location</returns>
        public static object GetObject(RegistryHive hive, string key, string valueName, object defaultValue,
            RegistryValueOptions options)
        {
            return GetObject(hive, RegistryView.Default, key, valueName, defaultValue, options);
        }

        /// <summary>
        /// Gets a generic object at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value does not exist this is returned</param>
        /// <returns>The generic object gathered from the given location</returns>
        public static object GetObject(RegistryHive hive, RegistryView view, string key, string valueName, object defaultValue)
        {
            return GetObject(hive, view, key, valueName, defaultValue, RegistryValueOptions.None);
        }

        /// <summary>
        /// Gets a generic object at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value does not exist this is returned</param>
        /// <param name="options">One of the <see cref="RegistryValueOptions"/> values that specifies optional retrieval for the value.</param>
        /// <returns>The generic object gathered from the given location</returns>
        public static object GetObject(RegistryHive hive, RegistryView view, string key, string valueName, object defaultValue,
            RegistryValueOptions options)
        {
            RegistryValueKind valueKind;

            return GetObject(hive, view, key, valueName, defaultValue, options, out valueKind);
        }

        /// <summary>
        /// Gets a generic object at the given hive, key and valuename
        /// </summary>
        /// <param name="hive">The hive to get the keys name in string</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">Key</param>
        /// <param name="valueName">The Value name</param>
        /// <param name="defaultValue">If the value does not exist this is returned</param>
        /// <param name="options">One of the <see cref="RegistryValueOptions"/> values that specifies optional retrieval for the value.</param>
        /// <param name="valueKind">On return, contains the value type.</param>
        /// <returns>The generic object gathered from the given location</returns>
        /// <see cref="RegistryValueOptions"/>
        public static object GetObject(RegistryHive hive, RegistryView view, string key, string valueName, object defaultValue, 
            RegistryValueOptions options, out RegistryValueKind valueKind)
        {
            // Returns defaultValue as-is, with no type check, when the value is missing or an
            // error occurs. Callers that cast the result must expect either the stored type or the
            // type of their own default.
            string uID = null;

            object result = defaultValue;

            // valueKind is assigned before the try block so the out parameter has a value on every
            // path, including exceptions.
            valueKind = RegistryValueKind.Unknown;

            RegistryKey registryKey = null;

            try
            {
                bool keyExists = OpenRegKey(hive, view, key, false, out registryKey);
                if (keyExists)
                {
                    // The first read only tests for existence and ignores the options. The second
                    // read applies the options, so an existing REG_EXPAND_SZ is expanded only when
                    // DoNotExpandEnvironmentNames is absent.
                    bool valueExists = registryKey.GetValue(valueName) != null;
                    if (valueExists)
                    {
                        result = registryKey.GetValue(valueName, defaultValue, options);
                        // valueKind is set only for values that exist. It stays Unknown when the
                        // key or value is missing, or when the read throws. In those cases the
                        // result is defaultValue.
                        valueKind = registryKey.GetValueKind(valueName);
                    }
                }
            }
            catch (Exception ex)
            {
                uID = ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(ex, Resources.REGOPS_SET_OBJECT_EXC, uID, valueName);
            }
            finally
            {
                // Clean up.
                CloseRegistryKey(ref registryKey);
            }

            return result;            
        }

        /// <summary>
        /// Sets a value in a <paramref name="registryLocation"/>.
        /// </summary>
        /// <param name="registryLocation">The registry location.</param>
        /// <param name="valueName">The name of the value.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="valueKind">The value type.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if the set operation succeeded, otherwise false is returned.</returns>
        public static bool SetObject(RegistryLocation registryLocation, string valueName, object value, 
            RegistryValueKind valueKind, bool createVolatile = false)
        {
            bool result = SetRegistryObject(registryLocation.Hive, registryLocation.View, registryLocation.Key,
                valueName, value, valueKind, createVolatile);

            return result;
        }

        /// <summary>
        /// Sets a value in a <paramref name="registryLocation"/>.
        /// </summary>
        /// <param name="registryLocation">The registry location.</param>
        /// <param name="valueName">The name of the value.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if the set operation succeeded, otherwise false is returned.</returns>
        public static bool SetObject(RegistryLocation registryLocation, string valueName, object value,
            bool createVolatile = false)
        {
            // No kind is given, so SetValue picks one from the runtime type of value. Types it
            // does not recognize are stored as their string form.
            bool result = SetRegistryObject(registryLocation.Hive, registryLocation.View, registryLocation.Key,
                valueName, value, RegistryValueKind.Unknown, createVolatile);

            return result;
        }

        /// <summary>
        /// Sets a value in a registry key.
        /// </summary>
        /// <param name="hive">The registry hive.</param>
        /// <param name="key">The key/subkey/path.</param>
        /// <param name="valueName">The name of the value to set.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <remarks>Use the default view for this overload.</remarks>
        /// <returns>Returns true if the set operation succeeded, otherwise false is returned.</returns>
        public static bool SetRegistryObject(RegistryHive hive, string key, string valueName, object value,
            bool createVolatile = false)
        {
            // The kind is left to SetValue's type inference, and the Default view is used.
            bool result = SetRegistryObject(hive, RegistryView.Default, key, valueName, value,
                RegistryValueKind.Unknown, createVolatile);

            return result;
        }

        /// <summary>
        /// Sets a value in a registry key.
        /// </summary>
        /// <param name="hive">The registry hive.</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key/subkey/path.</param>
        /// <param name="valueName">The name of the value to set.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>Returns true if the set operation succeeded, otherwise false is returned.</returns>
        public static bool SetRegistryObject(RegistryHive hive, RegistryView view, string key, string valueName, object value,
            bool createVolatile = false)
        {
            bool result = SetRegistryObject(hive, view, key, valueName, value,
                RegistryValueKind.Unknown, createVolatile);

            return result;
        }

        /// <summary>
        /// Sets an object in the given regkey and hive with a <see cref="RegistryValueKind"/>
        /// </summary>
        /// <param name="hive">The hive to get the key and set the value</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key to get the value from</param>
        /// <param name="valueName">The value to get</param>
        /// <param name="value">The generic type to save</param>
        /// <param name="valueKind">The kind of value to save as in the registry</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>If the set operation was successful or not</returns>
        private static bool SetRegistryObject(RegistryHive hive, RegistryView view, string key, string valueName, object value,
            RegistryValueKind valueKind, bool createVolatile)
        {
            // All typed setters end here. Errors are logged and reported as false rather than
            // thrown to the caller.
            string uID = null;

            bool result = false;

            RegistryKey registryKey = null;

            try
            {
                // The key is opened for write with create, so the full key path is created when
                // missing, and volatile when createVolatile is set. A value write can therefore
                // create keys as a side effect.
                bool keyExists = OpenRegKey(hive, view, key, true, out registryKey, createVolatile);
                if (keyExists)
                {
                    // With RegistryValueKind.Unknown, SetValue infers the kind from the .NET type:
                    // int becomes REG_DWORD, string becomes REG_SZ, string[] becomes REG_MULTI_SZ
                    // and byte[] becomes REG_BINARY. An explicit kind that does not fit the object
                    // throws ArgumentException, which is logged, and false is returned.
                    registryKey.SetValue(valueName, value, valueKind);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                uID = ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(ex, Resources.REGOPS_SET_OBJECT_EXC, uID, valueName);
            }
            finally
            {
                // Clean up.
                CloseRegistryKey(ref registryKey);
            }

            return result;
        }
        #endregion

        #endregion

        /// <summary>
        /// Opens the given registry key (<see cref="RegistryKey"/>)
        /// </summary>
        /// <param name="hive">The hive to get the key from</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key to open</param>
        /// <param name="openForWrite"><b>True</b> if you need write access. Otherwise opens as read only</param>
        /// <param name="registryKey">The retrieved registrykey</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>If the registrykey is sucessfully fetched this returns true. Otherwise false</returns>
        private static bool OpenRegKey(RegistryHive hive, RegistryView view, string key, bool openForWrite, out RegistryKey registryKey,
            bool createVolatile = false)
        {
            // The flag is passed twice: asking for write access also means creating the key if it
            // is missing. Callers that need write access without creating the key use the
            // six-argument overload directly.
            return (OpenRegKey(hive, view, key, openForWrite, openForWrite, out registryKey, createVolatile));
        }

        /// <summary>
        /// Opens the given registry key (<see cref="RegistryKey"/>)
        /// </summary>
        /// <param name="hive">The hive to get the key from</param>
        /// <param name="view">The registry view to use.</param>
        /// <param name="key">The key to open</param>
        /// <param name="createIfNotExists"><b>True</b> if you wish to create the key if it doesn't exist while opening</param>
        /// <param name="allowWrite">True if writes are allowed to the key</param>
        /// <param name="registryKey">The retrieved registrykey</param>
        /// <param name="createVolatile">Whether to create a volatile registry key if the key-path is not found while
        /// opening the key.</param>
        /// <returns>If the registrykey is sucessfully fetched this returns true. Otherwise false</returns>
        private static bool OpenRegKey(RegistryHive hive, RegistryView view, string key, bool createIfNotExists, bool allowWrite,
            out RegistryKey registryKey, bool createVolatile = false)
        {
            // Returns true only when a non-null key is handed back in registryKey. A null base key
            // from GetHiveRegKey also leads to false.
            bool retVal = false;

            RegistryKey pRegKey = null;
            bool isNull, create;

            registryKey = null;

            try
            {
                pRegKey = GetHiveRegKey(hive, view);

                // GetHiveRegKey logs and returns null when the base key cannot be opened. That
                // case ends in false here without a second log entry.
                isNull = pRegKey == null;
                if (!isNull)
                {
                    create = createIfNotExists;

                    if (create)
                    {
                        // CreateSubKey opens the key if it already exists and creates the whole
                        // missing path otherwise. In both cases the returned key is writable,
                        // whatever allowWrite says. RegistryOptions.Volatile only affects keys
                        // that this call creates. Windows also refuses to create a non-volatile
                        // key under a volatile parent.
                        registryKey = pRegKey.CreateSubKey(key, RegistryKeyPermissionCheck.Default,
                            createVolatile ? RegistryOptions.Volatile : RegistryOptions.None);
                    }
                    else
                    {
                        // OpenSubKey returns null for a missing key rather than throwing. That
                        // null is what turns into a false return below.
                        registryKey = pRegKey.OpenSubKey(key, allowWrite);
                    }

                    bool regKeyNull = registryKey == null;
                    if (!regKeyNull)
                    {
                        retVal = true;
                    }
                }
            }
            finally
            {
                // Only the hive's base key is closed here. The subkey handed back in registryKey
                // has its own handle, so it stays open and the caller must close it. There is no
                // catch block, so an exception from the open reaches the caller, who logs it.
                CloseRegistryKey(ref pRegKey);
            }

            return retVal;
        }

        /// <summary>
        /// Gets the base registry key out of the given hive
        /// </summary>
        /// <param name="hive">The hive to get the base key from</param>
        /// <param name="view">The registry view to use.</param>
        /// <returns>The registry base key</returns>
        private static RegistryKey GetHiveRegKey(RegistryHive hive, RegistryView view)
        {
            RegistryKey retVal = null;

            try
            {
                // OpenBaseKey selects the 32-bit or 64-bit view. An exception here, for example an
                // invalid hive or view combination, is logged and null is returned instead of the
                // exception propagating.
                retVal = RegistryKey.OpenBaseKey(hive, view);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Internal class used to perform registry information queries.
        /// </summary>
        private static partial class NativeMethods
        {
            /// <summary>
            /// Retrieves information about the registry key.
            /// </summary>
            /// <param name="hKey">A handle to an open registry key.</param>
            /// <param name="lpClass">A pointer to a buffer that receives the class name of the key.</param>
            /// <param name="lpcbClass">A pointer to a variable that specifies the size, in characters, of the buffer pointed to by the lpClass parameter.</param>
            /// <param name="lpReservedMustBeZero">This parameter is reserved and must be null.</param>
            /// <param name="lpcSubKeys">A pointer to a variable that receives the number of subkeys that are contained by the specified key.</param>
            /// <param name="lpcbMaxSubKeyLen">A pointer to a variable that receives the size of the key's subkey with the longest name.</param>
            /// <param name="lpcbMaxClassLen">A pointer to a variable that receives the size of the longest string that specifies a subkey class.</param>
            /// <param name="lpcValues">A pointer to a variable that receives the number of values that are associated with the key.</param>
            /// <param name="lpcbMaxValueNameLen">A pointer to a variable that receives the size of the key's longest value name</param>
            /// <param name="lpcbMaxValueLen">A pointer to a variable that receives the size of the longest data component among the key's values</param>
            /// <param name="lpcbSecurityDescriptor">A pointer to a variable that receives the size, in bytes, of the key's security descriptor.</param>
            /// <param name="lpftLastWriteTime">A FILETIME structure that receives the last write time. The time is a 64-bit value that represents the number of 100-nanosecond ticks that have elapsed since 12:00 midnight, January 1, 1601 A.D. in Coordinated Universal Time (UTC).</param>
            /// <returns></returns>
            [System.Runtime.InteropServices.DllImportAttribute("advapi32.dll", EntryPoint = "RegQueryInfoKey", CharSet = System.Runtime.InteropServices.CharSet.Auto, BestFitMapping = false)]
            private static extern int RegQueryInfoKey(
                SafeRegistryHandle hKey,
                [System.Runtime.InteropServices.OutAttribute()] System.Text.StringBuilder lpClass,
                int[] lpcbClass,
                IntPtr lpReservedMustBeZero,
                ref int lpcSubKeys,
                int[] lpcbMaxSubKeyLen,
                int[] lpcbMaxClassLen,
                ref int lpcValues,
                int[] lpcbMaxValueNameLen,
                int[] lpcbMaxValueLen,
                int[] lpcbSecurityDescriptor,
                int[] lpftLastWriteTime);            
        }
    }
}
