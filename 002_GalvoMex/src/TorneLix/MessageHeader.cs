using System;
using System.Collections.Generic;
using TorneLix.Messages;
using System.IO;

namespace TorneLix
{
	/// <summary>
	/// Message header.
	/// </summary>
	[Serializable]
	public class MessageHeader
	{
		// Begin and End of header markers, so we can properly deserialize custom header
		const Byte BOH_MARKER = 0xFC;
		/// <summary>
		/// The markers bracket the fixed layout, letting FromReader reject bytes that do not start
		/// and end where a header should.
		/// </summary>
		const Byte EOH_MARKER = 0xFD;

		/// <summary>
		/// Gets or sets MessageType of current message.
		/// </summary>
		public MessageType MessageType { get; set; }

		/// <summary>
		/// Serialization property describing wether we have sent flat or compressed stream.
		/// </summary>
		public bool IsCompressedMessage { get; set; }

		/// <summary>
		/// Gets or sets of Message sender ID.
		/// </summary>
		public Guid Sender { get; set; }

		/// <summary>
		/// Gets or sets of this Message ID.
		/// </summary>
		public Guid MessageID { get; private set; }

		/// <summary>
		/// Gets or sets of Message ID that this correlates to.
		/// </summary>
		public Guid CorrelationID { get; set; }

		/// <summary>
		/// Gets or sets the message sequence within correlated Id
		/// </summary>
		public int Sequence { get; set; }

		/// <summary>
		/// Gets or sets serialization version.
		/// </summary>
		public int Version { get; set; }

		/// <summary>
		/// Time message was created
		/// </summary>
		public DateTime TimeSent { get; set; }

		/// <summary>
		/// Converts the value of this instance to its equivalent string representation.
		/// </summary>
		/// <returns>String representation.</returns>
		public override string ToString()
		{
			return String.Format("MSG: {0} [{1}-{2}-{3}] @{4} | Compression: {5}", MessageType.ToString(), MessageID, CorrelationID, Sequence, TimeSent.ToString("HH:mm:ss.fff"), IsCompressedMessage);
		}

		/// <summary>
		/// Gets a value indicating whether this message can be sent.
		/// </summary>
		public bool CanBeSend { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="MessageHeader"/> class.
		/// </summary>
		public MessageHeader()
		{
			MessageType = MessageType.Unknown;
			Version = 1;
			Sequence = 1;
			IsCompressedMessage = true;
			Sender = Guid.Empty;
			// Every new header gets a fresh MessageID, which is the key used for correlation.
			// CorrelationID stays empty until it is set for a reply.
			MessageID = Guid.NewGuid();
			CorrelationID = Guid.Empty;
			CanBeSend = true;
		}

		/// <summary>
		/// Creates a shallow copy of the header.
		/// </summary>
		/// <remarks>Note that copy cannot be sent. This is only for reading, caching, etc.</remarks>
		/// <returns>A copy of the MessageHeader.</returns>
		public MessageHeader Clone()
		{
			MessageHeader copy = new MessageHeader();
			copy.CorrelationID = this.CorrelationID;
			copy.IsCompressedMessage = this.IsCompressedMessage;
			copy.MessageID = this.MessageID;
			copy.MessageType = this.MessageType;
			copy.Sender = this.Sender;
			copy.Sequence = this.Sequence;
			copy.TimeSent = this.TimeSent;
			copy.Version = this.Version;
			// A clone keeps the original MessageID, so it is marked as not sendable; sending it
			// would reuse the ID.
			copy.CanBeSend = false;

			return copy;
		}

		/// <summary>
		/// Creates MessageHeader from byte[] array.
		/// </summary>
		/// <param name="headerbytes">Binary representation of MessageHeader.</param>
		/// <returns>New instance of MessageHeader object.</returns>
		public static MessageHeader FromBytes(byte[] headerbytes)
        {
            return FromStream(new MemoryStream(headerbytes));
        }

		/// <summary>
		/// Creates MessageHeader from stream
		/// </summary>
		/// <param name="ms">Stream</param>
		/// <returns>New instance of MessageHeader object.</returns>
		public static MessageHeader FromStream(Stream ms)
		{
			return FromReader(new BinaryReader(ms));
		}

		/// <summary>
		/// Reads exactly one header of 66 bytes: 1 marker, 4 version, 1 bool, 8 time, 4 type, 3×16
		/// GUIDs, 4 sequence, 1 marker. Fields must be read in the same order CreateHeader writes
		/// them.
		/// </summary>
		public static MessageHeader FromReader(BinaryReader reader)
		{
			MessageHeader temp = new MessageHeader();

			// Check the BOH
			if (reader.ReadByte() != BOH_MARKER)
			{
				// Thrown before any field is read when the first byte is not the begin marker.
				throw new InvalidDataException("MessageHeader.InvalidHeader");
			}

			// Format version 1 exactly as they appear in binary form:
			temp.Version = reader.ReadInt32();
			temp.IsCompressedMessage = reader.ReadBoolean();
			long milliseconds = reader.ReadInt64();
			// The value is a DateTime.ToBinary result, not milliseconds, so FromBinary restores
			// both the ticks and the Kind.
			temp.TimeSent = DateTime.FromBinary(milliseconds);
			temp.MessageType = (MessageType)reader.ReadInt32();
			temp.Sender = new Guid(reader.ReadBytes(16));
			temp.MessageID = new Guid(reader.ReadBytes(16));
			temp.CorrelationID = new Guid(reader.ReadBytes(16));
			temp.Sequence = reader.ReadInt32();

			// A wrong end marker means the field layout did not match. The stream has still
			// advanced past all of it.
			if (reader.ReadByte() != EOH_MARKER)
			{
				throw new InvalidDataException("MessageHeader.InvalidLayout");
			}

			return temp;
		}

		/// <summary>
		/// Converts current object into binary; this is how we'll pass us around
		/// </summary>
		/// <returns>Serialiezd object in byte[].</returns>
		public byte[] CreateHeader()
		{
			// The send time is stamped every time a header is built, so calling this twice gives
			// different TimeSent bytes.
			TimeSent = DateTime.UtcNow;

			Byte[] valuesBOH = new Byte[] { BOH_MARKER }; // BEGIN OF HEADER Mark
			Byte[] valuesEOH = new Byte[] { EOH_MARKER }; // END OF HEADER Mark

			List<Byte> buffer = new List<byte>();
			buffer.AddRange(valuesBOH);												// BEGIN OF HEADER
			buffer.AddRange(BitConverter.GetBytes(this.Version));					// Version
			// BitConverter writes a bool as one byte, matching BinaryReader.ReadBoolean.
			buffer.AddRange(BitConverter.GetBytes(this.IsCompressedMessage));		// Compression is active

			// BitConverter uses the machine's byte order while BinaryReader reads little-endian,
			// so the layout matches only on little-endian hosts.
			buffer.AddRange(BitConverter.GetBytes(TimeSent.ToBinary()));			// Time Message Sent
			buffer.AddRange(BitConverter.GetBytes((int)MessageType));				// Message Type is Int32
			buffer.AddRange(Sender.ToByteArray());			// Sender is Guid
			buffer.AddRange(MessageID.ToByteArray());		// Message ID is Guid
			buffer.AddRange(CorrelationID.ToByteArray());	// Correlation ID is Guid
			buffer.AddRange(BitConverter.GetBytes(this.Sequence));					// Message Sequence, necessery to consume correlated messages faster

			buffer.AddRange(valuesEOH);												// END OF HEADER
			return buffer.ToArray();
		}
	}
}
