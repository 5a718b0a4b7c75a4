using System;
using System.Xml;

using GalvoMex.ExtensionMethods;


namespace GalvoMex {
	public static partial class XmlOperations {

		#region node/attribute value routines

		#region bool

		/// <summary>
		/// Creates and sets a new bool node on an XML node.
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node to set the new node on.</param>
		/// <param name="name">The name of the new node.</param>
		/// <param name="value">The bool value to set on the new node.</param>
		/// 
		/// <returns>See the summary.</returns>
		/// 
		/// <remarks>
		/// Default string respresentation is <see cref="Yes"/> for <code>true</code>, and <see cref="No"/> for <code>false</code>.
		/// </remarks>
		public static XmlNode CreateBoolNode(XmlNode parentNode, string name, bool value) {
			// This defaults to the YesNo representation, which keeps the written text consistent
			// with SetBoolAttributeValue.
			return CreateBoolNode(parentNode, name, value, BooleanStringRepresentation.YesNo);
		}

		/// <summary>
		/// Creates and sets a new bool node on an XML node.
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node to set the new node on.</param>
		/// <param name="name">The name of the new node.</param>
		/// <param name="value">The bool value to set on the new node.</param>
		/// <param name="booleanStringRepresentation">The string respresentation for the value.</param>
		/// 
		/// <returns>See the summary.</returns>
		public static XmlNode CreateBoolNode(XmlNode parentNode, string name, bool value, BooleanStringRepresentation booleanStringRepresentation) {

			/// prepare return value
			XmlNode newNode = null;

			// Any failure, including a failure in ToBoolString or CreateNode, is passed to the
			// central handler and not rethrown. The caller then receives null and must check for
			// it.
			try {
				/// create XmlNode
				newNode = CreateNode(parentNode, name, value.ToBoolString(booleanStringRepresentation));
			}

			catch (Exception exception) {
				// The handler only reports the error; execution continues and null is returned.
				ExceptionHandler.HandleException(exception);
			}

			/// return return value
			return newNode;
		}

		/// <summary>
		/// Sets a bool node on an XML node.
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node to set the bool node on.</param>
		/// <param name="name">The name of the bool node.</param>
		/// <param name="value">The bool value to set on the bool node.</param>
		/// 
		/// <returns>See the summary.</returns>
		/// 
		/// <remarks>
		/// Default string respresentation is <see cref="Yes"/> for <code>true</code>, and <see cref="No"/> for <code>false</code>.
		/// </remarks>
		public static XmlNode SetBoolNodeValue(XmlNode parentNode, string name, bool value) {
			// This defaults to the YesNo representation.
			return SetBoolNodeValue(parentNode, name, value, BooleanStringRepresentation.YesNo);
		}

		/// <summary>
		/// Sets a bool node on an XML node.
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node to set the bool node on.</param>
		/// <param name="name">The name of the bool node.</param>
		/// <param name="value">The bool value to set on the bool node.</param>
		/// <param name="booleanStringRepresentation">The string respresentation for the value.</param>
		/// 
		/// <returns>See the summary.</returns>
		public static XmlNode SetBoolNodeValue(XmlNode parentNode, string name, bool value, BooleanStringRepresentation booleanStringRepresentation) {

			/// prepare return value
			XmlNode node = null;

			// On failure the handler is called and null is returned. A null result therefore means
			// the value may not have been written.
			try {
				/// set bool node
				node = SetNodeValue(parentNode, name, value.ToBoolString(booleanStringRepresentation));
			}

			catch (Exception exception) {
				// Execution continues after the handler, and null is returned.
				ExceptionHandler.HandleException(exception);
			}

			/// return return value
			return node;
		}

		/// <summary>
		/// Reads the bool value of an XML attribute.
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node containing the attribute to read.</param>
		/// <param name="name">The name of the attribute to read.</param>
		/// <param name="defaultValue">A default value to return if the attribute has no value.</param>
		/// 
		/// <returns>See the summary.</returns>
		/// 
		/// <remarks>
		/// Supports any string respresentation.
		/// </remarks>
		public static bool GetBoolAttributeValue(XmlNode parentNode, string name, bool defaultValue) {
			BooleanStringRepresentation booleanStringRepresentation;
			// The detected representation is discarded here. Callers that need to preserve the
			// stored form must use the overload with the out parameter.
			return GetBoolAttributeValue(parentNode, name, defaultValue, out booleanStringRepresentation);
		}

		/// <summary>
		/// Reads the bool value of an XML attribute.
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node containing the attribute to read.</param>
		/// <param name="name">The name of the attribute to read.</param>
		/// <param name="defaultValue">A default value to return if the attribute has no value.</param>
		/// <param name="booleanStringRepresentation">The string respresentation of the value.</param>
		/// 
		/// <returns>See the summary.</returns>
		/// 
		/// <remarks>
		/// Supports any string respresentation.
		/// </remarks>
		public static bool GetBoolAttributeValue(XmlNode parentNode, string name, bool defaultValue, out BooleanStringRepresentation booleanStringRepresentation) {
			// An out parameter must be assigned on every path. This assignment covers the case
			// where GetAttributeValue throws before ToBool is reached, so the caller then gets the
			// enum default.
			booleanStringRepresentation = default(BooleanStringRepresentation);

			/// prepare return value
			bool result = defaultValue;

			// If reading or converting fails, result keeps defaultValue. Callers cannot tell a
			// failure apart from a stored value that equals the default.
			try {
				/// get bool value from attribute
				string boolAttributeValue = GetAttributeValue(parentNode, name);

				/// convert bool string to bool value
				result = boolAttributeValue.ToBool(defaultValue, out booleanStringRepresentation);
			}

			catch (Exception exception) {
				// Execution continues after the handler, and the default is returned.
				ExceptionHandler.HandleException(exception);
			}

			/// return return value
			return result;
		}

		/// <summary>
		/// Creates and sets a new bool attribute on an XML node.
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node to set the new attribute on.</param>
		/// <param name="name">The name of the new attribute.</param>
		/// <param name="value">The bool value to set on the new attribute.</param>
		/// 
		/// <returns>See the summary.</returns>
		/// 
		/// <remarks>
		/// Default string respresentation is <see cref="Yes"/> for <code>true</code>, and <see cref="No"/> for <code>false</code>.
		/// </remarks>
		public static XmlNode CreateBoolAttribute(XmlNode parentNode, string name, bool value) {
			// This defaults to the YesNo representation.
			return CreateBoolAttribute(parentNode, name, value, BooleanStringRepresentation.YesNo);
		}

		/// <summary>
		/// Creates and sets a new bool attribute on an XML node.
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node to set the new attribute on.</param>
		/// <param name="name">The name of the new attribute.</param>
		/// <param name="value">The bool value to set on the new attribute.</param>
		/// <param name="booleanStringRepresentation">The string respresentation of the value.</param>
		/// 
		/// <returns>See the summary.</returns>
		public static XmlNode CreateBoolAttribute(XmlNode parentNode, string name, bool value, BooleanStringRepresentation booleanStringRepresentation) {

			/// prepare return value
			XmlNode newNode = null;

			// As with the node writers, an exception is reported to the handler and null is
			// returned instead.
			try {
				/// create XmlAttribute
				newNode = CreateAttribute(parentNode, name, value.ToBoolString(booleanStringRepresentation));
			}

			catch (Exception exception) {
				// Execution continues after the handler, and null is returned.
				ExceptionHandler.HandleException(exception);
			}

			/// return return value
			return newNode;
		}

		/// <summary>
		/// Sets a bool attribute on an XML node.
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node to set the bool attribute on.</param>
		/// <param name="name">The name of the bool attribute.</param>
		/// <param name="value">The bool value to set on the bool attribute.</param>
		/// 
		/// <returns>See the summary.</returns>
		/// 
		/// <remarks>
		/// Default string respresentation is <see cref="Yes"/> for <code>true</code>, and <see cref="No"/> for <code>false</code>.
		/// </remarks>
		public static XmlNode SetBoolAttributeValue(XmlNode parentNode, string name, bool value) {

			/// prepare return value
			XmlNode node = null;

			try {
				/// set bool attribute
				node = SetAttributeValue(parentNode, name, value ? "yes" : "no");
			}

			catch (Exception exception) {
				// Execution continues after the handler, and null is returned.
				ExceptionHandler.HandleException(exception);
			}

			/// return return value
			return node;
		}

		#endregion


		#region datetime (sortable)

		/// <summary>
		/// Reads the <see cref="DateTime"/> value of an XML node as string in sortable format (e.g. yyyy-mm-dd).
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node containing the node to read.</param>
		/// <param name="name">The name of the node to read.</param>
		/// 
		/// <returns>See the summary.</returns>
		public static DateTime GetDateTimeNodeValue(XmlNode parentNode, string name) {
			// DateTime.MinValue is the default. A missing, unreadable or failed value therefore
			// returns MinValue, and callers must test for it rather than for null.
			return GetDateTimeNodeValue(parentNode, name, DateTime.MinValue);
		}

		/// <summary>
		/// Reads the <see cref="DateTime"/> value of an XML node as string in sortable format (e.g. yyyy-mm-dd).
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node containing the node to read.</param>
		/// <param name="name">The name of the node to read.</param>
		/// <param name="defaultValue">A default value to return if the node has no value.</param>
		/// 
		/// <returns>See the summary.</returns>
		public static DateTime GetDateTimeNodeValue(XmlNode parentNode, string name, DateTime defaultValue) {

			/// prepare return value
			DateTime result = defaultValue;

			// Errors from GetNodeValue or ToDate do not propagate. The handler is called and
			// defaultValue is returned.
			try {
				/// get datetime value from node (as string)
				string dateTimeNodeValue = GetNodeValue(parentNode, name);
				// Trim runs on the string returned by GetNodeValue, so surrounding whitespace in
				// the element text does not stop the date from parsing. If that string is null,
				// the exception goes to the handler and the default is returned.
				result = dateTimeNodeValue.Trim().ToDate(defaultValue);
			}

			catch (Exception exception) {
				// Execution continues after the handler, and the default is returned.
				ExceptionHandler.HandleException(exception);
			}

			/// return return value
			return result;
		}

		/// <summary>
		/// Creates and sets a new <see cref="DateTime"/> node on an XML node as string in sortable format (e.g. yyyy-mm-dd).
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node to set the new node on.</param>
		/// <param name="name">The name of the new node.</param>
		/// <param name="value">The value to set on the new node.</param>
		/// 
		/// <returns>See the summary.</returns>
		/// 
		/// <remarks>
		/// This routine uses the conversion method <see cref="DateTimeExtensionMethods.ToSortableString(DateTime)"/>, resulting in sortable format (e.g. yyyy-mm-dd).
		/// </remarks>
		public static XmlNode CreateDateTimeNode(XmlNode parentNode, string name, DateTime value) {

			/// prepare return value
			XmlNode newNode = null;

			// ToSortableString fixes the stored text form. Reading it back relies on ToDate
			// accepting that same form.
			try {
				/// create XmlNode
				newNode = CreateNode(parentNode, name, value.ToSortableString());
			}

			catch (Exception exception) {
				// Execution continues after the handler, and null is returned.
				ExceptionHandler.HandleException(exception);
			}

			/// return return value
			return newNode;
		}

		/// <summary>
		/// Sets a <see cref="DateTime"/> node on an XML node as string in sortable format (e.g. yyyy-mm-dd).
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node to set the node on.</param>
		/// <param name="name">The name of the node.</param>
		/// <param name="value">The value to set on the node.</param>
		/// 
		/// <returns>See the summary.</returns>
		/// 
		/// <remarks>
		/// This routine uses the conversion method <see cref="DateTimeExtensionMethods.ToSortableString(DateTime)"/>, resulting in sortable format (e.g. yyyy-mm-dd).
		/// </remarks>
		public static XmlNode SetDateTimeNodeValue(XmlNode parentNode, string name, DateTime value) {

			/// prepare return value
			XmlNode node = null;

			// This uses the same sortable form as CreateDateTimeNode, so values written by either
			// method read back the same way. On failure null is returned after the handler runs.
			try {
				/// set datetime node
				node = SetNodeValue(parentNode, name, value.ToSortableString());
			}

			catch (Exception exception) {
				// Execution continues after the handler, and null is returned.
				ExceptionHandler.HandleException(exception);
			}

			/// return return value
			return node;
		}

		/// <summary>
		/// Reads the <see cref="DateTime"/> value of an XML attribute as string in sortable format (e.g. yyyy-mm-dd).
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node containing the attribute to read.</param>
		/// <param name="name">The name of the attribute to read.</param>
		/// 
		/// <returns>See the summary.</returns>
		public static DateTime GetDateTimeAttributeValue(XmlNode parentNode, string name) {
			// The same MinValue default applies here as for the node reader.
			return GetDateTimeAttributeValue(parentNode, name, DateTime.MinValue);
		}

		/// <summary>
		/// Reads the <see cref="DateTime"/> value of an XML attribute as string in sortable format (e.g. yyyy-mm-dd).
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node containing the attribute to read.</param>
		/// <param name="name">The name of the attribute to read.</param>
		/// <param name="defaultValue">A default value to return if the attribute has no value.</param>
		/// 
		/// <returns>See the summary.</returns>
		public static DateTime GetDateTimeAttributeValue(XmlNode parentNode, string name, DateTime defaultValue) {

			/// prepare return value
			DateTime result = defaultValue;

			// Errors from GetAttributeValue or ToDate are handled here, and defaultValue is
			// returned.
			try {
				/// get datetime value from attribute (as string)
				string dateTimeAttributeValue = GetAttributeValue(parentNode, name);

				/// convert datetime string to datetime value
				result = dateTimeAttributeValue.Trim().ToDate(defaultValue);
			}

			catch (Exception exception) {
				// Execution continues after the handler, and the default is returned.
				ExceptionHandler.HandleException(exception);
			}

			/// return return value
			return result;
		}

		/// <summary>
		/// Creates and sets a new <see cref="DateTime"/> attribute on an XML node as string in sortable format (e.g. yyyy-mm-dd).
		/// </summary>
		/// 
		/// <param name="parentNode">The XML node to set the new attribute on.</param>
		/// <param name="name">The name of the new attribute.</param>
		/// <param name="value">The value to set on the new attribute.</param>
		/// 
		/// <returns>See the summary.</returns>
		/// 
		/// <remarks>
		/// This routine uses the conversion method <see cref="DateTimeExtensionMethods.ToSortableString(DateTime)"/>, resulting in sortable format (e.g. yyyy-mm-dd).
		/// </remarks>
		public static XmlNode CreateDateTimeAttribute(XmlNode parentNode, string name, DateTime value) {

			/// prepare return value
			XmlNode newNode = null;

			// The attribute gets the same sortable text as the date nodes. Any exception is
			// reported and null is returned.
			try {
				/// create XmlAttribute
				newNode = CreateAttribute(parentNode, name, value.ToSortableString());
			}

			catch (Exception exception) {
				// Execution continues after the handler, and null is returned.
				ExceptionHandler.HandleException(exception);
			}

			/// return return value
			return newNode;
		}

		#endregion

		#endregion
	}
}
