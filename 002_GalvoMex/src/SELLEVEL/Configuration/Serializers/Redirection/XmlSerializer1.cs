/*
 * Connects the Redirection reader and writer to XmlSerializer. XmlSerializer1 creates new reader
 * and writer objects. RedirectionSerializer sends Serialize to Write5_Redirection and Deserialize
 * to Read4_Redirection. XmlSerializerContract reports Redirection as the one type it serves and
 * hands out that serializer.
 */
namespace SELLEVEL.Configuration.Serializers.Redirection {
    using System.Xml.Serialization;
    using System.Xml;
    using System.Collections;
    
    
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        /// <summary>
        /// Returns a new reader on each call, so no parsing state is shared between
        /// deserializations.
        /// </summary>
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderRedirection();
        }

        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterRedirection();
        }
    }

    public sealed class RedirectionSerializer : XmlSerializer1 {
        
        /// <summary>
        /// Accepts input only when the reader is at a Redirection start element in the given
        /// namespace. Other roots report false.
        /// </summary>
        public override System.Boolean CanDeserialize(XmlReader xmlReader) {
            return xmlReader.IsStartElement(@"Redirection", @"");
        }
        
        /// <summary>
        /// The cast assumes the writer came from CreateWriter above.
        /// </summary>
        protected override void Serialize(System.Object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterRedirection)(writer)).Write5_Redirection(objectToSerialize);
        }
        
        /// <summary>
        /// Both flags are true, so an xsi:nil root deserializes to null, and a root whose xsi:type
        /// is not Redirection throws.
        /// </summary>
        protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderRedirection)(reader)).Read4_Redirection(true, true);
        }
    }
    
    public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation {
        
        private System.Collections.Hashtable readMethods = null;
        
        private System.Collections.Hashtable writeMethods = null;
        
        private System.Collections.Hashtable typedSerializers = null;
        
        /// <summary>
        /// Each access returns a new reader instance rather than a cached one.
        /// </summary>
        public override global::System.Xml.Serialization.XmlSerializationReader Reader {
            get {
                return new XmlSerializationReaderRedirection();
            }
        }
        
        public override global::System.Xml.Serialization.XmlSerializationWriter Writer {
            get {
                return new XmlSerializationWriterRedirection();
            }
        }
        
        /// <summary>
        /// Built lazily on first access. It maps the Redirection type key to the name of its
        /// top-level read method.
        /// </summary>
        public override System.Collections.Hashtable ReadMethods {
            get {
                if ((readMethods == null)) {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[@"SELLEVEL.Configuration.Redirection:"] = @"Read4_Redirection";
                    // Publishes the new table only if no table has been stored since the first
                    // check. Otherwise the existing table is kept and returned.
                    if ((readMethods == null)) {
                        readMethods = _tmp;
                    }
                }
                return readMethods;
            }
        }
        
        /// <summary>
        /// Matches only the exact Redirection type, so subclasses report false.
        /// </summary>
        public override bool CanSerialize(System.Type type) {
            if ((type == typeof(global::SELLEVEL.Configuration.Redirection))) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Returns a new RedirectionSerializer for Redirection and null for any other type.
        /// </summary>
        public override global::System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) {
            if ((type == typeof(global::SELLEVEL.Configuration.Redirection))) {
                return new RedirectionSerializer();
            }
            return null;
        }
    }
}
