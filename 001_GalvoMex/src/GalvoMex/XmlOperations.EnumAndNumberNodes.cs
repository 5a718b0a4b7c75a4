/*
 * Typed helpers on the partial XmlOperations class read and write doubles, enums, ints and longs
 * as the text of XML attributes or child nodes, delegating to string-based helpers such as
 * CreateAttribute, SetAttributeValue, GetAttributeValue, CreateNode and GetNodeValue. Enums are
 * stored as their integer value, except in GetEnumNodeValueFromStringNode, which parses an enum
 * name. Most methods catch exceptions, pass them to ExceptionHandler.HandleException, and return
 * null or the supplied default. The IsEnum checks run before any try block, so their
 * ArgumentException always reaches the caller.
 */
using System;
using System.Xml;
using System.Globalization;

namespace GalvoMex
{
    public static partial class XmlOperations
    {
        public static XmlNode CreateDoubleAttribute(XmlNode parentNode, string name, double value)
        {
            XmlNode ret = null;
            try
            {
                // Invariant formatting writes 1.5 as "1.5" even when the current culture uses a
                // comma as its decimal separator, so the text reads back the same way on any
                // machine.
                ret = CreateAttribute(parentNode, name, value.ToString(CultureInfo.InvariantCulture.NumberFormat));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return ret;
        }

        public static XmlNode SetDoubleAttributeValue(XmlNode parentNode, string name, double value)
        {
            XmlNode ret = null;
            try
            {
                // Uses the same invariant formatting as CreateDoubleAttribute, so created and
                // updated attributes share one text form.
                ret = SetAttributeValue(parentNode, name, value.ToString(CultureInfo.InvariantCulture.NumberFormat));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return ret;
        }

        public static T GetEnumAttributeValue<T>(XmlNode parentNode, string name, T defaultValue) where T : struct
        {
            // The struct constraint alone would allow types such as int, so this runtime check
            // narrows T to enums.
            if (!typeof(T).IsEnum) throw new ArgumentException("T must be an enumerated type");
            T ret = defaultValue;
            try
            {
                string strValue = GetAttributeValue(parentNode, name);
                // Null, empty or non-numeric text such as "abc" leaves defaultValue in place. Text
                // such as "3" is passed to ToAnEnum together with defaultValue.
                if (!string.IsNullOrEmpty(strValue)
                    && int.TryParse(strValue, out int intValue))
                    ret = intValue.ToAnEnum(defaultValue);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return ret;
        }

        public static XmlNode CreateEnumAttribute<T>(XmlNode parentNode, string name, T value) where T : struct
        {
            if (!typeof(T).IsEnum) throw new ArgumentException("T must be an enumerated type");
            XmlNode ret = null;
            try
            {
                // Convert.ToInt32 yields the enum's underlying number. A long-based enum value
                // beyond the int range throws OverflowException, which is handled here, and null
                // is returned.
                ret = CreateIntAttribute(parentNode, name, Convert.ToInt32(value));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return ret;
        }

        public static XmlNode SetEnumAttributeValue<T>(XmlNode parentNode, string name, T value) where T : struct
        {
            if (!typeof(T).IsEnum) throw new ArgumentException("T must be an enumerated type");
            XmlNode ret = null;
            try
            {
                ret = SetIntAttributeValue(parentNode, name, Convert.ToInt32(value));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return ret;
        }

        public static void CreateEnumNode<T>(XmlNode parentNode, string name, T value) where T : struct
        {
            if (!typeof(T).IsEnum) throw new ArgumentException("T must be an enumerated type");
            // There is no try block here, so an OverflowException from Convert.ToInt32 propagates
            // to the caller, unlike in CreateEnumAttribute.
            CreateIntNode(parentNode, name, Convert.ToInt32(value));
        }

        public static void SetEnumNodeValue<T>(XmlNode parentNode, string name, T value) where T : struct
        {
            if (!typeof(T).IsEnum) throw new ArgumentException("T must be an enumerated type");
            // Like CreateEnumNode, any conversion exception here is not caught.
            SetIntNodeValue(parentNode, name, Convert.ToInt32(value));
        }

        public static T GetEnumNodeValue<T>(XmlNode parentNode, string name, T defaultValue) where T : struct
        {
            if (!typeof(T).IsEnum) throw new ArgumentException("T must be an enumerated type");
            T ret = defaultValue;
            try
            {
                string strValue = GetNodeValue(parentNode, name);
                if (!string.IsNullOrEmpty(strValue)
                    && int.TryParse(strValue, out int intValue))
                    ret = intValue.ToAnEnum(defaultValue);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return ret;
        }

        public static T GetEnumNodeValueFromStringNode<T>(XmlNode parentNode, string name, T defaultValue) where T : struct
        {
            // Unlike the other enum readers, this method does not check typeof(T).IsEnum.
            T ret = defaultValue;
            try
            {
                string strValue = GetNodeValue(parentNode, name);
                // The enum is parsed from its name, not its number; on failure the fallback is
                // defaultValue.
                ret = strValue.ToEnum(true, defaultValue);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return ret;
        }

        public static int GetIntNodeValue(XmlNode parentNode, string name)
        {
            int ret = default(int);
            // Zero is the fallback, so a missing node, unparsable text and a stored "0" all return
            // 0.
            ret = GetIntNodeValue(parentNode, name, 0);
            return ret;
        }

        public static int GetIntNodeValue(XmlNode parentNode, string name, int defaultValue)
        {
            int ret = defaultValue;
            try
            {
                string strValue = GetNodeValue(parentNode, name);

                // On failure TryParse sets ret to 0, so the next line restores the default. For
                // example, "12x" with a default of 5 returns 5. Text with a thousands separator
                // such as "1,000" also fails under the default integer parsing style.
                bool success = int.TryParse(strValue, out ret);
                if (!success) ret = defaultValue;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return ret;
        }

        public static XmlNode CreateIntNode(XmlNode parentNode, string name, int value)
        {
            XmlNode ret = null;
            try
            {
                // The value is written with int.ToString(), and GetIntNodeValue reads it back with
                // int.TryParse.
                ret = CreateNode(parentNode, name, value.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return ret;
        }

        public static long GetLongNodeValue(XmlNode parentNode, string name)
        {
            var ret = default(long);
            // As with GetIntNodeValue, a stored "0" cannot be told apart from a missing or invalid
            // node.
            ret = GetLongNodeValue(parentNode, name, 0);
            return ret;
        }

        public static long GetLongNodeValue(XmlNode parentNode, string name, long defaultValue)
        {
            long ret = defaultValue;
            try
            {
                var strValue = GetNodeValue(parentNode, name);
                // TryParse leaves 0 in ret on failure, so the default is restored afterwards. For
                // example, "9223372036854775808" overflows long and returns defaultValue.
                var success = long.TryParse(strValue, out ret);
                if (!success) ret = defaultValue;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return ret;
        }



    }
}
