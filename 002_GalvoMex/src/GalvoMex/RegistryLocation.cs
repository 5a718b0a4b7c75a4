/*
 * Represents a registry key as a hive, a view and a key path with its outer backslashes trimmed,
 * built either by splitting a full path through RegistryOperations or from separate parts.
 * Identity comes from the unique ID string that RegistryOperations builds from hive, view and key:
 * GetHashCode hashes that string, and Equals, == and != all compare through those hash codes.
 * Parent moves up one key level and keeps the same hive and view.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace GalvoMex
{
    [System.Diagnostics.DebuggerDisplay("{GetPath()}")]
    public partial class RegistryLocation : IEquatable<RegistryLocation>
    {
        public string FullPath
        {
            get
            {
                return RegistryOperations.ConstructFullRegKey(Hive, Key);
            }
        }

        public string UniqueID
        {
            get
            {
                return ConstructUniqueID(this);
            }
        }



        public bool IsValid
        {
            get
            {
                // A location is valid only with a non-empty key and a hive other than
                // default(RegistryHive).
                return (Key != string.Empty && Hive != default(RegistryHive));
            }
        }

        public RegistryHive Hive
        {
            get;
            private set;
        }
        public RegistryView View
        {
            get;
            private set;
        }
        public string Key
        {
            get;
            private set;
        }
        public RegistryLocation Parent
        {
            get
            {
                RegistryLocation parent = null;
                string parentPath;
                bool valid;

                // Path.GetDirectoryName splits on backslashes, so the key Software\Vendor\App has
                // the parent Software\Vendor. A single-segment key gives an empty string, and
                // Parent is then null.
                parentPath = string.IsNullOrEmpty(Key) ? null : Path.GetDirectoryName(Key);
                valid = !string.IsNullOrEmpty(parentPath);
                if (valid)
                    parent = new RegistryLocation(Hive, View, parentPath);

                return parent;
            }
        }

        public RegistryLocation(string fullpath)
            : this(fullpath, RegistryView.Default)
        {
        }

        public RegistryLocation(string fullPath, RegistryView view)
        {
            RegistryHive hive;
            string key;
            RegistryOperations.SplitFullRegKey(fullPath, out hive, out key);
            Hive = hive;
            View = view;
            // Leading and trailing backslashes are removed, so paths that differ only in them give
            // the same unique ID and compare equal.
            Key = key.Trim('\\');
        }

        public RegistryLocation(RegistryHive hive, string keypath)
            : this(hive, RegistryView.Default, keypath)
        {

        }


        public RegistryLocation(RegistryHive hive, RegistryView view, string key)
        {
            Hive = hive;
            View = view;
            // A null key is stored as empty, and IsValid then reports the location as invalid.
            Key = (key == null ? string.Empty : key).Trim('\\');
        }

        public RegistryLocation(RegistryLocation registryLocation, string key)
            : this(registryLocation.Hive, registryLocation.View, key)
        {
        }

        public static string ConstructUniqueID(RegistryLocation item)
        {
            string id;

            id = RegistryOperations.ConstructUniqueID(item.Hive, item.View, item.Key);

            return id;
        }

        public bool Equals(RegistryLocation other)
        {
            bool equals = false;

            if (ReferenceEquals(other, null))
                return equals;

            if (ReferenceEquals(this, other))
            {
                equals = true;
                return equals;
            }

            // Only the hash codes of the unique ID strings are compared here, not the strings
            // themselves.
            equals = GetHashCode().Equals(other.GetHashCode());

            return equals;
        }

        public override int GetHashCode()
        {
            int hashCode;

            hashCode = ConstructUniqueID(this).GetHashCode();

            return hashCode;
        }

        public static bool operator ==(RegistryLocation left, RegistryLocation right)
        {
            // object.Equals handles a null on either side before it calls the virtual Equals, so
            // two null locations compare equal.
            bool equals = object.Equals(left, right);
            return equals;
        }

        public static bool operator !=(RegistryLocation left, RegistryLocation right)
        {
            bool equals = !object.Equals(left, right);
            return equals;
        }

        public override bool Equals(object obj)
        {
            bool match;

            if (obj == null)
            {
                match = false;
            }
            else if (ReferenceEquals(this, obj))
            {
                match = true;
            }
            else if (obj.GetType() != this.GetType())
            {
                match = false;
            }
            else
            {
                match = Equals((RegistryLocation)obj);
            }

            return match;
        }

        private string GetPath()
        {
            string path;

            // DebuggerDisplay uses this. For view Registry64, hive LocalMachine and key
            // Software\App it shows [Registry64]HKEY_LocalMachine\Software\App.
            path = string.Format("[{0}]HKEY_{1}\\{2}", View, Hive, Key);

            return path;
        }
    }
}
