using System;
using System.Xml;

namespace GalvoMex
{
    public static partial class XmlOperations
    {
        /// <summary>
        /// Handles reading of enum values.
        /// </summary>
        /// <typeparam name="T">Should react to enums</typeparam>
        /// <param name="parentNode">Parent xml node</param>
        /// <param name="name">Attribute name</param>
        /// <param name="defaultValue">Default value</param>
        /// <returns>Corresponding value of enum</returns>
        public static T GetEnumAttributeValue<T>(XmlNode parentNode, string name, T defaultValue) where T : struct
        {
            // Enums cannot be expressed as a generic constraint here, so the check happens at run
            // time and a non-enum T throws before any XML is read.
            if (typeof(T).IsEnum)
            {
                int attributeValue;

                T returnValue = defaultValue;

                string attributeValueString;

                try
                {
                    // A read failure inside the try goes to the central handler and the method
                    // falls back to defaultValue instead of throwing.
                    attributeValueString = XmlOperations.GetAttributeValue(parentNode, name);

                    // Missing or empty text keeps defaultValue.
                    if (!string.IsNullOrEmpty(attributeValueString))
                    {
                        // The attribute stores the enum's underlying number, such as "2", not its
                        // name; text that is not an integer keeps defaultValue.
                        if (int.TryParse(attributeValueString, out attributeValue))
                        {
                            // defaultValue is passed so that ToAnEnum has a fallback for numbers
                            // it cannot map.
                            returnValue = attributeValue.ToAnEnum(defaultValue);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }

                return returnValue;
            }
            else
            {
                throw new ArgumentException(ey.acf(59657));
            }
        }

        /// <summary>
        /// Handles creation of Enum attribute
        /// </summary>
        public static XmlNode CreateEnumAttribute<T>(XmlNode parentNode, string name, T value) where T : struct
        {
            if (typeof(T).IsEnum)
            {
                XmlNode enumAttribute = null;

                try
                {
                    // Enums are written as their Int32 value so that GetEnumAttributeValue can
                    // parse them back with int.TryParse.
                    enumAttribute = XmlOperations.CreateIntAttribute(parentNode, name, Convert.ToInt32(value));
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }

                // Null when writing failed, because the exception was handed to the central
                // handler.
                return enumAttribute;
            }
            else
            {
                throw new ArgumentException(ey.acf(59657));
            }
        }

        /// <summary>
        /// Handles setting of Enum Attribute value
        /// </summary>
        public static XmlNode SetEnumAttributeValue<T>(XmlNode parentNode, string name, T value) where T : struct
        {
            if (typeof(T).IsEnum)
            {
                XmlNode setAttribute = null;

                try
                {
                    // The number is stored, matching the int parsing on read.
                    setAttribute = XmlOperations.SetIntAttributeValue(parentNode, name, Convert.ToInt32(value));
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }

                // Null when the write failed and the exception was handled.
                return setAttribute;
            }
            else
            {
                throw new ArgumentException(ey.acf(59657));
            }
        }

        /// <summary>
        /// Handles creation of Enum nodes
        /// </summary>
        public static void CreateEnumNode<T>(XmlNode parentNode, string name, T value) where T : struct
        {
            if (typeof(T).IsEnum)
            {
                // Unlike the attribute variants, no try/catch wraps this call, so errors from
                // CreateIntNode or Convert.ToInt32 reach the caller.
                XmlOperations.CreateIntNode(parentNode, name, Convert.ToInt32(value));
            }
            else
            {
                throw new ArgumentException(ey.acf(59657));
            }
        }

        /// <summary>
        /// Handles setting of Enum Node value
        /// </summary>
        public static void SetEnumNodeValue<T>(XmlNode parentNode, string name, T value) where T : struct
        {
            if (typeof(T).IsEnum)
            {
                // There is no local try/catch here, so failures propagate to the caller.
                XmlOperations.SetIntNodeValue(parentNode, name, Convert.ToInt32(value));
            }
            else
            {
                throw new ArgumentException(ey.acf(59657));
            }
        }

        /// <summary>
        /// Handles reading of enum values.
        /// </summary>
        /// <typeparam name="T">Should react to enums</typeparam>
        /// <param name="parentNode">Parent xml node</param>
        /// <param name="name">Node name</param>
        /// <param name="defaultValue">Default value</param>
        /// <returns>Corresponding value of enum</returns>
        public static T GetEnumNodeValue<T>(XmlNode parentNode, string name, T defaultValue) where T : struct
        {
            if (typeof(T).IsEnum)
            {
                T nodeValue = defaultValue;

                string nodeString;

                int returnInt;

                try
                {
                    // The node text is expected to hold the enum's number, the format that
                    // CreateEnumNode writes.
                    nodeString = GetNodeValue(parentNode, name);

                    // Missing or empty text keeps defaultValue.
                    if (!string.IsNullOrEmpty(nodeString))
                    {
                        if (int.TryParse(nodeString, out returnInt))
                        {
                            nodeValue = returnInt.ToAnEnum(defaultValue);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }

                return nodeValue;
            }
            else
            {
                throw new ArgumentException(ey.acf(59657));
            }
        }

        /// <summary>
        /// Handles reading of enum values.
        /// </summary>
        /// <typeparam name="T">Should react to enums</typeparam>
        /// <param name="parentNode">Parent xml node</param>
        /// <param name="name">Node name</param>
        /// <param name="defaultValue">Default value</param>
        /// <returns>Corresponding value of enum</returns>
        public static T GetEnumNodeValueFromStringNode<T>(XmlNode parentNode, string name, T defaultValue) where T : struct
        {
            // Unlike GetEnumNodeValue, T is not checked to be an enum here, and the node text is
            // parsed as the enum name rather than its number.
            T returnValue = defaultValue;

            string nodeString;

            try
            {
                nodeString = GetNodeValue(parentNode, name);

                // The fallback passed to ToEnum is defaultValue, so text that
                // ToEnum cannot map yields defaultValue unless ToEnum throws.
                returnValue = nodeString.ToEnum(true, defaultValue);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the Int value of a node
        /// </summary>
        public static int GetIntNodeValue(XmlNode parentNode, string name)
        {
            // A missing or unparsable value reads as 0.
            return XmlOperations.GetIntNodeValue(parentNode, name, 0);
        }

        /// <summary>
        /// Gets Int value of node.
        /// </summary>
        /// <param name="parentNode">Parent node</param>
        /// <param name="name">Node name</param>
        /// <param name="defaultValue">Default value</param>
        /// <returns>Get Int value</returns>
        public static int GetIntNodeValue(XmlNode parentNode, string name, int defaultValue)
        {
            int nodeValue = defaultValue;

            string nodeString;
            bool result;

            try
            {
                nodeString = GetNodeValue(parentNode, name);

                // TryParse overwrites nodeValue with 0 on failure, so the next step has to put
                // defaultValue back; removing it would turn unparsable or missing text into 0.
                result = int.TryParse(nodeString, out nodeValue);

                if (!(result))
                {
                    nodeValue = defaultValue;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return nodeValue;
        }

        /// <summary>
        /// Handles creation of Int node
        /// </summary>
        public static XmlNode CreateIntNode(XmlNode parentNode, string name, int value)
        {
            XmlNode newNode = null;

            try
            {
                // The value is written with the current culture's ToString; GetIntNodeValue parses
                // it with the culture-sensitive TryParse, so both sides need to use the same
                // culture.
                newNode = XmlOperations.CreateNode(parentNode, name, value.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            // Null when creating the node failed and the exception was handled.
            return newNode;
        }

        /// <summary>
        /// Gets the Long value of a node
        /// </summary>
        public static long GetLongNodeValue(XmlNode parentNode, string name)
        {
            // A missing or unparsable value reads as 0.
            return XmlOperations.GetLongNodeValue(parentNode, name, 0);
        }

        /// <summary>
        /// Gets Long value of node.
        /// </summary>
        /// <param name="parentNode">Parent node</param>
        /// <param name="name">Node name</param>
        /// <param name="defaultValue">Default value</param>
        /// <returns>Get Long value</returns>
        public static long GetLongNodeValue(XmlNode parentNode, string name, long defaultValue)
        {
            long nodeValue = defaultValue;

            string nodeString;
            bool result;

            try
            {
                nodeString = GetNodeValue(parentNode, name);

                // TryParse sets nodeValue to 0 when it fails, so defaultValue has to be restored
                // afterwards, exactly as in the int reader.
                result = long.TryParse(nodeString, out nodeValue);

                if (!(result))
                {
                    nodeValue = defaultValue;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return nodeValue;
        }

        /// <summary>
        /// Handles creation of long node
        /// </summary>
        public static XmlNode CreateLongNode(XmlNode parentNode, string name, long value)
        {
            XmlNode newNode = null;

            try
            {
                newNode = XmlOperations.CreateNode(parentNode, name, value.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            // Null when creating the node failed and the exception was handled.
            return newNode;
        }

        /// <summary>
        /// Get Double value of node.
        /// </summary>
        /// <param name="parentNode">Parent node</param>
        /// <param name="name">Node name</param>
        public static double GetDoubleNodeValue(XmlNode parentNode, string name)
        {
            // A missing or unparsable value reads as 0.
            return GetDoubleNodeValue(parentNode, name, 0);
        }
    }
}
