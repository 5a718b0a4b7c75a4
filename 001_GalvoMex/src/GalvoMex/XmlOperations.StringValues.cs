using System;
using System.Xml;

namespace GalvoMex
{
    /// <summary>
    /// Static class that provides a number of XML operations
    /// </summary>
    public static partial class XmlOperations
    {
        /// <summary>
        /// Sets the xml contents and encoding on the document provided
        /// </summary>
        /// <param name="document"></param>
        /// <param name="xml"></param>
        /// <param name="encodingType"></param>
        public static void LoadXml(this XmlDocument document, string xml, XmlEncodingType encodingType)
        {
            // The content is parsed first, so a declaration inside the xml string is kept and only
            // its encoding is overwritten.
            document.LoadXml(xml);
            SetEncoding(document, encodingType);
        }

        /// <summary>
        /// Translates the enum into the encoding value
        /// </summary>
        /// <param name="encodingType"></param>
        /// <returns></returns>
        private static string XmlEncodingTypeToString(XmlEncodingType encodingType)
        {
            switch (encodingType)
            {
                case XmlEncodingType.UTF_8:
                    return "UTF-8";
                case XmlEncodingType.UTF_16:
                    return "UTF-16";
                case XmlEncodingType.ISO_10646_UCS_2:
                    return "ISO-10646-UCS-2";
                case XmlEncodingType.ISO_10646_UCS_4:
                    return "ISO-10646-UCS-4";
                case XmlEncodingType.ISO_8859_1:
                    return "ISO-8859-1";
                case XmlEncodingType.ISO_8859_2:
                    return "ISO-8859-2";
                case XmlEncodingType.ISO_8859_3:
                    return "ISO-8859-3";
                case XmlEncodingType.ISO_8859_4:
                    return "ISO-8859-4";
                case XmlEncodingType.ISO_8859_5:
                    return "ISO-8859-5";
                case XmlEncodingType.ISO_8859_6:
                    return "ISO-8859-6";
                case XmlEncodingType.ISO_8859_7:
                    return "ISO-8859-7";
                case XmlEncodingType.ISO_8859_8:
                    return "ISO-8859-8";
                case XmlEncodingType.ISO_8859_9:
                    return "ISO-8859-9";
                case XmlEncodingType.ISO_2022_JP:
                    return "ISO-2022-JP";
                case XmlEncodingType.Shift_JIS:
                    return "Shift_JIS";
                case XmlEncodingType.EUC_JP:
                    return "EUC-JP";
                default:
                    // Any enum value without a case, including an undefined cast integer, ends
                    // here; SetEncoding and LoadXml do not catch it.
                    throw new ArgumentOutOfRangeException("Unknown encoding.");
            }
        }

        /// <summary>
        /// Sets the encoding of the document to the encoding type provided
        /// </summary>
        /// <param name="document"></param>
        /// <param name="encodingType"></param>
        public static XmlDeclaration SetEncoding(this XmlDocument document, XmlEncodingType encodingType)
        {
            XmlDeclaration declaration;
            string encodingValue = XmlEncodingTypeToString(encodingType);

            // First try and find declaration
            XmlNode firstChild = document.FirstChild;
            // Only the very first child is checked; a declaration placed after a comment or
            // whitespace node is not found here, and a second one would be inserted ahead of it.
            declaration = firstChild as XmlDeclaration;
            if (declaration == null)
            {
                // Version is fixed at 1.0 and the standalone attribute is left out because null is
                // passed.
                declaration = document.CreateXmlDeclaration("1.0", encodingValue, null);
                if (firstChild != null)
                {
                    // A declaration must come before every other node, so it is inserted ahead of
                    // the current first child rather than appended.
                    document.InsertBefore(declaration, firstChild);
                }
                else
                {
                    document.AppendChild(declaration);
                }
            }
            else
            {
                declaration.Encoding = encodingValue;
            }

            return declaration;
        }


        /// <summary>
        /// Returns the value of the node specifed by the xpath in the parent node.  If
        /// no node is found then the default value is returned.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="xpath"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string GetNodeValue(XmlNode parentNode, string xpath, string defaultValue)
        {
            XmlNode node;
            // The default is returned on a null parent, on no match and when the XPath is invalid,
            // so callers cannot distinguish these cases.
            string value = defaultValue;
            try
            {
                if (parentNode != null)
                {
                    node = parentNode.SelectSingleNode(xpath);
                    if (node != null)
                    {
                        // InnerText joins the text of all descendants, so an element with child
                        // elements yields their text run together.
                        value = node.InnerText;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported centrally and then the default is returned, so callers never
                // see an exception from here.
                ExceptionHandler.HandleException(ex);
            }
            return value;
        }

        /// <summary>
        /// Returns the value of the node with the specified name under the parent provided
        /// if not found the empty string is returned.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetNodeValue(XmlNode parentNode, string name)
        {
            return GetNodeValue(parentNode, name, string.Empty);
        }

        /// <summary>
        /// Creates a node in the document with the specified name, value and parent node.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XmlNode CreateNode(XmlNode parentNode, string name, string value)
        {
            XmlNode node = null;
            try
            {
                node = CreateNode(parentNode, name);
                if (node != null)
                {
                    // InnerText replaces every child of the new element with one text node, with
                    // markup characters escaped.
                    node.InnerText = value;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return node;
        }

        /// <summary>
        /// Creates a node in the document with the specified name and parent node.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        public static XmlNode CreateNode(XmlNode parentNode, string name)
        {
            XmlNode addedNode = null;
            try
            {
                // A parent that is itself an XmlDocument has a null OwnerDocument, so no node is
                // created under a document and null is returned.
                if (parentNode != null && parentNode.OwnerDocument != null)
                {
                    addedNode = parentNode.OwnerDocument.CreateElement(name);
                    // Appending always adds a new sibling, even when an element of that name
                    // exists; SetNodeValue reuses existing ones instead.
                    parentNode.AppendChild(addedNode);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return addedNode;
        }

        /// <summary>
        ///  Sets a node value, adds the node if it doesn't exist, and returns the node
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XmlNode SetNodeValue(XmlNode parentNode, string name, string value)
        {
            XmlNode node = null;
            try
            {
                if (parentNode != null)
                {
                    // Missing intermediate elements along the path are created too, so a failed
                    // call can leave a partial chain of new empty elements in the document.
                    node = CreateNodeIfNotExists(parentNode, name);
                    if (node != null)
                    {
                        node.InnerText = value;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return node;
        }

        /// <summary>
        /// Handle the creation of a node if it doesn't exist yet
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static XmlNode CreateNodeIfNotExists(XmlNode parentNode, string name)
        {
            XmlNode node = null;
            if (parentNode != null)
            {
                // The name is treated as a slash-separated path, e.g. "a/b/c" walks or builds a,
                // then b under a, then c under b; empty segments from "a//b" or a trailing slash
                // reach SelectSingleNode and CreateElement as empty names.
                string[] parts = name.Split(new char[] { '/' });
                XmlNode previousNode = parentNode;

                string newNodeName;
                for (int i = 0; i < parts.Length; i++)
                {
                    newNodeName = parts[i];

                    // Each segment is evaluated as an XPath relative to the current node, so a
                    // segment with a predicate can match an existing node but cannot be used as an
                    // element name when creation is needed.
                    node = previousNode.SelectSingleNode(newNodeName);
                    if (node == null)
                    {
                        // CreateNode swallows its own errors and returns null; the next loop pass
                        // would then throw on the null node, and that exception reaches the
                        // caller's catch.
                        node = CreateNode(previousNode, newNodeName);
                    }
                    previousNode = node;
                }
            }

            // For an empty path this holds the result of the single empty segment; otherwise it is
            // the deepest node of the path, not the first one.
            return node;
        }   

        /// <summary>
        /// Removes a node with the specified name from the parent node provided if found.
        /// Returns boolean for sucess or failure.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool RemoveNode(XmlNode parentNode, string name)
        {
            bool retVal = false;
            try
            {
                if (parentNode != null)
                {
                    // The name is an XPath, but RemoveChild only accepts a direct child; a match
                    // deeper in the tree makes RemoveChild throw, which the catch turns into a
                    // false result.
                    XmlNode node = parentNode.SelectSingleNode(name);
                    if (node != null)
                    {
                        parentNode.RemoveChild(node);
                    }
                    // True means no error occurred, not that something was removed; a missing node
                    // also returns true, while a null parent returns false.
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }  

        /// <summary>
        /// Returns the value of the attribute with the specified name in the parent provided
        /// if not found the empty string is returned.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetAttributeValue(XmlNode parentNode, string name)
        {
            return GetAttributeValue(parentNode, name, string.Empty);
        }

        /// <summary>
        /// Returns the value of the named attribute.  If
        /// not found returns the default value.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string GetAttributeValue(XmlNode parentNode, string name, string defaultValue)
        {
            XmlAttribute attribute;
            string value = defaultValue;
            try
            {
                // Attributes is null for node types that cannot carry attributes, such as text
                // nodes, so those give the default.
                if (parentNode != null && parentNode.Attributes != null)
                {
                    // The lookup is by qualified name, so a prefixed attribute must be asked for
                    // with its prefix.
                    attribute = parentNode.Attributes.GetNamedItem(name) as XmlAttribute;
                    if (attribute != null)
                    {
                        value = attribute.InnerText;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return value;
        }
    }
}
