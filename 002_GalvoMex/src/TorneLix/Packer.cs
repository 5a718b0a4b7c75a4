using System.IO;
using TorneLix.Algorithms;
using TorneLix.Messages;

namespace TorneLix
{
    /// <summary>
    /// Builds the bytes of one message as they go on the virtual channel: the header followed by
    /// the body, the body compressed when the header says IsCompressedMessage.
    /// </summary>
    public static class Packer
    {
        public static byte[] Pack(BaseMessage message)
        {
            MemoryStream stream = new MemoryStream();
            message.Serialize(stream);

            byte[] body = stream.ToArray();
            if (message.Header.IsCompressedMessage)
                body = Compression.Compress(body);

            byte[] headerAsBytes = message.Header.CreateHeader();

            byte[] complete = new byte[headerAsBytes.Length + body.Length];
            headerAsBytes.CopyTo(complete, 0);
            body.CopyTo(complete, headerAsBytes.Length);
            return complete;
        }
    }
}
