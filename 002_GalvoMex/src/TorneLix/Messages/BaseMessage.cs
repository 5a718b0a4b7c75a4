using System;
using System.IO;
using System.Linq;
using System.Text;

namespace TorneLix.Messages
{
    /// <summary>
    /// Base class all VC Messages must derive from
    /// This class takes care of serialization including header info
    /// </summary>
    public abstract class BaseMessage
    {
        /// <summary>
        /// Every serialized message starts with this byte and ends with EOM_MARKER; Deserialize
        /// rejects a stream missing either.
        /// </summary>
        const byte BOM_MARKER = 0xfe; //254
        const byte EOM_MARKER = 0xff; //255
        /// <summary>
        /// Written as a placeholder so a string is always present after the flag, keeping the
        /// layout fixed for the reader.
        /// </summary>
        const string EMPTY_PROPS = "X";

        public MessageHeader Header { get; private set; }

        public bool CanBeSend { get { return Header.CanBeSend; } }

        public string ExtendedProperties { get; set; }
        public bool HasExtendedProperties { get { return !String.IsNullOrWhiteSpace(ExtendedProperties); } }

        public BaseMessage()
        {
            Header = new MessageHeader();
            // The message type comes from the MessageType attribute on the concrete class, so each
            // subclass needs one.
            Header.MessageType = MessageManager.LookupMessageType(this.GetType());
            ExtendedProperties = String.Empty;
        }

        /// <summary>
        /// Replaces the message header; used to swap between receiver/sender
        /// </summary>
        /// <param name="header"></param>
        internal void ReplaceHeader(MessageHeader header)
        {
            Header = header.Clone();
        }

        public void Deserialize(Stream inputStream)
        {
            // Must use the same Unicode encoding as Serialize, or strings will not round-trip.
            BinaryReader br = new BinaryReader(inputStream, Encoding.Unicode);

            byte header = br.ReadByte();
            if (header != BOM_MARKER)
                throw new InvalidDataException("BOM marker not found");

            // When the flag is false a placeholder string still follows and is read and discarded.
            bool UseMultiByteLength = br.ReadBoolean();
            if (UseMultiByteLength)
                ExtendedProperties = br.ReadString();
            else
            {
                // not authorized to use extended prop
                var temp = string.Empty;  // skip empty prop
                br.ReadString();
                ExtendedProperties = temp;
            }

            // The subclass body sits between the extended properties and the EOM marker; reading
            // too little or too much trips the EOM check.
            DoDeserialize(br);

            byte end = br.ReadByte();
            if (end != EOM_MARKER)
                throw new InvalidDataException("EOM marker not found");
        }

        protected abstract void DoDeserialize(BinaryReader reader);

        public override string ToString()
        {
            return $"{Header.MessageType.ToString()}";
        }

        public void Serialize(Stream outputStream)
        {
            BinaryWriter bw = new BinaryWriter(outputStream, Encoding.Unicode);
            bw.Write(BOM_MARKER);

            // Whitespace-only properties count as absent and are replaced by the placeholder.
            bw.Write(HasExtendedProperties);
            if (HasExtendedProperties)
                bw.Write(ExtendedProperties);
            else
                bw.Write(EMPTY_PROPS);  // skip optional extended prop


            DoSerialize(bw);

            bw.Write(EOM_MARKER);
        }

        protected abstract void DoSerialize(BinaryWriter writer);

        protected virtual void CreateExtendedProperties()
        {
            // if your message has an extended prop just override CreateExtendedProperties and add to ExtendedProperties string         
        }
    }

    /// <summary>
    /// A base class for all windows that have an hWnd
    /// </summary>
    public abstract class BaseWindowMessage : BaseMessage
    {
        public IntPtr ClientHandle { get; set; }

        public override string ToString()
        {
            return $"{Header.MessageType.ToString()} ClientHandle: {ClientHandle.ToInt64()}";
        }
    }
}
