using System;
using System.Xml;

namespace GalvoMex
{
    /// <summary>
    /// Contains static methods for manipulating XML documents.
    /// </summary>
    public static partial class XmlOperations
    {
        /// <summary>
        /// Adds an attribute named name with value value to the parentNode.
        /// </summary>
        /// <param name="parentNode">The node to be add child node.</param>
        /// <param name="name">The attribute name.</param>
        /// <param name="value">The attribute value.</param>
        /// <returns>The created node.</returns>
        public static XmlAttribute CreateAttribute(XmlNode parentNode, string name, string value)
        {
            XmlAttribute createdAttribute = null;

            try
            {
                // A null parentNode is not an error: nothing is created and null is returned.
                if (parentNode != null)
                {
                    // The attribute is created by the owner document and then appended; Append
                    // replaces any existing attribute of the same name, so this does not add a
                    // duplicate.
                    createdAttribute = parentNode.OwnerDocument.CreateAttribute(name);
                    // Setting InnerText stores the text as the attribute value; XML escaping is
                    // applied when the document is written.
                    createdAttribute.InnerText = value;
                    parentNode.Attributes.Append(createdAttribute);
                }
            }
            catch (Exception ex)
            {
                // Errors are passed to the central handler and not rethrown, so callers must treat
                // a null result as failure.
                ExceptionHandler.HandleException(ex);
            }

            // Null when parentNode is null or an exception was handled.
            return createdAttribute;
        }

        /// <summary>
        /// Adds an attribute named name with value empty to the parentNode.
        /// </summary>
        /// <param name="parentNode">The node to be add child node.</param>
        /// <param name="name">The attribute name.</param>
        /// <returns>The created node.</returns>
        public static XmlAttribute CreateAttribute(XmlNode parentNode, string name)
        {
            XmlAttribute createdAttribute = null;

            try
            {
                // The empty string is passed as the value, so the attribute is present with no
                // text rather than missing.
                createdAttribute = CreateAttribute(parentNode, name, string.Empty);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return createdAttribute;
        }

        /// <summary>
        /// Sets the value of the attribute named name to value. If the 
        /// item does not already exists it will be created.
        /// </summary>
        /// <param name="parentNode">The parentNode of the attribute.</param>
        /// <param name="name">The name of the of the attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <returns>The set attribute.</returns>
        public static XmlAttribute SetAttributeValue(XmlNode parentNode, string name, string value)
        {
            XmlAttribute setAttribute = null;

            try
            {
                if (parentNode != null)
                {
                    // Looks up the attribute by its qualified name; only when it is absent is a
                    // new one created with the value.
                    setAttribute = parentNode.Attributes.GetNamedItem(name) as XmlAttribute;

                    // The as-cast yields null both when the name is absent and when the named item
                    // is not an XmlAttribute, and in either case a new attribute is created.
                    if (setAttribute == null)
                    {
                        setAttribute = CreateAttribute(parentNode, name, value);
                    }
                    else
                    {
                        // An existing attribute keeps its position in the collection; only its
                        // text changes.
                        setAttribute.InnerText = value;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return setAttribute;
        }

        /// <summary>
        /// Removes an attribute named name value from the parentNode.
        /// </summary>
        /// <param name="parentNode">The node to be add child node.</param>
        /// <param name="name">The attribute name.</param>
        /// <returns>true if succeeded false otherwise.</returns>
        public static bool RemoveAttribute(XmlNode parentNode, string name)
        {
            XmlAttribute attributeToRemove = null;
            bool success = false;

            try
            {
                if (parentNode != null)
                {
                    // Removing a name that is not present still counts as success; false means
                    // only a null parentNode or a handled exception.
                    attributeToRemove = parentNode.Attributes.GetNamedItem(name) as XmlAttribute;

                    if (attributeToRemove != null)
                    {
                        parentNode.Attributes.Remove(attributeToRemove);
                    }

                    // Success is set after the optional removal, so an exception in Remove leaves
                    // it false.
                    success = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return success;
        }

        /// <summary>
        /// Gets the value of the attribute named name on the parentNode.
        /// If there is no attribute with that name or the value is not an
        /// integer zero will be returned.
        /// </summary>
        /// <param name="parentNode">The parentNode of the attribute.</param>
        /// <param name="name">The name of the of the attribute.</param>
        /// <returns>The named attribute or zero.</returns>
        public static int GetIntAttributeValue(XmlNode parentNode, string name)
        {
            int value = 0;
            // Delegates with zero as the default, so a missing and an invalid attribute both read
            // as 0.
            value = GetIntAttributeValue(parentNode, name, 0);
            return value;
        }

        /// <summary>
        /// Gets the value of the attribute named name on the parentNode.
        /// If there is no attribute with that name or the value is not an
        /// integer defaultValue will be returned.
        /// </summary>
        /// <param name="parentNode">The parentNode of the attribute.</param>
        /// <param name="name">The name of the of the attribute.</param>
        /// <param name="defaultValue">The default value of the of the attribute.</param>
        /// <returns>The named attribute or defaultValue.</returns>
        public static int GetIntAttributeValue(XmlNode parentNode, string name, int defaultValue)
        {
            // Starts at defaultValue so that, if GetAttributeValue throws and the handler returns,
            // the caller still gets the default rather than an unset value.
            int value = defaultValue;
            try
            {
                // Parses with the current culture and the default integer style; a value outside
                // the int range, such as "2147483648", fails the parse and gives defaultValue.
                string stringValue = GetAttributeValue(parentNode, name);

                // TryParse writes zero into value when it fails, so defaultValue has to be
                // restored here; without this a missing or invalid attribute would come back as 0
                // instead of the caller's default.
                if (!int.TryParse(stringValue, out value))
                {
                    value = defaultValue;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return value;
        }

        /// <summary>
        /// Sets the value of the attribute named name to the string
        /// representation of value. If the 
        /// item does not already exists it will be created.
        /// </summary>
        /// <param name="parentNode">The parentNode of the attribute.</param>
        /// <param name="name">The name of the of the attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <returns>The set attribute.</returns>
        public static XmlNode CreateIntAttribute(XmlNode parentNode, string name, int value)
        {
            XmlNode createdAttribute = null;
            try
            {
                // int.ToString uses the current culture; this text is read back by
                // GetIntAttributeValue, which parses with the current culture too.
                createdAttribute = CreateAttribute(parentNode, name, value.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return createdAttribute;
        }

        /// <summary>
        /// Sets the value of the attribute named name to the string
        /// representation of value. If the
        /// item does not already exists it will be created.
        /// </summary>
        /// <param name="parentNode">The parentNode of the attribute.</param>
        /// <param name="name">The name of the of the attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <returns>The set attribute.</returns>
        public static XmlNode SetIntAttributeValue(XmlNode parentNode, string name, int value)
        {
            XmlNode createdAttribute = null;
            try
            {
                // Overwrites an existing attribute in place or creates it, unlike
                // CreateIntAttribute, which always appends a new attribute.
                createdAttribute = SetAttributeValue(parentNode, name, value.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return createdAttribute;
        }

        /// <summary>
        /// Gets the value of the attribute named name on the parentNode.
        /// If there is no attribute with that name or the value is not an
        /// integer zero will be returned.
        /// </summary>
        /// <param name="parentNode">The parentNode of the attribute.</param>
        /// <param name="name">The name of the of the attribute.</param>
        /// <returns>The named attribute or zero.</returns>
        public static long GetLongAttributeValue(XmlNode parentNode, string name)
        {
            long value = 0L;
            // Delegates with zero as the default; a missing attribute gives 0L.
            value = GetLongAttributeValue(parentNode, name, 0);
            return value;
        }

        /// <summary>
        /// Gets the value of the attribute named name on the parentNode.
        /// If there is no attribute with that name or the value is not an
        /// integer defaultValue will be returned.
        /// </summary>
        /// <param name="parentNode">The parentNode of the attribute.</param>
        /// <param name="name">The name of the of the attribute.</param>
        /// <param name="defaultValue">The default value of the of the attribute.</param>
        /// <returns>The named attribute or defaultValue.</returns>
        public static long GetLongAttributeValue(XmlNode parentNode, string name, long defaultValue)
        {
            long value = defaultValue;
            try
            {
                string stringValue = GetAttributeValue(parentNode, name);

                // TryParse overwrites value with zero on failure, so the default is put back; a
                // value outside the long range, such as "9223372036854775808", also fails and
                // gives defaultValue.
                if (!long.TryParse(stringValue, out value))
                {
                    value = defaultValue;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return value;
        }

        /// <summary>
        /// Sets the value of the attribute named name to the string
        /// representation of value. If the
        /// item does not already exists it will be created.
        /// </summary>
        /// <param name="parentNode">The parentNode of the attribute.</param>
        /// <param name="name">The name of the of the attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <returns>The set attribute.</returns>
        public static XmlNode CreateLongAttribute(XmlNode parentNode, string name, long value)
        {
            XmlNode createdAttribute = null;
            try
            {
                // long.ToString uses the current culture, the same culture used by
                // GetLongAttributeValue when it parses the text.
                createdAttribute = CreateAttribute(parentNode, name, value.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return createdAttribute;
        }
        
        /// <summary>
        /// Sets the value of the attribute named name to the string
        /// representation of value. If the
        /// item does not already exists it will be created.
        /// </summary>
        /// <param name="parentNode">The parentNode of the attribute.</param>
        /// <param name="name">The name of the of the attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <returns>The set attribute.</returns>
        public static XmlNode SetLongAttributeValue(XmlNode parentNode, string name, long value)
        {
            XmlNode createdAttribute = null;
            try
            {
                // Updates an existing attribute or creates it; the result is returned as an
                // XmlNode, not as an XmlAttribute.
                createdAttribute = SetAttributeValue(parentNode, name, value.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return createdAttribute;
        }

        /// <summary>
        /// Gets the value of the attribute named name on the parentNode.
        /// If there is no attribute with that name or the value is not an
        /// float zero will be returned.
        /// </summary>
        /// <param name="parentNode">The parentNode of the attribute.</param>
        /// <param name="name">The name of the of the attribute.</param>
        /// <returns>The named attribute or zero.</returns>
        public static double GetDoubleAttributeValue(XmlNode parentNode, string name)
        {
            // Delegates with 0.0 as the default, so a missing or unparsable attribute reads as
            // zero.
            double value = 0.0;
            value = GetDoubleAttributeValue(parentNode, name, 0.0);
            return value;
        }

        /// <summary>
        /// Gets the value of the attribute named name on the parentNode.
        /// If there is no attribute with that name or the value is not an
        /// double defaultValue will be returned.
        /// </summary>
        /// <param name="parentNode">The parentNode of the attribute.</param>
        /// <param name="name">The name of the of the attribute.</param>
        /// <param name="defaultValue">The default value of the of the attribute.</param>
        /// <returns>The named attribute or defaultValue.</returns>
        public static double GetDoubleAttributeValue(XmlNode parentNode, string name, double defaultValue)
        {
            double value = defaultValue;
            try
            {
                string stringValue = GetAttributeValue(parentNode, name);

                // Parsed with the invariant culture and NumberStyles.Number, so "1.5" reads as 1.5
                // on any machine locale; a comma decimal such as "1,5" is treated as a thousands
                // separator rather than failing, and exponent forms like "1e3" are accepted.
                if (!double.TryParse(stringValue,
                    System.Globalization.NumberStyles.Number | System.Globalization.NumberStyles.AllowExponent,
                    System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
                    out value))
                {
                    // TryParse leaves value at zero on failure, so the caller's default is
                    // restored here.
                    value = defaultValue;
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
