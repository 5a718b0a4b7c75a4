/*
 * Reads, writes and removes attributes on XML nodes, with typed wrappers for int, long and double
 * that convert to and from the attribute's text. The typed getters fetch the text through
 * GetAttributeValue, parse it, and return a default (zero unless the caller passes one) when
 * parsing fails. The typed setters format the number and pass the text to SetAttributeValue or
 * CreateAttribute. Every method catches exceptions, hands them to ExceptionHandler.HandleException
 * and returns what it had reached, so failures show up as null, false or the default rather than
 * as a throw.
 */
using System;
using System.Xml;
using System.Globalization;

namespace GalvoMex
{
    public static partial class XmlOperations
    {
        /// <summary>
        /// Updates an existing attribute's text in place, or creates one through CreateAttribute
        /// when the node has none by that name. A null parentNode returns null and changes nothing.
        /// A node whose Attributes collection is null, such as a text node, throws at the lookup;
        /// the catch logs it and null is returned.
        /// </summary>
        public static XmlAttribute SetAttributeValue(XmlNode parentNode, string name, string value)
        {
            XmlAttribute attribute = null;
            try
            {
                if (parentNode != null)
                {
                    // GetNamedItem gives null for a missing name, and the as cast also gives null
                    // if the item is not an XmlAttribute; either case takes the create branch.
                    attribute = parentNode.Attributes.GetNamedItem(name) as XmlAttribute;
                    bool attributeDoesNotExist = attribute == null;
                    if (attributeDoesNotExist)
                        attribute = CreateAttribute(parentNode, name, value);
                    else
                        attribute.InnerText = value;
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            return attribute;
        }

        /// <summary>
        /// Returns false only for a null parentNode or a caught exception.
        /// </summary>
        public static bool RemoveAttribute(XmlNode parentNode, string name)
        {
            XmlAttribute attribute = null;
            bool result = false;
            try
            {
                if (parentNode != null)
                {
                    attribute = parentNode.Attributes.GetNamedItem(name) as XmlAttribute;
                    bool attributeExists = attribute != null;
                    if (attributeExists)
                        parentNode.Attributes.Remove(attribute);
                    // Set even when no attribute was found, so removing a name that is absent
                    // still reports true.
                    result = true;
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            return result;
        }

        /// <summary>
        /// Overload that uses zero as the default, so a missing attribute and an explicit "0" both
        /// give 0.
        /// </summary>
        public static int GetIntAttributeValue(XmlNode parentNode, string name)
        {
            int value = 0;
            value = GetIntAttributeValue(parentNode, name, value);
            return value;
        }

        public static int GetIntAttributeValue(XmlNode parentNode, string name, int defaultValue)
        {
            int value = defaultValue;
            try
            {
                string strValue = GetAttributeValue(parentNode, name);
                // On failure, TryParse leaves value at 0, not at the default, which is why it is
                // reset just below. For example, text "abc" with default 5 would return 0 without
                // the reset. Null text also fails the parse and yields the default. This uses
                // current-culture integer parsing.
                bool parseSucceeded = int.TryParse(strValue, out value);
                if (!parseSucceeded)
                    value = defaultValue;
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            return value;
        }

        /// <summary>
        /// Goes straight to CreateAttribute without the lookup for an existing attribute that
        /// SetIntAttributeValue does through SetAttributeValue.
        /// </summary>
        public static XmlNode CreateIntAttribute(XmlNode parentNode, string name, int value)
        {
            XmlNode attribute = null;
            try
            {
                attribute = CreateAttribute(parentNode, name, value.ToString());
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            return attribute;
        }

        /// <summary>
        /// SetAttributeValue already catches its own exceptions, so this catch only sees failures
        /// from outside that call.
        /// </summary>
        public static XmlNode SetIntAttributeValue(XmlNode parentNode, string name, int value)
        {
            XmlNode attribute = null;
            try
            {
                attribute = SetAttributeValue(parentNode, name, value.ToString());
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            return attribute;
        }

        public static long GetLongAttributeValue(XmlNode parentNode, string name)
        {
            long longValue = 0L;
            longValue = GetLongAttributeValue(parentNode, name, 0L);
            return longValue;
        }

        public static long GetLongAttributeValue(XmlNode parentNode, string name, long defaultValue)
        {
            long longValue = defaultValue;
            try
            {
                string strValue = GetAttributeValue(parentNode, name);
                // Same reset-to-default step as the int getter, because a failed TryParse writes
                // 0L into longValue.
                bool parseSucceeded = long.TryParse(strValue, out longValue);
                if (!parseSucceeded)
                    longValue = defaultValue;
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            return longValue;
        }

        /// <summary>
        /// Formats with the current culture, matching the current-culture parse in
        /// GetLongAttributeValue.
        /// </summary>
        public static XmlNode CreateLongAttribute(XmlNode parentNode, string name, long value)
        {
            XmlNode attribute = null;
            try
            {
                attribute = CreateAttribute(parentNode, name, value.ToString());
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            return attribute;
        }

        public static XmlNode SetLongAttributeValue(XmlNode parentNode, string name, long value)
        {
            XmlNode attribute = null;
            try
            {
                attribute = SetAttributeValue(parentNode, name, value.ToString());
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            return attribute;
        }

        public static double GetDoubleAttributeValue(XmlNode parentNode, string name)
        {
            double value = 0.0;
            value = GetDoubleAttributeValue(parentNode, name, 0.0);
            return value;
        }

        public static double GetDoubleAttributeValue(XmlNode parentNode, string name, double defaultValue)
        {
            double value = defaultValue;
            try
            {
                string strValue = GetAttributeValue(parentNode, name);
                // Parses with the invariant culture, so "." is the decimal point whatever the
                // machine's locale. NumberStyles.Number allows surrounding whitespace, a sign and
                // "," thousands separators, and AllowExponent adds exponent notation. For example,
                // "1,234.5" reads as 1234.5 and "1.5e3" reads as 1500.
                bool parseSucceeded = double.TryParse(strValue, NumberStyles.Number | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out value);
                if (!parseSucceeded)
                    value = defaultValue;
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            return value;
        }

        public static XmlNode CreateDoubleAttribute(XmlNode parentNode, string name, double value)
        {
            XmlNode attribute = null;
            try
            {
                // Writes with the invariant culture so the getter's invariant parse reads the same
                // text back. The getter also accepts an exponent, so a value whose text comes
                // out in exponent form, such as 1E+20, reads back as written.
                attribute = CreateAttribute(parentNode, name, value.ToString(NumberFormatInfo.InvariantInfo));
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            return attribute;
        }

        /// <summary>
        /// Updates the attribute or creates it. It uses the same invariant formatting as
        /// CreateDoubleAttribute, so text from either path parses back through
        /// GetDoubleAttributeValue.
        /// </summary>
        public static XmlNode SetDoubleAttributeValue(XmlNode parentNode, string name, double value)
        {
            XmlNode attribute = null;
            try
            {
                attribute = SetAttributeValue(parentNode, name, value.ToString(NumberFormatInfo.InvariantInfo));
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }
            return attribute;
        }
    }
}
