/*
 * Wraps common XmlNode reads and writes so callers get a default or null instead of an exception.
 * Most public methods catch any exception, pass it to ExceptionHandler.HandleException, and return
 * whatever their result held at that point. The readers fall back to a default the caller
 * supplies, and their shorter overloads use string.Empty as that default. The writers build on
 * CreateNode, which appends a new element through the parent's OwnerDocument, while SetNodeValue
 * reuses existing elements along a slash-separated path before setting text.
 */
using System;
using System.Xml;

namespace GalvoMex
{
    public static partial class XmlOperations
    {
        /// <summary>
        /// Each listed enum member maps to its own ey.acf argument. Any other value, including an
        /// integer cast to the enum, throws ArgumentOutOfRangeException rather than returning a
        /// fallback.
        /// </summary>
        private static string XmlEncodingTypeToString(XmlEncodingType encodingType)
        {
            switch (encodingType)
            {
                case XmlEncodingType.UTF_8:
                    return ey.acf(59595);
                case XmlEncodingType.UTF_16:
                    return ey.acf(59601);
                case XmlEncodingType.ISO_10646_UCS_2:
                    return ey.acf(59606);
                case XmlEncodingType.ISO_10646_UCS_4:
                    return ey.acf(59622);
                case XmlEncodingType.ISO_8859_1:
                    return ey.acf(59638);
                case XmlEncodingType.ISO_8859_2:
                    return ey.acf(59523);
                case XmlEncodingType.ISO_8859_3:
                    return ey.acf(59532);
                case XmlEncodingType.ISO_8859_4:
                    return ey.acf(59545);
                case XmlEncodingType.ISO_8859_5:
                    return ey.acf(59554);
                case XmlEncodingType.ISO_8859_6:
                    return ey.acf(59567);
                case XmlEncodingType.ISO_8859_7:
                    return ey.acf(59576);
                case XmlEncodingType.ISO_8859_8:
                    return ey.acf(59717);
                case XmlEncodingType.ISO_8859_9:
                    return ey.acf(59726);
                case XmlEncodingType.ISO_2022_JP:
                    return ey.acf(59739);
                case XmlEncodingType.Shift_JIS:
                    return ey.acf(59751);
                case XmlEncodingType.EUC_JP:
                    return ey.acf(59761);
                default:
                    throw new ArgumentOutOfRangeException(ey.acf(59766));
            }
        }

        public static string GetNodeValue(XmlNode parentNode, string xpath, string defaultValue) {

            // Starting from the default means a null parent, an XPath with no match, or an
            // exception from a malformed XPath all return defaultValue.
            var result = defaultValue;

            try {
                if (parentNode != null)
                {
                    var node = parentNode.SelectSingleNode(xpath);
                    if (node != null)
                    {
                        // InnerText joins the text of all descendants, so selecting a in
                        // <a><b>x</b><c>y</c></a> gives "xy".
                        result = node.InnerText;
                    }
                }

            } catch (Exception ex) {

                ExceptionHandler.HandleException(ex);
            }

            return result;

        }

        /// <summary>
        /// A missing node and a node with empty text both return string.Empty, so callers cannot
        /// tell these cases apart.
        /// </summary>
        public static string GetNodeValue(XmlNode parentNode, string name) {

            var result = string.Empty;

            result = GetNodeValue(parentNode, name, string.Empty);

            return result;

        }

        public static XmlNode CreateNode(XmlNode parentNode, string name, string value) {

            XmlNode result = null;

            try {

                // If CreateNode returns null, for example because there is no parent or no
                // OwnerDocument, the text step is skipped and null is returned.
                result = CreateNode(parentNode, name);

                if (result != null) {

                    result.InnerText = value;

                }

            } catch (Exception ex) {

                ExceptionHandler.HandleException(ex);

            }

            return result;

        }

        public static XmlNode CreateNode(XmlNode parentNode, string name) {

            XmlNode result = null;

            try {

                // An XmlDocument has a null OwnerDocument, so passing the document itself returns
                // null. Append to DocumentElement or another element instead.
                if (parentNode != null && parentNode.OwnerDocument != null) {

                    // A name that is not a valid element name makes CreateElement throw
                    // XmlException. The catch then leaves result null.
                    result = parentNode.OwnerDocument.CreateElement(name);
                    parentNode.AppendChild(result);

                }

            } catch (Exception ex) {

                ExceptionHandler.HandleException(ex);

            }

            return result;

        }

        public static XmlNode SetNodeValue(XmlNode parentNode, string name, string value) {

            XmlNode result = null;

            try {

                if (parentNode != null) {

                    // Unlike CreateNode, this reuses a node that already exists at the path, so
                    // repeated calls overwrite its text instead of adding duplicate siblings.
                    result = CreateNodeIfNotExists(parentNode, name);

                    if (result != null) {

                        result.InnerText = value;

                    }

                }

            } catch (Exception ex) {

                ExceptionHandler.HandleException(ex);

            }

            return result;
        }

        // Walks the slash-separated path and creates each node that does not exist yet;
        private static XmlNode CreateNodeIfNotExists(XmlNode parentNode, string name) {

            XmlNode node = null;
            string[] paths;
            int i;
            string path;
            XmlNode result;

            if (parentNode != null) {

                result = null;
                // "a/b/c" becomes three steps. Each step is evaluated as XPath relative to the
                // node found before it, so when several siblings share a name, the first one is
                // chosen.
                paths = name.Split('/');
                path = null;
                result = null;
                node = parentNode;

                for (i = 0; i < paths.Length; i++) {

                    path = paths[i];

                    result = node.SelectSingleNode(path);

                    if (result == null) {

                        // A missing step is created under the current node and becomes the parent
                        // for the next step. This builds the chain depth by depth.
                        result = CreateNode(node, path);

                    }

                    node = result;

                }

                result = node;

            } else {

                result = null;

            }

            return result;

        }

        public static bool RemoveNode(XmlNode parentNode, string name) {
            bool result = false;

            try {

                if (parentNode != null) {

                    var node = parentNode.SelectSingleNode(name);

                    if (node != null) {
                        // Only a direct child can be removed. A deeper match such as "a/b" makes
                        // RemoveChild throw, which leaves result false.
                        parentNode.RemoveChild(node);
                    }

                    // True only means the parent was present and nothing threw. It is also
                    // returned when no node matched.
                    result = true;

                }

            } catch (Exception ex) {

                ExceptionHandler.HandleException(ex);

            }

            return result;
        }

        public static string GetAttributeValue(XmlNode parentNode, string name) {

            var result = string.Empty;

            result = GetAttributeValue(parentNode, name, string.Empty);

            return result;

        }

        public static string GetAttributeValue(XmlNode parentNode, string name, string defaultValue) {

            var result = defaultValue;

            try {

                // Attributes is null for nodes other than elements, such as text nodes, so those
                // fall back to the default.
                if (parentNode != null && parentNode.Attributes != null) {

                    // GetNamedItem matches the qualified name exactly and does not evaluate XPath.
                    var attribute = parentNode.Attributes.GetNamedItem(name) as XmlAttribute;

                    if (attribute != null) {
                        result = attribute.InnerText;
                    }

                }

            } catch (Exception ex) {

                ExceptionHandler.HandleException(ex);

            }

            return result;

        }

        public static XmlAttribute CreateAttribute(XmlNode parentNode, string name, string value) {

            XmlAttribute result = null;

            try {

                if (parentNode != null) {

                    // A parent with no OwnerDocument, such as the document itself, throws here.
                    // The catch then returns null.
                    result = parentNode.OwnerDocument.CreateAttribute(name);
                    result.InnerText = value;
                    // XmlAttributeCollection.Append replaces an attribute of the same name, so
                    // calling again updates the value instead of duplicating the attribute.
                    parentNode.Attributes.Append(result);

                }

            } catch (Exception ex) {

                ExceptionHandler.HandleException(ex);

            }

            return result;

        }

        public static XmlAttribute CreateAttribute(XmlNode parentNode, string name) {

            XmlAttribute result = null;

            try {

                result = CreateAttribute(parentNode, name, string.Empty);

            } catch (Exception ex) {

                ExceptionHandler.HandleException(ex);

            }

            return result;

        }

    }
}
