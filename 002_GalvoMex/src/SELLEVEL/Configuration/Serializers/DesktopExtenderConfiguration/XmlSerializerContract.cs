/*
 * Exposes the DesktopExtenderConfiguration serializers to XmlSerializer through an
 * XmlSerializerImplementation. DesktopExtenderConfigurationSerializer pairs a new reader and
 * writer with the root read and write entry points. XmlSerializerContract reports which types it
 * handles and hands out that serializer. Only the exact DesktopExtenderConfiguration type is
 * accepted; any other type, including a subclass, gets null or false.
 */
using System;
using System.Xml;
using System.Collections;
using System.Xml.Serialization;

namespace SELLEVEL.Configuration.Serializers.DesktopExtenderConfiguration {
  #pragma warning disable 1591

  public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
    protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
      return new XmlSerializationReaderDesktopExtenderConfiguration();
    }
    protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
      return new XmlSerializationWriterDesktopExtenderConfiguration();
    }
  }

  public sealed class DesktopExtenderConfigurationSerializer : XmlSerializer1 {
    
    /// <summary>
    /// Accepts input only when the current element has the expected root name and namespace.
    /// </summary>
    public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
      return xmlReader.IsStartElement(@"DesktopExtenderConfiguration", @"VDX.Configuration.Serializers.DesktopExtenderConfiguration");
    }
    
    protected override void Serialize(System.Object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
      ((XmlSerializationWriterDesktopExtenderConfiguration)writer).Write16_DesktopExtenderConfiguration(objectToSerialize);
    }
    
    protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
      return ((XmlSerializationReaderDesktopExtenderConfiguration)reader).Read16_DesktopExtenderConfiguration();
    }
  }

  public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation {
    private System.Collections.Hashtable readMethods;
    private System.Collections.Hashtable writeMethods;
    private System.Collections.Hashtable typedSerializers;

    /// <summary>
    /// Each access builds a new reader or writer, so callers never share parser state through this
    /// property.
    /// </summary>
    public override global::System.Xml.Serialization.XmlSerializationReader Reader { get { return new XmlSerializationReaderDesktopExtenderConfiguration(); } }
    
    public override global::System.Xml.Serialization.XmlSerializationWriter Writer { get { return new XmlSerializationWriterDesktopExtenderConfiguration(); } }
    
    /// <summary>
    /// The table is built on first use in a local variable and assigned to the field only once it
    /// is complete. The field therefore only ever holds a fully filled table, and if two threads
    /// race, the tables they build are equivalent.
    /// </summary>
    public override System.Collections.Hashtable WriteMethods { get {
      if (this.writeMethods == null) {
        System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
        // Maps the type's key string to the name of the writer method that serializes it.
        _tmp[@"VDX.Configuration.Serializers.DesktopExtenderConfiguration.DesktopExtenderConfiguration"] = @"Write16_DesktopExtenderConfiguration";
        if (this.writeMethods == null) this.writeMethods = _tmp;
      }
      return this.writeMethods;
    } }
    
    public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) {
      // Matches on the exact type and returns a new serializer on each call. A null result means
      // this contract does not handle the type.
      if (type == typeof(global::SELLEVEL.Configuration.DesktopExtenderConfiguration)) return new DesktopExtenderConfigurationSerializer();
      return null;
    }
    
    public override System.Boolean CanSerialize(System.Type type) {
      // Uses the same exact-type test as GetSerializer, so the two answers agree.
      if (type == typeof(global::SELLEVEL.Configuration.DesktopExtenderConfiguration)) return true;
      return false;
    }
  }

  #pragma warning restore 1591
}
