using System;
using System.Collections;
using System.Xml.Serialization;

namespace SELLEVEL.Configuration.Serializers.DesktopExtenderConfigurationLicenseConfiguration
{
    /// <summary>
    /// Maps the licence configuration type to its serializer, reader and writer so XmlSerializer
    /// can use this code instead of generating its own at run time.
    /// </summary>
    public class XmlSerializerContract : XmlSerializerImplementation
    {
        private Hashtable readMethods = null;

        public override XmlSerializationReader Reader
        {
            get
            {
                return new XmlSerializationReaderDesktopExtenderConfigurationLicenseConfiguration();
            }
        }

        public override Hashtable ReadMethods
        {
            get
            {
                // Built once on first access and reused, so every caller sees the same table.
                if (readMethods == null)
                {
                    Hashtable hashtable = new Hashtable();
                    hashtable[ey.acf(28851)] = ey.acf(29046);
                    readMethods = hashtable;
                }
                return readMethods;
            }
        }

        private Hashtable writeMethods = null;

        public override XmlSerializationWriter Writer
        {
            get
            {
                return new XmlSerializationWriterDesktopExtenderConfigurationLicenseConfiguration();
            }
        }

        private Hashtable typedSerializers = null;

        /// <summary>
        /// Only the licence configuration type itself is accepted; derived types return false.
        /// </summary>
        public override bool CanSerialize(Type type)
        {
            if (type == typeof(SELLEVEL.Configuration.DesktopExtenderConfigurationLicenseConfiguration))
            {
                return true;
            }
            return false;
        }

        public override XmlSerializer GetSerializer(Type type)
        {
            if (type == typeof(SELLEVEL.Configuration.DesktopExtenderConfigurationLicenseConfiguration))
            {
                return new DesktopExtenderConfigurationLicenseConfigurationSerializer();
            }
            // A null result tells the caller this contract has no serializer for the requested
            // type.
            return null;
        }
    }

    public sealed class DesktopExtenderConfigurationLicenseConfigurationSerializer : XmlSerializer1
    {
        public override Boolean CanDeserialize(System.Xml.XmlReader xmlReader)
        {
            // Accepts input only when the root element has the expected name in the empty
            // namespace.
            return xmlReader.IsStartElement(ey.acf(20369), "");
        }

        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer)
        {
            ((XmlSerializationWriterDesktopExtenderConfigurationLicenseConfiguration)writer).Write5_Item(objectToSerialize);
        }

        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader)
        {
            return ((XmlSerializationReaderDesktopExtenderConfigurationLicenseConfiguration)reader).Read5_Item();
        }
    }
}
