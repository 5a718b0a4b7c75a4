using System;
using System.Xml;
using System.Globalization;
using GalvoMex.ExtensionMethods;

namespace GalvoMex
{
    /// <summary>
    /// Provides static methods that perform operations on xml nodes and attributes
    /// </summary>
    public static partial class XmlOperations
    {
        #region 64-bit int operations

        /// <summary>
        /// Creates a new xml node in the specified parent node and sets its value to the specified 64-bit integer
        /// </summary>
        /// <param name="parentNode">The xml node in which to create the new node</param>
        /// <param name="name">The name to give to the new node</param>
        /// <param name="value">The value to assign to the new xml node</param>
        /// <returns>The newly creaed node</returns>
        public static XmlNode CreateLongNode(XmlNode parentNode, string name, Int64 value)
        {
            // Every method in this class follows the same pattern. Exceptions are passed to
            // ExceptionHandler instead of being thrown, and the caller receives null or the
            // fallback value.
            XmlNode node = null;

            try
            {
                // This uses the current culture's ToString, not the invariant culture. Only the
                // negative sign depends on the culture, because no group separators are added.
                node = CreateNode(parentNode, name, value.ToString());
            }
            catch (Exception ex)
            {
                // After this call the method continues and returns null, so a failed create looks
                // the same as a null result to the caller.
                ExceptionHandler.HandleException(ex);
            }

            return node;
        }

        /// <summary>
        /// Gets the 64-bit floating-point value of the xml node with the specified name under the specified
        /// parent node. If the node cannot be parsed, 0 is returned
        /// </summary>
        /// <param name="parentNode">The xml parent node</param>
        /// <param name="name">The name of the xml node whose value is to be obtained</param>
        /// <returns>The 64-bit floating-point value of the xml node or 0 if the noe cannot be parsed</returns>
        public static double GetDoubleNodeValue(XmlNode parentNode, string name)
        {
            // The default is 0, so a missing node cannot be told apart from a stored zero.
            return GetDoubleNodeValue(parentNode, name, 0);
        }

        /// <summary>
        /// Gets the 64-bit floating-point value of the xml node with the specified name under the specified
        /// parent node. If the node cannot be parsed, the specified default value is returned
        /// </summary>
        /// <param name="parentNode">The xml parent node</param>
        /// <param name="name">The name of the xml node whose value is to be obtained</param>
        /// <param name="defaultValue">The default value to return if the specified node cannot be parsed</param>
        /// <returns>
        /// The 64-bit floating-point value of the xml node or the default value if the noe cannot be parsed
        /// </returns>
        public static double GetDoubleNodeValue(XmlNode parentNode, string name, double defaultValue)
        {
            // Starting from the default means any exception thrown before TryParse runs still
            // returns the default, not 0.
            double value = defaultValue;

            try
            {
                // If the node is missing, the value passed to TryParse may be null or empty, and
                // that simply falls back to the default.
                string nodeValue = GetNodeValue(parentNode, name);

                // Invariant culture is used so that text written by CreateDoubleNode and
                // SetDoubleNodeValue reads back the same on any machine locale. For example,
                // "1234.5" parses to 1234.5 here, while a comma-decimal culture would misread it.
                // Exponents are also accepted, so a stored value such as "1E+20" reads back
                // as written.
                if (!double.TryParse(nodeValue, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture.NumberFormat, out value))
                    value = defaultValue;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return value;
        }

        /// <summary>
        /// Sets the value of the xml node with the specified name under the specified parent node to the
        /// specified 32-bit signed integer value
        /// </summary>
        /// <param name="parentNode">The xml parent node</param>
        /// <param name="name">The name of the xml node whose value is to be set</param>
        /// <param name="value">The value to assign to the xml node</param>
        /// <returns>The xml node whose value is set</returns>
        public static XmlNode SetIntNodeValue(XmlNode parentNode, string name, Int32 value)
        {
            XmlNode node = null;

            try
            {
                // Formatted with the current culture, like the other integer writers. The double
                // writers are the only ones here that force invariant formatting.
                node = SetNodeValue(parentNode, name, value.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return node;
        }

        /// <summary>
        /// Sets the value of the xml node with the specified name under the specified parent node to the
        /// specified 64-bit signed integer value
        /// </summary>
        /// <param name="parentNode">The xml parent node</param>
        /// <param name="name">The name of the xml node whose value is to be set</param>
        /// <param name="value">The value to assign to the xml node</param>
        /// <returns>The xml node whose value is set</returns>
        public static XmlNode SetLongNodeValue(XmlNode parentNode, string name, Int64 value)
        {
            XmlNode node = null;

            try
            {
                node = SetNodeValue(parentNode, name, value.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return node;
        }

        #endregion 64-bit int operations

        #region 64-bit floating-point number operations

        /// <summary>
        /// Creates a new xml node in the specified parent node and sets its value to the specified 64-bit floating-point number
        /// </summary>
        /// <param name="parentNode">The xml node in which to create the new node</param>
        /// <param name="name">The name to give to the new node</param>
        /// <param name="value">The value to assign to the new xml node</param>
        /// <returns>The newly creaed node</returns>
        public static XmlNode CreateDoubleNode(XmlNode parentNode, string name, double value)
        {
            XmlNode node = null;

            try
            {
                // Culture-neutral formatting keeps the decimal separator a period, which
                // GetDoubleNodeValue expects when it reads the value back.
                node = CreateNode(parentNode, name, value.ToString(CultureInfo.InvariantCulture.NumberFormat));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return node;
        }

        /// <summary>
        /// Sets the value of the xml node with the specified name under the specified parent node to the
        /// specified 64-bit floating-point value
        /// </summary>
        /// <param name="parentNode">The xml parent node</param>
        /// <param name="name">The name of the xml node whose value is to be set</param>
        /// <param name="value">The value to assign to the xml node</param>
        /// <returns>The xml node whose value is set</returns>
        public static XmlNode SetDoubleNodeValue(XmlNode parentNode, string name, double value)
        {
            XmlNode node = null;

            try
            {
                // Written with the invariant culture for the same reason as CreateDoubleNode, so
                // the stored text is independent of the user's regional settings.
                node = SetNodeValue(parentNode, name, value.ToString(CultureInfo.InvariantCulture.NumberFormat));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return node;
        }

        #endregion 64-bit floing-point number operations

        #region Guid operations

        /// <summary>
        /// Gets the System.Guid value of the xml node with the specified name under the specified
        /// parent node. If the node cannot be parsed, Guid.Empty is returned
        /// </summary>
        /// <param name="parentNode">The xml parent node</param>
        /// <param name="name">The name of the xml node whose value is to be obtained</param>
        /// <returns>The System.Guid value of the xml node or Guid.Empty if the noe cannot be parsed</returns>
        public static Guid GetGuidNodeValue(XmlNode parentNode, string name)
        {
            string value;
            // Guid.Empty is what the caller receives whenever reading or converting throws.
            // Callers cannot tell a stored empty identifier apart from a failed read.
            Guid result = Guid.Empty;

            try
            {
                value = GetNodeValue(parentNode, name);
                // If GetNodeValue returns null, calling the ToGuid extension on it still runs,
                // because extension methods do not require an instance. Any exception it raises is
                // sent to the handler, and Guid.Empty is returned.
                result = value.ToGuid();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return result;
        }

        /// <summary>
        /// Creates a new xml node in the specified parent node and sets its value to the specified System.Guid
        /// </summary>
        /// <param name="parentNode">The xml node in which to create the new node</param>
        /// <param name="name">The name to give to the new node</param>
        /// <param name="value">The value to assign to the new xml node</param>
        /// <returns>The newly creaed node</returns>
        public static XmlNode CreateGuidNode(XmlNode parentNode, string name, Guid value)
        {
            XmlNode node = null;

            try
            {
                // Identifiers are written through ToELROVANString so that stored text takes the
                // form ToGuid reads back. Writers and readers should keep using this matching
                // pair.
                node = CreateNode(parentNode, name, value.ToELROVANString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return node;
        }

        /// <summary>
        /// Sets the value of the xml node with the specified name under the specified parent node to the
        /// specified System.Guid value
        /// </summary>
        /// <param name="parentNode">The xml parent node</param>
        /// <param name="name">The name of the xml node whose value is to be set</param>
        /// <param name="value">The value to assign to the xml node</param>
        /// <returns>The xml node whose value is set</returns>
        public static XmlNode SetGuidNodeValue(XmlNode parentNode, string name, Guid value)
        {
            XmlNode node = null;

            try
            {
                node = SetNodeValue(parentNode, name, value.ToELROVANString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return node;
        }

        /// <summary>
        /// Gets the System.Guid value of the xml node's attribute with the specified name
        /// If the attribute cannot be parsed, Guid.Empty is returned
        /// </summary>
        /// <param name="parentNode">The xml node</param>
        /// <param name="name">The name of the xml node attribute whose value is to be obtained</param>
        /// <returns>The System.Guid value of the xml attribute or Guid.Empty if the attribute cannot be parsed</returns>
        public static Guid GetGuidAttributeValue(XmlNode parentNode, string name)
        {
            string value;
            Guid result = Guid.Empty;

            try
            {
                value = GetAttributeValue(parentNode, name);
                // Same fallback as GetGuidNodeValue: any failure is passed to the handler and
                // results in Guid.Empty.
                result = value.ToGuid();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return result;
        }

        /// <summary>
        /// Creates an xml atribute in the specified parent node and sets its value to the specified System.Guid
        /// </summary>
        /// <param name="parentNode">The xml node in which to create the new node</param>
        /// <param name="name">The name to give to the new node</param>
        /// <param name="value">The value to assign to the new xml node</param>
        /// <returns>The newly creaed node</returns>
        public static XmlNode CreateGuidAttribute(XmlNode parentNode, string name, Guid value)
        {
            XmlNode node = null;

            try
            {
                // Despite the XmlNode return type, this holds whatever CreateAttribute returns,
                // and it is null when creation throws.
                node = CreateAttribute(parentNode, name, value.ToELROVANString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return node;
        }

        /// <summary>
        /// Sets the value of the xml node's attribute with the specified name under the specified parent node to the
        /// specified System.Guid value
        /// </summary>
        /// <param name="parentNode">The xml parent node</param>
        /// <param name="name">The name of the xml node whose attribute value is to be set</param>
        /// <param name="value">The value to assign to the xml node's specified attribute</param>
        /// <returns>The xml node whose value is set</returns>
        public static XmlNode SetGuidAttributeValue(XmlNode parentNode, string name, Guid value)
        {
            XmlNode node = null;

            try
            {
                // The node returned here is null if setting the attribute throws. Callers must
                // check for null rather than relying on an exception.
                node = SetAttributeValue(parentNode, name, value.ToELROVANString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return node;
        }

        #endregion Guid operations

        #region Bool operations

        /// <summary>
        /// Gets the System.Boolean value of the xml node with the specified name under the specified
        /// parent node. If the node cannot be parsed, the specified default value is returned
        /// </summary>
        /// <param name="parentNode">The xml parent node</param>
        /// <param name="name">The name of the xml node whose value is to be obtained</param>
        /// <param name="defaultValue">The default value to assign if the node cannot be parsed</param>
        /// <returns>The System.Boolean value of the xml node or the default value if the noe cannot be parsed</returns>
        public static bool GetBoolNodeValue(XmlNode parentNode, string name, bool defaultValue)
        {
            ExtensionMethods.BooleanStringRepresentation stringRep;
            // The string representation found by the full overload is thrown away; callers that
            // only need the parsed flag use this overload.
            return GetBoolNodeValue(parentNode, name, defaultValue, out stringRep);
        }

        #endregion Bool operations
    }
}
