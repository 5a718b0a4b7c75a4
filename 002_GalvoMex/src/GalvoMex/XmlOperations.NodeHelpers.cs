/*
 * Helpers that set a date attribute, test whether a node or attribute exists, rename an element in
 * place, and copy a node in from another document. Most of them catch exceptions and hand them to
 * ExceptionHandler. They then return null or false, or leave the reference unchanged, instead of
 * throwing.
 */
using System;
using System.Xml;

namespace GalvoMex
{
    public static partial class XmlOperations
    {
        ///<summary>
        /// RETURNS: updated node or null on failure
        ///</summary>
        public static XmlNode SetDateTimeAttributeValue(XmlNode parentNode, string name, DateTime value)
        {
            XmlNode node = null;

            try
            {
                // ToSortableString formats the value before it goes to SetAttributeValue, whose
                // result is returned.
                node = XmlOperations.SetAttributeValue(parentNode, name, value.ToSortableString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return node;
		}

		///<summary>
		/// Checks whether the given xpath exists
		///</summary>
		public static bool NodeExist(XmlNode parentNode, string xpath)
		{
			bool exists = false;

			try
			{
				if (parentNode != null)
				{
					// The XPath is evaluated relative to parentNode. An invalid expression throws,
					// which ends up as false.
					XmlNode node = parentNode.SelectSingleNode(xpath);

					bool result = node != null;

					if (result)
					{
						exists = true;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}

			return exists;
		}

		///<summary>
		/// Check whether the given attribute exists
		///</summary>
		public static bool AttributeExist(XmlNode parentNode, string name)
		{
			bool exists = false;

			try
			{
				if (parentNode != null)
				{
					// Attributes is null for nodes that are not elements, such as the document
					// itself. The exception this raises is handled, so the result is false.
					XmlAttribute attribute = parentNode.Attributes.GetNamedItem(name) as XmlAttribute;

					bool result = attribute != null;

					if (result)
					{
						exists = true;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}

			return exists;
		}

		public static void RenameNode(ref XmlNode node, string newName)
		{
			try
			{
				if (node == null)
				{
					return;
				}

				if (node.Name == newName)
				{
					return;
				}

				// The replacement is created in the node's own document and put in its position
				// before any content is moved.
				XmlNode replace = node.OwnerDocument.CreateElement(newName);

				if (node.ParentNode != null)
				{
					node.ParentNode.ReplaceChild(replace, node);
				}
				else
				{
					node.OwnerDocument.ReplaceChild(replace, node);
				}

				// AppendChild moves a child out of the old node, so looping on FirstChild empties
				// it one child at a time. Iterating ChildNodes directly would skip entries as the
				// collection shrinks.
				while (node.FirstChild != null)
				{
					replace.AppendChild(node.FirstChild);
				}

				foreach (XmlAttribute attribute in node.Attributes)
				{
					// Attributes are cloned rather than moved, because an attribute still owned by
					// the old element cannot be added to another one.
					replace.Attributes.SetNamedItem(attribute.CloneNode(true));
				}

				// Because node is passed by ref, the caller's variable now points at the renamed
				// element. On an early return or an exception it keeps its old value.
				node = replace;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}
		}

		///<summary>
		/// RETURNS: imported node or null on failure
		///</summary>
		public static XmlNode ImportXmlNode(XmlNode parentNode, string name, XmlNode sourceNode)
		{
			XmlNode destNode = null;
			XmlNode returnNode = null;

			try
			{
				bool result = parentNode != null && parentNode.OwnerDocument != null;

				if (result)
				{
					// Create destination node
					destNode = XmlOperations.CreateNode(parentNode, name);

					bool success = destNode != null;

					if (success)
					{
						// This returns the imported copy, not the newly created wrapper node.
						returnNode = ImportXmlNode(destNode, sourceNode);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex);
			}

			return returnNode;
		}

		///<summary>
		/// RETURNS: imported node or null when the destination has no document
		///</summary>
		public static XmlNode ImportXmlNode(XmlNode destNode, XmlNode sourceNode)
		{
			XmlNode node = null;

			// There is no try/catch here, so exceptions reach the caller; the overload above
			// catches them for its own calls.
			if (destNode != null)
			{
				bool result = destNode.OwnerDocument != null;

				if (result)
				{
					// Import the source node into the same document
					XmlNode imported = destNode.OwnerDocument.ImportNode(sourceNode, true);
					// ImportNode with deep set to true copied the source and all its descendants
					// into this document. The source tree is left unchanged and only the copy is
					// appended.
					destNode.AppendChild(imported);
					node = imported;
				}
			}

			return node;
		}

		//This function creates an empty XML document with a configurable preservewhitespace parameter.
		private static Result TryCreateDocument(bool preserveWhitespace, out XmlDocument document)
		{
			Result result = null;

			document = null;

			try
			{
				var docTemp = new XmlDocument();
				docTemp.PreserveWhitespace = preserveWhitespace;
				document = docTemp;

				result = Result.OKResult;
			}
			catch (Exception ex)
			{
				// On failure, document stays null and the FailedResult carries the exception.
				result = new FailedResult(ex);
			}

			return result;
		}
	}
}
