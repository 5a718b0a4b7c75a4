/*
 * Supplies the XmlSerializer plumbing for ConfigurationStartmenuShortcut as an
 * XmlSerializerImplementation. The Reader and Writer properties return a new instance on each
 * access, while TypedSerializers builds its table once and caches it in a field. CanSerialize and
 * GetSerializer recognize only the exact ConfigurationStartmenuShortcut type; any other type,
 * including subclasses, gets false or null.
 */
#pragma warning disable 1591

namespace SELLEVEL.Configuration.Serializers.ConfigurationStartmenuShortcut {
    using System;
    using System.Xml.Serialization;
    using System.Xml;
    

    public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation {
        /// <summary>
        /// readMethods and writeMethods are never assigned in this class, so they stay null.
        /// </summary>
        private System.Collections.Hashtable readMethods = null;
        
        private System.Collections.Hashtable writeMethods = null;
        
        private System.Collections.Hashtable typedSerializers = null;
        
        public override global::System.Xml.Serialization.XmlSerializationReader Reader {
            get {
                return new XmlSerializationReaderConfigurationStartmenuShortcut();
            }
        }
        
        public override global::System.Xml.Serialization.XmlSerializationWriter Writer {
            get {
                return new XmlSerializationWriterConfigurationStartmenuShortcut();
            }
        }
        
        public override global::System.Collections.Hashtable TypedSerializers {
            get {
                // The table is built in a local variable and stored only if the field is still
                // null at that point, so a table stored by another caller in between is kept
                // rather than replaced.
                if ((this.typedSerializers == null)) {
                    System.Collections.Hashtable typedSerializers = new System.Collections.Hashtable();
                    // The key is the type's full name followed directly by
                    // "SELLEVEL.Configuration", and it maps to a single serializer instance.
                    typedSerializers.Add("SELLEVEL.Configuration.ConfigurationStartmenuShortcutSELLEVEL.Configuration", new SELLEVEL.Configuration.Serializers.ConfigurationStartmenuShortcut.ConfigurationStartmenuShortcutSerializer());
                    if ((this.typedSerializers == null)) {
                        this.typedSerializers = typedSerializers;
                    }
                }
                return this.typedSerializers;
            }
        }
        
        public override System.Boolean CanSerialize(System.Type type) {
            if ((type == typeof(global::SELLEVEL.Configuration.ConfigurationStartmenuShortcut))) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each call returns a new serializer for the exact type and null for anything else,
        /// matching CanSerialize.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) {
            if ((type == typeof(global::SELLEVEL.Configuration.ConfigurationStartmenuShortcut))) {
                return new SELLEVEL.Configuration.Serializers.ConfigurationStartmenuShortcut.ConfigurationStartmenuShortcutSerializer();
            }
            return null;
        }
    }
}

#pragma warning restore 1591
