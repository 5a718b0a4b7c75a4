/*
 * Connects the standard XmlSerializer machinery to a dedicated reader and writer pair for
 * DesktopExtenderConfigurationClientConfiguration objects. The abstract base creates the reader
 * and writer. The sealed serializer checks the root element and hands each object to Write8_Item,
 * or reads one back through Read8_Item. The contract class lets callers look up that serializer by
 * type and map a type name to those method names.
 */
namespace SELLEVEL.Configuration.Serializers.DesktopExtenderConfigurationClientConfiguration
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Each CreateReader or CreateWriter call returns a new instance, so separate serializations
    /// never share reader or writer state.
    /// </summary>
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer
    {
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader()
        {
            return new XmlSerializationReaderDesktopExtenderConfigurationClientConfiguration();
        }
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter()
        {
            return new XmlSerializationWriterDesktopExtenderConfigurationClientConfiguration();
        }
    }

    public sealed class DesktopExtenderConfigurationClientConfigurationSerializer : XmlSerializer1
    {

        /// <summary>
        /// Matches only the element name with an empty namespace, so a root carrying any non-empty
        /// xmlns returns false.
        /// </summary>
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader)
        {
            return xmlReader.IsStartElement(@"DesktopExtenderConfigurationClientConfiguration", @"");
        }

        /// <summary>
        /// The cast relies on the writer coming from CreateWriter in the base class; any other
        /// writer type throws InvalidCastException.
        /// </summary>
        protected override void Serialize(System.Object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer)
        {
            ((XmlSerializationWriterDesktopExtenderConfigurationClientConfiguration)writer).Write8_Item(objectToSerialize);
        }

        protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader)
        {
            return ((XmlSerializationReaderDesktopExtenderConfigurationClientConfiguration)reader).Read8_Item();
        }
    }

    public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation
    {
        public override global::System.Xml.Serialization.XmlSerializationReader Reader { get { return new XmlSerializationReaderDesktopExtenderConfigurationClientConfiguration(); } }

        public override global::System.Xml.Serialization.XmlSerializationWriter Writer { get { return new XmlSerializationWriterDesktopExtenderConfigurationClientConfiguration(); } }

        System.Collections.Hashtable readMethods = null;
        /// <summary>
        /// Built on first access and assigned only after it is filled, so a caller never receives a
        /// partly filled table.
        /// </summary>
        public override System.Collections.Hashtable ReadMethods
        {
            get
            {
                if (readMethods == null)
                {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[@"VDX.Configuration.DesktopExtenderConfigurationClientConfiguration"] = @"Read8_Item"; readMethods = _tmp;
                }
                return readMethods;
            }
        }

        System.Collections.Hashtable writeMethods = null;
        public override System.Collections.Hashtable WriteMethods
        {
            get
            {
                if (writeMethods == null)
                {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[@"VDX.Configuration.DesktopExtenderConfigurationClientConfiguration"] = @"Write8_Item"; writeMethods = _tmp;
                }
                return writeMethods;
            }
        }

        System.Collections.Hashtable typedSerializers = null;
        /// <summary>
        /// Uses exact type equality, so a subclass of the configuration type returns false.
        /// </summary>
        public override global::System.Boolean CanSerialize(global::System.Type type)
        {
            if (type == typeof(global::SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfiguration)) return true;
            return false;
        }

        /// <summary>
        /// Returns a fresh serializer per call, and null for every type CanSerialize rejects.
        /// </summary>
        public override global::System.Xml.Serialization.XmlSerializer GetSerializer(global::System.Type type)
        {
            if (type == typeof(global::SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfiguration)) return new SELLEVEL.Configuration.Serializers.DesktopExtenderConfigurationClientConfiguration.DesktopExtenderConfigurationClientConfigurationSerializer();
            return null;
        }
    }
}
