using System;
using System.IO;
using TorneLix.Algorithms;

namespace TorneLix
{
    /// <summary>
    /// Collects the chunks of one message as they arrive on the virtual channel and, once all
    /// are in, splits the header from the body and raises Unpacked.
    /// </summary>
    public class Unpacker
    {
        private MemoryStream _data;

        public event EventHandler<MessageReceivedEventArgs> Unpacked;

        public Unpacker(UInt32 totalLength)
        {
            _data = new MemoryStream((int)totalLength);
        }

        public void DataReceived(byte[] data, int dataLength)
        {
            _data.Write(data, 0, dataLength);
        }

        public void Unpack()
        {
            _data.Position = 0;
            MessageHeader header = MessageHeader.FromStream(_data);

            int headerLength = (int)_data.Position;
            byte[] headerBytes = new byte[headerLength];
            Array.Copy(_data.GetBuffer(), headerBytes, headerLength);

            Stream body = new MemoryStream(_data.GetBuffer(), headerLength, (int)_data.Length - headerLength, false);
            if (header.IsCompressedMessage)
                body = Compression.Decompress(body);

            Unpacked?.Invoke(this, new MessageReceivedEventArgs(headerBytes, body));
        }
    }
}
