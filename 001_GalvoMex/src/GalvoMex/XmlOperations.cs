/*
 * Builds XmlDocument instances from a string, a file or a stream, and reports the outcome as a
 * Result instead of throwing. The string and file loaders first ask
 * TryCreateDocument(preserveWhitespace, ...) for an empty document and then load into it. When
 * parsing raises an XmlException, its line and position go to a repair routine. That routine
 * escapes the offending character in an array of lines and reparses, repeating while each new
 * error lands at a different spot. The CreateDocument* wrappers drop the Result and return only
 * the document, which can be null on failure.
 */
using System.Xml;
using System.IO;
using System;
using System.Globalization;

namespace GalvoMex
{
    public static partial class XmlOperations
    {
        public static Result TryCreateDocument(string xml, out XmlDocument document)
        {
            return XmlOperations.TryCreateDocument(xml, false, out document);
        }

        /// <summary>
        /// Parses in one pass. On an XmlException, the document from the failed load is dropped and
        /// the repair path starts again from the original string at the reported line and position.
        /// Any other exception gives a failed Result and a null document. If the request for an
        /// empty document fails, that Result and whatever document it set are returned unchanged.
        /// </summary>
        public static Result TryCreateDocument(string xml, bool preserveWhitespace, out XmlDocument document)
        {
            Result result;
            try
            {
                result = TryCreateDocument(preserveWhitespace, out document);
                if ((bool)result)
                {
                    document.LoadXml(xml);
                    result = Result.OKResult;
                }
            }
            catch (XmlException xmlException1)
            {
                XmlException xmlException = xmlException1;
                result = TryFixAndCreateDocument(xml, preserveWhitespace, xmlException.LineNumber, xmlException.LinePosition, out document);
            }
            catch (Exception exception1)
            {
                Exception exception = exception1;
                result = new FailedResult(exception);
                document = null;
            }
            return result;
        }

        public static Result TryCreateDocument(string xml, XmlEncodingType encodingType, out XmlDocument document)
        {
            return XmlOperations.TryCreateDocument(xml, encodingType, false, out document);
        }

        /// <summary>
        /// The Result is ignored, so callers cannot tell a repaired parse from a clean one. A parse
        /// that ends in an exception shows up as a null return.
        /// </summary>
        public static XmlDocument CreateDocument(string xml)
        {
            XmlDocument xmlDocument;
            TryCreateDocument(xml, out xmlDocument);
            return xmlDocument;
        }

        public static XmlDocument CreateDocument(string xml, XmlEncodingType encodingType)
        {
            XmlDocument xmlDocument;
            TryCreateDocument(xml, encodingType, out xmlDocument);
            return xmlDocument;
        }

        public static XmlDocument CreateDocument(string xml, bool preserveWhitespace)
        {
            XmlDocument xmlDocument;
            TryCreateDocument(xml, preserveWhitespace, out xmlDocument);
            return xmlDocument;
        }

        public static XmlDocument CreateDocument(string xml, XmlEncodingType encodingType, bool preserveWhitespace)
        {
            XmlDocument xmlDocument;
            TryCreateDocument(xml, encodingType, preserveWhitespace, out xmlDocument);
            return xmlDocument;
        }

        public static Result TryLoadFromFile(string filePath, out XmlDocument document)
        {
            return XmlOperations.TryLoadFromFile(filePath, false, out document);
        }

        /// <summary>
        /// The document stays null until Load completes, so a partly loaded document is never
        /// handed out when an exception is thrown. A missing file is reported as a failed Result
        /// naming the path rather than as an exception.
        /// </summary>
        public static Result TryLoadFromFile(string filePath, bool preserveWhitespace, out XmlDocument document)
        {
            Result exception;
            document = null;
            try
            {
                if (!FileOperations.FileExists(filePath))
                {
                    exception = new FailedResult(string.Format("{0} does not exist", filePath), new object[0]);
                }
                else
                {
                    XmlDocument xmlDocument;
                    exception = TryCreateDocument(preserveWhitespace, out xmlDocument);
                    if ((bool)exception)
                    {
                        xmlDocument.Load(filePath);
                        exception = Result.OKResult;
                        document = xmlDocument;
                    }
                }
            }
            catch (XmlException xmlException1)
            {
                XmlException xmlException = xmlException1;
                // The repair path reads the file from disk again line by line instead of working
                // from an in-memory string.
                exception = TryFixAndCreateDocumentFromFile(filePath, preserveWhitespace, xmlException.LineNumber, xmlException.LinePosition, out document);
            }
            catch (Exception exception2)
            {
                exception = new FailedResult(exception2);
            }
            return exception;
        }

        public static XmlDocument CreateDocumentFromFile(string filePath)
        {
            return CreateDocumentFromFile(filePath, false);
        }

        public static XmlDocument CreateDocumentFromFile(string filePath, bool preserveWhitespace)
        {
            XmlDocument xmlDocument;
            TryLoadFromFile(filePath, preserveWhitespace, out xmlDocument);
            return xmlDocument;
        }

        /// <summary>
        /// Rejects non-positive coordinates because the repair treats lines and columns as 1-based
        /// indexes.
        /// </summary>
        private static Result TryFixAndCreateDocument(string xml, bool preserveWhitespace, int lineNumber, int linePosition, out XmlDocument document)
        {
            Result result;
            document = null;
            if (lineNumber <= 0)
            {
                result = new FailedResult(new ArgumentException("Value must be greater than zero", "lineNumber"));
            }
            else if (linePosition <= 0)
            {
                result = new FailedResult(new ArgumentException("Value must be greater than zero", "linePosition"));
            }
            else
            {
                try
                {
                    // Lines are split on Environment.NewLine only. Text that uses a different
                    // separator stays one long line, so an error on a later line fails as "Line
                    // number is invalid".
                    string[] strArrays = xml.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                    result = TryFixAndCreateDocument(strArrays, preserveWhitespace, lineNumber, linePosition, out document);
                }
                catch (Exception exception1)
                {
                    Exception exception = exception1;
                    result = new FailedResult(exception);
                }
            }
            return result;
        }

        private static Result TryFixAndCreateDocumentFromFile(string filePath, bool preserveWhitespace, int lineNumber, int linePosition, out XmlDocument document)
        {
            Result result;
            document = null;
            if (lineNumber <= 0)
            {
                result = new FailedResult(new ArgumentException("Value must be greater than zero", "lineNumber"));
            }
            else if (linePosition <= 0)
            {
                result = new FailedResult(new ArgumentException("Value must be greater than zero", "linePosition"));
            }
            else
            {
                try
                {
                    if (FileOperations.FileExists(filePath))
                    {
                        // File.ReadAllLines splits on \r, \n and \r\n. The lines are later joined
                        // with Environment.NewLine before reparsing.
                        string[] strArrays = File.ReadAllLines(filePath);
                        result = TryFixAndCreateDocument(strArrays, preserveWhitespace, lineNumber, linePosition, out document);
                    }
                    else
                    {
                        result = new FailedResult(string.Format("{0} does not exist", filePath), new object[0]);
                    }
                }
                catch (Exception exception1)
                {
                    Exception exception = exception1;
                    result = new FailedResult(exception);
                }
            }
            return result;
        }

        /// <summary>
        /// Repeatedly escapes one character and reparses the whole text. Each pass takes its
        /// coordinates from the latest XmlException, and fixes build up in xmlLines across passes.
        /// The loop stops on success, on a coordinate outside the text, on a failed document
        /// request, on a non-XML exception, or when an error recurs at the same line and position.
        /// </summary>
        private static Result TryFixAndCreateDocument(string[] xmlLines, bool preserveWhitespace, int lineNumber, int linePosition, out XmlDocument document)
        {
            Result result;
            document = null;
            try
            {
                bool flag;
                do
                {
                    flag = false;
                    try
                    {
                        // Checked again on every pass, because after the first pass the
                        // coordinates come from a new XmlException rather than from the caller.
                        if (lineNumber <= 0)
                        {
                            return new FailedResult("Line number is invalid", new object[0]);
                        }
                        if (linePosition <= 0)
                        {
                            return new FailedResult("Line position is invalid", new object[0]);
                        }
                        // A line number beyond the last line, or a position beyond the end of that
                        // line, gives a failed Result without another pass.
                        if (xmlLines.Length >= lineNumber)
                        {
                            if (xmlLines[lineNumber - 1].Length >= linePosition)
                            {
                                // A scratch document used only to create a text node, whose
                                // OuterXml gives the character in escaped form.
                                XmlDocument xmlDocument = new XmlDocument();
                                char chr = xmlLines[lineNumber - 1][linePosition - 1];
                                XmlText xmlTextValue = xmlDocument.CreateTextNode(chr.ToString(CultureInfo.InvariantCulture));
                                string outerXml = xmlTextValue.OuterXml;
                                Tracer.TraceWarning("Found invalid character in xml: {0}, trying to replace it with entity {1}", new object[] { chr, outerXml });
                                // Replace the single offending character with the OuterXml of a
                                // text node holding it, so the serializer escapes it. For example,
                                // line "a<b" with position 2 becomes "a&lt;b": the prefix is
                                // Substring(0, 1) and the suffix is Substring(2), which drops the
                                // bad character. Positions are 1-based, hence the "- 1" on both
                                // indices.
                                xmlLines[lineNumber - 1] = string.Format("{0}{1}{2}", xmlLines[lineNumber - 1].Substring(0, linePosition - 1), outerXml, xmlLines[lineNumber - 1].Substring(linePosition));
                                XmlDocument newDocument;
                                result = TryCreateDocument(preserveWhitespace, out newDocument);
                                if ((bool)result)
                                {
                                    // Reparses every line, including fixes from earlier passes.
                                    // xmlLines is edited in place, so the array passed in by the
                                    // caller changes too.
                                    newDocument.LoadXml(string.Join(Environment.NewLine, xmlLines));
                                    document = newDocument;
                                    result = Result.OKResult;
                                }
                            }
                            else
                            {
                                result = new FailedResult("Line position is invalid", new object[0]);
                            }
                        }
                        else
                        {
                            result = new FailedResult("Line number is invalid", new object[0]);
                        }
                    }
                    catch (XmlException xmlException1)
                    {
                        XmlException xmlException = xmlException1;
                        result = new FailedResult(xmlException);
                        flag = true;
                        // An error at the same spot means escaping did not help, for example for a
                        // character that serializes as itself, so the loop stops and returns the
                        // XmlException as a failed Result instead of repeating forever. Otherwise
                        // the next pass targets the new location, which the parser reports in
                        // terms of the already edited text.
                        if (xmlException.LineNumber == lineNumber && xmlException.LinePosition == linePosition)
                        {
                            break;
                        }
                        lineNumber = xmlException.LineNumber;
                        linePosition = xmlException.LinePosition;
                    }
                }
                while (flag);
            }
            catch (Exception exception1)
            {
                // Any exception other than XmlException raised during a pass ends the loop here
                // and is returned as a failed Result.
                Exception exception = exception1;
                result = new FailedResult(exception);
            }
            return result;
        }

        public static XmlDocument CreateDocumentFromStream(Stream inStream)
        {
            XmlDocument xmlDocument;
            xmlDocument = CreateDocumentFromStream(inStream, false);
            return xmlDocument;
        }

        /// <summary>
        /// Any exception is swallowed and gives null, and unlike the string and file loaders there
        /// is no repair attempt. If the request for an empty document fails, the document that
        /// request produced is returned without Load being called.
        /// </summary>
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
    }
}
