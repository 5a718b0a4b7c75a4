using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

namespace GalvoMex
{
    /// <summary>
    /// This class provides static must-have registry based helper functions.
    /// </summary>
    public static partial class RegistryOperations
    {
        #region Functions to Return Appropriate Operations Object
        /// <summary>
        /// This function provides an IRegistryKeyReadOperations object to manipulate registry key for read operations.
        /// </summary>
        /// <param name="location">Registry key location for doing read operations.</param>
        /// <returns>Object for read operations with registry key.</returns>
        public static IRegistryKeyReadOperations OpenKeyForReadOperations(RegistryLocation location)
        {
            // The returned object wraps the location passed in. Nothing is opened here.
            IRegistryKeyReadOperations readOperationsObject = new Registry.RegistryKeyReadOperations(location);
            return readOperationsObject;
        }

        /// <summary>
        /// This function provides an IRegistryKeyModifyOperations object to manipulate registry key for modify operations.
        /// </summary>
        /// <param name="location">Registry key location for doing modify operations.</param>
        /// <param name="createVolatile">True if the registry key need to be volatile. Only relevant if the key doesn't exists already.</param>
        /// <returns>Object for modify operations with registry key.</returns>
        public static IRegistryKeyModifyOperations OpenKeyForModifyOperations(RegistryLocation location, bool createVolatile = false)
        {
            // createVolatile is handed to the object and matters only if a key is created later.
            IRegistryKeyModifyOperations modifyOperationsObject = new Registry.RegistryKeyModifyOperations(location, createVolatile);
            return modifyOperationsObject;
        }

        /// <summary>
        /// This function provides an IRegistryKeyDeleteOperations object to manipulate registry key for delete operations.
        /// </summary>
        /// <param name="location">Registry key location for doing delete operations.</param>
        /// <returns>Object for delete operations with registry key.</returns>
        public static IRegistryKeyDeleteOperations OpenKeyForDeleteOperations(RegistryLocation location)
        {
            IRegistryKeyDeleteOperations deleteOperationsObject = new Registry.RegistryKeyDeleteOperations(location);
            return deleteOperationsObject;
        }

        #endregion

        #region Parse Full Reg Key
        /// <summary>
        /// Tries to parse the hive string to a RegistryHive.
        /// </summary>
        /// <param name="hive">hive in string format.</param>
        /// <param name="registryHive">RegistryHive after parsing from string.</param>
        /// <returns>True if successfully able to parse the hive provided in string format.</returns>
        public static bool TryParseHive(string hive, out RegistryHive registryHive)
        {
            bool retVal = false;
            // Zero is not a defined RegistryHive member. It only marks "unparsed" when the method
            // returns false.
            registryHive = 0;
            try
            {
                // The comparison ignores case, so "hklm" and "HKLM" both parse. A null hive throws
                // here, is swallowed below, and gives false.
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
                    // Users and CurrentConfig are accepted only in their short forms.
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
        /// This function return the registry key information for the given location (hive, view, key).
        /// </summary>
        /// <param name="key">Key location.</param>
        /// <returns>Key information as RegKeyInfo object.</returns>
        public static RegKeyInfo GetKeyInfo(RegistryLocation location)
        {
            string regUniqueId = null;
            RegistryKey registryKey = null;
            RegKeyInfo regKeyInfo = null;
            try
            {
                // The key is opened read-only, so asking for info never creates it.
                bool opened = RegistryOperations.OpenRegKey(location.Hive, location.View, location.Key, openForWrite: false, registryKey: out registryKey);
                if (opened)
                {
                    // The result stays null when the key is missing or the query throws.
                    regKeyInfo = RegistryOperations.NativeMethods.QueryKeyInfo(registryKey);
                }
            }
            catch (Exception exc)
            {
                regUniqueId = RegistryOperations.ConstructUniqueID(location.Hive, location.View, location.Key);
                ExceptionHandler.HandleException(exc, "Failed to retrieve reg key info for location '{0}'.", regUniqueId);
            }
            finally
            {
                // The key is closed even when the native query throws.
                RegistryOperations.CloseRegistryKey(ref registryKey);
            }
            return regKeyInfo;
        }
        #endregion

        #region Parse Full Reg Key

        /// <summary>
        /// Constructs full registry key.
        /// E.g. `HKEY_LOCAL_MACHINE\SOFTWARE\AdoptOpenJDK\JRE x64\JavaHome`
        /// </summary>
        /// <param name="hive">e.g. `HKEY_LOCAL_MACHINE`.</param>
        /// <param name="registryKey">e.g. `SOFTWARE\AdoptOpenJDK\JRE x64`.</param>
        /// <returns></returns>
        public static string ConstructFullRegKey(RegistryHive hive, string key)
        {
            // The hive is written in short form. For example, LocalMachine and "SOFTWARE\X" give
            // "HKLM\SOFTWARE\X", which SplitFullRegKey parses back to the same pair.
            return string.Format(@"{0}\{1}", RegistryOperations.HiveToString(hive), key);
        }

        /// <summary>
        /// Separates full registry key (e.g. `HKLM\SOFTWARE\AdoptOpenJDK\JRE x64) into registry hive and registry key (e.g. 'SOFTWARE\AdoptOpenJDK\JRE x64).
        /// </summary>
        /// <param name="fullRegKey"></param>
        /// <param name="hive">Registry hive e.g. `HKEY_LOCAL_MACHINE`.</param>
        /// <param name="registryKey">Registry key e.g. `SOFTWARE\AdoptOpenJDK\JRE x64`.</param>
        /// <returns></returns>
        public static bool SplitFullRegKey(string fullRegKey, out RegistryHive hive, out string registryKey)
        {
            bool retVal = false;
            hive = 0;
            registryKey = string.Empty;

            try
            {
                // Null, empty or all-whitespace input is rejected before Split, so
                // fullRegKeyElements[0] always exists after this point.
                if (string.IsNullOrWhiteSpace(fullRegKey))
                {
                    return false;
                }

                // For example, "HKLM\SOFTWARE\X" splits into "HKLM", "SOFTWARE" and "X", giving
                // LocalMachine and "SOFTWARE\X". A bare "HKLM" gives an empty key.
                var fullRegKeyElements = fullRegKey.Split(new char[1] { '\\' });
                if (!RegistryOperations.TryParseHive(fullRegKeyElements[0], out hive))
                {
                    return false;
                }

                // Rejoining from index 1 keeps the original separators. A trailing backslash
                // survives as a trailing empty element, so "HKLM\A\" gives "A\".
                registryKey = string.Join(@"\", fullRegKeyElements, 1, fullRegKeyElements.Length - 1);
                retVal = true;
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }
            return retVal;
        }

        /// <summary>
        /// Gets the string form for the hive.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <returns>Registry hive in string form.</returns>
        public static string HiveToString(RegistryHive registryHive)
        {
            // A hive that is not listed below, such as PerformanceData, comes out as "HKLM".
            string stringRegistryHive = "HKLM";
            switch (registryHive)
            {
                case RegistryHive.CurrentConfig:
                    stringRegistryHive = "HKCC";
                    break;
                case RegistryHive.CurrentUser:
                    stringRegistryHive = "HKCU";
                    break;
                case RegistryHive.LocalMachine:
                    stringRegistryHive = "HKLM";
                    break;
                case RegistryHive.ClassesRoot:
                    stringRegistryHive = "HKCR";
                    break;
                case RegistryHive.Users:
                    stringRegistryHive = "HKU";
                    break;
            }
            return stringRegistryHive;
        }
        #endregion

        #region Copy, Rename Functions

        /// <summary>
        /// This function recursively copies complete subkey tree (all it's child subkeys) to the target subkey tree.
        /// </summary>
        /// <param name="sourceLocation">Source registry key location.</param>
        /// <param name="targetLocation">Target registry key location.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if everything in the sub-key tree (registry key tree) is copied successfully. In case of any failure returns false.</returns>
        public static bool CopySubKeyTree(RegistryLocation sourceLocation, RegistryLocation targetLocation, bool createVolatile = false, IEnumerable<string> excludeSourceKeys = null)
        {
            // These null checks sit here because the overloads below take hive, view and key
            // separately and cannot detect a missing location object.
            if (sourceLocation == null)
            {
                throw new ArgumentNullException("sourceLocation");
            }

            if (targetLocation == null)
            {
                throw new ArgumentNullException("targetLocation");
            }

            return RegistryOperations.CopySubKeyTree(
                sourceLocation.Hive,
                sourceLocation.View,
                sourceLocation.Key,

                targetLocation.Hive,
                targetLocation.View,
                targetLocation.Key,
                createVolatile: createVolatile,
                excludeSourceKeys: excludeSourceKeys
                );
        }

        /// <summary>
        /// This function copies registry sub key recursively to another sub key.
        /// </summary>
        /// <param name="sourceHive">Source registry hive.</param>
        /// <param name="registryFromKeyName">Source key relative to registry hive.</param>
        /// <param name="targetHive">Destination registry hive.</param>
        /// <param name="targetKeyName">Destination key relative to registry hive to which source need to be copied.</param>
        /// <param name="createVolatile">Create volatile registry key at the destination (if it does not exists).</param>
        /// <returns>True if everything in the sub-key tree (registry key tree) is copied successfully. In case of any failure returns false.</returns>
        public static bool CopySubKeyTree(RegistryHive sourceHive, string registryFromKeyName, RegistryHive targetHive, string targetKeyName, bool createVolatile = false, IEnumerable<string> excludeSourceKeys = null)
        {
            // RegistryView.Default follows the bitness of the process, so a 32-bit process may see
            // a different key than a 64-bit one.
            return RegistryOperations.CopySubKeyTree(sourceHive, RegistryView.Default, registryFromKeyName, targetHive, RegistryView.Default, targetKeyName, createVolatile, excludeSourceKeys);
        }

        /// <summary>
        /// This function copies registry sub key recursively to another sub key.
        /// </summary>
        /// <param name="sourceHive">Source registry hive.</param>
        /// <param name="sourceView">Source registry key view.</param>
        /// <param name="sourceKeyName">Source key relative to registry hive from which to copy.</param>
        /// <param name="targetHive">Destination registry hive.</param>
        /// <param name="targetView">Destination registry hive view. Isn't used if key already exists. This matters only for creation.</param>
        /// <param name="targetKeyName">Destination key relative to registry hive to which source need to be copied.</param>
        /// <param name="createVolatile">Create volatile registry key at the destination.</param>
        /// <returns>True if everything in the sub-key tree (registry key tree) is copied successfully. In case of any failure returns false.</returns>
        public static bool CopySubKeyTree(RegistryHive sourceHive, RegistryView sourceView, string sourceKeyName, RegistryHive targetHive, RegistryView targetView, string targetKeyName, bool createVolatile = false, IEnumerable<string> excludeSourceKeys = null)
        {
            IEnumerable<string> excludeSourceKeysLowerCase;

            if (excludeSourceKeys != null)
            {
                // The exclusions are lower-cased once here, not at every comparison during the
                // recursion. ToList fixes the sequence so a lazy enumerable is not re-evaluated
                // for every subkey.
                excludeSourceKeysLowerCase = excludeSourceKeys.Select(s => s.ToLowerInvariant()).ToList();
            }
            else
            {
                // An empty sequence instead of null lets the recursive method call Any without
                // checking for null.
                excludeSourceKeysLowerCase = Enumerable.Empty<string>();
            }

            return
                RegistryOperations.CopySubKeyTreePrivate(
                    sourceHive,
                    sourceView,
                    sourceKeyName,
                    targetHive,
                    targetView,
                    targetKeyName,
                    createVolatile,
                    excludeSourceKeysLowerCase
                );
        }

        /// <summary>
        /// This function copies registry sub key recursively to another sub key.
        /// </summary>
        /// <param name="sourceHive">Source registry hive.</param>
        /// <param name="sourceView">Source registry key view.</param>
        /// <param name="sourceKeyName">Source key relative to registry hive from which to copy.</param>
        /// <param name="targetHive">Destination registry hive.</param>
        /// <param name="targetView">Destination registry hive view. Isn't used if key already exists. This matters only for creation.</param>
        /// <param name="targetKeyName">Destination key relative to registry hive to which source need to be copied.</param>
        /// <param name="createVolatile">Create volatile registry key at the destination.</param>
        /// <param name="excludeSourceKeysLowerCase">Source keys to exclude from copy.</param>
        /// <returns>True if everything in the sub-key tree (registry key tree) is copied successfully. In case of any failure returns false.</returns>
        private static bool CopySubKeyTreePrivate(RegistryHive sourceHive, RegistryView sourceView, string sourceKeyName, RegistryHive targetHive, RegistryView targetView, string targetKeyName, bool createVolatile, IEnumerable<string> excludeSourceKeysLowerCase)
        {
            // This starts true so that a key with no subkeys, whose values all copied, reports
            // success.
            bool retVal = true;

            RegistryKey registryFromKey = null;
            RegistryKey registryToKey = null;

            try
            {
                // The key names are compared case-sensitively here. "Software\A" and "SOFTWARE\A"
                // at the same hive and view are treated as different locations and copied onto
                // each other.
                if (sourceHive == targetHive && sourceView == targetView && sourceKeyName == targetKeyName)
                {
                    Tracer.TraceWarning("Copy functionality does not make much sense when source {0} and target locations are same.", sourceKeyName);
                    retVal = false;
                    return retVal;
                }

                try
                {
                    if (!RegistryOperations.OpenRegKey(sourceHive, sourceView, sourceKeyName, openForWrite: false, registryKey: out registryFromKey))
                    {
                        Tracer.TraceWarning("Source key '{0}' not found.", sourceKeyName);
                        retVal = false;
                        return retVal;
                    }
                }
                catch (Exception e)
                {
                    string uniqueId = RegistryOperations.ConstructUniqueID(sourceHive, sourceView, sourceKeyName);
                    ExceptionHandler.HandleException(e, "Failed to open source key at location '{0}'.", uniqueId);
                    retVal = false;
                    return retVal;
                }

                try
                {
                    // Opening for write creates the target key, and any missing parents, when it
                    // is absent. So a false result here means the create itself failed, not that
                    // the key was missing beforehand.
                    if (!RegistryOperations.OpenRegKey(targetHive, targetView, targetKeyName, openForWrite: true, registryKey: out registryToKey, createVolatile: createVolatile))
                    {
                        string message = string.Format("Target key '{2}' not found (hive '{1}', view '{0}').", targetView, targetHive, targetKeyName);
                        // The throw is caught just below. It only routes this case through the
                        // same logging and false return as an open failure.
                        throw new ArgumentException(message, "targetKeyName");
                    }
                }
                catch (Exception e)
                {
                    string uniqueId = RegistryOperations.ConstructUniqueID(targetHive, targetView, targetKeyName);
                    ExceptionHandler.HandleException(e, "Failed to open target key at location '{0}'.", uniqueId);
                    retVal = false;
                    return retVal;
                }

                string[] valueNameList = registryFromKey.GetValueNames();
                for (int i = 0; i < valueNameList.Length; i++)
                {
                    string valueName = valueNameList[i];
                    bool exists = false;
                    // DoNotExpandEnvironmentNames keeps REG_EXPAND_SZ data in its raw "%VAR%"
                    // form. Without it the copy would store the expanded text under the
                    // ExpandString kind, and the variables would be lost.
                    object valueData = registryFromKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    // A value that disappears between GetValueNames and GetValue comes back as
                    // null and is skipped, not copied.
                    exists = (valueData != null);
                    if (!exists)
                    {
                        continue;
                    }

                    // The source kind is passed on, so the target keeps DWORD, QWORD, binary and
                    // so on. Letting SetValue infer the type from the object would turn some of
                    // them into other kinds.
                    RegistryValueKind valueKind = registryFromKey.GetValueKind(valueName);
                    registryToKey.SetValue(valueName, valueData, valueKind);
                }

                string[] subKeyNames = registryFromKey.GetSubKeyNames();

                for (int i = 0; i < subKeyNames.Length; i++)
                {
                    string subkeyName = subKeyNames[i];
                    // Path.Combine joins with a backslash, which is also the registry separator.
                    // For example, "SOFTWARE\A" and "B" give "SOFTWARE\A\B".
                    string sourceSubKey = System.IO.Path.Combine(sourceKeyName, subkeyName);
                    string targetSubKey = System.IO.Path.Combine(targetKeyName, subkeyName);

                    // Exclusions are matched against the full source path relative to the hive, in
                    // lower case, not against the bare subkey name. "software\a\b" excludes that
                    // one subkey and its whole tree, while "b" alone matches nothing.
                    bool exclude = excludeSourceKeysLowerCase.Any(s => string.Equals(s, sourceSubKey.ToLowerInvariant()));
                    if (exclude)
                    {
                        continue;
                    }

                    // Each level of recursion opens its own source and target keys. Those keys are
                    // closed in that level's finally block, so the open handles grow with the
                    // depth of the tree, not with its size.
                    retVal = RegistryOperations.CopySubKeyTreePrivate(
                        sourceHive,
                        sourceView,
                        sourceSubKey,
                        targetHive,
                        targetView,
                        targetSubKey,
                        createVolatile,
                        excludeSourceKeysLowerCase
                        );

                    // Copying stops at the first subkey that fails. Values and earlier subkeys
                    // already written stay in the target, so a false result can leave a partial
                    // copy.
                    if (!retVal)
                    {
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
                retVal = false;
            }
            finally
            {
                // Both keys are closed on every exit path, including the early returns above.
                // CloseRegistryKey takes the reference so the variable can also be nulled; nothing
                // here reads it afterwards.
                RegistryOperations.CloseRegistryKey(ref registryToKey);
                RegistryOperations.CloseRegistryKey(ref registryFromKey);
            }
            return retVal;
        }

        /// <summary>
        /// Renames a registry key.
        /// </summary>
        /// <param name="sourceHive">The hive on which the source registry key is present.</param>
        /// <param name="sourceKeyName">The source key.</param>
        /// <param name="targetHive">The hive on which the target registry key should be present.</param>
        /// <param name="targetKeyName">The target key.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if successfully able to rename a registry key, false otherwise.</returns>
        public static bool RenameRegistrykey(RegistryHive sourceHive, string sourceKeyName, RegistryHive targetHive, string targetKeyName, bool createVolatile = false)
        {
            return RegistryOperations.RenameRegistrykey(sourceHive, RegistryView.Default, sourceKeyName, targetHive, RegistryView.Default, targetKeyName, createVolatile);
        }

        /// <summary>
        /// Renames a registry key.
        /// </summary>
        /// <param name="sourceHive">The hive on which the source registry key is present.</param>
        /// <param name="sourceView">The registry hive view on which the source hive is present. Isn't used if key already exists. This matters only for creation.</param>
        /// <param name="sourceKeyName">The source key.</param>
        /// <param name="targetHive">The hive on which the target registry key should be present.</param>
        /// <param name="targetView">The registry hive view on which the target hive should be present. Isn't used if key already exists. This matters only for creation.</param>
        /// <param name="targetKeyName">The target key.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if successfully able to rename a registry key, false otherwise.</returns>
        public static bool RenameRegistrykey(RegistryHive sourceHive, RegistryView sourceView, string sourceKeyName, RegistryHive targetHive, RegistryView targetView, string targetKeyName, bool createVolatile = false)
        {
            bool retVal = false;
            try
            {
                // The source is deleted only when the copy succeeded.
                if (RegistryOperations.CopySubKeyTree(sourceHive, sourceView, sourceKeyName, targetHive, targetView, targetKeyName, createVolatile: createVolatile))
                {
                    retVal = RegistryOperations.DeleteKey(sourceHive, sourceView, sourceKeyName);
                    // This overwrites the delete result, so after a successful copy the method
                    // returns true whenever no exception escapes.
                    retVal = true;
                }
            }
            catch (Exception) { }

            return retVal;
        }
        #endregion

        #region Registry Value as String

        /// <summary>
        /// This function sets the string value in registry.
        /// </summary>
        /// <param name="hive">Hive</param>
        /// <param name="key">Key relative to hive.</param>
        /// <param name="value">Value.</param>
        /// <returns>True if value is set, false otherwise.</returns>
        public static bool SetString(RegistryHive hive, string key, string valueName, string value, bool createVolatile = false)
        {
            return SetString(hive, RegistryView.Default, key, valueName, value, createVolatile);
        }

        /// <summary>
        /// This function sets the string value in registry.
        /// </summary>
        /// <param name="hive">Hive</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Key relative to hive.</param>
        /// <param name="value">Value.</param>
        /// <returns>True if value is set, false otherwise.</returns>
        public static bool SetString(RegistryHive hive, RegistryView view, string key, string valueName, string value, bool createVolatile = false)
        {
            bool retVal = false;
            try
            {
                retVal = SetRegistryObject(hive, view, key, valueName, value, RegistryValueKind.String, createVolatile);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }

            return retVal;
        }

        /// <summary>
        /// This function sets the string value in registry.
        /// </summary>
        /// <param name="registryLocation"></param>
        /// <param name="valueName"></param>
        /// <param name="value"></param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns></returns>
        public static bool SetString(RegistryLocation registryLocation, string valueName, string value, bool createVolatile = false)
        {
            return SetString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value, createVolatile);
        }
        #endregion

        #region DWORD functions

        /// <summary>
        /// This function sets the DWORD value to registry.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="key">Registry key.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="value">Value data.</param>
        /// <returns>True if value is set succesfully, false otherwise.</returns>
        public static bool SetDWord(RegistryHive hive, string key, string valueName, int value, bool createVolatile = false)
        {
            return SetDWord(hive, RegistryView.Default, key, valueName, value, createVolatile);
        }

        /// <summary>
        /// This function sets the DWORD value to registry.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Registry key.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="value">Value data.</param>
        /// <returns>True if value is set succesfully, false otherwise.</returns>
        public static bool SetDWord(RegistryHive hive, RegistryView view, string key, string valueName, int value, bool createVolatile = false)
        {
            bool retVal = false;
            try
            {
                retVal = SetRegistryObject(hive, view, key, valueName, value, RegistryValueKind.DWord, createVolatile);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }

            return retVal;
        }

        /// <summary>
        /// This function sets the DWORD value to registry.
        /// </summary>
        /// <param name="registryLocation">Registry location.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="value">Value data.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if value is set succesfully, false otherwise.</returns>
        public static bool SetDWord(RegistryLocation registryLocation, string valueName, int value, bool createVolatile = false)
        {
            return SetDWord(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value, createVolatile);
        }

        #endregion

        #region Boolean as DWORD functions

        /// <summary>
        /// This function sets the boolean type value to registry. It's meant to set as dword.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="key">Registry key relative to the hive.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="value">Value data.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetBooleanAsDWord(RegistryHive hive, string key, string valueName, bool value, bool createVolatile = false)
        {
            return SetBooleanAsDWord(hive, RegistryView.Default, key, valueName, value, createVolatile);
        }

        /// <summary>
        /// This function sets the boolean type value to registry. It's meant to set as dword.
        /// </summary>
        /// <param name="registryLocation">Registry location.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="value">Value data.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetBooleanAsDWord(RegistryLocation registryLocation, string valueName, bool value, bool createVolatile = false)
        {
            return SetBooleanAsDWord(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value, createVolatile);
        }

        /// <summary>
        /// This function sets the boolean type value to registry. It's meant to set as dword.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Registry key relative to the hive.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="value">Value data.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetBooleanAsDWord(RegistryHive hive, RegistryView view, string key, string valueName, bool value, bool createVolatile = false)
        {
            // The bool is stored as a DWORD through ToInt. GetBooleanFromDWord reads it back with
            // ToBool.
            int dwordVal = value.ToInt();
            return RegistryOperations.SetDWord(hive, view, key, valueName, dwordVal, createVolatile);
        }
        #endregion

        #region Boolean As String functions

        /// <summary>
        /// This function sets the boolean type value to registry. It's meant to be set as string using the YesNo representation.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="key">Registry key relative to the hive.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="value">Value data.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetBooleanAsString(RegistryHive hive, string key, string valueName, bool value, bool createVolatile = false)
        {
            return RegistryOperations.SetBooleanAsString(hive, RegistryView.Default, key, valueName, value, createVolatile);
        }

        /// <summary>
        /// This function sets the boolean type value to registry. It's meant to be set as string (i.e. one of the representations from BooleanRepresentations).
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="key">Registry key relative to the hive.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="value">Value data.</param>
        /// <param name="representation">Representation of the boolean as string.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetBooleanAsString(RegistryHive hive, string key, string valueName, bool value, ExtensionMethods.BooleanStringRepresentation representation, bool createVolatile = false)
        {
            return RegistryOperations.SetBooleanAsString(hive, RegistryView.Default, key, valueName, value, representation, createVolatile);
        }

        /// <summary>
        /// This function sets the boolean type value to registry. It's meant to be set as string using the YesNo representation.
        /// </summary>
        /// <param name="registryLocation">Registry location for the registry key.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="value">Value data.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetBooleanAsString(RegistryLocation registryLocation, string valueName, bool value, bool createVolatile = false)
        {
            return RegistryOperations.SetBooleanAsString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value, createVolatile);
        }

        /// <summary>
        /// This function sets the boolean type value to registry. It's meant to be set as string (i.e. one of the representations from BooleanRepresentations).
        /// </summary>
        /// <param name="registryLocation">Registry location for the registry key.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="value">Value data.</param>
        /// <param name="representation">Representation of the boolean as string.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetBooleanAsString(RegistryLocation registryLocation, string valueName, bool value, ExtensionMethods.BooleanStringRepresentation representation, bool createVolatile = false)
        {
            return RegistryOperations.SetBooleanAsString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value, representation, createVolatile);
        }

        /// <summary>
        /// This function sets the boolean type value to registry. It's meant to be set as string using the YesNo representation.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">View for registry key.</param>
        /// <param name="key">Registry key relative to the hive.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="value">Value data.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetBooleanAsString(RegistryHive hive, RegistryView view, string key, string valueName, bool value, bool createVolatile = false)
        {
            return RegistryOperations.SetBooleanAsString(hive, view, key, valueName, value, ExtensionMethods.BooleanStringRepresentation.YesNo, createVolatile);
        }

        /// <summary>
        /// This function sets the boolean type value to registry. It's meant to be set as string (i.e. one of the representations from BooleanRepresentations).
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Registry key relative to the hive.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="value">Value data.</param>
        /// <param name="representation">Representation of the boolean as string.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetBooleanAsString(RegistryHive hive, RegistryView view, string key, string valueName, bool value, ExtensionMethods.BooleanStringRepresentation representation, bool createVolatile = false)
        {
            // The chosen representation must match how the value is read back later, since only
            // the text is stored.
            string stringVal = value.ToBoolString(representation);
            return SetString(hive, view, key, valueName, stringVal, createVolatile);
        }
        #endregion

        #region REG_Expand_SZ functions

        /// <summary>
        /// This function sets the string value in registry and is meant to be set custom.
        /// Registry value will be of type REG_EXPAND_SZ.
        /// </summary>
        /// <param name="hive">Hive</param>
        /// <param name="key">Key relative to hive.</param>
        /// <param name="valueName">Name of the registry value.</param>
        /// <param name="value">Value stored as string.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if value is set, false otherwise.</returns>
        public static bool SetExpandString(RegistryHive hive, string key, string valueName, string value, bool createVolatile = false)
        {
            return SetExpandString(hive, RegistryView.Default, key, valueName, value, createVolatile);
        }

        /// <summary>
        /// This function sets the string value in registry and is meant to be set custom.
        /// Registry value will be of type REG_EXPAND_SZ.
        /// </summary>
        /// <param name="hive">Hive</param>
        /// <param name="view">Hive view.</param>
        /// <param name="key">Key relative to hive.</param>
        /// <param name="valueName">Name of the registry value.</param>
        /// <param name="value">Value stored as string.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if value is set, false otherwise.</returns>
        public static bool SetExpandString(RegistryHive hive, RegistryView view, string key, string valueName, string value, bool createVolatile = false)
        {
            bool retVal = false;
            try
            {
                retVal = SetRegistryObject(hive, view, key, valueName, value, RegistryValueKind.ExpandString, createVolatile);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }

            return retVal;
        }

        /// <summary>
        /// This function sets the string value in registry and is meant to be set custom.
        /// Registry value will be of type REG_EXPAND_SZ.
        /// </summary>
        /// <param name="registryLocation">Registry location.</param>
        /// <param name="valueName">Name of the registry value.</param>
        /// <param name="value">Value stored as string.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if value is set, false otherwise.</returns>
        public static bool SetExpandString(RegistryLocation registryLocation, string valueName, string value, bool createVolatile = false)
        {
            return SetExpandString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value, createVolatile);
        }
        #endregion

        #region REG_MULTI_SZ functions

        /// <summary>
        /// This function sets the multi value in registry and is meant to be set custom.
        /// Registry value will be of type REG_MULTI_SZ.
        /// </summary>
        /// <param name="hive">Hive</param>
        /// <param name="key">Key relative to hive.</param>
        /// <param name="valueName">Name of the registry value.</param>
        /// <param name="value">Values stored in string array.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if value is set, false otherwise.</returns>
        public static bool SetMultiString(RegistryHive hive, string key, string valueName, string[] value, bool createVolatile = false)
        {
            return SetMultiString(hive, RegistryView.Default, key, valueName, value, createVolatile);
        }

        /// <summary>
        /// This function sets the multi value in registry and is meant to be set custom.
        /// Registry value will be of type REG_MULTI_SZ.
        /// </summary>
        /// <param name="hive">Hive</param>
        /// <param name="key">Key relative to hive.</param>
        /// <param name="valueName">Name of the registry value.</param>
        /// <param name="value">Values stored in string array.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if value is set, false otherwise.</returns>
        public static bool SetMultiString(RegistryHive hive, RegistryView view, string key, string valueName, string[] value, bool createVolatile = false)
        {
            bool retVal = false;
            try
            {
                retVal = SetRegistryObject(hive, view, key, valueName, value, RegistryValueKind.MultiString, createVolatile);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }

            return retVal;
        }

        /// <summary>
        /// This function sets the multi value in registry and is meant to be set custom.
        /// Registry value will be of type REG_MULTI_SZ.
        /// </summary>
        /// <param name="registryLocation">Registry location for the registry key.</param>
        /// <param name="valueName">Name of the registry value.</param>
        /// <param name="value">Values stored in string array.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if value is set, false otherwise.</returns>
        public static bool SetMultiString(RegistryLocation registryLocation, string valueName, string[] value, bool createVolatile = false)
        {
            return SetMultiString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value, createVolatile);
        }
        #endregion

        #region REG_Binary functions

        /// <summary>
        /// This function adds a byte array in registry in the form of REG_BINARY.
        /// </summary>
        /// <param name="hive">Hive</param>
        /// <param name="key">Key relative to hive.</param>
        /// <param name="valueName">Name of the registry value.</param>
        /// <param name="value">Byte array value.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetBinary(RegistryHive hive, string key, string valueName, byte[] value, bool createVolatile = false)
        {
            return SetBinary(hive, RegistryView.Default, key, valueName, value, createVolatile);
        }

        /// <summary>
        /// This function adds a byte array in registry in the form of REG_BINARY.
        /// </summary>
        /// <param name="hive">Hive</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Key relative to hive.</param>
        /// <param name="valueName">Name of the registry value.</param>
        /// <param name="value">Byte array value.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetBinary(RegistryHive hive, RegistryView view, string key, string valueName, byte[] value, bool createVolatile = false)
        {
            bool retVal = false;
            try
            {
                retVal = SetRegistryObject(hive, view, key, valueName, value, RegistryValueKind.Binary, createVolatile);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }

            return retVal;
        }

        /// <summary>
        /// This function adds a byte array in registry in the form of REG_BINARY.
        /// </summary>
        /// <param name="registryLocation">Registry location for the registry key.</param>
        /// <param name="valueName">Registry value name.</param>
        /// <param name="value">Byte array value.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetBinary(RegistryLocation registryLocation, string valueName, byte[] value, bool createVolatile = false)
        {
            return SetBinary(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value, createVolatile);
        }
        #endregion

        #region Get Functions

        /// <summary>
        /// This function gets the sub key names of the given key.
        /// </summary>
        /// <param name="hive">Registry Hive</param>
        /// <param name="key">Relative registry key.</param>
        /// <returns>List of sub key names.</returns>
        public static List<string> GetSubKeyNames(RegistryHive hive, string key)
        {
            return GetSubKeyNames(hive, RegistryView.Default, key);
        }

        /// <summary>
        /// This function gets the sub key names of the given key.
        /// </summary>
        /// <param name="hive">Registry Hive</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Relative registry key.</param>
        /// <returns>List of sub key names.</returns>
        public static List<string> GetSubKeyNames(RegistryHive hive, RegistryView view, string key)
        {
            string uniqueId = null;
            List<string> subKeyNames = new List<string>();
            RegistryKey registryKey = null;
            try
            {
                bool opened;
                opened = RegistryOperations.OpenRegKey(hive, view, key, openForWrite: false, registryKey: out registryKey);
                if (opened)
                {
                    // A missing key gives an empty list, the same as a key with no subkeys.
                    // Callers cannot tell the two apart.
                    subKeyNames.AddRange(registryKey.GetSubKeyNames());
                }
            }
            catch (Exception exc)
            {
                uniqueId = RegistryOperations.ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(exc, "Failed to get sub-key names of key '{0}'.", uniqueId);
            }
            finally
            {
                RegistryOperations.CloseRegistryKey(ref registryKey);
            }

            return subKeyNames;
        }

        /// <summary>
        /// This function get the list of sub key names for the given registry key.
        /// </summary>
        /// <param name="registryLocation"></param>
        /// <returns></returns>
        public static List<string> GetSubKeyNames(RegistryLocation registryLocation)
        {
            return GetSubKeyNames(registryLocation.Hive, registryLocation.View, registryLocation.Key);
        }

        /// <summary>
        /// This function gets the sub value(i.e. name) list of the given key.
        /// </summary>
        /// <param name="hive">Registry Hive</param>
        /// <param name="key">Relative registry key.</param>
        /// <returns>List of sub value names in the key.</returns>
        public static List<string> GetValueNames(RegistryHive hive, string key)
        {
            return GetValueNames(hive, RegistryView.Default, key);
        }

        /// <summary>
        /// This function gets the sub value(i.e. name) list of the given key.
        /// </summary>
        /// <param name="hive">Registry Hive</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Relative registry key.</param>
        /// <returns>List of sub value names in the key.</returns>
        public static List<string> GetValueNames(RegistryHive hive, RegistryView view, string key)
        {
            string uniqueId = null;
            List<string> subValueNames = new List<string>();
            RegistryKey registryKey = null;
            try
            {
                bool opened;
                opened = RegistryOperations.OpenRegKey(hive, view, key, openForWrite: false, registryKey: out registryKey);
                if (opened)
                {
                    // A missing key gives an empty list, the same as a key with no values.
                    subValueNames.AddRange(registryKey.GetValueNames());
                }
            }
            catch (Exception exc)
            {
                uniqueId = RegistryOperations.ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(exc, "Failed to get sub-value names of key '{0}'.", uniqueId);
            }
            finally
            {
                RegistryOperations.CloseRegistryKey(ref registryKey);
            }

            return subValueNames;
        }

        /// <summary>
        /// This function gets the sub value(i.e. name) list of the given key.
        /// </summary>
        /// <param name="registryLocation"></param>
        /// <returns>List of sub value names in the key.</returns>
        public static List<string> GetValueNames(RegistryLocation registryLocation)
        {
            return GetValueNames(registryLocation.Hive, registryLocation.View, registryLocation.Key);
        }
        #endregion

        #region Value Kind Functions

        /// <summary>
        /// This function gets the type of the value in the registry.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="key">Registry key relative to the registry hive.</param>
        /// <param name="valueName">Value name.</param>
        /// <returns>Value kind.</returns>
        public static RegistryValueKind GetValueKind(RegistryHive hive, string key, string valueName)
        {
            return GetValueKind(hive, RegistryView.Default, key, valueName);
        }

        /// <summary>
        /// This function gets the type of the value in the registry.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Registry key relative to the registry hive.</param>
        /// <param name="valueName">Value name.</param>
        /// <returns>Value kind.</returns>
        public static RegistryValueKind GetValueKind(RegistryHive hive, RegistryView view, string key, string valueName)
        {
            // Unknown is returned when the key or the value is missing, or the read fails.
            RegistryValueKind valueKind = RegistryValueKind.Unknown;
            string uniqueId = null;
            RegistryKey registryKey = null;
            try
            {
                bool opened;
                opened = RegistryOperations.OpenRegKey(hive, view, key, openForWrite: false, registryKey: out registryKey);
                if (opened)
                {
                    // GetValueKind throws for a missing value name. That exception is logged and
                    // Unknown is returned.
                    valueKind = registryKey.GetValueKind(valueName);
                }
            }
            catch (Exception exc)
            {
                uniqueId = RegistryOperations.ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(exc, "Failed to get value kind for registry key '{0}' and value '{1}'.", uniqueId, valueName);
            }
            finally
            {
                RegistryOperations.CloseRegistryKey(ref registryKey);
            }

            return valueKind;
        }

        /// <summary>
        /// This function gets the type of the value in the registry.
        /// </summary>
        /// <param name="registryLocation">Registry location.</param>
        /// <param name="valueName">Value name.</param>
        /// <returns>Value kind.</returns>
        public static RegistryValueKind GetValueKind(RegistryLocation registryLocation, string valueName)
        {
            return GetValueKind(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName);
        }
        #endregion

        #region DWORD Get Functions

        /// <summary>
        /// This function returns the DWORD value of the value at the location specified by the list of registry locations.
        /// </summary>
        /// <param name="registryLocations">List of registry location locations to check for value (will return defaultValue when not found at any of the locations).</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>DWORD which is present at one of the location.</returns>
        public static int GetDWord(IEnumerable<RegistryLocation> registryLocations, string valueName, int defaultValue)
        {
            // Locations are tried in order, and the first one that holds the value wins, even if
            // its data then fails to convert. Later locations are not tried after such a failure.
            foreach (RegistryLocation location in registryLocations)
            {
                if (!RegistryOperations.ValueExists(location, valueName))
                {
                    continue;
                }
                else
                {
                    // The key is opened a second time here after ValueExists has closed it. A
                    // value removed in between yields defaultValue.
                    return RegistryOperations.GetDWord(location, valueName, defaultValue);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// This function returns the DWORD value of the value at the given location.
        /// </summary>
        /// <param name="registryLocation">Registry location for the registry key.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>DWORD in the value.</returns>
        public static int GetDWord(RegistryLocation registryLocation, string valueName, int defaultValue)
        {
            return GetDWord(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, defaultValue);
        }

        /// <summary>
        /// This function returns the DWORD value of the value at the given location.
        /// </summary>
        /// <param name="hive">Registry Hive</param>
        /// <param name="key">Registry key relative to the registry hive.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>DWORD in the value.</returns>
        public static int GetDWord(RegistryHive hive, string key, string valueName, int defaultValue)
        {
            return GetDWord(hive, RegistryView.Default, key, valueName, defaultValue);
        }

        /// <summary>
        /// This function returns the DWORD value of the value at the given location.
        /// </summary>
        /// <param name="hive">Registry Hive</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Registry key relative to the registry hive.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>DWORD in the value.</returns>
        public static int GetDWord(RegistryHive hive, RegistryView view, string key, string valueName, int defaultValue)
        {
            int retVal = defaultValue;
            try
            {
                // A stored value that is not an int, such as a string or a QWORD, makes this cast
                // throw. The exception is logged and the default is returned.
                retVal = (int)GetObject(hive, view, key, valueName, defaultValue);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }

            return retVal;
        }

        #endregion

        #region Boolean from DWORD Get Functions

        /// <summary>
        /// This function returns the boolean value of the value at provided location specified by the list of registry locations.
        /// It's meant the 0 is false, non-zero value is true.
        /// </summary>
        /// <param name="registryLocations">List of registry location locations to check for value (will return defaultValue when not found at any of the locations).</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>Boolean in the value.</returns>
        public static bool GetBooleanFromDWord(IEnumerable<RegistryLocation> registryLocations, string valueName, bool defaultValue)
        {
            // The first location holding the value decides the result. Later locations are ignored
            // even if they would give a different boolean.
            foreach (RegistryLocation location in registryLocations)
            {
                if (!RegistryOperations.ValueExists(location, valueName))
                {
                    continue;
                }
                else
                {
                    return RegistryOperations.GetBooleanFromDWord(location, valueName, defaultValue);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// This function returns the boolean value of the value at given location.
        /// It's meant the 0 is false, non-zero value is true.
        /// </summary>
        /// <param name="registryLocation">Registry location for the registry key.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>Boolean in the value.</returns>
        public static bool GetBooleanFromDWord(RegistryLocation registryLocation, string valueName, bool defaultValue)
        {
            return RegistryOperations.GetBooleanFromDWord(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, defaultValue);
        }

        /// <summary>
        /// This function returns the boolean value of the value at given location.
        /// It's meant the 0 is false, non-zero value is true.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="key">Registry key relative to the registry hive.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>Boolean in the value.</returns>
        public static bool GetBooleanFromDWord(RegistryHive hive, string key, string valueName, bool defaultValue)
        {
            return RegistryOperations.GetBooleanFromDWord(hive, RegistryView.Default, key, valueName, defaultValue);
        }

        /// <summary>
        /// This function returns the boolean value of the value at given location.
        /// It's meant the 0 is false, non-zero value is true.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry hive view.</param>
        /// <param name="key">Registry key relative to the registry hive.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>Boolean in the value.</returns>
        public static bool GetBooleanFromDWord(RegistryHive hive, RegistryView view, string key, string valueName, bool defaultValue)
        {
            // The default goes through the same int form as stored data, so a missing or
            // unreadable value maps back to the caller's default.
            int defaultDWoardVal = defaultValue.ToInt();
            int dwordVal = RegistryOperations.GetDWord(hive, view, key, valueName, defaultDWoardVal);
            return dwordVal.ToBool();
        }
        #endregion

        #region Boolean from String Get Functions

        /// <summary>
        /// This function returns the boolean value of the value at provided location specified by the list of registry locations.
        /// It's meant to be stored in string as `1` and `0`.
        /// </summary>
        /// <param name="registryLocations">List of registry location locations to check for value (will return defaultValue when not found at any of the locations).</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>Boolean in the value.</returns>
        public static bool GetBooleanFromString(IEnumerable<RegistryLocation> registryLocations, string valueName, bool defaultValue)
        {
            // The first location holding the value decides the result, in the order given.
            foreach (RegistryLocation location in registryLocations)
            {
                if (!RegistryOperations.ValueExists(location, valueName))
                {
                    continue;
                }
                else
                {
                    return RegistryOperations.GetBooleanFromString(location, valueName, defaultValue);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// This function returns the boolean value of the value at location specified by registry location.
        /// It's meant to be stored in string as `1` and `0`.
        /// </summary>
        /// <param name="registryLocation">Registry location for the registry key.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <returns>Boolean in the value.</returns>
        public static bool GetBooleanFromString(RegistryLocation registryLocation, string valueName, bool defaultValue)
        {
            return RegistryOperations.GetBooleanFromString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, defaultValue);
        }

        /// <summary>
        /// This function returns the boolean value of the value at location specified by registry location.
        /// It's meant to be stored in string as `1` and `0`.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="key">Registry key relative to the registry hive.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>Boolean in the value.</returns>
        public static bool GetBooleanFromString(RegistryHive hive, string key, string valueName, bool defaultValue)
        {
            return RegistryOperations.GetBooleanFromString(hive, RegistryView.Default, key, valueName, defaultValue);
        }
        #endregion

        #region String Get Functions

        /// <summary>
        /// This function gets the string type value from registry.
        /// </summary>
        /// <param name="registryLocations">List of registry location locations to check for value (will return defaultValue when not found at any of the locations).</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <returns>String value.</returns>
        public static string GetString(IEnumerable<RegistryLocation> registryLocations, string valueName, string defaultValue)
        {
            return GetString(registryLocations, valueName, defaultValue, RegistryValueOptions.None);
        }

        /// <summary>
        /// This function gets the string type value from registry.
        /// </summary>
        /// <param name="registryLocations">List of registry location locations to check for value (will return defaultValue when not found at any of the locations).</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <param name="options">Registry value option.</param>
        /// <returns>String value.</returns>
        public static string GetString(IEnumerable<RegistryLocation> registryLocations, string valueName, string defaultValue, RegistryValueOptions options)
        {
            // The first location holding the value wins. The options are passed on so that the
            // expansion behaviour is the same for every location.
            foreach (RegistryLocation location in registryLocations)
            {
                if (!RegistryOperations.ValueExists(location, valueName))
                {
                    continue;
                }
                else
                {
                    return RegistryOperations.GetString(location, valueName, defaultValue, options);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// This function gets the string type value from registry.
        /// </summary>
        /// <param name="registryLocation">Registry location.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <returns>String value.</returns>
        public static string GetString(RegistryLocation registryLocation, string valueName, string defaultValue)
        {
            return GetString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, defaultValue);
        }

        /// <summary>
        /// This function gets the string type value from registry.
        /// </summary>
        /// <param name="registryLocation">Registry location.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <param name="options">Registry value option.</param>
        /// <returns>String value.</returns>
        public static string GetString(RegistryLocation registryLocation, string valueName, string defaultValue, RegistryValueOptions options)
        {
            return GetString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, defaultValue, options);
        }

        /// <summary>
        /// This function gets the string type value from registry.
        /// </summary>
        /// <param name="hive">Resgitry key.</param>
        /// <param name="key">Key relative to registry hive.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <returns>String value.</returns>
        public static string GetString(RegistryHive hive, string key, string valueName, string defaultValue)
        {
            return GetString(hive, RegistryView.Default, key, valueName, defaultValue);
        }

        /// <summary>
        /// This function gets the string type value from registry.
        /// </summary>
        /// <param name="hive">Resgitry key.</param>
        /// <param name="key">Key relative to registry hive.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <param name="options">Registry value option.</param>
        /// <returns>String value.</returns>
        public static string GetString(RegistryHive hive, string key, string valueName, string defaultValue, RegistryValueOptions options)
        {
            return GetString(hive, RegistryView.Default, key, valueName, defaultValue, options);
        }

        /// <summary>
        /// This function gets the string type value from registry.
        /// </summary>
        /// <param name="hive">Resgitry key.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Key relative to registry hive.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <returns>String value.</returns>
        public static string GetString(RegistryHive hive, RegistryView view, string key, string valueName, string defaultValue)
        {
            return GetString(hive, view, key, valueName, defaultValue, RegistryValueOptions.None);
        }

        /// <summary>
        /// This function gets the string type value from registry.
        /// </summary>
        /// <param name="hive">Resgitry key.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Key relative to registry hive.</param>
        /// <param name="valueName">Value name.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <param name="options">Registry value option.</param>
        /// <returns>String value.</returns>
        public static string GetString(RegistryHive hive, RegistryView view, string key, string valueName, string defaultValue, RegistryValueOptions options)
        {
            string retVal = defaultValue;
            try
            {
                // A non-string value, such as a DWORD or a multi-string array, makes this cast
                // throw. The exception is logged and the default is returned.
                retVal = (string)GetObject(hive, view, key, valueName, defaultValue, options);
            }
            catch (Exception exc)
            {
                // hive.ToString() gives the enum name, so the logged path looks like
                // "LocalMachine\SOFTWARE\X\Name" and not the HKLM form.
                string fullRegKey = Path.Combine(hive.ToString(), key, valueName);
                ExceptionHandler.HandleException(exc, fullRegKey);
            }

            return retVal;
        }
        #endregion

        #region REG_Multi_SZ Get Functions

        /// <summary>
        /// This function gets the Multi-string value from registry and also sets the
        /// REG_Multi_SZ type if type provided registry key is not present.
        /// </summary>
        /// <param name="registryLocations">List of registry location locations to check for value (will return defaultValue when not found at any of the locations).</param>
        /// <param name="valueName">Value to set.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <returns>String array.</returns>
        public static string[] GetMultiString(IEnumerable<RegistryLocation> registryLocations, string valueName, string[] defaultValue)
        {
            // The first location holding the value wins, in the order given.
            foreach (RegistryLocation location in registryLocations)
            {
                if (!RegistryOperations.ValueExists(location, valueName))
                {
                    continue;
                }
                else
                {
                    return RegistryOperations.GetMultiString(location, valueName, defaultValue);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// This function gets the Multi-string value from registry and also sets the
        /// REG_Multi_SZ type if type provided registry key is not present.
        /// </summary>
        /// <param name="RegistryLocation">Registry location for the registry key.</param>
        /// <param name="valueName">Value to set.</param>
        /// <param name="value">String array.</param>
        /// <returns>String array.</returns>
        public static string[] GetMultiString(RegistryLocation registryLocation, string valueName, string[] defaultValue)
        {
            return GetMultiString(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, defaultValue);
        }

        /// <summary>
        /// This function gets the Multi-string value from registry and also sets the
        /// REG_Multi_SZ type if type provided registry key is not present.
        /// </summary>
        /// <param name="hive">Registry key.</param>
        /// <param name="key">Key relative to registry key.</param>
        /// <param name="valueName">Value to set.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <returns>String array.</returns>
        public static string[] GetMultiString(RegistryHive hive, string key, string valueName, string[] defaultValue)
        {
            return GetMultiString(hive, RegistryView.Default, key, valueName, defaultValue);
        }

        /// <summary>
        /// This function gets the Multi-string value from registry and also sets the
        /// REG_Multi_SZ type if type provided registry key is not present.
        /// </summary>
        /// <param name="hive">Registry key.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Key relative to registry key.</param>
        /// <param name="valueName">Value to set.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <returns>String array.</returns>
        public static string[] GetMultiString(RegistryHive hive, RegistryView view, string key, string valueName, string[] defaultValue)
        {
            string[] retVal = defaultValue;
            try
            {
                // Only REG_MULTI_SZ data comes back as string[]. Any other kind throws on the cast
                // and yields the default.
                retVal = (string[])GetObject(hive, view, key, valueName, defaultValue);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }

            return retVal;
        }
        #endregion

        #region REG_Binary Get Functions

        /// <summary>
        /// This function returns the byte array data.
        /// </summary>
        /// <param name="registryLocations">List of registry location locations to check for value (will return defaultValue when not found at any of the locations).</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>Byte array value.</returns>
        public static byte[] GetBinary(IEnumerable<RegistryLocation> registryLocations, string valueName, byte[] defaultValue)
        {
            // The first location holding the value wins, in the order given.
            foreach (RegistryLocation location in registryLocations)
            {
                if (!RegistryOperations.ValueExists(location, valueName))
                {
                    continue;
                }
                else
                {
                    return RegistryOperations.GetBinary(location, valueName, defaultValue);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// This function returns the byte array data.
        /// </summary>
        /// <param name="registryLocation">Registry location.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>Byte array value.</returns>
        public static byte[] GetBinary(RegistryLocation registryLocation, string valueName, byte[] defaultValue)
        {
            return GetBinary(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, defaultValue);
        }

        /// <summary>
        /// This function returns the byte array data.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="key">Key relative to registry hive.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>Byte array value.</returns>
        public static byte[] GetBinary(RegistryHive hive, string key, string valueName, byte[] defaultValue)
        {
            return GetBinary(hive, RegistryView.Default, key, valueName, defaultValue);
        }

        /// <summary>
        /// This function returns the byte array data.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Key relative to registry hive.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>Byte array value.</returns>
        public static byte[] GetBinary(RegistryHive hive, RegistryView view, string key, string valueName, byte[] defaultValue)
        {
            byte[] retVal = defaultValue;
            try
            {
                // Only REG_BINARY data comes back as byte[]. Any other kind throws on the cast and
                // yields the default.
                retVal = (byte[])GetObject(hive, view, key, valueName, defaultValue);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }

            return retVal;
        }
        #endregion

        #region Exists Functions

        /// <summary>
        /// This function checks if the registry value with the given name exists at the specified location.
        /// </summary>
        /// <param name="registryLocation">Registry location for the registry key.</param>
        /// <param name="valueName">Value name to check for existence.</param>
        /// <returns>True if key exists, false otherwise.</returns>
        public static bool ValueExists(RegistryLocation registryLocation, string valueName)
        {
            return ValueExists(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName);
        }

        /// <summary>
        /// This function check if the registry value exists at the given location.
        /// </summary>
        /// <param name="hive">Registry Hive</param>
        /// <param name="key">Registry key relative to hive.</param>
        /// <param name="value">Value name to check for existence.</param>
        /// <returns>True if value exists, false otherwise.</returns>
        public static bool ValueExists(RegistryHive hive, string key, string value)
        {
            return ValueExists(hive, RegistryView.Default, key, value);
        }

        /// <summary>
        /// This function check if the registry value exists at the given location.
        /// </summary>
        /// <param name="hive">Registry Hive</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Registry key relative to hive.</param>
        /// <param name="value">Value name to check for existence.</param>
        /// <returns>True if value exists, false otherwise.</returns>
        public static bool ValueExists(RegistryHive hive, RegistryView view, string key, string valueName)
        {
            bool retVal = false;
            string uniqueId = null;
            RegistryKey registryKey = null;
            try
            {
                bool opened = RegistryOperations.OpenRegKey(hive, view, key, openForWrite: false, registryKey: out registryKey);

                if (opened)
                {
                    // This loop runs once. The breaks give a single exit so that the key is closed
                    // in the finally block.
                    while (true)
                    {
                        // Presence is tested by a null result from GetValue. The unnamed default
                        // value counts only when it has been set.
                        bool exists = (registryKey.GetValue(valueName) != null);
                        if (!exists)
                        {
                            break;
                        }

                        retVal = true;
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                uniqueId = RegistryOperations.ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(exc, "Failed to check if registry value '{1}' exists at location '{0}'.", uniqueId, valueName);
            }
            finally
            {
                RegistryOperations.CloseRegistryKey(ref registryKey);
            }

            return retVal;
        }
        #endregion

        #region Key Exists Functions
        /// <summary>
        /// This function checks for registry key existence.
        /// </summary>
        /// <param name="hive">Registry Hive</param>
        /// <param name="key">Key relative to hive.</param>
        /// <returns>True if key exists else false.</returns>
        public static bool KeyExists(RegistryHive hive, string key)
        {
            return KeyExists(hive, RegistryView.Default, key);
        }

        /// <summary>
        /// This function checks for registry key existence.
        /// </summary>
        /// <param name="registryLocation"></param>
        /// <returns></returns>
        public static bool KeyExists(RegistryLocation registryLocation)
        {
            return KeyExists(registryLocation.Hive, registryLocation.View, registryLocation.Key);
        }

        /// <summary>
        /// This function checks for registry key existence.
        /// </summary>
        /// <param name="RegistryKeyLocation">Registry key location for the registry key.</param>
        /// <param name="subkeyName">Subkey name to check for existence.</param>
        /// <returns>True if key exists else false.</returns>
        public static bool SubkeyExists(RegistryLocation registryLocation, string subkeyName)
        {
            // Path.Combine joins with a backslash, so "SOFTWARE\A" and "B" check "SOFTWARE\A\B".
            return RegistryOperations.KeyExists(registryLocation.Hive, registryLocation.View, System.IO.Path.Combine(registryLocation.Key, subkeyName));
        }

        /// <summary>
        /// This function checks for registry key existence.
        /// </summary>
        /// <param name="hive">Registry Hive</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Key relative to hive.</param>
        /// <returns>True if key exists else false.</returns>
        public static bool KeyExists(RegistryHive hive, RegistryView view, string key)
        {
            bool retVal = false;
            string uniqueId = null;
            RegistryKey registryKey = null;
            try
            {
                // Opening read-only means that checking for a key never creates it.
                bool opened = RegistryOperations.OpenRegKey(hive, view, key, openForWrite: false, registryKey: out registryKey);
                if (opened)
                {
                    retVal = true;
                }
            }
            catch (Exception exc)
            {
                uniqueId = RegistryOperations.ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(exc, "Failed to check for existence of registry location '{0}'.", uniqueId);
            }
            finally
            {
                RegistryOperations.CloseRegistryKey(ref registryKey);
            }

            return retVal;
        }
        #endregion

        #region Create Key Functions

        /// <summary>
        /// This function creates a registry key and sub-keys in case of nested creation.
        /// </summary>
        /// <param name="RegistryKeyLocation">Registry key location for the registry key.</param>
        /// <param name="createVolatile">If the registry key need to be created as volatile or not.</param>
        /// <returns>True if key exists else false.</returns>
        public static bool CreateKey(RegistryLocation registryLocation, bool createVolatile = false)
        {
            return CreateKey(registryLocation.Hive, registryLocation.View, registryLocation.Key, createVolatile);
        }

        /// <summary>
        /// This function creates a registry key and sub-keys in case of nested creation.
        /// </summary>
        /// <param name="hive">Registry Hive</param>
        /// <param name="key">Key relative to hive.</param>
        /// <returns>True if key exists else false.</returns>
        public static bool CreateKey(RegistryHive hive, string key, bool createVolatile = false)
        {
            return CreateKey(hive, RegistryView.Default, key, createVolatile);
        }

        /// <summary>
        /// This function creates a registry key and sub-keys in case of nested creation.
        /// </summary>
        /// <param name="hive">Registry Hive</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Key relative to hive.</param>
        /// <param name="createVolatile">If the registry key need to be created as volatile or not.</param>
        /// <returns>True if key exists else false.</returns>
        public static bool CreateKey(RegistryHive hive, RegistryView view, string key, bool createVolatile = false)
        {
            bool retVal = false;
            string uniqueId = null;
            RegistryKey registryKey = null;
            try
            {
                // Opening for write creates the key when it is missing, so true means "exists now"
                // and not "was newly created".
                bool opened = RegistryOperations.OpenRegKey(hive, view, key, true, out registryKey, createVolatile);
                if (opened)
                {
                    retVal = true;
                }
            }
            catch (Exception exc)
            {
                uniqueId = RegistryOperations.ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(exc, "Failed to create key '{0}'.", uniqueId);
            }
            finally
            {
                RegistryOperations.CloseRegistryKey(ref registryKey);
            }

            return retVal;
        }
        #endregion

        #region Delete Functions

        /// <summary>
        /// This function deletes the registry key.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="key">Key relative to registry hive.</param>
        /// <param name="excludeKeys">Subkeys to exclude while deleting (Whole subkey tree for input key will be deleted which may not be desired.)</param>
        /// <returns>True if file deleted successfully, false otherwise. Also false if file not exists.</returns>
        public static bool DeleteKey(RegistryHive hive, string key, IEnumerable<string> excludeKeys = null)
        {
            return DeleteKey(hive, RegistryView.Default, key, excludeKeys);
        }

        /// <summary>
        /// This function deletes the registry key.
        /// </summary>
        /// <param name="registryLocation">Registry location for the registry key.</param>
        /// <param name="excludeKeys">Subkeys to exclude while deleting (Whole subkey tree for input key will be deleted which may not be desired.)</param>
        /// <returns>True if file deleted successfully, false otherwise. Also false if file not exists.</returns>
        public static bool DeleteKey(RegistryLocation registryLocation, IEnumerable<string> excludeKeys = null)
        {
            return DeleteKey(registryLocation.Hive, registryLocation.View, registryLocation.Key, excludeKeys);
        }

        /// <summary>
        /// This function deletes the registry key.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Key relative to registry hive.</param>
        /// <param name="excludeKeys">Subkeys to exclude while deleting (Whole subkey tree for input key will be deleted which may not be desired.)</param>
        /// <returns>True if file deleted successfully, false otherwise. Also false if file not exists.</returns>
        public static bool DeleteKey(RegistryHive hive, RegistryView view, string key, IEnumerable<string> excludeKeys = null)
        {
            bool deleted;
            List<string> excludeKeysLowerCase = null;
            if (excludeKeys != null)
            {
                // The exclusions are lower-cased once, so that every level of the recursion can
                // compare with plain string equality.
                excludeKeysLowerCase = excludeKeys.Select(s => s.ToLowerInvariant()).ToList();
            }

            // The out result is discarded here. Public callers get only the success flag, where an
            // excluded or missing key also counts as success.
            bool retVal = DeleteKeyPrivate(hive, view, key, excludeKeysLowerCase, out deleted);
            return retVal;
        }

        /// <summary>
        /// This function deletes the registry key.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Key relative to registry hive.</param>
        /// <param name="excludeKeysLowerCase">Subkeys to exclude while deleting (Whole subkey tree for input key will be deleted which may not be desired.) Stored in lower case to ease comparisons.</param>
        /// <returns>True if file deleted successfully, false otherwise. Also false if file not exists.</returns>
        private static bool DeleteKeyPrivate(RegistryHive hive, RegistryView view, string key, List<string> excludeKeysLowerCase, out bool deleted)
        {
            bool retVal = false;
            deleted = false;

            // With nothing to exclude, the whole tree is removed in one call, without walking it
            // key by key.
            bool handleTrivialCase = excludeKeysLowerCase == null || excludeKeysLowerCase.Count == 0;
            if (handleTrivialCase)
            {
                RegistryKey registryKey = null;

                try
                {
                    registryKey = RegistryOperations.GetHiveRegKey(hive, view);
                    // throwOnMissingSubKey false makes a key that is already absent count as a
                    // successful delete.
                    registryKey.DeleteSubKeyTree(key, throwOnMissingSubKey: false);
                    // "deleted" tells a recursive parent whether this key is really gone. The
                    // parent may delete itself only when every child reports true.
                    deleted = true;

                    retVal = true;
                }
                catch (Exception exc)
                {
                    ExceptionHandler.HandleException(exc);
                }
                finally
                {
                    RegistryOperations.CloseRegistryKey(ref registryKey);
                }
                return retVal;
            }

            string sourceKeyLower = key.ToLowerInvariant();
            // An excluded key counts as success but leaves "deleted" false. That forces every
            // ancestor to keep itself and clear only its own values. For example, deleting "A"
            // while excluding "a\b" removes "A\C", keeps "A\B", and keeps "A" with its values
            // removed.
            bool keyShouldBeExcluded = excludeKeysLowerCase.Any(s => string.Equals(sourceKeyLower, s));

            if (keyShouldBeExcluded)
            {
                retVal = true;
                return retVal;
            }

            List<string> subKeyNames;
            bool subKeysDeleted = true;
            try
            {
                subKeyNames = RegistryOperations.GetSubKeyNames(hive, view, key);
                // A key with no children (or one GetSubKeyNames could not read, which also gives
                // an empty list) falls back to the plain tree delete, since there is nothing below
                // it to exclude.
                if (subKeyNames.Count == 0)
                {
                    retVal = RegistryOperations.DeleteKeyPrivate(hive, view, key, null, out deleted);
                    return retVal;
                }

                bool retValTemp = true;
                bool subKeyDeleteResultAll = true;
                foreach (string subKeyName in subKeyNames)
                {
                    string sourceSubKey = System.IO.Path.Combine(key, subKeyName);
                    // Every child is still visited after one fails, because &= does not
                    // short-circuit. The out variable is overwritten on each pass, so its value is
                    // folded into subKeysDeleted right away.
                    retValTemp &= RegistryOperations.DeleteKeyPrivate(hive, view, sourceSubKey, excludeKeysLowerCase, out subKeyDeleteResultAll);
                    subKeysDeleted = subKeysDeleted && subKeyDeleteResultAll;
                }

                retVal = retValTemp;
                if (retVal)
                {
                    // The parent is removed only when no excluded key survived anywhere below it.
                    // Otherwise deleting it would take the excluded subtree with it.
                    if (subKeysDeleted)
                    {
                        retVal = RegistryOperations.DeleteKeyPrivate(hive, view, key, null, out deleted);
                        return retVal;
                    }

                    // When an excluded descendant forces this key to stay, its own values are
                    // removed instead. The key itself stays, and "deleted" stays false.
                    retVal = true;
                    List<string> subValueNames = RegistryOperations.GetValueNames(hive, view, key);
                    foreach (string subValueName in subValueNames)
                    {
                        retVal &= RegistryOperations.DeleteValue(hive, view, key, subValueName);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }

            return retVal;
        }

        /// <summary>
        /// This function deletes the registry value.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="key">Key relative to registry hive.</param>
        /// <param name="valueName">Value name to delete.</param>
        /// <returns>True if value deleted successfully or not present, false otherwise.</returns>
        public static bool DeleteValue(RegistryHive hive, string key, string valueName)
        {
            return DeleteValue(hive, RegistryView.Default, key, valueName);
        }

        /// <summary>
        /// This function deletes the registry value.
        /// </summary>
        /// <param name="registryLocation">Registry location.</param>
        /// <param name="valueName">Value name to delete.</param>
        /// <returns>True if value deleted successfully or not present, false otherwise.</returns>
        public static bool DeleteValue(RegistryLocation registryLocation, string valueName)
        {
            return DeleteValue(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName);
        }

        /// <summary>
        /// This function deletes the registry value.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Key relative to registry hive.</param>
        /// <param name="valueName">Value name to delete.</param>
        /// <returns>True if value deleted successfully or not present, false otherwise.</returns>
        public static bool DeleteValue(RegistryHive hive, RegistryView view, string key, string valueName)
        {
            bool retVal = false;

            string uniqueId = null;
            RegistryKey registryKey = null;
            try
            {
                // This loop runs once. The breaks give a single exit before the finally block
                // closes the key.
                while (true)
                {
                    // A value that is already absent counts as deleted, so repeated calls and
                    // calls for names that do not exist return true.
                    bool exists = RegistryOperations.ValueExists(hive, view, key, valueName);
                    if (!exists)
                    {
                        retVal = true;
                        break;
                    }

                    // The key is opened for write without creating it. A key that vanishes after
                    // the existence check gives false instead of an empty new key.
                    bool opened = RegistryOperations.OpenRegKey(hive, view, key, createIfNotExists: false, allowWrite: true, registryKey: out registryKey);
                    if (!opened)
                    {
                        break;
                    }

                    registryKey.DeleteValue(valueName);

                    retVal = true;
                    break;
                }
            }
            catch (Exception exc)
            {
                uniqueId = RegistryOperations.ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(exc, "Failed to delete registry value named '{1}' at location '{0}'.", uniqueId, valueName);
            }
            finally
            {
                RegistryOperations.CloseRegistryKey(ref registryKey);
            }
            return retVal;
        }
        #endregion

        #region Object Get Functions

        /// <summary>
        /// This function returns the value of the value at the location specified by RegistryLocation.
        /// </summary>
        /// <param name="RegistryLocation">Registry location.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value of not found.</param>
        /// <returns>Object.</returns>
        public static object GetObject(RegistryLocation registryLocation, string valueName, object defaultValue)
        {
            return GetObject(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, defaultValue);
        }

        /// <summary>
        /// This function returns the value and the object of the value at the location specified by RegistryLocation.
        /// </summary>
        /// <param name="RegistryLocation">Registry location.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <param name="valueKind">Registry value kind.</param>
        /// <returns>Value name object.</returns>
        public static object GetObject(RegistryLocation registryLocation, string valueName, object defaultValue, out RegistryValueKind valueKind)
        {
            return GetObject(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, defaultValue, RegistryValueOptions.None, out valueKind);
        }

        /// <summary>
        /// This function returns the value and the object of the value at the location specified by RegistryLocation.
        /// </summary>
        /// <param name="RegistryLocation">Registry location.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <param name="options">Registry value option.</param>
        /// <param name="valueKind">Registry value kind.</param>
        /// <returns>Value name object.</returns>
        public static object GetObject(RegistryLocation registryLocation, string valueName, object defaultValue, RegistryValueOptions options, out RegistryValueKind valueKind)
        {
            return GetObject(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, defaultValue, options, out valueKind);
        }

        /// <summary>
        /// This function returns the value of the value specified by the list of registry locations..
        /// </summary>
        /// <param name="registryLocations">List of registry location locations to check for value (will return defaultValue when not found at any of the locations).</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <returns>Object.</returns>
        public static object GetObject(IEnumerable<RegistryLocation> registryLocations, string valueName, object defaultValue)
        {
            // The first location holding the value wins. Its raw object is returned without any
            // kind check.
            foreach (RegistryLocation location in registryLocations)
            {
                if (!RegistryOperations.ValueExists(location, valueName))
                {
                    continue;
                }
                else
                {
                    return GetObject(location, valueName, defaultValue);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// This function returns the value of the value at the location specified by parameters..
        /// </summary>
        /// <param name="hive">Registry hive location.</param>
        /// <param name="key">Registry key location relative to hive.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <returns>Object.</returns>
        public static object GetObject(RegistryHive hive, string key, string valueName, object defaultValue)
        {
            return GetObject(hive, RegistryView.Default, key, valueName, defaultValue);
        }

        /// <summary>
        /// This function returns the value of the value at the location specified by parameters..
        /// </summary>
        /// <param name="hive">Registry hive location.</param>
        /// <param name="key">Registry key location relative to hive.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <param name="options">Registry value option.</param>
        /// <returns>Object.</returns>
        public static object GetObject(RegistryHive hive, string key, string valueName, object defaultValue, RegistryValueOptions options)
        {
            return GetObject(hive, RegistryView.Default, key, valueName, defaultValue, options);
        }

        /// <summary>
        /// This function returns the value of the value at the location specified by parameters..
        /// </summary>
        /// <param name="hive">Registry hive location.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Registry key location relative to hive.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <returns>Byte array value.</returns>
        public static object GetObject(RegistryHive hive, RegistryView view, string key, string valueName, object defaultValue)
        {
            return GetObject(hive, view, key, valueName, defaultValue, RegistryValueOptions.None);
        }

        /// <summary>
        /// This function returns the value of the value at the location specified by parameters..
        /// </summary>
        /// <param name="hive">Registry hive location.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Registry key location relative to hive.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <param name="options">Registry value option.</param>
        /// <returns>Registry value.</returns>
        public static object GetObject(RegistryHive hive, RegistryView view, string key, string valueName, object defaultValue, RegistryValueOptions options)
        {
            object retVal = defaultValue;
            string uniqueId = null;
            RegistryKey registryKey = null;

            try
            {
                bool opened = RegistryOperations.OpenRegKey(hive, view, key, openForWrite: false, registryKey: out registryKey);
                if (!opened)
                {
                    return retVal;
                }

                // This loop runs once. The first GetValue only tests for presence, so a missing
                // value leaves the caller's default untouched.
                while (true)
                {
                    bool exists = registryKey.GetValue(valueName) != null;
                    if (!exists)
                    {
                        break;
                    }

                    // The options are applied only to this second read. For example,
                    // RegistryValueOptions.DoNotExpandEnvironmentNames returns REG_EXPAND_SZ data
                    // unexpanded.
                    retVal = registryKey.GetValue(valueName, defaultValue, options);
                    break;
                }
            }
            catch (Exception exc)
            {
                uniqueId = RegistryOperations.ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(exc, "Failed to get value object for registry key '{0}' and value '{1}'.", uniqueId, valueName);
            }
            finally
            {
                RegistryOperations.CloseRegistryKey(ref registryKey);
            }

            return retVal;
        }

        /// <summary>
        /// This function returns the value of the value at the location specified by parameters..
        /// </summary>
        /// <param name="hive">Registry hive location.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Registry key location relative to hive.</param>
        /// <param name="valueName">Value name to read.</param>
        /// <param name="defaultValue">Default value if not found.</param>
        /// <param name="options">Registry value option.</param>
        /// <param name="valueKind">Registry value kind.</param>
        /// <returns>Registry value.</returns>
        public static object GetObject(RegistryHive hive, RegistryView view, string key, string valueName, object defaultValue, RegistryValueOptions options, out RegistryValueKind valueKind)
        {
            object retVal = defaultValue;
            valueKind = RegistryValueKind.Unknown;

            string uniqueId = null;
            RegistryKey registryKey = null;

            try
            {
                // A missing key is not an error here. It returns the default value and the kind
                // Unknown without logging anything.
                bool opened = RegistryOperations.OpenRegKey(hive, view, key, false, out registryKey);
                if (!opened)
                {
                    return retVal;
                }

                // The kind is read only when the value exists. A missing value returns the default
                // with the kind left as Unknown.
                bool exists = registryKey.GetValue(valueName) != null;
                if (exists)
                {
                    retVal = registryKey.GetValue(valueName, defaultValue, options);
                    valueKind = registryKey.GetValueKind(valueName);
                }
            }
            catch (Exception exc)
            {
                uniqueId = RegistryOperations.ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(exc, "Failed to get value object for registry key '{0}' and value '{1}'.", uniqueId, valueName);
            }
            finally
            {
                RegistryOperations.CloseRegistryKey(ref registryKey);
            }

            return retVal;
        }
        #endregion

        #region Set functions

        /// <summary>
        /// This function sets the registry value with the value being setting automatically detected.
        /// </summary>
        /// <param name="registryLocation">Registry location for the registry key.</param>
        /// <param name="valueName">Name of the registry value.</param>
        /// <param name="value">Registry value data.</param>
        /// <param name="valueKind">Registry value kind.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetObject(RegistryLocation registryLocation, string valueName, object value, RegistryValueKind valueKind, bool createVolatile = false)
        {
            return SetRegistryObject(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value, valueKind, createVolatile);
        }

        /// <summary>
        /// This function sets the registry value with the value being setting automatically detected.
        /// </summary>
        /// <param name="registryLocation">Registry location for the registry key.</param>
        /// <param name="valueName">Name of the registry value.</param>
        /// <param name="value">Registry value data.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetObject(RegistryLocation registryLocation, string valueName, object value, bool createVolatile = false)
        {
            return SetRegistryObject(registryLocation.Hive, registryLocation.View, registryLocation.Key, valueName, value, RegistryValueKind.Unknown, createVolatile);
        }

        /// <summary>
        /// This function sets the registry value with RegistryValueKind.Unknown type.
        /// It's meant that we don't care which type and we are going to let .NET framework
        /// take care of setting the data type.
        /// If the registry key is not preseent it will be created.
        /// </summary>
        /// <param name="hive">RegistryHive</param>
        /// <param name="key">Key relative to hive.</param>
        /// <param name="valueName">Name to set.</param>
        /// <param name="value">Value data.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetRegistryObject(RegistryHive hive, string key, string valueName, object value, bool createVolatile = false)
        {
            return SetRegistryObject(hive, RegistryView.Default, key, valueName, value, RegistryValueKind.Unknown, createVolatile);
        }

        /// <summary>
        /// This function sets the registry value with RegistryValueKind.Unknown type.
        /// It's meant that we don't care which type and we are going to let .NET framework
        /// take care of setting the data type.
        /// If the registry key is not present it will be created.
        /// </summary>
        /// <param name="hive">RegistryHive</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Key relative to hive.</param>
        /// <param name="valueName">Name to set.</param>
        /// <param name="value">Value data.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        public static bool SetRegistryObject(RegistryHive hive, RegistryView view, string key, string valueName, object value, bool createVolatile = false)
        {
            return SetRegistryObject(hive, view, key, valueName, value, RegistryValueKind.Unknown, createVolatile);
        }

        /// <summary>
        /// This function sets the registry value with the given value kind.
        /// If the registry key is not present it will be created.
        /// </summary>
        /// <param name="hive">RegistryHive</param>
        /// <param name="view">Registry view.</param>
        /// <param name="key">Key relative to hive.</param>
        /// <param name="valueName">Name to set.</param>
        /// <param name="value">Value data.</param>
        /// <param name="valueKind">Registry value kind.</param>
        /// <returns>True if value is set successfully, false otherwise.</returns>
        private static bool SetRegistryObject(RegistryHive hive, RegistryView view, string key, string valueName, object value, RegistryValueKind valueKind, bool createVolatile)
        {
            bool retVal = false;
            string uniqueId = null;
            RegistryKey registryKey = null;
            try
            {
                // Setting a value always creates the key path when it is missing. createVolatile
                // applies only to keys created by this call.
                bool opened = RegistryOperations.OpenRegKey(hive, view, key, true, out registryKey, createVolatile);
                if (!opened)
                {
                    // CreateSubKey returning null is treated as a plain failure, with no logging.
                    return retVal;
                }

                // With RegistryValueKind.Unknown, SetValue chooses the stored kind from the
                // object's type. An int becomes a DWORD and a string[] becomes a multi-string.
                registryKey.SetValue(valueName, value, valueKind);

                retVal = true;
            }
            catch (Exception exc)
            {
                uniqueId = RegistryOperations.ConstructUniqueID(hive, view, key);
                ExceptionHandler.HandleException(exc, "Failed to set registry value for '{1}' and key '{0}'.", uniqueId, valueName);
            }
            finally
            {
                RegistryOperations.CloseRegistryKey(ref registryKey);
            }

            return retVal;
        }
        #endregion

        #region Static helper functions
        /// <summary>
        /// This function opens the registry key.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry hive view.</param>
        /// <param name="key">Registry key relative to hive.</param>
        /// <param name="openForWrite">Whether to create registry key for write operation or read operation.</param>
        /// <param name="registryKey">Output registry key.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not. Only relevant for non-existent keys.</param>
        /// <returns>True if successfully able to open the registry key, false otherwise.</returns>
        private static bool OpenRegKey(RegistryHive hive, RegistryView view, string key, bool openForWrite, out RegistryKey registryKey, bool createVolatile = false)
        {
            // Read access never creates a key and write access always does. A caller that needs
            // write access to an existing key without creating it has to call the other overload
            // with createIfNotExists false.
            return OpenRegKey(hive, view, key, createIfNotExists: openForWrite, allowWrite: openForWrite, registryKey: out registryKey, createVolatile: createVolatile);
        }

        /// <summary>
        /// This function opens the registry key.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry hive view.</param>
        /// <param name="key">Registry key relative to hive.</param>
        /// <param name="createIfNotExists">Whether to create registry key if it not exists already.</param>
        /// <param name="allowWrite">Whether to open key (in case we don't create it) for write operations or not, has no effect otherwise.</param>
        /// <param name="registryKey">Output registry key.</param>
        /// <param name="createVolatile">Whether to create target key as volatile or not.</param>
        /// <returns>True if successfully able to open the registry key, false otherwise.</returns>
        private static bool OpenRegKey(RegistryHive hive, RegistryView view, string key, bool createIfNotExists, bool allowWrite, out RegistryKey registryKey, bool createVolatile = false)
        {
            // On success the caller owns the key returned in registryKey and must close it. The
            // hive key opened here is always closed in the finally block, whatever the outcome.
            bool retVal = false;
            RegistryKey hiveKey = null;
            registryKey = null;

            try
            {
                // GetHiveRegKey logs failures and returns null instead of throwing. A hive that
                // cannot be opened therefore skips the loop and this method returns false.
                hiveKey = GetHiveRegKey(hive, view);

                // This loop runs at most once. The breaks serve only as an early exit, so both
                // paths reach the shared return.
                while (hiveKey != null)
                {
                    if (createIfNotExists)
                    {
                        // The volatile option only matters when CreateSubKey actually creates the
                        // key. An existing key is opened as it is, and a missing parent path is
                        // created along with it.
                        registryKey = hiveKey.CreateSubKey(key, RegistryKeyPermissionCheck.Default, createVolatile ? RegistryOptions.Volatile : RegistryOptions.None);
                    }
                    else
                    {
                        // OpenSubKey returns null for a missing key instead of throwing, so "not
                        // found" arrives here as a false result, not an exception.
                        registryKey = hiveKey.OpenSubKey(key, allowWrite);
                    }

                    if (registryKey == null)
                    {
                        break;
                    }

                    retVal = true;
                    break;
                }
            }
            finally
            {
                // Closing the base key leaves the subkey it produced usable. Ownership of
                // registryKey passes to the caller.
                RegistryOperations.CloseRegistryKey(ref hiveKey);
            }

            return retVal;
        }

        /// <summary>
        /// This function gets the registry key from the hive.
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry view.</param>
        /// <returns>Registry key.</returns>
        private static RegistryKey GetHiveRegKey(RegistryHive hive, RegistryView view)
        {
            // A failure to open the base key is logged and returned as null, so callers check for
            // null instead of catching.
            RegistryKey retVal = null;
            try
            {
                retVal = RegistryKey.OpenBaseKey(hive, view);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc);
            }

            return retVal;
        }
        #endregion

        #region Import Native Methods

        private static partial class NativeMethods
        {
            /// <summary>
            /// The int array parameters stand in for optional out pointers, so null can be passed
            /// for figures that are not needed. The int returned is the Win32 error code, not a
            /// boolean.
            /// </summary>
            [DllImport("advapi32.dll", EntryPoint = "RegQueryInfoKey", CharSet = CharSet.Auto, BestFitMapping = false)]
            private extern static int RegQueryInfoKey(Microsoft.Win32.SafeHandles.SafeRegistryHandle hKey, [Out] StringBuilder lpClass, int[] lpcbClass, IntPtr lpReservedMustBeZero, ref int lpcSubKeys, int[] lpcbMaxSubKeyLen, int[] lpcbMaxClassLen, ref int lpcValues, int[] lpcbMaxValueNameLen, int[] lpcbMaxValueLen, int[] lpcbSecurityDescriptor, int[] lpftLastWriteTime);
        }
        #endregion
    }
}
