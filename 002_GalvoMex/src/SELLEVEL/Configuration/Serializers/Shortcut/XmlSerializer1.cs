/*
 * Connects the Shortcut reader and writer to XmlSerializer. The abstract base supplies a new
 * reader and writer for each operation, and ShortcutSerializer sends Serialize and Deserialize to
 * their Shortcut entry points.
 */
namespace SELLEVEL.Configuration.Serializers.Shortcut {
    using System.Xml.Serialization;
    using System.Xml;
    using SELLEVEL.Configuration;
    
    
    public sealed class ShortcutSerializer : XmlSerializer1 {
        
        /// <summary>
        /// Returns true only when the reader is at a Shortcut start element in the Shortcut
        /// namespace.
        /// </summary>
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement("Shortcut", "http://www.virtualdesktopextender.com/2016/Shortcuts");
        }
        
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterShortcut)(writer)).Write5_Shortcut(objectToSerialize);
        }
        
        /// <summary>
        /// This cast holds because XmlSerializer1.CreateReader returns this reader type; a
        /// different reader would throw InvalidCastException.
        /// </summary>
        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderShortcut)(reader)).Read5_Shortcut();
        }
    }
    
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderShortcut();
        }
        
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterShortcut();
        }
    }
}
