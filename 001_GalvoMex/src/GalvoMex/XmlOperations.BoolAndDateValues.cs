/*
 * Typed bool and DateTime wrappers for the class's string-based XML helpers (CreateNode,
 * SetNodeValue, CreateAttribute, SetAttributeValue, GetNodeValue, GetAttributeValue). Each writer
 * turns its value into text and passes it to the matching string helper, and each date reader
 * parses the text it gets back. Every method wraps its work in a try/catch that hands the
 * exception to ExceptionHandler.HandleException. On failure a writer returns null and a reader
 * returns its default, so callers must check results rather than catch exceptions.
 */
using GalvoMex.ExtensionMethods;
using System;
using System.Xml;

namespace GalvoMex
{
    public static partial class XmlOperations
    {
        #region Boolean
        public static XmlNode CreateBoolNode(XmlNode parentNode, string name, bool value)
        {
            // The short bool overloads fill in BooleanStringRepresentation.YesNo, so text written
            // without an explicit choice uses that form.
            return CreateBoolNode(parentNode, name, value, BooleanStringRepresentation.YesNo);
        }

        public static XmlNode CreateBoolNode(XmlNode parentNode, string name, bool value, BooleanStringRepresentation booleanStringRepresentation)
        {
            // The result starts as null so that if ToBoolString or CreateNode throws, the caller
            // gets null after the handler runs.
            XmlNode createdNode = null;

            try
            {
                createdNode = CreateNode(parentNode, name, value.ToBoolString(booleanStringRepresentation));
            }
            catch (Exception exception) { ExceptionHandler.HandleException(exception); }

            return createdNode;
        }





        public static XmlNode SetBoolNodeValue(XmlNode parentNode, string name, bool value)
        {
            return SetBoolNodeValue(parentNode, name, value, BooleanStringRepresentation.YesNo);
        }

        public static XmlNode SetBoolNodeValue(XmlNode parentNode, string name, bool value, BooleanStringRepresentation booleanStringRepresentation)
        {
            XmlNode createdNode = null;

            try
            {
                // The text is built inside the try before SetNodeValue runs, so a failed
                // conversion means nothing is written and null is returned.
                createdNode = SetNodeValue(parentNode, name, value.ToBoolString(booleanStringRepresentation));
            }
            catch (Exception exception) { ExceptionHandler.HandleException(exception); }

            return createdNode;
        }






        public static bool GetBoolAttributeValue(XmlNode parentNode, string name, bool defaultValue)
        {
            // This calls the overload that also outputs a BooleanStringRepresentation, and the
            // representation it reports is discarded here.
            return GetBoolAttributeValue(parentNode, name, defaultValue, out BooleanStringRepresentation sr);
        }

        public static XmlNode CreateBoolAttribute(XmlNode parentNode, string name, bool value)
        {
            return CreateBoolAttribute(parentNode, name, value, BooleanStringRepresentation.YesNo);
        }






        public static XmlNode CreateBoolAttribute(XmlNode parentNode, string name, bool value, BooleanStringRepresentation booleanStringRepresentation)
        { 
            XmlNode createdAttribute = null;

            try
            {
                createdAttribute = CreateAttribute(parentNode, name, value.ToBoolString(booleanStringRepresentation));
            }
            catch (Exception exception) { ExceptionHandler.HandleException(exception); }

            return createdAttribute;
        }






        public static XmlNode SetBoolAttributeValue(XmlNode parentNode, string name, bool value)
        {
            XmlNode xNode = null;

            try
            {
                // Unlike the other bool writers, this picks one of two StringTable entries by the
                // value. It does not use ToBoolString, and no representation can be chosen.
                xNode = SetAttributeValue(parentNode, name, StringTable.Get(value ? 46153 : 46157));
            }
            catch (Exception exception) { ExceptionHandler.HandleException(exception); }

            return xNode;
        }
        #endregion

        #region DateTime
        public static DateTime GetDateTimeNodeValue(XmlNode parentNode, string name)
        {
            // DateTime.MinValue is the default when the caller gives none, so it is the result for
            // a failed read.
            return GetDateTimeNodeValue(parentNode, name, DateTime.MinValue);
        }

        public static DateTime GetDateTimeNodeValue(XmlNode parentNode, string name, DateTime defaultValue)
        {
            // The result is set to the default before the try, so an exception anywhere below
            // leaves the default as the return value.
            DateTime result = defaultValue;

            try
            {
                string stringValue = GetNodeValue(parentNode, name);

                // The text is trimmed before parsing, so surrounding whitespace is ignored. If
                // GetNodeValue returns null, Trim throws and the catch keeps the default.
                result = stringValue.Trim().ToDate(defaultValue);
            }
            catch (Exception exception) { ExceptionHandler.HandleException(exception); }

            return result;
        }






        public static XmlNode CreateDateTimeNode(XmlNode parentNode, string name, DateTime value)
        {
            XmlNode createdNode = null;

            try
            {
                // Every date writer here uses ToSortableString, so nodes and attributes get the
                // same text form that the readers parse with ToDate.
                createdNode = CreateNode(parentNode, name, value.ToSortableString());
            }
            catch (Exception exception) { ExceptionHandler.HandleException(exception); }

            return createdNode;
        }






        public static XmlNode SetDateTimeNodeValue(XmlNode parentNode, string name, DateTime value)
        {
            XmlNode createdNode = null;

            try
            {
                createdNode = SetNodeValue(parentNode, name, value.ToSortableString());
            }
            catch (Exception exception) { ExceptionHandler.HandleException(exception); }

            return createdNode;
        }





        public static DateTime GetDateTimeAttributeValue(XmlNode parentNode, string name)
        {
            // Like the node reader, this falls back to DateTime.MinValue when no default is
            // supplied.
            return GetDateTimeAttributeValue(parentNode, name, DateTime.MinValue);
        }






        public static DateTime GetDateTimeAttributeValue(XmlNode parentNode, string name, DateTime defaultValue)
        {
            DateTime result = defaultValue;

            try
            {
                string stringValue = GetAttributeValue(parentNode, name);

                // Attribute text is parsed the same way as node text: trimmed, then ToDate with
                // the caller's default.
                result = stringValue.Trim().ToDate(defaultValue);
            }
            catch (Exception exception) { ExceptionHandler.HandleException(exception); }

            return result;
        }






        public static XmlNode CreateDateTimeAttribute(XmlNode parentNode, string name, DateTime value)
        {
            XmlNode createdAttribute = null;

            try
            {
                createdAttribute = CreateAttribute(parentNode, name, value.ToSortableString());
            }
            catch (Exception exception) { ExceptionHandler.HandleException(exception); }

            return createdAttribute;
        }






        public static XmlNode SetDateTimeAttributeValue(XmlNode parentNode, string name, DateTime value)
        {
            XmlNode xNode = null;

            try
            {
                // Returns null if formatting or SetAttributeValue throws, after the exception has
                // been passed to the handler.
                xNode = SetAttributeValue(parentNode, name, value.ToSortableString());
            }
            catch (Exception exception) { ExceptionHandler.HandleException(exception); }

            return xNode;
        }
        #endregion
    }
}
