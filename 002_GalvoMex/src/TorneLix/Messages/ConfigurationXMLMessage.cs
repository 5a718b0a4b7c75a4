/*
 * Sends XML configuration text and three boolean options in the common message envelope.
 * DoSerialize writes a presence flag, then either the XML or a placeholder string, then the three
 * booleans. DoDeserialize reads the same sequence back. Any change to the order must be made on
 * both sides.
 */
using System;
using System.IO;

namespace TorneLix.Messages
{
    /// <summary>
    /// Sends application configuration settings as XML to be merged with current workspace
    /// configuration settings.
    /// </summary>
    [MessageType(MessageType.Configuration)]
    public class ConfigurationXMLMessage : BaseMessage
    {
        /// <summary>
        /// A string is always written after the presence flag, so this placeholder fills the slot
        /// when there is no XML; the reader reads it and then throws it away.
        /// </summary>
        const string EMPTY_CONFIG = "EMPTYCONFIG";

        public string XmlConfig { get; set; }

        public bool HasXmlConfig { get { return !String.IsNullOrEmpty(XmlConfig); } }

        public bool PayloadContainsSettings { get; set; }

        public bool PayloadContainsRedirections { get; set; }

        // if true local and configuration xml changes will be changed by wsman changes
        public bool VDXServerOverrulesWorkspaceManager { get; set; }

        public ConfigurationXMLMessage() : base()
        {
            this.XmlConfig = string.Empty;
            this.PayloadContainsSettings = true;
            this.PayloadContainsRedirections = true;
            this.VDXServerOverrulesWorkspaceManager = false;
        }

        protected override void DoDeserialize(BinaryReader reader)
        {
            // A false flag means the next string is only the placeholder, so it is read to advance
            // the stream but not kept.
            bool useMultiByteLength = reader.ReadBoolean();

            if (useMultiByteLength)
            {
                this.XmlConfig = reader.ReadString();
            }
            else
            {
                // skip empty prop
                var temp = reader.ReadString();
                this.XmlConfig = string.Empty; 
            }

            // The three booleans are read in the order DoSerialize writes them: overrule flag,
            // settings, redirections.
            this.VDXServerOverrulesWorkspaceManager = reader.ReadBoolean();
            this.PayloadContainsSettings = reader.ReadBoolean();
            this.PayloadContainsRedirections = reader.ReadBoolean();
        }

        protected override void DoSerialize(BinaryWriter writer)
        {
            // HasXmlConfig uses IsNullOrEmpty, so whitespace-only XML is still sent as real
            // content with a true flag.
            writer.Write(HasXmlConfig);

            if (HasXmlConfig)
            {
                writer.Write(XmlConfig);
            }
            else
            {
                writer.Write(EMPTY_CONFIG);
            }

            writer.Write(VDXServerOverrulesWorkspaceManager);
            writer.Write(PayloadContainsSettings);
            writer.Write(PayloadContainsRedirections);
        }
    }
}
