/*
 * Models a registry key as a hive, a view and a key path with its backslashes trimmed, and derives
 * the full path, unique ID and parent from those. RegistryOperations builds the full path and
 * unique ID strings. Equality, hashing and the == operators all rest on the unique ID. All setters
 * are private, so an instance does not change after construction.
 */
using System;
using System.Diagnostics;
using System.IO;

using Microsoft.Win32;

namespace GalvoMex {
    [DebuggerDisplay("{GetPath()}")]
    public partial class RegistryLocation : IEquatable<RegistryLocation> {
        public string FullPath {
            get {
                return RegistryOperations.ConstructFullRegKey (this.Hive, this.Key);
            }
        }

        public string UniqueID {
            get {
                return RegistryLocation.ConstructUniqueID (this);
            }
        }

        public bool IsValid {
            get {
                bool isValid =
                    String.Empty != this.Key && 0u !=(uint) this.Hive;
                return isValid;
            }
        }

        public Microsoft.Win32.RegistryHive Hive { get; private set; }

        public Microsoft.Win32.RegistryView View { get; private set; }

        public string Key { get; private set; }

        public RegistryLocation Parent {
            get {
                RegistryLocation parent = null;
                // For example, "Software\Foo\Bar" gives the parent "Software\Foo" with the same
                // hive and view, while "Software" gives an empty string and so a null parent.
                string parentKey = Path.GetDirectoryName (this.Key);
                bool hasParent = !string.IsNullOrEmpty (parentKey);
                if (hasParent) {
                    parent = new RegistryLocation (this.Hive, this.View, parentKey);
                }

                return parent;
            }
        }

        public RegistryLocation (string fullpath): this(fullpath, Microsoft.Win32.RegistryView.Default
                ) { }

        public RegistryLocation (Microsoft.Win32.RegistryHive hive,
                string keypath): this(hive, Microsoft.Win32.RegistryView.Default, keypath) { }

        public RegistryLocation (Microsoft.Win32.RegistryHive hive, Microsoft.Win32.RegistryView view,
                string key) {
            this.Hive = hive;
            this.View = view;

            var keyValue = key;
            if (null == key) {
                keyValue = string.Empty;
            }

            // Null becomes empty, and leading and trailing backslashes are trimmed, so
            // "\Software\Foo\" is stored as "Software\Foo".
            this.Key = keyValue.Trim (new Char[] { '\\' });
        }

        /// <summary>
        /// Keeps the given location's hive and view but replaces its key outright rather than
        /// appending to it.
        /// </summary>
        public RegistryLocation (RegistryLocation registryLocation,
                string key): this(registryLocation.Hive, registryLocation.View, key) { }

        public static string ConstructUniqueID (RegistryLocation item) {
            return RegistryOperations.ConstructUniqueID (
                    item.Hive, item.View, item.Key);
        }

        public bool Equals (RegistryLocation other) {
            if (ReferenceEquals (null, other)) {
                return false;
            }

            if (ReferenceEquals (this, other)) {
                return true;
            }

            // Two distinct instances count as equal when the hash codes of their unique ID strings
            // match.
            return this.GetHashCode () == other.GetHashCode ();
        }

        public override int GetHashCode () {
            return RegistryLocation.ConstructUniqueID
                (this).GetHashCode ();
        }

        /// <summary>
        /// Object.Equals handles a null on either side before it calls the overridden Equals.
        /// </summary>
        public static bool operator==(RegistryLocation left, RegistryLocation right) {
            return Object.Equals (left, right);
        }

        public static bool operator!=(RegistryLocation left, RegistryLocation right) {
            return !Object.Equals (left, right);
        }

        public override bool Equals (object obj) {
            if (ReferenceEquals (null, obj)) {
                return false;
            }

            if (ReferenceEquals (this, obj)) {
                return true;
            }

            // An instance of a derived type never equals a base instance, even with the same hive,
            // view and key.
            if (obj.GetType () != this.GetType ()) {
                return false;
            }

            return this.Equals ((RegistryLocation) obj);
        }

        /// <summary>
        /// Feeds the DebuggerDisplay attribute, showing the view, hive and key on separate lines.
        /// </summary>
        private string GetPath () {
            return String.Format (
                    "View: '{0}'\nHive: '{1}'\nKey: '{2}'",
                    this.View, this.Hive, this.Key);
        }
    }
}
