using System;
using System.Collections;
using System.Xml.Serialization;

namespace SELLEVEL.Configuration.Serializers.Shortcut
{
    /// <summary>
    /// Serializer contract for the shortcut configuration type
    /// </summary>
    public class XmlSerializerContract : XmlSerializerImplementation
    {
        private Hashtable readMethods;
        private Hashtable writeMethods;
        private Hashtable typedSerializers;

        public override XmlSerializationReader Reader
        {
            get { return new XmlSerializationReaderShortcut(); }
        }

        public override XmlSerializationWriter Writer
        {
            get { return new XmlSerializationWriterShortcut(); }
        }

        public override Hashtable TypedSerializers
        {
            get
            {
                // Built once, on first read; later calls return the same table.
                if (typedSerializers == null)
                {
                    Hashtable serializers = new Hashtable();
                    serializers.Add(ey.acf(17792), new ShortcutSerializer());
                    if (typedSerializers == null)
                    {
                        // Publishes the new table only if no other thread set it first; two racing
                        // callers may each build one, but the first stored is kept.
                        typedSerializers = serializers;
                    }
                }
                return typedSerializers;
            }
        }

        /// <summary>
        /// Only the Shortcut type itself is accepted, not subclasses, so GetSerializer returns null
        /// for any other type.
        /// </summary>
        public override bool CanSerialize(Type type)
        {
            return type == typeof(SELLEVEL.Configuration.Shortcut);
        }

        public override XmlSerializer GetSerializer(Type type)
        {
            if (type == typeof(SELLEVEL.Configuration.Shortcut))
            {
                // A new serializer is made on every call; none is cached here.
                return new ShortcutSerializer();
            }
            return null;
        }
    }
}
