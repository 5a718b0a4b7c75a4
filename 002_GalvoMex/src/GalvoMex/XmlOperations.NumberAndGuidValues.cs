#region Using

using System;
using System.Globalization;
using System.Xml;

#endregion

namespace GalvoMex
{
    /// <summary>
    /// A static class containing miscellaneous XML handling methods
    /// </summary>
    public static partial class XmlOperations
    {
        #region Get methods
        /// <summary>
        /// Returns the decimal value of a property defined in a given XML node but returns 
        /// the default value if the double can not be parsed
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static double GetDoubleNodeValue(XmlNode parentNode, string name, double defaultValue)
        {
            // Starting from the default covers the case where GetNodeValue throws: the catch block
            // leaves value untouched and the default is returned.
            double value = defaultValue;

            try
            {
                string stringValue = GetNodeValue(parentNode, name);

                // TryParse with NumberStyles.Number and the invariant format accepts "1.5" and
                // "-1,000.5" with a period as decimal separator on any machine culture; exponent
                // forms such as "1E5" are also allowed so very small or large stored values load.
                bool success = double.TryParse(stringValue, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture.NumberFormat, out value);
                if (!success)
                {
                    // TryParse sets the out value to 0 on failure, so the default must be restored
                    // here or a missing or unreadable node would read as 0 rather than the
                    // caller's default.
                    value = defaultValue;
                }
            }
            catch (Exception ex)
            {
                // Errors are routed to the shared handler instead of propagating, so callers
                // always get a value back and never see the exception.
                ExceptionHandler.HandleException(ex);
            }

            return value;
        }
        #endregion

        #region Set methods

        /// <summary>
        /// Sets the value of a property defined in a given XML node to a given integer
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XmlNode SetIntNodeValue(XmlNode parentNode, string name, int value)
        {
            XmlNode propertyNode = null;

            try
            {
                // Uses the current culture's ToString, unlike the double setters; integers carry
                // no decimal separator, so only the digits and sign are written.
                propertyNode = SetNodeValue(parentNode, name, value.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return propertyNode;
        }

        /// <summary>
        /// Sets the value of a property defined in a given XML node to a given long
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XmlNode SetLongNodeValue(XmlNode parentNode, string name, long value)
        {
            XmlNode propertyNode = null;

            try
            {
                // Same as SetIntNodeValue but for 64-bit values; on failure null is returned after
                // the error is handled.
                propertyNode = SetNodeValue(parentNode, name, value.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return propertyNode;
        }

        /// <summary>
        /// Creates a new node in the given parent and writes a double into it using 
        /// a period "." as a decimal seperator
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public static XmlNode CreateDoubleNode(XmlNode parentNode, string name, double value)
        {
            XmlNode propertyNode = null;

            try
            {
                // Writes with the invariant format so the text round-trips through
                // GetDoubleNodeValue, e.g. 2.5 is stored as "2.5" even where the culture uses a
                // comma.
                propertyNode = CreateNode(parentNode, name, value.ToString(CultureInfo.InvariantCulture.NumberFormat));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return propertyNode;
        }

        /// <summary>
        /// Sets the value of a property defined in a given XML node to a given double using 
        /// a period "." as a decimal seperator
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XmlNode SetDoubleNodeValue(XmlNode parentNode, string name, double value)
        {
            XmlNode propertyNode = null;

            try
            {
                // Invariant formatting here must match the invariant parsing in
                // GetDoubleNodeValue, or values saved under one culture would be misread under
                // another.
                propertyNode = SetNodeValue(parentNode, name, value.ToString(CultureInfo.InvariantCulture.NumberFormat));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return propertyNode;
        }

        /// <summary>
        /// Returns the GUID of a property defined in a given XML node
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Guid GetGuidNodeValue(XmlNode parentNode, string name)
        {
            // Guid.Empty is returned when reading or converting fails, so callers cannot tell a
            // failed read from a stored empty identifier.
            Guid propertyValue = Guid.Empty;

            try
            {
                string stringValue = GetNodeValue(parentNode, name);

                propertyValue = stringValue.ToGuid();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return propertyValue;
        }

        /// <summary>
        /// Creates an XML node containing the value of a GUID
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XmlNode CreateGuidNode(XmlNode parentNode, string name, Guid value)
        {
            XmlNode propertyNode = null;

            try
            {
                // The identifier is written in the ToELROVANString form; readers convert it back
                // with ToGuid, so both sides must keep using the same pair.
                propertyNode = CreateNode(parentNode, name, value.ToELROVANString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return propertyNode;
        }

        /// <summary>
        /// Sets the value of a property defined in a given XML node to a given GUID
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XmlNode SetGuidNodeValue(XmlNode parentNode, string name, Guid value)
        {
            XmlNode propertyNode = null;

            try
            {
                propertyNode = SetNodeValue(parentNode, name, value.ToELROVANString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return propertyNode;
        }

        /// <summary>
        /// Returns the GUID of a property defined in a given XML attribute
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Guid GetGuidAttributeValue(XmlNode parentNode, string name)
        {
            Guid propertyValue = Guid.Empty;

            try
            {
                // Reads from an attribute of parentNode rather than from a child node; otherwise
                // this matches GetGuidNodeValue, including the Guid.Empty fallback.
                string stringValue = GetAttributeValue(parentNode, name);

                propertyValue = stringValue.ToGuid();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return propertyValue;
        }

        /// <summary>
        /// Creates an XML attribute containing the value of a GUID
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XmlNode CreateGuidAttribute(XmlNode parentNode, string name, Guid value)
        {
            XmlNode propertyNode = null;

            try
            {
                // Returns the result of CreateAttribute typed as XmlNode; null means creation
                // failed and the error was already handled.
                propertyNode = CreateAttribute(parentNode, name, value.ToELROVANString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return propertyNode;
        }

        /// <summary>
        /// Sets the value of a property defined in a given XML attribute to a given GUID
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XmlNode SetGuidAttributeValue(XmlNode parentNode, string name, Guid value)
        {
            XmlNode propertyNode = null;

            try
            {
                propertyNode = SetAttributeValue(parentNode, name, value.ToELROVANString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return propertyNode;
        }
        #endregion

        #region Bool methods
        /// <summary>
        /// Returns the boolean value of a property defined in a given XML node
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static bool GetBoolNodeValue(XmlNode parentNode, string name, bool defaultValue)
        {
            ExtensionMethods.BooleanStringRepresentation booleanStringRepresentation;
            // The representation found in the text is discarded here; use the four-argument
            // overload when the same yes/no style must be written back.
            return GetBoolNodeValue(parentNode, name, defaultValue, out booleanStringRepresentation);
        }

        /// <summary>
        /// Returns the boolean value of a property defined in a given XML node
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        /// <param name="booleanStringRepresentation"></param>
        /// <returns></returns>
        public static bool GetBoolNodeValue(XmlNode parentNode, string name, bool defaultValue, out ExtensionMethods.BooleanStringRepresentation booleanStringRepresentation)
        {
            bool value = defaultValue;
            // YesNo is reported as the representation whenever reading fails before ToBool assigns
            // it, so a failed read still yields a defined style.
            booleanStringRepresentation = ExtensionMethods.BooleanStringRepresentation.YesNo;

            try
            {
                string stringValue = GetNodeValue(parentNode, name);

                // ToBool receives the default, so text it cannot interpret yields defaultValue
                // rather than false.
                value = stringValue.ToBool(defaultValue, out booleanStringRepresentation);
            }
            catch (Exception ex)
            {
                // If GetNodeValue or ToBool throws, value keeps the default and the representation
                // stays YesNo.
                ExceptionHandler.HandleException(ex);
            }

            return value;
        }
        #endregion
    }
}
