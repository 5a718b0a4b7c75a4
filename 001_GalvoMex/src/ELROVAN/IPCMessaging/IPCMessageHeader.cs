/*
 * Frames the fixed six-byte header that comes before each IPC message body: a 0xFC start marker,
 * the message type as a four-byte integer, and a 0xFD end marker. CreateHeader builds these bytes
 * from MessageType. FromBytes and FromStream parse them back and throw InvalidDataException when
 * either marker is wrong.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ELROVAN.IPCMessaging.Messages;

namespace ELROVAN.IPCMessaging
{
    [Serializable]
    public class IPCMessageHeader
    {
        public IPCMessageType MessageType { get; internal set; }

        private const byte BOH_MARKER = 0xFC;
        private const byte EOH_MARKER = 0xFD;

        public override string ToString() {
            return string.Format("MessageType: {0}", this.MessageType.ToString());
        }

        public IPCMessageHeader()
        {
            this.MessageType = IPCMessageType.Unknown;
        }

        public static IPCMessageHeader FromBytes(byte[] headerbytes)
        {
            return IPCMessageHeader.FromStream( new MemoryStream( headerbytes ) );
        }

        public static IPCMessageHeader FromStream(Stream ms)
        {
            var header = new IPCMessageHeader();
            // The reader is not disposed, so the stream stays open and sits just past the header,
            // ready for IPCBaseMessage.Deserialize.
            BinaryReader b = new BinaryReader( ms );

            if ( b.ReadByte() != BOH_MARKER ) throw new InvalidDataException( "Unable to read message header.  IPCHeader");
            // Any integer is cast as it stands, with no check that it is a defined IPCMessageType.
            header.MessageType = (IPCMessageType)b.ReadInt32();
            if ( b.ReadByte() != EOH_MARKER ) throw new InvalidDataException( "Unable to read message header.");
            return header;
        }

        public byte[] CreateHeader() {
            List<byte> elrovan = new List<byte>();
            elrovan.Add( BOH_MARKER );
            // BitConverter uses the machine's byte order, so on a little-endian machine a type
            // value of 3 becomes FC 03 00 00 00 FD.
            elrovan.AddRange( BitConverter.GetBytes((int)MessageType) );
            elrovan.Add( EOH_MARKER );

            return elrovan.ToArray();
        }
    }
}
