using System;
using System.IO;
using System.Xml;
using Ex = System.Xml.XmlException;
using GalvoMex.Properties;

namespace GalvoMex
{
    /// <summary>
    /// Performs various functions on XML documents, including appropriate fixing of documents that
    /// do not conform to schema but have recoverable content
    /// </summary>
    public static partial class XmlOperations
    {
        /// <summary>
        /// Attempts to create an XmlDocument object from an XML code string. Does not preserve
        /// whitespace
        /// </summary>
        /// <param name="xml">The XML string</param>
        /// <param name="document">The new document, if created</param>
        /// <returns>A result object</returns>
        public static Result TryCreateDocument(string xml, out XmlDocument document)
        {
            return TryCreateDocument(xml, false, out document);
        }

        /// <summary>
        /// Attempts to create an XmlDocument object from an XML code string
        /// </summary>
        /// <param name="xml">The XML string</param>
        /// <param name="preserveWhitespace">
        /// Whether or not to preserve insignificant whitespace (either attributes or elements)
        /// </param>
        /// <param name="document">The new document, if created</param>
        /// <returns>A result object</returns>
        public static Result TryCreateDocument(string xml, bool preserveWhitespace,
            out XmlDocument document)
        {
            Result result;
            
            try
            {
                // Creating the document is a separate step that can fail and return its own
                // result. In that case the document is left as that call set it and nothing is
                // loaded.
                result = TryCreateDocument(preserveWhitespace, out document);

                if (result)
                {
                    document.LoadXml(xml);
                    result = Result.OKResult;
                }
            }
            catch (Ex e)
            {
                // Only XmlException triggers the repair path, because it carries the line and
                // position to fix. Any other exception fails immediately with a null document.
                result = TryFixAndCreateDocument(xml, preserveWhitespace, e.LineNumber,
                    e.LinePosition, out document);
            }
            catch (Exception e)
            {
                result = new FailedResult(e);
                document = null;
            }

            return result;
        }

        /// <summary>
        /// Attempts to create an XmlDocument object from an XML code string, specifying the
        /// encoding.
        /// </summary>
        /// <param name="xml">The XML string</param>
        /// <param name="encodingType">
        /// An enumeration value specifying which XML encoding to use.
        /// </param>
        /// <param name="document">The new document, if created</param>
        /// <returns>A result object</returns>
        public static Result TryCreateDocument(string xml, XmlEncodingType encodingType,
            out XmlDocument document)
        {
            return TryCreateDocument(xml, encodingType, false, out document);
        }

        /// <summary>
        /// Creates an XmlDocument object from an XML code string
        /// </summary>
        /// <param name="xml">The XML string</param>
        /// <returns>The new XmlDocument object, or null if creation fails</returns>
        public static XmlDocument CreateDocument(string xml)
        {
            XmlDocument document;
            // The result is discarded. On failure, the out document is null or whatever the create
            // step left, so callers cannot tell why creation failed.
            TryCreateDocument(xml, out document);
            return document;
        }

        /// <summary>
        /// Creates an XmlDocument object from an XML code string, specifing the encoding.
        /// </summary>
        /// <param name="xml">The XML string</param>
        /// <param name="encodingType">
        /// An enumeration value specifying which XML encoding to use.
        /// </param>
        /// <returns>The new XmlDocument object, or null if creation fails</returns>
        public static XmlDocument CreateDocument(string xml, XmlEncodingType encodingType)
        {
            XmlDocument document;
            TryCreateDocument(xml, encodingType, out document);
            return document;
        }

        /// <summary>
        /// Creates an XmlDocument object from an XML code string
        /// </summary>
        /// <param name="xml">The XML string</param>
        /// <param name="preserveWhitespace">
        /// Whether or not to preserve insignificant whitespace (either attributes or elements)
        /// </param>
        /// <returns>The new XmlDocument object, or null if creation fails</returns>
        public static XmlDocument CreateDocument(string xml, bool preserveWhitespace)
        {
            XmlDocument document;
            TryCreateDocument(xml, preserveWhitespace, out document);
            return document;
        }

        /// <summary>
        /// Creates an XmlDocument object from an XML code string, specifing the encoding.
        /// </summary>
        /// <param name="xml">The XML string</param>
        /// <param name="encodingType">
        /// An enumeration value specifying which XML encoding to use.
        /// </param>
        /// <param name="preserveWhitespace">
        /// Whether or not to preserve insignificant whitespace (either attributes or elements)
        /// </param>
        /// <returns>The new XmlDocument object, or null if creation fails</returns>
        public static XmlDocument CreateDocument(string xml, XmlEncodingType encodingType, 
            bool preserveWhitespace)
        {
            XmlDocument document;
            TryCreateDocument(xml, encodingType, preserveWhitespace, out document);
            return document;
        }

        /// <summary>
        /// Attempts to create an XmlDocument object from an XmlFile
        /// </summary>
        /// <param name="filePath">The path to the XML file</param>
        /// <param name="document">The new document, if created</param>
        /// <returns>A result object</returns>
        public static Result TryLoadFromFile(string filePath, out XmlDocument document)
        {
            return TryLoadFromFile(filePath, false, out document);
        }

        /// <summary>
        /// Attempts to create an XmlDocument object from an XmlFile
        /// </summary>
        /// <param name="filePath">The path to the XML file</param>
        /// <param name="preserveWhitespace">
        /// Whether or not to preserve insignificant whitespace (either attributes or elements)
        /// </param>
        /// <param name="document">The new document, if created</param>
        /// <returns>A result object</returns>
        public static Result TryLoadFromFile(string filePath, bool preserveWhitespace, 
            out XmlDocument document)
        {
            Result result;
            document = null;

            try
            {
                // A missing file is reported as a failed result rather than an exception. Loading
                // is not attempted.
                if (FileOperations.FileExists(filePath))
                {
                    XmlDocument newDocument;

                    result = TryCreateDocument(preserveWhitespace, out newDocument);

                    if (result)
                    {
                        // Load can throw before the document is assigned. This keeps the document
                        // null on every failure path except the repair.
                        newDocument.Load(filePath);

                        document = newDocument;
                        result = Result.OKResult;
                    }
                }
                else
                {
                    result = new FailedResult(string.Format(Resources.FileNotExist, filePath));
                }
            }
            catch (Ex e)
            {
                // Repair rereads the file from disk. It does not reuse the partly loaded document.
                result = TryFixAndCreateDocumentFromFile(filePath, preserveWhitespace,
                    e.LineNumber, e.LinePosition, out document);
            }
            catch (Exception e)
            {
                result = new FailedResult(e);
            }

            return result;
        }

        /// <summary>
        /// Creates an XmlDocument object from an XmlFile
        /// </summary>
        /// <param name="filePath">The path to the XML file</param>
        /// <returns>The new document, if created</returns>
        public static XmlDocument CreateDocumentFromFile(string filePath)
        {
            return CreateDocumentFromFile(filePath, false);
        }

        /// <summary>
        /// Creates an XmlDocument object from an XmlFile
        /// </summary>
        /// <param name="filePath">The path to the XML file</param>
        /// <param name="preserveWhitespace">
        /// Whether or not to preserve insignificant whitespace (either attributes or elements)
        /// </param>
        /// <returns>The new document, if created</returns>
        public static XmlDocument CreateDocumentFromFile(string filePath, 
            bool preserveWhitespace)
        {
            XmlDocument document;

            TryLoadFromFile(filePath, preserveWhitespace, out document);
 
            return document;
        }

        #region Private / internal methods

        private static Result TryFixAndCreateDocument(string xml, bool preserveWhitespace,
            int lineNumber, int linePosition, out XmlDocument document)
        {
            Result result;
            document = null;

            // XmlException reports 0 when it has no position. Zero or a negative value cannot be
            // used for repair, so the error names the parameter at fault.
            if (lineNumber > 0)
            {
                if (linePosition > 0)
                {
                    try
                    {
                        // The split uses Environment.NewLine only. If the text uses other line
                        // breaks, its lines will not match the line numbers the parser reports,
                        // and the position checks may then fail the repair.
                        result = TryFixAndCreateDocument(xml.Split(new string[] { 
                            Environment.NewLine }, StringSplitOptions.None), preserveWhitespace,
                            lineNumber, linePosition, out document);
                    }
                    catch (Exception e)
                    {
                        result = new FailedResult(e);
                    }
                }
                else
                {
                    result = new FailedResult(new ArgumentException(
                        Resources.ErrorPositiveRequired, Resources.ParameterNameLinePosition));
                }
            }
            else
            {
                result = new FailedResult(new ArgumentException(
                    Resources.ErrorPositiveRequired, Resources.ParameterNameLineNumber));
            }

            return result;
        }

        private static Result TryFixAndCreateDocumentFromFile(string filePath, 
            bool preserveWhitespace, int lineNumber, int linePosition, out XmlDocument document)
        {
            Result result;
            string[] xmlLines;
            document = null;

            if (lineNumber > 0)
            {
                if (linePosition > 0)
                {
                    try
                    {
                        if (FileOperations.FileExists(filePath))
                        {
                            // ReadAllLines accepts any common line break, so here the lines match
                            // the parser's numbering. The repaired text is then parsed as a string
                            // rather than loaded as a file.
                            xmlLines = File.ReadAllLines(filePath);

                            result = TryFixAndCreateDocument(xmlLines, preserveWhitespace,
                                lineNumber, linePosition, out document);
                        }
                        else
                        {
                            result = new FailedResult(
                                string.Format(Resources.FileNotExist, filePath));
                        }
                    }
                    catch (Exception e)
                    {
                        result = new FailedResult(e);
                    }
                }
                else
                {
                    result = new FailedResult(new ArgumentException(
                        Resources.ErrorPositiveRequired, Resources.ParameterNameLinePosition));
                }
            }
            else
            {
                result = new FailedResult(new ArgumentException(
                    Resources.ErrorPositiveRequired, Resources.ParameterNameLineNumber));
            }

            return result;
        }

        /// <summary>
        /// Escapes one offending character per pass and reparses; if the new XmlException points at
        /// a different line or position, the loop repeats at that spot, so several stray characters
        /// can be escaped in turn. The loop stops when parsing succeeds, when the exception repeats
        /// the same position, or when a check fails. The xmlLines array is changed in place across
        /// passes.
        /// </summary>
        private static Result TryFixAndCreateDocument(string[] xmlLines, bool preserveWhitespace, 
            int lineNumber, int linePosition, out XmlDocument document)
        {
            Result result;
            char currentChar;
            XmlDocument newDocument;
            XmlText currentCharTextNode;
            string oldText;
            bool found;

            document = null;

            try
            {
                do
                {
                    found = false;

                    try
                    {
                        if (lineNumber > 0)
                        {
                            if (linePosition > 0)
                            {
                                if (xmlLines.Length >= lineNumber)
                                {
                                    // Both indexes are 1-based, as XmlException reports them. For
                                    // example, line 3, position 5 means xmlLines[2][4].
                                    if (xmlLines[lineNumber - 1].Length >= linePosition)
                                    {
                                        currentChar =
                                            xmlLines[lineNumber - 1][linePosition - 1];
                                        // This document is only a factory for the text node. It is
                                        // replaced by the one made below, so its settings do not
                                        // matter.
                                        newDocument = new XmlDocument();
                                        // A text node's OuterXml gives the character as it would
                                        // be written in XML text. For example, '&' becomes "&amp;"
                                        // and '<' becomes "&lt;". This escaped form then replaces
                                        // the single character.
                                        currentCharTextNode =
                                            newDocument.CreateTextNode(
                                            currentChar.ToString(
                                            System.Globalization.CultureInfo.InvariantCulture));
                                        oldText = currentCharTextNode.OuterXml;

                                        Tracer.TraceWarning(
                                            Resources.WarningInvalidCharacterEscaped,
                                            currentChar, oldText);

                                        // The line is rebuilt from the text before the character,
                                        // its escaped form, and the text after it.
                                        // Substring(linePosition) skips exactly the one replaced
                                        // character.
                                        xmlLines[lineNumber - 1] = 
                                            string.Format(
                                            Resources.FixAndCreateFormatString,
                                            xmlLines[lineNumber - 1].Substring(
                                                0, linePosition - 1), 
                                            oldText,
                                            xmlLines[lineNumber - 1].Substring(linePosition));

                                        result =
                                            TryCreateDocument(preserveWhitespace, out newDocument);

                                        if (result)
                                        {
                                            // Lines are joined with Environment.NewLine, so line
                                            // numbers in any later exception match the xmlLines
                                            // indexes used on the next pass.
                                            newDocument.LoadXml(string.Join(
                                                Environment.NewLine, xmlLines));

                                            document = newDocument;
                                            result = Result.OKResult;
                                        }
                                    }
                                    else
                                    {
                                        result =new FailedResult(
                                            Resources.ErrorInvalidLinePosition);
                                    }
                                }
                                else
                                {
                                    result = new FailedResult(
                                        Resources.ErrorInvalidLineNumber);
                                }
                            }
                            else
                            {
                                result = new FailedResult(
                                    Resources.ErrorLinePositionPositiveRequired);
                            }
                        }
                        else
                        {
                            result = new FailedResult(
                                Resources.ErrorLineNumberPositiveRequired);
                        }
                    }
                    catch (Ex e)
                    {
                        result = new FailedResult(e);

                        // Only a new position leads to another pass. If escaping did not move the
                        // error, retrying at the same position would loop forever, so the failure
                        // is returned instead.
                        if (e.LineNumber != lineNumber || e.LinePosition != linePosition)
                        {
                            found = true;
                            lineNumber = e.LineNumber;
                            linePosition = e.LinePosition;
                        }
                    }
                } while (found);
            }
            catch (Exception e)
            {
                result = new FailedResult(e);
            }

            return result;
        }

        #endregion Private / internal methods

        #region XML streaming operations

        /// <summary>
        /// Creates an XmlDocument object from a Stream that contains XML data.
        /// </summary>
        /// <param name="inStream">The XML data stream.</param>
        /// <returns>The new document, if created.</returns>
        public static XmlDocument CreateDocumentFromStream(Stream inStream)
        {
            return CreateDocumentFromStream(inStream, false);
        }

        public static XmlDocument CreateDocumentFromStream(Stream inStream, bool preserveWhitespace)
        {
            XmlDocument xmlDocument;
            try
            {
                XmlDocument xmlDocument1;
                bool oKResult = (bool)TryCreateDocument(preserveWhitespace, out xmlDocument1);
                if (oKResult)
                {
                    xmlDocument1.Load(inStream);
                }
                xmlDocument = xmlDocument1;
            }
            catch (Exception)
            {
                xmlDocument = null;
            }
            return xmlDocument;
        }

        #endregion XML streaming operations

        public static XmlDeclaration SetEncoding(this XmlDocument document, XmlEncodingType encodingType)
        {
            XmlDeclaration declaration;
            string encodingValue = XmlEncodingTypeToString(encodingType);

            XmlNode firstChild = document.FirstChild;
            declaration = firstChild as XmlDeclaration;
            if (declaration == null)
            {
                declaration = document.CreateXmlDeclaration("1.0", encodingValue, null);
                if (firstChild != null)
                {
                    document.InsertBefore(declaration, firstChild);
                }
                else
                {
                    document.AppendChild(declaration);
                }
            }
            else
            {
                declaration.Encoding = encodingValue;
            }

            return declaration;
        }

        public static void LoadXml(this XmlDocument document, string xml,
            XmlEncodingType encodingType)
        {
            // The content is parsed first, since loading replaces the whole document; a
            // declaration inside the xml string is kept and only its encoding is overwritten.
            document.LoadXml(xml);
            SetEncoding(document, encodingType);
        }

        /// <summary>
        /// Failures are traced and returned as a FailedResult rather than thrown, so callers must
        /// check the result to know whether the file was written.
        /// </summary>
        public static Result TrySave(this XmlDocument document, string path)
        {
            Result result;

            try
            {
                document.Save(path);
                result = Result.OKResult;
            }
            catch (Exception e)
            {
                Tracer.TraceError(Resources.ErrorXMLSave, path, e.Message);
                result = new FailedResult(e);
            }

            return result;
        }
    }
}
