/*
 * Lets a subclass turn itself into XML and back. The subclass names the root element and fills or
 * reads it, while the base class builds an empty root-only document in the chosen encoding.
 * Parsing errors come back as false instead of being thrown.
 */
using System.Text;
using System.Xml;

namespace GalvoMex.Xml
{
    public abstract partial class XmlSerializable : ISerializeXML
    {
        /// <summary>
        /// This encoding type is passed to XmlOperations.CreateDocument both when building and when
        /// parsing.
        /// </summary>
        private readonly XmlEncodingType _encodingType;

        public abstract string RootNodeName { get; }

        public abstract bool FromXml(XmlNode rootNode);
        protected abstract void ToXml(XmlNode rootNode);

        ///<summary>
        /// Default constructor.
        /// 
        /// By default will encode XML as UTF-8
        ///</summary>
        protected XmlSerializable() : this(XmlEncodingType.UTF_8)
	    {
	    }

        ///<summary>
        /// Constructor
        ///</summary>
        protected XmlSerializable(XmlEncodingType encodingType)
        {
            _encodingType = encodingType;
        }

        public XmlDocument ToXmlDocument()
        {
            // The root name is inserted into the markup as-is, so it must be a valid element name.
            XmlDocument document = XmlOperations.CreateDocument(string.Format("<{0}/>", RootNodeName), _encodingType);

            ToXml(document.DocumentElement);

            return document;
        }

        public XmlNode ToXmlNode()
        {
            // Each call builds a whole new document, so repeated calls return different nodes.
            XmlNode node = ToXmlDocument().DocumentElement;

            return node;
        }

        public byte[] ToBytes()
        {
            XmlNode node = ToXmlNode();

            byte[] bytes = null;

            if (node != null)
            {
                // The bytes are UTF-16 (Encoding.Unicode), whatever the stored encoding type.
                bytes = System.Text.Encoding.Unicode.GetBytes(node.OuterXml);
            }

            return bytes;
        }

        public bool FromXml(string xml)
        {
            bool success = false;

            // Exceptions from parsing or from the subclass's FromXml are swallowed, so malformed
            // XML yields false.
            try
            {
                XmlDocument document = XmlOperations.CreateDocument(xml, _encodingType);

                bool result = document != null && document.DocumentElement != null;

                if (result)
                {
                    success = FromXml(document.DocumentElement);
                }
            }
            catch
            {
            }
            
            return success;
        }
    }
}
