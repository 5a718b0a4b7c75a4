using GalvoMex;
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using DesktopExtender.Configuration;

namespace SELLEVEL.Configuration
{
    /// <summary>
    /// Checks configuration XML against the embedded product schema, echoing errors and warnings to
    /// an optional writer.
    /// </summary>
    public class ConfigurationXMLValidator
    {
        private TextWriter _output;
        private bool _schemaErrorFound;

        public ConfigurationXMLValidator(TextWriter output)
        {
            _output = output;
        }

        /// <summary>
        /// Returns true when the document is invalid, not when it is valid.
        /// </summary>
        public bool Validate(Stream stream)
        {
            bool configWasInvalid = false;
            _schemaErrorFound = false;

            /* Create a settings object for the reader */
            XmlReaderSettings readerSettings = new XmlReaderSettings();

            /* Strip comments */
            readerSettings.IgnoreComments = true;

            /* Attach an eventhandler so the read operation triggers the validator callback */
            readerSettings.ValidationEventHandler += new ValidationEventHandler(xs_ValidationEventHandler);

            /* Attach the schema set */
            readerSettings.ConformanceLevel = ConformanceLevel.Auto;
            // Schema violations are reported through the handler rather than thrown; the handler
            // records errors so they also make this method return true.
            readerSettings.ValidationType = ValidationType.Schema;

            XmlSchema schema = XmlSchema.Read(ConfigurationHelper.XsdResource, null);
            readerSettings.Schemas.Add(schema);

            // Warnings go to the same handler as errors and are only written out; they never mark
            // the configuration invalid.
            readerSettings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;

            /* Create reader instance operating through a stream */
            XmlReader xmlReader = XmlReader.Create(stream, readerSettings);

            try
            {
                // Reading to the end is what drives validation; the content itself is discarded.
                while (xmlReader.Read())
                    ;
            }
            catch (Exception ex)
            {
                configWasInvalid = true;
                if (_output != null)
                    _output.WriteLine(ex.Message);
            }
            finally
            {
                // Closes the reader but, with default settings, not the caller's stream.
                xmlReader.Close();
            }

            return configWasInvalid || _schemaErrorFound;
        }

        // Handle the validation warnings
        private void xs_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Error)
                _schemaErrorFound = true;
            if (_output != null)
                _output.WriteLine(e.Message);
        }
    }
}
