using System.Xml;

namespace GalvoMex
{
    public static partial class XmlOperations
    {
        public static Result TryCreateDocument(string xml, XmlEncodingType encodingType, bool preserveWhitespace,
            out XmlDocument document)
        {
            Result result = TryCreateDocument(xml, preserveWhitespace, out document);

            if (result)
            {
                document.SetEncoding(encodingType);
            }

            return result;
        }
    }
}
