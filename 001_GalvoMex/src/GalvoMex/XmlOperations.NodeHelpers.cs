/*
 * Static helpers that query and restructure XmlNode trees. NodeExist, AttributeExist, RenameNode
 * and the three-argument ImportXmlNode pass exceptions to ExceptionHandler.HandleException and
 * return a default value. TryCreateDocument reports failure as a Result instead. The two-argument
 * ImportXmlNode lets exceptions propagate. The three-argument ImportXmlNode creates a named child
 * through CreateNode, then copies the source under it through the two-argument overload.
 */
using System;
using System.Xml;
using System.Linq;

namespace GalvoMex
{
    public static partial class  XmlOperations
    {
        /// <summary>
        /// Returns false for a null parent, for no match, or for an invalid XPath expression, whose
        /// exception is handled here.
        /// </summary>
        public static bool NodeExist(XmlNode parentNode, string xpath)
        {
            bool nodeExist = false;

            try
            {
                if (parentNode != null)
                {
                    XmlNode node = parentNode.SelectSingleNode(xpath);

                    if (node != null)
                    {
                        nodeExist = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            
            return nodeExist;
        }
		
		 public static bool AttributeExist(XmlNode parentNode, string name)
        {
            bool attributeExist = false;

            try
            {
                if (parentNode != null)
                {
                    // Attributes is null on nodes that are not elements, so the resulting
                    // exception lands in the catch and false is returned.
                    XmlAttribute attribute = parentNode.Attributes.GetNamedItem(name) as XmlAttribute;

                    if (attribute != null)
                    {
                        attributeExist = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            
            return attributeExist;
        }

        public static void RenameNode(ref XmlNode node, string newName)
        {
            try
            {
                if (node != null)
                {
                    if (node.Name != newName)
                    {
                        // XML has no rename, so a new element in the same document takes the old
                        // node's place and receives its children and attributes. The ref parameter
                        // then points the caller at the new node.
                        XmlElement newNode = node.OwnerDocument.CreateElement(newName);

                        if (node.ParentNode == null)
                        {
                            node.OwnerDocument.ReplaceChild(newNode, node);
                        }
                        else
                        {
                            node.ParentNode.ReplaceChild(newNode, node);
                        }
                        
                        // ToList snapshots the children first, because AppendChild moves each
                        // child out of node.ChildNodes and would otherwise change the live list
                        // during the loop.
                        foreach (XmlNode childNode in node.ChildNodes.Cast<XmlNode>().ToList())
                        {
                            newNode.AppendChild(childNode);
                        }

                        foreach (XmlAttribute attribute in node.Attributes)
                        {
                            // Attributes are cloned rather than moved, since an attribute still
                            // owned by the old element cannot be set on another one.
                            newNode.Attributes.SetNamedItem(attribute.CloneNode(true));
                        }

                        node = newNode;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        public static XmlNode ImportXmlNode(XmlNode parentNode, string name, XmlNode sourceNode)
        {
            XmlNode importedChildNode = null;

            try
            {
                if ((parentNode != null) && (parentNode.OwnerDocument != null))
                {
                    // If CreateNode returns null, the result stays null.
                    XmlNode localChildNode = CreateNode(parentNode, name);

                    if (localChildNode != null)
                    {
                        importedChildNode = ImportXmlNode(localChildNode, sourceNode);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return importedChildNode;
        }

        public static XmlNode ImportXmlNode(XmlNode destNode, XmlNode sourceNode)
        {
            XmlNode importedNode = null;

            if ((destNode != null) && (destNode.OwnerDocument != null))
            {
                // A deep ImportNode copies the source and all its descendants into this document,
                // because a node from another document cannot be appended directly. sourceNode
                // itself is left unchanged.
                importedNode = destNode.OwnerDocument.ImportNode(sourceNode, true);
                destNode.AppendChild(importedNode);
            }

            return importedNode;
        }

        private static Result TryCreateDocument(bool preserveWhitespace, out XmlDocument document)
        {
            Result result;
            document = null;

            try
            {
                // A null XmlResolver keeps the document from fetching external resources when it
                // is later loaded. If construction throws, the exception becomes a FailedResult
                // and document stays null.
                document = new XmlDocument { PreserveWhitespace = preserveWhitespace, XmlResolver = null };
                result = Result.OKResult;
            }
            catch (Exception ex)
            {
                result = new FailedResult(ex);
            }

            return result;
        }
    }
}
