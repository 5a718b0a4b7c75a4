/*
 * Base class for types that write themselves to XML and read themselves back. ToXmlDocument builds
 * a document whose empty root element is named by RootNodeName and has the subclass's ToXml fill
 * it. ToXmlNode and ToBytes both start from that document. FromXml parses text and hands its root
 * to the subclass's FromXml(XmlNode).
 */
using System;
using System.Windows.Forms;
using GalvoMex;
using System.Xml;

namespace GalvoMex.Xml
{
    public abstract class XmlSerializable : ISerializeXML
    {
        private readonly XmlEncodingType _encodingType;

        protected XmlSerializable()
            : this(XmlEncodingType.UTF_8)
        {
        }

        protected XmlSerializable(XmlEncodingType encodingType)
        {
            _encodingType = encodingType;
        }

        public abstract string RootNodeName { get; }

        public XmlDocument ToXmlDocument()
        {
            // The root comes from text such as "<Settings/>" when RootNodeName is "Settings", so
            // the name must be a valid XML element name.
            XmlDocument document = XmlOperations.CreateDocument(string.Format("<{0}/>", RootNodeName), _encodingType);

            ToXml(document.DocumentElement);

            return document;
        }

        public XmlNode ToXmlNode()
        {
            XmlNode rootNodeCopy = ToXmlDocument().DocumentElement;

            return rootNodeCopy;
        }

        public byte[] ToBytes()
        {
            byte[] bytes = null;

            XmlNode node = ToXmlNode();
            if (node != null)
            {
                // Encoding.Unicode gives UTF-16 little-endian, two bytes per character, whatever
                // encoding type this instance was built with.
                bytes = System.Text.Encoding.Unicode.GetBytes(node.OuterXml);
            }

            return bytes;
        }

        public bool FromXml(string xml)
        {
            bool success = false;
            // Any parse or subclass exception is swallowed and reported only as false.
            try
            {
                XmlDocument document = XmlOperations.CreateDocument(xml, _encodingType);
                if ((document != null) &&
                    (document.DocumentElement != null))
                {
                    success = FromXml(document.DocumentElement);
                }
            }
            catch (Exception)
            {
            }

            return success;
        }

        public abstract bool FromXml(XmlNode rootNode);
        protected abstract void ToXml(XmlNode rootNode);
    }
}
