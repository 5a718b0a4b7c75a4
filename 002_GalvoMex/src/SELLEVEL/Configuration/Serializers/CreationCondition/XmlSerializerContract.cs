/*
 * Lets XmlSerializer use prebuilt code for CreationCondition instead of generating its own. It
 * hands out fresh reader and writer objects and lazily builds tables that map a type-and-namespace
 * key to read and write method names. It also answers type queries: CreationCondition is the only
 * type it accepts, and for any other type CanSerialize returns false and GetSerializer returns
 * null.
 */
namespace SELLEVEL.Configuration.Serializers.CreationCondition
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Collections;

    public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation {
        /// <summary>
        /// These caches start null and are filled on the first access of ReadMethods or
        /// WriteMethods.
        /// </summary>
        private System.Collections.Hashtable readMethods;
        
        private System.Collections.Hashtable writeMethods;
        
        private System.Collections.Hashtable typedSerializers;
        
        /// <summary>
        /// A new reader is returned on each access, so callers share no parsing state.
        /// </summary>
        public override System.Xml.Serialization.XmlSerializationReader Reader {
            get {
                return new XmlSerializationReaderCreationCondition();
            }
        }
        
        public override System.Xml.Serialization.XmlSerializationWriter Writer {
            get {
                return new XmlSerializationWriterCreationCondition();
            }
        }
        
        public override System.Collections.Hashtable ReadMethods {
            get {
                // The table is filled in a local variable and stored only if the field is still
                // null, so this getter never publishes a partly filled table.
                if ((this.readMethods == null)) {
                    global::System.Collections.Hashtable _tmp = new global::System.Collections.Hashtable();
                    // The key joins a type name and a namespace with a colon, and the value names
                    // the read method to call for that key.
                    _tmp[@"VDX.Configuration.Serializers.CreationCondition.CreationCondition:http://www.evteto.com/vdx/configuration/CreationCondition/1.0"] = @"Read11_CreationCondition";
                    if ((this.readMethods == null)) {
                        this.readMethods = _tmp;
                    }
                }
                return this.readMethods;
            }
        }
        
        public override System.Collections.Hashtable WriteMethods {
            get {
                if ((this.writeMethods == null)) {
                    global::System.Collections.Hashtable _tmp = new global::System.Collections.Hashtable();
                    _tmp[@"VDX.Configuration.Serializers.CreationCondition.CreationCondition:http://www.evteto.com/vdx/configuration/CreationCondition/1.0"] = @"Write4_CreationCondition";
                    if ((this.writeMethods == null)) {
                        this.writeMethods = _tmp;
                    }
                }
                return this.writeMethods;
            }
        }
        
        /// <summary>
        /// Only an exact type match counts, so subclasses of CreationCondition are reported as
        /// unsupported.
        /// </summary>
        public override global::System.Boolean CanSerialize(global::System.Type type) {
            if ((type == typeof(global::SELLEVEL.Configuration.CreationCondition))) {
                return true;
            }
            return false;
        }
        
        public override global::System.Xml.Serialization.XmlSerializer GetSerializer(global::System.Type type) {
            if ((type == typeof(global::SELLEVEL.Configuration.CreationCondition))) {
                // Each call returns a new serializer instance.
                return new CreationConditionSerializer();
            }
            return null;
        }
    }
}
